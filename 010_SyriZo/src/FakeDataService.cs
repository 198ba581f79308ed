/*
 * Implements the data-service interface mostly with fixed return values (null, zero, false, -1,
 * "Not Synced" or a pair of false flags), so callers get predictable answers without a server.
 * Only a few members touch shared state, and that state is files on disk whose paths come from
 * Constants. The group/client/matter data goes through a JSON cache file that an API call can
 * refresh. The three login methods share one token file that GetToken also reads. Timer log
 * entries are appended to TimerLog.log in the data directory. Once the token file exists, every
 * login call returns its contents whatever arguments are passed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Messaging;
using System.Text;
using System.Threading.Tasks;
using SyriZo.Models;
using Newtonsoft.Json;
using Serilog;

namespace SyriZo
{
	/// <summary>
	/// Holds no fields, so instances carry no state of their own. The file-writing members assume
	/// the Constants directories already exist, because File.WriteAllText and the append methods do
	/// not create missing folders.
	/// </summary>
	public class FakeDataService : IDataService
    {
		/// <summary>
		/// Returns the cached groups/clients/matters unless sync is true or no cache exists. In
		/// that case it fetches from ApiReference, stores any non-null result, and returns whatever
		/// the cache file holds afterwards.
		/// </summary>
		public async Task<GroupsClientsMatters> TORRIDORData(bool sync = false)
		{
			//Check if data is already present and sync == false then return the file
			if (!sync && File.Exists(Constants.TORRIDORDataFilePath))
			{
                // Cache hit: the server is not contacted and the file contents are returned as
                // they are, however old.
                return JsonConvert.DeserializeObject<TORRIDORData>(File.ReadAllText(Constants.TORRIDORDataFilePath)).groupsClientsMatters;
            }
			//Pull data from server
			TORRIDORData data = ApiReference.TORRIDORData().Result;
            // A null result leaves any existing cache file unchanged, so an earlier download is
            // kept.
            if (data != null)
            {
                File.WriteAllText(Constants.TORRIDORDataFilePath, JsonConvert.SerializeObject(data));
            }

            // Worked case: sync is true, the server returns null, and an old cache file exists, so
            // the old file is read and returned. With no file and a null result, the else branch
            // yields null. When data is non-null the file was just written, so the value returned
            // is the one read back from disk.
            if (File.Exists(Constants.TORRIDORDataFilePath))
				return JsonConvert.DeserializeObject<TORRIDORData>(File.ReadAllText(Constants.TORRIDORDataFilePath)).groupsClientsMatters;
			else
                return data?.groupsClientsMatters;
        }

        /// <summary>
        /// An async method with no await completes synchronously, so this hands back an already
        /// finished task whose result is null.
        /// </summary>
        public async Task<List<L1>> GCMTSData(bool sync = false)
        {
            return null;
        }

        public List<MatterTask> GetMatterTasks(int matterId)
        {
            return null;
        }

        public List<MatterSubTask> GetTaskSubTasks(int taskId)
        {
            return null;
        }

        public MatterTask GetTask(int taskId)
        {
            return null;
        }

        public MatterSubTask GetSubTask(int subTaskId)
        {
            return null;
        }

        public List<KeyValuePair<int, string>> GetTaskText(List<int> taskIds)
        {
            return null;
        }

        public List<KeyValuePair<int, string>> GetSubTaskText(List<int> subTaskIds)
        {
            return null;
        }

        /// <summary>
        /// Always reports 0, whatever the caller's settings.
        /// </summary>
        public int UseLiteVersion()
        {
            return 0;
        }



        /// <summary>
        /// Domain, email and password are ignored. A token already on disk is returned first, so a
        /// call with different credentials still gets the earlier token.
        /// </summary>
        public async Task<string> APILogin(string domain, string email, string password)
        {
            //if already logged in then return the token
            if (File.Exists(Constants.TORRIDORToken))
                return File.ReadAllText(Constants.TORRIDORToken);

            //Fetch new token
            string token = "faketoken";

            // Persisting the token is what lets later calls to any of the three login methods, and
            // GetToken, find it without logging in again.
            File.WriteAllText(Constants.TORRIDORToken, token);

            return token;
        }
        /// <summary>
        /// Shares the same token file as APILogin. The SSO origin, user id and token arguments do
        /// not affect the result.
        /// </summary>
        public async Task<string> SSOAPILogin(string ssoOrigin, int ssoUserId, string ssoToken)
        {
            //if already logged in then return the token
            if (File.Exists(Constants.TORRIDORToken))
                return File.ReadAllText(Constants.TORRIDORToken);

            //Fetch new token
            string token = "faketoken";

            File.WriteAllText(Constants.TORRIDORToken, token);

            return token;
        }

        /// <summary>
        /// Follows the same read-or-write pattern on the shared token file. The ssoOrigin argument
        /// is not used.
        /// </summary>
        public async Task<string> SSOAPILoginWithCert(string ssoOrigin)
        {
            if (File.Exists(Constants.TORRIDORToken))
                return File.ReadAllText(Constants.TORRIDORToken);

            //Fetch new token
            string token = "faketoken";

            File.WriteAllText(Constants.TORRIDORToken, token);

            return token;
        }


        /// <summary>
        /// Reads the token left by one of the login methods. Without that file it throws a plain
        /// Exception whose message is Constants.TokenNotFound, so a login must come first.
        /// </summary>
        private static string GetToken()
        {
            if (File.Exists(Constants.TORRIDORToken))
                return File.ReadAllText(Constants.TORRIDORToken);
            else
                throw new Exception(Constants.TokenNotFound);
        }

        public bool SaveTimerLog(TimerLogItem data)
        {
            // AppendAllText adds no line break, so entries written through this overload sit back
            // to back in TimerLog.log. The file is created if it does not exist yet.
            File.AppendAllText(Path.Combine(Constants.TORRIDORDataDirectory, "TimerLog.log"),JsonConvert.SerializeObject(data));
            return true;
        }

        public bool SaveTimerLog(List<TimerLogItem> data)
        {
            // Each item is serialized separately and written as its own line, giving one JSON
            // object per line. An empty list appends nothing.
            File.AppendAllLines(Path.Combine(Constants.TORRIDORDataDirectory, "TimerLog.log"),data.Select(x=>JsonConvert.SerializeObject(x)));
            return true;
        }

        /// <summary>
        /// Returns false without reading or clearing TimerLog.log, so appended entries stay in the
        /// file.
        /// </summary>
        public async Task<bool> SendTimerLog()
        {
            return false;
        }

        /// <summary>
        /// Each ClassifyEmail variant reports success without storing anything. A later
        /// GetEmailClassification or GetEmailClassificationNew call still returns null or 0.
        /// </summary>
        public bool ClassifyEmail(string conversationId, string classificationId, string subject, string emailId, int outlookItem)
        {
            return true;
        }

        public bool ClassifyEmailNew(string conversationId, int terminalNodeId, string subject, string emailId, int outlookItem)
        {
            return true;
        }

        public bool ClassifyEmail(string conversationId, int terminalNodeId, string subject, string emailId, int outlookItem)
        {
            return true;
        }

        public string GetEmailClassification(string conversationId, string emailId)
        {
            return null;
        }

        public int GetEmailClassificationNew(string conversationId, string emailId)
        {
            return 0;
        }


        public List<string> GetMailSubjects(string classificationId)
        {
            return null;
        }

        public string GetClassificationIdFromSubject(string subject, string emailId)
        {
            return null;
        }


        public UnClassifiedEmailsTable AddUnClassifiedEmail(string entryId, string conversationId, string emailId, int folderId)
        {
            return null;
        }

        public List<UnClassifiedEmailsTable> GetUnClassifiedEmails(string conversationId, string emailId)
        {
            return null;
        }

        /// <summary>
        /// Returns -1 for any document, id or application name.
        /// </summary>
        [Obsolete]
        public int UpdateUnclassifiedEntries(string docName, int classificationId, string appName)
        {
            return -1;
        }


        public UserDetails GetUserInfo()
        {
            return null;
        }

        /// <summary>
        /// Always returns this fixed text. SetUserLastSync below has no effect, so calling it first
        /// does not change this result.
        /// </summary>
        public string GetUserLastSyncDuration()
        {
            return "Not Synced";
        }

        public void SetUserLastSync()
        {
        }

        /// <summary>
        /// Does nothing, so the isPrimaryDefaultPath choice is not kept anywhere.
        /// </summary>
        public void SetUserDefaultPath(bool isPrimaryDefaultPath)
        {
        }


        public string GetPathNode(int serverid)
        {
            return null;
        }


        public List<RecentLogItem> RetrieveRecentLogs()
        {
            return null;
        }

        public async Task<List<UserDetails>> GetUserDetails(UserDetails userObj)
        {
            return null;
        }
        public List<PluginIntegration> GetPluginStatus()
        {
            return null;
        }
        /// <summary>
        /// Returns 0 without recording the requested status, so GetPluginStatus still returns null
        /// afterwards.
        /// </summary>
        public int SetPluginStatus(int appId, bool pluginStatus)
        {
            return 0;
        }

        public async Task<List<AllUsersDetails>> GetAllUserDetails()
        {
            return null;
        }

        /// <summary>
        /// The context and meeting details are not used. The task completes at once with a null
        /// string.
        /// </summary>
        public async Task<string> CreateOutlookMeeting(TORRIDORClassificationContext conn, int creatorUserId, string subject, int terminalNodeId, string location, DateTime startTime,
            DateTime endTime, List<MeetingMembers> meetingMembersList, string uniqueAppointmentId, string emailId, string calenderEventId)
        {
            return null;
        }

        public async Task<string> UpdateOutlookMeeting(TORRIDORClassificationContext conn, int creatorUserId, string subject, int terminalNodeId, string location, DateTime startTime,
            DateTime endTime, List<MeetingMembers> meetingMembersList, List<MeetingMembers> newlyAddedMembersInMeetingList,
            List<MeetingMembers> removedMembersFromMeetingList, string uniqueAppointmentId, string emailId, string note)
        {
            return null;
        }


        public List<MeetingClassificationTable> GetAllUnSyncedMeetings()
        {
            return null;
        }

        public async Task<Tuple<List<MeetingMembers>,bool>> GetMembersOfMeeting(TORRIDORClassificationContext conn, string conversationId, string emailId, bool isFetchedUserDtls)
        {
            return null;
        }

        /// <summary>
        /// The ref arguments isMeetingCreated and newlyAddedMembersInMeetingList are never
        /// assigned, so callers keep the values they passed in.
        /// </summary>
        public bool UpdateMeetingInDb(TORRIDORClassificationContext conn, string apptmntConvId, string mtngConvId, int terminalNodeId, string subject, string emailId,
            int outlookItemType, string meetingEntryId, string location, DateTime startTime, DateTime endTime, DateTime lastModificationTime, ref bool isMeetingCreated, string calenderEventId, List<MeetingMembers> meetingMembersList, ref List<MeetingMembers> newlyAddedMembersInMeetingList)
        {
            return false;
        }

        public string UpdateCancelMeetingInDb(TORRIDORClassificationContext conn, string conversationId, string emailId)
        {
            return null;
        }

        public Task<Tuple<List<MeetingMembers>, List<MeetingMembers>,bool>> UpdateUserDtlsInDb(TORRIDORClassificationContext conn, string conversationId, string emailId, bool isMeetingCreated, List<MeetingMembers> newlyAddedMembersInMeetingList)
        {
            return null;
        }

        public async Task<bool> CancelOutlookMeeting(TORRIDORClassificationContext conn, CancelMeeting cancelMeeting)
        {
            return false;
        }

        public async Task<Tuple<int, bool>> GetUserIdFromMail(TORRIDORClassificationContext conn, string conversationId, string senderEmailId, bool isFetchedAllUserDtls = false)
        {
            return null;
        }

        public bool UpdatePluginStatusOfApplns(UserDetails userDetailsObj)
        {
            return false;
        }

        /// <summary>
        /// Discards the given list, so no permissions are stored locally.
        /// </summary>
        public void UpdateUserPermissionsLocally(List<UserDetails> userDetailsList)
        {
        }

        public async void TORRIDORTerminology()
        {
        }


        public IncognitoLogs UpdateIncognitoLogs(DateTime? incognitoOnTs = null, DateTime? incognitoOffTs = null)
        {
            return null;
        }


        public IncognitoLogs GetIncognitoLogs()
        {
            return null;
        }

        public bool GetEditorType()
        {
            return false;
        }

        public bool SaveSSLog(string ssLocalPath, byte[] byteArr, DateTime dateTime)
        {
            return false;
        }

        /// <summary>
        /// Both flags in the returned tuple are false, and flushOldPermissions has no effect.
        /// </summary>
        public async Task<Tuple<bool, bool>> FetchPermissionsAndSaveLocally(bool flushOldPermissions = false)
        {
                        return new Tuple<bool, bool>(false, false);
        }

        public async Task<SSURLResponse> GetSSURL(string ssName)
        {
            return null;
        }

        /// <summary>
        /// Returns -1 for every call, and no screenshot is taken.
        /// </summary>
        public int RunScreenshot()
        {
            return -1;
        }

        public bool HideScreenshotIcon()
        {
            return false;
        }

        public async Task<bool> SaveOutlookAttachments(AttachmentEmail attachmentEmail)
        {
            return false;
        }

        public async Task<bool> PostOutlookAttachments(AttachmentEmail attachmentEmail)
        {
            return false;
        }


        public async Task<bool> SyncOutlookAttachmentMails()
        {
            return false;
        }

        /// <summary>
        /// Returns a new pair of false flags on each call.
        /// </summary>
        public Tuple<bool, bool> GetOutlookPermissions()
        {
            return new Tuple<bool, bool>(false, false);
        }


        /// <summary>
        /// Returns false for any combination of the optional ids, including all three left null.
        /// </summary>
        public bool RemoveUnclassifiedEntries(string conversationId = null, string emailId = null, string entryId = null)
        {
            return false;
        }

        /// <summary>
        /// Ticket methods create, list and update nothing. RaiseNewTicket and
        /// GetOldestPendingUpload return null, and the status changes return 0.
        /// </summary>
        public RaisedTicket RaiseNewTicket(DateTime ticketRaisedAt, int ticketRaisedBy)
        {
            return null;
        }

        public List<RaisedTicket> GetOldestPendingUpload()
        {
            return null;
        }

        public int TicketUploadFailed(int ticketId)
        {
            return 0;
        }

        public int CloseTicket(int ticketId)
        {
            return 0;
        }

        public int DiscardTicket(int ticketId)
        {
            return 0;
        }

        /// <summary>
        /// This and the permission getters below all return false, whatever is stored on disk.
        /// </summary>
        public bool GetIdleAlertPermission()
        {
            return false;
        }

        public bool GetAllowAutoClassifyPermission()
        {
            return false;
        }

        public bool GetBugsnagReportingPermission()
        {
            return false;
        }

        public bool ShowRecentTab()
        {
            return false;
        }

        public async Task<LogsURLResponse> GetLogsURL(string logFileName)
        {
            return null;
        }

        /// <summary>
        /// The logMsg builder passed by reference is left untouched.
        /// </summary>
        public string GetUpdatesURL(ref StringBuilder logMsg)
        {
            return null;
        }

        public List<TerminalNode> GetTerminalNodes()
        {
            return null;
        }

        /// <summary>
        /// Both path lookups return 0 for any path, including null.
        /// </summary>
        public int GetClassificationIdOfDocFromPath(string pathOfDocument)
        {
            return 0;
        }

        public async Task<int> GetClassificationIdFromClassificationText(string classificationText)
        {
            return 0;
        }

        /// <summary>
        /// Returns null for any id, including null. The Id-to-text overloads below that take lists
        /// also return null rather than an empty list.
        /// </summary>
        public string GetClassificationTextFromClassificationId(int? classificationId)
        {
            return null;
        }
        public string GetClassificationTextFromClassificationIdNew(int? classificationId)
        {
            return null;
        }

        public async Task<List<KeyValuePair<int?, string>>> GetClassificationTextFromClassificationId(List<int?> classificationIds)
        {
            return null;
        }

        public async Task<List<KeyValuePair<int?, string>>> GetClassificationTextFromClassificationIdNew(List<int?> classificationIds)
        {
            return null;
        }

        public string GetLevelIdsHierarchyFromTerminalNode(int? terminalNodeId)
        {
            return null;
        }

        /// <summary>
        /// Reports -1 and migrates nothing.
        /// </summary>
        public int MigrateOutlookOldClassification()
        {
            return -1;
        }

        public void AddRecentTerminalNode(int matterId)
        {
        }
        public List<RecentTerminalNode> RetrieveRecentTerminalNodes()
        {
            return null;
        }
        /// <summary>
        /// The defaults (matterId 0, task and subtask null) do not change the result, which is
        /// always null.
        /// </summary>
        public AutoClassifyTORRIDOR UpdateAutoClassifyTORRIDOR(int? matterId = 0,int? taskId = null, int? subTaskId = null)
        {
            return null;
        }
        public AutoClassifyTORRIDOR GetAutoClassifyTORRIDOR()
        {
            return null;
        }

        /// <summary>
        /// Stores nothing, so GetTerminology returns null even for a key saved here.
        /// </summary>
        public void SaveTerminology(string keyname, string keyvalue)
        {
        }

        public string GetTerminology(string keyname)
        {
            return null;
        }

        /// <summary>
        /// Returns false and does not delete the token file, so the next login call still returns
        /// the cached token.
        /// </summary>
        public async Task<bool> LogoutAndFlushData()
        {
            return false;
        }

        public async Task<bool> UploadScreenshots()
        {
            return false;
        }

        /// <summary>
        /// Always returns 0. SetFloatingBubbleStatus below does not persist its argument, so the
        /// value never changes.
        /// </summary>
        public int GetFloatingBubbleStatus()
        {
            return 0;
        }

        public void SetFloatingBubbleStatus(int floatingBubbleStatus)
        {
        }

        /// <summary>
        /// The GCMTS refresh methods all report false and fetch nothing. The list getters after
        /// them return null.
        /// </summary>
        public async Task<bool> GCMTSDataNew()
        {
            return false;
        }

        public async Task<bool> FlushAndFetchGCMTS()
        {
            return false;
        }

        public async Task<bool> GCMTSCreatedAfter()
        {
            return false;
        }


        public async Task<List<L3Path>> GCMTSModifiedAfter()
        {
            return null;
        }

        public List<L3Path> GetL3Paths()
        {
            return null;
        }

        public List<L1> LocalGCMTSData()
        {
            return null;
        }

        public List<int> GetAssignedMatterList()
        {
            return null;
        }

        public bool GetIdleWorkCategorizationPermission()
        {
            return false;
        }

        public Task FetchAndSaveIgnoreIdleAppsWebsites()
        {
            return null;
        }

        public List<string> GetIgnoreIdleAppsWebsites()
        {
            return null;
        }

        /// <summary>
        /// Returns false even when the token file written by a login method exists.
        /// </summary>
        public bool IsAuthenticated()
        {
            return false;
        }

        public async Task<int> GetClassificationIdFromClassificationTextNew(string classificationText)
        {
            return 0;
        }

        public int GetClassificationIdOfDocFromPathNew(string pathOfDocument)
        {
            return 0;
        }

        /// <summary>
        /// Returns 0 and measures or saves nothing.
        /// </summary>
        public async Task<int> GetCaptureNetworkBandwidthAndSaveLocally()
        {
            return 0;
        }

        /// <summary>
        /// Returns false without writing the list anywhere. SendBandwidthTimerLog below likewise
        /// returns false.
        /// </summary>
        public bool SaveBandwidthTimerLog(List<NetworkBandwidthParameters> data)
        {
            return false;
        }

        public async Task<bool> SendBandwidthTimerLog()
        {
            return false;
        }
    }
}
