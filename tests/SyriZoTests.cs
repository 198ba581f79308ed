using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using SyriZo;
using SyriZo.Helper;
using SyriZo.Models;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The SDK's jobs that need no server, through DataServiceHelper.GetDataService() on a local database.</summary>
    public class SyriZoTests
    {
        readonly IDataService ds = DataServiceHelper.GetDataService();

        static TimerLogItem Log(string app, string title, int? matter = null) =>
            new TimerLogItem { AppName = app, Title = title, MatterId = matter, ActiveDuration = 60, TimeStamp = DateTime.UtcNow };

        static T Db<T>(Func<TORRIDORClassificationContext, T> read)
        {
            using (var db = new DataServiceHelper().GetDBConnection()) { var r = read(db); db.SaveChanges(); return r; }
        }

        [Fact]
        public void S3_SavesTimerLogsAndRecentLogs()
        {
            SdkTree.SignIn();
            Assert.True(ds.SaveTimerLog(Log("Word", "a.docx")));
            Assert.True(ds.SaveTimerLog(new List<TimerLogItem> { Log("Word", "b.docx", 10), Log("Excel", "c.xlsx") }));
            Assert.Equal(new[] { "a.docx", "b.docx", "c.xlsx" }, Db(db => db.TimerLog.OrderBy(l => l.Id).ToList()).Select(l => JsonConvert.DeserializeObject<TimerLogItem>(l.Item).Title));
            Assert.Equal(new[] { "b.docx" }, ds.RetrieveRecentLogs().Select(r => r.Title));
            Assert.Equal(10, ds.RetrieveRecentTerminalNodes().Single().MatterId);
            Assert.Equal("Not Synced", ds.GetUserLastSyncDuration());
            ds.SetUserLastSync();
            Assert.Equal("0 min(s) ago.", ds.GetUserLastSyncDuration());
        }

        [Fact]
        public void S3_RecentLogsKeepTheLast20AndSyncAgeCountsHoursThenDays()
        {
            SdkTree.SignIn();
            ds.SaveTimerLog(Enumerable.Range(1, 15).Select(i => Log("Word", "t" + i, 10)).ToList());
            ds.SaveTimerLog(Enumerable.Range(16, 10).Select(i => Log("Word", "t" + i, 10)).ToList());
            Assert.Equal(Enumerable.Range(6, 20).Select(i => "t" + i), ds.RetrieveRecentLogs().OrderBy(r => r.ID).Select(r => r.Title));
            Db(db => db.User.First().LastSync = DateTime.Now.AddHours(-3));
            Assert.Equal("3 hr(s) ago.", ds.GetUserLastSyncDuration());
            Db(db => db.User.First().LastSync = DateTime.Now.AddDays(-2));
            Assert.Equal("2 day(s) ago.", ds.GetUserLastSyncDuration());
        }

#pragma warning disable CS0612
        [Fact]
        public void S3_UpdateUnclassifiedEntriesOnlyTouchesUnclassifiedLogsOfThatAppAndDocument()
        {
            SdkTree.SignIn();
            ds.SaveTimerLog(new List<TimerLogItem> { Log("Word", "Report.docx - Word"), Log("Excel", "Report.docx"), Log("Word", "Report.docx", 11), Log("Word", "Other.docx") });
            Assert.Equal(1, ds.UpdateUnclassifiedEntries("Report", 10, "Word"));
            Assert.Equal(new int?[] { 10, null, 11, null }, Db(db => db.TimerLog.OrderBy(l => l.Id).ToList()).Select(l => JsonConvert.DeserializeObject<TimerLogItem>(l.Item).MatterId));
            Assert.Equal(0, ds.UpdateUnclassifiedEntries("Missing", 10, "Word"));
        }
#pragma warning restore CS0612

        [Fact]
        public void S4_ClassifiesOutlookMails()
        {
            SdkTree.SignIn();
            Assert.True(ds.ClassifyEmail("conv1", "1-2-11", "Offer", "ann@velveza.example", 0));
            Assert.True(ds.ClassifyEmail("conv1", "1-2-10", "Offer (ignored on update)", "ann@velveza.example", 0));
            Assert.Equal("1-2-10", ds.GetEmailClassification("conv1", "ann@velveza.example"));
            Assert.Null(ds.GetEmailClassification("conv1", "bob@velveza.example"));
            Assert.Equal(new[] { "Offer" }, ds.GetMailSubjects("1-2-10"));
            Assert.Null(ds.GetMailSubjects("9-9-9"));
            Assert.Equal("1-2-10", ds.GetClassificationIdFromSubject("Offer", "ann@velveza.example"));
            Assert.Equal("", ds.GetClassificationIdFromSubject("Offer", "bob@velveza.example"));
            Assert.True(ds.ClassifyEmailNew("conv2", 11, "Invoice", "ann@velveza.example", 1));
            Assert.Equal(11, ds.GetEmailClassificationNew("conv2", "ann@velveza.example"));
            Assert.Equal(0, ds.GetEmailClassificationNew("conv3", "ann@velveza.example"));
            Assert.Equal(1, ds.MigrateOutlookOldClassification());
            Assert.Equal(10, ds.GetEmailClassificationNew("conv1", "ann@velveza.example"));
            Assert.Equal(0, ds.MigrateOutlookOldClassification());
            ds.AddUnClassifiedEmail("e1", "conv4", "ann@velveza.example", 6);
            ds.AddUnClassifiedEmail("e2", "conv4", "ann@velveza.example", 6);
            ds.AddUnClassifiedEmail("e3", "conv5", "ann@velveza.example", 6);
            Assert.Equal(new[] { "e1", "e2" }, ds.GetUnClassifiedEmails("conv4", "ann@velveza.example").Select(u => u.EntryId));
            Assert.True(ds.RemoveUnclassifiedEntries(entryId: "e1"));
            Assert.Equal("e2", ds.GetUnClassifiedEmails("conv4", "ann@velveza.example").Single().EntryId);
            Assert.True(ds.RemoveUnclassifiedEntries("conv4", "ann@velveza.example"));
            Assert.Empty(ds.GetUnClassifiedEmails("conv4", "ann@velveza.example"));
            Assert.Single(ds.GetUnClassifiedEmails("conv5", "ann@velveza.example"));
        }

        [Fact]
        public void S9_PrivacyModeLog()
        {
            SdkTree.SignIn();
            Assert.Null(ds.GetIncognitoLogs());
            Assert.False(IncognitoClass.IsIncognitoModeOn);
            var on = DateTime.UtcNow.AddMinutes(-5);
            ds.UpdateIncognitoLogs(incognitoOnTs: on);
            IncognitoClass.IsIncognitoModeOn = false;
            Assert.Null(ds.GetIncognitoLogs().IncognitoOffTs);
            Assert.True(IncognitoClass.IsIncognitoModeOn);
            Assert.Equal(on, IncognitoClass.IncognitoTurnedOnAt);
            var off = ds.UpdateIncognitoLogs(incognitoOffTs: DateTime.UtcNow);
            Assert.False(IncognitoClass.IsIncognitoModeOn);
            Assert.Equal(off.Id, ds.GetIncognitoLogs().Id);
            Assert.NotNull(ds.GetIncognitoLogs().IncognitoOffTs);
            Assert.False(IncognitoClass.IsIncognitoModeOn);
        }

        [Fact]
        public void S11_SupportTicketsMoveFromPendingToClosedOrDiscarded()
        {
            SdkTree.SignIn();
            var late = ds.RaiseNewTicket(DateTime.Now, 5);
            var early = ds.RaiseNewTicket(DateTime.Now.AddHours(-1), 5);
            var third = ds.RaiseNewTicket(DateTime.Now.AddHours(1), 5);
            Assert.Equal(0, late.TicketStatus);
            Assert.Equal(new[] { early.Id, late.Id, third.Id }, ds.GetOldestPendingUpload().Select(t => t.Id));
            Assert.Equal(1, ds.TicketUploadFailed(early.Id));
            Assert.Equal(1, ds.CloseTicket(late.Id));
            Assert.Equal(1, ds.DiscardTicket(third.Id));
            Assert.Equal(new[] { early.Id }, ds.GetOldestPendingUpload().Select(t => t.Id));
            Assert.Equal(2, ds.GetOldestPendingUpload().Single().TicketStatus);
            Assert.Equal(0, ds.CloseTicket(999));
        }

        [Fact]
        public void S13_RecentMattersAndAutoClassification()
        {
            SdkTree.SignIn();
            Assert.Null(ds.RetrieveRecentTerminalNodes());
            ds.AddRecentTerminalNode(10);
            ds.AddRecentTerminalNode(10);
            Assert.Equal(10, ds.RetrieveRecentTerminalNodes().Single().MatterId);
            Assert.Null(ds.GetAutoClassifyTORRIDOR());
            Assert.NotNull(ds.UpdateAutoClassifyTORRIDOR(10, 100, 1000));
            Assert.Null(ds.UpdateAutoClassifyTORRIDOR(11));
            var auto = ds.GetAutoClassifyTORRIDOR();
            Assert.Equal(new int?[] { 11, null, null }, new int?[] { auto.MatterId, auto.TaskId, auto.SubTaskId });
            Assert.Single(Db(db => db.AutoClassifyTORRIDOR.ToList()));
        }

        [Fact]
        public void S13_RecentMattersKeepFive()
        {
            SdkTree.SignIn();
            foreach (var matter in Enumerable.Range(1, 7)) ds.AddRecentTerminalNode(matter);
            Assert.Equal(new[] { 3, 4, 5, 6, 7 }, ds.RetrieveRecentTerminalNodes().Select(r => r.MatterId).OrderBy(m => m));
            System.Threading.Thread.Sleep(1100);
            ds.AddRecentTerminalNode(3);
            ds.AddRecentTerminalNode(8);
            var kept = ds.RetrieveRecentTerminalNodes().Select(r => r.MatterId).ToList();
            Assert.Equal(5, kept.Count);
            Assert.Contains(3, kept);
            Assert.Contains(8, kept);
        }

        [Fact]
        public void S18_IdentityCertReaderReadsTheSanMailOfTheUsersCertificate()
        {
            var cert = TestEnvironment.IdentityCertificate("ann.lee@velveza.example");
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            Assert.Null(IdentityCertReader.getEmail());
            store.Add(cert);
            try { Assert.Equal("ann.lee@velveza.example", IdentityCertReader.getEmail()); }
            finally { store.Remove(cert); store.Close(); }
        }

        [Fact]
        public void S18_HelperFunctionReadsTheClassificationPartOfADocument()
        {
            var doc = new Microsoft.Office.Interop.Word.Application().New();
            var parts = doc.CustomXMLParts.SelectByNamespace(Constants.XMLNameSpace);
            Assert.Null(HelperFunction.GetCustomXmlPartByNamespace<XMLValue>(parts));
            Assert.Null(HelperFunction.GetCustomXmlPartByNamespace<XMLValue>(null));
            doc.CustomXMLParts.Add("<other xmlns=\"urn:x\"/>");
            doc.CustomXMLParts.Add(new XMLValue(10, 100, 1000).SerializeObject());
            var value = HelperFunction.GetCustomXmlPartByNamespace<XMLValue>(parts);
            Assert.Equal(new int?[] { 10, 100, 1000 }, new[] { value.TerminalNodeId, value.TaskId, value.SubTaskId });
        }

        [Fact]
        public void S18_FakeDataServiceAppendsTimerLogsInTheDataDirectory()
        {
            var log = Path.Combine(Constants.TORRIDORDataDirectory, "TimerLog.log");
            Directory.CreateDirectory(Constants.TORRIDORDataDirectory);
            File.Delete(log);
            Assert.True(new FakeDataService().SaveTimerLog(Log("Word", "a.docx")));
            Assert.True(new FakeDataService().SaveTimerLog(new List<TimerLogItem> { Log("Excel", "b.xlsx") }));
            Assert.Contains("b.xlsx", File.ReadAllText(log));
        }

        [Fact]
        public void S18_AssignedMattersComeFromTheLocalTreeUntilSet()
        {
            SdkTree.SignIn();
            SdkTree.Seed();
            AssignedMattersClass.AssignedMattersList = null;
            Assert.Equal(new[] { 10, 11 }, AssignedMattersClass.AssignedMattersList.OrderBy(m => m));
            AssignedMattersClass.AssignedMattersList = new List<int> { 12 };
            Assert.Equal(new[] { 12 }, AssignedMattersClass.AssignedMattersList);
            AssignedMattersClass.AssignedMattersList = null;
        }

        [Fact]
        public void S2_LocalTreeMattersTasksAndSubTasks()
        {
            SdkTree.SignIn();
            SdkTree.Seed();
            var tree = ds.LocalGCMTSData();
            Assert.Equal("Acme", tree.Single().GroupName);
            Assert.Equal(new[] { "Matter", "Matter Extra" }, tree.Single().L2s.Single().L3s.Select(m => m.MatterName).OrderBy(n => n));
            Assert.Equal(new[] { 10, 11 }, ds.GetAssignedMatterList().OrderBy(m => m));
            Assert.Equal(new[] { SdkTree.MatterPath, SdkTree.MatterPath + " Extra" }, ds.GetL3Paths().Select(p => p.MatterPath));
            Assert.Equal("Draft", ds.GetMatterTasks(10).Single().MatterTaskName);
            Assert.Empty(ds.GetMatterTasks(11));
            Assert.Equal("Review", ds.GetTaskSubTasks(100).Single().MatterSubTaskName);
            Assert.Equal("Draft", ds.GetTask(100).MatterTaskName);
            Assert.Equal("Review", ds.GetSubTask(1000).MatterSubTaskName);
            Assert.Equal(new[] { "Draft", "" }, ds.GetTaskText(new List<int> { 100, 7 }).Select(t => t.Value));
            Assert.Equal(new[] { "Review", "" }, ds.GetSubTaskText(new List<int> { 1000, 7 }).Select(t => t.Value));
        }

        [Fact]
        public void S2_ClassificationLookUps()
        {
            SdkTree.SignIn();
            SdkTree.Seed();
            var old = SdkTree.MatterPath.ToLower();
            Assert.Equal(old, ds.GetClassificationTextFromClassificationId(10));
            Assert.Equal(SdkTree.MatterPath, ds.GetClassificationTextFromClassificationIdNew(10));
            Assert.Null(ds.GetClassificationTextFromClassificationIdNew(99));
            Assert.Equal(new[] { old, null }, ds.GetClassificationTextFromClassificationId(new List<int?> { 10, 99 }).Result.Select(p => p.Value));
            Assert.Equal(new[] { SdkTree.MatterPath }, ds.GetClassificationTextFromClassificationIdNew(new List<int?> { 10 }).Result.Select(p => p.Value));
            Assert.Equal(10, ds.GetClassificationIdFromClassificationText(Path.Combine(SdkTree.MatterPath, "Drafts")).Result);
            Assert.Equal(0, ds.GetClassificationIdFromClassificationText("Acme").Result);
            Assert.Equal(10, ds.GetClassificationIdFromClassificationTextNew(SdkTree.MatterPath).Result);
            Assert.Equal(11, ds.GetClassificationIdFromClassificationTextNew(Path.Combine(SdkTree.MatterPath + " Extra", "x")).Result);
            Assert.Equal("1-2-10", ds.GetLevelIdsHierarchyFromTerminalNode(10));
            Assert.Equal("", ds.GetLevelIdsHierarchyFromTerminalNode(null));
            Assert.Equal(10, ds.GetTerminalNodes().Single().ServerId);
            Assert.Equal("matter", ds.GetPathNode(10));
            Assert.Null(ds.GetPathNode(99));
        }

        [Fact]
        public void S2_DocumentFolderClassificationBelowPrimaryOrSecondaryPath()
        {
            SdkTree.SignIn(SdkTree.Secondary);
            SdkTree.Seed();
            Assert.Equal(10, ds.GetClassificationIdOfDocFromPathNew(Path.Combine(SdkTree.Primary, SdkTree.MatterPath)));
            Assert.Equal(11, ds.GetClassificationIdOfDocFromPathNew(Path.Combine(SdkTree.Secondary, SdkTree.MatterPath + " Extra", "Sub")));
            Assert.Equal(10, ds.GetClassificationIdOfDocFromPath(Path.Combine(SdkTree.Secondary, SdkTree.MatterPath)));
            Assert.Equal(0, ds.GetClassificationIdOfDocFromPathNew(Path.Combine(TestEnvironment.Root, "Elsewhere", SdkTree.MatterPath)));
            Assert.Equal(0, ds.GetClassificationIdOfDocFromPathNew(SdkTree.Primary + "2" + Path.DirectorySeparatorChar + SdkTree.MatterPath));
            Assert.Equal(0, ds.GetClassificationIdOfDocFromPathNew(SdkTree.Primary));
        }

        [Fact]
        public void S2_OlderTreeIsReadFromTheStoredData()
        {
            SdkTree.SignIn();
            Assert.Null(ds.TORRIDORData().Result);
            var data = new GroupsClientsMatters { Matters = new List<TORRIDORMatter> { new TORRIDORMatter { MatterId = 10, MatterName = "Matter" } } };
            Db(db => db.TORRIDORData.Add(new TORRIDORTable { Data = JsonConvert.SerializeObject(data), UpdatedOn = DateTime.Now }));
            Assert.Equal("Matter", ds.TORRIDORData(sync: false).Result.Matters.Single().MatterName);
            Assert.Equal(new[] { 10 }, AssignedMattersClass.AssignedMattersList);
            AssignedMattersClass.AssignedMattersList = null;
        }

        [Fact]
        public void S7_UserSettingsAndLocalPermissions()
        {
            SdkTree.SignIn();
            Db(db => db.User.First().LiteVersion = 1);
            Assert.Equal(1, ds.UseLiteVersion());
            ds.SetUserDefaultPath(false);
            Assert.False(ds.GetUserInfo().IsPrimaryPathDefault);
            Assert.Equal(1, ds.SetPluginStatus(111114, true));
            Assert.Equal(0, ds.SetPluginStatus(999, true));
            Assert.Equal(new[] { 111114 }, ds.GetPluginStatus().Where(p => p.PluginStatus).Select(p => p.AppId));
            ds.SetFloatingBubbleStatus(2);
            Assert.Equal(2, ds.GetFloatingBubbleStatus());
            Assert.False(ds.GetEditorType());
            Assert.False(ds.GetIdleAlertPermission());
            Db(db => db.UserPermission.AddRange(new[] {
                new UserPermission { PermissionId = 1, UserDetailsId = db.User.First().Id, Permission = "GENERAL", Status = true, ChildPermissions = new[] { "allowIdleAlert", "allowAutoClassify", "allowBugsnagReporting", "showRecentTab", "allowFetchTaskSubtask" }.Select(n => new ChildPermission { Name = n, Value = "1" }).ToList() },
                new UserPermission { PermissionId = 2, UserDetailsId = db.User.First().Id, Permission = "OUTLOOK", Status = false, ChildPermissions = new List<ChildPermission> { new ChildPermission { Name = "allowEmailClassification", Value = "1" } } } }));
            Assert.True(ds.GetIdleAlertPermission() && ds.GetAllowAutoClassifyPermission() && ds.GetBugsnagReportingPermission() && ds.ShowRecentTab() && ds.GetEditorType());
            Assert.False(ds.GetOutlookPermissions().Item1);
            Assert.False(ds.HideScreenshotIcon());
        }

        [Fact]
        public void S7_PluginsFollowTheUsersIntegrationsAndLiteVersionEnablesNone()
        {
            SdkTree.SignIn();
            ds.SetPluginStatus(111112, true);
            var user = new UserDetails { LiteVersion = 1, PluginIntegration = new List<PluginIntegration> { new PluginIntegration { AppId = 111111 }, new PluginIntegration { AppId = 111112 } } };
            Assert.False(ds.UpdatePluginStatusOfApplns(user));
            user.LiteVersion = 0;
            Assert.True(ds.UpdatePluginStatusOfApplns(user));
            Assert.Equal(new[] { 111111, 111112 }, ds.GetPluginStatus().Where(p => p.PluginStatus).Select(p => p.AppId).OrderBy(a => a));
            user.PluginIntegration.RemoveAt(0);
            Assert.True(ds.UpdatePluginStatusOfApplns(user));
            Assert.Equal(new[] { 111112 }, ds.GetPluginStatus().Where(p => p.PluginStatus).Select(p => p.AppId));
        }

        [Fact]
        public void S7_AccessPermissionsDecideTheSecondaryPathAndPrivacyMode()
        {
            SdkTree.SignIn();
            UserDetails FromApi(int multiplePaths) => new UserDetails { UserAccessPermissions = new UserAccessPermissions { AllowMultipleBasePaths = multiplePaths, AllowIncognito = 0, CanCreateMatter = 1 } };
            ds.UpdateUserPermissionsLocally(new List<UserDetails> { FromApi(1) });
            var user = ds.GetUserInfo();
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), user.SecondaryPath);
            Assert.Equal(1, user.UserAccessPermissions.CanCreateMatter);
            ds.SetUserDefaultPath(false);
            ds.UpdateIncognitoLogs(incognitoOnTs: DateTime.UtcNow);
            ds.UpdateUserPermissionsLocally(new List<UserDetails> { FromApi(0) });
            user = ds.GetUserInfo();
            Assert.Null(user.SecondaryPath);
            Assert.True(user.IsPrimaryPathDefault);
            Assert.False(IncognitoClass.IsIncognitoModeOn);
            Assert.NotNull(ds.GetIncognitoLogs().IncognitoOffTs);
        }

        [Fact]
        public void S8_Terminology()
        {
            SdkTree.SignIn();
            Assert.Equal("Matter", ds.GetTerminology("Matter"));
            ds.SaveTerminology("Matter", "Case");
            ds.SaveTerminology("Client", "Customer");
            ds.SaveTerminology("Matter", "Project");
            Assert.Equal("Project", ds.GetTerminology("Matter"));
            Assert.Equal("Customer", ds.GetTerminology("Client"));
            Assert.Equal(2, Db(db => db.Terminology.Count()));
        }
    }
}
