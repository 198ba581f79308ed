using System.Collections.Generic;
using System.Runtime.InteropServices;
using Timer = System.Windows.Forms.Timer;
using Microsoft.Office.Interop.Word;

namespace WordVSTOClassification
{
    /// <summary>
    /// Word has no after-save event: this raises one for each save that Word carries out, once Word is done with it
    /// (on the next turn of its message loop), saying whether the document was closed meanwhile.
    /// Hooked after the add-in's DocumentBeforeSave, so that a save the add-in cancels raises nothing.
    /// </summary>
    public class WordSaveHandler
    {
        public delegate void AfterSaveDelegate(Document doc, bool isClosed);

        public event AfterSaveDelegate AfterUiSaveEvent;
        public event AfterSaveDelegate AfterAutoSaveEvent;
        public event AfterSaveDelegate AfterSaveEvent;

        private readonly Application application;
        private readonly List<Document> pending = new List<Document>();

        public WordSaveHandler(Application application)
        {
            this.application = application;
            application.DocumentBeforeSave += Application_DocumentBeforeSave;
        }

        private void Application_DocumentBeforeSave(Document doc, ref bool saveAsUI, ref bool cancel)
        {
            if (cancel || pending.Contains(doc))
            {
                return;
            }
            pending.Add(doc);
            bool isUiSave = saveAsUI;
            Timer timer = new Timer { Interval = 1 };
            timer.Tick += (sender, e) =>
            {
                timer.Dispose();
                pending.Remove(doc);
                bool isClosed = false;
                try
                {
                    _ = application.Documents[doc.FullName];
                }
                catch (COMException)
                {
                    isClosed = true;
                }
                if (isClosed || doc.Saved)
                {
                    (isUiSave ? AfterUiSaveEvent : AfterSaveEvent)?.Invoke(doc, isClosed);
                }
            };
            timer.Start();
        }
    }
}
