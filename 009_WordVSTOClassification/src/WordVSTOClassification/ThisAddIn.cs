/*
 * Keeps each Word document tied to a classification id stored in a custom XML part, and moves a
 * saved document into the folder that its classification maps to. Startup hooks Word's
 * new-document, document-change and before-save events, the after-save events of a save handler,
 * and the ribbon's load. Before a save, the part is read, filled in from the folder path, or
 * removed when its id is not in the assigned list. After a save, a document lying outside its
 * classified folder is handed to SaveDocument with the base path joined to the classification
 * text. All handlers share ActiveWindowDoc, the static data service and the ribbon state, and each
 * logs and swallows its exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools;
using Serilog;
using System.Text;
using System.Xml.Serialization;
using Task = System.Threading.Tasks.Task;
using static SyriZo.Constants;
using static SyriZo.CommonService;
using SyriZo;
using SyriZo.Helper;
using System.Diagnostics;
using System.Windows.Forms;

namespace WordVSTOClassification
{
    public partial class ThisAddIn
    {
        /// <summary>
        /// Compared with 14 when choosing which window owns the file-name dialog: above 14 the
        /// document window is used, otherwise the process main window.
        /// </summary>
        public static int officeVersion;
        /// <summary>
        /// Full name of the last document whose classification was processed: null before any,
        /// empty once no document is open. The save handlers set it before Doc.Activate, so any
        /// change event raised by that activation sees the same name and skips reprocessing.
        /// </summary>
        static string ActiveWindowDoc = null;
        /// <summary>
        /// Extensions accepted from the file-name dialog, matched case-insensitively. A name whose
        /// extension is absent or not listed gets .docx appended.
        /// </summary>
        List<string> supportedFormat = new List<string>
        {
            ".docx",
            ".docm",
            ".doc",
            ".dotx",
            ".dotm",
            ".dot",
            ".pdf",
            ".xps",
            ".mht",
            ".mhtml",
            ".htm",
            ".html",
            ".rtf",
            ".txt",
            ".xml",
            ".odt"
        };

        /// <summary>
        /// Passed for the optional COM arguments of Document.Close.
        /// </summary>
        object missing = System.Type.Missing;
        /// <summary>
        /// One data service shared by every handler, created when the type is first initialized. It
        /// maps classification ids to folder text and folders to ids.
        /// </summary>
        static IDataService dataService = DataServiceHelper.GetDataService();

        /// <summary>
        /// Wires the handlers once the add-in starts. The save handler reports user, plain and auto
        /// saves separately, and the ribbon load runs the first classification pass for a document
        /// that is already open.
        /// </summary>
        async private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            Application.NewDocument += WdEvents2_NewDocument;
            Application.DocumentChange += Application_DocumentChange;
            Application.DocumentBeforeSave += Application_DocumentBeforeSave;
            WordSaveHandler wsh = new WordSaveHandler(Application);
            wsh.AfterUiSaveEvent += wsh_AfterUiSaveEvent;
            wsh.AfterSaveEvent += wsh_AfterSaveEvent;
            wsh.AfterAutoSaveEvent += wsh_AfterAutoSaveEvent;
            Globals.Ribbons.Classification.Load += ClassificationRibbon_Load;
        }

        // Ribbon Load
        private void ClassificationRibbon_Load(object sender, Microsoft.Office.Tools.Ribbon.RibbonUIEventArgs e)
        {
            // Shows the active document's classification text. For an editable document outside
            // the internet cache folder, it records the document as handled and reconciles the
            // stored classification with the folder.
            try
            {
                if (Application.Documents.Count > 0)
                {
                    XMLValue xmlValue = GetCustomXmlPartByNamespace<XMLValue>(Application.ActiveDocument);

                    // A missing part gives a null id, which is still passed to the lookup.
                    Globals.Ribbons.Classification.ClassificationText = dataService.GetClassificationTextFromClassificationIdNew(xmlValue?.TerminalNodeId);
                    if (!Application.ActiveDocument.Path.StartsWith(InternetCache, StringComparison.InvariantCultureIgnoreCase) && !Application.ActiveDocument.ReadOnly)
                    {
                        ActiveWindowDoc = Application.ActiveDocument.FullName;
                        UpdateClassificationFromMetadata(Application.ActiveDocument);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn : ClassificationRibbon_Load" + "\nStackTrace : " + ex.StackTrace);
            }
        }

        // On New document create Enable Classify Button
        private void WdEvents2_NewDocument(Document Doc)
        {
            // Turns the button back on after Application_DocumentChange disabled it when the last
            // document closed.
            if (!Globals.Ribbons.Classification.ClassifyButton.Enabled && Globals.ThisAddIn.Application.Documents.Count > 0)
            {
                Globals.Ribbons.Classification.ClassifyButton.Enabled = true;
            }
            Globals.Ribbons.Classification.UpdateClassification(true, Doc);
        }

        /// <summary>
        /// User-initiated saves lead to the after-save reclassification; isClosed is not consulted.
        /// </summary>
        private void wsh_AfterUiSaveEvent(Document doc, bool isClosed)
        {
            Application_DocumentAfterSave(doc);
        }

        /// <summary>
        /// Plain saves take the same after-save path as user saves.
        /// </summary>
        private void wsh_AfterSaveEvent(Document doc, bool isClosed)
        {
            Application_DocumentAfterSave(doc);
        }

        /// <summary>
        /// Autosaves of documents in the internet cache folder are skipped, so only documents saved
        /// elsewhere are moved or re-tagged.
        /// </summary>
        private void wsh_AfterAutoSaveEvent(Document doc, bool isClosed)
        {
            if (!doc.Path.StartsWith(InternetCache, StringComparison.InvariantCultureIgnoreCase))
            {
                Application_DocumentAfterSave(doc);
            }
        }

        // While create new document or switch between docs disable and re-enable classification and update classification text if any assigned 
        private void Application_DocumentChange()
        {
            // Any exception, including one from a COM call on the active document, is logged and
            // the ribbon is left as it was.
            try
            {
                // With no document open, the classification controls are hidden and the tracked
                // name is cleared. The next document to open then differs from it and is
                // processed.
                if (Globals.ThisAddIn.Application.Documents.Count <= 0)
                {
                    Globals.Ribbons.Classification.ClassifyButton.Enabled = false;
                    Globals.Ribbons.Classification.ClassificationGroup.Visible = false;
                    Globals.Ribbons.Classification.ClassificationClient.Visible = false;
                    Globals.Ribbons.Classification.ClassificationMatter.Visible = false;
                    ActiveWindowDoc = string.Empty;
                }
                else
                {
                    // Runs only when the active document differs from the one last handled. The ?.
                    // operator makes a missing active document compare as null.
                    if (ActiveWindowDoc != Application.ActiveDocument?.FullName)
                    {
                        if (!Globals.Ribbons.Classification.ClassifyButton.Enabled)
                        {
                            Globals.Ribbons.Classification.ClassifyButton.Enabled = true;
                        }

                        XMLValue xmlValue = GetCustomXmlPartByNamespace<XMLValue>(Application?.ActiveDocument);

                        Globals.Ribbons.Classification.ClassificationText = dataService.GetClassificationTextFromClassificationIdNew(xmlValue?.TerminalNodeId);
                        // Cache and read-only documents get their text shown but are not recorded,
                        // so every change event examines them again.
                        if (!Application.ActiveDocument.Path.StartsWith(InternetCache, StringComparison.InvariantCultureIgnoreCase) && !Application.ActiveDocument.ReadOnly)
                        {
                            ActiveWindowDoc = Application.ActiveDocument?.FullName;
                            UpdateClassificationFromMetadata(Application.ActiveDocument);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn : Application_DocumentChange" + "\nStackTrace : " + ex.StackTrace);
            }
        }

        // Classify the document before it saves
        private void Application_DocumentBeforeSave(Document Doc, ref bool SaveAsUI, ref bool Cancel)
        {
            // The COM message filter stays registered for the whole handler and is revoked in
            // finally, including on the early returns.
            MessageFilter.Register();
            try
            {
                // Templates are saved untouched. EndsWith here is case-sensitive, so the match
                // depends on the name's exact casing.
                if (Doc.Name.EndsWith(".dot") || Doc.Name.EndsWith(".dotm"))
                {
                    return;
                }

                //Allow saving document inside cache folder
                if (Doc.ReadOnly && !Doc.Path.StartsWith(InternetCache, StringComparison.InvariantCultureIgnoreCase))
                {
                    // The save goes ahead unchanged; Cancel stays false.
                    return;
                }

                //Check if default path or dropbox path exists
                var defaultPath = DocumentDefaultPathOrDropboxPath.Value;
                // The base folder is also where the after-save step places documents. When it is
                // missing, the save is cancelled and a toast is shown.
                if (!Directory.Exists(defaultPath))
                {
                    ToastNotification(
                        "Failed to save, " + defaultPath + " inaccessible",
                        3000);

                    Cancel = true;
                    return;
                }

                XMLValue xmlValue = GetCustomXmlPartByNamespace<XMLValue>(Doc);

                //Get Classification based on folder path and save it in CustomXMLPart
                if (xmlValue == null || xmlValue.TerminalNodeId == null || xmlValue.TerminalNodeId <= 0)
                {
                    // No usable id (no part, a null id or a non-positive id): the id is derived
                    // from the folder the document currently sits in.
                    string containingFolderName = Doc.Path;

                    int terminalNodeId = dataService.GetClassificationIdOfDocFromPathNew(containingFolderName);

                    if (terminalNodeId > 0)
                    {
                        // The part is attached before Doc.Save, so the written file carries the
                        // derived id.
                        XMLValue value = new XMLValue(terminalNodeId);
                        Doc.CustomXMLParts.Add(SerializeObject(value));
                        Doc.Save();
                    }
                    else
                    {
                        // No folder mapping either: the save is cancelled, and the document is
                        // recorded, activated and shown the classification prompt.
                        Cancel = true;
                        ActiveWindowDoc = Doc.FullName;
                        Doc.Activate();
                        Globals.Ribbons.Classification.UpdateClassification(false, Doc);
                    }
                }
                else
                {
                    //Check if User has access to document of classification in CustomXMLPart
                    if (xmlValue?.TerminalNodeId > 0 && AssignedMattersClass.AssignedMattersList != null && !AssignedMattersClass.AssignedMattersList.Contains((int)xmlValue.TerminalNodeId))
                    {
                        // A stored id missing from a non-null assigned list causes all parts in
                        // the namespace to be removed. A null list skips this check entirely.
                        CustomXMLParts oldxmlparts = Doc.CustomXMLParts.SelectByNamespace(XMLNameSpace);
                        if (oldxmlparts != null && oldxmlparts.Count > 0)
                        {
                            int count = oldxmlparts.Count;
                            // The count is taken first, and index 1 of the selection is deleted
                            // that many times. A failed delete is ignored and the loop goes on.
                            for (int i = 1; i <= count; i++)
                            {
                                try
                                {
                                    oldxmlparts[1].Delete();
                                }
                                catch { }
                            }
                        }
                        // Outside the cache, the stripped document is saved; for a cache copy, the
                        // save is cancelled instead.
                        if (!Doc.Path.StartsWith(InternetCache, StringComparison.InvariantCultureIgnoreCase))
                        {
                            Doc.Save();
                        }
                        else
                        {
                            Cancel = true;
                        }
                        ActiveWindowDoc = Doc.FullName;
                        Doc.Activate();
                        Globals.Ribbons.Classification.UpdateClassification(false, Doc);
                    }
                    else if (Doc.Path.StartsWith(InternetCache, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // An allowed, classified cache document goes through the after-save step
                        // directly, and Word's own save of the cache copy is cancelled.
                        Application_DocumentAfterSave(Doc);
                        Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // After reporting and logging, Word's save continues with Cancel as it stood when
                // the exception occurred.
                BugsnagHelper.NotifyAsync(ex, Bugsnag.Severity.Warning);
                Log.Error(ex, "ThisAddIn : Application_DocumentBeforeSave" + "\nStackTrace : " + ex.StackTrace);
            }
            finally
            {
                MessageFilter.Revoke();
            }
        }

        // Re-classify document in new location if path is changed
        public void Application_DocumentAfterSave(Document Doc, XMLValue newXMLValue = null)
        {
            // Collects a trace of the decisions made, which is logged once in finally whatever
            // path the method takes.
            StringBuilder sb = new StringBuilder();
            try
            {
                sb.Append("Application_DocumentAfterSave : Name : " + Doc.Name);
                bool classificationChanged = false;

                //Get default or dropbox path
                var basePath = DocumentDefaultPathOrDropboxPath.Value;
                sb.Append("\nbasePath : " + basePath);

                MessageFilter.Register();
                // An empty base path closes the document without saving its changes.
                if (string.IsNullOrEmpty(basePath))
                {
                    object saveOption = WdSaveOptions.wdDoNotSaveChanges;
                    Doc.Close(ref saveOption, ref missing, ref missing);
                    return;
                }

                // Only the base path's parent has to exist here; the classified subfolder is
                // checked or created further down. A root path has no parent, so its null parent
                // fails this check.
                if (!Directory.Exists(Directory.GetParent(basePath)?.FullName))
                {
                    ToastNotification("Failed to save, " + basePath + " inaccessible", 3000);
                    return;
                }

                XMLValue oldXMLValue = GetCustomXmlPartByNamespace<XMLValue>(Doc);
                // A value passed by the caller replaces the one stored in the document for
                // choosing the target folder.
                XMLValue finalXMLValue = newXMLValue == null ? oldXMLValue : newXMLValue;
                // An empty classification text skips all moving and XML updates.
                string classificationPath = dataService.GetClassificationTextFromClassificationIdNew(finalXMLValue?.TerminalNodeId);
                sb.Append("\nClassification : " + classificationPath);

                if (!string.IsNullOrEmpty(classificationPath))
                {
                    var docName = Doc.Name;
                    // A change counts only when both the old and the new value carry an id and
                    // Equals reports them different. A new value given for a document with no
                    // stored id is therefore not a change.
                    if (newXMLValue?.TerminalNodeId != null && oldXMLValue != null && oldXMLValue.TerminalNodeId != null && !oldXMLValue.Equals(newXMLValue))
                    {
                        classificationChanged = true;
                    }
                    sb.Append("\nClassificationChanged : " + classificationChanged);
                    string pathFromDocument = GetSafePath(Doc.Path);

                    string pathFromClassification;
                    // A document that was never saved has an empty path, so, as with a changed
                    // classification, a name must be chosen in the dialog.
                    if (string.IsNullOrEmpty(pathFromDocument) || classificationChanged)
                    {
                        using (NewDocumentNameDialog newDocumentNameDialog = new NewDocumentNameDialog(docName) { TopLevel = true })
                        {
                            IntPtr myHandle;
                            if (officeVersion > 14)
                                myHandle = new IntPtr(Doc.ActiveWindow.Hwnd);
                            else
                                myHandle = Process.GetCurrentProcess().MainWindowHandle;
                            // The dialog is parented to the borrowed Word window handle, so it
                            // opens over Word.
                            NativeWindow nw = new NativeWindow();
                            nw.AssignHandle(myHandle);
                            DialogResult dialog = newDocumentNameDialog.ShowDialog(nw);
                            // Focus goes back to the document window before the borrowed handle is
                            // released.
                            Doc.ActiveWindow.SetFocus();
                            nw.ReleaseHandle();

                            if (dialog == DialogResult.OK)
                            {
                                if (Path.HasExtension(newDocumentNameDialog.FileName) && supportedFormat.Contains(Path.GetExtension(newDocumentNameDialog.FileName), StringComparer.OrdinalIgnoreCase))
                                {
                                    docName = GetSafeFilename(newDocumentNameDialog.FileName);
                                }
                                else
                                {
                                    docName = GetSafeFilename(newDocumentNameDialog.FileName) + ".docx";
                                }
                            }
                            else
                            {
                                // Cancelling the dialog closes an unchanged, already saved
                                // document without saving. In every cancel case the method returns
                                // without moving anything.
                                if (!classificationChanged && Doc.Saved)
                                {
                                    object saveOption = WdSaveOptions.wdDoNotSaveChanges;
                                    Doc.Close(ref saveOption, ref missing, ref missing);
                                }
                                return;
                            }
                        }
                    }

                    //Use path from Tree Structure
                    pathFromClassification = GetSafePath(Path.Combine(basePath, classificationPath));
                    sb.Append("\npathFromDocument : " + pathFromDocument + " pathFromClassification : " + pathFromClassification + "\n");
                    // A separator is appended to both paths so that only whole folder names match.
                    // For example, C:\Base\Tax\ does not start with C:\Base\Ta\, so a document in
                    // Tax is not taken as being inside Ta.
                    if (!(pathFromDocument + Path.DirectorySeparatorChar)
                        .StartsWith(pathFromClassification + Path.DirectorySeparatorChar, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The document lies outside its classified folder, so this checks whether
                        // its current folder has a classification of its own.
                        int originalStorageId = dataService.GetClassificationIdOfDocFromPathNew(pathFromDocument);
                        int newId = finalXMLValue?.TerminalNodeId ?? default;
                        // Without a classification change, a positive id for the current folder
                        // keeps the document where it is and adopts that id. Together the two
                        // checks below cover every newId, so only originalStorageId decides.
                        // Example: the current folder maps to 12 and the part says 30, so the
                        // document stays and is tagged 12.
                        if (!classificationChanged)
                        {
                            if (originalStorageId > 0 && newId > 0)
                            {
                                pathFromClassification = pathFromDocument;
                                finalXMLValue = new XMLValue(originalStorageId);
                            }
                            if (originalStorageId > 0 && newId <= 0)
                            {
                                pathFromClassification = pathFromDocument;
                                finalXMLValue = new XMLValue(originalStorageId);
                            }
                        }
                        // When the Key of the base-path pair is false, a missing classified folder
                        // is created; otherwise a missing folder ends in the toast below.
                        if (!DocumentDefaultPathOrDropboxPath.Key && !Directory.Exists(pathFromClassification))
                        {
                            Directory.CreateDirectory(pathFromClassification);
                        }

                        if (Directory.Exists(pathFromClassification))
                        {
                            // Passes the target folder, the chosen name, the old folder and the id
                            // to apply.
                            SaveDocument(pathFromClassification, docName, Doc, pathFromDocument, finalXMLValue);
                        }
                        else
                        {
                            sb.Append("\nFailed to save: Classified path doesn't exists.");
                            ToastNotification("Failed to save: Classified path doesn't exists.", 3000);
                        }
                    }
                    else
                    {
                        // Inside the classified folder nothing moves. The part is rewritten when
                        // the caller's TaskId differs from a stored one, or else when its
                        // SubTaskId differs; both sides must hold a value.
                        if (newXMLValue?.TaskId != null && oldXMLValue != null && oldXMLValue.TaskId != null && oldXMLValue?.TaskId != newXMLValue?.TaskId)
                        {
                            // UpdateXML replaces the part and refreshes the ribbon text but does
                            // not save the document.
                            UpdateXML(newXMLValue, Doc);
                        }
                        else
                        {
                            if (newXMLValue?.SubTaskId != null && oldXMLValue != null && oldXMLValue.SubTaskId != null && oldXMLValue?.SubTaskId != newXMLValue?.SubTaskId)
                            {
                                UpdateXML(newXMLValue, Doc);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                BugsnagHelper.NotifyAsync(ex, Bugsnag.Severity.Warning);
                Log.Error(ex, "ThisAddIn : Application_DocumentAfterSave" + "\nStackTrace : " + ex.StackTrace + "\nInnerException : " + ex.InnerException);
            }
            finally
            {
                Log.Information(Convert.ToString(sb));
                MessageFilter.Revoke();
            }
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            // Forces a collection before the log is flushed and closed; nothing logged after this
            // point is written.
            GC.Collect();
            Log.Information("Log.CloseAndFlush");
            Log.CloseAndFlush();
        }

        /// <summary>
        /// Reconciles the id derived from the folder with oldClassification, where 0 means none.
        /// Returns false only when an exception was caught and logged.
        /// </summary>
        private bool ClassifyDocument(Document Doc, int oldClassification = 0)
        {
            try
            {
                string path = GetSafePath(Doc.Path);
                int storageId = dataService.GetClassificationIdOfDocFromPathNew(path);

                //when document does not have classification but new path has classification
                if ((storageId > 0 && oldClassification <= 0) || (storageId > 0 && oldClassification > 0 && storageId != oldClassification))
                {
                    XMLValue value = new XMLValue(storageId);
                    if (value != null && value.TerminalNodeId != null)
                    {
                        //Delete the old classification xml parts
                        CustomXMLParts oldxmlparts = Doc.CustomXMLParts.SelectByNamespace(XMLNameSpace);
                        if (oldxmlparts != null && oldxmlparts.Count > 0)
                        {
                            int count = oldxmlparts.Count;
                            // Index 1 is deleted once for each part counted beforehand, ignoring
                            // failures, before the new part is added.
                            for (int i = 1; i <= count; i++)
                            {
                                try
                                {
                                    oldxmlparts[1].Delete();
                                }
                                catch { }
                            }
                        }

                        // The new part is saved right away, and then the document is activated and
                        // focused before the toast appears.
                        Doc.CustomXMLParts.Add(SerializeObject(value));
                        Doc.Save();
                        Doc.Activate();
                        Doc.ActiveWindow.SetFocus();
                        ToastNotification("Document auto-classified successfully.", 3000);
                        Globals.Ribbons.Classification.ClassificationText = dataService.GetClassificationTextFromClassificationIdNew(value?.TerminalNodeId);
                    }
                    else
                    {
                        Globals.Ribbons.Classification.ClassificationText = "";
                    }
                }

                //when document doesn't have classification and no
                //path has classification : Show create xml
                if (storageId <= 0 && oldClassification <= 0)
                {
                    if (!string.IsNullOrEmpty(path))
                    {
                        Globals.Ribbons.Classification.UpdateClassification(false, Doc);
                    }
                }

                //when document has classification but new path does not have classification
                //ask user to save document in default path
                else if (storageId <= 0 && oldClassification > 0)
                {
                    // The stored id maps to no folder: if its classification text is known, the
                    // user is offered the base path joined with that text.
                    if (!string.IsNullOrEmpty(path) && dataService.GetClassificationTextFromClassificationIdNew(oldClassification) is string classification
                    && !string.IsNullOrEmpty(classification))
                    {
                        string defaultPath = Path.Combine(DocumentDefaultPathOrDropboxPath.Value, classification);

                        DialogResult defaultPathSelected = MessageBox.Show("Do you wish to save document at " + defaultPath + "?", "Velveza", MessageBoxButtons.YesNo);
                        // No removes the classification and saves the document where it is, then
                        // shows the prompt.
                        if (defaultPathSelected.Equals(DialogResult.No))
                        {
                            //Delete the old classification xml parts
                            CustomXMLParts oldxmlparts = Doc.CustomXMLParts.SelectByNamespace(XMLNameSpace);
                            if (oldxmlparts != null && oldxmlparts.Count > 0)
                            {
                                int count = oldxmlparts.Count;
                                for (int i = 1; i <= count; i++)
                                {
                                    try
                                    {
                                        oldxmlparts[1].Delete();
                                    }
                                    catch { }
                                }
                            }
                            Doc.Save();
                            Globals.Ribbons.Classification.ClassificationText = "";
                            Globals.Ribbons.Classification.UpdateClassification(false, Doc);
                        }
                        else
                        {
                            // Yes hands the document to SaveDocument with that folder, its current
                            // name and no replacement value.
                            SaveDocument(defaultPath, Doc.Name, Doc, path, null);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                BugsnagHelper.NotifyAsync(ex, Bugsnag.Severity.Warning);
                Log.Error(ex, "ThisAddIn : ClassifyDocument" + "\nStackTrace : " + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Brings a document's stored classification in line with the assigned list and its folder,
        /// and converts a part that has only a GCMID.
        /// </summary>
        private void UpdateClassificationFromMetadata(Document Doc)
        {
            try
            {
                XMLValue xmlValue = GetCustomXmlPartByNamespace<XMLValue>(Doc);

                if (xmlValue != null)
                {
                    if ((xmlValue != null && xmlValue.TerminalNodeId == null) && xmlValue?.GCMID != null)
                    {
                        // A GCMID with exactly three dash-separated pieces supplies the id from
                        // its third piece; for example, x-y-42 gives 42. A non-numeric piece
                        // throws, and the exception is logged by the outer catch.
                        string[] GCMID_Values = xmlValue.GCMID.Split(new[] { '-' });
                        if (GCMID_Values.Count() == 3)
                        {
                            xmlValue.TerminalNodeId = int.Parse(GCMID_Values[2]);
                            UpdateXML(xmlValue, Doc);
                        }
                    }
                }
                if (xmlValue != null)
                {
                    if (xmlValue.TerminalNodeId != null && xmlValue != null)
                    {
                        // An id found in the assigned list is kept and compared with the folder.
                        if (AssignedMattersClass.AssignedMattersList != null && AssignedMattersClass.AssignedMattersList.Contains((int)xmlValue.TerminalNodeId))
                        {
                            ClassifyDocument(Doc, (int)xmlValue.TerminalNodeId);
                            return;
                        }
                        // When the list is null or lacks the id, the parts are removed and saved,
                        // and the document is then classified from its folder as if it never had
                        // an id.
                        CustomXMLParts oldxmlparts = Doc.CustomXMLParts.SelectByNamespace(XMLNameSpace);
                        if (oldxmlparts != null && oldxmlparts.Count > 0)
                        {
                            int count = oldxmlparts.Count;
                            for (int i = 1; i <= count; i++)
                            {
                                try
                                {
                                    oldxmlparts[1].Delete();
                                }
                                catch
                                { }
                            }
                        }
                        Doc.Save();
                        ClassifyDocument(Doc, 0);
                        return;
                    }
                }
                //If doc doesn't have classification, try to find classification based on folder path
                ClassifyDocument(Doc, 0);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn : UpdateClassificationFromMetadata" + "\nStackTrace : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Returns the deserialized part in XMLNameSpace, or default(T) when there is none, its XML
        /// is empty or any step throws. Extra parts are trimmed first.
        /// </summary>
        public T GetCustomXmlPartByNamespace<T>(Document Doc)
        {
            try
            {
                CustomXMLParts xmlparts = Doc.CustomXMLParts.SelectByNamespace(XMLNameSpace);

                if (xmlparts == null)
                {
                    return default(T);
                }
                if (xmlparts.Count == 0)
                {
                    return default(T);
                }
                // Duplicates are trimmed by deleting index 1 count-1 times, ignoring failures; for
                // example, with 3 parts two deletions are tried. The part at the collection's
                // current Count is then read.
                if (xmlparts.Count > 1)
                {
                    int count = xmlparts.Count;
                    for (int i = 1; i <= count - 1; i++)
                    {
                        try
                        {
                            xmlparts[1].Delete();
                        }
                        catch { }
                    }
                }

                string xml = xmlparts[xmlparts.Count].XML;
                if (String.IsNullOrEmpty(xml))
                {
                    return default(T);
                }

                T xmlValue = default(T);
                try
                {
                    StringReader sr = new StringReader(xml);
                    // The serializer takes XMLNameSpace as its default namespace, matching the
                    // selection above. A failed deserialize is logged and default(T) is returned.
                    XmlSerializer mySerializer = new XmlSerializer(typeof(T), XMLNameSpace);
                    xmlValue = (T)mySerializer.Deserialize(sr);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "ThisAddIn : GetCustomXmlPartByNamespace, Deserialize from XML into the data structure" + "\nStackTrace : " + ex.StackTrace);
                }
                return xmlValue;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn : GetCustomXmlPartByNamespace" + "\nStackTrace : " + ex.StackTrace);
                return default(T);
            }
        }
        /// <summary>
        /// Replaces every part in the namespace with the serialized value and refreshes the ribbon
        /// text. A null value changes nothing and still returns true.
        /// </summary>
        public bool UpdateXML(XMLValue value, Document Doc)
        {
            try
            {
                if (value != null)
                {
                    CustomXMLParts oldxmlparts = Doc.CustomXMLParts.SelectByNamespace(XMLNameSpace);
                    if (oldxmlparts != null && oldxmlparts.Count > 0)
                    {
                        int count = oldxmlparts.Count;
                        for (int i = 1; i <= count; i++)
                        {
                            try
                            {
                                oldxmlparts[1].Delete();
                            }
                            catch { }
                        }
                    }
                    Doc.CustomXMLParts.Add(SerializeObject(value));
                    Globals.Ribbons.Classification.ClassificationText = dataService.GetClassificationTextFromClassificationIdNew(value?.TerminalNodeId);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn : UpdateXML" + "\nStackTrace : " + ex.StackTrace);
                return false;
            }
        }
        #region VSTO generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            // FinishInitialization calls this before OnStartup, so both handlers are attached
            // before the add-in starts.
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }
        #endregion
    }
}
