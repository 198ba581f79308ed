/*
 * Loads or refreshes the locally stored hierarchy of groups, clients and matters, and returns it.
 * Without sync, it only reads the single JSON row in the TORRIDORData table. With sync, it sends
 * the row's last update time to the API, merges the returned deletions and changes into the stored
 * JSON, and saves it. It then rebuilds the PathNodes and TerminalNodes tables from that JSON as a
 * tree of path levels ending in one terminal node per matter. Every path also refreshes the shared
 * AssignedMattersClass.AssignedMattersList with the returned matter ids, and the collected trace
 * is logged when the method exits.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SyriZo.Helper;
using SyriZo.Models;
using Newtonsoft.Json;
using Serilog;

namespace SyriZo
{
    public partial class DataService : IDataService
    {
        /// <summary>
        /// Returns the stored or freshly merged hierarchy, or null when nothing is stored, the
        /// context is null, or an exception is caught and logged.
        /// </summary>
        public async Task<GroupsClientsMatters> TORRIDORData(bool sync = false)
        {

            // Collects a trace of the sync inputs and outputs; the finally block writes it to the
            // log on every exit, including early returns.
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("TORRIDORData :");

            try
            {
                // The context is disposed when the using block ends, so every query and save below
                // must finish inside it.
                using (var mSqliteDbContext = new DataServiceHelper().GetDBConnection())
                {
                    if (mSqliteDbContext != null)
                    {

                        // Read-only path: no API call and no table rebuild, only the first stored
                        // row is used.
                        if (!sync)
                        {
                            if (mSqliteDbContext.TORRIDORData.Any()
                                && mSqliteDbContext.TORRIDORData.First().Data != null)
                            {
                                var torridorDataDetails = JsonConvert.DeserializeObject<GroupsClientsMatters>(
                                    mSqliteDbContext.TORRIDORData.First().Data);
                                // The shared id list is reset on every return path so callers see
                                // ids that match the hierarchy just returned, or null when there
                                // is none.
                                AssignedMattersClass.AssignedMattersList =
                                    torridorDataDetails.Matters?.Select(x => x.MatterId).ToList();
                                return torridorDataDetails;
                            }

                            AssignedMattersClass.AssignedMattersList = null;
                            return null;
                        }

                        // Stays null when nothing has been stored yet; the API call and the merge
                        // below both treat null as a first-time full load.
                        long? maxTimestampVal = null;

                        if (mSqliteDbContext.TORRIDORData.Any())
                        {
                            // Converts the stored local UpdatedOn to UTC milliseconds since the
                            // Unix epoch, truncated to a long; for example, 1.5 seconds after the
                            // epoch gives 1500.
                            maxTimestampVal =
                                (long)(mSqliteDbContext.TORRIDORData.First().UpdatedOn
                                    as DateTime?)?.ToUniversalTime()
                                .Subtract(new DateTime(1970, 1, 1)).TotalMilliseconds;
                        }

                        stringBuilder.AppendLine("maxTimestampVal : " + maxTimestampVal);
                        // Passes the timestamp so the API can return changes since the last sync,
                        // or everything when it is null.
                        var apiResponse = await ApiReference.TORRIDORData(maxTimestampVal);

                        stringBuilder.AppendLine("Data from API : " + apiResponse);

                        // A null response skips all merging and saving and only shows a toast; the
                        // previously stored data is still returned below.
                        if (apiResponse != null)
                        {
                            // Reuses the existing row or starts a new one whose Id of 0 later
                            // triggers an insert instead of an update.
                            var data = mSqliteDbContext.TORRIDORData.Any()
                                ? mSqliteDbContext.TORRIDORData.First()
                                : new TORRIDORTable();

                            GroupsClientsMatters torridorData = null;

                            if (data.Data != null)
                            {
                                // The previously saved hierarchy, deserialized so it can be merged
                                // in memory and serialized again.
                                torridorData = JsonConvert.DeserializeObject<GroupsClientsMatters>(data.Data);
                            }

                            // Deletions are applied only when there is saved data to remove them
                            // from.
                            if (apiResponse.deletedMatters != null
                                && apiResponse.deletedMatters.Count > 0
                                && torridorData != null)
                            {
                                foreach (var matter in apiResponse.deletedMatters)
                                {
                                    // Remove deleted matters from saved TORRIDOR data
                                    var recordToBeDeleted =
                                            torridorData.Matters
                                                ?.Where(x => x.MatterId == matter.matterId);
                                        // A matter is removed only on exactly one match by id;
                                        // zero or several matches leave the list as it is.
                                        if (recordToBeDeleted.Count() == 1)
                                        {
                                        var matterToBeDeleted = recordToBeDeleted.First();
                                        torridorData.Matters?.Remove(matterToBeDeleted);
                                    }

                                    // Removing deleted matters from recent terminal nodes
                                    mSqliteDbContext.RecentTerminalNode.RemoveRange(
                                        mSqliteDbContext.RecentTerminalNode.Where(r =>
                                            r.MatterId == matter.matterId));

                                    // Clear AutoClassify data when it refers to a deleted matter
                                    if (mSqliteDbContext.AutoClassifyTORRIDOR.Any(a =>
                                        a.MatterId == matter.matterId))
                                    {
                                        // Any AutoClassify row that refers to a deleted matter
                                        // wipes the whole AutoClassifyGCMs table, not just that
                                        // row, and resets its SQLite autoincrement counter.
                                        mSqliteDbContext.Database.ExecuteSqlCommand(
                                            "DELETE FROM AutoClassifyGCMs;");
                                        mSqliteDbContext.Database.ExecuteSqlCommand(
                                            "DELETE FROM SQLITE_SEQUENCE WHERE name='AutoClassifyGCMs';");
                                        // SQLite cannot run VACUUM inside a transaction, so Entity
                                        // Framework is told not to wrap this command in one.
                                        mSqliteDbContext.Database.ExecuteSqlCommand(
                                            System.Data.Entity.TransactionalBehavior.DoNotEnsureTransaction,
                                            "VACUUM;");
                                    }

                                    // Saves the RecentTerminalNode removals for this matter before
                                    // the next deleted matter is processed.
                                    mSqliteDbContext.SaveChanges();
                                }

                                // Writes the pruned hierarchy back, sorted, so the row reflects
                                // the deletions even when the response has no additions or
                                // updates.
                                data.Data = JsonConvert.SerializeObject(SortData(torridorData));
                            }

                            if (apiResponse.groupsClientsMatters != null)
                            {
                                // A response whose three lists are all null or empty changes
                                // nothing here, leaving any result of the deletion step in place.
                                if (apiResponse.groupsClientsMatters.Groups?.Count > 0
                                    || apiResponse.groupsClientsMatters.Clients?.Count > 0
                                    || apiResponse.groupsClientsMatters.Matters?.Count > 0)
                                {
                                    // Saving all Groups, Clients, Matters - Firstime data insertion
                                    if (maxTimestampVal == null)
                                    {
                                        // On first load only active matters are kept; inactive
                                        // matters are simply dropped.
                                        apiResponse.groupsClientsMatters.Matters =
                                            apiResponse.groupsClientsMatters.Matters?.Where(x => x.Active).ToList();

                                        // Replaces the row's JSON outright, because there is no
                                        // earlier timestamp and so no saved data to merge with.
                                        data.Data =
                                            JsonConvert.SerializeObject(SortData(apiResponse.groupsClientsMatters));
                                    }
                                    else if (torridorData != null)
                                    {
                                        // Updating or Adding Groups
                                        foreach (var group in apiResponse.groupsClientsMatters.Groups)
                                        {
                                            // Groups are matched by GroupId; exactly one match has
                                            // its fields overwritten, otherwise the incoming group
                                            // is appended.
                                            var recordToBeUpdated =
                                                torridorData.Groups
                                                    ?.Where(x => x.GroupId == group.GroupId);
                                                if (recordToBeUpdated.Count() == 1)
                                                {
                                                    var updatedGroup = recordToBeUpdated.First();

                                                    // Only these five fields are copied, so any other
                                                    // field on the saved group keeps its earlier value.
                                                    updatedGroup.GroupPrefix =
                                                        group.GroupPrefix;
                                                    updatedGroup.GroupName =
                                                        group.GroupName;
                                                    updatedGroup.ClassificationId =
                                                        group.ClassificationId;
                                                    updatedGroup.CreateTs =
                                                        group.CreateTs;
                                                    updatedGroup.UpdateTs =
                                                        group.UpdateTs;
                                                }
                                            else
                                                torridorData.Groups.Add(group);
                                        }

                                        // Updating or Adding Clients
                                        foreach (var client in apiResponse.groupsClientsMatters.Clients)
                                        {
                                            // Clients follow the same rule as groups, matched by
                                            // ClientId.
                                            var recordToBeUpdated =
                                                torridorData.Clients
                                                    ?.Where(x => x.ClientId == client.ClientId);
                                                if (recordToBeUpdated.Count() == 1)
                                                {
                                                    var updatedClient = recordToBeUpdated.First();

                                                    updatedClient.ClientName =
                                                        client.ClientName;
                                                    updatedClient.GroupId =
                                                        client.GroupId;
                                                    updatedClient.ClassificationId =
                                                        client.ClassificationId;
                                                    updatedClient.CreateTs =
                                                        client.CreateTs;
                                                    updatedClient.UpdateTs =
                                                        client.UpdateTs;
                                                }
                                            else
                                                torridorData.Clients.Add(client);
                                        }

                                        // Updating or Adding Matters
                                        foreach (var matter in apiResponse.groupsClientsMatters.Matters)
                                        {
                                            // Matters are matched by MatterId; an active flag
                                            // decides between updating, removing and adding.
                                            var recordToBeUpdated =
                                                torridorData.Matters
                                                    ?.Where(x => x.MatterId == matter.MatterId);
                                                if (recordToBeUpdated.Count() == 1)
                                                {
                                                    var updatedMatter = recordToBeUpdated.First();

                                                    // A saved matter that the API now reports as
                                                    // inactive is removed from the local hierarchy.
                                                    if (!matter.Active)
                                                    {
                                                        torridorData.Matters.Remove(updatedMatter);
                                                    }
                                                    else
                                                    {
                                                        updatedMatter.MatterName =
                                                            matter.MatterName;
                                                        updatedMatter.ClientId =
                                                            matter.ClientId;
                                                        updatedMatter.ClassificationId =
                                                            matter.ClassificationId;
                                                        updatedMatter.CreateTs =
                                                            matter.CreateTs;
                                                        updatedMatter.UpdateTs =
                                                            matter.UpdateTs;
                                                    }
                                                }
                                            else if (matter.Active)
                                                torridorData.Matters.Add(matter);
                                        }

                                        // Saves the merged result, sorted, over the earlier JSON.
                                        data.Data =
                                            JsonConvert.SerializeObject(SortData(torridorData));
                                    }
                                    else if (torridorData == null)
                                    {
                                        // A timestamp exists but no JSON was saved, so the API
                                        // hierarchy is stored as it was received, without
                                        // filtering inactive matters.
                                        data.Data =
                                            JsonConvert.SerializeObject(SortData(apiResponse.groupsClientsMatters));
                                    }
                                }
                            }

                            stringBuilder.Append("\nData from API Sorted : " + data.Data);

                            // Local time is stored here; the next sync converts it to UTC before
                            // sending it.
                            data.UpdatedOn = DateTime.Now;

                            // An Id of 0 means the row was created above and has never been saved.
                            if (data.Id == 0)
                            {
                                mSqliteDbContext.TORRIDORData.Add(data);
                            }
                            else
                            {
                                // Re-reads the row by Id and copies the new JSON and timestamp
                                // onto it before saving.
                                var entity = mSqliteDbContext.TORRIDORData
                                    .SingleOrDefault(x => x.Id == data.Id);

                                if (entity != null)
                                {
                                    entity.Data = data.Data;
                                    entity.UpdatedOn = data.UpdatedOn;
                                }
                            }

                            // Persists the hierarchy before the node tables are rebuilt from it,
                            // so a failure while rebuilding still leaves the JSON saved.
                            mSqliteDbContext.SaveChanges();

                            if (data.Data != null)
                            {
                                // The node tables are rebuilt from the saved JSON, so they reflect
                                // the merged result and not just the API changes.
                                var groupsClientsMatters =
                                    JsonConvert.DeserializeObject<GroupsClientsMatters>(data.Data);
                                // Empties both node tables and resets their autoincrement
                                // counters, so the rebuild starts from an empty tree rather than
                                // adding to it.
                                await mSqliteDbContext.Database.ExecuteSqlCommandAsync("DELETE FROM PathNodes;");

                                await mSqliteDbContext.Database.ExecuteSqlCommandAsync(
                                    "DELETE FROM SQLITE_SEQUENCE WHERE name='PathNodes';");

                                await mSqliteDbContext.Database.ExecuteSqlCommandAsync("DELETE FROM TerminalNodes;");
                                await mSqliteDbContext.Database.ExecuteSqlCommandAsync(
                                    "DELETE FROM SQLITE_SEQUENCE WHERE name='TerminalNodes';");
                                await mSqliteDbContext.Database.ExecuteSqlCommandAsync(
                                    System.Data.Entity.TransactionalBehavior.DoNotEnsureTransaction, "VACUUM;");

                                // Commits the tracked changes before any new nodes are added.
                                await mSqliteDbContext.SaveChangesAsync();

                                // The three level counters give each node its depth;
                                // matterLevelIndex is always clientLevelIndex, which is one past
                                // the client's own level.
                                var matterLevelIndex = 0;
                                var levelIndex = 0;
                                var clientLevelIndex = 0;
                                var clientNodeId = 0;
                                var matterNodeId = 0;
                                var lastInsertID = 0;

                                // Nodes are gathered in memory and saved in one batch at the end,
                                // so their ids and parent ids come from InsertLevelAndGetIdNew
                                // working on these lists.
                                var pathNodeToAdd = new List<PathNode>();
                                var terminalNodeToAdd = new List<TerminalNode>();
                                var dupNodeStringBuilder = new StringBuilder();

                                // Each group builds its own branch starting from a fresh root node
                                // at level 0 with parent id 0.
                                foreach (var group in groupsClientsMatters.Groups)
                                {
                                    levelIndex = 0;
                                    lastInsertID = 0;
                                    lastInsertID =
                                        InsertLevelAndGetIdNew(pathNodeToAdd, new PathNode
                                        {
                                            LevelIndex = levelIndex++,
                                            ParentId = lastInsertID,
                                            LevelText = "velveza"
                                        });

                                    // Splits the group prefix on backslashes and drops empty
                                    // parts, so a prefix of a\b gives two levels, a and b.
                                    var pathPrefix = group.GroupPrefix?.PrefixName?.Split(new[] { @"\" },
                                    StringSplitOptions.RemoveEmptyEntries);

                                    if (pathPrefix != null && pathPrefix.Count() > 0)
                                    {
                                        // Each prefix part becomes a node one level deeper than
                                        // the last, chained by parent id; for a\b the parts land
                                        // at levels 1 and 2 and levelIndex ends at 3.
                                        for (; levelIndex <= pathPrefix.Length; levelIndex++)
                                        {
                                            lastInsertID = InsertLevelAndGetIdNew(pathNodeToAdd, new PathNode
                                            {
                                                LevelIndex = levelIndex,
                                                ParentId = lastInsertID,
                                                LevelText = pathPrefix[levelIndex - 1].ToLower()
                                            });
                                        }
                                    }

                                    // The group name node sits under the last prefix node, or
                                    // under the root when there is no prefix; with the a\b prefix
                                    // it is at level 3, and without a prefix at level 1.
                                    lastInsertID =
                                        InsertLevelAndGetIdNew(pathNodeToAdd, new PathNode
                                        {
                                            LevelIndex = levelIndex++,
                                            ParentId = lastInsertID,
                                            LevelText = group.GroupName.ToLower()
                                        });

                                    // Clients are attached to their group by GroupId; a client
                                    // whose GroupId matches no group gets no node.
                                    foreach (var client in groupsClientsMatters.Clients.Where(x =>
                                        x.GroupId == group.GroupId))
                                    {
                                        // Every client of the group starts at the same depth, one
                                        // below the group node, for example level 4 with the a\b
                                        // prefix.
                                        clientLevelIndex = levelIndex;
                                        clientNodeId =
                                            InsertLevelAndGetIdNew(pathNodeToAdd, new PathNode
                                            {
                                                LevelIndex = clientLevelIndex++,
                                                ParentId = lastInsertID,
                                                LevelText = client.ClientName.ToLower()
                                            });

                                        // Matters hang under their client node one level deeper
                                        // and are marked terminal with the server's MatterId.
                                        foreach (var matter in groupsClientsMatters.Matters.Where(x =>
                                            x.ClientId == client.ClientId))
                                        {
                                            matterLevelIndex = clientLevelIndex;
                                            matterNodeId =
                                                InsertLevelAndGetIdNew(pathNodeToAdd, new PathNode
                                                {
                                                    LevelIndex = matterLevelIndex,
                                                    ParentId = clientNodeId,
                                                    ServerId = matter.MatterId,
                                                    LevelText = matter.MatterName.ToLower(),
                                                    IsTerminal = true
                                                });

                                            // A return of -1 is treated as a duplicate node: it is
                                            // logged and gets no terminal row.
                                            if (matterNodeId == -1)
                                            {
                                                dupNodeStringBuilder.AppendLine(matterLevelIndex + " : " +
                                                                                clientNodeId + " : e: " +
                                                                                matter.MatterId);
                                            }
                                            else
                                            {
                                                // The terminal path joins the prefix, group, client
                                                // and matter names after each passes through
                                                // Constants.GetSafePath; an absent prefix becomes an
                                                // empty string.
                                                var terminalFullPath = System.IO.Path.Combine(
                                                    Constants.GetSafePath((group.GroupPrefix?.PrefixName
                                                                           ?? string.Empty)),
                                                    Constants.GetSafePath(group.GroupName),
                                                    Constants.GetSafePath(client.ClientName),
                                                    Constants.GetSafePath(matter.MatterName));

                                                // Links the terminal row to the path node id just
                                                // returned, with the same level and matter id, and a
                                                // lowercased full path.
                                                InsertLineageColumnNew(terminalNodeToAdd, new TerminalNode
                                                {
                                                    NLevelId = matterNodeId,
                                                    LevelIndex = matterLevelIndex,
                                                    ServerId = matter.MatterId,
                                                    TerminalFullPath = terminalFullPath.ToLower()
                                                });
                                            }
                                        }
                                    }
                                }

                                // Written on every sync that reaches the rebuild, even when no
                                // duplicates were found.
                                Log.Warning("Duplicate Node: " + dupNodeStringBuilder.ToString());

                                var stopWatch = new Stopwatch();
                                stopWatch.Start();

                                // Both tables are filled in one SaveChangesAsync call after the
                                // whole tree is built, and the stopwatch times only this save.
                                mSqliteDbContext.PathNode.AddRange(pathNodeToAdd);
                                mSqliteDbContext.TerminalNode.AddRange(terminalNodeToAdd);
                                await mSqliteDbContext.SaveChangesAsync();

                                stopWatch.Stop();

                                var timeRequired = stopWatch.Elapsed;
                                var totalSeconds = timeRequired.TotalSeconds;
                            }
                        }
                        else
                        {
                            // Only a null API response leads here; the stored data is still read
                            // and returned below.
                            Constants.ToastNotification("Unable to fetch TORRIDOR's. Please retry later.", 3000);
                        }

                        // After a sync, the stored row is what is returned, not the raw API
                        // response, so callers get the merged hierarchy.
                        if (mSqliteDbContext.TORRIDORData.Any())
                        {
                            if (mSqliteDbContext.TORRIDORData.First()?.Data != null)
                            {
                                var storedData = JsonConvert.DeserializeObject<GroupsClientsMatters>(
                                    mSqliteDbContext.TORRIDORData.First().Data);
                                AssignedMattersClass.AssignedMattersList =
                                    storedData?.Matters?.Select(x => x.MatterId).ToList();
                                return storedData;
                            }

                            AssignedMattersClass.AssignedMattersList = null;
                            return null;
                        }

                        // Runs only when the table has no row at this point; the list is set from
                        // the response, or to null when the response is null.
                        AssignedMattersClass.AssignedMattersList =
                            apiResponse?.groupsClientsMatters?.Matters
                                ?.Select(x => x.MatterId)
                                .ToList();

                        return apiResponse?.groupsClientsMatters;
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure in reading, the API call, merging or saving is logged here and the
                // method falls through to return null.
                Log.Error(e, "DataService : TORRIDORData");
            }
            finally
            {
                // Runs after every return as well as after a caught exception, so the trace is
                // logged once per call.
                Serilog.Log.Information(stringBuilder.ToString());
            }

            // Reached only after a caught exception or when the database context could not be
            // created.
            return null;
        }
    }
}
