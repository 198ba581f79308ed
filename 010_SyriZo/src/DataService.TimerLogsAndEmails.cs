/*
 * Keeps the desktop client's local database in step with the server and with the user's email
 * filing. The timer-log upload reads queued rows in batches of up to 50, limits each batch to one
 * calendar day, and posts the batch through ApiReference. After a successful post it deletes the
 * sent rows and records the newest timestamp sent on the single user row. The other methods each
 * open their own short-lived context from DataServiceHelper to read or upsert email
 * classifications, unclassified-email rows, user settings, recent logs and plugin flags.
 * IsLogsSyncInProgress is the shared state that keeps two uploads from running at once.
 */
using SyriZo.Helper;
using SyriZo.Models;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Bugsnag;

namespace SyriZo
{
    public partial class DataService : IDataService
    {

        /// <summary>
        /// Returns true when the queue is empty at the end. It returns false when another upload is
        /// running or when the server answers with no rejected-record list and Success false. The
        /// fifth exception in a row without an intervening success is rethrown. An error while
        /// deserializing a row is also not caught here.
        /// </summary>
        public async Task<bool> SendTimerLog()
        {
            System.Text.StringBuilder logMsg = new System.Text.StringBuilder();
            logMsg.AppendLine("SendTimerLog");

            // A second caller returns at once instead of sending the same rows twice; the flag is
            // cleared in the finally block below, so it is reset even on a rethrow.
            if (IsLogsSyncInProgress)
            {
                return false;
            }

            try
            {
                IsLogsSyncInProgress = true;

                using (var conObj = new DataServiceHelper().GetDBConnection())
                {

                    // When no user row exists, the default object supplies the offset stamped on
                    // every item.
                    UserDetails currentUser = new UserDetails();

                    if (conObj.User.Any())
                    {
                        currentUser = conObj.User.First();
                    }
                    int timezoneOffset = currentUser.TimezoneOffset;

                    // Counts consecutive failed posts; it is set back to zero only on the path
                    // where the response has no rejected-record list and reports Success.
                    int exceptionCount = 0;
                    /* batching logic
                        * - Read 50 records at a time,  take day from first item
                        * - iterate over items, pick items for same day & send it across. Items of any other day
                        * are removed from the list and stay in the local cache for a later batch
                        * - Send the items to server, in success case delete the sent items from the local cache & repeat
                        */
                    while (conObj.TimerLog.Any())
                    {
                        // The oldest rows by Id are read first. A batch that failed to post is not
                        // deleted, so the next pass reads the same rows again.
                        var itemsToSend = conObj.TimerLog.OrderBy(l => l.Id)
                            .Take(50).ToList();

                        List<TimerLogItem> items = new List<TimerLogItem>();
                        // Only a placeholder; the first item of the batch always overwrites it
                        // before any comparison is made.
                        DateTime dateOfCurrentItem = DateTime.UtcNow;
                        // Ids of rows whose day differs from the first row's day; they are dropped
                        // from this batch but stay in the table. Example: ids 1–50, with 1–30 on
                        // day A and 31–50 on day B, sends 1–30, and the next pass starts again at
                        // 31.
                        var idList = new List<int>();
                        for (int i = 0; i < itemsToSend.Count; i ++)
                        {
                            // Deserialize timelog item
                            var l = itemsToSend[i];
                            var item = JsonConvert.DeserializeObject<TimerLogItem>(l.Item);

                            // Logic to sync single day at a time
                            if(0 == i)
                            {
                                // Every later row is compared with this date, because only
                                // same-day rows reach the reassignment further down, which leaves
                                // the value unchanged.
                                dateOfCurrentItem = item.TimeStamp.Date;
                            }
                            else if (item.TimeStamp.Date != dateOfCurrentItem)
                            {
                                idList.Add(l.Id); //these items can be removed from the list
                                continue;
                            }

                            dateOfCurrentItem = item.TimeStamp.Date; // set new value for comparison against further items

                            // Carries the local row id to the server so that a rejected record can
                            // be matched back to its row.
                            item.LogId = l.Id;
                            // A matter outside the user's assigned list, a null matter (treated as
                            // 0), or a list that has not been loaded clears the matter, task and
                            // subtask. The time is then sent unassigned instead of against a
                            // matter the user cannot book to.
                            if (!(AssignedMattersClass.AssignedMattersList != null && AssignedMattersClass.AssignedMattersList.Contains(item.MatterId ?? 0)))
                            {
                                item.MatterId = null;
                                item.TaskId = null;
                                item.SubTaskId = null;
                            }

                            // Update timezone offset before sync 
                            item.TimezoneOffset = timezoneOffset;

                            // Add valid item
                            items.Add(item);
                        }

                        // Removing the other-day rows here keeps them out of the delete statements
                        // below, so they survive for a later batch.
                        idList.ForEach(ri => itemsToSend.Remove(itemsToSend.Find(i => i.Id == ri)));

                        
                        // The first row of any non-empty batch is always added, so this branch is
                        // only skipped when the batch read nothing.
                        if (items != null && items.Any())
                        {
                            try
                            {
                                var response = await ApiReference.SendtimerLog(new TimeSheetBody { Sessions = items.ToList() });

                                // Three outcomes are handled: a non-empty rejected list, an empty
                                // rejected list, and no rejected list at all. The last one falls
                                // back to the Success flag.
                                if(response.RejectedRecords != null)
                                {
                                    if (response.RejectedRecords.Count > 0)//If there are any rejected records
                                    {
                                        logMsg.AppendLine("ConObj before save : " + conObj.TimerLog.Count().ToString());
                                        // Rejected rows are copied into ErroneousTimerLog before
                                        // the whole batch is deleted, so they are kept aside
                                        // rather than retried forever.
                                        var erraneousLogData = itemsToSend.Where(x => response.RejectedRecords.Any(y => y.LogId == x.Id)).ToList();
                                        conObj.ErroneousTimerLog.AddRange(erraneousLogData.Select(x => new ErroneousTimerLog(x)));
                                        // The watermark is the largest TimeStamp among all items
                                        // sent, rejected ones included.
                                        conObj.User.First().maxTimestampSynced = items.Select(i => i.TimeStamp).Max();
                                        // The ids are integers from the rows themselves, joined as
                                        // a comma list for the IN clause, e.g. "4, 5, 6".
                                        var idsToBeDeleted = string.Join(", ", itemsToSend.Select(l => l.Id.ToString()));
                                        string sql = string.Format("DELETE FROM TimerLogs WHERE Id IN ({0})", idsToBeDeleted );
                                        // The raw delete runs against the database immediately.
                                        // SaveChanges afterwards persists only the tracked
                                        // changes, which are the erroneous-row inserts and the
                                        // user watermark.
                                        conObj.Database.ExecuteSqlCommand(sql);
                                        conObj.SaveChanges();
                                        logMsg.AppendLine("ConObj after save : " + conObj.TimerLog.Count().ToString());
                                    }
                                    else // if there are NO rejected records
                                    {
                                        conObj.User.First().maxTimestampSynced = items.Select(i => i.TimeStamp).Max();
                                        logMsg.AppendLine("ConObj before save : " + conObj.TimerLog.Count().ToString());
                                        var idsToBeDeleted = string.Join(", ", itemsToSend.Select(l => l.Id.ToString()));
                                        string sql = string.Format("DELETE FROM TimerLogs WHERE Id IN ({0})", idsToBeDeleted);
                                        conObj.Database.ExecuteSqlCommand(sql);
                                        conObj.SaveChanges();
                                        logMsg.AppendLine("ConObj after save : " + conObj.TimerLog.Count().ToString());
                                    }
                                }
                                else
                                {
                                    if (response.Success)
                                    {
                                        exceptionCount = 0; //reset the exception flag if task is successful
                                        conObj.User.First().maxTimestampSynced = items.Select(i => i.TimeStamp).Max();
                                        logMsg.AppendLine("ConObj before save : " + conObj.TimerLog.Count().ToString());
                                        var idsToBeDeleted = string.Join(", ", itemsToSend.Select(l => l.Id.ToString()));
                                        string sql = string.Format("DELETE FROM TimerLogs WHERE Id IN ({0})", idsToBeDeleted);
                                        conObj.Database.ExecuteSqlCommand(sql);
                                        conObj.SaveChanges();
                                        logMsg.AppendLine("ConObj after save : " + conObj.TimerLog.Count().ToString());
                                    }
                                    else
                                    {
                                        // On a reported failure nothing is deleted. Leaving the
                                        // loop means the remaining rows make the method return
                                        // false below.
                                        logMsg.AppendLine(response.Success.ToString());
                                        break;
                                    }
                                }

                            }
                            catch (Exception e)
                            {
                                var meta = new Metadata();
                                // Whatever was attached to the exception under "LogMsg" is passed
                                // along in the Bugsnag metadata.
                                meta.AddToTab("LogMsg", e.Data?["LogMsg"]);
                                await BugsnagHelper.NotifyAsync(e, meta);
                                if (exceptionCount < 4)
                                {
                                    exceptionCount++;
                                    // The delay grows linearly with consecutive failures, 1, 2, 3,
                                    // then 4 minutes. The loop then retries the same oldest batch,
                                    // and a fifth failure rethrows.
                                    await Task.Delay(exceptionCount * 60 * 1000);
                                }
                                else
                                {
                                    throw;
                                }
                            }
                        }
                        else
                        {
                            logMsg.AppendLine("No items in local cache to sync.");
                            return true;
                        }
                    }
                    // Rows remain only after the loop was left through the failure break.
                    if (conObj.TimerLog.Count() > 0)
                    {
                        return false;
                    }

                    return true;
                }

            }
            finally
            {
                IsLogsSyncInProgress = false;
                // The accumulated trace, including the row counts before and after each delete, is
                // written once per call, whatever the outcome.
                Log.Information(logMsg.ToString());
            }
        }

        /// <summary>
        /// Upserts the classification keyed by conversation id plus email id. An existing row gets
        /// a new Classification and UpdatedOn but keeps its original TimeStamp and Subject. Returns
        /// false only when an exception was logged.
        /// </summary>
        public bool ClassifyEmail(string conversationId, string classificationId, string subject, string emailId, int outlookItemType)
        {
            try
            {
                using (var conObj = new DataServiceHelper().GetDBConnection())
                {
                    EmailClassificationTable resultData = conObj.EmailClassification.Where(x => x.ConversationId == conversationId && x.EmailId == emailId).FirstOrDefault();

                    if (resultData != null)
                    {
                        resultData.Classification = classificationId;
                        resultData.UpdatedOn = DateTime.Now;
                    }
                    else
                    {
                        EmailClassificationTable item = new EmailClassificationTable()
                        {
                            Classification = classificationId,
                            ConversationId = conversationId,
                            UpdatedOn = DateTime.Now,
                            TimeStamp = DateTime.Now,
                            Subject = subject,
                            EmailId = emailId,
                            OutlookItemType = outlookItemType
                        };
                        conObj.EmailClassification.Add(item);
                    }

                    conObj.SaveChanges();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"DataService : {nameof(ClassifyEmail)}");
            }
            return false;
        }

        /// <summary>
        /// Same upsert as ClassifyEmail, but it stores the terminal node id instead of the
        /// classification string. Both methods write to the same table, so one row can carry both
        /// values.
        /// </summary>
        public bool ClassifyEmailNew(string conversationId, int terminalNodeId, string subject, string emailId, int outlookItemType)
        {
            try
            {
                using (var conObj = new DataServiceHelper().GetDBConnection())
                {
                    EmailClassificationTable resultData = conObj.EmailClassification.Where(x => x.ConversationId == conversationId && x.EmailId == emailId).FirstOrDefault();

                    if (resultData != null)
                    {
                        resultData.TerminalNodeId = terminalNodeId;
                        resultData.UpdatedOn = DateTime.Now;
                    }
                    else
                    {
                        EmailClassificationTable item = new EmailClassificationTable()
                        {
                            TerminalNodeId= terminalNodeId,
                            ConversationId = conversationId,
                            UpdatedOn = DateTime.Now,
                            TimeStamp = DateTime.Now,
                            Subject = subject,
                            EmailId = emailId,
                            OutlookItemType = outlookItemType
                        };
                        conObj.EmailClassification.Add(item);
                    }

                    conObj.SaveChanges();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"DataService : {nameof(ClassifyEmail)}");
            }
            return false;
        }

        /// <summary>
        /// Returns null both when no row matches and when the lookup throws, so callers cannot tell
        /// the two apart.
        /// </summary>
        public string GetEmailClassification(string conversationId, string emailId)
        {
            try
            {
                using (var conObj = new DataServiceHelper().GetDBConnection())
                {
                    EmailClassificationTable resultData = conObj.EmailClassification.Where(x => x.ConversationId == conversationId && x.EmailId == emailId).FirstOrDefault();

                    if (resultData != null)
                    {
                        return resultData.Classification;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"DataService : {nameof(GetEmailClassification)}");
            }
            return null;
        }

        /// <summary>
        /// Returns 0 for no match or for an error, which is indistinguishable from a stored
        /// TerminalNodeId of 0.
        /// </summary>
        public int GetEmailClassificationNew(string conversationId, string emailId)
        {
            try
            {
                using (var conObj = new DataServiceHelper().GetDBConnection())
                {
                    EmailClassificationTable resultData = conObj.EmailClassification.Where(x => x.ConversationId == conversationId && x.EmailId == emailId).FirstOrDefault();

                    if (resultData != null)
                    {
                        return resultData.TerminalNodeId;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"DataService : {nameof(GetEmailClassificationNew)}");
            }
            return 0;
        }

        /// <summary>
        /// Returns null rather than an empty list when nothing matches. Exceptions are logged
        /// nowhere here and go to the caller.
        /// </summary>
        public List<string> GetMailSubjects(string classificationId)
        {
            try
            {
                using (var conObj = new DataServiceHelper().GetDBConnection())
                {
                    var resultData = conObj.EmailClassification.Where(mi => mi.Classification.Equals(classificationId)).ToList();

                    if (resultData != null && resultData.Any())
                    {
                        return resultData.Select(mi => mi.Subject).ToList();
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        
        /// <summary>
        /// Matches on exact subject plus email id and returns the first row's Classification, or ""
        /// when none match. It has no exception handling.
        /// </summary>
        public string GetClassificationIdFromSubject(string subject, string emailId)
        {
            using (var conObj = new DataServiceHelper().GetDBConnection())
            {
                var resultData = conObj.EmailClassification.Where(mi => mi.Subject.Equals(subject) && mi.EmailId == emailId).ToList();

                if (resultData.Any())
                {
                    return resultData.First().Classification;
                }

                return "";
            }
        }

        /// <summary>
        /// Inserts a row stamped with local time and returns the tracked entity after SaveChanges,
        /// so any store-generated key has been filled in.
        /// </summary>
        public UnClassifiedEmailsTable AddUnClassifiedEmail(string entryId, string conversationId, string emailId, int folderId)
        {
            try
            {
                using (var conObj = new DataServiceHelper().GetDBConnection())
                {
                    var item = conObj.UnClassifiedEmails.Add(new UnClassifiedEmailsTable()
                    {
                        EntryId = entryId,
                        ConversationId = conversationId,
                        EmailId = emailId,
                        TimeStamp = DateTime.Now,
                        FolderId = folderId
                    });
                    conObj.SaveChanges();
                    return item;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// The list is materialized before the context is disposed, so the caller gets detached
        /// rows; it may be empty.
        /// </summary>
        public List<UnClassifiedEmailsTable> GetUnClassifiedEmails(string conversationId, string emailId)
        {
            try
            {
                using (var conObj = new DataServiceHelper().GetDBConnection())
                {
                    return conObj.UnClassifiedEmails.Where(mi => mi.ConversationId == conversationId && mi.EmailId == emailId).ToList();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Assigns classificationId as the matter of every queued timer log that has no matter,
        /// whose title starts with docName and whose app name equals appName. Returns how many were
        /// rewritten, 0 when none match, or -1 after a logged exception.
        /// </summary>
        [Obsolete]
        public int UpdateUnclassifiedEntries(string docName, int classificationId, string appName)
        {
            int retValue = 0;
            try
            {
                // Every TimerLog row is loaded into memory and wrapped, because the filter reads
                // fields inside the serialized JSON that the database cannot query.
                using (var conObj = new DataServiceHelper().GetDBConnection())
                {
                    // Fetch timerlog items
                    var query = conObj.TimerLog
                        .ToList()                                                   // Fetch TimerLogs from db
                        .Select(log => new UpdateUnClassified(log))                 // Wrap each timerLog with its deserialized item
                        .Where((log) =>                                             // Generate a list of records that meet following condition
                            log.logItem.MatterId.GetValueOrDefault() <= 0 &&        // - Unclassified records
                            log.logItem.Title.StartsWith(docName) &&                // - document name starts with given name
                            log.logItem.AppName.Equals(appName)                     // - logs timer for same app
                            );


                    // Check if matching records were found
                    if (query == null || !query.Any()) return retValue;

                    // Update record count to be processed
                    int totalRecords = query.Count();

                    //call update for each Timerlogitem
                    foreach (var unClassifiedEntry in query)
                    {
                        // The LINQ query is deferred, so the Any, Count and this loop each re-run
                        // the wrapping. Only the objects produced during this enumeration are
                        // changed and serialized back.
                        unClassifiedEntry.logItem.MatterId = classificationId;
                        // The row is already tracked from the earlier load, so this returns the
                        // tracked instance and the new JSON is saved by the single SaveChanges
                        // below.
                        var existingLogItem = conObj.TimerLog.SingleOrDefault(log => log.Id == unClassifiedEntry.Id);
                        if (existingLogItem != null)
                        {
                            existingLogItem.Item = JsonConvert.SerializeObject(unClassifiedEntry.logItem);
                            retValue++;
                        }
                    }
                    conObj.SaveChanges();
                    Log.Information($"{retValue.ToString()} out of {totalRecords.ToString()} udpated successfully.");
                    return retValue;
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, $"\nException occured while updating Unclassified records");
                return -1;
            }
        }

        /// <summary>
        /// With no stored user, the authentication dialog is shown modally. Cancelling returns
        /// null. After OK the user is read from the same context, so the row must exist by then, or
        /// First throws.
        /// </summary>
        public UserDetails GetUserInfo()
        {
            using (var conObj = new DataServiceHelper().GetDBConnection())
            {
                if (!conObj.User.Any())
                {
                    DialogResult result = AuthenticationDialog.Instance.ShowDialog();
                    if (DialogResult.OK != result)
                    {
                        return null;
                    }
                }

                // Permissions are eager-loaded because the entity is used after this context is
                // disposed.
                return conObj.User.Include(u => u.UserAccessPermissions).First();
            }
        }

        /// <summary>
        /// Formats the time since the last sync against local time; the unit is chosen on the
        /// unrounded span. Example: 59.6 minutes gives "60 min(s) ago.", and 2.5 hours gives "2
        /// hr(s) ago." because Math.Round rounds halves to even.
        /// </summary>
        public string GetUserLastSyncDuration()
        {
            // Returned both when authentication is cancelled and when no sync has been recorded.
            string retLastSyncDuration = "Not Synced";
            using (var conObj = new DataServiceHelper().GetDBConnection())
            {
                if (!conObj.User.Any())
                {
                    DialogResult result = AuthenticationDialog.Instance.ShowDialog();
                    if (DialogResult.OK != result)
                    {
                        return retLastSyncDuration;
                    }
                }

                UserDetails userInfo = conObj.User.First();
                if (!userInfo.LastSync.HasValue)
                {
                    return retLastSyncDuration;
                }

                TimeSpan duration = DateTime.Now.Subtract(userInfo.LastSync.GetValueOrDefault());
                if (duration.TotalMinutes < 60)
                {
                    return $"{Math.Round(duration.TotalMinutes)} min(s) ago.";
                }
                else if (duration.TotalHours < 24)
                {
                    return $"{Math.Round(duration.TotalHours)} hr(s) ago.";
                }
                else
                {
                    return $"{Math.Round(duration.TotalDays)} day(s) ago.";
                }
            }
        }

        /// <summary>
        /// Stamps local time, which GetUserLastSyncDuration later compares with DateTime.Now; First
        /// throws if no user row exists.
        /// </summary>
        public void SetUserLastSync()
        {
            using (var conObj = new DataServiceHelper().GetDBConnection())
            {
                UserDetails userInfo = conObj.User.First();
                userInfo.LastSync = DateTime.Now;
                conObj.SaveChanges();
            }
        }

        /// <summary>
        /// Persists which path is the default on the single user row; like SetUserLastSync, it
        /// needs that row to exist.
        /// </summary>
        public void SetUserDefaultPath(bool isPrimaryDefaultPath)
        {
            using (var conObj = new DataServiceHelper().GetDBConnection())
            {
                UserDetails userInfo = conObj.User.First();
                userInfo.IsPrimaryPathDefault = isPrimaryDefaultPath;
                conObj.SaveChanges();
            }
        }

        /// <summary>
        /// ToList runs inside the using block so that the rows are read before the context is
        /// disposed.
        /// </summary>
        public List<RecentLogItem> RetrieveRecentLogs()
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                return conn.RecentLogItem.ToList();
            }
        }

        public async Task<List<UserDetails>> GetUserDetails(UserDetails userObj)
        {
            try
            {
                return JsonConvert
                            .DeserializeObject<List<UserDetails>>(await ApiReference.GetUserDetails(
                                                                        userObj.UserId,
                                                                        userObj.Token,
                                                                        "https://" + userObj.Origin
                                                                        )
                                                                 );
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"DataService : {nameof(GetUserDetails)}");
            }
            return null;
        }
        public List<PluginIntegration> GetPluginStatus()
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                return conn.PluginIntegration.ToList();
            }
        }

        /// <summary>
        /// Updates the first plugin row with the given AppId and returns the number of entries
        /// SaveChanges wrote. That is 0 when no row matches, and 0 when the status already had that
        /// value, since no change is then detected.
        /// </summary>
        public int SetPluginStatus(int appId, bool pluginStatus)
        {
            using (var context = new DataServiceHelper().GetDBConnection())
            {
                PluginIntegration result = context.PluginIntegration.Where(tp => tp.AppId == appId).FirstOrDefault();
                if (result != null)
                {
                    result.PluginStatus = pluginStatus;
                    return context.SaveChanges();
                }
            }
            return 0;
        }

    }
}
