/*
 * Pushes locally cached network bandwidth records to the server and refreshes the bandwidth
 * capture settings stored for the local user. SendBandwidthTimerLog drains the
 * NetworkBandwidthParameters table in batches of up to 100 rows ordered by Id. It deletes a batch
 * only after the API returns a non-empty result, and the IsBandwidthLogsSyncInProgress flag makes
 * a call that arrives during a run return at once. GetCaptureNetworkBandwidthAndSaveLocally reads
 * the CAPTURE_NETWORK_BANDWIDTH configuration for the user's origin and copies its status and
 * interval into the first stored user row. Failures are logged through Serilog and reported to
 * Bugsnag.
 */
using Bugsnag;
using SyriZo.Helper;
using SyriZo.Models;
using Ionic.Zip;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms.VisualStyles;

namespace SyriZo
{
    public partial class DataService : IDataService
    {
        /// <summary>
        /// Returns true when the local table ends up empty, and false when rows remain, a batch
        /// fails, or another run already holds the flag.
        /// </summary>
        public async Task<bool> SendBandwidthTimerLog()
        {
            // A call made while a sync is running returns false without touching the database.
            if (IsBandwidthLogsSyncInProgress)
            {
                return false;
            }
            IsBandwidthLogsSyncInProgress = true;
            StringBuilder logMsg = new StringBuilder();
            logMsg.AppendLine("SendBandwidthTimerLog");
            try
            {
                using (TORRIDORClassificationContext conObj = new DataServiceHelper().GetDBConnection())
                {
                    // The table is re-queried on each pass, so rows added during the sync are sent
                    // too; the loop ends only when the table is empty or a batch fails.
                    while (conObj.NetworkBandwidthParameters.Any())
                    {
                        List<NetworkBandwidthParameters> itemsToSend = conObj.NetworkBandwidthParameters.OrderBy(l => l.Id).Take(100).ToList();
                        if (itemsToSend != null && itemsToSend.Any())
                        {
                            try
                            {
                                List<NetworkBandwidthParameters> result = await ApiReference.SendNetworkBandwidthData(itemsToSend);
                                // An empty response counts as a failure: the batch stays in the
                                // table and the loop ends, so those rows are retried on a later
                                // call.
                                if (result.Count > 0)
                                {
                                    logMsg.AppendLine("ConObj before save : " + conObj.NetworkBandwidthParameters.Count().ToString());
                                    // The ids come from the batch that was sent, not from the
                                    // returned list; for ids 1, 2 and 3 the statement ends with
                                    // WHERE Id IN (1, 2, 3).
                                    string ids = string.Join(", ", itemsToSend.Select(l => l.Id.ToString()));
                                    string sqlCommand = String.Format("DELETE FROM NetworkBandwidthParameters WHERE Id IN ({0})", ids);
                                    conObj.Database.ExecuteSqlCommand(sqlCommand);
                                    conObj.SaveChanges();
                                    logMsg.AppendLine("ConObj after save : " + conObj.NetworkBandwidthParameters.Count().ToString());
                                }
                                else
                                {
                                    logMsg.AppendLine(result.ToString());
                                    break;
                                }
                            }
                            catch (Exception ex)
                            {
                                Serilog.Log.Error(ex, "Exception while sending network bandwidth data");
                                var errorLog = new Metadata();
                                errorLog.AddToTab("LogMsg", ex.Data?["LogMsg"]);
                                await BugsnagHelper.NotifyAsync(ex, errorLog);
                                // Breaking out leaves the unsent batch in the table, so the count
                                // check below returns false.
                                break;
                            }
                        }
                        else
                        {
                            logMsg.AppendLine("No items in local cache to sync.");
                            return true;
                        }
                    }
                    if(0 < conObj.NetworkBandwidthParameters.Count())
                        return false;
                    return true;
                }
            }
            finally
            {
                 // Clearing the flag in finally means an exception, including one from opening the
                 // connection, cannot block later syncs.
                 IsBandwidthLogsSyncInProgress = false; Serilog.Log.Information(logMsg.ToString());
            }
        }
        /// <summary>
        /// Returns the configured interval in minutes, or 0 when fetching, parsing or saving fails.
        /// </summary>
        public async Task<int> GetCaptureNetworkBandwidthAndSaveLocally()
        {
            try
            {
                UserDetails user = GetUserInfo();
                var apiResult = await ApiReference.GetConfiguration("CAPTURE_NETWORK_BANDWIDTH", "https://" + user.Origin, user.Token);
                CaptureNetworkBandwidthValue settings = JsonConvert.DeserializeObject<CaptureNetworkBandwidthValue>(apiResult);
                // The boolean status is stored as 1 or 0 to fit the integer field on the user row.
                int captureNetworkBandwidthStatus = settings.value.status ? 1 : 0;
                int captureNetworkBandwidthInterval = settings.value.Interval_in_minutes;
                using (TORRIDORClassificationContext conObj = new DataServiceHelper().GetDBConnection())
                {
                    // With no user row the settings are not stored, but the interval is still
                    // returned.
                    if (conObj.User.Any())
                    {
                        UserDetails data = conObj.User.First();
                        // Each field is saved only when it differs, so an unchanged configuration
                        // causes no write.
                        if (data.CaptureNetworkBandwidthStatus != captureNetworkBandwidthStatus)
                        {
                            data.CaptureNetworkBandwidthStatus = captureNetworkBandwidthStatus;
                            conObj.SaveChanges();
                        }
                        if (data.CaptureNetworkBandwidthInterval != captureNetworkBandwidthInterval)
                        {
                            data.CaptureNetworkBandwidthInterval = captureNetworkBandwidthInterval;
                            conObj.SaveChanges();
                        }
                    }
                }
                return (settings.value.Interval_in_minutes);
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "\nException in GetCaptureNetworkBandwidthAndSaveLocally");
                var errorLog = new Metadata();
                errorLog.AddToTab("LogMsg", ex.Data?["LogMsg"]);
                await BugsnagHelper.NotifyAsync(ex, errorLog);
                return 0;
            }
        }
    }
}
