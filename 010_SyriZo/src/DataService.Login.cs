/*
 * Signs the plugin in, either with email and password (APILogin) or through a single sign-on check
 * (Init), and writes the server's login response into the first stored user row; it also loads the
 * GCMTS hierarchy from the server into the local database. Both sign-in methods take the same
 * path: gather machine details, call ApiReference, deserialize the JSON into LoginResponse, update
 * or insert the user row, clear TORRIDORTables and AllUsersDetails, save, then run a fixed
 * sequence of follow-up fetches. Both set the shared Constants.useStealthVersion flag and may call
 * UpdateIncognitoLogs when incognito mode is on but not allowed by the server. GCMTSData either
 * pages server data into the database or reads it back, depending on its sync flag.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using SyriZo.Helper;
using SyriZo.Models;
using Serilog;
using Newtonsoft.Json;
using LogLevel = Serilog.Events.LogEventLevel;

namespace SyriZo
{
    /// <summary>
    /// This class since slutions of TORRIDOR and plugin are separate hence this class will use netwrok calls or 
    /// web service calls to confer with SQL database and return data.
    /// </summary>
    public partial class DataService : IDataService
    {
        #region Init

        /// <summary>
        /// Validates user login details and fetches user details save login data in db.
        /// </summary>
        public async Task<string> APILogin(string origin, string email, string password)
        {
            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            var macaddr = string.Empty;
            // The loop keeps the first non-empty physical address string over all adapters;
            // adapters such as loopback report an empty address and are passed over, and if none
            // has one macaddr stays empty and is still sent.
            for (int i = 0; i < interfaces.Length; i++)
                if (macaddr == string.Empty)
                {
                    var adapterProperties = interfaces[i].GetIPProperties();
                    macaddr = interfaces[i].GetPhysicalAddress().ToString();
                }
            string machineName = Environment.MachineName;
            var osInfo = Constants.GetOSInfo();
            string processorArchitecture = Environment.Is64BitOperatingSystem ? "x64" : "x86";
            string userName = Environment.UserName;
            string process = "plugin";
            var result = await ApiReference.Login("https://" + origin, email, password, macaddr, machineName, process, osInfo, processorArchitecture, userName);
            // If the response has no UserDetails, the reads below throw before anything is written
            // to the database, so a failed login leaves the stored user row as it was.
            var loginResponse = JsonConvert.DeserializeObject<LoginResponse>(result.Value);
            string authToken = loginResponse.id;
            int userId = loginResponse.userId;
            // Convert.ToInt32 turns a null RoleId or ReportsToId into 0 rather than throwing.
            int roleId = Convert.ToInt32(loginResponse.UserDetails.RoleId);
            string contactNumber = loginResponse.UserDetails.ContactNumber;
            int reportsToId = Convert.ToInt32(loginResponse.UserDetails.ReportsToId);
            int liteVersion = loginResponse.UserDetails.LiteVersion;
            int timeZoneOffsetFromUTC = loginResponse.UserDetails.TimezoneOffset;

            // An empty email marks a stealth login; the same emptiness test decides below whether
            // the stored email and password come from the server response.
            Constants.useStealthVersion = string.IsNullOrEmpty(email);
            using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
            {
                //find if user exists
                UserDetails userOb = new UserDetails();
                // Only the first stored user row is reused; when the table is empty a fresh
                // UserDetails is filled in and, while its Id is 0, the insert branch below is
                // taken.
                var isUserRecordExists = context.User.Any();
                if (isUserRecordExists)
                    userOb = context.User.First();

                userOb.UserEmail = email;
                userOb.Password = password;
                userOb.Token = authToken;
                userOb.Origin = origin?.ToLower();
                userOb.ServerUri = result.Key;
                userOb.ContactNumber = contactNumber;
                userOb.RoleId = roleId;
                userOb.UserId = userId;
                userOb.ReportsToId = reportsToId;
                userOb.LiteVersion = liteVersion;
                userOb.TimezoneOffset = timeZoneOffsetFromUTC;
                // These two lines override the assignments above: with email "" the stored
                // UserEmail becomes the server's value, and likewise for an empty password;
                // otherwise the caller's values are kept.
                userOb.UserEmail = string.IsNullOrEmpty(email) ? loginResponse.UserDetails.UserEmail : email;
                userOb.Password = string.IsNullOrEmpty(password) ? loginResponse.UserDetails.Password : password;

                // A missing defaultPluginPath throws inside this try and is only logged, so
                // DropBoxPath keeps its previous value; the server path is applied only when
                // status is true and the path is non-empty.
                try
                {
                    string newPath = loginResponse.UserDetails.defaultPluginPath.path;
                    bool accessToPath = loginResponse.UserDetails.defaultPluginPath.status;

                    if (accessToPath && newPath != "")
                        userOb.DropBoxPath = newPath;
                }
                catch (Exception ex)
                {
                    Log.Error("Exception in DefaultPluginPath : " + ex);
                }

                // A non-zero Id means userOb came from the database, so the stored row is updated
                // field by field; otherwise the object is added as a new row.
                if (userOb.Id != 0)
                {
                    var recordForUpdate = context.User.SingleOrDefault(x => x.Id == userOb.Id);
                    if (recordForUpdate != null)
                    {
                        recordForUpdate.IntegrateDropbox = userOb.IntegrateDropbox;
                        recordForUpdate.DropBoxPath = userOb.DropBoxPath;
                        recordForUpdate.Password = userOb.Password;
                        recordForUpdate.Token = userOb.Token;
                        recordForUpdate.UserEmail = userOb.UserEmail;
                        recordForUpdate.Origin = userOb.Origin?.ToLower();
                        recordForUpdate.ServerUri = userOb.ServerUri;
                        recordForUpdate.UserId = userOb.UserId;
                        recordForUpdate.RoleId = userOb.RoleId;
                        recordForUpdate.ContactNumber = userOb.ContactNumber;
                        recordForUpdate.ReportsToId = userOb.ReportsToId;
                        recordForUpdate.ReportsToEmailId = userOb.ReportsToEmailId;
                        recordForUpdate.IdleTime = userOb.IdleTime;
                        recordForUpdate.LiteVersion = userOb.LiteVersion;
                        recordForUpdate.TimezoneOffset = userOb.TimezoneOffset;
                        // Permissions are created on demand and keyed by the user's Id so the
                        // flags copied below always have a target.
                        if (recordForUpdate.UserAccessPermissions == null)
                        {
                            recordForUpdate.UserAccessPermissions = new UserAccessPermissions();
                        }
                        recordForUpdate.UserAccessPermissions.UserAccessPermissionsId = userOb.Id;
                        // Each flag is copied from the response; when the response has no
                        // permissions object they all become null.
                        recordForUpdate.UserAccessPermissions.CanCreateGroup = loginResponse.UserDetails.UserAccessPermissions?.CanCreateGroup;
                        recordForUpdate.UserAccessPermissions.CanCreateClient = loginResponse.UserDetails.UserAccessPermissions?.CanCreateClient;
                        recordForUpdate.UserAccessPermissions.CanCreateMatter = loginResponse.UserDetails.UserAccessPermissions?.CanCreateMatter;
                        recordForUpdate.UserAccessPermissions.AllowMultipleBasePaths = loginResponse.UserDetails.UserAccessPermissions?.AllowMultipleBasePaths;
                        recordForUpdate.UserAccessPermissions.AllowIncognito = loginResponse.UserDetails.UserAccessPermissions?.AllowIncognito.GetValueOrDefault();
                        recordForUpdate.UserAccessPermissions.AllowLogout = loginResponse.UserDetails.UserAccessPermissions?.AllowLogout.GetValueOrDefault();
                        // This reads the value just stored, where a null AllowIncognito counts as
                        // 0, so incognito logs are updated whenever incognito mode is on and the
                        // server gave no positive value, including when it sent no permissions at
                        // all.
                        if (recordForUpdate.UserAccessPermissions?.AllowIncognito.GetValueOrDefault() <= 0 && IncognitoClass.IsIncognitoModeOn)
                        {
                            UpdateIncognitoLogs(null, DateTime.UtcNow);
                        }
                        // AllowMultipleBasePaths must equal exactly 1; null or any other value
                        // takes the else branch, which clears the secondary path and makes the
                        // primary path the default. In the allowed case an empty SecondaryPath
                        // gets the Desktop folder.
                        if (recordForUpdate.UserAccessPermissions?.AllowMultipleBasePaths == 1)
                        {
                            if (string.IsNullOrEmpty(recordForUpdate.SecondaryPath))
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
                else
                {
                    userOb.UserAccessPermissions = loginResponse.UserDetails.UserAccessPermissions;
                    userOb.IntegrateDropbox = false;
                    // A new row keeps a DropBoxPath set from the server above, falling back to the
                    // Desktop folder when none was set; the primary path is the default, and a
                    // Desktop secondary path is added only when AllowMultipleBasePaths is 1.
                    userOb.DropBoxPath = userOb.DropBoxPath ?? Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    userOb.IsPrimaryPathDefault = true;
                    if (userOb.UserAccessPermissions?.AllowMultipleBasePaths == 1)
                    {
                        userOb.SecondaryPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    }
                    context.User.Add(userOb);
                    // Here the permissions object comes straight from the response, so when it is
                    // null the lifted comparison null <= 0 is false and no incognito log update
                    // happens; a present object with AllowIncognito 0, negative or missing does
                    // trigger it.
                    if (userOb.UserAccessPermissions?.AllowIncognito.GetValueOrDefault() <= 0 && IncognitoClass.IsIncognitoModeOn)
                    {
                        UpdateIncognitoLogs(null, DateTime.UtcNow);
                    }
                }

                // Runs at once against the database, before SaveChanges: all TORRIDORTables rows
                // are deleted and their SQLite autoincrement counter is reset, so new rows number
                // from 1 again.
                context.Database.ExecuteSqlCommand("DELETE FROM TORRIDORTables;");
                context.Database.ExecuteSqlCommand("DELETE FROM SQLITE_SEQUENCE WHERE name='TORRIDORTables';");
                // VACUUM is sent with DoNotEnsureTransaction because SQLite refuses to vacuum
                // inside a transaction; it rebuilds the file to reclaim the space freed by the
                // deletes.
                context.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, "VACUUM;");
                // The AllUsersDetails removal and the user insert or update are committed together
                // by this single SaveChanges.
                context.AllUsersDetails.RemoveRange(context.AllUsersDetails);
                context.SaveChanges();

                //Local usage only
                var uSett = new UserSettings
                {
                    ServerUri = userOb.ServerUri,
                    Origin = userOb.Origin?.ToLower(),
                    UserEmail = userOb.UserEmail
                };
                uSett.Save();
            }

            //Check for plugin status here
            UpdatePluginStatusOfApplns(loginResponse.UserDetails);

            /**
             * Converted to use await so that we can get the exception and break from the login process
             */
            await GetReportsToEmailIds();
            // The follow-up calls run in this fixed order after the user row is saved; GetUserInfo
            // and TORRIDORTerminology are not awaited, so only the awaited calls can abort the
            // login with an exception.
            GetUserInfo();
            TORRIDORTerminology();
            // FlushAndFetchGCMTS runs on a thread-pool thread, and the login waits for it before
            // fetching permissions.
            await Task.Run(() => FlushAndFetchGCMTS());
            var fetchClassificationSettingsResponse = await FetchPermissionsAndSaveLocally(true);
            // When Item2 of the returned tuple is true, a toast asks the user to restart before
            // the new classification settings apply.
            if (fetchClassificationSettingsResponse.Item2 == true)
            {
                Constants.ToastNotification("Email classification settings are updated. Please restart outlook to apply changes", 3000);
            }
            // The returned token is the id field of the login response, the same value stored as
            // the user's Token.
            return authToken;
        }

        /// <summary>
        /// Signs in through ValidateSso for ssoOrigin and follows the same save-and-fetch sequence
        /// as APILogin, but takes email, password, paths and the primary-path choice from the
        /// server response instead of the caller or local defaults.
        /// </summary>
        public async Task<string> Init(string ssoOrigin)
        {
            var interfaces = NetworkInterface.GetAllNetworkInterfaces();
            var macaddr = string.Empty;
            for (int i = 0; i < interfaces.Length; i++)
                if (macaddr == string.Empty)
                {
                    var adapterProperties = interfaces[i].GetIPProperties();
                    macaddr = interfaces[i].GetPhysicalAddress().ToString();
                }
            string machineName = Environment.MachineName;
            var osInfo = Constants.GetOSInfo();
            string processorArchitecture = Environment.Is64BitOperatingSystem ? "x64" : "x86";
            string userName = Environment.UserName;
            string process = "plugin";
            // Only the machine name and MAC address are sent with the SSO check; the other machine
            // details gathered above are not passed.
            var result = await ApiReference.ValidateSso("https://" + ssoOrigin, machineName, macaddr);
            var loginResponse = JsonConvert.DeserializeObject<LoginResponse>(result.Value);
            string authToken = loginResponse.id;
            int userId = loginResponse.userId;
            int roleId = Convert.ToInt32(loginResponse.UserDetails.RoleId);
            string contactNumber = loginResponse.UserDetails.ContactNumber;
            int reportsToId = Convert.ToInt32(loginResponse.UserDetails.ReportsToId);
            int liteVersion = loginResponse.UserDetails.LiteVersion;
            int timeZoneOffsetFromUTC = loginResponse.UserDetails.TimezoneOffset;
            var defaultPluginPathResponse = loginResponse.UserDetails.defaultPluginPath;
            // Example: status true with path "D:\Docs" gives primaryPath "D:\Docs"; status false
            // or an empty path gives null. A null defaultPluginPath throws here, since there is no
            // surrounding try as in APILogin.
            var primaryPath = defaultPluginPathResponse.status && !string.IsNullOrEmpty(defaultPluginPathResponse.path) ? defaultPluginPathResponse.path : null;
            var secondaryPath = loginResponse.UserDetails.SecondaryPath;
            var isPrimaryPathDefault = Convert.ToBoolean(loginResponse.UserDetails.IsPrimaryPathDefault);

            // An SSO login is never treated as stealth, unlike APILogin where an empty email sets
            // the flag.
            Constants.useStealthVersion = false;
            using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
            {
                //find if user exists
                UserDetails userOb = new UserDetails();
                var isUserRecordExists = context.User.Any();
                if (isUserRecordExists)
                    userOb = context.User.First();

                // Unlike APILogin, email and password always come from the server response,
                // whether or not they are empty.
                userOb.UserEmail = loginResponse.UserDetails.UserEmail;
                userOb.Password = loginResponse.UserDetails.Password;
                userOb.Token = authToken;
                userOb.Origin = ssoOrigin.ToLower();
                userOb.ServerUri = result.Key;
                userOb.ContactNumber = contactNumber;
                userOb.RoleId = roleId;
                userOb.UserId = userId;
                userOb.ReportsToId = reportsToId;
                userOb.LiteVersion = liteVersion;
                userOb.TimezoneOffset = timeZoneOffsetFromUTC;

                if (userOb.Id != 0)
                {
                    var recordForUpdate = context.User.SingleOrDefault(x => x.Id == userOb.Id);
                    if (recordForUpdate != null)
                    {
                        recordForUpdate.IntegrateDropbox = userOb.IntegrateDropbox;
                        recordForUpdate.DropBoxPath = userOb.DropBoxPath;
                        recordForUpdate.Password = userOb.Password;
                        recordForUpdate.Token = userOb.Token;
                        recordForUpdate.UserEmail = userOb.UserEmail;
                        recordForUpdate.Origin = userOb.Origin?.ToLower();
                        recordForUpdate.ServerUri = userOb.ServerUri;
                        recordForUpdate.UserId = userOb.UserId;
                        recordForUpdate.RoleId = userOb.RoleId;
                        recordForUpdate.ContactNumber = userOb.ContactNumber;
                        recordForUpdate.ReportsToId = userOb.ReportsToId;
                        recordForUpdate.ReportsToEmailId = userOb.ReportsToEmailId;
                        recordForUpdate.IdleTime = userOb.IdleTime;
                        recordForUpdate.LiteVersion = userOb.LiteVersion;
                        recordForUpdate.TimezoneOffset = userOb.TimezoneOffset;
                        // The server's paths replace the stored ones outright, overriding the
                        // DropBoxPath copy above, so a null primaryPath clears DropBoxPath and a
                        // null SecondaryPath clears the secondary path.
                        recordForUpdate.DropBoxPath = primaryPath;
                        recordForUpdate.SecondaryPath = secondaryPath;
                        recordForUpdate.IsPrimaryPathDefault = isPrimaryPathDefault;
                        if (recordForUpdate.UserAccessPermissions == null)
                        {
                            recordForUpdate.UserAccessPermissions = new UserAccessPermissions();
                        }
                        recordForUpdate.UserAccessPermissions.UserAccessPermissionsId = userOb.Id;
                        recordForUpdate.UserAccessPermissions.CanCreateGroup = loginResponse.UserDetails.UserAccessPermissions?.CanCreateGroup;
                        recordForUpdate.UserAccessPermissions.CanCreateClient = loginResponse.UserDetails.UserAccessPermissions?.CanCreateClient;
                        recordForUpdate.UserAccessPermissions.CanCreateMatter = loginResponse.UserDetails.UserAccessPermissions?.CanCreateMatter;
                        recordForUpdate.UserAccessPermissions.AllowMultipleBasePaths = loginResponse.UserDetails.UserAccessPermissions?.AllowMultipleBasePaths;
                        // A missing permissions object stores 0 rather than null here, so the
                        // check below treats it as not allowed and updates incognito logs when
                        // incognito mode is on.
                        recordForUpdate.UserAccessPermissions.AllowIncognito = loginResponse.UserDetails.UserAccessPermissions?.AllowIncognito ?? 0;
                        recordForUpdate.UserAccessPermissions.AllowLogout = loginResponse.UserDetails.UserAccessPermissions?.AllowLogout ?? 0;
                        if (recordForUpdate?.UserAccessPermissions?.AllowIncognito <= 0 && IncognitoClass.IsIncognitoModeOn)
                        {
                            UpdateIncognitoLogs(null, DateTime.UtcNow);
                        }

                    }
                }
                else
                {
                    userOb.UserAccessPermissions = loginResponse.UserDetails.UserAccessPermissions;
                    userOb.IntegrateDropbox = false;
                    userOb.DropBoxPath = primaryPath;
                    userOb.SecondaryPath = secondaryPath;
                    userOb.IsPrimaryPathDefault = isPrimaryPathDefault;
                    context.User.Add(userOb);
                    // As in APILogin, a null permissions object from the response makes this
                    // comparison false, so a new row without permissions causes no incognito log
                    // update.
                    if (userOb.UserAccessPermissions?.AllowIncognito <= 0 && IncognitoClass.IsIncognitoModeOn)
                    {
                        UpdateIncognitoLogs(null, DateTime.UtcNow);
                    }
                }

                context.Database.ExecuteSqlCommand("DELETE FROM TORRIDORTables;");
                context.Database.ExecuteSqlCommand("DELETE FROM SQLITE_SEQUENCE WHERE name='TORRIDORTables';");
                context.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, "VACUUM;");
                context.AllUsersDetails.RemoveRange(context.AllUsersDetails);
                context.SaveChanges();

                //Local usage only
                var uSett = new UserSettings
                {
                    ServerUri = userOb.ServerUri,
                    Origin = userOb.Origin?.ToLower(),
                    UserEmail = userOb.UserEmail
                };
                uSett.Save();
            }

            //Check for plugin status here
            UpdatePluginStatusOfApplns(loginResponse.UserDetails);

            /**
             * Converted to use await so that we can get the exception and break from the login process
             */
            await GetReportsToEmailIds();
            GetUserInfo();
            TORRIDORTerminology();
            await Task.Run(() => FlushAndFetchGCMTS());
            var fetchClassificationSettingsResponse = await FetchPermissionsAndSaveLocally(true);
            if (fetchClassificationSettingsResponse.Item2 == true)
            {
                Constants.ToastNotification("Email classification settings are updated. Please restart outlook to apply changes", 3000);
            }
            return authToken;
        }
        #endregion

        #region GCMTS
        /// <summary>
        /// With sync true, pulls GCMTS data page by page into the L1 and L3Path tables and returns
        /// null; with sync false, returns every stored L1 with its L2s and their L3s loaded. Any
        /// exception is logged and null is returned.
        /// </summary>
        public async Task<List<L1>> GCMTSData(bool sync = false)
        {
            // supplementalStr collects one line per fetched page and is logged in finally whether
            // or not the fetch succeeds.
            var supplementalStr = new StringBuilder();
            supplementalStr.Append("GCMTSData :");
            try
            {
                using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                {
                    if (context != null)
                    {
                        if (sync)
                        {
                            Stopwatch stopwatch = new Stopwatch();
                            stopwatch.Start();

                            int maxGroupId = 0;

                            GCMTSResponse response;
                            do
                            {
                                // Paging starts at maxGroupId 0 and each request passes the
                                // highest GroupId saved so far; the loop ends when the response
                                // reports next as false or the response itself is null.
                                response = await ApiReference.GCMTSData(maxGroupId);
                                var responseGroups = response.groupData;

                                if (responseGroups != null && responseGroups.Count > 0)
                                {
                                    // The log line records the page size and the GroupId of the
                                    // first and last entries in the order the server returned
                                    // them.
                                    supplementalStr.AppendLine($"Total L1s: {responseGroups?.Count}, Min L1 a : {responseGroups.First().GroupId}, Max L1 a : {responseGroups.Last().GroupId}");
                                    List<L3Path> l3Pathes = new List<L3Path>();
                                    foreach (var group in responseGroups)
                                    {
                                        if (group.L2s != null)
                                            foreach (var client in group.L2s)
                                            {
                                                if (client.L3s != null)
                                                    foreach (var matter in client.L3s)
                                                    {
                                                        // The path joins PrefixName, GroupName, ClientName
                                                        // and MatterName with the platform separator, a null
                                                        // PrefixName counting as empty; for example prefix
                                                        // null and names "A", "B", "C" give "A\B\C" on
                                                        // Windows. A null among the other three makes
                                                        // Path.Combine throw, ending the sync in the catch
                                                        // below.
                                                        var path = Path.Combine(group.PrefixName == null ? string.Empty : group.PrefixName, group.GroupName, client.ClientName, matter.MatterName);
                                                        l3Pathes.Add(new L3Path
                                                        {
                                                            MatterId = matter.MatterId,
                                                            MatterPath = path
                                                        });
                                                    }
                                            }
                                    }
                                    context.L1.AddRange(responseGroups);
                                    context.L3Path.AddRange(l3Pathes);

                                    // Each page is saved before the next request, so a failure
                                    // partway through leaves the earlier pages in the database.
                                    await context.SaveChangesAsync();
                                    //max group id will determine the next set of L2 records we will fetch.
                                    maxGroupId = responseGroups.Max(l => l.GroupId);
                                }
                                responseGroups = null;
                            } while (response?.next ?? false);

                            stopwatch.Stop();
                            double elapsedSec = stopwatch.Elapsed.TotalSeconds;
                            Log.Information("Total Time fetching GCMTS: " + elapsedSec);
                            stopwatch = null;
                            response = null;
                        }
                        else
                        {
                            // Include with a nested Select eager-loads both levels in one query,
                            // so the returned lists stay populated after the context is disposed.
                            return context.L1.Include(l1 => l1.L2s.Select(l2 => l2.L3s)).ToList();

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // After logging, control falls through to the final return, so callers get null on
                // any failure.
                Log.Error(ex, "DataService : GCMTSData");
            }
            finally
            {
                Log.Information(supplementalStr.ToString());
            }

            return null;
        }

        #endregion
    }
}
