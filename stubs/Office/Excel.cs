// Stand-in for Microsoft.Office.Interop.Excel: the application, its workbooks (files, see OfficeApplication) and the
// events the add-in hooks. Order: open = WorkbookOpen, WindowActivate; new = NewWorkbook, WindowActivate;
// save = WorkbookBeforeSave (may cancel), write, WorkbookAfterSave; close = the next workbook's WindowActivate.
using OfficeStandIn;

namespace Microsoft.Office.Interop.Excel
{
    public delegate void AppEvents_NewWorkbookEventHandler(Workbook Wb);
    public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
    public delegate void AppEvents_WindowActivateEventHandler(Workbook Wb, Window Wn);
    public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
    public delegate void AppEvents_WorkbookAfterSaveEventHandler(Workbook Wb, bool Success);

    public enum XlFileFormat { xlWorkbookDefault = 51, xlExcel12 = 50 }
    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    public class Window
    {
        internal Window(Workbook workbook) { Workbook = workbook; }
        public Workbook Workbook { get; }
    }

    public class Workbook : OfficeDocument
    {
        public Application Application => (Application)App;
        public bool Saved => !Dirty;
        public void Activate() => App.Activate(this);
        public void Save() => App.Save(this);
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended,
            object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage,
            object TextVisualLayout, object Local) => App.Save(this, (string)Filename);
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null) => App.Close(this);
    }

    public class Workbooks : DocumentList<Workbook>
    {
        internal Workbooks(Application app) : base(app) { }
    }

    public class RecentFiles
    {
        internal readonly System.Collections.Generic.List<string> Files = new System.Collections.Generic.List<string>();
        public int Count => Files.Count;
        public void Add(string Filename) => Files.Insert(0, Filename);
    }

    public class Application : OfficeApplication
    {
        public Application() { Workbooks = new Workbooks(this); }

        public Workbooks Workbooks { get; }
        public Workbook ActiveWorkbook => (Workbook)Active;
        public RecentFiles RecentFiles { get; } = new RecentFiles();
        public bool Ready => true;
        public bool DisplayAlerts { get; set; } = true;
        readonly System.Lazy<System.Windows.Forms.Form> window = new System.Lazy<System.Windows.Forms.Form>(() => new System.Windows.Forms.Form { Text = "Excel", ShowInTaskbar = false });
        /// <summary>Excel's main window (a hidden form here), the owner of the add-in's message boxes.</summary>
        public int Hwnd => (int)window.Value.Handle;

        public event AppEvents_NewWorkbookEventHandler NewWorkbook;
        public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
        public event AppEvents_WindowActivateEventHandler WindowActivate;
        public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
        public event AppEvents_WorkbookAfterSaveEventHandler WorkbookAfterSave;

        protected override OfficeDocument CreateDocument() => new Workbook();
        protected override string NewName => "Book";
        protected override string DefaultExtension => ".xlsx";
        protected override void OnNew(OfficeDocument doc) => Raise("NewWorkbook", () => NewWorkbook?.Invoke((Workbook)doc));
        protected override void OnOpen(OfficeDocument doc) => Raise("WorkbookOpen", () => WorkbookOpen?.Invoke((Workbook)doc));
        protected override void OnActivate(OfficeDocument doc) => Raise("WindowActivate", () => WindowActivate?.Invoke((Workbook)doc, new Window((Workbook)doc)));
        protected override void OnSaved(OfficeDocument doc) => Raise("WorkbookAfterSave", () => WorkbookAfterSave?.Invoke((Workbook)doc, true));

        protected override bool OnBeforeSave(OfficeDocument doc, bool saveAsUI)
        {
            bool cancel = false;
            Raise("WorkbookBeforeSave", () => WorkbookBeforeSave?.Invoke((Workbook)doc, saveAsUI, ref cancel));
            return cancel;
        }
    }
}
