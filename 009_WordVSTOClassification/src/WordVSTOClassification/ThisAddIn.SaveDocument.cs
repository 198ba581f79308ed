using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Word;
using Serilog;
using SyriZo;
using static SyriZo.Constants;
using static SyriZo.CommonService;

namespace WordVSTOClassification
{
    public partial class ThisAddIn
    {
        /// <summary>
        /// Save document at classified path: asks to replace or rename when the name is taken there
        /// </summary>
        /// <param name="pathFromClassification"></param>
        /// <param name="docName"></param>
        /// <param name="Doc"></param>
        /// <param name="pathFromDocument"></param>
        /// <param name="finalXMLValue"></param>
        private void SaveDocument(string pathFromClassification, string docName, Document Doc, string pathFromDocument, XMLValue finalXMLValue)
        {
            try
            {
                string fullPath = Path.Combine(pathFromClassification, docName);
                if (fullPath.Length >= 260)
                {
                    ToastNotificationTask("Failed to save as file path including name is greater than 259 chars.");
                    return;
                }
                if (File.Exists(fullPath) && pathFromDocument != pathFromClassification)
                {
                    if (MessageBox.Show("There is already a file with the same name in this location. Do you want to replace it?", "Velveza", MessageBoxButtons.YesNo, MessageBoxIcon.Question).Equals(DialogResult.Yes))
                    {
                        if (IsFileinUse(new FileInfo(fullPath)))
                        {
                            try
                            {
                                object saveOption = WdSaveOptions.wdDoNotSaveChanges;
                                Application.Documents[docName].Close(ref saveOption, ref missing, ref missing);
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex, "ThisAddIn : File is in use. Document.Close" + "\nStackTrace : " + ex.StackTrace);
                            }
                        }
                    }
                    else
                    {
                        using (NewDocumentNameDialog reName = new NewDocumentNameDialog(docName) { Text = "Rename File", TopLevel = true })
                        {
                            reName.ChangeTextOfButton();
                            if (reName.ShowDialog() == DialogResult.OK)
                            {
                                docName = GetSafeFilename(reName.FileName) + (Path.HasExtension(reName.FileName) && supportedFormat.Contains(Path.GetExtension(reName.FileName), StringComparer.OrdinalIgnoreCase) ? "" : ".docx");
                                SaveDocument(pathFromClassification, docName, Doc, pathFromDocument, finalXMLValue);
                                return;
                            }
                        }
                        int i = 1;
                        while (File.Exists(fullPath))
                        {
                            fullPath = Path.Combine(pathFromClassification, $"{Path.GetFileNameWithoutExtension(docName)}({i++}){Path.GetExtension(docName)}");
                        }
                    }
                }
                if (UpdateXML(finalXMLValue, Doc))
                {
                    Doc.SaveAs2(fullPath);
                    ToastNotification("Document is saved at classified path successfully.", 3000);
                }
            }
            catch (Exception ex)
            {
                BugsnagHelper.NotifyAsync(ex, Bugsnag.Severity.Warning);
                Log.Error(ex, "ThisAddIn : SaveDocument" + "\nStackTrace : " + ex.StackTrace);
            }
            finally
            {
                ActiveWindowDoc = Doc?.FullName;
            }
        }
    }
}
