using System; using System.Collections.Generic; using System.Text; using System.Threading.Tasks; using SyriZo.Models;
namespace SyriZo { public partial class DataService {
        public int CloseTicket(int ticketId) { throw new NotImplementedException(); }
        public int DiscardTicket(int ticketId) { throw new NotImplementedException(); }
        public Task FetchAndSaveIgnoreIdleAppsWebsites() { throw new NotImplementedException(); }
        public Task<Tuple<bool, bool>> FetchPermissionsAndSaveLocally(bool flushOldPermissions = false) { throw new NotImplementedException(); }
        public Boolean GetAllowAutoClassifyPermission() { throw new NotImplementedException(); }
        public Boolean GetBugsnagReportingPermission() { throw new NotImplementedException(); }
        public int GetClassificationIdOfDocFromPath(string pathOfDocument) { throw new NotImplementedException(); }
        public int GetClassificationIdOfDocFromPathNew(string pathOfDocument) { throw new NotImplementedException(); }
        public int GetFloatingBubbleStatus() { throw new NotImplementedException(); }
        public Boolean GetIdleAlertPermission() { throw new NotImplementedException(); }
        public bool GetIdleWorkCategorizationPermission() { throw new NotImplementedException(); }
        public List<string> GetIgnoreIdleAppsWebsites() { throw new NotImplementedException(); }
        public Task<LogsURLResponse> GetLogsURL(string logFileName) { throw new NotImplementedException(); }
        public List<RaisedTicket> GetOldestPendingUpload() { throw new NotImplementedException(); }
        public Tuple<bool, bool> GetOutlookPermissions() { throw new NotImplementedException(); }
        public Task<SSURLResponse> GetSSURL(string ssName) { throw new NotImplementedException(); }
        public string GetUpdatesURL(ref StringBuilder logMsg) { throw new NotImplementedException(); }
        public bool HideScreenshotIcon() { throw new NotImplementedException(); }
        public Task<bool> PostOutlookAttachments(AttachmentEmail attachmentEmail) { throw new NotImplementedException(); }
        public RaisedTicket RaiseNewTicket(DateTime ticketRaisedAt, int ticketRaisedBy) { throw new NotImplementedException(); }
        public bool RemoveUnclassifiedEntries(string conversationId = null, string emailId = null, string entryId = null) { throw new NotImplementedException(); }
        public int RunScreenshot() { throw new NotImplementedException(); }
        public Task<bool> SaveOutlookAttachments(AttachmentEmail attachmentEmail) { throw new NotImplementedException(); }
        public bool SaveSSLog(string ssLocalPath, byte[] byteArr, DateTime dateTime) { throw new NotImplementedException(); }
        public void SetFloatingBubbleStatus(int floatingBubbleStatus) { throw new NotImplementedException(); }
        public Boolean ShowRecentTab() { throw new NotImplementedException(); }
        public Task<bool> SyncOutlookAttachmentMails() { throw new NotImplementedException(); }
        public int TicketUploadFailed(int ticketId) { throw new NotImplementedException(); }
        public Task<bool> UploadScreenshots() { throw new NotImplementedException(); }}
}
namespace SyriZo { public partial class FakeDataService {
 public bool IsAuthenticated() => throw new NotImplementedException();
 public Task<int> GetCaptureNetworkBandwidthAndSaveLocally() => throw new NotImplementedException();
 public Task<int> GetClassificationIdFromClassificationTextNew(string s) => throw new NotImplementedException();
 public int GetClassificationIdOfDocFromPathNew(string s) => throw new NotImplementedException();
 public bool SaveBandwidthTimerLog(List<NetworkBandwidthParameters> data) => throw new NotImplementedException();
 public Task<bool> SendBandwidthTimerLog() => throw new NotImplementedException();
}}
