/*
 * Wipes the local hierarchy tables and refills them from the paged GCMTS API. Each page's L1 → L2
 * → L3 tree is pruned of empty branches, given one L3Path per distinct folder path, and saved.
 * Paging continues until the response stops reporting more data. The stored matter ids then
 * refresh the static AssignedMattersList, which decides whether auto-classify data is cleared.
 * Last comes the sync time stamp on the user row.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using System.Diagnostics;
using Serilog;
using System.Text;
using System.Linq;
using Newtonsoft.Json.Linq;
using SyriZo.Models;
using Newtonsoft.Json;
using System.IO;
using SyriZo.Helper;

namespace SyriZo
{
    public partial class DataService : IDataService
    {
        /// <summary>
        /// Returns true once every step completes; any exception is logged and yields false instead
        /// of propagating.
        /// </summary>
        public async Task<bool> FlushAndFetchGCMTS()
        {
            var sb = new StringBuilder();
            sb.Append("FlushAndFetchGCMTS :");
            try
            {
                using (var context = new DataServiceHelper().GetDBConnection())
                {
                    var sw = new Stopwatch();
                    sw.Start();
                    // Each statement runs on its own, so a failure in a later fetch leaves these
                    // six tables empty until a later run succeeds.
                    context.Database.ExecuteSqlCommand("DELETE FROM L3Path;");
                    context.Database.ExecuteSqlCommand("DELETE FROM MatterSubTasks;");
                    context.Database.ExecuteSqlCommand("DELETE FROM MatterTasks;");
                    context.Database.ExecuteSqlCommand("DELETE FROM L3;");
                    context.Database.ExecuteSqlCommand("DELETE FROM L2;");
                    context.Database.ExecuteSqlCommand("DELETE FROM L1;");

                    sb.AppendLine("Data flushed at: " + sw.Elapsed.TotalSeconds);

                    // Unix seconds taken before the first request, so the stored sync time marks
                    // when fetching began, e.g. 1970-01-01 plus 1000 seconds gives 1000.
                    var syncStartedAt = (long)(DateTime.Now.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
                    var maxGroupId = 0;
                    GCMTSResponse gcmtsResponse = null;
                    do
                    {
                        // maxGroupId works as the paging cursor: 0 for the first request, then the
                        // highest GroupId seen so far.
                        gcmtsResponse = await ApiReference.WithGCMTSData(maxGroupId);
                        var l1s = gcmtsResponse.groupData ?? new List<L1>();
                        sb.AppendLine(string.Format("Request for a: {0} completed at: {1}", maxGroupId, sw.Elapsed.TotalSeconds));
                        // A page with groups 5, 9 and 7 moves the cursor to 9; an empty page keeps
                        // the previous value.
                        maxGroupId = l1s.Select(l => l.GroupId).DefaultIfEmpty(maxGroupId).Max();

                        l1s.ForEach(l1 => 
                        {
                            // An L2 whose L3s list is null or empty counts as "no L3s" and is
                            // dropped.
                            l1.L2s?.RemoveAll(l2 => !(l2.L3s?.Any()).GetValueOrDefault());
                        });

                        // Runs after the L2 pruning, so an L1 whose L2s were all removed above is
                        // dropped too.
                        l1s.RemoveAll(l1 => !(l1.L2s?.Any()).GetValueOrDefault());
                        
                        var duplicatePaths = new StringBuilder();
                        duplicatePaths.AppendLine("Duplicate Paths: ");
                        if (l1s != null && l1s.Count > 0)
                        {
                            sb.AppendLine(string.Format("Total L1s: {0}, Min L1 a : {1}, Max L1 a : {2}", l1s?.Count, l1s.First().GroupId, l1s.Last().GroupId));
                            var l3PathList = new List<L3Path>();

                            foreach (L1 l1 in l1s)
                            {
                                if (l1.L2s != null)
                                {
                                    foreach (L2 l2 in l1.L2s)
                                    {
                                        if (l2.L3s != null)
                                        {
                                            foreach (L3 l3 in l2.L3s)
                                            {
                                                // A null PrefixName becomes an empty segment, which
                                                // Path.Combine skips.
                                                string nodePath = Path.Combine(Constants.GetSafePath(l1.PrefixName ?? ""),
                                                                               Constants.GetSafePath(l1.GroupName),
                                                                               Constants.GetSafePath(l2.ClientName),
                                                                               Constants.GetSafePath(l3.MatterName));

                                                // When several matters share one path, only the
                                                // first one met keeps an L3Path row; the lookup is a
                                                // linear scan of the list built so far.
                                                if (!l3PathList.Any(l3p => l3p.MatterPath.Equals(nodePath)))
                                                {
                                                    l3PathList.Add(new L3Path()
                                                    {
                                                        MatterId = l3.MatterId,
                                                        MatterPath = nodePath
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // Adding the L1s also adds the L2 and L3 objects reachable from them,
                            // since Entity Framework tracks the whole graph as new.
                            context.L1.AddRange(l1s);
                            context.L3Path.AddRange(l3PathList);
                            await context.SaveChangesAsync();

                            Log.Information("Duplicate Matter Paths in Batch: " + duplicatePaths.ToString());
                        }
                        duplicatePaths = null;
                        
                    } while (gcmtsResponse?.next ?? false);

                    // Read from the database after all pages, so it holds every saved matter id,
                    // not just the last page's.
                    AssignedMattersClass.AssignedMattersList = context.L3.Select(l3 => l3.MatterId).ToList();

                    var autoClassifyTORRIDOR = GetAutoClassifyTORRIDOR();
                    // Only clears when an auto-classify matter exists and is no longer among the
                    // assigned matters.
                    if (autoClassifyTORRIDOR != null && !AssignedMattersClass.AssignedMattersList.Contains(autoClassifyTORRIDOR.MatterId))
                    {
                        context.Database.ExecuteSqlCommand("DELETE FROM AutoClassifyGCMs;");
                        // Resets SQLite's AUTOINCREMENT counter for the table, so new rows number
                        // from the start again.
                        context.Database.ExecuteSqlCommand("DELETE FROM SQLITE_SEQUENCE WHERE name='AutoClassifyGCMs';");
                        // VACUUM cannot run inside a transaction in SQLite, hence the flag not to
                        // open one.
                        context.Database.ExecuteSqlCommand(System.Data.Entity.TransactionalBehavior.DoNotEnsureTransaction, "VACUUM;");
                    }

                    // First throws when the User table is empty, which ends in the catch and a
                    // false result.
                    var ud = context.User.First();

                    ud.LastGCMTSSync = syncStartedAt;

                    await context.SaveChangesAsync();

                    sw.Stop();

                    Log.Information("Total Time fetching GCMTS: " + sw.Elapsed.TotalSeconds);
                    sw = null;
                    
                }

                return true;
            } catch (Exception ex)
            {
                Log.Error(ex, "DataService : FlushAndFetchGCMTS");
                return false;
            } finally
            {
                // Runs on success and failure alike, so the timing text built so far is always
                // logged.
                Log.Information(sb.ToString());
            }
        }
    }
}
