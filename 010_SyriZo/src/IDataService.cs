/*
 * Declares the TORRIDORType values and the IDataService contract. Callers get this contract as a
 * DataService from DataServiceHelper.GetDataService. Synchronous members sit beside Task-returning
 * ones, which must be awaited for their result. Several meeting members take a
 * TORRIDORClassificationContext as their first argument, so the caller supplies the context and
 * can pass one instance to several calls, for example one from GetDBConnection. Results with more
 * than one value come back as Tuples or through ref parameters.
 */
using SyriZo.Models;
using Serilog;
using System;
using System.Collections.Generic;
using System.Security.Policy;
using System.Text;
using System.Threading.Tasks;

namespace SyriZo
{
    /// <summary>
    /// Members get the values 0, 1 and 2 in declaration order, so reordering or inserting members
    /// changes the numbers already stored or sent.
    /// </summary>
    public enum TORRIDORType
    {
        Group,
        Client,
        Matter
    }
    public interface IDataService
    {
        bool IsAuthenticated();
        int UseLiteVersion();
        Task<string> APILogin(string origin, string email, string password);
        Task<string> SSOAPILogin(string ssoOrigin, int ssoUserId, string ssoToken);
        /// <summary>
        /// When ssoOrigin is omitted, "demo.example" is passed. Unlike SSOAPILogin, no user id or
        /// token is supplied here.
        /// </summary>
        Task<string> SSOAPILoginWithCert(string ssoOrigin = "demo.example");
        /// <summary>
        /// sync defaults to false, so callers that want a sync must pass true explicitly.
        /// </summary>
        Task<GroupsClientsMatters> TORRIDORData(bool sync = false);
        Task<List<L1>> GCMTSData(bool sync = false);
        List<MatterTask> GetMatterTasks(int matterId);
        List<MatterSubTask> GetTaskSubTasks(int taskId);
        MatterTask GetTask(int taskId);
        MatterSubTask GetSubTask(int subTaskId);
        /// <summary>
        /// Returns id and text pairs as a list rather than a dictionary, so ordering and duplicate
        /// ids are left to the implementation.
        /// </summary>
        List<KeyValuePair<int, string>> GetTaskText(List<int> taskIds);
        List<KeyValuePair<int, string>> GetSubTaskText(List<int> subTaskIds);
        Task<bool> SendTimerLog();
        /// <summary>
        /// Overloaded for one item or a list. A list call gets one bool for the whole batch, not a
        /// result for each item.
        /// </summary>
        bool SaveTimerLog(TimerLogItem data);
        bool SaveTimerLog(List<TimerLogItem> data);
        /// <summary>
        /// The older form takes a string classificationId. ClassifyEmailNew takes an int
        /// terminalNodeId instead, and both return bool.
        /// </summary>
        bool ClassifyEmail(string conversationId, String classificationId, string subject, string emailId, int outlookItem);
        bool ClassifyEmailNew(string conversationId, int terminalNodeId, string subject, string emailId, int outlookItem);
        /// <summary>
        /// The string-returning form pairs with ClassifyEmail. The int-returning New form pairs
        /// with ClassifyEmailNew.
        /// </summary>
        string GetEmailClassification(string conversationId, string emailId);
        int GetEmailClassificationNew(string conversationId, string emailId);
        List<string> GetMailSubjects(string classificationId);
        string GetClassificationIdFromSubject(string subject, string emailId);
        UnClassifiedEmailsTable AddUnClassifiedEmail(string entryId, string conversationId, string emailId, int folderId);
        List<UnClassifiedEmailsTable> GetUnClassifiedEmails(string conversationId, string emailId);
        /// <summary>
        /// The Obsolete attribute makes each call site produce a compiler warning, but every
        /// implementation must still provide this member.
        /// </summary>
        [Obsolete]
        int UpdateUnclassifiedEntries(string docName, int classificationId, string appName);
        UserDetails GetUserInfo();
        string GetUserLastSyncDuration();
        string GetPathNode(int serverid);
        void SetUserLastSync();
        void SetUserDefaultPath(bool isPrimaryDefaultPath);
        List<RecentLogItem> RetrieveRecentLogs();
        Task<List<UserDetails>> GetUserDetails(UserDetails userObj);
        List<PluginIntegration> GetPluginStatus();
        int SetPluginStatus(int appId, bool pluginStatus);
        Task<List<AllUsersDetails>> GetAllUserDetails();
        /// <summary>
        /// The caller's context comes first. UpdateOutlookMeeting also takes separate added and
        /// removed member lists alongside the full member list.
        /// </summary>
        Task<string> CreateOutlookMeeting(TORRIDORClassificationContext conn, int creatorUserId, string subject, int terminalNodeId, string location, DateTime startTime, DateTime endTime,
            List<MeetingMembers> meetingMembersList, string uniqueAppointmentId, string emailId, string calenderEventId);
        Task<string> UpdateOutlookMeeting(TORRIDORClassificationContext conn, int creatorUserId, string subject, int terminalNodeId, string location, DateTime startTime, DateTime endTime,
           List<MeetingMembers> meetingMembersList, List<MeetingMembers> newlyAddedMembersInMeetingList, List<MeetingMembers> removedMembersFromMeetingList, string uniqueAppointmentId, string emailId, string note);
        List<MeetingClassificationTable> GetAllUnSyncedMeetings();
        /// <summary>
        /// Item1 is the member list and Item2 a bool. isFetchedUserDtls is chosen by the caller.
        /// </summary>
        Task<Tuple<List<MeetingMembers>, bool>> GetMembersOfMeeting(TORRIDORClassificationContext conn, string conversationId, string emailId, bool isFetchedUserDtls);
        /// <summary>
        /// isMeetingCreated and newlyAddedMembersInMeetingList are ref parameters, so the
        /// implementation can overwrite the caller's variables. Both variables must be assigned
        /// before the call.
        /// </summary>
        bool UpdateMeetingInDb(TORRIDORClassificationContext conn, string apptmntConvId, string mtngConvId, int terminalNodeId, string subject, string emailId, int outlookItemType,
            string meetingEntryId, string location, DateTime startTime, DateTime endTime, DateTime lastModificationTime, ref bool isMeetingCreated, string calenderEventId, List<MeetingMembers> meetingMembersList,
            ref List<MeetingMembers> newlyAddedMembersInMeetingList);
        string UpdateCancelMeetingInDb(TORRIDORClassificationContext conn, string conversationId, string emailId);
        /// <summary>
        /// isMeetingCreated and the added-member list are passed by value here, so a caller can
        /// hand on what UpdateMeetingInDb wrote through its ref parameters. Item1 and Item2 are
        /// member lists and Item3 a bool.
        /// </summary>
        Task<Tuple<List<MeetingMembers>, List<MeetingMembers>, bool>> UpdateUserDtlsInDb(TORRIDORClassificationContext conn, string conversationId, string emailId, bool isMeetingCreated, List<MeetingMembers> newlyAddedMembersInMeetingList);
        Task<bool> CancelOutlookMeeting(TORRIDORClassificationContext conn, CancelMeeting cancelMeeting);
        /// <summary>
        /// isFetchedAllUserDtls defaults to false. The result pairs an int with a bool.
        /// </summary>
        Task<Tuple<int, bool>> GetUserIdFromMail(TORRIDORClassificationContext conn, string conversationId, string senderEmailId, bool isFetchedAllUserDtls = false);
        bool UpdatePluginStatusOfApplns(UserDetails userDetailsObj);
        void UpdateUserPermissionsLocally(List<UserDetails> userDetailsList);
        void TORRIDORTerminology();
        /// <summary>
        /// Both timestamps are nullable and default to null, so a caller can pass only one of them
        /// by name.
        /// </summary>
        IncognitoLogs UpdateIncognitoLogs(DateTime? incognitoOnTs = null, DateTime? incognitoOffTs = null);
        IncognitoLogs GetIncognitoLogs();
        bool GetEditorType();
        bool SaveSSLog(string ssLocalPath, byte[] byteArr, DateTime dateTime);
        /// <summary>
        /// flushOldPermissions defaults to false. The result is a pair of bools.
        /// </summary>
        Task<Tuple<bool, bool>> FetchPermissionsAndSaveLocally(bool flushOldPermissions = false);
        Task<SSURLResponse> GetSSURL(string ssName);
        int RunScreenshot();
        bool HideScreenshotIcon();
        Task<bool> SaveOutlookAttachments(AttachmentEmail attachmentEmail);
        Task<bool> PostOutlookAttachments(AttachmentEmail attachmentEmail);
        Task<bool> SyncOutlookAttachmentMails();
        Tuple<bool, bool> GetOutlookPermissions();
        /// <summary>
        /// All three filters default to null, so a call can name any subset of them.
        /// </summary>
        bool RemoveUnclassifiedEntries(string conversationId = null, string emailId = null, string entryId = null);
        RaisedTicket RaiseNewTicket(DateTime ticketRaisedAt, int ticketRaisedBy);
        List<RaisedTicket> GetOldestPendingUpload();
        int TicketUploadFailed(int ticketId);
        int CloseTicket(int ticketId);
        int DiscardTicket(int ticketId);
        Boolean GetIdleAlertPermission();
        Boolean GetAllowAutoClassifyPermission();
        Boolean GetBugsnagReportingPermission();
        Boolean ShowRecentTab();
        Task<LogsURLResponse> GetLogsURL(string logFileName);
        /// <summary>
        /// logMsg is a ref parameter, so the implementation may replace the caller's StringBuilder.
        /// It must be assigned before the call.
        /// </summary>
        string GetUpdatesURL(ref StringBuilder logMsg);
        List<TerminalNode> GetTerminalNodes();
        int GetClassificationIdOfDocFromPath(string pathOfDocument);
        int GetClassificationIdOfDocFromPathNew(string pathOfDocument);
        Task<int> GetClassificationIdFromClassificationText(string classificationText);
        Task<int> GetClassificationIdFromClassificationTextNew(string classificationText);
        /// <summary>
        /// This single nullable id overload is synchronous and returns a string. The list overloads
        /// are Task-based and return id and text pairs, and each form has a New twin.
        /// </summary>
        string GetClassificationTextFromClassificationId(int? classificationId);
        string GetClassificationTextFromClassificationIdNew(int? classificationId);
        Task<List<KeyValuePair<int?, string>>> GetClassificationTextFromClassificationId(List<int?> classificationIds);
        Task<List<KeyValuePair<int?, string>>> GetClassificationTextFromClassificationIdNew(List<int?> classificationIds);
        string GetLevelIdsHierarchyFromTerminalNode(int? terminalNodeId);
        int MigrateOutlookOldClassification();
        void AddRecentTerminalNode(int matterId);
        List<RecentTerminalNode> RetrieveRecentTerminalNodes();
        /// <summary>
        /// torridorId defaults to 0, while taskId and subTaskId default to null.
        /// </summary>
        AutoClassifyTORRIDOR UpdateAutoClassifyTORRIDOR(int? torridorId = 0, int? taskId = null, int? subTaskId = null);
        AutoClassifyTORRIDOR GetAutoClassifyTORRIDOR();
        void SaveTerminology(string keyname, string keyvalue);
        string GetTerminology(string keyname);
        Task<bool> LogoutAndFlushData();
        Task<bool> UploadScreenshots();
        int GetFloatingBubbleStatus();
        void SetFloatingBubbleStatus(int floatingBubbleStatus);
        Task<bool> FlushAndFetchGCMTS();
        Task<List<L3Path>> GCMTSModifiedAfter();
        List<L1> LocalGCMTSData();
        List<L3Path> GetL3Paths();
        List<int> GetAssignedMatterList();
        Task<int> GetCaptureNetworkBandwidthAndSaveLocally();
        bool SaveBandwidthTimerLog(List<NetworkBandwidthParameters> data);
        Task<bool> SendBandwidthTimerLog();
        bool GetIdleWorkCategorizationPermission();
        Task FetchAndSaveIgnoreIdleAppsWebsites();
        List<string> GetIgnoreIdleAppsWebsites();
    }
}
