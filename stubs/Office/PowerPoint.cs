// Stand-in for Microsoft.Office.Interop.PowerPoint: the application, its presentations (files, see OfficeApplication)
// and the events the add-in hooks. Order: open = PresentationOpen, WindowActivate; new = AfterNewPresentation,
// WindowActivate; save = PresentationBeforeSave (may cancel), write, PresentationSave (as PowerPoint raises it: once the
// file is written, under its new name after a Save As); close = PresentationCloseFinal (still counted), then the next
// presentation's WindowActivate.
using Microsoft.Office.Core;
using OfficeStandIn;

namespace Microsoft.Office.Interop.PowerPoint
{
    public delegate void EApplication_AfterNewPresentationEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationOpenEventHandler(Presentation Pres);
    public delegate void EApplication_WindowActivateEventHandler(Presentation Pres, DocumentWindow Wn);
    public delegate void EApplication_PresentationBeforeSaveEventHandler(Presentation Pres, ref bool Cancel);
    public delegate void EApplication_PresentationSaveEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationCloseFinalEventHandler(Presentation Pres);

    public enum PpSaveAsFileType { ppSaveAsDefault = 11 }

    public class DocumentWindow
    {
        internal DocumentWindow(Presentation presentation) { Presentation = presentation; }
        public Presentation Presentation { get; }
    }

    public class Presentation : OfficeDocument
    {
        public MsoTriState ReadOnly => IsReadOnly ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        public MsoTriState Saved => Dirty ? MsoTriState.msoFalse : MsoTriState.msoTrue;
        public void Save() => App.Save(this);
        public void SaveAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault,
            MsoTriState EmbedTrueTypeFonts = MsoTriState.msoTriStateMixed) => App.Save(this, FileName);
        public void Close() => App.Close(this);
    }

    public class Presentations : DocumentList<Presentation>
    {
        internal Presentations(Application app) : base(app) { }
    }

    public class Application : OfficeApplication
    {
        public Application() { Presentations = new Presentations(this); }

        public Presentations Presentations { get; }
        public Presentation ActivePresentation => (Presentation)Active;

        public event EApplication_AfterNewPresentationEventHandler AfterNewPresentation;
        public event EApplication_PresentationOpenEventHandler PresentationOpen;
        public event EApplication_WindowActivateEventHandler WindowActivate;
        public event EApplication_PresentationBeforeSaveEventHandler PresentationBeforeSave;
        public event EApplication_PresentationSaveEventHandler PresentationSave;
        public event EApplication_PresentationCloseFinalEventHandler PresentationCloseFinal;

        protected override OfficeDocument CreateDocument() => new Presentation();
        protected override string NewName => "Presentation";
        protected override string DefaultExtension => ".pptx";
        protected override void OnNew(OfficeDocument doc) => Raise("AfterNewPresentation", () => AfterNewPresentation?.Invoke((Presentation)doc));
        protected override void OnOpen(OfficeDocument doc) => Raise("PresentationOpen", () => PresentationOpen?.Invoke((Presentation)doc));
        protected override void OnActivate(OfficeDocument doc) =>
            Raise("WindowActivate", () => WindowActivate?.Invoke((Presentation)doc, new DocumentWindow((Presentation)doc)));
        protected override void OnSaved(OfficeDocument doc) => Raise("PresentationSave", () => PresentationSave?.Invoke((Presentation)doc));
        protected override void OnClosing(OfficeDocument doc) => Raise("PresentationCloseFinal", () => PresentationCloseFinal?.Invoke((Presentation)doc));

        protected override bool OnBeforeSave(OfficeDocument doc, bool saveAsUI)
        {
            bool cancel = false;
            Raise("PresentationBeforeSave", () => PresentationBeforeSave?.Invoke((Presentation)doc, ref cancel));
            return cancel;
        }
    }
}
