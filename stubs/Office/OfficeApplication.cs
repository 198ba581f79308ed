// Stand-in for what Office's PowerPoint, Excel and Word applications share: documents kept in files (each file holds
// the document's custom XML parts), and the user's actions (open, new, activate, save, close) raising the
// application's events in Office's order. Handlers that throw are logged to Console.Error, as the VSTO runtime does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.Office.Core;

namespace OfficeStandIn
{
    public abstract class OfficeDocument
    {
        internal OfficeApplication App;
        internal readonly List<CustomXMLPart> Parts = new List<CustomXMLPart>();
        internal bool Dirty, IsReadOnly, Closed;

        protected OfficeDocument() { CustomXMLParts = new CustomXMLParts(this, null); }

        /// <summary>The file's path, or "Presentation1" and the like while it has never been saved.</summary>
        public string FullName { get; internal set; }
        public string Name => System.IO.Path.GetFileName(FullName);
        public string Path => System.IO.Path.GetDirectoryName(FullName);
        public CustomXMLParts CustomXMLParts { get; }

        internal void Read(string path)
        {
            FullName = System.IO.Path.GetFullPath(path);
            IsReadOnly = (File.GetAttributes(FullName) & FileAttributes.ReadOnly) != 0;
            if (new FileInfo(FullName).Length > 0)
                using (var file = File.OpenRead(FullName)) // the file at this path: a backslash in a folder's name is no separator here
                    foreach (var part in XDocument.Load(file).Root.Elements("customXmlPart"))
                        Parts.Add(new CustomXMLPart(this, part.Value));
        }

        internal void Write(string path)
        {
            new XDocument(new XElement("officeDocument", Parts.Select(p => new XElement("customXmlPart", p.XML)))).Save(path);
            FullName = System.IO.Path.GetFullPath(path);
            Dirty = IsReadOnly = false;
        }
    }

    public abstract class OfficeApplication
    {
        internal readonly List<OfficeDocument> Docs = new List<OfficeDocument>();
        internal OfficeDocument Active;
        int created;

        protected abstract OfficeDocument CreateDocument();
        protected abstract string NewName { get; }
        protected abstract string DefaultExtension { get; }
        protected virtual void OnNew(OfficeDocument doc) { }
        protected virtual void OnOpen(OfficeDocument doc) { }
        protected virtual void OnActivate(OfficeDocument doc) { }
        protected virtual bool OnBeforeSave(OfficeDocument doc, bool saveAsUI) => false;
        protected virtual void OnSaved(OfficeDocument doc) { }
        protected virtual void OnClosing(OfficeDocument doc) { }
        protected virtual void OnLastClosed() { }

        /// <summary>The user opens a file: it joins the open documents and becomes the active one.</summary>
        public OfficeDocument Open(string path)
        {
            var doc = CreateDocument();
            doc.App = this;
            doc.Read(path);
            Docs.Add(doc);
            OnOpen(doc);
            if (!doc.Closed) Activate(doc);
            return doc;
        }

        /// <summary>The user creates a document ("Presentation1", "Book1", "Document1").</summary>
        public OfficeDocument New()
        {
            var doc = CreateDocument();
            doc.App = this;
            doc.FullName = NewName + ++created;
            Docs.Add(doc);
            Active = doc; // its window is Office's active one when the new-document event is raised
            OnNew(doc);
            if (!doc.Closed) OnActivate(doc);
            return doc;
        }

        /// <summary>The open document with this name or path.</summary>
        public OfficeDocument Find(string nameOrPath) =>
            Docs.FirstOrDefault(d => d.Name == nameOrPath || d.FullName == nameOrPath ||
                                     (System.IO.Path.IsPathRooted(d.FullName) && d.FullName == System.IO.Path.GetFullPath(nameOrPath)))
            ?? throw new COMException("No open document named " + nameOrPath);

        public void Activate(OfficeDocument doc)
        {
            if (Active == doc) return;
            Active = doc;
            OnActivate(doc);
        }

        /// <summary>Save (path null: the document's own file, or a new one's name in the current folder) or Save As.</summary>
        public void Save(OfficeDocument doc, string path = null)
        {
            if (OnBeforeSave(doc, path == null && !System.IO.Path.IsPathRooted(doc.FullName))) return;
            if (path == null && doc.IsReadOnly) throw new COMException(doc.Name + " is read-only.");
            doc.Write(path ?? (System.IO.Path.IsPathRooted(doc.FullName) ? doc.FullName : doc.FullName + DefaultExtension));
            OnSaved(doc);
        }

        /// <summary>Closes the document without saving it; the last opened of the others becomes active.</summary>
        public void Close(OfficeDocument doc)
        {
            if (doc.Closed) return;
            OnClosing(doc);
            doc.Closed = true;
            Docs.Remove(doc);
            if (Active == doc) Active = null;
            if (Docs.Count > 0) Activate(Docs[Docs.Count - 1]);
            else OnLastClosed();
        }

        /// <summary>Raises an event; like COM and the VSTO runtime, a handler's exception does not reach Office.</summary>
        public static void Raise(string what, Action raise)
        {
            try { raise(); }
            catch (Exception ex) { Console.Error.WriteLine($"Office: {what} handler threw: {ex}"); }
        }
    }

    /// <summary>Presentations, Workbooks, Documents: Count and the 1-based or by-name indexer.</summary>
    public abstract class DocumentList<T> where T : OfficeDocument
    {
        readonly OfficeApplication app;
        protected DocumentList(OfficeApplication app) { this.app = app; }
        public int Count => app.Docs.Count;
        public T this[object Index] => (T)(Index is string name ? app.Find(name) : app.Docs[Convert.ToInt32(Index) - 1]);
    }
}
