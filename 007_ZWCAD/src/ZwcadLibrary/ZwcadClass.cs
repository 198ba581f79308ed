/*
 * Keeps a single-line file, zwcad.log, holding the name of the drawing the application is
 * currently working on. Initialize first points Serilog at a SQLite store and then captures the
 * document collection. The event handlers all funnel into WriteToZwcadLog. They write a drawing
 * name on activation or save, and an empty line when the last document closes. Every handler
 * catches its own exceptions and logs them, so failures never escape into the host application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Serilog.Events;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace ZwcadClassLibrary
{
    internal partial class ZwcadClass : IExtensionApplication
    {
        /// <summary>
        /// Folder under roaming application data that holds both the SQLite log and zwcad.log;
        /// WriteToZwcadLog creates it when missing.
        /// </summary>
        private static readonly string TORRIDORDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TORRIDORPlugin");

        /// <summary>
        /// Set in Initialize; handlers read it through null-conditionals, so before then they see a
        /// null name rather than throwing.
        /// </summary>
        private DocumentCollection documentCollection;
        private ZWCAD.ZcadApplication zcadInteropApp;

        public void Initialize()
        {
            // Configured first so the Information and Error calls that follow, including those in
            // handlers, reach the SQLite store.
            Serilog.Log.Logger = new Serilog.LoggerConfiguration().WriteTo.SQLite(Path.Combine(TORRIDORDataDirectory, "Zwcad-s.db"), "<sqlite-password>", "Logs", LogEventLevel.Verbose, null, false, null, null, null, 100u, 50u, true).CreateLogger();
            Serilog.Log.Information("Initialize");
            // Assigned before the call below so the collection is available from that point on.
            documentCollection = Application.DocumentManager;
            Do();
        }

        public void Terminate()
        {
            Serilog.Log.Information("Terminate");
            // Runs before CloseAndFlush so anything logged while it runs is still written out.
            Undo();
            Serilog.Log.Information("Log.CloseAndFlush");
            Serilog.Log.CloseAndFlush();
        }

        private void ZcadInteropApp_AppActivate()
        {
            try
            {
                // Prefers the interop document's full name; when that is null or empty, it falls
                // back to the managed active document's Name, which may itself be null.
                string interopName = zcadInteropApp?.ActiveDocument?.FullName;
                WriteToZwcadLog(!string.IsNullOrEmpty(interopName) ? interopName : documentCollection?.MdiActiveDocument?.Name);
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, "ZcadInteropApp_AppActivate\nInnerException : " + ex.InnerException?.ToString());
            }
        }

        private void Callback_CommandEnded(object o, CommandEventArgs e)
        {
            try
            {
                // Only the three save commands update the file, so a save-as that changes the
                // drawing name is picked up; all other commands are ignored.
                if (e.GlobalCommandName == "QSAVE" || e.GlobalCommandName == "SAVE" || e.GlobalCommandName == "SAVEAS")
                {
                    WriteToZwcadLog(documentCollection?.MdiActiveDocument?.Name ?? "");
                }
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, "Callback_CommandEnded\nInnerException : " + ex.InnerException?.ToString());
            }
        }

        private void Callback_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                // Each newly created document gets the handler, so saves are noticed in every open
                // drawing.
                e.Document.CommandEnded += Callback_CommandEnded;
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, "Callback_DocumentCreated\nInnerException : " + ex.InnerException?.ToString());
            }
        }

        private void Callback_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                // A Count of one or less means the closing document is the last, so the file is
                // cleared. For example, closing one of two open drawings leaves Count at 2 and
                // writes nothing.
                e.Document.CommandEnded -= Callback_CommandEnded;
                if (documentCollection.Count <= 1)
                {
                    WriteToZwcadLog("");
                }
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, "Callback_DocumentToBeDestroyed\nInnerException : " + ex.InnerException?.ToString());
            }
        }

        private void Callback_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                // A document carried by the event has its Name recorded, keeping the file in step
                // with the drawing being switched to.
                if (e.Document != null)
                {
                    WriteToZwcadLog(e.Document?.Name ?? "");
                }
                else if (e.Document?.Window != null)
                {
                    WriteToZwcadLog(e.Document?.Window?.Text ?? "");
                }
                else
                {
                    WriteToZwcadLog("");
                }
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, "Callback_DocumentActivated\nInnerException : " + ex.InnerException?.ToString());
            }
        }

        /// <summary>
        /// Static, so it needs no instance state beyond the shared folder path.
        /// </summary>
        private static void WriteToZwcadLog(string Message)
        {
            try
            {
                if (!Directory.Exists(TORRIDORDataDirectory))
                {
                    Directory.CreateDirectory(TORRIDORDataDirectory);
                }
                // WriteAllLines replaces the whole file, so it only ever holds the latest single
                // value; an empty Message leaves just a line break.
                File.WriteAllLines(Path.Combine(TORRIDORDataDirectory, "zwcad.log"), new List<string> { Message });
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, "WriteToZwcadLog\nInnerException : " + ex.InnerException?.ToString());
            }
        }
    }
}
