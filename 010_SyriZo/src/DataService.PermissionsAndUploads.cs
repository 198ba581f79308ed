using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Serilog;
using SyriZo.Helper;
using SyriZo.Models;

namespace SyriZo
{
    public partial class DataService : IDataService
    {
        #region Permissions

        /// <summary>
        /// Fetches the user's permissions from the server and keeps them locally.
        /// Item1: the fetch succeeded; Item2: the Outlook e-mail or meeting classification permission changed.
        /// </summary>
        public async Task<Tuple<bool, bool>> FetchPermissionsAndSaveLocally(bool flushOldPermissions = false)
        {
            try
            {
                var user = GetUserInfo();
                var result = await ApiReference.GetUserPermissions(Constants.GetUserPermissions, "https://" + user.Origin, user.Token);
                var permissions = JsonConvert.DeserializeObject<List<UserPermission>>(result) ?? new List<UserPermission>();
                var outlookPermissionsBefore = GetOutlookPermissions();
                using (var conn = new DataServiceHelper().GetDBConnection())
                {
                    var userDetailsId = conn.User.First().Id;
                    if (flushOldPermissions)
                    {
                        conn.ChildPermissions.RemoveRange(conn.ChildPermissions);
                        conn.UserPermission.RemoveRange(conn.UserPermission);
                        conn.ScreenshotConfig.RemoveRange(conn.ScreenshotConfig);
                        conn.SaveChanges();
                    }
                    foreach (var permission in permissions)
                    {
                        var local = conn.UserPermission.Include(p => p.ChildPermissions).FirstOrDefault(p => p.PermissionId == permission.PermissionId);
                        if (local == null)
                        {
                            local = conn.UserPermission.Add(new UserPermission { PermissionId = permission.PermissionId, ChildPermissions = new List<ChildPermission>() });
                        }
                        local.UserDetailsId = userDetailsId;
                        local.UserId = permission.UserId;
                        local.Permission = permission.Permission;
                        local.PermissionType = permission.PermissionType;
                        local.Status = permission.Status;
                        conn.ChildPermissions.RemoveRange(local.ChildPermissions.ToList());
                        local.ChildPermissions = (permission.ChildPermissions ?? new List<ChildPermission>())
                            .Select(c => new ChildPermission { Name = c.Name, Value = c.Value }).ToList();
                    }
                    var screenshot = permissions.FirstOrDefault(p => p.Permission == "SCREENSHOT" && p.Status);
                    conn.ScreenshotConfig.RemoveRange(conn.ScreenshotConfig);
                    if (screenshot?.ChildPermissions != null)
                    {
                        conn.ScreenshotConfig.Add(new ScreenshotConfig
                        {
                            ScheduleDay = Convert.ToInt32(ChildPermissionValue(screenshot, "scheduleDay") ?? "0"),
                            ScheduleFrom = TimeSpan.Parse(ChildPermissionValue(screenshot, "scheduleFrom") ?? "00:00"),
                            ScheduleTo = TimeSpan.Parse(ChildPermissionValue(screenshot, "scheduleTo") ?? "23:59:59"),
                            Interval = Convert.ToInt32(ChildPermissionValue(screenshot, "interval") ?? "0")
                        });
                    }
                    conn.SaveChanges();
                }
                return new Tuple<bool, bool>(true, !outlookPermissionsBefore.Equals(GetOutlookPermissions()));
            }
            catch (Exception ex)
            {
                Log.Error(ex, "FetchPermissionsAndSaveLocally");
                return new Tuple<bool, bool>(false, false);
            }
        }

        private static string ChildPermissionValue(UserPermission permission, string name)
        {
            return permission.ChildPermissions.FirstOrDefault(c => c.Name == name)?.Value;
        }

        /// <summary>
        /// The value of a child permission of an enabled permission, or null.
        /// </summary>
        private string GetChildPermissionValue(string name)
        {
            try
            {
                using (var conn = new DataServiceHelper().GetDBConnection())
                {
                    return conn.ChildPermissions.Where(c => c.Name == name && c.UserPermission.Status).Select(c => c.Value).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetChildPermissionValue: " + name);
                return null;
            }
        }

        public Boolean GetIdleAlertPermission()
        {
            return GetChildPermissionValue("allowIdleAlert") == "1";
        }

        public Boolean GetAllowAutoClassifyPermission()
        {
            return GetChildPermissionValue("allowAutoClassify") == "1";
        }

        public Boolean GetBugsnagReportingPermission()
        {
            return GetChildPermissionValue("allowBugsnagReporting") == "1";
        }

        public Boolean ShowRecentTab()
        {
            return GetChildPermissionValue("showRecentTab") == "1";
        }

        public bool HideScreenshotIcon()
        {
            return GetChildPermissionValue("hideScreenshotIcon") == "1";
        }

        /// <summary>
        /// Item1: e-mails may be classified; Item2: meetings may be classified.
        /// </summary>
        public Tuple<bool, bool> GetOutlookPermissions()
        {
            return new Tuple<bool, bool>(GetChildPermissionValue("allowEmailClassification") == "1", GetChildPermissionValue("allowMeetingClassification") == "1");
        }

        public bool GetIdleWorkCategorizationPermission()
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                return conn.User.Select(u => u.IdleWorkCategorizationPermission).FirstOrDefault().GetValueOrDefault() == 1;
            }
        }

        public int GetFloatingBubbleStatus()
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                return conn.User.Select(u => u.FloatingBubble).FirstOrDefault();
            }
        }

        public void SetFloatingBubbleStatus(int floatingBubbleStatus)
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                var user = conn.User.FirstOrDefault();
                if (user != null)
                {
                    user.FloatingBubble = floatingBubbleStatus;
                    conn.SaveChanges();
                }
            }
        }

        #endregion Permissions

        #region Screenshots

        public bool SaveSSLog(string ssLocalPath, byte[] byteArr, DateTime dateTime)
        {
            try
            {
                using (var conn = new DataServiceHelper().GetDBConnection())
                {
                    conn.ScreenshotLog.Add(new ScreenshotLog { SSLocalPath = ssLocalPath, SSByteArr = byteArr, TimeStamp = dateTime });
                    return conn.SaveChanges() > 0;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SaveSSLog");
                return false;
            }
        }

        public async Task<SSURLResponse> GetSSURL(string ssName)
        {
            try
            {
                return await ApiReference.GetSSURL(new { fileName = ssName, userId = GetUserInfo()?.UserId });
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetSSURL");
                return null;
            }
        }

        /// <summary>
        /// The screenshot interval in minutes when the schedule covers this moment, otherwise -1.
        /// </summary>
        public int RunScreenshot()
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                var now = DateTime.Now;
                var config = conn.ScreenshotConfig.ToList().FirstOrDefault(c =>
                    (c.ScheduleDay == 0 || c.ScheduleDay == (int)now.DayOfWeek + 1) && c.ScheduleFrom <= now.TimeOfDay && now.TimeOfDay <= c.ScheduleTo);
                return config != null && config.Interval > 0 ? config.Interval : -1;
            }
        }

        public async Task<bool> UploadScreenshots()
        {
            try
            {
                using (var conn = new DataServiceHelper().GetDBConnection())
                {
                    foreach (var log in conn.ScreenshotLog.Where(s => !s.UploadStatus).OrderBy(s => s.Id).ToList())
                    {
                        var url = await GetSSURL(Path.GetFileName(log.SSLocalPath));
                        if (url?.url == null || !await HttpHelper.PutFileAsync(url.url, log.SSByteArr ?? File.ReadAllBytes(log.SSLocalPath)))
                        {
                            return false;
                        }
                        log.SSS3Path = url.key;
                        log.UploadStatus = true;
                        log.SSByteArr = null;
                        conn.SaveChanges();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "UploadScreenshots");
                return false;
            }
        }

        #endregion Screenshots

        #region Outlook attachments and unclassified e-mails

        public async Task<bool> SaveOutlookAttachments(AttachmentEmail attachmentEmail)
        {
            try
            {
                using (var conn = new DataServiceHelper().GetDBConnection())
                {
                    if (conn.AttachmentEmails.Any(a => a.EntryId == attachmentEmail.EntryId))
                    {
                        return false;
                    }
                    conn.AttachmentEmails.Add(attachmentEmail);
                    return await conn.SaveChangesAsync() > 0;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SaveOutlookAttachments");
                return false;
            }
        }

        public async Task<bool> PostOutlookAttachments(AttachmentEmail attachmentEmail)
        {
            try
            {
                var response = await ApiReference.PostOutlookAttachments(attachmentEmail);
                attachmentEmail.ResponseId = response?.ResponseId;
                return response?.ResponseId != null;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "PostOutlookAttachments");
                return false;
            }
        }

        /// <summary>
        /// Posts the locally kept attachment e-mails and removes those that the server took.
        /// </summary>
        public async Task<bool> SyncOutlookAttachmentMails()
        {
            var allSynced = true;
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                foreach (var mail in conn.AttachmentEmails.Include(a => a.Attachments).OrderBy(a => a.Id).ToList())
                {
                    if (await PostOutlookAttachments(mail))
                    {
                        conn.Attachments.RemoveRange(mail.Attachments);
                        conn.AttachmentEmails.Remove(mail);
                        conn.SaveChanges();
                    }
                    else
                    {
                        allSynced = false;
                    }
                }
            }
            return allSynced;
        }

        public bool RemoveUnclassifiedEntries(string conversationId = null, string emailId = null, string entryId = null)
        {
            try
            {
                using (var conn = new DataServiceHelper().GetDBConnection())
                {
                    var entries = conn.UnClassifiedEmails.Where(u => (conversationId == null || u.ConversationId == conversationId)
                        && (emailId == null || u.EmailId == emailId) && (entryId == null || u.EntryId == entryId));
                    conn.UnClassifiedEmails.RemoveRange(entries);
                    conn.SaveChanges();
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "RemoveUnclassifiedEntries");
                return false;
            }
        }

        #endregion Outlook attachments and unclassified e-mails

        #region Support tickets

        // TicketStatus: 0 pending upload, 1 closed (logs uploaded), 2 upload failed (pending again), 3 discarded
        public RaisedTicket RaiseNewTicket(DateTime ticketRaisedAt, int ticketRaisedBy)
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                var ticket = conn.RaisedTicket.Add(new RaisedTicket { TicketRaisedAt = ticketRaisedAt, TicketRaisedBy = ticketRaisedBy, TicketStatus = 0 });
                conn.SaveChanges();
                return ticket;
            }
        }

        public List<RaisedTicket> GetOldestPendingUpload()
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                return conn.RaisedTicket.Where(t => t.TicketStatus == 0 || t.TicketStatus == 2).OrderBy(t => t.TicketRaisedAt).ThenBy(t => t.Id).ToList();
            }
        }

        private int SetTicketStatus(int ticketId, int status)
        {
            try
            {
                using (var conn = new DataServiceHelper().GetDBConnection())
                {
                    var ticket = conn.RaisedTicket.Find(ticketId);
                    if (ticket == null)
                    {
                        return 0;
                    }
                    ticket.TicketStatus = status;
                    return conn.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SetTicketStatus");
                return -1;
            }
        }

        public int TicketUploadFailed(int ticketId)
        {
            return SetTicketStatus(ticketId, 2);
        }

        public int CloseTicket(int ticketId)
        {
            return SetTicketStatus(ticketId, 1);
        }

        public int DiscardTicket(int ticketId)
        {
            return SetTicketStatus(ticketId, 3);
        }

        #endregion Support tickets

        #region Logs and updates

        public async Task<LogsURLResponse> GetLogsURL(string logFileName)
        {
            try
            {
                return await ApiReference.GetLogsURL(new { fileName = logFileName, userId = GetUserInfo()?.UserId });
            }
            catch (Exception ex)
            {
                Log.Error(ex, "GetLogsURL");
                return null;
            }
        }

        public string GetUpdatesURL(ref StringBuilder logMsg)
        {
            var serverUri = new UserSettings().ServerUri;
            var url = string.IsNullOrEmpty(serverUri) ? null : serverUri + Constants.GetUpdates;
            logMsg?.AppendLine("Updates URL: " + url);
            return url;
        }

        #endregion Logs and updates

        #region Classification of a document's folder

        /// <summary>
        /// The classification text of a folder: its path below the user's primary or secondary base path, or null.
        /// </summary>
        private string GetClassificationTextOfFolder(string pathOfDocument)
        {
            var user = GetUserInfo();
            foreach (var basePath in new[] { user?.DropBoxPath, user?.SecondaryPath }.Where(p => !string.IsNullOrEmpty(p)))
            {
                var root = basePath.TrimEnd('\\', '/');
                if (pathOfDocument != null && pathOfDocument.StartsWith(root, StringComparison.OrdinalIgnoreCase)
                    && (pathOfDocument.Length == root.Length || pathOfDocument[root.Length] == '\\' || pathOfDocument[root.Length] == '/'))
                {
                    return pathOfDocument.Substring(root.Length).TrimStart('\\', '/');
                }
            }
            return null;
        }

        public int GetClassificationIdOfDocFromPath(string pathOfDocument)
        {
            var text = GetClassificationTextOfFolder(pathOfDocument);
            return string.IsNullOrEmpty(text) ? 0 : Task.Run(() => GetClassificationIdFromClassificationText(text)).Result;
        }

        public int GetClassificationIdOfDocFromPathNew(string pathOfDocument)
        {
            var text = GetClassificationTextOfFolder(pathOfDocument);
            return string.IsNullOrEmpty(text) ? 0 : Task.Run(() => GetClassificationIdFromClassificationTextNew(text)).Result;
        }

        #endregion Classification of a document's folder

        #region Idle-ignore list

        public async Task FetchAndSaveIgnoreIdleAppsWebsites()
        {
            try
            {
                var user = GetUserInfo();
                var list = await ApiReference.GetIgnoreIdleAppWeb("https://" + user.Origin, user.Token);
                using (var conn = new DataServiceHelper().GetDBConnection())
                {
                    conn.IgnoreIdleApplicationWebsites.RemoveRange(conn.IgnoreIdleApplicationWebsites);
                    conn.IgnoreIdleApplicationWebsites.AddRange(list ?? new List<IgnoreIdleApplicationWebsites>());
                    await conn.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "FetchAndSaveIgnoreIdleAppsWebsites");
            }
        }

        public List<string> GetIgnoreIdleAppsWebsites()
        {
            using (var conn = new DataServiceHelper().GetDBConnection())
            {
                return conn.IgnoreIdleApplicationWebsites.Select(i => i.ApplicationWebsiteName).ToList();
            }
        }

        #endregion Idle-ignore list
    }
}
