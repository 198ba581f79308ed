using Autodesk.AutoCAD.ApplicationServices;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.DatabaseServices;
using AcadInterop = Autodesk.AutoCAD.Interop;
using Serilog;
using System;

namespace AutocadLibrary
{
    internal partial class AcadClass
    {
        private void Do()
        {
            try
            {
                documentCollection.DocumentCreated += new DocumentCollectionEventHandler(Callback_DocumentCreated);
                documentCollection.DocumentToBeDestroyed += new DocumentCollectionEventHandler(Callback_DocumentToBeDestroyed);
                documentCollection.DocumentActivated += new DocumentCollectionEventHandler(Callback_DocumentActivated);
                foreach (Document document in documentCollection)
                {
                    document.Database.SaveComplete += new DatabaseIOEventHandler(Callback_SaveComplete);
                }
                acadInteropApp = (AcadInterop.AcadApplication)AcadApp.AcadApplication;
                acadInteropApp.AppActivate += AcadInteropApp_AppActivate;
            }
            catch (Exception e)
            {
                Log.Error(e, "Do" + '\n' + "InnerException : " + e.InnerException);
            }
        }

        private void Undo()
        {
            try
            {
                documentCollection.DocumentCreated -= new DocumentCollectionEventHandler(Callback_DocumentCreated);
                documentCollection.DocumentToBeDestroyed -= new DocumentCollectionEventHandler(Callback_DocumentToBeDestroyed);
                documentCollection.DocumentActivated -= new DocumentCollectionEventHandler(Callback_DocumentActivated);
                foreach (Document document in documentCollection)
                {
                    document.Database.SaveComplete -= new DatabaseIOEventHandler(Callback_SaveComplete);
                }
                if (acadInteropApp != null)
                {
                    acadInteropApp.AppActivate -= AcadInteropApp_AppActivate;
                    acadInteropApp = null;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Undo" + '\n' + "InnerException : " + e.InnerException);
            }
        }
    }
}
