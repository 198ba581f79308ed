using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Bugsnag;
using SyriZo;
using SyriZo.Helper;
using Microsoft.Office.Interop.Excel;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Serilog;
using Constants = SyriZo.Constants;
using Window = Microsoft.Office.Interop.Excel.Window;
using Workbook = Microsoft.Office.Interop.Excel.Workbook;

namespace ExcelVSTOClassification
{
    [StartupObject(0)]
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public sealed partial class ThisAddIn : AddInBase
    {
        #region Variables

        private static string ActiveWindowWbook = null;
        List<string> supportedFormat = new List<string> { ".xlsx", ".xlsm", ".xlsb", ".xls", ".csv", ".xml", ".mht", ".mhtml", ".htm", ".html", ".xltx", ".xltm", ".xlt", ".txt", ".prn", ".dif", ".slk", ".xlam", ".xla", ".pdf", ".xps", ".ods" };
        public static IDataService dataServiceObj = DataServiceHelper.GetDataService();
        private bool isSave;

        #endregion Variables

        #region Event handlers

        private void Classification_Load(object sender, RibbonUIEventArgs e)
        {
            try
            {
                if (Application.Workbooks.Count > 0)
                {
                    var xmlValue = this.GetCustomXmlPartByNamespace<XMLValue>(Application.ActiveWorkbook);
                    Globals.Ribbons.Classification.ClassificationText = dataServiceObj.GetClassificationTextFromClassificationIdNew(xmlValue?.TerminalNodeId);
                    if (!Application.ActiveWorkbook.Path.StartsWith(CommonService.InternetCache, StringComparison.InvariantCultureIgnoreCase))
                    {
                        ActiveWindowWbook = Application.ActiveWorkbook.FullName;
                        UpdateClassificationFromMetadata(Application.ActiveWorkbook);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn : ClassificationRibbon_Load" + "\nStackTrace : " + ex.StackTrace);
            }
        }

        private void Workbook_NewWorkbook(Workbook wBook)
        {
            if (!Globals.Ribbons.Classification.ClassifyButton.Enabled && Globals.ThisAddIn.Application.Workbooks.Count > 0)
            {
                Globals.Ribbons.Classification.ClassifyButton.Enabled = true;
            }

            Globals.Ribbons.Classification.UpdateClassification(true, wBook);
        }

        private void Application_WorkbookOpen(Workbook wBook)
        {
            if (!Globals.Ribbons.Classification.ClassifyButton.Enabled && Globals.ThisAddIn.Application.Workbooks.Count > 0)
            {
                Globals.Ribbons.Classification.ClassifyButton.Enabled = true;
            }
        }

        private void Application_WindowActivate(Workbook wBook, Window Wn)
        {
            try
            {
                if (ActiveWindowWbook != Application.ActiveWorkbook?.FullName)
                {
                    var xmlValue = this.GetCustomXmlPartByNamespace<XMLValue>(wBook);
                    Globals.Ribbons.Classification.ClassificationText = dataServiceObj.GetClassificationTextFromClassificationIdNew(xmlValue?.TerminalNodeId);

                    ActiveWindowWbook = Application.ActiveWorkbook?.FullName;
                    if (!Application.ActiveWorkbook.Path.StartsWith(CommonService.InternetCache, StringComparison.InvariantCultureIgnoreCase))
                    {
                        UpdateClassificationFromMetadata(Application.ActiveWorkbook);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn : Application_WindowActivate");
            }
        }

        private void Application_WorkbookAfterSave(Workbook wBook, bool Success)
        {
            AfterSave(wBook);
        }

        private void Application_WorkbookBeforeSave(Workbook wBook, bool saveAsUI, ref bool cancel)
        {
            try
            {
                if (isSave == true)
                {
                    return;
                }
                var basePath = Constants.DocumentDefaultPathOrDropboxPath.Value;
                if (!Directory.Exists(basePath))
                {
                    Constants.ToastNotification($"Failed to save, {basePath} inaccessible", 3000);
                    cancel = true;
                    return;
                }
                var xmlValue = this.GetCustomXmlPartByNamespace<XMLValue>(wBook);
                if (xmlValue == null || xmlValue.TerminalNodeId == null || dataServiceObj.GetClassificationTextFromClassificationIdNew(xmlValue?.TerminalNodeId) == null)
                {
                    var cIdDB = dataServiceObj.GetClassificationIdOfDocFromPathNew(wBook?.Path);
                    if (cIdDB == 0)
                    {
                        cancel = true;
                        wBook.Activate();
                        Globals.Ribbons.Classification.UpdateClassification(false, wBook);
                    }
                    else
                    {
                        var newXmlValue = new XMLValue(cIdDB);
                        wBook.CustomXMLParts.Add(Constants.SerializeObject(newXmlValue));
                        wBook.Save();
                    }
                }
                else
                {
                    var xmlTId = xmlValue?.TerminalNodeId;
                    if (xmlTId == 0)
                    {
                        throw new Exception("New Exception : TerminalNode == 0");
                    }
                    if (AssignedMattersClass.AssignedMattersList != null)
                    {
                        if (!AssignedMattersClass.AssignedMattersList.Contains((int)xmlTId))
                        {
                            var xmlParts = wBook.CustomXMLParts.SelectByNamespace(Constants.XMLNameSpace);
                            if (xmlParts != null && xmlParts.Count > 0)
                            {
                                var cnt = xmlParts.Count;
                                for (int index = 1; index <= cnt; ++index)
                                {
                                    try
                                    {
                                        xmlParts[1].Delete();
                                    }
                                    catch { }
                                }
                            }

                            if (!wBook.Path.StartsWith(CommonService.InternetCache, StringComparison.InvariantCultureIgnoreCase))
                            {
                                wBook.Save();
                            }
                            else
                            {
                                cancel = true;
                                Globals.Ribbons.Classification.UpdateClassification(false, wBook);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BugsnagHelper.NotifyAsync(ex, Severity.Warning);
                Log.Error(ex, "ThisAddIn : Application_WorkbookBeforeSave" + "\nStackTrace : " + ex.StackTrace);
                return;
            }
            finally
            {
                isSave = false;
            }
        }

        #endregion Event handlers

        #region Methods

        public void AfterSave(Workbook wBook, XMLValue newXMLValue = null)
        {
            StringBuilder log = new StringBuilder();
            try
            {
                log.Append("AfterSave : Name : " + wBook.Name);
                bool classificationChanged = false;
                var basePath = Constants.DocumentDefaultPathOrDropboxPath.Value;
                log.Append("\nbasePath : " + basePath);
                if (string.IsNullOrEmpty(basePath))
                {
                    wBook.Activate();
                    SendKeys.Send("{ESC}");
                    var wBookToClose = Application.ActiveWorkbook;
                    new Thread(() =>
                    {
                        Constants.ToastNotification("Closing Workbook.", 3000);
                        Thread.Sleep(3000);
                        wBookToClose.Close(missing, missing, missing);
                    }).Start();

                    return;
                }

                if (!Directory.Exists(Directory.GetParent(basePath)?.FullName))
                {
                    Constants.ToastNotification($"Failed to save, {basePath} inaccessible", 3000);
                    return;
                }

                var xmlValue = this.GetCustomXmlPartByNamespace<XMLValue>(wBook);
                var finalXMLValue = newXMLValue != null ? newXMLValue : xmlValue;
                var finalClassification = dataServiceObj.GetClassificationTextFromClassificationIdNew(finalXMLValue?.TerminalNodeId);

                log.Append("\nClassification : " + finalClassification);
                if (string.IsNullOrEmpty(finalClassification))
                {
                    throw new Exception("New Exception : finalClassification empty");
                }

                var wBookName = wBook.Name;
                if (newXMLValue != null && xmlValue != null && newXMLValue.TerminalNodeId > 0 && xmlValue.TerminalNodeId > 0)
                {
                    if (!xmlValue.Equals(newXMLValue))
                    {
                        classificationChanged = true;
                    }
                }
                log.Append("\nClassificationChanged : " + classificationChanged.ToString());

                var pathFromWorkbook = wBook.Path.GetSafePath();
                if (string.IsNullOrEmpty(pathFromWorkbook) | classificationChanged == true)
                {
                    using (NewDocumentNameDialog nameDialog = new NewDocumentNameDialog(wBookName))
                    {
                        nameDialog.TopLevel = true;
                        NativeWindow win = new NativeWindow();
                        //Attach this object to a new window.
                        win.AssignHandle(Process.GetCurrentProcess().MainWindowHandle);
                        var result = nameDialog.ShowDialog(win);
                        win.ReleaseHandle();
                        if (result == DialogResult.OK)
                        {
                            if (Path.HasExtension(nameDialog.FileName) && supportedFormat.Contains(Path.GetExtension(nameDialog.FileName), StringComparer.OrdinalIgnoreCase))
                            {
                                wBookName = nameDialog.FileName.GetSafeFilename();
                            }
                            else
                            {
                                wBookName = $"{nameDialog.FileName.GetSafeFilename()}.xlsx";
                            }
                        }
                        else
                        {
                            if (!classificationChanged && wBook.Saved == true)
                            {
                                wBook.Activate();
                                SendKeys.Send("{ESC}");
                                var wBookToClose = Application.ActiveWorkbook;
                                new Thread(() =>
                                {
                                    Constants.ToastNotification("Closing Workbook.", 3000);
                                    Thread.Sleep(3000);
                                    wBookToClose.Close(missing, missing, missing);
                                }).Start();
                            }

                            return;
                        }
                    }
                }

                var pathFromClassification = Path.Combine(basePath, finalClassification).GetSafePath();
                log.Append($"\npathFromWorkbook : {pathFromWorkbook} pathFromClassification : {pathFromClassification}\n");
                if (!$"{pathFromWorkbook}{Path.DirectorySeparatorChar}".StartsWith($"{pathFromClassification}{Path.DirectorySeparatorChar}", StringComparison.InvariantCultureIgnoreCase))
                {
                    var cIdFromPath = dataServiceObj.GetClassificationIdOfDocFromPathNew(pathFromWorkbook);
                    var cIdFromMetadata = (int)finalXMLValue?.TerminalNodeId;

                    if (!classificationChanged)
                    {
                        if (cIdFromPath > 0 && cIdFromMetadata > 0)
                        {
                            pathFromClassification = pathFromWorkbook;
                            finalXMLValue = new XMLValue(cIdFromPath);
                        }
                        if (cIdFromPath > 0 && cIdFromMetadata == 0)
                        {
                            pathFromClassification = pathFromWorkbook;
                            finalXMLValue = new XMLValue(cIdFromPath);
                        }
                    }

                    var pathOrDropBox = Constants.DocumentDefaultPathOrDropboxPath;
                    if (!pathOrDropBox.Key && !Directory.Exists(pathFromClassification))
                    {
                        Directory.CreateDirectory(pathFromClassification);
                    }

                    if (Directory.Exists(pathFromClassification))
                    {
                        if (!Application.Ready)
                        {
                            new Thread(() =>
                            {
                                while (!Application.Ready) { }
                                Application.DisplayAlerts = false;
                                SaveWorkbook(pathFromClassification, wBookName, wBook, pathFromWorkbook, finalXMLValue, classificationChanged);
                            }).Start();
                        }
                        else
                        {
                            Application.DisplayAlerts = false;
                            SaveWorkbook(pathFromClassification, wBookName, wBook, pathFromWorkbook, finalXMLValue, classificationChanged);
                        }
                    }
                    else
                    {
                        log.Append("\nFailed to save: Classified path doesn't exists.");
                        Constants.ToastNotification("Failed to save: Classified path doesn't exists.", 3000);
                    }
                }
                else
                {
                    if (newXMLValue != null && newXMLValue.TaskId != null && xmlValue != null && xmlValue.TaskId != null && xmlValue?.TaskId != newXMLValue?.TaskId)
                    {
                        UpdateXML(newXMLValue, wBook);
                    }
                    else
                    {
                        if (newXMLValue != null && newXMLValue.SubTaskId != null && xmlValue != null && xmlValue.SubTaskId != null && xmlValue?.SubTaskId != newXMLValue?.SubTaskId)
                        {
                            UpdateXML(newXMLValue, wBook);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BugsnagHelper.NotifyAsync(ex, Severity.Warning);
                Log.Error(ex, "ThisAddIn : AfterSave" + "\nStackTrace : " + ex.StackTrace + "\nInnerException : " + ex.InnerException);
                return;
            }
            finally
            {
                Log.Information(Convert.ToString(log));
            }
        }

        private void SaveWorkbook(string pathFromClassification, string wBookName, Workbook wBook, string pathFromWorkbook, XMLValue finalXMLValue = null, bool classificationChanged = false)
        {
            var wBookPath = "";
            try
            {
                if (IsFileInUseWithName(wBookName) && Application.Workbooks[wBookName] != Application.ActiveWorkbook)
                {
                    MessageBox.Show("You cannot save this workbook with the same name as another open workbook. Choose a different name, or close the other workbook before saving.", "Microsoft Excel", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (!classificationChanged && wBook.Saved == true)
                    {
                        wBook.Activate();
                        SendKeys.Send("{ESC}");
                        var wBookToClose = Application.ActiveWorkbook;
                        new Thread(() =>
                        {
                            Constants.ToastNotification("Closing Workbook.", 3000);
                            Thread.Sleep(3000);
                            wBookToClose.Close(missing, missing, missing);
                        }).Start();
                    }
                    return;
                }

                if (Path.Combine(pathFromClassification, wBookName)?.Length < 219)
                {
                    if (File.Exists(Path.Combine(pathFromClassification, wBookName)) && pathFromWorkbook != pathFromClassification)
                    {
                        NativeWindow win = new NativeWindow();
                        win.AssignHandle(new IntPtr(wBook.Application.Hwnd));
                        try
                        {
                            if (MessageBox.Show(win, "There is already a file with the same name in this location. Do you want to replace it?", "Velveza", MessageBoxButtons.YesNo, MessageBoxIcon.Question).Equals(DialogResult.Yes))
                            {
                                FileInfo f_info = new FileInfo(Path.Combine(pathFromClassification, wBookName));
                                if (IsFileInUseWithSamePath(f_info))
                                {
                                    Application.Workbooks[wBookName].Activate();
                                    SendKeys.Send("{ESC}");
                                    Constants.ToastNotification("Closing Workbook.", 3000);
                                    Application.Workbooks[wBookName].Close(missing, missing, missing);
                                }

                                if (UpdateXML(finalXMLValue, wBook))
                                {
                                    wBookPath = Path.Combine(pathFromClassification, wBookName);
                                    if (Path.GetExtension(wBookPath).Equals(".xlsb", StringComparison.OrdinalIgnoreCase))
                                    {
                                        wBook.SaveAs(wBookPath, XlFileFormat.xlExcel12, missing, missing, missing, missing, XlSaveAsAccessMode.xlNoChange, missing, missing, missing, missing, missing);
                                    }
                                    else
                                    {
                                        wBook.SaveAs(wBookPath, missing, missing, missing, missing, missing, XlSaveAsAccessMode.xlNoChange, missing, missing, missing, missing, missing);
                                    }
                                    Application.RecentFiles.Add(wBookPath);
                                    MessageBox.Show(win, "Document is saved as " + wBookPath, "Velveza");
                                }
                            }
                            else
                            {
                                using (NewDocumentNameDialog nameDialog = new NewDocumentNameDialog(wBookName))
                                {
                                    nameDialog.Text = "Rename File";
                                    nameDialog.TopLevel = true;
                                    nameDialog.ChangeTextOfButton();
                                    if (nameDialog.ShowDialog() == DialogResult.OK)
                                    {
                                        if (Path.HasExtension(nameDialog.FileName) && supportedFormat.Contains(Path.GetExtension(nameDialog.FileName), StringComparer.OrdinalIgnoreCase))
                                        {
                                            wBookName = nameDialog.FileName.GetSafeFilename();
                                        }
                                        else
                                        {
                                            wBookName = $"{nameDialog.FileName.GetSafeFilename()}.xlsx";
                                        }
                                        if (!Application.Ready)
                                        {
                                            new Thread(() =>
                                            {
                                                while (!Application.Ready) { }
                                                SaveWorkbook(pathFromClassification, wBookName, wBook, pathFromWorkbook, finalXMLValue, classificationChanged);
                                            }).Start();
                                        }
                                        else
                                        {
                                            SaveWorkbook(pathFromClassification, wBookName, wBook, pathFromWorkbook, finalXMLValue, classificationChanged);
                                        }
                                    }
                                    else
                                    {
                                        int i = 1;
                                        string filenameWithoutExtension = Path.GetFileNameWithoutExtension(Path.Combine(pathFromClassification, wBookName));
                                        string extension = Path.GetExtension(Path.Combine(pathFromClassification, wBookName));
                                        string directory = Path.GetDirectoryName(Path.Combine(pathFromClassification, wBookName));
                                        string wBookPathTemp = Path.Combine(pathFromClassification, wBookName);
                                        while (File.Exists(wBookPathTemp))
                                        {
                                            string tempFileName = string.Format("{0}({1})", filenameWithoutExtension, i++);
                                            wBookPathTemp = Path.Combine(directory, tempFileName + extension);
                                        }

                                        if (UpdateXML(finalXMLValue, wBook))
                                        {
                                            wBookPath = wBookPathTemp;
                                            if (Path.GetExtension(wBookPath).Equals(".xlsb", StringComparison.OrdinalIgnoreCase))
                                            {
                                                wBook.SaveAs(wBookPath, XlFileFormat.xlExcel12, missing, missing, missing, missing, XlSaveAsAccessMode.xlNoChange, missing, missing, missing, missing, missing);
                                            }
                                            else
                                            {
                                                wBook.SaveAs(wBookPath, missing, missing, missing, missing, missing, XlSaveAsAccessMode.xlNoChange, missing, missing, missing, missing, missing);
                                            }
                                            Application.RecentFiles.Add(wBookPathTemp);
                                            MessageBox.Show(win, "Document is saved as " + wBookPathTemp, "Velveza");
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            win.ReleaseHandle();
                        }
                    }
                    else
                    {
                        if (UpdateXML(finalXMLValue, wBook))
                        {
                            wBookPath = Path.Combine(pathFromClassification, wBookName);
                            if (Path.GetExtension(wBookPath).Equals(".xlsb", StringComparison.OrdinalIgnoreCase))
                            {
                                wBook.SaveAs(wBookPath, XlFileFormat.xlExcel12, missing, missing, missing, missing, XlSaveAsAccessMode.xlNoChange, missing, missing, missing, missing, missing);
                            }
                            else
                            {
                                wBook.SaveAs(wBookPath, missing, missing, missing, missing, missing, XlSaveAsAccessMode.xlNoChange, missing, missing, missing, missing, missing);
                            }
                            SendKeys.Send("{ESC}");
                            Application.RecentFiles.Add(wBookPath);
                            Constants.ToastNotificationTask("Document is saved at classified path successfully.");
                        }
                    }
                }
                else
                {
                    Constants.ToastNotificationTask("Failed to save as file path including name is greater than 218 chars.");
                }

                ActiveWindowWbook = !string.IsNullOrEmpty(wBookPath) ? wBookPath : ActiveWindowWbook;
            }
            catch (Exception ex)
            {
                BugsnagHelper.NotifyAsync(ex, Severity.Warning);
                Log.Error(ex, "ThisAddIn : SaveWorkbook" + "\nwBookName : " + Path.Combine(pathFromClassification, wBookName) + "\nStackTrace : " + ex.StackTrace + "\nInnerException : " + ex.InnerException);
                return;
            }
            finally
            {
                try
                {
                    if (Application.DisplayAlerts == false)
                    {
                        if (!Application.Ready)
                        {
                            new Thread(() =>
                            {
                                while (!Application.Ready) { }
                                Application.DisplayAlerts = true;
                            }).Start();
                        }
                        else
                        {
                            Application.DisplayAlerts = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    BugsnagHelper.NotifyAsync(ex, Severity.Warning);
                    Log.Error(ex, "ThisAddIn: SaveWorkbook : Finally\nInnerException : " + ex.InnerException);
                }
            }
        }

        private bool IsFileInUseWithSamePath(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }
            }
            return false;
        }

        private bool IsFileInUseWithName(string wBook)
        {
            bool resultVal = true;
            try
            {
                _ = Application.Workbooks[wBook];
            }
            catch (Exception)
            {
                resultVal = false;
            }
            return resultVal;
        }

        private void UpdateClassificationFromMetadata(Workbook wBook)
        {
            try
            {
                var xmlValue = this.GetCustomXmlPartByNamespace<XMLValue>(wBook);
                if (xmlValue != null && xmlValue.TerminalNodeId == null && xmlValue?.GCMID != null)
                {
                    var classifications = xmlValue.GCMID.Split('-');
                    if (classifications.Count() != 3)
                    {
                        throw new Exception("New Exception : classifications.Count() != 3");
                    }
                    else
                    {
                        xmlValue.TerminalNodeId = int.Parse(classifications[2]);
                        UpdateXML(xmlValue, wBook);
                    }
                }
                if (xmlValue != null && xmlValue?.TerminalNodeId != null)
                {
                    if (AssignedMattersClass.AssignedMattersList != null)
                    {
                        if (AssignedMattersClass.AssignedMattersList.Contains((int)xmlValue.TerminalNodeId))
                        {
                            ClassifyWorkbook(wBook, xmlValue?.TerminalNodeId);

                            return;
                        }
                    }

                    var xmlParts = wBook.CustomXMLParts.SelectByNamespace(Constants.XMLNameSpace);
                    if (xmlParts != null && xmlParts.Count > 0)
                    {
                        var cnt = xmlParts.Count;
                        for (int index = 1; index <= cnt; ++index)
                        {
                            try
                            {
                                xmlParts[1].Delete();
                            }
                            catch { }
                        }
                    }

                    isSave = true;
                    wBook.Save();
                    ClassifyWorkbook(wBook);
                }
                else
                {
                    ClassifyWorkbook(wBook);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn: UpdateClassificationFromMetadata" + "\nStackTrace : " + ex.StackTrace + "\nInnerException : " + ex.InnerException);
            }
        }

        private bool ClassifyWorkbook(Workbook wBook, int? oldClassification = null)
        {
            try
            {
                var pathFromWBook = wBook.Path.GetSafePath();
                var classificationId = dataServiceObj.GetClassificationIdOfDocFromPathNew(pathFromWBook);
                if (classificationId > 0 && (oldClassification == null || (oldClassification > 0 && classificationId != oldClassification)))
                {
                    XMLValue xmlValue = new XMLValue(classificationId);
                    if (xmlValue != null && xmlValue?.TerminalNodeId != null)
                    {
                        var xmlParts = wBook.CustomXMLParts.SelectByNamespace(Constants.XMLNameSpace);
                        if (xmlParts != null && xmlParts.Count > 0)
                        {
                            var cnt = xmlParts.Count;
                            for (int index = 1; index <= cnt; ++index)
                            {
                                try
                                {
                                    xmlParts[1].Delete();
                                }
                                catch { }
                            }
                        }

                        wBook.CustomXMLParts.Add(Constants.SerializeObject(xmlValue));
                        wBook.Save();
                        Constants.ToastNotification("Document auto-classified successfully.", 3000);
                        Globals.Ribbons.Classification.ClassificationText = dataServiceObj.GetClassificationTextFromClassificationIdNew(classificationId);
                    }
                    else
                    {
                        Globals.Ribbons.Classification.ClassificationText = "";
                    }
                }
                else if (classificationId == 0 && oldClassification.GetValueOrDefault() == 0)
                {
                    if (!string.IsNullOrEmpty(pathFromWBook))
                    {
                        Globals.Ribbons.Classification.UpdateClassification(false, wBook);
                    }
                }
                else if (classificationId == 0 && oldClassification > 0 && !string.IsNullOrEmpty(pathFromWBook))
                {
                    var classify = dataServiceObj.GetClassificationTextFromClassificationIdNew(oldClassification);

                    var basePath = Constants.DocumentDefaultPathOrDropboxPath.Value;
                    var newWBookPath = Path.Combine(basePath, classify);

                    NativeWindow win = new NativeWindow();
                    //Attach this object to a new window.
                    win.AssignHandle(new IntPtr(wBook.Application.Hwnd));
                    try
                    {
                        var result = MessageBox.Show(win, "Do you wish to save document at " + newWBookPath + "?", "Velveza", MessageBoxButtons.YesNo);
                        if (result.Equals(DialogResult.No))
                        {
                            var xmlParts = wBook.CustomXMLParts.SelectByNamespace(Constants.XMLNameSpace);
                            if (xmlParts != null && xmlParts.Count > 0)
                            {
                                var cnt = xmlParts.Count;
                                for (int index = 1; index <= cnt; ++index)
                                {
                                    try
                                    {
                                        xmlParts[1].Delete();
                                    }
                                    catch { }
                                }
                            }

                            isSave = true;
                            wBook.Save();
                            Globals.Ribbons.Classification.ClassificationText = "";
                            Globals.Ribbons.Classification.UpdateClassification(false, wBook);
                        }
                        else
                        {
                            if (!Application.Ready)
                            {
                                new Thread(() =>
                                {
                                    while (!Application.Ready) { }
                                    Application.DisplayAlerts = false;
                                    SaveWorkbook(newWBookPath, wBook.Name, wBook, pathFromWBook);
                                }).Start();
                            }
                            else
                            {
                                Application.DisplayAlerts = false;
                                SaveWorkbook(newWBookPath, wBook.Name, wBook, pathFromWBook);
                            }
                        }
                    }
                    finally
                    {
                        win.ReleaseHandle();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                BugsnagHelper.NotifyAsync(ex, Severity.Warning);
                Log.Error(ex, "ThisAddIn : ClassifyWorkbook" + "\nStackTrace : " + ex.StackTrace + "\nInnerException : " + ex.InnerException);
                return false;
            }
        }

        private bool UpdateXML(XMLValue value, Workbook wBook)
        {
            try
            {
                if (value != null)
                {
                    var xmlParts = wBook.CustomXMLParts.SelectByNamespace(Constants.XMLNameSpace);
                    if (xmlParts != null && xmlParts.Count > 0)
                    {
                        var cnt = xmlParts.Count;
                        for (int index = 1; index <= cnt; ++index)
                        {
                            try
                            {
                                xmlParts[1].Delete();
                            }
                            catch { }
                        }
                    }

                    wBook.CustomXMLParts.Add(Constants.SerializeObject(value));
                    Globals.Ribbons.Classification.ClassificationText = dataServiceObj.GetClassificationTextFromClassificationIdNew(value?.TerminalNodeId);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn : UpdateXML" + "\nStackTrace : " + ex.StackTrace + "\nInnerException : " + ex.InnerException);
                return false;
            }
        }

        public T GetCustomXmlPartByNamespace<T>(Workbook wBook)
        {
            try
            {
                var xmlParts = wBook.CustomXMLParts.SelectByNamespace(Constants.XMLNameSpace);
                if (xmlParts == null)
                {
                    return default;
                }
                else if (xmlParts.Count == 0)
                {
                    return default;
                }
                else if (xmlParts.Count > 1)
                {
                    var cnt = xmlParts.Count;
                    for (int index = 1; index <= cnt - 1; ++index)
                    {
                        try
                        {
                            xmlParts[1].Delete();
                        }
                        catch { }
                    }
                }

                var xml = xmlParts[1].XML;
                if (string.IsNullOrEmpty(xml))
                {
                    return default;
                }
                else
                {
                    T xmlValue = default;
                    try
                    {
                        // Create the TextReader and XmlSerializer objects.
                        var xmlReader = new StringReader(xml);
                        XmlSerializer xmlRSerializer = new XmlSerializer(typeof(T), Constants.XMLNameSpace);
                        // Deserialize the contents of this stream.
                        xmlValue = (T)xmlRSerializer.Deserialize(xmlReader);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "ThisAddIn : GetCustomXmlPartByNamespace, Deserialize from XML into the data structure" + "\nStackTrace : " + ex.StackTrace);
                    }

                    return xmlValue;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn : GetCustomXmlPartByNamespace" + "\nStackTrace : " + ex.StackTrace);
                return default;
            }
        }

        #endregion Methods

        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(this.ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(this.ThisAddIn_Shutdown);
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            GC.Collect();

            Log.Information("Log.CloseAndFlush");
            Log.CloseAndFlush();
        }

        #region VSTO generated code

        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        private object missing = Type.Missing;

        [DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public ThisAddIn(Microsoft.Office.Tools.Excel.ApplicationFactory factory, IServiceProvider serviceProvider) : base(factory, serviceProvider, "AddIn", "ThisAddIn")
        {
            Globals.Factory = factory;
        }

        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void Initialize()
        {
            base.Initialize();
            this.Application = this.GetHostItem<Microsoft.Office.Interop.Excel.Application>(typeof(Microsoft.Office.Interop.Excel.Application), "Application");
            Globals.ThisAddIn = this;
            System.Windows.Forms.Application.EnableVisualStyles();
            InitializeCachedData();
            this.InitializeControls();
            this.InitializeComponents();
            this.InitializeData();
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void FinishInitialization()
        {
            this.InternalStartup();
            this.OnStartup();
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void InitializeDataBindings()
        {
            this.BeginInitialization();
            this.BindToData();
            this.EndInitialization();
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeCachedData()
        {
            if ((this.DataHost == null))
            {
                return;
            }
            if (this.DataHost.IsCacheInitialized)
            {
                this.DataHost.FillCachedData(this);
            }
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeData()
        {
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void BindToData()
        {
        }

        [DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool NeedsFill(string MemberName)
        {
            return this.DataHost.NeedsFill(this, MemberName);
        }

        [DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StartCaching(string MemberName)
        {
            this.DataHost.StartCaching(this, MemberName);
        }

        [DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private void StopCaching(string MemberName)
        {
            this.DataHost.StopCaching(this, MemberName);
        }

        [DebuggerNonUserCode()]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        private bool IsCached(string MemberName)
        {
            return this.DataHost.IsCached(this, MemberName);
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void BeginInitialization()
        {
            this.BeginInit();
            this.CustomTaskPanes.BeginInit();
            this.VstoSmartTags.BeginInit();
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void EndInitialization()
        {
            this.VstoSmartTags.EndInit();
            this.CustomTaskPanes.EndInit();
            this.EndInit();
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeControls()
        {
            this.CustomTaskPanes = Globals.Factory.CreateCustomTaskPaneCollection(null, null, "CustomTaskPanes", "CustomTaskPanes", this);
            this.VstoSmartTags = Globals.Factory.CreateSmartTagCollection(null, null, "VstoSmartTags", "VstoSmartTags", this);
        }

        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private void InitializeComponents()
        {
        }

        internal CustomTaskPaneCollection CustomTaskPanes;

        internal SmartTagCollection VstoSmartTags;

        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        internal Microsoft.Office.Interop.Excel.Application Application;

        [DebuggerNonUserCode()]
        [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        protected override void OnShutdown()
        {
            VstoSmartTags.Dispose();
            CustomTaskPanes.Dispose();
            base.OnShutdown();
        }

        #endregion VSTO generated code
    }
}
