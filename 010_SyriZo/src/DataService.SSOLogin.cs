/*
 * Signs the user in through single sign-on and mirrors the server's reply into the local SQLite
 * store, either from an origin, user id and token or from an email read off an identity
 * certificate. Each method collects machine identity, posts it to the matching ApiReference login
 * call on the https-prefixed origin, and parses the reply's JSON into a LoginResponse. It then
 * updates the first local user row, or inserts one if the table is empty. Next it empties
 * TORRIDORTables, AllUsersDetails and that table's id counter, and saves. After the database
 * context is disposed, it runs the same follow-up sync calls in a fixed order and returns the
 * token from the response.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SQLite;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using SyriZo.Helper;
using SyriZo.Models;
using Serilog;
using System.Windows.Forms;

namespace SyriZo
{
    public partial class DataService : IDataService
    {
        /// <summary>
        /// Returns the response's id as the token. Exceptions from the API call, the JSON parse or
        /// the database are not caught here and reach the caller; only a fault reading the default
        /// plugin path is logged and skipped.
        /// </summary>
        public async Task<string> SSOAPILogin(string ssoOrigin, int ssoUserId, string ssoToken)
        {
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            String sMacAddress = string.Empty;

            // Keeps the address of the first adapter whose physical address text is non-empty;
            // adapters such as loopback give an empty string, so the loop moves on to the next
            // one.
            foreach (NetworkInterface adapter in nics)
            {
                if (sMacAddress == String.Empty)
                {
                    IPInterfaceProperties properties = adapter.GetIPProperties();
                    sMacAddress = adapter.GetPhysicalAddress().ToString();
                }
            }
            string machine = Environment.MachineName;
            string os = Constants.GetOSInfo();
            string processorArchitecture = Environment.Is64BitOperatingSystem ? "x64" : "x86";
            string username = Environment.UserName;
            string process = "plugin";

            // The reply pairs the server address actually used (Key, stored as ServerUri) with the
            // JSON body (Value). The stored Origin is the bare, lowercased origin without the
            // https prefix.
            var reply = await ApiReference.SSOLogin("https://" + ssoOrigin, ssoUserId, ssoToken, sMacAddress, machine, process, os, processorArchitecture, username);
            var loginResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginResponse>(reply.Value);
            var responseToken = loginResponse.id;
            string email = loginResponse.UserDetails.UserEmail;
            int userid = loginResponse.userId;
            int roleid = loginResponse.UserDetails.RoleId;
            string contactnumber = loginResponse.UserDetails.ContactNumber;
            // Convert.ToInt32 turns a missing (null) ReportsToId into 0 rather than throwing.
            int reportstoid = Convert.ToInt32(loginResponse.UserDetails.ReportsToId);
            int lite_version = loginResponse.UserDetails.LiteVersion;
            int timezone_offset = loginResponse.UserDetails.TimezoneOffset;
            // A null or empty email from the server forces StealthVersion to 1 and sets the global
            // stealth flag, which later suppresses the restart toast; otherwise the server's
            // StealthVersion is kept.
            int stealth_version = string.IsNullOrEmpty(email) ? 1 : loginResponse.UserDetails.StealthVersion;
            Constants.useStealthVersion = string.IsNullOrEmpty(email);
            var db = new DataServiceHelper().GetDBConnection();
            using (db)
            {
                var userOb = new UserDetails();

                // The user table is treated as holding one row: only the first is used. On an
                // empty table the fresh object keeps Id 0, which selects the insert branch below.
                if (db.User.Any())
                {
                    userOb = db.User.First();
                }

                // This UserId from the caller is overwritten a few lines down by the userId in the
                // response, so the response value is what gets saved.
                userOb.UserId = ssoUserId;
                userOb.UserEmail = loginResponse.UserDetails.UserEmail;
                userOb.Password = loginResponse.UserDetails.Password;
                userOb.Token = responseToken;
                userOb.Origin = ssoOrigin?.ToLower();
                userOb.ServerUri = reply.Key;

                userOb.ContactNumber = contactnumber;
                userOb.RoleId = roleid;
                userOb.UserId = userid;
                userOb.ReportsToId = reportstoid;
                userOb.LiteVersion = lite_version;
                userOb.TimezoneOffset = timezone_offset;

                // A missing defaultPluginPath throws NullReferenceException, which is logged so
                // login carries on with DropBoxPath unchanged. A path is applied only when status
                // is true and the text is not ""; a null path with status true passes that test
                // and clears DropBoxPath.
                try
                {
                    string pp = loginResponse.UserDetails.defaultPluginPath.path;
                    if (loginResponse.UserDetails.defaultPluginPath.status == true && pp != "")
                    {
                        userOb.DropBoxPath = pp;
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Exception in DefaultPluginPath : " + e);
                }

                userOb.StealthVersion = stealth_version;
                // A non-zero Id means the row was loaded from the database. Re-querying it by Id
                // in the same context gives back the already tracked entity, so ob and userOb are
                // the same object, and the SecondaryPath set on userOb below is saved too.
                if (userOb.Id != 0)
                {
                    UserDetails ob = db.User.SingleOrDefault(x => x.Id == userOb.Id);
                    if (ob != null)
                    {
                        ob.IntegrateDropbox = userOb.IntegrateDropbox;
                        ob.DropBoxPath = userOb.DropBoxPath;
                        ob.Password = userOb.Password;
                        ob.Token = userOb.Token;
                        ob.UserEmail = userOb.UserEmail;
                        ob.Origin = userOb.Origin?.ToLower();
                        ob.ServerUri = userOb.ServerUri;
                        ob.UserId = userOb.UserId;
                        ob.RoleId = userOb.RoleId;
                        ob.ContactNumber = userOb.ContactNumber;
                        ob.ReportsToId = userOb.ReportsToId;
                        ob.ReportsToEmailId = userOb.ReportsToEmailId;
                        ob.IdleTime = userOb.IdleTime;
                        ob.LiteVersion = userOb.LiteVersion;
                        ob.TimezoneOffset = userOb.TimezoneOffset;
                        ob.StealthVersion = userOb.StealthVersion;
                        // Permissions are kept in a child row whose id is set to the user's Id,
                        // created on first need.
                        if (ob.UserAccessPermissions == null)
                        {
                            ob.UserAccessPermissions = new UserAccessPermissions();
                        }
                        ob.UserAccessPermissions.UserAccessPermissionsId = userOb.Id;
                        // If the response has no permissions object, each copied field becomes
                        // null through the null-conditional access.
                        ob.UserAccessPermissions.CanCreateGroup = loginResponse.UserDetails.UserAccessPermissions?.CanCreateGroup;
                        ob.UserAccessPermissions.CanCreateClient = loginResponse.UserDetails.UserAccessPermissions?.CanCreateClient;
                        ob.UserAccessPermissions.CanCreateMatter = loginResponse.UserDetails.UserAccessPermissions?.CanCreateMatter;
                        ob.UserAccessPermissions.AllowMultipleBasePaths = loginResponse.UserDetails.UserAccessPermissions?.AllowMultipleBasePaths;
                        ob.UserAccessPermissions.AllowIncognito = loginResponse.UserDetails.UserAccessPermissions?.AllowIncognito.GetValueOrDefault();
                        ob.UserAccessPermissions.AllowLogout = loginResponse.UserDetails.UserAccessPermissions?.AllowLogout.GetValueOrDefault();
                        // AllowIncognito null or 0 counts as not allowed; in that case, if
                        // incognito mode is currently on, UpdateIncognitoLogs is called with null
                        // and the current UTC time.
                        if (ob.UserAccessPermissions?.AllowIncognito.GetValueOrDefault() <= 0 && IncognitoClass.IsIncognitoModeOn)
                        {
                            this.UpdateIncognitoLogs(null, DateTime.UtcNow);
                        }
                        // A value of exactly 1 allows a second base path, defaulted to the Desktop
                        // only when none is stored. Any other value, null included, clears
                        // SecondaryPath and makes the primary path the default.
                        if (ob.UserAccessPermissions?.AllowMultipleBasePaths == 1)
                        {
                            if (string.IsNullOrEmpty(ob.SecondaryPath))
                            {
                                userOb.SecondaryPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                            }
                        }
                        else
                        {
                            userOb.SecondaryPath = null;
                            userOb.IsPrimaryPathDefault = true;
                        }
                    }
                }
                else // no user present in db
                {
                    // A new user takes the response's permissions object as is, so null stays
                    // null.
                    userOb.UserAccessPermissions = loginResponse.UserDetails.UserAccessPermissions;
                    userOb.IntegrateDropbox = false;
                    // Falls back to the Desktop folder when the plugin path above did not set a
                    // DropBoxPath.
                    userOb.DropBoxPath = userOb.DropBoxPath ?? Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    userOb.IsPrimaryPathDefault = true;
                    if (userOb.UserAccessPermissions?.AllowMultipleBasePaths == 1)
                    {
                        userOb.SecondaryPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    }

                    db.User.Add(userOb);
                    // When the response has no permissions, the lifted comparison null <= 0 is
                    // false, so no incognito log call is made for a new user.
                    if (userOb.UserAccessPermissions?.AllowIncognito.GetValueOrDefault() <= 0 && IncognitoClass.IsIncognitoModeOn)
                    {
                        this.UpdateIncognitoLogs(null, DateTime.UtcNow);
                    }
                }

                // These raw SQL commands run at once, before SaveChanges. Deleting the
                // sqlite_sequence row resets the AUTOINCREMENT counter so new TORRIDORTables ids
                // start again from 1. VACUUM is run without a transaction because SQLite refuses
                // to VACUUM inside one.
                db.Database.ExecuteSqlCommand("DELETE FROM TORRIDORTables;");
                db.Database.ExecuteSqlCommand("DELETE FROM SQLITE_SEQUENCE WHERE name='TORRIDORTables';");
                db.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, "VACUUM;");

                // Marks every AllUsersDetails row for deletion; the delete is written together
                // with the user changes by SaveChanges.
                db.AllUsersDetails.RemoveRange(db.AllUsersDetails);
                
                db.SaveChanges();

                // Saves the server address, lowercased origin and email as user settings, apart
                // from the database.
                new UserSettings
                {
                    ServerUri = userOb.ServerUri,
                    Origin = userOb.Origin?.ToLower(),
                    UserEmail = userOb.UserEmail
                }.Save();
            }
            // Runs after the database context is disposed, in a fixed order: plugin status,
            // reports-to emails (awaited), user info, terminology. GCMTS flush and fetch runs on
            // the thread pool only when the response's LiteVersion and StealthVersion are both 0;
            // it checks the server's StealthVersion, so an empty email with StealthVersion 0
            // stores 1 yet still runs the flush.
            UpdatePluginStatusOfApplns(loginResponse.UserDetails);
            await GetReportsToEmailIds();
            GetUserInfo();
            TORRIDORTerminology();
            if (loginResponse.UserDetails.LiteVersion == 0 && loginResponse.UserDetails.StealthVersion == 0)
                await Task.Run(() => FlushAndFetchGCMTS());

            // Refreshes permissions and stores them locally. Item2 true shows a restart prompt
            // unless the stealth flag was set above.
            var result = await FetchPermissionsAndSaveLocally(true);
            if (result.Item2 && !Constants.useStealthVersion)
            {
                Constants.ToastNotification("Email classification settings are updated. Please restart outlook to apply changes", 3000);
            }

            return responseToken;
        }

        /// <summary>
        /// Same flow as SSOAPILogin, but sends the certificate email instead of a user id and
        /// token. It sets no Password and no StealthVersion and leaves the global stealth flag
        /// untouched. It always runs the GCMTS flush and shows the restart toast whenever Item2 is
        /// true.
        /// </summary>
        public async Task<string> SSOAPILoginWithCert(string ssoOrigin)
        {
            NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
            String sMacAddress = string.Empty;

            // Takes the first non-empty physical adapter address, as in SSOAPILogin.
            foreach (NetworkInterface adapter in nics)
            {
                if (sMacAddress == String.Empty)
                {
                    IPInterfaceProperties properties = adapter.GetIPProperties();
                    sMacAddress = adapter.GetPhysicalAddress().ToString();
                }
            }
            string machine = Environment.MachineName;
            string os = Constants.GetOSInfo();
            string processorArchitecture = Environment.Is64BitOperatingSystem ? "x64" : "x86";
            string username = Environment.UserName;
            // Only used for the request; the stored email comes from the response.
            string email = IdentityCertReader.getEmail();
            string process = "plugin";

            var reply = await ApiReference.SSOLoginWithCert("https://" + ssoOrigin, email, sMacAddress, machine, process, os, processorArchitecture, username);
            var loginResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginResponse>(reply.Value);
            var responseToken = loginResponse.id;
            string userEmail = loginResponse.UserDetails.UserEmail;
            int userId = loginResponse.userId;
            int roleId = loginResponse.UserDetails.RoleId;
            string contactNumber = loginResponse.UserDetails.ContactNumber;
            // A null ReportsToId converts to 0.
            int reportsToId = Convert.ToInt32(loginResponse.UserDetails.ReportsToId);
            int lite_version = loginResponse.UserDetails.LiteVersion;
            int timezone_offset = loginResponse.UserDetails.TimezoneOffset;
            var db = new DataServiceHelper().GetDBConnection();
            using (db)
            {
                var userOb = new UserDetails();
                // First row only; an empty table leaves Id 0 and leads to an insert.
                if (db.User.Any())
                {
                    userOb = db.User.First();
                }

                userOb.UserEmail = userEmail;
                userOb.Token = responseToken;
                userOb.Origin = ssoOrigin?.ToLower();
                userOb.ServerUri = reply.Key;

                userOb.ContactNumber = contactNumber;
                userOb.RoleId = roleId;
                userOb.UserId = userId;
                userOb.ReportsToId = reportsToId;
                userOb.LiteVersion = lite_version;
                userOb.TimezoneOffset = timezone_offset;
                // A missing plugin path is logged and DropBoxPath left as it was; a null path with
                // status true clears it.
                try
                {
                    string pp = loginResponse.UserDetails.defaultPluginPath.path;
                    if (loginResponse.UserDetails.defaultPluginPath.status == true && pp != "")
                    {
                        userOb.DropBoxPath = pp;
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Exception in DefaultPluginPath : " + e);
                }

                // The re-query returns the same tracked entity as userOb. Password is copied from
                // the stored row, so an existing password is kept.
                if (userOb.Id != 0)
                {
                    var ob = db.User.SingleOrDefault(x => x.Id == userOb.Id);
                    if (ob != null)
                    {
                        ob.IntegrateDropbox = userOb.IntegrateDropbox;
                        ob.DropBoxPath = userOb.DropBoxPath;
                        ob.Password = userOb.Password;
                        ob.Token = userOb.Token;
                        ob.UserEmail = userOb.UserEmail;
                        ob.Origin = userOb.Origin?.ToLower();
                        ob.ServerUri = userOb.ServerUri;
                        ob.UserId = userOb.UserId;
                        ob.RoleId = userOb.RoleId;
                        ob.ContactNumber = userOb.ContactNumber;
                        ob.ReportsToId = userOb.ReportsToId;
                        ob.ReportsToEmailId = userOb.ReportsToEmailId;
                        ob.IdleTime = userOb.IdleTime;
                        ob.LiteVersion = userOb.LiteVersion;
                        ob.TimezoneOffset = userOb.TimezoneOffset;
                        if (ob.UserAccessPermissions == null)
                        {
                            ob.UserAccessPermissions = new UserAccessPermissions();
                        }
                        // The permission row id follows the user's Id; its values come from the
                        // response and are null when the response has none.
                        ob.UserAccessPermissions.UserAccessPermissionsId = userOb.Id;
                        ob.UserAccessPermissions.CanCreateGroup = loginResponse.UserDetails.UserAccessPermissions?.CanCreateGroup;
                        ob.UserAccessPermissions.CanCreateClient = loginResponse.UserDetails.UserAccessPermissions?.CanCreateClient;
                        ob.UserAccessPermissions.CanCreateMatter = loginResponse.UserDetails.UserAccessPermissions?.CanCreateMatter;
                        ob.UserAccessPermissions.AllowMultipleBasePaths = loginResponse.UserDetails.UserAccessPermissions?.AllowMultipleBasePaths;
                        ob.UserAccessPermissions.AllowIncognito = loginResponse.UserDetails.UserAccessPermissions?.AllowIncognito.GetValueOrDefault();
                        ob.UserAccessPermissions.AllowLogout = loginResponse.UserDetails.UserAccessPermissions?.AllowLogout.GetValueOrDefault();
                        // Incognito not allowed (null or 0) while incognito mode is on leads to an
                        // UpdateIncognitoLogs call with the current UTC time.
                        if (ob.UserAccessPermissions?.AllowIncognito.GetValueOrDefault() <= 0 && IncognitoClass.IsIncognitoModeOn)
                        {
                            this.UpdateIncognitoLogs(null, DateTime.UtcNow);
                        }
                        // Only a value of 1 keeps or defaults a secondary path; otherwise it is
                        // cleared and the primary path becomes the default.
                        if (ob.UserAccessPermissions?.AllowMultipleBasePaths == 1)
                        {
                            if (string.IsNullOrEmpty(ob.SecondaryPath))
                            {
                                userOb.SecondaryPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                            }
                        }
                        else
                        {
                            userOb.SecondaryPath = null;
                            userOb.IsPrimaryPathDefault = true;
                        }
                    }
                }
                else // no user present in db
                {
                    // The new user takes the response permissions and a Desktop fallback for
                    // DropBoxPath.
                    userOb.UserAccessPermissions = loginResponse.UserDetails.UserAccessPermissions;
                    userOb.IntegrateDropbox = false;
                    userOb.DropBoxPath = userOb.DropBoxPath ?? Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    userOb.IsPrimaryPathDefault = true;
                    if (userOb.UserAccessPermissions?.AllowMultipleBasePaths == 1)
                    {
                        userOb.SecondaryPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    }

                    db.User.Add(userOb);
                    // With null permissions, null <= 0 is false and no incognito log call is made.
                    if (userOb.UserAccessPermissions?.AllowIncognito.GetValueOrDefault() <= 0 && IncognitoClass.IsIncognitoModeOn)
                    {
                        this.UpdateIncognitoLogs(null, DateTime.UtcNow);
                    }
                }

                // Empties TORRIDORTables and resets its id counter at once; VACUUM must run
                // outside a transaction.
                db.Database.ExecuteSqlCommand("DELETE FROM TORRIDORTables;");
                db.Database.ExecuteSqlCommand("DELETE FROM SQLITE_SEQUENCE WHERE name='TORRIDORTables';");
                db.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, "VACUUM;");

                db.AllUsersDetails.RemoveRange(db.AllUsersDetails);
                
                // Writes the user insert or update and the AllUsersDetails deletions together.
                db.SaveChanges();
                
                new UserSettings
                {
                    ServerUri = userOb.ServerUri,
                    Origin = userOb.Origin?.ToLower(),
                    UserEmail = userOb.UserEmail
                }.Save();
            }

            UpdatePluginStatusOfApplns(loginResponse.UserDetails);
            await GetReportsToEmailIds();
            GetUserInfo();
            TORRIDORTerminology();
            // Unlike SSOAPILogin, this runs whatever the lite or stealth values.
            await Task.Run(() => FlushAndFetchGCMTS());

            var result = await FetchPermissionsAndSaveLocally(true);
            // The stealth flag is not consulted here, so the toast appears whenever Item2 is true.
            if (result.Item2)
            {
                Constants.ToastNotification("Email classification settings are updated. Please restart outlook to apply changes", 3000);
            }

            return responseToken;
        }
    }
}
