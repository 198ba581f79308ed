using Autodesk.AutoCAD.ApplicationServices;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using AcadInterop = Autodesk.AutoCAD.Interop;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;

namespace AutocadLibrary
{
    internal partial class AcadClass : IExtensionApplication
    {
        public static readonly string TORRIDORDataDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TORRIDORPlugin");
        private DocumentCollection documentCollection;
        AcadInterop.AcadApplication acadInteropApp = null;

        public void Initialize()
        {
            Log.Logger = new LoggerConfiguration().WriteTo.SQLite(Path.Combine(TORRIDORDataDirectory, "Autocad-s.db"), "<db-password>", "Logs", Serilog.Events.LogEventLevel.Verbose, null, false, null, null, null, 100u, 50u, true).CreateLogger();

            Log.Information("Initialize");

            documentCollection = AcadApp.DocumentManager;
            Do();
        }

        public void Terminate()
        {
            Log.Information("Terminate");
            Undo();
            Log.Information("Log.CloseAndFlush");
            Log.CloseAndFlush();
        }

        private void AcadInteropApp_AppActivate()
        {
            try
            {
                WriteToAutocadLog(!string.IsNullOrEmpty(acadInteropApp?.ActiveDocument?.FullName)
                    ? acadInteropApp?.ActiveDocument?.FullName
                    : documentCollection?.MdiActiveDocument?.Name);
            }
            catch (Exception e)
            {
                Log.Error(e, "AcadInteropApp_AppActivate" + '\n' + "InnerException : " + e.InnerException);
            }
        }

        void Callback_DocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                e.Document.Database.SaveComplete += new DatabaseIOEventHandler(Callback_SaveComplete);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Callback_DocumentCreated" + '\n' + "InnerException : " + exception.InnerException);
            }
        }

        void Callback_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                e.Document.Database.SaveComplete -= new DatabaseIOEventHandler(Callback_SaveComplete);
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Callback_DocumentToBeDestroyed" + '\n' + "InnerException : " + exception.InnerException);
            }
        }

        void Callback_SaveComplete(System.Object sender, DatabaseIOEventArgs e)
        {
            try
            {
                WriteToAutocadLog(e.FileName ?? "");
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Callback_SaveComplete" + '\n' + "InnerException : " + exception.InnerException);
            }
        }

        void Callback_DocumentActivated(System.Object sender, DocumentCollectionEventArgs e)
        {
            try
            {
                if (e.Document != null)
                {
                    WriteToAutocadLog(e.Document?.Name ?? "");
                }
                else if (e.Document?.Window != null)
                {
                    WriteToAutocadLog(e.Document?.Window?.Text ?? "");
                }
                else
                {
                    WriteToAutocadLog("");
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Callback_DocumentActivated" + '\n' + "InnerException : " + exception.InnerException);
            }
        }

        public static void WriteToAutocadLog(string Message)
        {
            try
            {
                if (!Directory.Exists(TORRIDORDataDirectory))
                {
                    Directory.CreateDirectory(TORRIDORDataDirectory);
                }
                File.WriteAllLines(Path.Combine(TORRIDORDataDirectory, "autocad.log"), new List<string>{Message});
            }
            catch (Exception e)
            {
                Log.Error(e, "WriteToAutocadLog" + '\n' + "InnerException : " + e.InnerException);
            }
        }
    }
}
