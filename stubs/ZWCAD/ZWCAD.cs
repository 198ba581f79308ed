// Stand-in for ZWCAD's .NET API (ZwSoft.ZwCAD.*) and its COM interop (ZWCAD): the drawings of a host program,
// which raise the events that a plug-in hooks; commands run through the document's editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ZwSoft.ZwCAD.Runtime
{
    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}

namespace ZwSoft.ZwCAD.DatabaseServices
{
    public class Database
    {
        private readonly byte[] content;

        public Database(string fileName) { content = File.Exists(fileName) ? File.ReadAllBytes(fileName) : new byte[0]; }

        public void SaveAs(string fileName) => File.WriteAllBytes(fileName, content);
    }
}

namespace ZwSoft.ZwCAD.EditorInput
{
    using ZwSoft.ZwCAD.ApplicationServices;

    public class Editor
    {
        private readonly Document document;

        internal Editor(Document document) { this.document = document; }

        // Runs a command on the document: QSAVE and SAVE save it, SAVEAS saves it under the given name.
        public void Command(string globalCommandName, string fileName = null)
        {
            if (globalCommandName == "SAVEAS" && fileName != null) document.Name = Path.GetFullPath(fileName);
            if (globalCommandName == "QSAVE" || globalCommandName == "SAVE" || globalCommandName == "SAVEAS") document.Database.SaveAs(document.Name);
            document.OnCommandEnded(globalCommandName);
        }
    }
}

// ZwcadClass.cs imports these namespaces without using a type of them; each needs one type to exist.
namespace ZwSoft.ZwCAD.Colors { public class Color { } }
namespace ZwSoft.ZwCAD.Geometry { public struct Point3d { } }

namespace ZwSoft.ZwCAD.ApplicationServices
{
    using ZwSoft.ZwCAD.DatabaseServices;
    using ZwSoft.ZwCAD.EditorInput;

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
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
            Editor = new Editor(this);
            Window = new Window { Text = Path.GetFileName(fileName) };
        }

        public string Name { get; internal set; }
        public Database Database { get; }
        public Editor Editor { get; }
        public Window Window { get; }

        public event CommandEventHandler CommandEnded;

        internal void OnCommandEnded(string globalCommandName) => CommandEnded?.Invoke(this, new CommandEventArgs(globalCommandName));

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

    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
        public static object ZcadApplication { get; } = new ZWCAD.ZcadApplication();
    }
}

namespace ZWCAD
{
    using ZwSoft.ZwCAD.ApplicationServices;

    public class ZcadDocument
    {
        public string FullName { get; internal set; }
    }

    public class ZcadApplication
    {
        public event Action AppActivate;

        public ZcadDocument ActiveDocument => Application.DocumentManager.MdiActiveDocument is var d && d != null ? new ZcadDocument { FullName = d.Name } : null;

        // The program's main window gets the focus back from another program.
        public void Activate() => AppActivate?.Invoke();
    }
}
