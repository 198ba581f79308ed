/*
 * Brings local data in line with the server API: it switches host add-ins on or off to match the
 * integrations a user is granted, and it refreshes stored permissions, the user directory,
 * terminology, reporting e-mails and meeting classifications. Server calls go through
 * ApiReference, and responses are read with Newtonsoft JSON. Most methods open and dispose their
 * own context from DataServiceHelper. The classification methods instead share a context passed in
 * by the caller, and UpdateMeetingInDb chains them in a fixed order, each saving its own changes.
 * Failures are logged with Serilog. Some methods swallow them and return a flag, others rethrow,
 * and the async ones also report to Bugsnag.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Win32;
using Newtonsoft.Json;
using Serilog;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Windows.Forms;
using SyriZo.Helper;
using SyriZo.Models;
using UserDetails = SyriZo.Models.UserDetails;
using AllUsersDetails = SyriZo.Models.AllUsersDetails;
using UserAccessPermissions = SyriZo.Models.UserAccessPermissions;
using PluginIntegration = SyriZo.Models.PluginIntegration;

namespace SyriZo
{
    public partial class DataService : IDataService
    {
        /// <summary>
        /// Enable or disable the installed add-ins according to the integrations allowed for the user.
        /// </summary>
        public bool UpdatePluginStatusOfApplns(UserDetails userDetailsObj)
        {
            // Any exception, including a registry access error, ends the loop early. Store and
            // registry changes already made stay in place and the method returns false, so false
            // does not prove that nothing changed.
            try
            {
                // Set as soon as a status flip is attempted, before SetPluginStatus reports
                // success, so the result is true even when the store update affects no rows.
                bool isAnyPluginStatusChanged = false;
                // A null user object skips all work and the method returns false.
                if (userDetailsObj != null)
                {
                    #region Update Users's Integration Settings based on Plugins Installed on this Machine
                    var pluginIntegrationApiList = userDetailsObj.PluginIntegration;
                    // Local rows drive the loop. An application the API grants but that has no
                    // local row is never touched, and a null or empty local list means nothing
                    // changes.
                    var pluginIntegrationDbList = GetPluginStatus();
                    if (pluginIntegrationDbList != null && pluginIntegrationDbList.Count > 0)
                    {
                        foreach (var pluginIntegrationInDb in pluginIntegrationDbList)
                        {
                            // Matching is by AppId only. If the API list is null, every lookup
                            // yields null and each locally enabled add-in gets disabled. Example:
                            // local rows Word (on) and Excel (off), and the API grants only Excel
                            // with LiteVersion 0; Word is switched off and Excel switched on.
                            var pluginIntegrationInApi = pluginIntegrationApiList?
                                .Where(x => x.AppId == pluginIntegrationInDb.AppId).FirstOrDefault();
                            // AppIds that match none of the cases below are left unchanged.
                            switch (pluginIntegrationInDb.AppId)
                            {
                                // Enabling needs both an API grant and LiteVersion 0, while
                                // disabling only needs the grant to be absent. So for a lite user
                                // a granted add-in that is off stays off, and one that is already
                                // on stays on.
                                case (int)Constants.ApplicationIds.Word: // Word Add in

                                    // if found in API_List
                                    if (pluginIntegrationInApi != null)
                                    {
                                        // Enable the plugin if its Off in DB
                                        if (pluginIntegrationInDb.PluginStatus == false
                                            && userDetailsObj.LiteVersion == 0)
                                        {
                                            isAnyPluginStatusChanged = true;
                                            // The registry is written only after the store update
                                            // changes at least one row, so the registry never
                                            // moves ahead of the stored status.
                                            if (SetPluginStatus((int)Constants.ApplicationIds.Word, true) > 0)
                                            {
                                                // Opened writable under the current user's hive. If
                                                // the add-in was never registered for this user the
                                                // key is null, and only the stored status changes.
                                                RegistryKey addInKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office\\Word\\Addins\\SixMod5.WordAddIn", true);
                                                if (addInKey != null)
                                                {
                                                    // LoadBehavior 3 is the Office add-in setting that
                                                    // makes the host load the add-in at startup, stored
                                                    // as a DWORD value.
                                                    addInKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                                                    // Closed only on the success path; the key is
                                                    // reopened for every change rather than kept between
                                                    // cases.
                                                    addInKey.Close();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // if not found in API_List

                                        // Disable the plugin if its On in DB
                                        if (pluginIntegrationInDb.PluginStatus == true)
                                        {
                                            isAnyPluginStatusChanged = true;
                                            // Same store-then-registry order as the enable path,
                                            // with LoadBehavior 0 so the host does not load the
                                            // add-in.
                                            if (SetPluginStatus((int)Constants.ApplicationIds.Word, false) > 0)
                                            {
                                                RegistryKey addInKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office\\Word\\Addins\\SixMod5.WordAddIn", true);
                                                if (addInKey != null)
                                                {
                                                    //Set the Key value to 0 to Unregister 
                                                    addInKey.SetValue("LoadBehavior", 0, RegistryValueKind.DWord);
                                                    addInKey.Close();
                                                }
                                            }
                                        }
                                    }

                                    break;

                                // Same grant, LiteVersion and ordering rules as the Word case,
                                // applied to the Excel add-in key.
                                case (int)Constants.ApplicationIds.Excel: // Excel Add in

                                    // if found in API_List
                                    if (pluginIntegrationInApi != null)
                                    {
                                        // Enable the plugin if its Off in DB
                                        if (pluginIntegrationInDb.PluginStatus == false
                                            && userDetailsObj.LiteVersion == 0)
                                        {
                                            isAnyPluginStatusChanged = true;
                                            if (SetPluginStatus((int)Constants.ApplicationIds.Excel, true) > 0)
                                            {
                                                RegistryKey addInKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office\\Excel\\Addins\\SixMod5.ExcelAddIn", true);
                                                if (addInKey != null)
                                                {
                                                    addInKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                                                    addInKey.Close();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // if not found in API_List

                                        // Disable the plugin if its On in DB
                                        if (pluginIntegrationInDb.PluginStatus == true)
                                        {
                                            isAnyPluginStatusChanged = true;
                                            if (SetPluginStatus((int)Constants.ApplicationIds.Excel, false) > 0)
                                            {
                                                RegistryKey addInKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office\\Excel\\Addins\\SixMod5.ExcelAddIn", true);
                                                if (addInKey != null)
                                                {
                                                    //Set the Key value to 0 to Unregister 
                                                    addInKey.SetValue("LoadBehavior", 0, RegistryValueKind.DWord);
                                                    addInKey.Close();
                                                }
                                            }
                                        }
                                    }
                                    break;

                                // Same rules as the Word case, applied to the PowerPoint add-in
                                // key.
                                case (int)Constants.ApplicationIds.Powerpoint: // Power Point Add in

                                    // if found in API_List
                                    if (pluginIntegrationInApi != null)
                                    {
                                        // Enable the plugin if its Off in DB
                                        if (pluginIntegrationInDb.PluginStatus == false
                                            && userDetailsObj.LiteVersion == 0)
                                        {
                                            isAnyPluginStatusChanged = true;
                                            if (SetPluginStatus((int)Constants.ApplicationIds.Powerpoint, true) > 0)
                                            {
                                                RegistryKey addInKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office\\PowerPoint\\Addins\\SixMod5.PowerPointAddIn", true);
                                                if (addInKey != null)
                                                {
                                                    addInKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                                                    addInKey.Close();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // if not found in API_List

                                        // Disable the plugin if its On in DB
                                        if (pluginIntegrationInDb.PluginStatus == true)
                                        {
                                            isAnyPluginStatusChanged = true;
                                            if (SetPluginStatus((int)Constants.ApplicationIds.Powerpoint, false) > 0)
                                            {
                                                RegistryKey addInKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office\\PowerPoint\\Addins\\SixMod5.PowerPointAddIn", true);
                                                if (addInKey != null)
                                                {
                                                    //Set the Key value to 0 to Unregister 
                                                    addInKey.SetValue("LoadBehavior", 0, RegistryValueKind.DWord);
                                                    addInKey.Close();
                                                }
                                            }
                                        }
                                    }

                                    break;

                                // Same rules as the Word case, applied to the Outlook add-in key.
                                case (int)Constants.ApplicationIds.Outlook: // Outlook Add in

                                    // if found in API_List
                                    if (pluginIntegrationInApi != null)
                                    {
                                        // Enable the plugin if its Off in DB
                                        if (pluginIntegrationInDb.PluginStatus == false
                                            && userDetailsObj.LiteVersion == 0)
                                        {
                                            isAnyPluginStatusChanged = true;
                                            if (SetPluginStatus((int)Constants.ApplicationIds.Outlook, true) > 0)
                                            {
                                                RegistryKey addInKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office\\Outlook\\Addins\\SixMod5.OutlookAddIn", true);
                                                if (addInKey != null)
                                                {
                                                    addInKey.SetValue("LoadBehavior", 3, RegistryValueKind.DWord);
                                                    addInKey.Close();
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // if not found in API_List

                                        // Disable the plugin if its On in DB
                                        if (pluginIntegrationInDb.PluginStatus == true)
                                        {
                                            isAnyPluginStatusChanged = true;
                                            if (SetPluginStatus((int)Constants.ApplicationIds.Outlook, false) > 0)
                                            {
                                                RegistryKey addInKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Office\\Outlook\\Addins\\SixMod5.OutlookAddIn", true);
                                                if (addInKey != null)
                                                {
                                                    //Set the Key value to 0 to Unregister 
                                                    addInKey.SetValue("LoadBehavior", 0, RegistryValueKind.DWord);
                                                    addInKey.Close();
                                                }
                                            }
                                        }
                                    }

                                    break;

                                // No registry key is handled for this application. Only the stored
                                // status flips, and the SetPluginStatus result is not checked.
                                case (int)Constants.ApplicationIds.AdobeAcrobatProDC: // Adobe Acrobat Pro DC Add in

                                    // if found in API_List
                                    if (pluginIntegrationInApi != null)
                                    {
                                        // Enable the plugin if its Off in DB
                                        if (pluginIntegrationInDb.PluginStatus == false
                                            && userDetailsObj.LiteVersion == 0)
                                        {
                                            isAnyPluginStatusChanged = true;
                                            SetPluginStatus((int)Constants.ApplicationIds.AdobeAcrobatProDC, true);
                                        }
                                    }
                                    else
                                    {
                                        // if not found in API_List

                                        // Disable the plugin if its On in DB
                                        if (pluginIntegrationInDb.PluginStatus == true)
                                        {
                                            isAnyPluginStatusChanged = true;
                                            SetPluginStatus((int)Constants.ApplicationIds.AdobeAcrobatProDC, false);
                                        }
                                    }

                                    break;

                            }
                        }
                    }
                    #endregion
                }
                // True tells the caller that at least one add-in status change was attempted in
                // this call.
                return isAnyPluginStatusChanged;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "DataService : UpdatePluginStatusOfApplns");
                return false;
            }
        }

        /// <summary>
        /// Update the locally stored user access permissions with those received from the API.
        /// </summary>
        public void UpdateUserPermissionsLocally(List<UserDetails> userDetailsList)
        {
            // Exceptions, including a failed SaveChanges, are logged and swallowed, so the caller
            // cannot tell whether the permissions were stored.
            try
            {
                if (userDetailsList != null && userDetailsList.Count > 0)
                {
                    // Only the first entry of the list is used; any further entries are ignored.
                    var userDetailsFromAPI = userDetailsList.FirstOrDefault();

                    #region Update User Permissions Locally
                    // The context is disposed when the block ends, so every edit below must be
                    // saved inside it.
                    using (var conn = new DataServiceHelper().GetDBConnection())
                    {
                        // Save in Local DB
                        if (conn.User.Any())
                        {
                            // The local store is treated as holding one signed-in user. Only the
                            // first row is updated, and an empty table means nothing is stored.
                            var userDB = conn.User.First();
                            if (userDB != null)
                            {
                                // An existing permissions object is updated field by field, so the
                                // tracked entity stays the same. If the API sent no permissions
                                // object, every copied field becomes null.
                                if (userDB.UserAccessPermissions != null)
                                {
                                    // User permissions Model Found 
                                    // Which were not deserialised earlier due to JSON Mismatch
                                    userDB.UserAccessPermissions.CanCreateGroup = userDetailsFromAPI.UserAccessPermissions?.CanCreateGroup;
                                    userDB.UserAccessPermissions.CanCreateClient = userDetailsFromAPI.UserAccessPermissions?.CanCreateClient;
                                    userDB.UserAccessPermissions.CanCreateMatter = userDetailsFromAPI.UserAccessPermissions?.CanCreateMatter;
                                    userDB.UserAccessPermissions.AllowMultipleBasePaths = userDetailsFromAPI.UserAccessPermissions?.AllowMultipleBasePaths;
                                    // When the API object exists but AllowIncognito or AllowLogout
                                    // is missing, GetValueOrDefault stores 0 rather than null.
                                    userDB.UserAccessPermissions.AllowIncognito = userDetailsFromAPI.UserAccessPermissions?.AllowIncognito.GetValueOrDefault();
                                    userDB.UserAccessPermissions.AllowLogout = userDetailsFromAPI.UserAccessPermissions?.AllowLogout.GetValueOrDefault();

                                }
                                else
                                {
                                    // Save User Entity Permissions
                                    userDB.UserAccessPermissions = new UserAccessPermissions();
                                    // The freshly created empty object survives only when the API
                                    // sent no permissions; otherwise the API's own object replaces
                                    // it.
                                    if (userDetailsFromAPI.UserAccessPermissions != null)
                                    {
                                        userDB.UserAccessPermissions = userDetailsFromAPI.UserAccessPermissions;
                                    }
                                }
                                // Links the permissions to the user on both branches by giving
                                // them the user's Id. After this, a missing, zero or negative
                                // AllowIncognito while incognito mode is on calls
                                // UpdateIncognitoLogs with a null first argument and the current
                                // UTC time.
                                userDB.UserAccessPermissions.UserAccessPermissionsId = userDB.Id;

                                // Check whether user is Allowed to work in Incognito Mode or Not
                                // Incase has been disabled try to turn it off if Already on
                                if ((userDB.UserAccessPermissions?.AllowIncognito ?? 0) <= 0
                                    && IncognitoClass.IsIncognitoModeOn
                                    )
                                {
                                    // Turn off Incognito mode
                                    UpdateIncognitoLogs(null, DateTime.UtcNow);
                                }


                                // Check whether user is Allowed to work in Multiple root Paths or Not
                                // Incase has been disabled revert back to Default Documents path
                                if (userDB.UserAccessPermissions?.AllowMultipleBasePaths == 1)
                                {
                                    // Set the Default Desktop Path
                                    if (string.IsNullOrEmpty(userDB.SecondaryPath))
                                    {
                                        // Only an empty secondary path is defaulted to the desktop
                                        // folder; a path the user already chose is kept.
                                        userDB.SecondaryPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                                    }
                                }
                                else
                                {
                                    // Set the Default Documents Path
                                    userDB.SecondaryPath = null;
                                    // Any AllowMultipleBasePaths value other than 1, including
                                    // null, clears the secondary path and makes the primary path
                                    // the default again.
                                    userDB.IsPrimaryPathDefault = true;
                                }

                                // Save the Performed Changes
                                conn.SaveChanges();
                            }
                        }

                    }
                    #endregion
                }

            }
            catch (Exception ex)
            {
                // Nothing is rethrown; if the failure came before SaveChanges, none of the edits
                // above were stored.
                Log.Error(ex, "DataService : UpdateUserPermissionsLocally");
            }
        }

        /// <summary>
        /// Get Complete Info for all Users registered with Client Org under TORRIDOR for Sync Messages.
        /// </summary>
        public async Task<List<AllUsersDetails>> GetAllUserDetails()
        {
            // Replaced by the deserialised list, so a JSON null body makes the method return null
            // rather than this empty list.
            var allUserDetails = new List<AllUsersDetails>();
            try
            {
                #region Gets the AllUserDetailsList
                // Errors from the API call or from parsing go straight to the catch below, before
                // anything is stored.
                var result = await ApiReference.GetAllUserDetails();
                allUserDetails = JsonConvert.DeserializeObject<List<AllUsersDetails>>(result);
                if (allUserDetails != null && allUserDetails.Count > 0)
                {
                    #region Save in THE DB
                    using (var conn = new DataServiceHelper().GetDBConnection())
                    {
                        // Each server user is upserted by UserId: a stored row is overwritten,
                        // otherwise a new row is added. Users stored locally but absent from the
                        // API list are neither removed nor deactivated.
                        foreach (var userDetails in allUserDetails)
                        {
                            // Match the User
                            // with what we have stored in OFFline DB
                            var storedUser = conn.AllUsersDetails.Where(x => x.UserId == userDetails.UserId).FirstOrDefault();
                            if (storedUser != null)
                            {
                                // Found in Offline Db then
                                storedUser.UserId = userDetails.UserId;
                                storedUser.RoleId = userDetails.RoleId;
                                storedUser.FirstName = userDetails.FirstName;
                                storedUser.LastName = userDetails.LastName;
                                storedUser.EmailId = userDetails.EmailId;
                                storedUser.UserName = userDetails.UserName;
                                storedUser.ContactNumber = userDetails.ContactNumber;
                                storedUser.Active = userDetails.Active;
                                storedUser.ReportsToId = userDetails.ReportsToId;
                            }
                            else
                            {
                                // User Model
                                var newRow = new AllUsersDetails
                                {
                                    UserId = userDetails.UserId,
                                    RoleId = userDetails.RoleId,
                                    FirstName = userDetails.FirstName,
                                    LastName = userDetails.LastName,
                                    EmailId = userDetails.EmailId,
                                    UserName = userDetails.UserName,
                                    ContactNumber = userDetails.ContactNumber,
                                    Active = userDetails.Active,
                                    ReportsToId = userDetails.ReportsToId
                                };
                                // save
                                conn.AllUsersDetails.Add(newRow);
                            }
                            // Saving inside the loop means users processed before a failure stay
                            // stored even though the exception propagates.
                            conn.SaveChanges();

                        }
                    }
                    #endregion

                }
                #endregion

                // Returns the server's list as deserialised, not the rows read back from the
                // store.
                return allUserDetails;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "\nException : DataService : GetAllUserDetails");
                // Unlike the update methods, this one rethrows after logging, so callers must
                // handle API, parsing and store errors.
                throw ex;
            }

        }

        /// <summary>
        /// Declared async void, so callers cannot await completion or see failures; every exception
        /// is handled inside by logging and reporting.
        /// </summary>
        public async void TORRIDORTerminology()
        {
            try
            {
                var userDetails = GetUserInfo();
                var result = await ApiReference.GetConfiguration("TERMINOLOGY", "https://" + userDetails.Origin, userDetails.Token);
                // The body must be a JSON object; anything else throws and lands in the catch.
                dynamic jsonObj = JObject.Parse(result);
                string userLang = (string)jsonObj.SelectToken("key");

                //get JSON result objects into a list
                JArray results = jsonObj.SelectToken("value").SelectToken("terminology");
                // Expects value.terminology to be an array of objects. A missing path makes the
                // loop fail, the catch runs, and no terms are saved from that point on.
                foreach (JToken termToken in results)
                {
                    // Only the first property of each element is read. Example: the element
                    // {"Matter":"Case","x":"y"} gives SaveTerminology("Matter", "Case") and the
                    // second property is ignored. A non-string value is passed on as its JSON
                    // text.
                    JProperty jprop = (JProperty)termToken.First;
                    string key = jprop.Name;
                    string valstr = jprop.Value.ToString();

                    // Terms are handed to SaveTerminology one by one in array order.
                    SaveTerminology(key, valstr);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "\nException in TORRIDORTerminology");
                var metadata = new Bugsnag.Metadata();
                // ex.Data["LogMsg"] is null unless the throwing code set it; it is added to the
                // report's LogMsg tab either way.
                metadata.AddToTab("LogMsg", ex.Data["LogMsg"]);
                await BugsnagHelper.NotifyAsync(ex, metadata);
            }
        }

        // Get ReportsToEmailIds by calling API after login
        public async Task<bool> GetReportsToEmailIds()
        {
            try
            {
                var userDetails = GetUserInfo();
                string ReportsToEmailId = string.Empty;
                // A missing or zero ReportsToId skips the API call and leaves the string empty,
                // which then clears any stored value below.
                if (userDetails.ReportsToId.GetValueOrDefault() != 0)
                {
                    // The argument order here is id, token, then origin URL, whereas
                    // GetConfiguration takes the URL before the token.
                    var result = await ApiReference.GetUserDetails(userDetails.ReportsToId.GetValueOrDefault(), userDetails.Token, ("https://" + userDetails.Origin));
                    var loginDetails = JsonConvert.DeserializeObject<List<UserDetails>>(result);
                    // The e-mails of all returned users are joined with commas and no spaces.
                    // Example: users with e-mails first and second give "first,second", and an
                    // empty list leaves the string empty.
                    foreach (var reportsToUser in loginDetails)
                    {
                        if (!string.IsNullOrEmpty(ReportsToEmailId))
                        {
                            ReportsToEmailId += ",";
                        }
                        ReportsToEmailId += reportsToUser.UserEmail;
                    }
                }
                using (var conn = new DataServiceHelper().GetDBConnection())
                {
                    // Save in Local DB
                    if (conn.User.Any())
                    {
                        var userDB = conn.User.First();
                        // The store is written only when the value differs, so an unchanged
                        // manager list causes no save.
                        if (userDB.ReportsToEmailId != ReportsToEmailId)
                        {
                            userDB.ReportsToEmailId = ReportsToEmailId;
                            conn.SaveChanges();
                        }
                    }
                }
                // True is also returned when there is no local user row, in which case nothing was
                // stored.
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "\nException in GetReportsToEmailIds");
                var metadata = new Bugsnag.Metadata();
                metadata.AddToTab("LogMsg", ex.Data["LogMsg"]);
                await BugsnagHelper.NotifyAsync(ex, metadata);
                // False follows logging and Bugsnag reporting; the stored value is left as it was
                // before the call.
                return false;
            }
        }

        // Save in Email and Meeting Classification
        public bool UpdateMeetingInDb(TORRIDORClassificationContext conn,
            string apptmntConvId,
            string mtngConvId,
            int terminalNodeId,
            string subject,
            string emailId,
            int outlookItemType,
            string meetingEntryId,
            string location,
            DateTime startTime,
            DateTime endTime,
            DateTime lastModificationTime,
            ref bool isMeetingCreated,
            string calenderEventId,
            List<MeetingMembers> meetingMembersList,
            ref List<MeetingMembers> newlyAddedMembersInMeetingList
            )
        {
            // The steps run in this order on the caller's shared context, and each helper saves
            // its own changes. An exception midway leaves earlier steps stored; it is logged here
            // and then rethrown.
            try
            {

                //Insert into EmailClassification for Appointment
                AddInEmailClassification(conn, apptmntConvId, terminalNodeId, subject, emailId, outlookItemType);
                //Insert into EmailClassification for Meeting
                if (!string.IsNullOrEmpty(mtngConvId) && apptmntConvId != mtngConvId)
                {
                    // A distinct meeting conversation id gets its own classification row with the
                    // same terminal node. An empty id, or one equal to the appointment's, would
                    // only repeat the appointment's row.
                    AddInEmailClassification(conn, mtngConvId, terminalNodeId, subject, emailId, outlookItemType);
                }

                //Insert into MeetingClassification      
                AddInMeetingClassification(conn,
                    meetingEntryId,
                    emailId,
                    apptmntConvId,
                    terminalNodeId,
                    subject,
                    location,
                    startTime,
                    endTime,
                    lastModificationTime,
                    ref isMeetingCreated,
                    calenderEventId);
                //Insert into MeetingMembers
                AddInMeetingMembers(conn, apptmntConvId, emailId, meetingMembersList, ref newlyAddedMembersInMeetingList);

                // True only after every step completed; failures surface as exceptions, never as
                // false.
                return true;
            }
            catch (Exception ex)
            {

                Log.Error(ex, "\nException : DataService : UpdateMeetingsInDb");
                throw ex;
            }
        }

        // Email classification
        public bool AddInEmailClassification(TORRIDORClassificationContext conn, string conversationId,
            int terminalNodeId,
            string subject,
            string emailId,
            int outlookItemType)
        {
            try
            {
                // Rows are keyed by the pair ConversationId and EmailId, so the same conversation
                // is classified separately for each mailbox.
                var storedClassification = conn.EmailClassification.Where(x => x.ConversationId == conversationId
                            &&
                            x.EmailId == emailId).FirstOrDefault();
                if (storedClassification != null)
                {
                    // An existing row only gets a new terminal node and update time; its subject,
                    // item type and TimeStamp keep their first values.
                    storedClassification.TerminalNodeId = terminalNodeId;
                    storedClassification.UpdatedOn = DateTime.Now;

                }
                else
                {
                    // A new row gets the same local time in TimeStamp and UpdatedOn. This is local
                    // time, unlike the UTC time passed to UpdateIncognitoLogs.
                    conn.EmailClassification.Add(new Models.EmailClassificationTable
                    {
                        TerminalNodeId = terminalNodeId,
                        ConversationId = conversationId,
                        UpdatedOn = DateTime.Now,
                        TimeStamp = DateTime.Now,
                        Subject = subject,
                        EmailId = emailId,
                        OutlookItemType = outlookItemType
                    });

                }

                // Saved at once, so a second call on the same context, such as the meeting-id pass
                // in UpdateMeetingInDb, sees this row.
                conn.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {

                // Rethrows without logging; logging is left to the caller.
                throw ex;
            }
        }

        // Meeting classification
        public bool AddInMeetingClassification(TORRIDORClassificationContext conn, string meetingEntryId, string emailId,
            string conversationId,
            int terminalNodeId,
            string subject,
            string location,
            DateTime startTime,
            DateTime endTime,
            DateTime lastModificationTime,
            ref bool isMeetingCreated,
            string calenderEventId)
        {
            try
            {
                // Looked up by ConversationId and EmailId, not by meetingEntryId, so
                // MeetingEntryId is written only when the row is first created.
                var meetingClassTableRow = conn.MeetingClassification.Where(x => x.ConversationId == conversationId
                                                                        &&
                                                                        x.EmailId == emailId).FirstOrDefault();
                if (meetingClassTableRow != null)
                {
                    //update the meeting class table row fields.
                    meetingClassTableRow.EmailId = emailId;
                    // Reassigns the key fields with the values they were matched on, so the row's
                    // identity does not change.
                    meetingClassTableRow.ConversationId = conversationId;
                    meetingClassTableRow.TerminalNodeId = terminalNodeId;
                    // A subject starting with "Canceled:" never replaces the stored one, so the
                    // original title is kept. subject must be non-null whenever it differs from
                    // the stored value, since StartsWith is called on it.
                    if (meetingClassTableRow.Subject != subject && !subject.StartsWith("Canceled:"))
                    {
                        meetingClassTableRow.Subject = subject;
                    }

                    meetingClassTableRow.Location = location;
                    meetingClassTableRow.StartTime = startTime;
                    meetingClassTableRow.EndTime = endTime;
                    meetingClassTableRow.LastModificationTime = lastModificationTime;
                    meetingClassTableRow.CalendarEventId = calenderEventId;
                    // Cleared on both paths, so any insert or update leaves the row marked as not
                    // synced with the API.
                    meetingClassTableRow.SyncWithAPI = false;
                }
                else
                {
                    conn.MeetingClassification.Add(new MeetingClassificationTable
                    {
                        MeetingEntryId = meetingEntryId,
                        EmailId = emailId,
                        ConversationId = conversationId,
                        TerminalNodeId = terminalNodeId,
                        Subject = subject,
                        Location = location,
                        StartTime = startTime,
                        EndTime = endTime,
                        LastModificationTime = lastModificationTime,
                        CalendarEventId = calenderEventId,
                        SyncWithAPI = false
                    });
                    // Set only on insert; on update the flag keeps whatever value the caller
                    // passed in.
                    isMeetingCreated = true;
                }
                // One save covers either the update or the insert above.
                conn.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {

                // Rethrows without logging, so UpdateMeetingInDb's catch does the logging.
                throw ex;
            }
        }
    }
}
