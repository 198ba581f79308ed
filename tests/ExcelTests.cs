using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Backend.Tests
{
    public class ExcelTests
    {
        internal const string AddIn = "006_Office2022VSTO/src/ExcelVSTOClassification/bin/Debug/net48/ExcelVSTOClassification.dll";
        readonly string basePath = LocalTree.SignIn();
        string Audit => LocalTree.Folder(basePath, "Audit");
        string Tax => LocalTree.Folder(basePath, "Tax");
        string Drafts => Path.Combine(basePath, "Drafts");

        [Fact]
        public void ClassifyOnTheRibbonSavesUnderTheMattersFolder()
        {
            var book = OfficeRun.Document(Drafts, "book.xlsx");
            var run = new OfficeRun { Matters = { null, "Audit" } }.Run(AddIn, "open", book, "click", "ClassifyButton", "ribbon");
            Assert.Equal(2, run.Shown.Count(s => s.StartsWith("editor: book.xlsx")));
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(Path.Combine(Audit, "book.xlsx")));
            Assert.Contains("ClassificationMatter: Audit", run.Printed);
        }

        [Fact]
        public void NewWorkbookAsksForItsClassificationAndName()
        {
            var run = new OfficeRun { Matters = { "Audit" }, Names = { "Budget" } }.Run(AddIn, "new");
            Assert.Equal("name: Save File: Book1", run.Shown[1]);
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(Path.Combine(Audit, "Budget.xlsx")));
        }

        [Fact]
        public void TheEditorsTitleNamesAWorkbookOfAnotherFormatAsItIs()
        {
            var run = new OfficeRun().Run(AddIn, "open", OfficeRun.Document(Drafts, "book.xlsm"));
            Assert.StartsWith("editor: book.xlsm - ", run.Shown[0]);
        }

        [Fact]
        public void ANameTypedWithAnUpperCaseExtensionKeepsIt()
        {
            new OfficeRun { Matters = { "Audit" }, Names = { "Budget.XLSX" } }.Run(AddIn, "new");
            Assert.Equal(new[] { "Budget.XLSX" }, Directory.GetFiles(Audit).Select(Path.GetFileName));
        }

        [Fact]
        public void OpeningAClassifiedWorkbookOutsideItsMatterOffersToRefileIt()
        {
            var plan = OfficeRun.Document(Drafts, "plan.xlsx", LocalTree.Tax);
            var run = new OfficeRun().Run(AddIn, "open", plan);
            Assert.Equal(new[] { $"message: Do you wish to save document at {Tax}?" }, run.Shown);
            Assert.Equal(LocalTree.Tax, OfficeRun.Matter(Path.Combine(Tax, "plan.xlsx")));
        }

        [Fact]
        public void ActivatingAWorkbookShowsItsClassification()
        {
            var a = OfficeRun.Document(Audit, "a.xlsx", LocalTree.Audit);
            var b = OfficeRun.Document(Tax, "b.xlsx", LocalTree.Tax);
            var run = new OfficeRun().Run(AddIn, "open", a, "open", b, "activate", a, "ribbon");
            Assert.Empty(run.Shown);
            Assert.Contains("ClassificationMatter: Audit", run.Printed);
        }

        [Fact]
        public void SavingAnUnclassifiedWorkbookAsksForItsClassification()
        {
            var notes = OfficeRun.Document(Drafts, "notes.xlsx");
            var run = new OfficeRun { Matters = { null, "Audit" } }.Run(AddIn, "open", notes, "save", notes);
            Assert.Equal(2, run.Shown.Count(s => s.StartsWith("editor: notes.xlsx")));
            Assert.Null(OfficeRun.Matter(notes));
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(Path.Combine(Audit, "notes.xlsx")));
        }

        [Fact]
        public void AWorkbookSavedOutsideItsMattersFolderIsFiledBackAfterTheSave()
        {
            var a = OfficeRun.Document(Audit, "a.xlsx", LocalTree.Audit);
            var copy = Path.Combine(Drafts, "a2.xlsx");
            Directory.CreateDirectory(Drafts);
            var run = new OfficeRun().Run(AddIn, "open", a, "saveas", a, copy);
            Assert.Empty(run.Shown);
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(copy));
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(Path.Combine(Audit, "a2.xlsx")));
        }

        [Fact]
        public void AWorkbookIsNotSavedUnderANameThatAnotherOpenWorkbookHas()
        {
            var first = OfficeRun.Document(Tax, "book.xlsx", LocalTree.Tax);
            var second = OfficeRun.Document(Drafts, "book.xlsx");
            var run = new OfficeRun { Matters = { "Audit" } }.Run(AddIn, "open", first, "open", second, "close", first);
            Assert.Equal("message: You cannot save this workbook with the same name as another open workbook. Choose a different name, or close the other workbook before saving.", run.Shown.Last());
            Assert.False(File.Exists(Path.Combine(Audit, "book.xlsx")));
            // The add-in closes the workbook 3 s after its message: within this test, not in the next one.
            var workbooks = ((Microsoft.Office.Interop.Excel.Application)run.App).Workbooks;
            Assert.True(SpinWait.SpinUntil(() => workbooks.Count == 0, 10000));
        }

        [Fact]
        public void TheWorkbookThatIsClosedAfterTheMessageIsTheOneBeingSavedEvenWhenTheUserSwitches()
        {
            var first = OfficeRun.Document(Tax, "book.xlsx", LocalTree.Tax);
            var second = OfficeRun.Document(Drafts, "book.xlsx");
            var run = new OfficeRun { Matters = { "Audit" } }.Run(AddIn, "open", first, "open", second, "activate", first);
            var workbooks = ((Microsoft.Office.Interop.Excel.Application)run.App).Workbooks;
            Assert.True(SpinWait.SpinUntil(() => workbooks.Count == 1, 10000));
            Assert.Equal(first, workbooks[1].FullName);
        }

        [Fact]
        public void ANameTakenInTheMattersFolderIsReplacedWhenTheUserSaysSo()
        {
            var taken = OfficeRun.Document(Audit, "book.xlsx");
            var book = OfficeRun.Document(Drafts, "book.xlsx");
            var run = new OfficeRun { Matters = { "Audit" }, Answers = { true } }.Run(AddIn, "open", book);
            Assert.Equal("message: There is already a file with the same name in this location. Do you want to replace it?", run.Shown[1]);
            Assert.Equal(LocalTree.Audit, OfficeRun.Matter(taken));
        }

        [Theory]
        [InlineData(218, true)]
        [InlineData(219, false)]
        public void APathOf219CharactersOrMoreIsNotSaved(int length, bool saved)
        {
            var name = new string('n', length - Audit.Length - 1 - ".xlsx".Length);
            new OfficeRun { Matters = { "Audit" }, Names = { name } }.Run(AddIn, "new");
            Assert.Equal(saved, File.Exists(Path.Combine(Audit, name + ".xlsx")));
        }
    }
}
