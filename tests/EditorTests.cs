using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using SyriZo;
using SyriZo.Helper;
using SyriZo.Models;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Runs WinForms code (under xvfb) on the one thread of the test run that does: Mono's WindowsFormsSynchronizationContext
    /// posts every await's continuation to the thread that created the first control. Drives controls as a user does.
    /// </summary>
    internal static class Ui
    {
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start()
        {
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                try { new Control().CreateControl(); } catch { return; } finally { ready.Set(); } // no display: no UI thread
                while (true)
                {
                    if (work.TryTake(out var body, 10)) body(); else Application.DoEvents();
                }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
        }

        public static void Run(Action body, bool closeForms = true)
        {
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                work.Add(() =>
                {
                    try { body(); } catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    if (closeForms) foreach (var form in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired).ToList()) form.Close();
                    done.Set();
                });
                done.Wait();
            }
            error?.Throw();
        }

        public static void Until(Func<bool> done, int ms = 20000)
        {
            for (var end = DateTime.Now.AddMilliseconds(ms); !done(); Thread.Sleep(10))
            {
                Assert.True(DateTime.Now < end, "timed out");
                Application.DoEvents();
            }
        }

        /// <summary>Shows the editor and waits until it has filled its drop-downs.</summary>
        public static T Open<T>(T editor) where T : Form
        {
            editor.Show();
            Until(() => Get<ComboBox>(editor, "GroupDropDown").Items.Count > 0 && editor.Controls.Find("progressBar1", true).All(p => !p.Visible));
            return editor;
        }

        public static T Get<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        public static string[] Items(Control form, string combo) => Get<ComboBox>(form, combo).Items.Cast<object>().Select(i => i.ToString()).ToArray();

        public static string Selected(Control form, string combo) => Get<ComboBox>(form, combo).SelectedItem?.ToString();

        /// <summary>Selects the item of that text and commits it, as a user's pick does.</summary>
        public static void Pick(Control form, string combo, string text)
        {
            var box = Get<ComboBox>(form, combo);
            box.SelectedIndex = Array.IndexOf(Items(form, combo), text);
            Raise(box, "OnSelectionChangeCommitted");
            Application.DoEvents();
        }

        public static void Click(Control form, string button) => Get<Button>(form, button).PerformClick();

        public static void Raise(Control control, string onEvent) =>
            control.GetType().GetMethod(onEvent, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(EventArgs) }, null).Invoke(control, new object[] { EventArgs.Empty });

        public static bool Toasted(string message) => Application.OpenForms.Cast<Form>().ToList().Any(f => f.Text == message);
    }

    /// <summary>The classification editors (S16) on the local tree: SdkTree's Acme / Client / Matter (task Draft, sub-task Review), Matter Extra, and Beta / Bravo / Bond.</summary>
    public class EditorTests
    {
        public EditorTests()
        {
            SdkTree.SignIn();
            SdkTree.Seed();
            using (var db = new DataServiceHelper().GetDBConnection())
            {
                db.L1.Add(new L1 { GroupId = 5, GroupName = "Beta", L2s = new List<L2> { new L2 { ClientId = 6, ClientName = "Bravo", L3s = new List<L3> { new L3 { MatterId = 12, MatterName = "Bond" } } } } });
                db.L3Path.Add(new L3Path { MatterId = 12, MatterPath = "Beta/Bravo/Bond" });
                db.TORRIDORData.Add(new TORRIDORTable { UpdatedOn = DateTime.Now, Data = JsonConvert.SerializeObject(new GroupsClientsMatters
                {
                    Groups = new List<TORRIDORGroup> { new TORRIDORGroup { GroupId = 1, GroupName = "Acme" }, new TORRIDORGroup { GroupId = 5, GroupName = "Beta" } },
                    Clients = new List<TORRIDORClient> { new TORRIDORClient { ClientId = 2, ClientName = "Client", GroupId = 1 }, new TORRIDORClient { ClientId = 6, ClientName = "Bravo", GroupId = 5 } },
                    Matters = new List<TORRIDORMatter> { new TORRIDORMatter { MatterId = 10, MatterName = "Matter", ClientId = 2 }, new TORRIDORMatter { MatterId = 11, MatterName = "Matter Extra", ClientId = 2 }, new TORRIDORMatter { MatterId = 12, MatterName = "Bond", ClientId = 6 } }
                }) });
                db.SaveChanges();
            }
        }

        private static string[] Picked(Form editor) => new[] { "GroupDropDown", "ClientDropDown", "MatterDropDown" }.Select(c => Ui.Selected(editor, c)).ToArray();

        [Fact]
        public void WTS_PicksGroupClientMatterAndClassifies() => Ui.Run(() =>
        {
            var editor = Ui.Open(new ClassificationEditorWTS(null));
            Assert.Equal(new[] { "Select Prefix/L1...", "Acme", "Beta" }, Ui.Items(editor, "GroupDropDown"));
            Ui.Pick(editor, "GroupDropDown", "Acme");
            Ui.Pick(editor, "ClientDropDown", "Client");
            Ui.Pick(editor, "MatterDropDown", "Matter Extra");
            Ui.Click(editor, "ClassifyButton");
            Assert.Equal(DialogResult.OK, editor.DialogResult);
            Assert.Equal(new XMLValue(11), editor.ClassificationXMLOB);
        });

        [Fact]
        public void WTS_GroupNarrowsClientsAndMattersAndMatterSelectsItsClientAndGroup() => Ui.Run(() =>
        {
            var editor = Ui.Open(new ClassificationEditorWTS(null));
            Ui.Pick(editor, "GroupDropDown", "Beta");
            Assert.Equal(new[] { "Select L2...", "Bravo" }, Ui.Items(editor, "ClientDropDown"));
            Assert.Equal(new[] { "Select L3...", "Bond" }, Ui.Items(editor, "MatterDropDown"));
            Ui.Click(editor, "btnReset");
            Ui.Until(() => Ui.Items(editor, "MatterDropDown").Length == 4);
            Assert.Equal(new[] { "Select Prefix/L1...", "Select L2...", "Select L3..." }, Picked(editor));
            Ui.Pick(editor, "ClientDropDown", "Select L2...");
            Assert.Equal(new[] { "Select L2...", "Client", "Bravo" }, Ui.Items(editor, "ClientDropDown"));
            Ui.Pick(editor, "MatterDropDown", "Matter");
            Assert.Equal(new[] { "Acme", "Client", "Matter" }, Picked(editor));
        });

        [Fact]
        public void WTS_SingleChoicesAreSelectedAndClassifyNeedsAllThree() => Ui.Run(() =>
        {
            using (var db = new DataServiceHelper().GetDBConnection()) db.Database.ExecuteSqlCommand("DELETE FROM L3 WHERE MatterId = 12");
            var editor = Ui.Open(new ClassificationEditorWTS(null));
            Assert.Equal(new[] { "Acme", "Client", "Select L3..." }, Picked(editor));
            Ui.Click(editor, "ClassifyButton");
            Ui.Until(() => Ui.Toasted("Please select all 3 classification."));
            Assert.Equal(DialogResult.None, editor.DialogResult);
            Assert.Null(editor.ClassificationXMLOB);
        });

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SingleChoicesStaySelectedWhenTabbedThroughAndClassify(bool ts) => Ui.Run(() =>
        {
            using (var db = new DataServiceHelper().GetDBConnection()) db.Database.ExecuteSqlCommand("DELETE FROM L3 WHERE MatterId IN (10, 11)");
            var editor = Ui.Open(ts ? (IClassificationEditor)new ClassificationEditorTS(null) : new ClassificationEditorWTS(null));
            Assert.Equal(new[] { "Beta", "Bravo", "Bond" }, Picked(editor));
            foreach (var name in new[] { "GroupDropDown", "ClientDropDown", "MatterDropDown", "ClassifyButton" })
            {
                Ui.Get<Control>(editor, name).Focus();
                Application.DoEvents();
            }
            Ui.Click(editor, "ClassifyButton");
            Assert.Equal(new XMLValue(12), editor.ClassificationXMLOB);
        });

        [Theory]
        [InlineData("WTS")]
        [InlineData("TS")]
        [InlineData("Flat")]
        public void TextMatchingNoItemThenEnterAsksForAllThree(string kind) => Ui.Run(() =>
        {
            var editor = Ui.Open(kind == "WTS" ? new ClassificationEditorWTS(null) : kind == "TS" ? (Form)new ClassificationEditorTS(null) : new ClassificationEditor(null));
            var group = Ui.Get<ComboBox>(editor, "GroupDropDown");
            group.SelectedIndex = -1;
            group.Text = "Acm";
            Ui.Click(editor, "ClassifyButton");
            Ui.Until(() => Ui.Toasted("Please select all 3 classification."));
            Assert.Equal(DialogResult.None, editor.DialogResult);
        });

        [Fact]
        public void WTS_OpensOnTheGivenMatterAndDiscards() => Ui.Run(() =>
        {
            var editor = Ui.Open(new ClassificationEditorWTS(new XMLValue(12)));
            Assert.Equal(new[] { "Beta", "Bravo", "Bond" }, Picked(editor));
            Ui.Click(editor, "DiscardButton");
            Assert.Equal(DialogResult.Cancel, editor.DialogResult);
        });

        [Fact]
        public void TS_NeedsTaskAndSubTaskWhereTheMatterHasThem() => Ui.Run(() =>
        {
            var editor = Ui.Open(new ClassificationEditorTS(null));
            Ui.Pick(editor, "MatterDropDown", "Matter");
            Assert.Equal(new[] { "Acme", "Client", "Matter" }, Picked(editor));
            Assert.True(Ui.Get<ComboBox>(editor, "taskDropDown").Enabled);
            Assert.False(Ui.Get<ComboBox>(editor, "subTaskDropDown").Enabled);
            Ui.Click(editor, "ClassifyButton");
            Ui.Until(() => Ui.Toasted("Please select task classification."));
            Ui.Pick(editor, "taskDropDown", "Draft");
            Assert.Equal(new[] { "Select Sub-Task...", "Review" }, Ui.Items(editor, "subTaskDropDown"));
            Ui.Click(editor, "ClassifyButton");
            Ui.Until(() => Ui.Toasted("Please select sub-task classification."));
            Assert.Equal(DialogResult.None, editor.DialogResult);
            Ui.Pick(editor, "subTaskDropDown", "Review");
            Ui.Click(editor, "ClassifyButton");
            Assert.Equal(DialogResult.OK, editor.DialogResult);
            Assert.Equal(new XMLValue(10, 100, 1000), editor.ClassificationXMLOB);
        });

        [Fact]
        public void TS_MatterWithoutTasksClassifiesWithoutThem() => Ui.Run(() =>
        {
            var editor = Ui.Open(new ClassificationEditorTS(null));
            Ui.Pick(editor, "GroupDropDown", "Beta");
            Ui.Pick(editor, "MatterDropDown", "Bond");
            Assert.False(Ui.Get<ComboBox>(editor, "taskDropDown").Enabled);
            Ui.Click(editor, "ClassifyButton");
            Assert.Equal(new XMLValue(12), editor.ClassificationXMLOB);
        });

        [Fact]
        public void TS_OpensOnTheGivenTaskAndSubTaskResetsAndDiscards() => Ui.Run(() =>
        {
            var editor = Ui.Open(new ClassificationEditorTS(new XMLValue(10, 100, 1000)));
            Assert.Equal(new[] { "Acme", "Client", "Matter" }, Picked(editor));
            Assert.Equal("Draft", Ui.Selected(editor, "taskDropDown"));
            Assert.Equal("Review", Ui.Selected(editor, "subTaskDropDown"));
            Ui.Click(editor, "btnReset");
            Ui.Until(() => Ui.Selected(editor, "MatterDropDown") == "Select L3...");
            Assert.Equal("Select Task...", Ui.Selected(editor, "taskDropDown"));
            Ui.Pick(editor, "ClientDropDown", "Select L2...");
            Assert.Equal(new[] { "Select L2...", "Client", "Bravo" }, Ui.Items(editor, "ClientDropDown"));
            Ui.Click(editor, "DiscardButton");
            Assert.Equal(DialogResult.Cancel, editor.DialogResult);
        });

        [Fact]
        public void Flat_ClientSelectsItsOnlyGroupAndOnlyMatterAndClassifies() => Ui.Run(() =>
        {
            var editor = Ui.Open(new ClassificationEditor(null));
            Assert.Equal(new[] { "Select L3...", "Matter", "Matter Extra", "Bond" }, Ui.Items(editor, "MatterDropDown"));
            Ui.Pick(editor, "ClientDropDown", "Bravo");
            Ui.Until(() => Ui.Selected(editor, "MatterDropDown") == "Bond");
            Assert.Equal(new[] { "Beta", "Bravo", "Bond" }, Picked(editor));
            Ui.Click(editor, "ClassifyButton");
            Assert.Equal(DialogResult.OK, editor.DialogResult);
            Assert.Equal(new XMLValue(12), editor.ClassificationXMLOB);
        });

        [Fact]
        public void Flat_MatterNarrowsToItsClientResetsAndDiscards() => Ui.Run(() =>
        {
            var editor = Ui.Open(new ClassificationEditor(null));
            Ui.Pick(editor, "MatterDropDown", "Matter");
            Ui.Until(() => Ui.Selected(editor, "GroupDropDown") == "Acme");
            Assert.Equal(new[] { "Acme", "Client", "Matter" }, Picked(editor));
            Assert.Equal(new[] { "Select L3...", "Matter", "Matter Extra" }, Ui.Items(editor, "MatterDropDown"));
            Ui.Click(editor, "btnReset");
            Ui.Until(() => Ui.Items(editor, "MatterDropDown").Length == 4);
            Assert.Equal(new[] { "Select Prefix/L1...", "Select L2...", "Select L3..." }, Picked(editor));
            Ui.Click(editor, "DiscardButton");
            Assert.Equal(DialogResult.Cancel, editor.DialogResult);
        });

        [Fact]
        public void Flat_OpensOnAMatterNoLongerAssignedWithAllChoices() => Ui.Run(() =>
        {
            var editor = Ui.Open(new ClassificationEditor(new XMLValue(99)));
            Assert.Equal(new[] { "Select Prefix/L1...", "Select L2...", "Select L3..." }, Picked(editor));
            Assert.Equal(new[] { "Select L3...", "Matter", "Matter Extra", "Bond" }, Ui.Items(editor, "MatterDropDown"));
        });
    }

    /// <summary>The editors' Re-Sync against the server's stand-in: matters assigned after sign-in appear.</summary>
    public class EditorResyncTests : IClassFixture<StandInServer>
    {
        private readonly StandInServer server;

        public EditorResyncTests(StandInServer server)
        {
            this.server = server;
            TestEnvironment.NewDatabase();
            server.Admin("assign", new { userId = 1, matterId = 110, assigned = false });
            Assert.False(string.IsNullOrEmpty(DataServiceHelper.GetDataService().APILogin(server.Origin, "alice@velveza.test", "alice-pass").Result));
            Thread.Sleep(1100);
            server.Admin("assign", new { userId = 1, matterId = 110, assigned = true });
        }

        private static void ReSync(Func<Form> open, bool loaded = true) => Ui.Run(() =>
        {
            var editor = open();
            if (loaded) Ui.Open(editor); else editor.Show();
            Assert.DoesNotContain("Beta Lease", Ui.Items(editor, "MatterDropDown"));
            Ui.Click(editor, "SyncButton");
            Ui.Until(() => Ui.Items(editor, "MatterDropDown").Contains("Beta Lease"));
            editor.Close();
        });

        [Fact]
        public void WTS_ReSyncFetchesNewlyAssignedMatters() => ReSync(() => new ClassificationEditorWTS(null));

        [Fact]
        public void TS_ReSyncFetchesNewlyAssignedMatters() => ReSync(() => new ClassificationEditorTS(null));

        [Fact]
        public void Flat_ReSyncFetchesTheTree() => ReSync(() => new ClassificationEditor(null), false);
    }
}
