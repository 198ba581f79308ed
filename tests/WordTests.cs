using System.IO;
using System.Linq;
using Xunit;

namespace Backend.Tests
{
    public class WordTests
    {
        internal const string AddIn = "009_WordVSTOClassification/src/WordVSTOClassification/bin/Debug/net48/WordVSTOClassification.dll";
        readonly string basePath = LocalTree.SignIn();
        string Audit => LocalTree.Folder(basePath, "Audit");
        string Tax => LocalTree.Folder(basePath, "Tax");
        string Drafts => Path.Combine(basePath, "Drafts");

        [Fact]
        public void ClassifyOnTheRibbonSavesUnderTheMattersFolder()
        {
            var memo = OfficeRun.Document(Drafts, "memo.docx");
            var run = new OfficeRun { Matters = { null, "Audit" } }.Run(AddIn, "open", memo, "click", "ClassifyButton", "ribbon");
            Assert.Equal(2, run.Shown.Count(s => s.StartsWith("editor: memo.docx")));
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(Path.Combine(Audit, "memo.docx")));
            Assert.Contains("ClassificationMatter: Audit", run.Printed);
        }

        [Fact]
        public void NewDocumentAsksForItsClassificationAndName()
        {
            var run = new OfficeRun { Matters = { "Audit" }, Names = { "Letter" } }.Run(AddIn, "new");
            Assert.Equal("name: Save File: Document1", run.Shown[1]);
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(Path.Combine(Audit, "Letter.docx")));
        }

        [Fact]
        public void TheEditorsTitleNamesADocumentOfAnotherFormatAsItIs()
        {
            var run = new OfficeRun().Run(AddIn, "open", OfficeRun.Document(Drafts, "memo.docm"));
            Assert.StartsWith("editor: memo.docm - ", run.Shown[0]);
        }

        [Fact]
        public void OpeningAClassifiedDocumentOutsideItsMatterOffersToRefileIt()
        {
            var plan = OfficeRun.Document(Drafts, "plan.docx", LocalTree.Tax);
            var run = new OfficeRun().Run(AddIn, "open", plan, "ribbon");
            Assert.Equal(new[] { $"message: Do you wish to save document at {Tax}?" }, run.Shown);
            Assert.Equal(LocalTree.Tax, OfficeRun.Matter(Path.Combine(Tax, "plan.docx")));
            Assert.Contains("ClassificationMatter: Tax", run.Printed);
        }

        [Fact]
        public void SavingAnUnclassifiedDocumentAsksForItsClassification()
        {
            var notes = OfficeRun.Document(Drafts, "notes.docx");
            var run = new OfficeRun { Matters = { null, "Audit" } }.Run(AddIn, "open", notes, "save", notes);
            Assert.Equal(2, run.Shown.Count(s => s.StartsWith("editor: notes.docx")));
            Assert.Null(OfficeRun.Matter(notes));
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(Path.Combine(Audit, "notes.docx")));
        }

        [Fact]
        public void ADocumentSavedOutsideItsMattersFolderIsFiledBackAfterTheSave()
        {
            var a = OfficeRun.Document(Audit, "a.docx", LocalTree.Audit);
            var copy = Path.Combine(Drafts, "a2.docx");
            Directory.CreateDirectory(Drafts);
            var run = new OfficeRun().Run(AddIn, "open", a, "saveas", a, copy);
            Assert.Empty(run.Shown);
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(copy));
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(Path.Combine(Audit, "a2.docx")));
        }

        [Fact]
        public void ClosingTheLastDocumentDisablesTheRibbon()
        {
            var a = OfficeRun.Document(Audit, "a.docx", LocalTree.Audit);
            var run = new OfficeRun().Run(AddIn, "open", a, "close", a, "ribbon");
            Assert.Contains("ClassifyButton: Update (disabled)", run.Printed);
        }

        [Theory]
        [InlineData("t.dotm", 1)]
        [InlineData("t.docx", 2)]
        public void SavingATemplateDoesNotAskForItsClassification(string name, int editors)
        {
            var template = OfficeRun.Document(Drafts, name);
            var run = new OfficeRun().Run(AddIn, "open", template, "save", template);
            Assert.Equal(editors, run.Shown.Count(s => s.StartsWith("editor: ")));
        }

        [Fact]
        public void AReadOnlyDocumentIsNotClassifiedOnOpening()
        {
            var readOnly = OfficeRun.Document(Drafts, "read-only.docx");
            File.SetAttributes(readOnly, FileAttributes.ReadOnly);
            var run = new OfficeRun().Run(AddIn, "open", readOnly, "ribbon");
            Assert.Empty(run.Shown);
            Assert.Contains("ClassificationClient: Unclassified", run.Printed);
        }
    }
}
