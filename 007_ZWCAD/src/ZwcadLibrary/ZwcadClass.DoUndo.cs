using ZwSoft.ZwCAD.ApplicationServices;

namespace ZwcadClassLibrary
{
    internal partial class ZwcadClass
    {
        private void Do()
        {
            try
            {
                documentCollection.DocumentCreated += Callback_DocumentCreated;
                documentCollection.DocumentToBeDestroyed += Callback_DocumentToBeDestroyed;
                documentCollection.DocumentActivated += Callback_DocumentActivated;
                foreach (Document document in documentCollection)
                {
                    document.CommandEnded += Callback_CommandEnded;
                }
                zcadInteropApp = (ZWCAD.ZcadApplication)Application.ZcadApplication;
                zcadInteropApp.AppActivate += ZcadInteropApp_AppActivate;
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, "Do\nInnerException : " + ex.InnerException?.ToString());
            }
        }

        private void Undo()
        {
            try
            {
                documentCollection.DocumentCreated -= Callback_DocumentCreated;
                documentCollection.DocumentToBeDestroyed -= Callback_DocumentToBeDestroyed;
                documentCollection.DocumentActivated -= Callback_DocumentActivated;
                foreach (Document document in documentCollection)
                {
                    document.CommandEnded -= Callback_CommandEnded;
                }
                if (zcadInteropApp != null)
                {
                    zcadInteropApp.AppActivate -= ZcadInteropApp_AppActivate;
                    zcadInteropApp = null;
                }
            }
            catch (System.Exception ex)
            {
                Serilog.Log.Error(ex, "Undo\nInnerException : " + ex.InnerException?.ToString());
            }
        }
    }
}
