/*
 * Classification lookups, recent-item tracking, single-row settings, terminology overrides and
 * logout cleanup, all against a local SQLite database through a new TORRIDORClassificationContext
 * opened and disposed inside each call. Two lookup schemes sit side by side: one reads
 * TerminalNode by ServerId and TerminalFullPath, and the "New" variants read L3Path by MatterId
 * and MatterPath. Most methods catch every exception, log it with Serilog and return a fallback
 * value (0, "", null, -1 or false) instead of throwing. The dash-joined id string built by
 * GetLevelIdsHierarchyFromTerminalNode has the same shape that MigrateOutlookOldClassification
 * splits, which takes its third part as the terminal node id.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using SyriZo.Helper;
using SyriZo.Models;
using Serilog;

namespace SyriZo
{
  public partial class DataService : IDataService
  {
        /// <summary>
        /// Finds the terminal node whose stored path is a prefix of the lowered input text. The
        /// deepest LevelIndex is preferred, and the longest path breaks ties. For example, with
        /// "litigation" at level 2 and "litigation-smith" at level 3, the input
        /// "Litigation-Smith-2020" resolves to the level-3 node. Only the input is lowered;
        /// TerminalFullPath is compared exactly as stored. Null or empty text, or no match, yields
        /// 0.
        /// </summary>
        public async Task<int> GetClassificationIdFromClassificationText(string classificationText)
        {
            int id = 0;
            try
            {
                // The synchronous EF query runs on a thread-pool thread, so the caller's thread is
                // not blocked while awaiting it.
                await Task.Run(() =>
                {
                    if (!string.IsNullOrEmpty(classificationText))
                    {
                        using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                        {
                            TerminalNode node = context.TerminalNode
                                .OrderByDescending(x => x.LevelIndex)
                                .ThenByDescending(x => x.TerminalFullPath.Length)
                                .Where(x => classificationText.ToLower().StartsWith(x.TerminalFullPath))
                                .FirstOrDefault();
                            id = node?.ServerId ?? 0;
                        }
                    }
                });
                // id is written inside the lambda. It is read only after the await completes, so
                // it holds the query result here.
                return id;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetClassificationIdFromClassificationText");
                return id;
            }
        }

        /// <summary>
        /// Same prefix match as above, but against L3Path, and both sides are lowered before
        /// comparing. Only path length orders the candidates, so the longest matching MatterPath
        /// wins. The result is its MatterId, or 0 when the text is empty or nothing matches.
        /// </summary>
        public async Task<int> GetClassificationIdFromClassificationTextNew(string classificationText)
        {
            int id = 0;
            try
            {
                await Task.Run(() =>
                {
                    if (!string.IsNullOrEmpty(classificationText))
                    {
                        using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                        {
                            L3Path path = context.L3Path
                                .OrderByDescending(x => x.MatterPath.Length)
                                .Where(x => classificationText.ToLower().StartsWith(x.MatterPath.ToLower()))
                                .FirstOrDefault();
                            id = path?.MatterId ?? 0;
                        }
                    }
                });
                return id;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetClassificationIdFromClassificationTextNew");
                return id;
            }
        }

        /// <summary>
        /// Reverse lookup from a ServerId to its TerminalFullPath. A null id returns "". An id with
        /// no matching row returns null, because the null-conditional access on FirstOrDefault
        /// yields null. Any failure also returns "".
        /// </summary>
        public string GetClassificationTextFromClassificationId(int? classificationId)
        {
            string classificationText = "";
            try
            {
                if (classificationId.HasValue)
                {
                    using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                    {
                        classificationText = context.TerminalNode
                            .Where(x => x.ServerId == classificationId)
                            .FirstOrDefault()?.TerminalFullPath;
                    }
                }
                return classificationText;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetClassificationIdFromClassificationText");
                return "";
            }
        }

        /// <summary>
        /// L3Path counterpart of the lookup above, mapping MatterId to MatterPath. The return
        /// values follow the same pattern: "" for a null id, null when no row matches, and "" on
        /// error.
        /// </summary>
        public string GetClassificationTextFromClassificationIdNew(int? classificationId)
        {
            string classificationText = "";
            try
            {
                if (classificationId.HasValue)
                {
                    using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                    {
                        classificationText = context.L3Path
                            .Where(x => x.MatterId == classificationId)
                            .FirstOrDefault()?.MatterPath;
                    }
                }
                return classificationText;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetClassificationIdFromClassificationTextNew");
                return "";
            }
        }

        /// <summary>
        /// Batch form of the TerminalNode reverse lookup. It yields one pair per input id, in input
        /// order, and duplicate ids give duplicate pairs. A missing node gives a pair with a null
        /// text. A null or empty list gives an empty list. A null element makes item.Value throw,
        /// so the whole call returns null rather than a partial list.
        /// </summary>
        public async Task<List<KeyValuePair<int?, string>>> GetClassificationTextFromClassificationId(List<int?> classificationIds)
        {
            List<KeyValuePair<int?, string>> classificationTextLst;
            try
            {
                classificationTextLst = new List<KeyValuePair<int?, string>>();
                await Task.Run(() =>
                {
                    // One context serves the whole loop, so every id is looked up over the same
                    // connection with one query each.
                    using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                    {
                        if (classificationIds != null && classificationIds.Count > 0)
                        {
                            foreach (int? item in classificationIds)
                            {
                                int classificationId = item.Value;
                                string text = context.TerminalNode
                                    .Where(x => x.ServerId == classificationId)
                                    .FirstOrDefault()?.TerminalFullPath;
                                classificationTextLst.Add(new KeyValuePair<int?, string>(classificationId, text));
                            }
                        }
                    }
                });
                return classificationTextLst;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetClassificationTextFromClassificationId(List<int> classificationIds)");
                return null;
            }
        }

        /// <summary>
        /// Same contract as the batch method above, but against L3Path. A fresh context is opened
        /// and disposed for every id instead of being shared across the loop.
        /// </summary>
        public async Task<List<KeyValuePair<int?, string>>> GetClassificationTextFromClassificationIdNew(List<int?> classificationIds)
        {
            List<KeyValuePair<int?, string>> classificationTextLst;
            try
            {
                classificationTextLst = new List<KeyValuePair<int?, string>>();
                await Task.Run(() =>
                {
                    if (classificationIds != null && classificationIds.Count > 0)
                    {
                        foreach (int? item in classificationIds)
                        {
                            int classificationId = item.Value;
                            using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                            {
                                string text = context.L3Path
                                    .Where(x => x.MatterId == classificationId)
                                    .FirstOrDefault()?.MatterPath;
                                classificationTextLst.Add(new KeyValuePair<int?, string>(classificationId, text));
                            }
                        }
                    }
                });
                return classificationTextLst;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetClassificationTextFromClassificationIdNew(List<int> classificationIds)");
                return null;
            }
        }

        /// <summary>
        /// Builds "grandparent-parent-terminal" ServerIds for a terminal PathNodes row by joining
        /// the table to itself twice through ParentId. For example, terminal 12 under parent 7
        /// under root 3 gives "3-7-12". Ids that are null or not positive return "" without
        /// touching the database.
        /// </summary>
        public string GetLevelIdsHierarchyFromTerminalNode(int? terminalNodeId)
        {
            string hierarchy = "";
            try
            {
                if (terminalNodeId.HasValue && terminalNodeId > 0)
                {
                    using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                    {
                        // The || concatenation is SQLite syntax. {0} is bound as a parameter by
                        // SqlQuery, not spliced into the text. The node must be terminal and have
                        // two ancestors, or no row comes back.
                        string query = "SELECT cast(c.ServerId as nvarchar(100)) || '-' || cast(b.ServerId as nvarchar(100)) || '-' || cast(a.ServerId as nvarchar(100)) as ServerIdsHierarchy \r\n                                                        FROM PathNodes a, PathNodes b, PathNodes c \r\n                                                        WHERE a.ServerId = {0} and a.IsTerminal = 1 and a.ParentId = b.Id and b.ParentId = c.Id";
                        // Single throws when there is no row or more than one. The catch then logs
                        // and returns the still-empty hierarchy.
                        hierarchy = context.Database.SqlQuery<string>(query, terminalNodeId.Value).Single();
                    }
                }
                return hierarchy;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetLevelHierarchyFromTerminalNode");
                return hierarchy;
            }
        }

        /// <summary>
        /// Fills TerminalNodeId for email and meeting rows that still carry only the dash-joined
        /// classification text with a zero id. The id comes from the third segment, so "3-7-12"
        /// becomes 12. It returns the number of rows SaveChanges wrote, or -1 on failure.
        /// </summary>
        public int MigrateOutlookOldClassification()
        {
            try
            {
                using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                {
                    // The Any check skips the enumeration when no email rows need migrating.
                    if (context.EmailClassification.Any(e => !string.IsNullOrEmpty(e.Classification) && e.TerminalNodeId == 0))
                    {
                        foreach (EmailClassificationTable email in context.EmailClassification.Where(e => !string.IsNullOrEmpty(e.Classification) && e.TerminalNodeId == 0))
                        {
                            // A value with fewer than three segments throws
                            // IndexOutOfRangeException, and a non-numeric segment makes int.Parse
                            // throw. Either way the catch returns -1 before SaveChanges, so
                            // neither emails nor meetings are saved.
                            email.TerminalNodeId = int.Parse(email.Classification?.Split('-')?[2] ?? "0");
                        }
                    }
                    if (context.MeetingClassification.Any(m => !string.IsNullOrEmpty(m.ClassificationId) && m.TerminalNodeId == 0))
                    {
                        foreach (MeetingClassificationTable meeting in context.MeetingClassification.Where(m => !string.IsNullOrEmpty(m.ClassificationId) && m.TerminalNodeId == 0))
                        {
                            meeting.TerminalNodeId = int.Parse(meeting.ClassificationId?.Split('-')?[2] ?? "0");
                        }
                    }
                    // One SaveChanges commits the email and meeting updates together.
                    return context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "MigrateOutlookOldEmailClassification");
                return -1;
            }
        }

        /// <summary>
        /// Records that a matter was just used, then trims RecentTerminalNodes to the five most
        /// recently accessed rows.
        /// </summary>
        public void AddRecentTerminalNode(int matterId)
        {
            try
            {
                using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                {
                    RecentTerminalNode recent = context.RecentTerminalNode.Where(r => r.MatterId == matterId)?.FirstOrDefault();
                    if (recent == null)
                    {
                        // A new matter is inserted with the current time. An existing one only has
                        // LastAccessed refreshed. Either way the change is saved before the count
                        // below, so the row is included in it.
                        context.RecentTerminalNode.Add(new RecentTerminalNode
                        {
                            MatterId = matterId,
                            LastAccessed = (long)DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds
                        });
                        context.SaveChanges();
                    }
                    else
                    {
                        recent.LastAccessed = (long)DateTime.Now.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                        context.SaveChanges();
                    }
                    // Example: with 7 rows, excess is 2, and the two rows with the smallest
                    // LastAccessed are deleted, leaving 5. With exactly 5 rows, LIMIT 0 deletes
                    // nothing.
                    int count = context.RecentTerminalNode.Count();
                    if (count >= 5)
                    {
                        string deleteQuery = "DELETE FROM RecentTerminalNodes WHERE Id IN (SELECT Id FROM RecentTerminalNodes ORDER BY LastAccessed LIMIT {0});";
                        int excess = count - 5;
                        // ExecuteSqlCommand runs the delete immediately, outside the change
                        // tracker. The SaveChanges that follows has no part in it.
                        context.Database.ExecuteSqlCommand(deleteQuery, excess);
                    }
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "UpdateRecentterminalNode");
            }
        }

        /// <summary>
        /// Returns the recent matters newest first. An empty table gives null rather than an empty
        /// list, so callers must null-check.
        /// </summary>
        public List<RecentTerminalNode> RetrieveRecentTerminalNodes()
        {
            try
            {
                using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                {
                    if (context.RecentTerminalNode.Any())
                    {
                        return context.RecentTerminalNode.OrderByDescending(r => r.LastAccessed).ToList();
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetIncognitoLogs");
                return null;
            }
        }

        /// <summary>
        /// AutoClassifyTORRIDOR is treated as a single-row setting: the first row is overwritten if
        /// one exists, otherwise one is added. The return value is the added entity only on insert.
        /// After an update it is null, the same as on error, so null does not mean the save failed.
        /// </summary>
        public AutoClassifyTORRIDOR UpdateAutoClassifyTORRIDOR(int? matterId = 0, int? taskId = null, int? subTaskId = null)
        {
            try
            {
                AutoClassifyTORRIDOR added = null;
                using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                {
                    AutoClassifyTORRIDOR existing = context.AutoClassifyTORRIDOR.FirstOrDefault();
                    if (existing != null)
                    {
                        // An explicit null matterId makes .Value throw. The call is then logged
                        // and returns null without saving.
                        existing.MatterId = matterId.Value;
                        existing.TaskId = taskId;
                        existing.SubTaskId = subTaskId;
                    }
                    else
                    {
                        added = context.AutoClassifyTORRIDOR.Add(new AutoClassifyTORRIDOR
                        {
                            MatterId = matterId.Value,
                            TaskId = taskId,
                            SubTaskId = subTaskId
                        });
                    }
                    context.SaveChanges();
                }
                return added;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "UpdateAutoClassifyTORRIDOR");
                return null;
            }
        }

        /// <summary>
        /// Reads the single settings row, or null when the table is empty or the read fails.
        /// </summary>
        public AutoClassifyTORRIDOR GetAutoClassifyTORRIDOR()
        {
            try
            {
                using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                {
                    if (context.AutoClassifyTORRIDOR.Any())
                    {
                        return context.AutoClassifyTORRIDOR.FirstOrDefault();
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetIncognitoLogs");
                return null;
            }
        }

        /// <summary>
        /// Upserts a terminology override by KeyName. When the table is empty it adds directly
        /// without searching. Either branch ends with one saved row for the key.
        /// </summary>
        public void SaveTerminology(string keyname, string keyvalue)
        {
            try
            {
                using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                {
                    if (context.Terminology.Any())
                    {
                        Terminology terminology = context.Terminology.Where(t => t.KeyName == keyname).FirstOrDefault();
                        if (terminology != null)
                        {
                            terminology.KeyValue = keyvalue;
                        }
                        else
                        {
                            context.Terminology.Add(new Terminology { KeyName = keyname, KeyValue = keyvalue });
                        }
                        context.SaveChanges();
                    }
                    else
                    {
                        context.Terminology.Add(new Terminology { KeyName = keyname, KeyValue = keyvalue });
                        context.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Exception occured in, SaveTerminology");
            }
        }

        /// <summary>
        /// Returns the stored override for a key, falling back to the key itself when there is no
        /// row or its value is empty. Callers can therefore display the result directly. Only an
        /// exception gives null.
        /// </summary>
        public string GetTerminology(string keyname)
        {
            try
            {
                using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                {
                    if (context.Terminology.Any())
                    {
                        Terminology terminology = context.Terminology.Where(t => t.KeyName == keyname).FirstOrDefault();
                        if (terminology != null && !string.IsNullOrEmpty(terminology.KeyValue))
                        {
                            return terminology.KeyValue;
                        }
                        return keyname;
                    }
                    return keyname;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetTerminology");
                return null;
            }
        }

        /// <summary>
        /// Logs out through the API, then empties the local tables. When Logout throws, nothing is
        /// deleted and false is returned. The result is true only after every command has run.
        /// </summary>
        public async Task<bool> LogoutAndFlushData()
        {
            try
            {
                await ApiReference.Logout();
                using (TORRIDORClassificationContext conn = new DataServiceHelper().GetDBConnection())
                {
                    Log.Information("DataService : FlushDataOnLogout Start");

                    // Each DELETE that has a following SQLITE_SEQUENCE delete also resets that
                    // table's AUTOINCREMENT counter, so ids start again from 1 after the next
                    // login. UserAccessPermissions and UserPermissions are cleared without that
                    // reset.
                    string[] clearCommands =
                    {
                        "DELETE FROM AllUsersDetails;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='AllUsersDetails';",
                        "DELETE FROM ChildPermissions;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='ChildPermissions';",
                        "DELETE FROM ErroneousTimerLogs;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='ErroneousTimerLogs';",
                        "DELETE FROM TORRIDORTables;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='TORRIDORTables';",
                        "DELETE FROM IncognitoLogs;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='IncognitoLogs';",
                        "DELETE FROM PathNodes;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='PathNodes';",
                        "DELETE FROM PluginIntegrations;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='PluginIntegrations';",
                        "DELETE FROM RecentLogItems;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='RecentLogItems';",
                        "DELETE FROM ScreenshotConfigs;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='ScreenshotConfigs';",
                        "DELETE FROM ScreenshotLogs;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='ScreenshotLogs';",
                        "DELETE FROM TerminalNodes;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='TerminalNodes';",
                        "DELETE FROM TimerLogs;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='TimerLogs';",
                        "DELETE FROM TogglePlugins;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='TogglePlugins';",
                        "DELETE FROM UserAccessPermissions;",
                        "DELETE FROM UserDetails;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='UserDetails';",
                        "DELETE FROM UserPermissions;",
                        "DELETE FROM AutoClassifyGCMs;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='AutoClassifyGCMs';",
                        "DELETE FROM Terminologies;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='Terminologies';",
                        "DELETE FROM RecentTerminalNodes;",
                        "DELETE FROM SQLITE_SEQUENCE WHERE name='RecentTerminalNodes';"
                    };
                    foreach (string command in clearCommands)
                    {
                        conn.Database.ExecuteSqlCommand(command);
                    }

                    // SQLite refuses VACUUM inside a transaction. By default ExecuteSqlCommand
                    // wraps its statement in one, so DoNotEnsureTransaction is required here.
                    // VACUUM rebuilds the file and returns the space freed by the deletes above.
                    conn.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, "VACUUM;");

                    // The matter tables are cleared after the VACUUM, so space they free is not
                    // reclaimed by it. They are deleted in order from L3Path and the task tables
                    // down to L1.
                    string[] matterCommands =
                    {
                        "DELETE FROM L3Path;",
                        "DELETE FROM MatterSubTasks;",
                        "DELETE FROM MatterTasks;",
                        "DELETE FROM L3;",
                        "DELETE FROM L2;",
                        "DELETE FROM L1;"
                    };
                    foreach (string command in matterCommands)
                    {
                        conn.Database.ExecuteSqlCommand(command);
                    }

                    Log.Information("DataService : FlushDataOnLogout done, now committing");
                    // Each raw command has already taken effect when it ran, and nothing is
                    // tracked on this context, so this save writes no rows.
                    await conn.SaveChangesAsync();
                    Log.Information("DataService : FlushDataOnLogout Commmited");
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "DataService : FlushDataOnLogout");
                return false;
            }
        }
    }
}
