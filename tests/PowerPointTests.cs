using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;
using OfficeStandIn;
using SyriZo;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Runs Office's host example (stubs/Office/Host) in this process with an add-in over the given steps, and answers
    /// the add-in's dialogs as its user would: the classification editor, the file name dialog and message boxes.
    /// </summary>
    public sealed class OfficeRun
    {
        public readonly List<string> Matters = new List<string>(); // editors, in turn: the matter picked (null: Discard); none left: Discard
        public readonly List<string> Names = new List<string>();   // name dialogs, in turn: the name typed (null: Cancel); none left: the offered name
        public readonly List<bool> Answers = new List<bool>();     // message boxes, in turn: Yes or No; none left: Yes (or OK)
        public readonly List<string> Shown = new List<string>();     // "editor: <title>", "name: <title>: <offered>", "message: <text>"
        public string Printed;                                       // what the host printed (its "ribbon" steps)
        public OfficeApplication App;                                // Office's application after the steps

        public OfficeRun Run(string addIn, params string[] steps)
        {
            // The add-in stays loaded in this process as in one Office session: a new session has no active window yet.
            addIn = Path.Combine(StandInServer.RepoRoot, addIn); // the add-in's own build folder, as Office loads it
            var type = Assembly.LoadFrom(addIn).GetTypes().Single(t => t.Name == "ThisAddIn");
            type.GetFields(BindingFlags.NonPublic | BindingFlags.Static).Single(f => f.Name.StartsWith("ActiveWindow")).SetValue(null, null);
            var answered = new HashSet<Form>();
            var console = Console.Out;
            var output = new StringWriter();
            Ui.Run(() =>
            {
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => !f.InvokeRequired && f.Visible && !answered.Contains(f)).ToList())
                        if (Answer(form)) answered.Add(form);
                };
                timer.Start();
                Console.SetOut(output);
                try { App = OfficeHost.Run(new[] { addIn }.Concat(steps).ToArray()); }
                finally { Console.SetOut(console); }
            }
            });
            Printed = output.ToString();
            return this;
        }

        bool Answer(Form form)
        {
            if (form is ClassificationEditorBase editor)
            {
                var combos = new[] { "GroupDropDown", "ClientDropDown", "MatterDropDown" }.Select(n => (ComboBox)editor.Controls.Find(n, true)[0]).ToArray();
                if (editor.Controls.Find("progressBar1", true)[0].Visible || combos[2].Items.Count < 2) return false; // still loading
                Shown.Add("editor: " + editor.Text);
                var matter = Next(Matters, null);
                if (matter != null)
                    foreach (var (combo, text) in combos.Zip(new[] { "Acme", "Contoso", matter }, (c, t) => (c, t)))
                        combo.SelectedItem = combo.Items.Cast<object>().First(i => i.ToString() == text);
                ((Button)editor.Controls.Find(matter == null ? "DiscardButton" : "ClassifyButton", true)[0]).PerformClick();
                return true;
            }
            if (form is NewDocumentNameDialog dialog)
            {
                Shown.Add($"name: {dialog.Text}: {dialog.FileName}");
                var name = Next(Names, dialog.FileName);
                dialog.FileNameTextBox.Text = name ?? "";
                (name == null ? dialog.CancelDialogButton : dialog.SaveButton).PerformClick();
                return true;
            }
            if (form.GetType().Name != "MessageBoxForm") return false; // e.g. a toast
            Shown.Add("message: " + form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
            var yes = Next(Answers, true);
            var buttons = ((Button[])form.GetType().GetField("buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Where(b => b != null).ToList();
            (buttons.FirstOrDefault(b => b.Text.Replace("&", "") == (yes ? "Yes" : "No")) ?? buttons.First(b => b.Text == "OK")).PerformClick();
            return true;
        }

        static T Next<T>(List<T> answers, T otherwise)
        {
            if (answers.Count == 0) return otherwise;
            var next = answers[0];
            answers.RemoveAt(0);
            return next;
        }

        /// <summary>A document file as Office's stand-in keeps it, with this classification in its custom XML part (0: none).</summary>
        public static string Document(string folder, string name, int matter = 0)
        {
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, name);
            new XDocument(new XElement("officeDocument", matter == 0 ? null : new XElement("customXmlPart", new XMLValue(matter).SerializeObject()))).Save(path);
            return path;
        }

        /// <summary>The matter of the classification kept in a document file, or null.</summary>
        public static int? Matter(string path)
        {
            var part = XDocument.Load(path).Root.Elements("customXmlPart").LastOrDefault();
            return part == null ? null : ((XMLValue)new XmlSerializer(typeof(XMLValue), Constants.XMLNameSpace).Deserialize(new StringReader(part.Value))).TerminalNodeId;
        }
    }

    public class PowerPointTests
    {
        internal const string AddIn = "003_PowerPointVSTOClassification/src/bin/Debug/net48/PowerPointVSTOClassification.dll";
        readonly string basePath = LocalTree.SignIn();
        string Audit => LocalTree.Folder(basePath, "Audit");
        string Tax => LocalTree.Folder(basePath, "Tax");
        string Drafts => Path.Combine(basePath, "Drafts");

        [Fact]
        public void ClassifyOnTheRibbonSavesUnderTheMattersFolder()
        {
            var deck = OfficeRun.Document(Drafts, "deck.pptx");
            var run = new OfficeRun { Matters = { null, "Audit" } }.Run(AddIn, "open", deck, "click", "ClassifyButton", "ribbon");
            Assert.Equal(2, run.Shown.Count(s => s.StartsWith("editor: deck.pptx")));
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(Path.Combine(Audit, "deck.pptx")));
            Assert.Null(OfficeRun.Matter(deck));
            Assert.Contains("ClassificationGroup: Acme", run.Printed);
            Assert.Contains("ClassificationClient: Contoso", run.Printed);
            Assert.Contains("ClassificationMatter: Audit", run.Printed);
            Assert.Contains("ClassifyButton: Update", run.Printed);
        }

        [Fact]
        public void NewPresentationAsksForItsClassificationAndName()
        {
            var run = new OfficeRun { Matters = { "Audit" }, Names = { "Budget" } }.Run(AddIn, "new");
            Assert.StartsWith("editor: Presentation1.pptx - ", run.Shown[0]);
            Assert.Equal("name: Save File: Presentation1", run.Shown[1]);
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(Path.Combine(Audit, "Budget.pptx")));
        }

        [Theory]
        [InlineData("deck.pptm")]
        [InlineData("deck.ppt")]
        public void TheEditorsTitleNamesAPresentationOfAnotherFormatAsItIs(string name)
        {
            var run = new OfficeRun().Run(AddIn, "open", OfficeRun.Document(Drafts, name));
            Assert.StartsWith($"editor: {name} - ", run.Shown[0]);
        }

        [Fact]
        public void ANameTypedWithAnUpperCaseExtensionKeepsIt()
        {
            new OfficeRun { Matters = { "Audit" }, Names = { "Budget.PPTX" } }.Run(AddIn, "new");
            Assert.Equal(new[] { "Budget.PPTX" }, Directory.GetFiles(Audit).Select(Path.GetFileName));
        }

        [Fact]
        public void DiscardingANewPresentationsClassificationClosesIt()
        {
            var run = new OfficeRun().Run(AddIn, "new", "ribbon");
            Assert.Equal(0, ((Microsoft.Office.Interop.PowerPoint.Application)run.App).Presentations.Count);
        }

        [Fact]
        public void OpeningAClassifiedPresentationOutsideItsMatterOffersToRefileIt()
        {
            var plan = OfficeRun.Document(Drafts, "plan.pptx", LocalTree.Tax);
            var run = new OfficeRun().Run(AddIn, "open", plan, "ribbon");
            Assert.Equal(new[] { $"message: Do you wish to save document at {Tax}?" }, run.Shown);
            Assert.Equal(LocalTree.Tax, OfficeRun.Matter(Path.Combine(Tax, "plan.pptx")));
            Assert.Contains("ClassificationMatter: Tax", run.Printed);
        }

        [Fact]
        public void ActivatingAPresentationShowsItsClassification()
        {
            var a = OfficeRun.Document(Audit, "a.pptx", LocalTree.Audit);
            var b = OfficeRun.Document(Tax, "b.pptx", LocalTree.Tax);
            var run = new OfficeRun().Run(AddIn, "open", a, "open", b, "ribbon", "activate", a, "ribbon");
            Assert.Empty(run.Shown);
            var ribbons = run.Printed.Split(new[] { "ClassificationGroup" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Contains("ClassificationMatter: Tax", ribbons[0]);
            Assert.Contains("ClassificationMatter: Audit", ribbons[1]);
        }

        [Fact]
        public void SavingAnUnclassifiedPresentationAsksForItsClassification()
        {
            var notes = OfficeRun.Document(Drafts, "notes.pptx");
            var run = new OfficeRun { Matters = { null, "Audit" } }.Run(AddIn, "open", notes, "save", notes);
            Assert.Equal(2, run.Shown.Count(s => s.StartsWith("editor: notes.pptx")));
            Assert.Null(OfficeRun.Matter(notes));
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(Path.Combine(Audit, "notes.pptx")));
        }

        [Fact]
        public void ClosingTheLastPresentationDisablesTheRibbon()
        {
            var a = OfficeRun.Document(Audit, "a.pptx", LocalTree.Audit);
            var run = new OfficeRun().Run(AddIn, "open", a, "close", a, "ribbon");
            Assert.Contains("ClassifyButton: Update (disabled)", run.Printed);
            Assert.Contains("ClassificationMatter: Audit (hidden)", run.Printed);
        }

        [Theory]
        [InlineData("deck-v2", "deck-v2.pptx")]
        [InlineData(null, "deck(1).pptx")]
        public void ANameTakenInTheMattersFolderIsRenamedOrNumbered(string rename, string savedAs)
        {
            var taken = OfficeRun.Document(Audit, "deck.pptx");
            var deck = OfficeRun.Document(Drafts, "deck.pptx");
            var run = new OfficeRun { Matters = { "Audit" }, Answers = { false }, Names = { rename } }.Run(AddIn, "open", deck);
            Assert.Equal(new[] { "message: There is already a file with the same name in this location. Do you want to replace it?", "name: Rename File: deck.pptx" }, run.Shown.Skip(1));
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(Path.Combine(Audit, savedAs)));
            Assert.Null(OfficeRun.Matter(taken));
        }

        [Theory]
        [InlineData(259, true)]
        [InlineData(260, false)]
        public void APathOf260CharactersOrMoreIsNotSaved(int length, bool saved)
        {
            var name = new string('n', length - Audit.Length - 1 - ".pptx".Length);
            new OfficeRun { Matters = { "Audit" }, Names = { name } }.Run(AddIn, "new");
            Assert.Equal(saved, File.Exists(Path.Combine(Audit, name + ".pptx")));
        }

        [Fact]
        public void APresentationAlreadyUnderItsMattersFolderIsClassifiedWhereItIs()
        {
            var report = OfficeRun.Document(Path.Combine(Audit, "Reports"), "report.pptx");
            var run = new OfficeRun().Run(AddIn, "open", report);
            Assert.Empty(run.Shown);
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(report));
            Assert.Single(Directory.GetFiles(Audit, "*", SearchOption.AllDirectories));
        }
    }

    /// <summary>The README's command: Office's host example, in its own process and folder, with an add-in from the add-in's build folder.</summary>
    public class OfficeHostTests
    {
        [Theory]
        [InlineData(PowerPointTests.AddIn, ".pptx")]
        [InlineData(ExcelTests.AddIn, ".xlsx")]
        [InlineData(WordTests.AddIn, ".docx")]
        public void ClassifyOpensTheEditorOnTheScreen(string addIn, string extension)
        {
            var document = OfficeRun.Document(Path.Combine(LocalTree.SignIn(), "Drafts"), Guid.NewGuid().ToString("N") + extension);
            var host = Path.Combine(StandInServer.RepoRoot, "stubs", "Office", "Host", "bin", "Debug", "net48", "OfficeHost.exe");
            using (var process = Process.Start(new ProcessStartInfo("mono", $"\"{host}\" \"{Path.Combine(StandInServer.RepoRoot, addIn)}\" open \"{document}\" click ClassifyButton") { UseShellExecute = false }))
            {
                var windows = "";
                for (var i = 0; i < 150 && !process.HasExited && !windows.Contains(Path.GetFileName(document) + " - Classification Editor"); i++)
                {
                    System.Threading.Thread.Sleep(200);
                    var xwininfo = Process.Start(new ProcessStartInfo("xwininfo", "-root -tree") { UseShellExecute = false, RedirectStandardOutput = true });
                    windows = xwininfo.StandardOutput.ReadToEnd();
                }
                var waiting = !process.HasExited;
                if (waiting)
                {
                    process.Kill();
                }
                Assert.Contains(Path.GetFileName(document) + " - Classification Editor", windows);
                Assert.True(waiting);
            }
        }
    }
}
