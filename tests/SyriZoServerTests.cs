using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using SyriZo;
using SyriZo.Helper;
using SyriZo.Models;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The SDK's jobs that talk to the product's server, against its stand-in, from a signed-in state.
    /// </summary>
    public class SyriZoServerTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;
        private readonly IDataService service = DataServiceHelper.GetDataService();

        public SyriZoServerTests(StandInServer server)
        {
            this.server = server;
            TestEnvironment.NewDatabase();
        }

        /// <summary>Signs in and waits for the terminology, which sign-in fetches in the background, to be stored.</summary>
        private void SignIn()
        {
            Assert.False(string.IsNullOrEmpty(service.APILogin(server.Origin, "alice@velveza.test", "alice-pass").Result));
            for (int i = 0; i < 50 && service.GetTerminology("subtask") == "subtask"; i++) Thread.Sleep(100);
        }

        private static TORRIDORClassificationContext Db() => new DataServiceHelper().GetDBConnection();

        private static List<int> LocalMatters()
        {
            using (var db = Db()) return db.L3Path.Select(p => p.MatterId).OrderBy(m => m).ToList();
        }

        [Fact]
        public void SignInStoresUserAndTreeAndLogoutFlushes()
        {
            SignIn();
            Assert.True(service.IsAuthenticated());
            Assert.Equal("alice@velveza.test", service.GetUserInfo().UserEmail);
            Assert.Equal("/tmp/velveza/alice", service.GetUserInfo().DropBoxPath);
            Assert.Equal(new List<int> { 100, 101, 200 }, LocalMatters());
            Assert.True(service.GetEditorType());
            Assert.True(service.GetAllowAutoClassifyPermission());
            Assert.Contains(service.GetPluginStatus(), p => p.PluginStatus);
            Assert.Equal("Matter", service.GetTerminology("L3"));
            service.GCMTSData(true).Wait();
            service.GCMTSData(true).Wait();
            Assert.Equal(new[] { "Litigation", "Advisory" }, service.GCMTSData().Result.Select(g => g.GroupName));
            service.UpdateAutoClassifyTORRIDOR(999);
            Assert.True(service.FlushAndFetchGCMTS().Result);
            Assert.Null(service.GetAutoClassifyTORRIDOR());

            Assert.True(service.LogoutAndFlushData().Result);
            Assert.False(service.IsAuthenticated());
            using (var db = Db())
            {
                Assert.Empty(db.User);
                Assert.Empty(db.L3);
                Assert.Empty(db.ChildPermissions);
            }
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            Assert.ThrowsAny<Exception>(() => service.APILogin(server.Origin, "alice@velveza.test", "wrong").Result);
            Assert.False(service.IsAuthenticated());
        }

        [Fact]
        public void SsoLoginsSignIn()
        {
            Assert.False(string.IsNullOrEmpty(service.SSOAPILogin(server.Origin, 1, "alice-sso-token").Result));
            Assert.Equal("alice@velveza.test", service.GetUserInfo().UserEmail);
            Assert.Equal("/tmp/velveza/alice", service.GetUserInfo().DropBoxPath);

            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            var certificate = TestEnvironment.IdentityCertificate("alice@velveza.test");
            store.Add(certificate);
            try
            {
                TestEnvironment.NewDatabase();
                Assert.False(string.IsNullOrEmpty(service.SSOAPILoginWithCert(server.Origin).Result));
                Assert.Equal("alice@velveza.test", service.GetUserInfo().UserEmail);
                Assert.Equal("/tmp/velveza/alice", service.GetUserInfo().DropBoxPath);
            }
            finally
            {
                store.Remove(certificate);
                store.Close();
            }
        }

        [Fact]
        public void ModifiedAfterMergesAssignmentsAndRemovesUnassignedArchivedAndDeleted()
        {
            SignIn();
            Thread.Sleep(1100);
            server.Admin("assign", new { userId = 1, matterId = 110, assigned = true });
            server.Admin("assign", new { userId = 1, matterId = 100, assigned = false });
            server.Admin("matter", new { matterId = 101, active = false });
            var added = service.GCMTSModifiedAfter().Result;
            Assert.Contains(added, p => p.MatterId == 110);
            Assert.Equal(new List<int> { 110, 200 }, LocalMatters());
            Assert.Equal("Beta Lease", service.GetClassificationTextFromClassificationIdNew(110).Split('/').Last());

            Thread.Sleep(1100);
            server.Admin("matter", new { matterId = 110, deleted = true });
            service.GCMTSModifiedAfter().Wait();
            Assert.Equal(new List<int> { 200 }, LocalMatters());
            server.Admin("assign", new { userId = 1, matterId = 100, assigned = true });
            server.Admin("matter", new { matterId = 101, active = true });
        }

        [Fact]
        public void FlushAndFetchOfAUserWithNoGroupsSucceeds()
        {
            SignIn();
            var mine = new[] { 100, 101, 200, 201 };
            try
            {
                foreach (var m in mine) server.Admin("assign", new { userId = 1, matterId = m, assigned = false });
                Assert.True(service.FlushAndFetchGCMTS().Result);
                Assert.Empty(LocalMatters());
                Assert.Empty(AssignedMattersClass.AssignedMattersList);
            }
            finally
            {
                foreach (var m in mine) server.Admin("assign", new { userId = 1, matterId = m, assigned = true });
            }
        }

        [Fact]
        public void OlderTreeIsFetchedIntoPathNodes()
        {
            SignIn();
            var tree = service.TORRIDORData(true).Result;
            Assert.Contains(tree.Matters, m => m.MatterId == 101);
            Assert.Equal(101, service.GetClassificationIdFromClassificationText(service.GetClassificationTextFromClassificationId(101)).Result);
            Assert.NotEmpty(service.GetTerminalNodes());
        }

        [Fact]
        public void TimerLogsAreSentAndRejectedRecordsStayLocal()
        {
            SignIn();
            var now = DateTime.UtcNow;
            Assert.True(service.SaveTimerLog(new List<TimerLogItem>
            {
                new TimerLogItem { AppName = "WINWORD", Title = "a.docx", ActiveDuration = 60, MatterId = 100, TaskId = 1000, TimeStamp = now },
                new TimerLogItem { AppName = "WINWORD", Title = "b.docx", ActiveDuration = 30, MatterId = 100, TaskId = 2000, TimeStamp = now }
            }));
            Assert.True(service.SendTimerLog().Result);
            using (var db = Db())
            {
                Assert.Empty(db.TimerLog);
                Assert.Contains("b.docx", db.ErroneousTimerLog.Single().Item);
            }
            Assert.Contains("a.docx", server.State()["timesheets"].ToString());
        }

        [Fact]
        public void OutlookMeetingsAreCreatedUpdatedAndCancelled()
        {
            SignIn();
            var members = new List<MeetingMembers> { new MeetingMembers { MemberEmailId = "bob@velveza.test" } };
            using (var db = Db())
            {
                var id = service.CreateOutlookMeeting(db, 1, "Kick-off", 100, "Room 1", DateTime.UtcNow, DateTime.UtcNow.AddHours(1), members, "conv-1", "alice@velveza.test", "event-1").Result;
                Assert.False(string.IsNullOrEmpty(id));
                db.MeetingClassification.Add(new MeetingClassificationTable { ConversationId = "conv-1", EmailId = "alice@velveza.test", MeetingId = id, Subject = "Kick-off", TerminalNodeId = 100 });
                // carol leaves alice's meeting; bob's own record of the same appointment keeps her
                db.MeetingMembers.Add(new MeetingMembers { ConversationId = "conv-1", EmailId = "bob@velveza.test", MemberEmailId = "carol@velveza.test" });
                db.MeetingMembers.Add(new MeetingMembers { ConversationId = "conv-1", EmailId = "alice@velveza.test", MemberEmailId = "carol@velveza.test" });
                db.SaveChanges();
                var removed = new List<MeetingMembers> { new MeetingMembers { MemberEmailId = "carol@velveza.test" } };
                service.UpdateOutlookMeeting(db, 1, "Kick-off moved", 100, "Room 2", DateTime.UtcNow, DateTime.UtcNow.AddHours(2), members, new List<MeetingMembers>(), removed, "conv-1", "alice@velveza.test", "moved").Wait();
                Assert.Equal(new[] { "bob@velveza.test" }, db.MeetingMembers.Where(m => m.MemberEmailId == "carol@velveza.test").Select(m => m.EmailId).ToArray());
                Assert.True(service.CancelOutlookMeeting(db, new CancelMeeting { meetingId = id }).Result);
            }
            var meetings = server.State()["meetings"].ToString();
            Assert.Contains("Kick-off moved", meetings);
            Assert.Contains(service.GetAllUserDetails().Result, u => u.EmailId == "bob@velveza.test");
        }

        [Fact]
        public void OutlookAttachmentsAreSyncedAndRemovedLocally()
        {
            SignIn();
            Assert.True(service.SaveOutlookAttachments(new AttachmentEmail { EntryId = "e1", From = "bob@velveza.test", MatterId = 100, UserId = 1, Subject = "Docs", TimeStamp = DateTime.UtcNow,
                Attachments = new List<SyriZo.Models.Attachment> { new SyriZo.Models.Attachment { FileName = "a.pdf", FilePath = "/tmp/a.pdf" } } }).Result);
            Assert.True(service.SyncOutlookAttachmentMails().Result);
            using (var db = Db()) Assert.Empty(db.AttachmentEmails);
            Assert.Contains("a.pdf", server.State()["attachments"].ToString());
        }

        [Fact]
        public void UserDetailsAndPermissionsAreFetched()
        {
            SignIn();
            Assert.Equal("alice@velveza.test", service.GetUserDetails(service.GetUserInfo()).Result.Single().UserEmail);
            using (var db = Db()) db.Database.ExecuteSqlCommand("DELETE FROM ChildPermissions; DELETE FROM UserPermissions;");
            Assert.False(service.GetIdleAlertPermission());
            Assert.True(service.FetchPermissionsAndSaveLocally(true).Result.Item1);
            Assert.True(service.GetIdleAlertPermission());
            Assert.Equal(10, service.RunScreenshot());
            Assert.True(service.HideScreenshotIcon());
            Assert.Equal(Tuple.Create(true, true), service.GetOutlookPermissions());
        }

        [Fact]
        public void ScreenshotsAreUploaded()
        {
            SignIn();
            Assert.True(service.SaveSSLog("/tmp/shot1.png", new byte[] { 1, 2, 3 }, DateTime.Now));
            Assert.True(service.UploadScreenshots().Result);
            using (var db = Db()) Assert.True(db.ScreenshotLog.Single().UploadStatus);
            Assert.Contains("shot1.png", server.State()["uploads"].ToString());
        }

        [Fact]
        public void LogsOfATicketAreZippedAndUploaded()
        {
            SignIn();
            var ticket = service.RaiseNewTicket(DateTime.Now, 1);
            File.WriteAllText(Path.Combine(Constants.TORRIDORDataDirectory, "plugin.log"), "log line");
            Assert.True(Constants.ZipFileAndUploadAsync(DateTime.Now.AddHours(1), ticket.Id).Result);
            Assert.Empty(service.GetOldestPendingUpload());
            Assert.Contains("Logs_", server.State()["uploads"].ToString());
        }

        [Fact]
        public void BandwidthRecordsAreSentInBatches()
        {
            SignIn();
            Assert.Equal(5, service.GetCaptureNetworkBandwidthAndSaveLocally().Result);
            Assert.Equal(1, service.GetUserInfo().CaptureNetworkBandwidthStatus);
            Assert.True(service.SaveBandwidthTimerLog(Enumerable.Range(0, 150).Select(i => new NetworkBandwidthParameters { IPAddress = "127.0.0.1", DownloadSpeed = i }).ToList()));
            Assert.True(service.SendBandwidthTimerLog().Result);
            using (var db = Db()) Assert.Empty(db.NetworkBandwidthParameters);
            Assert.Equal(150, server.State()["networkBandwidth"].Count());
        }

        [Fact]
        public void IdleIgnoreListIsFetched()
        {
            SignIn();
            service.FetchAndSaveIgnoreIdleAppsWebsites().Wait();
            Assert.Contains("zoom.exe", service.GetIgnoreIdleAppsWebsites());
        }

        [Fact]
        public void EmailIsSentThroughTheServersSmtpSettings()
        {
            using (var smtpServer = new StandInServer("587"))
            {
                Assert.True(service.APILogin(smtpServer.Origin, "alice@velveza.test", "alice-pass").Result != null);
                var user = service.GetUserInfo();
                Assert.True(SendEMailClass.SendEmail(new List<MailAddress> { new MailAddress("bob@velveza.test") }, "Body", "Subject line", user.Origin, user.Token).Result);
                Assert.Contains("bob@velveza.test", smtpServer.State()["mails"].ToString());
            }
        }
    }
}
