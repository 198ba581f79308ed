/*
 * Keeps a local Entity Framework store of L1 entries (GroupId, GroupName), L2 entries (ClientId)
 * and L3 entries (MatterId, with tasks and subtasks) in step with changes fetched from a server,
 * and offers read and write helpers over that store. GCMTSModifiedAfter asks for changes since the
 * stored last-sync time. It removes matters listed as unassigned, archived or deleted, inserts or
 * updates the rest of the tree along with a file-system style path for each matter, and then
 * advances the sync time. Each read method opens its own context and returns a materialised list.
 * The AddToContext overloads batch inserts and may hand back a replacement context, and
 * SaveBandwidthTimerLog stores network measurements.
 */
using SyriZo.Helper;
using SyriZo.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;

namespace SyriZo
{
    public partial class DataService : IDataService
    {
        /// <summary>
        /// Removes matters in three passes, then inserts or updates the rest in one pass, and
        /// returns only the L3Path rows created in this run. Paths that already existed and were
        /// only rewritten are not in the result. The caller gets an empty list when the connection
        /// is null. If any step throws, the caller gets the partly built list.
        /// </summary>
        public async Task<List<L3Path>> GCMTSModifiedAfter()
        {
            // logMsg collects timing and batch details for this run and is written once in the
            // finally block, so it is logged on success and on failure alike.
            System.Text.StringBuilder logMsg = new System.Text.StringBuilder();
            List<L3Path> l3PathLst = new List<L3Path>();
            logMsg.Append("GCMTSModifiedAfter :");
            try
            {
                using (var ConObj = new DataServiceHelper().GetDBConnection())
                {
                    // With a null connection none of the sync runs, LastGCMTSSync stays unchanged
                    // and the empty list is returned.
                    if (ConObj != null)
                    {
                        Stopwatch s = new Stopwatch();
                        s.Start();
                        // Seconds since the Unix epoch in UTC, truncated by the cast: a moment
                        // 100.9 seconds after the epoch is stored as 100. The value is taken
                        // before the request is sent and written to LastGCMTSSync only at the end,
                        // so the next run asks for changes from a point no later than the start of
                        // this download.
                        Int64 syncStartedAt = (Int64)(DateTime.Now.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
                        // The request is keyed on the LastGCMTSSync of the first User row; First
                        // throws when that table is empty, which lands in the catch and returns
                        // the empty list.
                        GCMTSResponse detailsDownloaded = await ApiReference.WithGCMTSDataModifiedAfter(ConObj.User.First()
                        .LastGCMTSSync);
                        List<L1> gcmtsBatch = detailsDownloaded.groupData;
                        logMsg.AppendLine("Request completed in: " + s.Elapsed.TotalSeconds);

                        // Unassigned groups
                        List<L1> unassignedGroups = detailsDownloaded.unassignedGroupData;
                        // Matters under unassigned groups are removed locally together with their
                        // tasks, subtasks and path row; the L1 and L2 entries carried in this list
                        // are not changed.
                        if (unassignedGroups != null && unassignedGroups.Count > 0)
                        {
                            foreach (L1 l1 in unassignedGroups)
                            {
                                if (l1.L2s != null)
                                {
                                    foreach (L2 l2 in l1.L2s)
                                    {
                                        if (l2.L3s != null)
                                        {
                                            foreach (L3 l3 in l2.L3s)
                                            {
                                                // Two lookups of the same MatterId: l3ToDel eagerly
                                                // loads tasks with their subtasks so they can be
                                                // removed below, while storedL3 serves only the
                                                // existence check.
                                                L3 l3ToDel = ConObj.L3.Where(m => m.MatterId == l3.MatterId)
                                                    .Include(m => m.MatterTasks.Select(mt => mt.MatterSubTasks)).FirstOrDefault();

                                                L3 storedL3 = ConObj.L3.Where(m => m.MatterId == l3.MatterId).FirstOrDefault();

                                                L3Path l3PathToDel = ConObj.L3Path
                                                    .Where(m => m.MatterId == l3.MatterId).FirstOrDefault();
                                                // Removal happens only when both the L3 and its
                                                // L3Path exist locally; a matter with no path row,
                                                // or not stored at all, is left as it is.
                                                if (storedL3 != null && l3PathToDel != null)
                                                {
                                                    // Children go before the L3 itself, subtasks first,
                                                    // so no task or subtask row is left referring to the
                                                    // removed matter.
                                                    ConObj.MatterSubTask.RemoveRange(l3ToDel.MatterTasks.SelectMany(mt => mt.MatterSubTasks));
                                                    ConObj.MatterTask.RemoveRange(l3ToDel.MatterTasks);
                                                    ConObj.L3.Remove(l3ToDel);
                                                    ConObj.L3Path.Remove(l3PathToDel);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            // Saved per pass, so these removals are committed before the archived
                            // pass and the upsert pass run their own database queries.
                            await ConObj.SaveChangesAsync();
                        }

                        // Archived groups
                        List<L1> archivedGroups = detailsDownloaded.archivedGroupData;
                        // Archived groups go through the same per-matter removal as unassigned
                        // groups: matter, tasks, subtasks and path are dropped only when both the
                        // L3 and its L3Path are found.
                        if (archivedGroups != null && archivedGroups.Count > 0)
                        {
                            foreach (L1 l1 in archivedGroups)
                            {
                                if (l1.L2s != null)
                                {
                                    foreach (L2 l2 in l1.L2s)
                                    {
                                        if (l2.L3s != null)
                                        {
                                            foreach (L3 l3 in l2.L3s)
                                            {
                                                L3 l3ToDel = ConObj.L3.Where(m => m.MatterId == l3.MatterId)
                                                    .Include(m => m.MatterTasks.Select(mt => mt.MatterSubTasks)).FirstOrDefault();

                                                L3 storedL3 = ConObj.L3.Where(m => m.MatterId == l3.MatterId).FirstOrDefault();

                                                L3Path l3PathToDel = ConObj.L3Path
                                                    .Where(m => m.MatterId == l3.MatterId).FirstOrDefault();
                                                if (storedL3 != null && l3PathToDel != null)
                                                {
                                                    ConObj.MatterSubTask.RemoveRange(l3ToDel.MatterTasks.SelectMany(mt => mt.MatterSubTasks));
                                                    ConObj.MatterTask.RemoveRange(l3ToDel.MatterTasks);
                                                    ConObj.L3.Remove(l3ToDel);
                                                    ConObj.L3Path.Remove(l3PathToDel);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            await ConObj.SaveChangesAsync();
                        }

                        // Deleted L3s
                        List<int> deletedL3s = detailsDownloaded.deletedGroupData;
                        // deletedGroupData carries bare MatterId values rather than a group tree,
                        // so each id is looked up directly with no L1 or L2 walk.
                        if (deletedL3s != null && deletedL3s.Count > 0)
                        {
                            foreach (int l3 in deletedL3s)
                            {
                                L3 l3ToDel = ConObj.L3.Where(m => m.MatterId == l3)
                                    .Include(m => m.MatterTasks.Select(mt => mt.MatterSubTasks)).FirstOrDefault();

                                L3 storedL3 = ConObj.L3.Where(m => m.MatterId == l3).FirstOrDefault();

                                L3Path l3PathToDel = ConObj.L3Path
                                    .Where(m => m.MatterId == l3).FirstOrDefault();
                                // Same rule as the passes above: both the L3 and its path row must
                                // exist, otherwise the id is skipped silently.
                                if (storedL3 != null && l3PathToDel != null)
                                {
                                    ConObj.MatterSubTask.RemoveRange(l3ToDel.MatterTasks.SelectMany(mt => mt.MatterSubTasks));
                                    ConObj.MatterTask.RemoveRange(l3ToDel.MatterTasks);
                                    ConObj.L3.Remove(l3ToDel);
                                    ConObj.L3Path.Remove(l3PathToDel);
                                }
                            }
                            await ConObj.SaveChangesAsync();
                        }

                        List<PathNode> pathLstFromServer = new List<PathNode>();
                        List<TerminalNode> terminalNodes = new List<TerminalNode>();

                        System.Text.StringBuilder duplicatePaths = new System.Text.StringBuilder();
                        duplicatePaths.AppendLine("Duplicate Paths: ");
                            // With no group data nothing is upserted and LastGCMTSSync is not
                            // advanced, even though the removals above are already saved, so the
                            // next run requests changes from the same earlier point.
                            if (gcmtsBatch != null && gcmtsBatch.Count > 0)
                            {
                                // Logs the count and the GroupId of the first and last entries in
                                // the order the server sent them.
                                logMsg.AppendLine(string.Format("Total L1s: {0}, Min L1 a : {1}, Max L1 a : {2}", gcmtsBatch?.Count, gcmtsBatch.First().GroupId, gcmtsBatch.Last().GroupId));
                                foreach (L1 l1 in gcmtsBatch)
                                {
                                    // A known L1 has its fields overwritten and its children
                                    // merged by id; an unknown L1 is added with its whole incoming
                                    // graph. Local rows absent from the server data are never
                                    // removed here, only through the three removal lists above.
                                    L1 l1FromDB = ConObj.L1.Where(g => g.GroupId == l1.GroupId)
                                        .FirstOrDefault();

                                    if (l1FromDB != null)
                                    {
                                        l1FromDB.GroupId = l1.GroupId;
                                        l1FromDB.GroupName = l1.GroupName;
                                        l1FromDB.PrefixName = l1.PrefixName;

                                        // A null L2s list leaves the stored children untouched,
                                        // and only the L1's own fields are updated.
                                        if (l1.L2s != null)
                                        {
                                            // The explicit load fills l1FromDB.L2s from the
                                            // database, so the ClientId match below sees every
                                            // stored client and not only those already tracked.
                                            ConObj.Entry(l1FromDB).Collection(g => g.L2s).Load();
                                            foreach (L2 l2 in l1.L2s)
                                            {
                                                L2 l2FromDB = l1FromDB.L2s.Where(c => c.ClientId == l2.ClientId)
                                                    .FirstOrDefault();

                                                if (l2FromDB != null)
                                                {
                                                    // This client's L3s are loaded before the MatterId
                                                    // match so that a stored matter is found instead of
                                                    // being added a second time.
                                                    ConObj.Entry(l2FromDB).Collection(c => c.L3s).Load();
                                                    l2FromDB.ClientId = l2.ClientId;
                                                    l2FromDB.ClientName = l2.ClientName;
                                                    if (l2.L3s != null)
                                                    {
                                                        foreach (L3 l3 in l2.L3s)
                                                        {
                                                            L3 l3FromDB = l2FromDB.L3s.Where(m => m.MatterId == l3.MatterId)
                                                                .FirstOrDefault();

                                                            // An existing matter gets its name updated. Its
                                                            // tasks are merged by MatterTaskId and their
                                                            // subtasks by MatterSubTaskId. Unmatched incoming
                                                            // items are attached as new, and stored tasks or
                                                            // subtasks missing from the incoming data are kept.
                                                            if (l3FromDB != null)
                                                            {
                                                                ConObj.Entry(l3FromDB).Collection(m => m.MatterTasks).Load();
                                                                l3FromDB.MatterId = l3.MatterId;
                                                                l3FromDB.MatterName = l3.MatterName;

                                                                //Matter Tasks
                                                                foreach (MatterTask t in l3.MatterTasks)
                                                                {
                                                                    MatterTask matterTask = l3FromDB.MatterTasks.Where(ta => ta.MatterTaskId == t.MatterTaskId).FirstOrDefault();
                                                                    if (matterTask != null)
                                                                    {
                                                                        // Subtasks are loaded before the MatterSubTaskId
                                                                        // match for the same reason the tasks were loaded
                                                                        // above.
                                                                        ConObj.Entry(matterTask).Collection(mt => mt.MatterSubTasks).Load();
                                                                        matterTask.MatterTaskId = t.MatterTaskId;
                                                                        matterTask.MatterTaskName = t.MatterTaskName;
                                                                        //Matter Sub Tasks
                                                                        foreach (MatterSubTask st in t.MatterSubTasks)
                                                                        {
                                                                            MatterSubTask matterSubTask = matterTask.MatterSubTasks.Where(sta => sta.MatterSubTaskId == st.MatterSubTaskId).FirstOrDefault();
                                                                            if (matterSubTask != null)
                                                                            {
                                                                                matterSubTask.MatterSubTaskId = st.MatterSubTaskId;
                                                                                matterSubTask.MatterSubTaskName = st.MatterSubTaskName;
                                                                            }
                                                                            else
                                                                            {
                                                                                //Add new matter subtask
                                                                                matterTask.MatterSubTasks.Add(st);
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        //Add new task
                                                                        l3FromDB.MatterTasks.Add(t);
                                                                    }
                                                                }

                                                                // Create new L3Path

                                                                string l3Path = Path.Combine(
                                                                     Constants.GetSafePath(l1.PrefixName == null ? "" : l1.PrefixName),
                                                                     Constants.GetSafePath(l1.GroupName),
                                                                     Constants.GetSafePath(l2.ClientName),
                                                                     Constants.GetSafePath(l3.MatterName)
                                                                    );

                                                                // Each GetSafePath result is joined by Path.Combine,
                                                                // which skips empty segments, and a null PrefixName
                                                                // becomes an empty string. With no prefix, group G,
                                                                // client C and matter M, the result is G\C\M on
                                                                // Windows, if GetSafePath returns those names
                                                                // unchanged.
                                                                L3Path l3PathFromDB = ConObj.L3Path.Where(l3p => l3p.MatterId == l3.MatterId)
                                                                    .FirstOrDefault();
                                                                // An existing path row is tracked, so assigning
                                                                // MatterPath is enough for the final
                                                                // SaveChangesAsync to write it; a missing one is
                                                                // queued in l3PathLst and added after the loop.
                                                                if (l3PathFromDB != null)
                                                                {
                                                                    l3PathFromDB.MatterPath = l3Path;
                                                                }
                                                                else {
                                                                    //Add new L3Path
                                                                    l3PathLst.Add(new L3Path
                                                                    {
                                                                        MatterId = l3.MatterId,
                                                                        MatterPath = l3Path
                                                                    });
                                                                }
                                                            }
                                                            else
                                                            {
                                                                //Add new L3
                                                                l2FromDB.L3s.Add(l3);

                                                                // Create new L3Path

                                                                string l3Path = Path.Combine(
                                                                     Constants.GetSafePath(l1.PrefixName == null ? "" : l1.PrefixName),
                                                                     Constants.GetSafePath(l1.GroupName),
                                                                     Constants.GetSafePath(l2.ClientName),
                                                                     Constants.GetSafePath(l3.MatterName)
                                                                    );

                                                                // The new matter was attached above with its whole
                                                                // incoming task tree through the parent's
                                                                // collection. Its path is built the same way, and an
                                                                // existing path row with the same MatterId is
                                                                // updated rather than duplicated.
                                                                L3Path l3PathFromDB = ConObj.L3Path.Where(l3p => l3p.MatterId == l3.MatterId)
                                                                    .FirstOrDefault();
                                                                if (l3PathFromDB != null)
                                                                {
                                                                    l3PathFromDB.MatterPath = l3Path;
                                                                }
                                                                else
                                                                {
                                                                    //Add new L3Path
                                                                    l3PathLst.Add(new L3Path
                                                                    {
                                                                        MatterId = l3.MatterId,
                                                                        MatterPath = l3Path
                                                                    });
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    //Add new L2
                                                    l1FromDB.L2s.Add(l2);

                                                    // Create new L3Path

                                                    foreach (L3 newL3 in l2.L3s)
                                                    {
                                                        // A new client is attached with its full L3 graph,
                                                        // and each of its matters gets a path computed from
                                                        // the incoming names, not from stored ones.
                                                        string l3Path = Path.Combine(
                                                                 Constants.GetSafePath(l1.PrefixName == null ? "" : l1.PrefixName),
                                                                 Constants.GetSafePath(l1.GroupName),
                                                                 Constants.GetSafePath(l2.ClientName),
                                                                 Constants.GetSafePath(newL3.MatterName)
                                                                );

                                                        L3Path l3PathFromDB = ConObj.L3Path.Where(l3p => l3p.MatterId == newL3.MatterId)
                                                            .FirstOrDefault();
                                                        if (l3PathFromDB != null)
                                                        {
                                                            l3PathFromDB.MatterPath = l3Path;
                                                        }
                                                        else
                                                        {
                                                            //Add new L3Path
                                                            l3PathLst.Add(new L3Path
                                                            {
                                                                MatterId = newL3.MatterId,
                                                                MatterPath = l3Path
                                                            });
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        //Add New L1
                                        ConObj.L1.Add(l1);
                                        // A new L1 is added with its whole graph, and a path is
                                        // computed for each of its matters exactly as for a new
                                        // client.
                                        foreach (L2 l2 in l1.L2s)
                                        {
                                            foreach (L3 newL3 in l2.L3s)
                                            {
                                                string l3Path = Path.Combine(
                                                         Constants.GetSafePath(l1.PrefixName == null ? "" : l1.PrefixName),
                                                         Constants.GetSafePath(l1.GroupName),
                                                         Constants.GetSafePath(l2.ClientName),
                                                         Constants.GetSafePath(newL3.MatterName)
                                                        );

                                                L3Path l3PathFromDB = ConObj.L3Path.Where(l3p => l3p.MatterId == newL3.MatterId)
                                                    .FirstOrDefault();
                                                if (l3PathFromDB != null)
                                                {
                                                    l3PathFromDB.MatterPath = l3Path;
                                                }
                                                else
                                                {
                                                    //Add new L3Path
                                                    l3PathLst.Add(new L3Path
                                                    {
                                                        MatterId = newL3.MatterId,
                                                        MatterPath = l3Path
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }
                                // Queued path rows are added in one call after the loop, so every
                                // lookup made during the loop ran against the database as it stood
                                // before this batch.
                                ConObj.L3Path.AddRange(l3PathLst);

                                // The sync time goes out in the same SaveChangesAsync as the
                                // upserted data, so LastGCMTSSync advances only if that save
                                // succeeds.
                                UserDetails userDetails = ConObj.User.First();
                                userDetails.LastGCMTSSync = syncStartedAt;
                                await ConObj.SaveChangesAsync();

                                // New matter ids are appended to the shared AssignedMattersList
                                // only after the save has succeeded; they are not checked against
                                // ids the list already holds.
                                AssignedMattersClass.AssignedMattersList.AddRange(l3PathLst.Select(p => p.MatterId));
                                Serilog.Log.Information("Duplicate Matter Paths in Batch: " + duplicatePaths.ToString());
                            }
                        // Elapsed covers the server request, all three removal passes and the
                        // upsert with its save.
                        s.Stop();
                        Serilog.Log.Information("Total Time fetching GCMTS: " + s.Elapsed.TotalSeconds);
                    }
                }
                return l3PathLst;
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "DataService : GCMTSModifiedAfter");
                // On failure the list built so far is returned; its rows may not have been saved,
                // and LastGCMTSSync may not have moved.
                return l3PathLst;
            }
            finally
            {
                Serilog.Log.Information(logMsg.ToString());
            }
        }

        // Get GCMTS from DB List<L1>
        public List<L1> LocalGCMTSData()
        {
            // Returns the stored L1 tree with empty branches pruned. Loading every L2 and L3 row
            // first lets Entity Framework fill the navigation collections of the L1 entities read
            // afterwards from the same context. Tasks and subtasks are not loaded explicitly here.
            using (var ConObj = new DataServiceHelper().GetDBConnection())
            {
                ConObj.L2.Load();
                ConObj.L3.Load();
                List<L1> l1Lst = ConObj.L1.ToList();
                // A client with a null or empty L3 list is dropped, then any L1 left with no
                // clients is dropped. An L1 whose two clients both have zero matters disappears
                // entirely, while one with a single non-empty client keeps only that client.
                // Pruning affects only the returned objects and nothing is saved.
                l1Lst.ForEach(l1 => { l1.L2s?.RemoveAll(l2 => l2.L3s?.Any() != true); });
                l1Lst.RemoveAll(l1 => l1.L2s?.Any() != true);
                return l1Lst;
            }
        }

        // Get Paths from DB List<L3Path>
        public List<L3Path> GetL3Paths()
        {
            using (var ConObj = new DataServiceHelper().GetDBConnection())
            {
                // ToList runs the query before the context is disposed, so the caller receives a
                // complete list that no longer depends on this connection.
                return ConObj.L3Path.ToList();
            }
        }

        // Get Assigned Matters from DB        
        public List<int> GetAssignedMatterList()
        {
            using (var ConObj = new DataServiceHelper().GetDBConnection())
            {
                // Every MatterId in the local L3 table, including matters added by the sync above,
                // in whatever order the database returns them.
                return ConObj.L3.Select(l3 => l3.MatterId).ToList();
            }
        }

        /// <summary>
        /// Adds the entity and saves when count is a multiple of commitCount. With recreateContext
        /// it then disposes the context and returns a new one with automatic change detection off,
        /// so callers must carry on with the returned context. With commitCount 100, saves happen
        /// at counts 0, 100, 200 and so on. Entities added after the last multiple are not saved
        /// here, and a commitCount of zero throws DivideByZeroException.
        /// </summary>
        private TORRIDORClassificationContext AddToContext(TORRIDORClassificationContext context, L1 entity, int count, int commitCount, bool recreateContext)
        {
            context.Set<L1>().Add(entity);
            if (count % commitCount == 0)
            {
                context.SaveChanges();
                if (recreateContext)
                {
                    context.Dispose();
                    context = new TORRIDORClassificationContext();
                    context.Configuration.AutoDetectChangesEnabled = false;
                }
            }
            return context;
        }
        /// <summary>
        /// Same batching and context replacement as the L1 overload, applied to L3Path rows; the
        /// caller's count drives when SaveChanges runs.
        /// </summary>
        private TORRIDORClassificationContext AddToContext(TORRIDORClassificationContext context, L3Path entity, int count, int commitCount, bool recreateContext)
        {
            context.Set<L3Path>().Add(entity);
            if (count % commitCount == 0)
            {
                context.SaveChanges();
                if (recreateContext)
                {
                    context.Dispose();
                    context = new TORRIDORClassificationContext();
                    context.Configuration.AutoDetectChangesEnabled = false;
                }
            }
            return context;
        }

        /// <summary>
        /// Adds all the given measurements in one save and returns true only if at least one row
        /// was written. An empty list yields false, and any exception is logged and also yields
        /// false.
        /// </summary>
        public bool SaveBandwidthTimerLog(List<NetworkBandwidthParameters> networkBandwidthParameters)
        {
            bool operationResult = false;
            try
            {
                using (var ConObj = new DataServiceHelper().GetDBConnection())
                {
                    ConObj.NetworkBandwidthParameters.AddRange(networkBandwidthParameters);
                    operationResult = ConObj.SaveChanges() > 0;
                }               
                return operationResult;

            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "\nException occured while saving records : ");
                return operationResult;
            }
        }
    }
}
