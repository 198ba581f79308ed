/*
 * Reads and writes the app's local database for the user record, classification path nodes, matter
 * tasks and timer logs. Query methods open a context from DataServiceHelper.GetDBConnection or
 * construct a TORRIDORClassificationContext and dispose it before returning. The batch savers
 * instead use a context the caller passes in. Path and terminal nodes are first collected in
 * memory by InsertLevelAndGetIdNew and InsertLineageColumnNew, then written with one hand-built
 * INSERT ... SELECT ... UNION ALL statement per list. Timer log items are stored as JSON, and the
 * list overload also keeps a recent-items table trimmed to its newest 20 rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Threading.Tasks;
using SyriZo.Helper;
using SyriZo.Models;
using Newtonsoft.Json;
using Serilog;

namespace SyriZo
{
    public partial class DataService : IDataService
    {
        #region Init

        /// <summary>
        /// Static, so each flag holds one value shared by every DataService instance.
        /// </summary>
        public static bool IsLogsSyncInProgress;
        public static bool IsBandwidthLogsSyncInProgress;

        #endregion Init

        #region Public Methods

        /// <summary>
        /// Returns true only when the first user row has a Token and an Origin that are both
        /// non-empty and not the literal text "null". Any exception is logged and reported as
        /// false.
        /// </summary>
        public bool IsAuthenticated()
        {
            var retVal = false;
            try
            {
                using (var conn = new DataServiceHelper().GetDBConnection())
                {
                    // The Any check keeps First from throwing on an empty table. Only the first
                    // row is examined, however many exist.
                    if (conn.User.Any())
                    {
                        var user = conn.User.First();

                        var token = user.Token;
                        var origin = user.Origin;
                        // The comparison is ordinal and case-sensitive, so a stored "NULL" or
                        // "Null" still counts as a valid value.
                        if (!string.IsNullOrEmpty(token) &&
                            (string.Compare(token, "null", StringComparison.Ordinal) != 0) &&
                            !string.IsNullOrEmpty(origin) &&
                            (string.Compare(origin, "null", StringComparison.Ordinal) != 0))
                        {
                            retVal = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "IsAuthencitated : InnerException : " + ex.InnerException);
            }
            return retVal;
        }

        /// <summary>
        /// Returns the first user's LiteVersion, or 0 when the table is empty. Unlike
        /// IsAuthenticated, exceptions are not caught here and reach the caller.
        /// </summary>
        public int UseLiteVersion()
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                if (conn.User.Any())
                {
                    return conn.User.FirstOrDefault().LiteVersion;
                }
                return 0;
            }
        }

        #endregion Public Methods

        #region Data Portion

        /// <summary>
        /// Builds one statement with a SELECT per node. For example, nodes (1, 0, "A", 5, true) and
        /// (2, 1, "B's", null, false) produce: SELECT 1, 0, 'A', 5, 1 UNION ALL SELECT 2, 1,
        /// 'B''s', NULL, 0. The Id column is not written, so the database assigns the row ids. An
        /// empty list leaves the statement ending in SELECT, so callers must pass at least one
        /// node.
        /// </summary>
        private static async Task SavePathNodeBatch(TORRIDORClassificationContext conn,
            List<PathNode> pathNodes)
        {
            var insertSql = "INSERT INTO PathNodes (LevelIndex, ParentId, LevelText, ServerId, IsTerminal) SELECT ";
            // Single quotes in LevelText are doubled so they stay inside the string literal. A
            // ServerId of null or 0 is written as NULL, and IsTerminal is written as 1 or 0.
            insertSql += string.Join(" UNION ALL SELECT ",
                pathNodes.Select(p => p.LevelIndex.ToString() + ", " + p.ParentId.ToString() + ", '" +
                                        (p.LevelText ?? "").Replace("'", "''") + "', " +
                                        (p.ServerId.GetValueOrDefault() == 0 ? "NULL" : p.ServerId.ToString()) +
                                        ", " + (p.IsTerminal ? 1 : 0).ToString()));

            try
            {
                await conn.Database.ExecuteSqlCommandAsync(insertSql);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "DataService : SavePathNodeBatch");
                // Rethrowing after logging lets the caller see the failure with its original stack
                // trace.
                throw;
            }
        }

        /// <summary>
        /// Uses the same UNION ALL pattern as SavePathNodeBatch, and only TerminalFullPath is
        /// quote-escaped. ServerId is written through ToString without any NULL mapping.
        /// </summary>
        private static async Task SaveTerminalNodeBatch(TORRIDORClassificationContext conn,
            List<TerminalNode> terminalNodes)
        {
            var insertSql = "INSERT INTO TerminalNodes (NLevelId, LevelIndex , ServerId, TerminalFullPath) SELECT ";
            insertSql += string.Join(" UNION ALL SELECT ",
                terminalNodes.Select(t => t.NLevelId.ToString() + ", " + t.LevelIndex.ToString() + ", " +
                                            t.ServerId.ToString() + ", '" +
                                            (t.TerminalFullPath ?? "").Replace("'", "''") + "'"));

            try
            {
                await conn.Database.ExecuteSqlCommandAsync(insertSql);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "DataService : SaveTerminalNodeBatch");
                throw;
            }
        }

        /// <summary>
        /// Deduplicates in memory on LevelIndex, ParentId and LevelText, and returns the id of the
        /// existing or new node. When both the incoming node and its match are terminal, it returns
        /// -1 instead of an id.
        /// </summary>
        public int InsertLevelAndGetIdNew(List<PathNode> PathNodeLst, PathNode nLevel)
        {
            var matchedNode = PathNodeLst
                .Where(n => n.LevelIndex == nLevel.LevelIndex && n.ParentId == nLevel.ParentId &&
                            n.LevelText == nLevel.LevelText)
                .FirstOrDefault();
            if (matchedNode != null)
            {
                // updating if the terminal node with propert server id
                if (nLevel.IsTerminal)
                {
                    if (matchedNode.IsTerminal)
                    {
                        return -1;
                    }
                    else
                    {
                        // The match takes the terminal node's ServerId, but its own IsTerminal
                        // flag stays unchanged.
                        matchedNode.ServerId = nLevel.ServerId;
                    }
                }
                return matchedNode.Id;
            }

            // Ids are 1-based list positions. For example, a list of 3 nodes gives the new node id
            // 4. This holds only while the list is filled solely through this method.
            nLevel.Id = PathNodeLst.Count() + 1;
            PathNodeLst.Add(nLevel);
            return nLevel.Id;
        }

        /// <summary>
        /// A node with the same NLevelId and ServerId as an existing one only replaces that entry's
        /// TerminalFullPath. Otherwise the node gets id Count + 1 and is appended.
        /// </summary>
        public void InsertLineageColumnNew(List<TerminalNode> TerminalNodeLst, TerminalNode terminalNode)
        {
            var matchedNode = TerminalNodeLst.Where(t => t.NLevelId == terminalNode.NLevelId && t.ServerId == terminalNode.ServerId).FirstOrDefault();
            if (matchedNode != null)
            {
                matchedNode.TerminalFullPath = terminalNode.TerminalFullPath;
                return;
            }

            terminalNode.Id = TerminalNodeLst.Count() + 1;
            TerminalNodeLst.Add(terminalNode);
        }

        #endregion Data Portion

        #region Tasks

        /// <summary>
        /// Flattens the tasks of every L3 row with this MatterId into one list, which is empty when
        /// no row matches.
        /// </summary>
        public List<MatterTask> GetMatterTasks(int matterId)
        {
            using (var conn = new TORRIDORClassificationContext())
            {
                return conn.L3.Where(l3 => l3.MatterId == matterId)
                    .SelectMany(l3 => l3.MatterTasks).ToList();
            }
        }

        public List<MatterSubTask> GetTaskSubTasks(int taskId)
        {
            using (var conn = new TORRIDORClassificationContext())
            {
                // If the MatterTask set were null, the null-conditional chain would return null
                // instead of a list.
                return conn.MatterTask?.Where(t => t.MatterTaskId == taskId)
                    ?.SelectMany(t => t.MatterSubTasks).ToList();
            }
        }
        
        public MatterTask GetTask(int taskId)
        {
            using (var conn = new TORRIDORClassificationContext())
            {
                return conn.MatterTask?.FirstOrDefault(t => t.MatterTaskId == taskId);
            }
        }

        /// <summary>
        /// Runs one query per id and keeps the input order, repeating any duplicate ids. An id with
        /// no task maps to "". For example, [4, 9] with 9 missing gives (4, name) and (9, "").
        /// </summary>
        public List<KeyValuePair<int, string>> GetTaskText(List<int> taskIds)
        {
            var taskText = new List<KeyValuePair<int, string>>();

            using (var conn = new TORRIDORClassificationContext())
            {
                foreach (var taskId in taskIds)
                {
                    taskText.Add(
                        new KeyValuePair<int, string>(
                            taskId,
                            conn.MatterTask
                                .FirstOrDefault(t => t.MatterTaskId == taskId)
                                ?.MatterTaskName ?? ""));
                }
            }

            return taskText;
        }

        /// <summary>
        /// Works like GetTaskText, but reads subtask names from MatterSubTask.
        /// </summary>
        public List<KeyValuePair<int, string>> GetSubTaskText(List<int> subTaskIds)
        {
            var subTaskText = new List<KeyValuePair<int, string>>();

            using (var conn = new TORRIDORClassificationContext())
            {
                foreach (var subTaskId in subTaskIds)
                {
                    subTaskText.Add(
                        new KeyValuePair<int, string>(
                            subTaskId,
                            conn.MatterSubTask
                                .FirstOrDefault(t => t.MatterSubTaskId == subTaskId)
                                ?.MatterSubTaskName ?? ""));
                }
            }

            return subTaskText;
        }

        public MatterSubTask GetSubTask(int subTaskId)
        {
            using (var conn = new TORRIDORClassificationContext())
            {
                return conn.MatterSubTask?.FirstOrDefault(t => t.MatterSubTaskId == subTaskId);
            }
        }

        #endregion Tasks

        #region Utils for Get Data

        /// <summary>
        /// Replaces each non-empty list with a copy sorted by name. Null or empty lists are left as
        /// they are, and null data comes back as null.
        /// </summary>
        private GroupsClientsMatters SortData(GroupsClientsMatters data)
        {
            if (data != null)
            {
                if (data.Clients != null && data.Clients.Any())
                {
                    data.Clients = data.Clients.OrderBy(x => x.ClientName).ToList();
                }

                if (data.Groups != null && data.Groups.Any())
                {
                    data.Groups = data.Groups.OrderBy(x => x.GroupName).ToList();
                }

                if (data.Matters != null && data.Matters.Any())
                {
                    data.Matters = data.Matters.OrderBy(x => x.MatterName).ToList();
                }
            }
            return data;
        }

        /// <summary>
        /// Returns at most 10 nodes at the level whose text contains the search string. No ordering
        /// is applied, so the database decides which 10 are returned.
        /// </summary>
        public List<PathNode> GetNodeList(int levelIndex, string searchString)
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                return conn.PathNode.Where(n => n.LevelIndex == levelIndex
                                           && n.LevelText.Contains(searchString)).Take(10).ToList();
            }
        }

        /// <summary>
        /// Returns the LevelText of the first node carrying this ServerId, or null when none does.
        /// </summary>
        public string GetPathNode(int serverid)
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                var matchedNode = conn.PathNode.Where(t => t.ServerId == serverid).FirstOrDefault();
                if (matchedNode != null)
                {
                    return matchedNode.LevelText;
                }
                return null;
            }
        }

        /// <summary>
        /// Same capped search as the overload above, narrowed to children of one parent.
        /// </summary>
        public List<PathNode> GetNodeList(int levelIndex, int parentId, string searchString)
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                return conn.PathNode.Where(n => n.LevelIndex == levelIndex
                                           && n.ParentId == parentId
                                           && n.LevelText.Contains(searchString)).Take(10).ToList();
            }
        }

        /// <summary>
        /// Searches PathNode rows flagged IsTerminal, not the TerminalNode table, and returns at
        /// most 10 matches.
        /// </summary>
        public List<PathNode> GetTerminalNodeList(string searchString)
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                return conn.PathNode.Where(n => n.IsTerminal == true
                                           && n.LevelText.Contains(searchString)).Take(10).ToList();
            }
        }

        /// <summary>
        /// Loads the whole TerminalNode table into memory.
        /// </summary>
        public List<TerminalNode> GetTerminalNodes()
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                return conn.TerminalNode.ToList();
            }
        }

        #endregion Utils for Get Data

        #region Timer Log Save

        /// <summary>
        /// Stores one item as JSON. Unlike the list overload, it does not touch RecentLogItems and
        /// returns false on any exception.
        /// </summary>
        public bool SaveTimerLog(TimerLogItem item)
        {
            try
            {
                using (var conn = new DataServiceHelper().GetDBConnection())
                {
                    conn.TimerLog.Add(new TimerLog { Item = JsonConvert.SerializeObject(item) });
                    conn.SaveChanges();
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "\nException occured while saving records");
                return false;
            }
        }

        /// <summary>
        /// The steps run in order: save the timer logs, add recent items for entries with a
        /// MatterId, trim RecentLogItems, then call AddRecentTerminalNode once per distinct
        /// MatterId.
        /// </summary>
        public bool SaveTimerLog(List<TimerLogItem> items)
        {
            var retVal = false;
            try
            {
                using (var conn = new DataServiceHelper().GetDBConnection())
                {
                    conn.TimerLog.AddRange(items.Select(x => new TimerLog { Item = JsonConvert.SerializeObject(x) }));
                    // The return value reflects only this first save. If a later step throws a
                    // non-validation exception, the general catch still returns true once the logs
                    // were saved.
                    retVal = conn.SaveChanges() > 0;
                    conn.RecentLogItem.AddRange(items.Where(i => i.MatterId.HasValue).Select(i => new RecentLogItem(i)));
                    conn.SaveChanges();

                    // Keeps only the 20 rows with the highest Id. LIMIT inside the subquery needs
                    // a SQL dialect that supports it.
                    conn.Database.ExecuteSqlCommand(
                        "DELETE FROM RecentLogItems WHERE Id NOT IN (SELECT Id FROM RecentLogItems ORDER BY Id DESC LIMIT 20);");
                    conn.SaveChanges();

                    foreach(var matterId in items.Where(i => i.MatterId.HasValue).Select(i => i.MatterId).Distinct())
                    {
                        if (matterId != null)
                        {
                            AddRecentTerminalNode((int)matterId);
                        }
                    }
                }
                return retVal;
            }
            catch (DbEntityValidationException dbEx)
            {
                var lstStr = dbEx.EntityValidationErrors.SelectMany(x => x.ValidationErrors).Select(x => x.ErrorMessage);
                var errString = String.Join("; ", lstStr);
                var newEx = new DbEntityValidationException(dbEx.Message + " The validation errors are: " + errString, dbEx.EntityValidationErrors);
                Log.Error(newEx, "\nError Batch records below: ");
                Log.Information(JsonConvert.SerializeObject(items));
                throw newEx;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "\nException occured while saving records : ");
                return retVal;
            }
        }

        #endregion Timer Log Save
    }
}
