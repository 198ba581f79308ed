// Stand-in for Microsoft.Office.Interop.Word: the application, its documents (files, see OfficeApplication) and the
// events the add-in hooks. Like Word it has no after-save event. Order: open and new = DocumentChange (after
// NewDocument for a new one); save = DocumentBeforeSave (may cancel), write; close = DocumentChange.
using OfficeStandIn;

namespace Microsoft.Office.Interop.Word
{
    public delegate void ApplicationEvents4_NewDocumentEventHandler(Document Doc);
    public delegate void ApplicationEvents4_DocumentChangeEventHandler();
    public delegate void ApplicationEvents4_DocumentBeforeSaveEventHandler(Document Doc, ref bool SaveAsUI, ref bool Cancel);

    public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdSaveChanges = -1, wdPromptToSaveChanges = -2 }

    public class Window
    {
        readonly Document document;
        internal Window(Document document) { this.document = document; }
        public int Hwnd => 0;
        public void SetFocus() => document.Activate();
    }

    public class Document : OfficeDocument
    {
        public bool ReadOnly => IsReadOnly;
        public bool Saved => !Dirty;
        public Window ActiveWindow => new Window(this);
        public void Activate() => App.Activate(this);
        public void Save() => App.Save(this);
        public void SaveAs2(object FileName) => App.Save(this, (string)FileName);
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument) => App.Close(this);
    }

    public class Documents : DocumentList<Document>
    {
        internal Documents(Application app) : base(app) { }
    }

    public class Application : OfficeApplication
    {
        public Application() { Documents = new Documents(this); }

        public Documents Documents { get; }
        public Document ActiveDocument => (Document)Active;

        public event ApplicationEvents4_NewDocumentEventHandler NewDocument;
        public event ApplicationEvents4_DocumentChangeEventHandler DocumentChange;
        public event ApplicationEvents4_DocumentBeforeSaveEventHandler DocumentBeforeSave;

        protected override OfficeDocument CreateDocument() => new Document();
        protected override string NewName => "Document";
        protected override string DefaultExtension => ".docx";
        protected override void OnNew(OfficeDocument doc) => Raise("NewDocument", () => NewDocument?.Invoke((Document)doc));
        protected override void OnActivate(OfficeDocument doc) => Raise("DocumentChange", () => DocumentChange?.Invoke());
        protected override void OnLastClosed() => Raise("DocumentChange", () => DocumentChange?.Invoke());

        protected override bool OnBeforeSave(OfficeDocument doc, bool saveAsUI)
        {
            bool cancel = false;
            Raise("DocumentBeforeSave", () => DocumentBeforeSave?.Invoke((Document)doc, ref saveAsUI, ref cancel));
            return cancel;
        }
    }
}
