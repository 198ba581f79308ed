// Stand-in for AutoCAD's .NET API (AcCoreMgd, AcDbMgd, AcMgd) and its COM interop (Autodesk.AutoCAD.Interop):
// the drawings of a host program, which raise the events that a plug-in hooks.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.AutoCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public delegate void DatabaseIOEventHandler(object sender, DatabaseIOEventArgs e);

    public class DatabaseIOEventArgs : EventArgs
    {
        public DatabaseIOEventArgs(string fileName) { FileName = fileName; }
        public string FileName { get; }
    }

    public class Database
    {
        private readonly byte[] content;

        public Database(string fileName) { content = File.Exists(fileName) ? File.ReadAllBytes(fileName) : new byte[0]; }

        public event DatabaseIOEventHandler SaveComplete;

        public void SaveAs(string fileName)
        {
            File.WriteAllBytes(fileName, content);
            SaveComplete?.Invoke(this, new DatabaseIOEventArgs(fileName));
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    using Autodesk.AutoCAD.DatabaseServices;

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class Window
    {
        public string Text { get; set; }
    }

    public class Document
    {
        private readonly DocumentCollection owner;

        internal Document(DocumentCollection owner, string fileName)
        {
            this.owner = owner;
            Name = fileName;
            Database = new Database(fileName);
            Window = new Window { Text = Path.GetFileName(fileName) };
        }

        public string Name { get; }
        public Database Database { get; }
        public Window Window { get; }

        public void CloseAndDiscard() => owner.Close(this);
    }

    public class DocumentCollection : IEnumerable
    {
        private readonly List<Document> documents = new List<Document>();
        private Document active;

        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;
        public event DocumentCollectionEventHandler DocumentActivated;

        public int Count => documents.Count;

        public Document MdiActiveDocument
        {
            get => active;
            set
            {
                if (value == active) return;
                active = value;
                if (value != null) DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(value));
            }
        }

        public Document Open(string fileName)
        {
            var document = new Document(this, Path.GetFullPath(fileName));
            documents.Add(document);
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(document));
            MdiActiveDocument = document;
            return document;
        }

        internal void Close(Document document)
        {
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(document));
            documents.Remove(document);
            if (active == document) MdiActiveDocument = documents.LastOrDefault();
        }

        public IEnumerator GetEnumerator() => documents.ToList().GetEnumerator();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static object AcadApplication { get; } = new Interop.AcadApplication();
    }
}

namespace Autodesk.AutoCAD.Interop
{
    using Autodesk.AutoCAD.ApplicationServices.Core;

    public class AcadDocument
    {
        public string FullName { get; internal set; }
    }

    public class AcadApplication
    {
        public event Action AppActivate;

        public AcadDocument ActiveDocument => Application.DocumentManager.MdiActiveDocument is var d && d != null ? new AcadDocument { FullName = d.Name } : null;

        // The program's main window gets the focus back from another program.
        public void Activate() => AppActivate?.Invoke();
    }
}
