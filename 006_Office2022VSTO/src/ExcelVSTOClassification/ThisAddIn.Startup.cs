using System;

namespace ExcelVSTOClassification
{
    public sealed partial class ThisAddIn
    {
        /// <summary>
        /// On Excel loading: hooks the workbook events and the ribbon's load to their handlers.
        /// </summary>
        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            Application.NewWorkbook += Workbook_NewWorkbook;
            Application.WorkbookOpen += Application_WorkbookOpen;
            Application.WindowActivate += Application_WindowActivate;
            Application.WorkbookAfterSave += Application_WorkbookAfterSave;
            Application.WorkbookBeforeSave += Application_WorkbookBeforeSave;
            Globals.Ribbons.Classification.Load += Classification_Load;
        }
    }
}
