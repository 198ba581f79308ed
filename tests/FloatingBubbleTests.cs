using System;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using SyriZo;
using SyriZo.Helper;
using SyriZo.Models;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The floating bubble (P1) as its program starts it (WinFApplicationTimer.Program.Main: sign-in, privacy state, bubble),
    /// driven on the UI thread; editors that it opens are answered from a WinForms timer.
    /// </summary>
    public class FloatingBubbleTests
    {
        private static Exception failure;

        public FloatingBubbleTests()
        {
            SdkTree.SignIn();
            SdkTree.Seed();
        }

        internal static void Permit(params string[] childPermissions)
        {
            using (var db = new DataServiceHelper().GetDBConnection())
            {
                db.UserPermission.Add(new UserPermission { PermissionId = 11, UserDetailsId = db.User.First().Id, Permission = "CLASSIFICATION_SETTINGS", Status = true,
                    ChildPermissions = childPermissions.Select(n => new ChildPermission { Name = n, Value = "1" }).ToList() });
                db.SaveChanges();
            }
        }

        /// <summary>Runs the answer on the first form of type T that is shown and ready; a failure closes it.</summary>
        internal static void When<T>(Func<T, bool> ready, Action<T> answer) where T : Form
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && ready(f));
                if (form == null) return;
                timer.Dispose();
                try { answer(form); } catch (Exception ex) { failure = ex; form.Close(); }
            };
            timer.Start();
        }

        internal static void WhenEditor<T>(Action<T> answer) where T : Form =>
            When(editor => Ui.Get<ComboBox>(editor, "GroupDropDown").Items.Count > 0 && !Ui.Get<ProgressBar>(editor, "progressBar1").Visible, answer);

        /// <summary>Starts the program and runs the steps on its bubble; then closes the bubble, which ends the program.</summary>
        internal static void Start(Action<frmFloatingBubble> steps) => Ui.Run(() =>
        {
            failure = null;
            When<frmFloatingBubble>(b => true, bubble => { try { steps(bubble); } finally { bubble.Close(); } });
            WinFApplicationTimer.Program.Main();
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
        });

        private static string Label(Form bubble) => Ui.Get<Label>(bubble, "labelMsg").Text;

        private static string Tip(Form bubble) =>
            ((ToolTip)typeof(frmFloatingBubble).GetField("toolTip1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(bubble)).GetToolTip(Ui.Get<Label>(bubble, "labelMsg"));

        private static AutoClassifyTORRIDOR Stored() => DataServiceHelper.GetDataService().GetAutoClassifyTORRIDOR();

        [Fact]
        public void ShowsTheCurrentAutoClassificationWithItsPathTaskAndSubTask()
        {
            Permit("allowAutoClassify");
            DataServiceHelper.GetDataService().UpdateAutoClassifyTORRIDOR(10, 100, 1000);
            Start(bubble =>
            {
                Assert.Equal("Matter", Label(bubble));
                Assert.Equal(SdkTree.MatterPath + "\nDraft\nReview", Tip(bubble));
                Assert.Equal("Clear", Ui.Get<Button>(bubble, "btnAction").Tag);
            });
        }

        [Fact]
        public void LabelOpensTheEditorAndStoresTheChoiceWithAToast()
        {
            Permit("allowAutoClassify");
            Start(bubble =>
            {
                Assert.Equal("Select to Auto-Classify", Label(bubble));
                WhenEditor<ClassificationEditorWTS>(editor =>
                {
                    Assert.Equal("AutoClassification - Classification Editor", editor.Text);
                    Ui.Pick(editor, "MatterDropDown", "Matter Extra");
                    Ui.Click(editor, "ClassifyButton");
                });
                Ui.Raise(Ui.Get<Label>(bubble, "labelMsg"), "OnClick");
                Assert.Equal(11, Stored().MatterId);
                Assert.Equal("Matter Extra", Label(bubble));
                Assert.Equal(SdkTree.MatterPath + " Extra", Tip(bubble));
                Ui.Until(() => Ui.Toasted("Timesheet will be Auto-Classified"));
            });
        }

        [Fact]
        public void LabelWithATaskOnANotYetSyncedMatterStoresNothingAndAsksToRetry()
        {
            Permit("allowAutoClassify", "allowFetchTaskSubtask");
            using (var db = new DataServiceHelper().GetDBConnection())
            {
                db.L3Path.Remove(db.L3Path.Single(p => p.MatterId == 10));
                db.SaveChanges();
            }
            Start(bubble =>
            {
                WhenEditor<ClassificationEditorTS>(editor =>
                {
                    Ui.Pick(editor, "MatterDropDown", "Matter");
                    Ui.Pick(editor, "taskDropDown", "Draft");
                    Ui.Pick(editor, "subTaskDropDown", "Review");
                    Ui.Click(editor, "ClassifyButton");
                });
                Ui.Raise(Ui.Get<Label>(bubble, "labelMsg"), "OnClick");
                Assert.Null(Stored());
                Assert.Equal("Select to Auto-Classify", Label(bubble));
                Ui.Until(() => Ui.Toasted("Sync in progress, Please retry later"));
            });
        }

        [Fact]
        public void ButtonOpensTheTaskEditorWhenAllowedAndStoresTaskAndSubTask()
        {
            Permit("allowAutoClassify", "allowFetchTaskSubtask");
            Start(bubble =>
            {
                WhenEditor<ClassificationEditorTS>(editor =>
                {
                    Ui.Pick(editor, "MatterDropDown", "Matter");
                    Ui.Pick(editor, "taskDropDown", "Draft");
                    Ui.Pick(editor, "subTaskDropDown", "Review");
                    Ui.Click(editor, "ClassifyButton");
                });
                Ui.Click(bubble, "btnAction");
                var stored = Stored();
                Assert.Equal(new XMLValue(10, 100, 1000), new XMLValue(stored.MatterId, stored.TaskId, stored.SubTaskId));
                Assert.Equal("Matter", Label(bubble));
                Assert.Equal("Clear", Ui.Get<Button>(bubble, "btnAction").Tag);
            });
        }

        [Fact]
        public void BinClearsTheAutoClassification()
        {
            Permit("allowAutoClassify");
            DataServiceHelper.GetDataService().UpdateAutoClassifyTORRIDOR(11);
            Start(bubble =>
            {
                Ui.Click(bubble, "btnAction");
                Assert.Null(Stored());
                Assert.Equal("Select to Auto-Classify", Label(bubble));
                Assert.Equal("Select", Ui.Get<Button>(bubble, "btnAction").Tag);
            });
        }

        [Fact]
        public void WithoutThePermissionAutoClassifyIsDisabled()
        {
            Permit("allowIdleAlert");
            Start(bubble =>
            {
                Assert.Equal("Auto-Classify Disabled", Label(bubble));
                Assert.False(Ui.Get<Button>(bubble, "btnAction").Enabled);
            });
        }

        [Fact]
        public void PrivacyModeShowsPrivacyMode()
        {
            Permit("allowAutoClassify");
            DataServiceHelper.GetDataService().UpdateIncognitoLogs(incognitoOnTs: DateTime.UtcNow);
            Start(bubble =>
            {
                Assert.True(IncognitoClass.IsIncognitoModeOn);
                Assert.Equal("Privacy Mode", Label(bubble));
                Assert.False(Ui.Get<Button>(bubble, "btnAction").Visible);
            });
        }

        [Fact]
        public void NobodySignedInOpensTheSignInDialogAndClosingItEndsTheProgram()
        {
            TestEnvironment.NewDatabase();
            var asked = false;
            Ui.Run(() =>
            {
                When<AuthenticationDialog>(d => true, dialog => { asked = true; dialog.Close(); });
                WinFApplicationTimer.Program.Main();
                Assert.Empty(Application.OpenForms.OfType<frmFloatingBubble>());
            });
            Assert.True(asked);
        }
    }

    /// <summary>The bubble's program signing in through the sign-in dialog, against the server's stand-in.</summary>
    public class FloatingBubbleSignInTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public FloatingBubbleSignInTests(StandInServer server)
        {
            this.server = server;
            TestEnvironment.NewDatabase();
        }

        [Fact]
        public void SignsInThroughTheDialogThenShowsTheBubble()
        {
            string shown = null;
            Ui.Run(() =>
            {
                FloatingBubbleTests.When<AuthenticationDialog>(d => true, dialog =>
                {
                    dialog.OriginTextBox.Text = server.Origin;
                    dialog.EmailTextBox.Text = "alice@velveza.test";
                    dialog.PasswordTextBox.Text = "alice-pass";
                    dialog.SignInButton.PerformClick();
                });
                FloatingBubbleTests.When<frmFloatingBubble>(b => true, bubble => { shown = Ui.Get<Label>(bubble, "labelMsg").Text; bubble.Close(); });
                WinFApplicationTimer.Program.Main();
            });
            Assert.Equal("alice@velveza.test", DataServiceHelper.GetDataService().GetUserInfo().UserEmail);
            Assert.Equal("Select to Auto-Classify", shown);
        }
    }
}
