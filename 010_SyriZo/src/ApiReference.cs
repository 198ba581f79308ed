/*
 * Wraps the program's server calls as static async methods, each of which builds a request and
 * awaits a single HttpHelper call with an endpoint taken from Constants. Sign-in, password reset
 * and SSO methods pack their arguments into a TORRIDORAuthenticateRequest. Meeting methods fill a
 * MeetingClassificationTable with fixed location-point and source values. Reporting methods pass a
 * caller-built object straight through to HttpHelper.PostAsync. Several methods take an origin,
 * and most lowercase it with a null-conditional call, so a null origin reaches HttpHelper as null
 * rather than throwing here.
 */
namespace SyriZo
{
    #region Namespaces

    using SyriZo.Models;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    #endregion Namespaces

    /// <summary>
    /// Has no fields and keeps no state between calls; whatever HttpHelper returns, including its
    /// exceptions, reaches the caller without being caught, checked or changed.
    /// </summary>
    public static class ApiReference
    {
        /// <summary>
        /// Login to server.
        /// </summary>
        /// <param name="origin">host</param>
        /// <param name="email"></param>
        /// <param name="password"></param>
        /// <param name="macAddress"></param>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public async static Task<KeyValuePair<string, string>> Login
            (string origin, string email, string password, string macAddress, string deviceName, string source, string os, string osarch, string machineusername)
        {
            // Picks the endpoint by whether credentials are present: a null or empty email or
            // password goes to PostCustomLoginAction, and only when both are non-empty is
            // PostLoginAction used. For example, email "a@b" with password "" takes the custom
            // branch.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            {
                // The request body is built the same way in both branches, so empty fields are
                // still sent to the custom endpoint as they are.
                return await HttpHelper.LoginAsync<KeyValuePair<string, string>>(origin?.ToLower(), Constants.PostCustomLoginAction, new TORRIDORAuthenticateRequest
                {
                    Email = email,
                    Password = password,
                    Mac_Address = macAddress,
                    Device_Name = deviceName,
                    Source = source,
                    OperatingSystem = os,
                    OSArchitecture = osarch,
                    MachineUserName = machineusername

                });
            }
            // Reached only when both email and password are non-empty.
            return await HttpHelper.LoginAsync<KeyValuePair<string, string>>(origin?.ToLower(),Constants.PostLoginAction, new TORRIDORAuthenticateRequest
            {
                Email = email,
                Password = password,
                Mac_Address = macAddress,
                Device_Name = deviceName,
                Source = source,
                OperatingSystem = os,
                OSArchitecture = osarch,
                MachineUserName = machineusername

            });
        }

        /// <summary>
        ///  SSO Login to server.
        /// </summary>
        /// <param name="ssoOrigin"></param>
        /// <param name="ssoUserId"></param>
        /// <param name="ssoToken"></param>
        /// <param name="macAddress"></param>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public async static Task<KeyValuePair<string, string>> SSOLogin
            (string ssoOrigin, int ssoUserId, string ssoToken, string macAddress, string deviceName, string source, string os, string osarch, string machineusername)
        {
                // The SSO token is sent twice, once inside the body and once as a separate
                // argument to SSOLoginAsync. The numeric user id replaces the email used by Login.
                return await HttpHelper.SSOLoginAsync<KeyValuePair<string, string>>(ssoOrigin?.ToLower(), Constants.SSOPostLoginAction, new TORRIDORAuthenticateRequest
                {
                    UserId = ssoUserId,
                    SSOToken = ssoToken,
                    Mac_Address = macAddress,
                    Device_Name = deviceName,
                    Source = source,
                    OperatingSystem = os,
                    OSArchitecture = osarch,
                    MachineUserName = machineusername
                }, ssoToken);
        }

        /// <summary>
        /// Validates an SSO session of this machine at the origin.
        /// </summary>
        public async static Task<KeyValuePair<string, string>> ValidateSso(string ssoOrigin, string deviceName, string macAddress)
        {
            // Sends only the device name and MAC address, with no user id, token or email. The
            // generic result type is fixed by ValidateSsoAsync, not given here.
            return await HttpHelper.ValidateSsoAsync(ssoOrigin?.ToLower(), Constants.ValidateSsoAction, new TORRIDORAuthenticateRequest
            {
                Device_Name = deviceName,
                Mac_Address = macAddress
            });
        }

        /// <summary>
        /// SSO login with certificate
        ///  </summary>
        /// <param name="ssoOrigin"></param>
        /// <param name="ssoUserEmail"></param>
        /// <param name="macAddress"></param>
        /// <param name="deviceName"></param>
        /// <param name="source"></param>
        /// <param name="os"></param>
        /// <param name="osarch"></param>
        /// <param name="machineusername"></param>
        /// <returns></returns>
        public async static Task<KeyValuePair<string, string>> SSOLoginWithCert
            (string ssoOrigin, string ssoUserEmail, string macAddress, string deviceName, string source, string os, string osarch, string machineusername)
        {
            // Uses the same SSOPostLoginAction endpoint as SSOLogin but a different helper, and it
            // sends an email and no token or user id.
            return await HttpHelper.SSOLoginWithCertAsync<KeyValuePair<string, string>>(ssoOrigin?.ToLower(), Constants.SSOPostLoginAction, new TORRIDORAuthenticateRequest
            {
                Email = ssoUserEmail,
                Mac_Address = macAddress,
                Device_Name = deviceName,
                Source = source,
                OperatingSystem = os,
                OSArchitecture = osarch,
                MachineUserName = machineusername
            });
        }

        /// <summary>
        /// Logout from server.
        /// </summary>
        /// <returns></returns>
        public async static Task<bool> Logout()
        {
            // Takes no origin or token, so the target host and credentials come from whatever
            // HttpHelper already holds.
            return await HttpHelper.LogoutAsync<bool>(Constants.PostLogoutAction);
        }

        /// <summary>
        /// To reset user's password.
        /// </summary>
        /// <param name="origin"></param>
        /// <param name="email"></param>
        /// <returns></returns>
        public async static Task<bool> ForgotPassword(string origin, string email)
        {
            // Only the email is set on the request; every other field of the authenticate request
            // stays at its default.
            return await HttpHelper.ForgotPassword<bool>(origin?.ToLower(), Constants.ForgotPassword, new TORRIDORAuthenticateRequest()
            {
                Email = email
            });
        }

        /// <summary>
        /// ApiRequest for Getting TORRIDOR
        /// </summary>
        /// <param name="maxTimestampVal"></param>
        /// <returns></returns>
        public static async Task<TORRIDORData> TORRIDORData(long? maxTimestampVal = null)
        {
            // A null maxTimestampVal, which is the default, is passed to the helper unchanged;
            // this method does not substitute a timestamp.
            return await HttpHelper.GetTORRIDORAsync<TORRIDORData>(Constants.TORRIDORRequest, maxTimestampVal);
        }

        /// <summary>
        /// API Request for getting GCMTS
        /// </summary>
        /// <returns></returns>
        public static async Task<GCMTSResponse> GCMTSData(int groupId = 0)
        {
            // The group id is placed into the Constants.GCMTSRequest format string, so the
            // endpoint text decides where it appears. The default 0 is formatted as "0" rather
            // than being left out.
            return await HttpHelper.GetGCMTSAsync<GCMTSResponse>(string.Format(Constants.GCMTSRequest, groupId));
        }
        /// <summary>
        /// API Request for getting GCMTS Withnew Method
        /// </summary>
        /// <returns></returns>
        public static async Task<GCMTSResponse> WithGCMTSData(int groupId = 0)
        {
            // Builds the query by concatenation instead of a format string. For example, groupId 5
            // gives withGCMTSRequest followed by "?groupId=5", and the default gives "?groupId=0".
            return await HttpHelper.GetGCMTSAsync<GCMTSResponse>(Constants.withGCMTSRequest+"?groupId="+groupId);
        }
        /// <summary>
        /// API get gcmts data created after 
        /// </summary>
        /// <param name="createdAfter"></param>
        /// <returns></returns>
        public static async Task<GCMTSResponse> WithGCMTSDataCreatedAfter(long createdAfter = 0)
        {
            // The createdAfter value is formatted into the endpoint string; a default of 0 is
            // still sent as "0".
            return await HttpHelper.GetGCMTSAsync<GCMTSResponse>(string.Format(Constants.withGCMTSRequestCreatedAfter,createdAfter));
        }
        /// <summary>
        ///  API get gcmts data modified after 
        /// </summary>
        /// <param name="modifiedAfter"></param>
        /// <returns></returns>
        public static async Task<GCMTSResponse> WithGCMTSDataModifiedAfter(long modifiedAfter = 0)
        {
            // Same pattern as WithGCMTSDataCreatedAfter, but with the modified-after endpoint
            // format.
            return await HttpHelper.GetGCMTSAsync<GCMTSResponse>(string.Format(Constants.withGCMTSRequestModifiedAfter,modifiedAfter));
        }

        /// <summary>
        /// Accepts any object as the payload; its shape is up to the caller and whatever PostAsync
        /// does with it.
        /// </summary>
        public static async Task<TimeSheetResponse> SendtimerLog(object data)
        {
            return await HttpHelper.PostAsync<TimeSheetResponse>(Constants.TimerLogPost, data);
        }
      
        /// <summary>
        /// API request for Creating Outlook Meeting
        /// </summary>
        /// <param name="creatorUserId"></param>
        /// <param name="subject"></param>
        /// <param name="terminalNodeId"></param>
        /// <param name="location"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="meetingMembers"></param>
        /// <param name="calenderEventId"></param>

        public async static Task<string> CreateOutlookMeeting
          (int creatorUserId, string subject, int terminalNodeId, string location, DateTime startTime, DateTime endTime, List<MeetingMembers> meetingMembers, string calenderEventId)
        {
            // LocationPoint is always "NA" and Source is always "outlook"; every other field is
            // copied from the arguments, and the members list is passed as the same list
            // reference.
            return await HttpHelper.CreateOutlookMeeting<string>(Constants.CreateOutlookMeeting, new MeetingClassificationTable()
            {
                LocationPoint ="NA",
                CreatorUserId = creatorUserId,
                meetingMembersList = meetingMembers,
                CalendarEventId = calenderEventId,
                Subject = subject,
                TerminalNodeId = terminalNodeId,
                Location = location,
                StartTime = startTime,
                EndTime = endTime,
                Source = "outlook"
            });
        }

        /// <summary>
        /// API Request for updating Outlook meeting
        /// </summary>
        /// <param name="creatorUserId"></param>
        /// <param name="subject"></param>
        /// <param name="terminalNodeId"></param>
        /// <param name="location"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="meetingMembersList"></param>
        /// <param name="newlyAddedMembersInMeetingList"></param>
        /// <param name="removedMembersFromMeetingList"></param>
        /// <param name="meetingId"></param>
        /// <returns></returns>
        public async static Task<string> UpdateOutlookMeeting
            (int creatorUserId, string subject, int terminalNodeId, string location, DateTime startTime, DateTime endTime, List<MeetingMembers> meetingMembersList, List<MeetingMembers> newlyAddedMembersInMeetingList, List<MeetingMembers> removedMembersFromMeetingList, string meetingId,string note, string assemblyVersion)
        {
            // The meeting id goes to the helper both as a separate argument and inside the body.
            // Like the create call, the body fixes LocationPoint to "NA" and Source to "outlook",
            // and it adds the full, added and removed member lists along with the note.
            return await HttpHelper.UpdateOutlookMeeting<string>(Constants.UpdateOutlookMeeting, meetingId, new MeetingClassificationTable()
            {
                LocationPoint = "NA",
                CreatorUserId = creatorUserId,
                meetingMembersList = meetingMembersList,
                newMembersList = newlyAddedMembersInMeetingList,
                removedMembersList = removedMembersFromMeetingList,
                MeetingId = meetingId,
                Subject = subject,
                TerminalNodeId = terminalNodeId,
                Location = location,
                StartTime = startTime,
                EndTime = endTime,
                Source = "outlook",
                Note = note
            });
        }

        /// <summary>
        /// API Request for Getting list of all users' details
        /// </summary>
        /// <returns></returns>
        public async static Task<string> GetAllUserDetails()
        {
            // Takes no origin or token, so, like Logout, it depends on state held by HttpHelper.
            return await HttpHelper.GetAllUserDetails<string>(Constants.GetAllUserDetails);
        }

        public async static Task<string> GetUserDetails(int Id, string token, string origin)
        {
            // Unlike most calls here, the token and the lowercased origin are passed explicitly
            // along with the user id, so this works without relying on any stored session.
            return await HttpHelper.GetUserDetails<string>(Constants.GetUserDetails, Id, token, origin?.ToLower());
        }
        /// <summary>
        /// API Request for Getting configurations
        /// </summary>
        /// <param name="key"></param>
        /// <param name="origin"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async static Task<string> GetConfiguration(string key, string origin, string token)
        {
            // The key is formatted into the Constants.GetConfiguration endpoint before the request
            // is made; origin and token are passed explicitly.
            return await HttpHelper.GetConfiguration<string>(string.Format(Constants.GetConfiguration, key), origin?.ToLower(), token);
        }

        public async static Task<bool> GetHealthResponse(string origin)
        {
            // The origin is passed exactly as given here, not lowercased.
            return await HttpHelper.GetHealthResponse(Constants.GetHealth, origin);
        }

        public async static Task<bool> CancelOutlookMeeting(object obData)
        {
            // The cancel payload is an untyped object, passed through without any change.
            return await HttpHelper.CancelOutlookMeeting<bool>(Constants.CancelOutlookMeeting, obData);
        }

        public  async static Task<string> GetUserPermissions(string action, string origin, string token)
        {
            // The action path comes from the caller rather than from Constants; only the origin is
            // normalised.
            return await HttpHelper.GetUserPermissions<string>(action, origin?.ToLower(), token);
        }

        public async static Task<SSURLResponse> GetSSURL(object ssDetails)
        {
            // Posts caller-supplied details and returns the deserialised SSURLResponse.
            return await HttpHelper.PostAsync<SSURLResponse>(Constants.GenerateSSURL, ssDetails);
        }

        public async static Task<AttachmentEmail> PostOutlookAttachments(object attachmentDetails)
        {
            // Same pass-through post pattern, with the response typed as AttachmentEmail.
            return await HttpHelper.PostAsync<AttachmentEmail>(Constants.PostOutlookAttachments, attachmentDetails);
        }

        public async static Task<LogsURLResponse> GetLogsURL(object logsDetails)
        {
            // Same pass-through post pattern, with the response typed as LogsURLResponse.
            return await HttpHelper.PostAsync<LogsURLResponse>(Constants.GenerateLogsURL, logsDetails);
        }

        public async static Task<List<NetworkBandwidthParameters>> SendNetworkBandwidthData(object data)
        {
            // The response is read as a list of NetworkBandwidthParameters rather than a single
            // object.
            return await HttpHelper.PostAsync<List<NetworkBandwidthParameters>>(Constants.NetworkBandwidthDataPost, data);
        }

        public async static Task<List<IgnoreIdleApplicationWebsites>> GetIgnoreIdleAppWeb(string origin, string token)
        {
            // Origin is lowercased and the token is passed explicitly; the result is read as a
            // list of IgnoreIdleApplicationWebsites.
            return await HttpHelper.GetIgnoreIdleAppWeb<List<IgnoreIdleApplicationWebsites>>(Constants.GetApplicationWebsitesForIgnoringIdleDuration, origin?.ToLower(), token);
        }

    }
}
