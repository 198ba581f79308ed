using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using Ionic.Zip;
using Serilog;
using SyriZo.Helper;

namespace SyriZo
{
    public static class Constants
    {
        public static readonly string TORRIDORDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TORRIDORPlugin");
        public static readonly string TORRIDORDataFilePath = Path.Combine(TORRIDORDataDirectory, "TORRIDORData.json");
        public static readonly string TORRIDORToken = Path.Combine(TORRIDORDataDirectory, "TORRIDORToken.txt");
        public static readonly string UserSettingsFilePath = Path.Combine(TORRIDORDataDirectory, "UserSettings.json");
        public const string TokenNotFound = "Authentication token not found, please sign in.";
        public const string XMLNameSpace = "http://velveza.example/classification";
        public static string BuildMode = "prod";
        public static bool useStealthVersion;

        // Server actions, relative to the signed-in origin
        public const string PostLoginAction = "api/users/login";
        public const string PostCustomLoginAction = "api/users/customLogin";
        public const string SSOPostLoginAction = "api/users/ssoLogin";
        public const string ValidateSsoAction = "api/users/validateSso";
        public const string PostLogoutAction = "api/users/logout";
        public const string ForgotPassword = "api/users/forgotPassword";
        public const string TORRIDORRequest = "api/torridor";
        public const string GCMTSRequest = "api/gcmts?groupId={0}";
        public const string withGCMTSRequest = "api/gcmts/with";
        public const string withGCMTSRequestCreatedAfter = "api/gcmts/createdAfter?createdAfter={0}";
        public const string withGCMTSRequestModifiedAfter = "api/gcmts/modifiedAfter?modifiedAfter={0}";
        public const string TimerLogPost = "api/timesheets";
        public const string CreateOutlookMeeting = "api/meetings";
        public const string UpdateOutlookMeeting = "api/meetings/{0}";
        public const string CancelOutlookMeeting = "api/meetings/cancel";
        public const string GetAllUserDetails = "api/users/all";
        public const string GetUserDetails = "api/users/{0}";
        public const string GetUserPermissions = "api/users/permissions";
        public const string GetConfiguration = "api/configurations/{0}";
        public const string GetHealth = "api/health";
        public const string GenerateSSURL = "api/screenshots/url";
        public const string GenerateLogsURL = "api/logs/url";
        public const string PostOutlookAttachments = "api/attachments";
        public const string NetworkBandwidthDataPost = "api/networkBandwidth";
        public const string GetApplicationWebsitesForIgnoringIdleDuration = "api/ignoreIdleApplicationWebsites";
        public const string GetUpdates = "api/updates";

        public enum ApplicationIds
        {
            Word = 111111,
            Excel = 111112,
            Powerpoint = 111113,
            Outlook = 111114,
            AdobeAcrobatProDC = 111115
        }

        /// <summary>
        /// Key: the base path is a synced (Dropbox) folder, whose folders are not created here; Value: the user's base path.
        /// </summary>
        public static KeyValuePair<bool, string> DocumentDefaultPathOrDropboxPath
        {
            get
            {
                var user = DataServiceHelper.GetDataService().GetUserInfo();
                var path = user == null ? Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                    : (user.IsPrimaryPathDefault || string.IsNullOrEmpty(user.SecondaryPath) ? user.DropBoxPath : user.SecondaryPath);
                return new KeyValuePair<bool, string>(user?.IntegrateDropbox ?? false, path);
            }
        }

        public static string GetSafePath(this string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            var invalid = Path.GetInvalidPathChars().Concat(new[] { ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            var root = Path.GetPathRoot(path ?? "") ?? "";
            return root + new string((path ?? "").Substring(root.Length).Where(c => !invalid.Contains(c)).ToArray()).Trim();
        }

        public static string GetSafeFilename(this string fileName)
        {
            return string.Join("_", (fileName ?? "").Split(Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':' }).ToArray())).Trim();
        }

        public static string SerializeObject<T>(this T value)
        {
            var serializer = new XmlSerializer(typeof(T), XMLNameSpace);
            using (var writer = new StringWriter())
            {
                serializer.Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static bool IsFileinUse(FileInfo file)
        {
            try
            {
                using (file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                return false;
            }
            catch (IOException)
            {
                return file.Exists;
            }
        }

        public static string GetOSInfo()
        {
            return Environment.OSVersion.VersionString;
        }

        /// <summary>
        /// Shows a small message window at the bottom right of the screen for the given milliseconds,
        /// on the thread of the program's open windows (a program without windows only logs it).
        /// </summary>
        public static void ToastNotification(string message, int duration)
        {
            Log.Information("Toast: " + message);
            var owner = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.IsHandleCreated);
            owner?.BeginInvoke((Action)(() =>
            {
                var toast = new Form { FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, TopMost = true, Size = new Size(320, 60), StartPosition = FormStartPosition.Manual, Text = message };
                var timer = new System.Windows.Forms.Timer { Interval = Math.Max(duration, 1) };
                toast.Controls.Add(new Label { Text = message, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                var area = Screen.PrimaryScreen.WorkingArea;
                toast.Location = new Point(area.Right - toast.Width - 10, area.Bottom - toast.Height - 10);
                timer.Tick += (s, e) => { timer.Dispose(); toast.Close(); };
                timer.Start();
                toast.Show();
            }));
        }

        public static Task ToastNotificationTask(string message)
        {
            return Task.Run(() => ToastNotification(message, 3000));
        }

        /// <summary>
        /// Checks that the given address, or else the signed-in user's server, answers.
        /// </summary>
        public static async Task<bool> IsInternetConnectionAvailable(string url = "")
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    var user = new UserSettings();
                    url = "https://" + user.Origin;
                }
                return await ApiReference.GetHealthResponse(url);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "IsInternetConnectionAvailable");
                return false;
            }
        }

        /// <summary>
        /// Zips the plug-in logs written before the given time and uploads them to the URL that the server hands out;
        /// a ticket of that upload is closed, or marked failed.
        /// </summary>
        public static async Task<bool> ZipFileAndUploadAsync(DateTime logsBefore, int ticketId)
        {
            IDataService dataService = DataServiceHelper.GetDataService();
            try
            {
                var zipName = "Logs_" + Environment.MachineName + "_" + DateTime.UtcNow.ToString("yyyyMMddHHmmss") + ".zip";
                var zipPath = Path.Combine(Path.GetTempPath(), zipName);
                using (var zip = new ZipFile())
                {
                    foreach (var file in Directory.GetFiles(TORRIDORDataDirectory).Where(f => File.GetLastWriteTime(f) <= logsBefore && !f.EndsWith(".sdf")))
                    {
                        using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            zip.AddEntry(Path.GetFileName(file), ReadAll(stream));
                        }
                    }
                    zip.Save(zipPath);
                }

                var urlResponse = await dataService.GetLogsURL(zipName);
                bool uploaded = urlResponse?.url != null && await HttpHelper.PutFileAsync(urlResponse.url, File.ReadAllBytes(zipPath));
                File.Delete(zipPath);
                if (ticketId > 0)
                {
                    if (uploaded)
                    {
                        dataService.CloseTicket(ticketId);
                    }
                    else
                    {
                        dataService.TicketUploadFailed(ticketId);
                    }
                }
                return uploaded;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ZipFileAndUploadAsync");
                if (ticketId > 0)
                {
                    dataService.TicketUploadFailed(ticketId);
                }
                return false;
            }
        }

        private static byte[] ReadAll(Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
