/*
 * Keeps each open PowerPoint presentation tied to a classification id stored in a custom XML part,
 * and files the presentation under a folder named after that classification. PowerPoint events
 * drive the flow. Window activation and ribbon load reconcile the stored id with the folder the
 * file sits in. The before-save handler lets a save through, cancels it, or defers work to one of
 * three WinForms timers whose Tag carries the presentation. The after-save path moves the file
 * into the classified folder with SaveAs. The isSave flag lets one save started by this code pass
 * the before-save checks, and ActiveWindowPpt names the presentation last reconciled.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools.Ribbon;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using SyriZo;
using SyriZo.Helper;
using Bugsnag;
using Serilog;
using System.Text;

namespace PowerPointVSTOClassification
{
    public sealed partial class ThisAddIn
    {
        #region private variables
        /// <summary>
        /// Shared by every instance: maps folder paths to classification ids, and ids to
        /// classification text, which is also the folder name under the base path.
        /// </summary>
        static IDataService dataService = DataServiceHelper.GetDataService();
        /// <summary>
        /// Each timer is used one shot at a time: its Tick handler stops it first and then acts on
        /// the Presentation in Tag. Interval is never set, so the WinForms default of 100 ms
        /// applies. Setting Tag again before the tick replaces the earlier presentation, so only
        /// the latest one is handled.
        /// </summary>
        Timer timerForUnclassifiedPpt = new Timer();
        Timer timerForSaveAsPpt = new Timer();
        Timer timerForSavePpt = new Timer();
        /// <summary>
        /// Set to true just before this code calls Save or SaveAs, so the before-save handler
        /// returns early for that save. That handler's finally block resets it to false on every
        /// call, so the flag lets through only the next before-save event.
        /// </summary>
        bool isSave = false;
        /// <summary>
        /// Full name of the presentation most recently reconciled. Window activation skips work
        /// while it matches the active presentation, and the final close handler resets it to an
        /// empty string.
        /// </summary>
        static string ActiveWindowPpt = null;
        #endregion private variables


        #region On Power Point Startup

        /// <summary>
        /// On Power point loading 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            // Only attaches handlers; all later work starts from PowerPoint, ribbon and timer
            // events. An exception part way through is logged and leaves the remaining handlers
            // unattached.
            try
            {
                Application.AfterNewPresentation += Application_AfterNewPresentation;
                Application.WindowActivate += Application_WindowActivate;
                Application.PresentationOpen += Application_PresentationOpen;
                Application.PresentationSave += Application_PresentationSave;
                Application.PresentationCloseFinal += Application_PresentationCloseFinal;
                Application.PresentationBeforeSave += Application_PresentationBeforeSave;
                // Ribbon load runs the same reconciliation as window activation for whatever
                // presentation is active at that moment.
                Globals.Ribbons.Classification.Load += Classification_Load;
                timerForUnclassifiedPpt.Tick += UnclassifiedTimerEvent;
                timerForSaveAsPpt.Tick += SaveAsTimerEvent;
                timerForSavePpt.Tick += SaveTimerEvent;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn : ThisAddIn_Startup" + "\nStackTrace : " + ex.StackTrace);
            }
        }


        /// <summary>
        /// On Classification load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Classification_Load(object sender, RibbonUIEventArgs e)
        {
            try
            {
                // Reconciliation needs an active presentation; with none open the ribbon label is
                // left as is.
                if (Application.Presentations.Count > 0)
                {
                    XMLValue classificationFromMetadata = GetCustomXmlPartByNamespace<XMLValue>(Application.ActivePresentation);
                    // A missing part or missing id reaches the service as null; whatever text it
                    // returns becomes the ribbon label.
                    Globals.Ribbons.Classification.ClassificationText = dataService.GetClassificationTextFromClassificationIdNew(classificationFromMetadata?.TerminalNodeId);
                    // Copies under the internet cache folder and read-only presentations still get
                    // their label, but are not reconciled, because reconciliation can rewrite the
                    // XML part and save the file.
                    if (!Application.ActivePresentation.Path.StartsWith(CommonService.InternetCache, StringComparison.InvariantCultureIgnoreCase) &&
                        Application.ActivePresentation.ReadOnly != MsoTriState.msoTrue )
                    {
                        // Recorded before reconciling, so a later activation of the same
                        // presentation does not repeat it.
                        ActiveWindowPpt = Application.ActivePresentation.FullName;
                        UpdateClassificationFromMetadata(Application.ActivePresentation);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn : Classification_Load" + "\nStackTrace : " + ex.StackTrace);
            }
        }        

        /// <summary>
        /// On new presentation
        /// </summary>
        /// <param name="presentation"></param>
        private void Application_AfterNewPresentation(Presentation presentation)
        {
            // Turns the classify button back on once a presentation exists, after the final close
            // handler has turned it off.
            if (!Globals.Ribbons.Classification.ClassifyButton.Enabled)
            {
                if (Globals.ThisAddIn.Application.Presentations.Count > 0)
                {
                    Globals.Ribbons.Classification.ClassifyButton.Enabled = true;
                }
            }
            // Every new presentation goes straight to the ribbon's classification step, with true
            // as the first argument rather than the false used after failed save checks.
            Globals.Ribbons.Classification.UpdateClassification(true, presentation);                
        }

        /// <summary>
        /// On window active
        /// </summary>
        /// <param name="presentation"></param>
        /// <param name="Wn"></param>
        private void Application_WindowActivate(Presentation presentation, DocumentWindow Wn)
        {
            try
            {
                // Activation fires on every window switch; comparing full names limits the
                // metadata read and any save to an actual change of presentation. Example:
                // switching between two windows of the same file keeps the same FullName, so
                // nothing runs.
                if (ActiveWindowPpt != Application.ActivePresentation?.FullName)
                {
                    XMLValue classificationFromMetadata = GetCustomXmlPartByNamespace<XMLValue>(Application?.ActivePresentation);
                    Globals.Ribbons.Classification.ClassificationText = dataService.GetClassificationTextFromClassificationIdNew(classificationFromMetadata?.TerminalNodeId);
                    // Same rule as ribbon load: cached or read-only presentations are labelled but
                    // not reconciled.
                    if (!Application.ActivePresentation.Path.StartsWith(CommonService.InternetCache, StringComparison.InvariantCultureIgnoreCase) &&
                       Application.ActivePresentation.ReadOnly != MsoTriState.msoTrue )
                    {
                        // Stored before reconciling so that saves made during reconciliation do
                        // not trigger it again on the next activation.
                        ActiveWindowPpt = Application.ActivePresentation?.FullName;
                        UpdateClassificationFromMetadata(Application.ActivePresentation);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn : Application_WindowActivate" + "\nStackTrace : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// On Opening of document
        /// </summary>
        /// <param name="presentation"></param>
        private void Application_PresentationOpen(Presentation presentation)
        {
            // Re-enables the classify button that the final close handler turns off.
            if (Globals.ThisAddIn.Application.Presentations.Count > 0)
            {
                if (!Globals.Ribbons.Classification.ClassifyButton.Enabled)
                {
                    Globals.Ribbons.Classification.ClassifyButton.Enabled = true;
                }
            }
        }
        #endregion


        #region On Ribbon events (save)

        /// <summary>
        /// Called before presentation is saved and calls method of AfterSave
        /// </summary>
        /// <param name="presentation"></param>
        public void Application_PresentationSave(Presentation presentation)
        {
            // Runs after every save PowerPoint reports, including saves this code starts. No new
            // classification is passed, so AfterSave works from the XML part alone.
            AfterSave(presentation);
        }

        /// <summary>
        /// Before presentation save event implementation : check classification and schedule save or classification
        /// </summary>
        /// <param name="ppt"></param>
        /// <param name="Cancel"></param>
        private void Application_PresentationBeforeSave(Presentation ppt, ref bool Cancel)
        {
            try
            {
                // A save this code started skips every check; the finally block still clears the
                // flag.
                if (isSave)
                {
                    return;
                }
                // Base folder under which the classification folders live.
                string basePath = Constants.DocumentDefaultPathOrDropboxPath.Value;                

                // A missing base folder blocks every save, classified or not.
                if (!Directory.Exists(basePath))
                {
                    Constants.ToastNotification($"Failed to save, {basePath} inaccessible", 3000);
                    Cancel = true;
                    return;
                }


                XMLValue Data = GetCustomXmlPartByNamespace<XMLValue>(ppt);
                // No usable id in the file, so the id of the folder the file is in is used
                // instead.
                if (Data == null || Data.TerminalNodeId == null || Data.TerminalNodeId <= 0)
                {
                    int classificationId = dataService.GetClassificationIdOfDocFromPathNew(ppt?.Path);
                    // Neither the file nor its folder has a classification. The save is cancelled,
                    // and the classification prompt waits for the timer, so it runs after this
                    // event handler has returned.
                    if (classificationId <= 0)
                    {
                        Cancel = true;
                        ActiveWindowPpt = ppt.FullName;
                        timerForUnclassifiedPpt.Tag = ppt;
                        timerForUnclassifiedPpt.Start();
                    }
                    else
                    {
                        // The folder's id is written into the file and this save goes ahead. The
                        // save timer then issues one more Save with isSave set, which reaches
                        // AfterSave through the save event without repeating these checks.
                        XMLValue value = new XMLValue(classificationId);
                        ppt.CustomXMLParts.Add(value.SerializeObject(), Type.Missing);
                        timerForSavePpt.Tag = ppt;
                        timerForSavePpt.Start();
                    }
                }
                else
                {
                    // Data is non-null here and its id is set and positive, so this is simply the
                    // stored id.
                    int classificationId = Data?.TerminalNodeId.GetValueOrDefault() ?? 0;
                    if (classificationId > 0)
                    {
                        // The stored id is not in the user's assigned list, so all classification
                        // parts are stripped and the file counts as unclassified. A null assigned
                        // list skips this branch and keeps the id.
                        if (AssignedMattersClass.AssignedMattersList != null &&
                            !AssignedMattersClass.AssignedMattersList.Contains(classificationId))
                        {
                            var xmlParts = ppt.CustomXMLParts.SelectByNamespace(Constants.XMLNameSpace);
                            if (xmlParts != null && xmlParts.Count > 0)
                            {
                                int count = xmlParts.Count;
                                // Office collections are 1-based and shift down after each delete,
                                // so deleting item 1 Count times removes every part. A delete that
                                // throws is ignored and the loop goes on. Example: with 3 parts,
                                // three deletes of item 1 empty the collection.
                                for (int i = 1; i <= count; i++)
                                {
                                    try
                                    {
                                        xmlParts[1].Delete();
                                    }
                                    catch { }
                                }
                            }

                            // Outside the internet cache, the stripped file is saved again by the
                            // timer so the removal reaches disk.
                            if (!ppt.Path.StartsWith(CommonService.InternetCache, StringComparison.InvariantCultureIgnoreCase))
                            {
                                timerForSavePpt.Tag = ppt;
                                timerForSavePpt.Start();
                            }
                            // The current save is cancelled and the user is asked to classify
                            // again when the timer fires; both timers can be pending at once.
                            Cancel = true;
                            ActiveWindowPpt = ppt.FullName;
                            timerForUnclassifiedPpt.Tag = ppt;
                            timerForUnclassifiedPpt.Start();
                        }
                        else if (ppt.Path.StartsWith(CommonService.InternetCache, StringComparison.InvariantCultureIgnoreCase))
                        {
                            // An assigned id on a copy in the internet cache: the in-place save is
                            // cancelled, and AfterSave, run from the timer, saves it into the
                            // classified folder. In every other assigned case the save proceeds
                            // and AfterSave runs from the save event.
                            Cancel = true;
                            timerForSaveAsPpt.Tag = ppt;
                            timerForSaveAsPpt.Start();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Reported as a warning and also logged; the save outcome is whatever Cancel held
                // when the exception was thrown.
                BugsnagHelper.NotifyAsync(ex, Severity.Warning);
                Log.Error(ex, "ThisAddIn : Application_DocumentBeforeSave" + "\nStackTrace : " + ex.StackTrace);
            }
            finally
            {
                // Clears the flag on every path through the handler, including the early returns.
                isSave = false;
            }
        }
        #endregion

        /// <summary>
        /// Tick handler for the prompt scheduled by the before-save handler. It stops the timer
        /// first, so the prompt appears once per scheduling.
        /// </summary>
        private void UnclassifiedTimerEvent(object sender, EventArgs e)
        {
            try
            {
                timerForUnclassifiedPpt.Stop();
                if (timerForUnclassifiedPpt.Tag is Presentation presentation)
                {
                    Globals.Ribbons.Classification.UpdateClassification(false, presentation);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "UnclassifiedTimerEvent");
            }
        }

        /// <summary>
        /// Runs AfterSave for an internet-cache copy whose in-place save was cancelled, so the copy
        /// is written to its classified folder.
        /// </summary>
        private void SaveAsTimerEvent(object sender, EventArgs e)
        {
            try
            {
                timerForSaveAsPpt.Stop();
                if (timerForSaveAsPpt.Tag is Presentation presentation)
                {
                    AfterSave(presentation);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SaveAsTimerEvent");
            }
        }

        /// <summary>
        /// Sets the flag first so the before-save handler lets this save through; PowerPoint's save
        /// event then runs AfterSave.
        /// </summary>
        private void SaveTimerEvent(object sender, EventArgs e)
        {
            try
            {
                timerForSavePpt.Stop();
                if (timerForSavePpt.Tag is Presentation presentation)
                {
                    isSave = true;
                    presentation.Save();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SaveTimerEvent");
            }
        }

        /// <summary>
        /// PresentationCloseFinal
        /// </summary>
        /// <param name="presentation"></param>
        private void Application_PresentationCloseFinal(Presentation presentation)
        {
            // A count of 1 or less means the presentation being closed is the last one. The ribbon
            // returns to its idle state, and the marker is cleared so the next presentation gets
            // reconciled.
            if (Globals.ThisAddIn.Application.Presentations.Count <= 1)
            {
                ActiveWindowPpt = "";
                Globals.Ribbons.Classification.ClassifyButton.Enabled = false;
                Globals.Ribbons.Classification.ClassificationGroup.Visible = false;
                Globals.Ribbons.Classification.ClassificationClient.Visible = false;
                Globals.Ribbons.Classification.ClassificationMatter.Visible = false;                
            }
        }

        /// <summary>
        /// Construct classified path , create directory and save file
        /// </summary>
        /// <param name="ppt"></param>
        /// <param name="newXMLValue"></param>
        public void AfterSave(Presentation ppt, XMLValue newXMLValue = null)
        {
            // Collects a trace of each decision. The finally block writes it as a single log
            // entry, whether the method returns early, throws or completes.
            StringBuilder strBuilder = new StringBuilder();
            try
            {
                strBuilder.Append($"AfterSave : Name : {ppt.Name}");
                bool ClassificationChanged = false;
                string basePath = Constants.DocumentDefaultPathOrDropboxPath.Value;
                strBuilder.Append($"\nbasePath : {basePath}");

                // With no base folder configured, the presentation is closed without being saved.
                if (string.IsNullOrEmpty(basePath))
                {
                    ppt.Close();
                    return;
                }

                // Only the base folder's parent must exist here. Directory.GetParent returns null
                // for a root, and Directory.Exists(null) is false, so a root base path also counts
                // as inaccessible.
                if (!Directory.Exists(Directory.GetParent(basePath)?.FullName))
                {
                    Constants.ToastNotification($"Failed to save, {basePath} inaccessible", 3000);
                    return;
                }

                XMLValue classificationFromMetadata = GetCustomXmlPartByNamespace<XMLValue>(ppt);
                // A classification passed in by the caller takes precedence over the one stored in
                // the file.
                XMLValue final = newXMLValue ?? classificationFromMetadata;
                string classificationTextValue = dataService.GetClassificationTextFromClassificationIdNew(final?.TerminalNodeId);
                strBuilder.Append($"\nClassification : {classificationTextValue}");

                // No text means there is no folder to file into, so nothing is moved or saved.
                if (string.IsNullOrEmpty(classificationTextValue))
                {
                    return;
                }

                string fileName = ppt.Name;

                // Counts as a change only when both the caller and the file supply an id and
                // Equals reports a difference. A file without a stored id never counts as changed
                // through this test.
                if (newXMLValue?.TerminalNodeId != null && classificationFromMetadata?.TerminalNodeId != null &&
                    !classificationFromMetadata.Equals(newXMLValue))
                {
                    ClassificationChanged = true;
                }

                strBuilder.Append($"\nClassificationChanged : {ClassificationChanged.ToString()}");

                string pathFromPPT = Constants.GetSafePath(ppt.Path);

                // A file whose path is empty, or one being reclassified, needs a name before it is
                // saved into the classified folder.
                if (string.IsNullOrEmpty(pathFromPPT) || ClassificationChanged) //==> if user rename file path is empty ==> not open path ==>not update xml
                {
                    using (NewDocumentNameDialog cp = new NewDocumentNameDialog(fileName) {TopLevel = true })
                    {
                        // Wraps PowerPoint's main window handle so the dialog is owned by it.
                        // ReleaseHandle detaches the wrapper afterwards without destroying the
                        // window.
                        NativeWindow mainWindow = new NativeWindow();
                        mainWindow.AssignHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
                        var result = cp.ShowDialog(mainWindow);
                        mainWindow.ReleaseHandle();
                        if (result == System.Windows.Forms.DialogResult.OK)
                        {
                            // Names ending in a listed extension keep it; anything else gets .pptx
                            // added to the GetSafeFilename result. Example: "Budget" becomes
                            // "Budget.pptx", "Deck.pdf" keeps its extension, and "Notes.txt" ends
                            // in .pptx as well.
                            if (Path.HasExtension(cp.FileName) && supportedFormat.Contains(Path.GetExtension(cp.FileName), StringComparer.OrdinalIgnoreCase))
                            {
                                fileName = Constants.GetSafeFilename(cp.FileName);
                            }
                            else
                            {
                                fileName =  Constants.GetSafeFilename(cp.FileName)+ ".pptx";
                            }
                        }
                        else
                        {
                            // Dialog dismissed: an unchanged, fully saved file is closed,
                            // otherwise it stays open. Either way nothing is moved.
                            if (!ClassificationChanged && ppt.Saved == MsoTriState.msoTrue)
                            {
                                ppt.Close();
                            }
                            return;
                        }
                    }
                }

                //file path from data
                string pathFromClassification = Constants.GetSafePath((Path.Combine(basePath, classificationTextValue)));
                strBuilder.Append($"\npathFromPPT : {pathFromPPT} pathFromClassification : {pathFromClassification}\n");

                // Appending the separator to both sides makes this a folder-prefix test rather
                // than a text-prefix test. Example: "C:\Docs\A\B\" starts with "C:\Docs\A\", so
                // that file is already in place. "C:\Docs\AB\" does not, so a sibling folder with
                // a longer name counts as outside.
                if (!$"{pathFromPPT}{Path.DirectorySeparatorChar}".StartsWith($"{pathFromClassification}{Path.DirectorySeparatorChar}", StringComparison.InvariantCultureIgnoreCase)) //path not same from where document opened and where it needs to be saved
                {
                    // Classification of the folder the file currently sits in, used to decide
                    // whether the file may stay where it is.
                    int classificationIdFromPPT = dataService.GetClassificationIdOfDocFromPathNew(pathFromPPT);

                    // When the classification was not changed and the current folder maps to an
                    // id, the file stays in that folder and takes the folder's id.
                    if (ClassificationChanged == false && classificationIdFromPPT > 0 &&
                        final?.TerminalNodeId > 0)
                    {
                        pathFromClassification = pathFromPPT;
                        final = new XMLValue(classificationIdFromPPT);
                    }
                    // The lifted comparison above is false for a null id, so this test catches the
                    // null and non-positive cases with the same outcome. Together the two tests
                    // cover every value of final's id.
                    if (ClassificationChanged == false && classificationIdFromPPT > 0 && (final?.TerminalNodeId ?? 0) <= 0)
                    {
                        pathFromClassification = pathFromPPT;
                        final = new XMLValue(classificationIdFromPPT);
                    }

                    // When the Key flag is false, the classified folder is created on demand. When
                    // it is true the folder must already exist, or the save fails with the toast
                    // below.
                    if (!Constants.DocumentDefaultPathOrDropboxPath.Key && !Directory.Exists(pathFromClassification))
                    {
                        Directory.CreateDirectory(pathFromClassification);
                    }
                    if (Directory.Exists(pathFromClassification))
                    {
                        SavePresentation(pathFromClassification, fileName, ppt, pathFromPPT, final);
                    }
                    else
                    {
                        strBuilder.Append("\nFailed to save: Classified path doesn't exists.");
                        Constants.ToastNotification("Failed to save: Classified path doesn't exists.", 3000);
                    }
                }
                else
                {
                    // The file is already inside the right folder tree. Only a TaskId change, or
                    // failing that a SubTaskId change, with both values present, rewrites the XML
                    // part; this branch never saves the file.
                    if ((newXMLValue?.TaskId != null && classificationFromMetadata?.TaskId != null) &&
                        (classificationFromMetadata?.TaskId != newXMLValue?.TaskId))
                    {
                        UpdateXML(newXMLValue, ppt);
                    }
                    else if((newXMLValue?.SubTaskId != null && classificationFromMetadata?.SubTaskId != null) &&
                        (classificationFromMetadata?.SubTaskId != newXMLValue?.SubTaskId))
                    {
                        UpdateXML(newXMLValue, ppt);
                    }
                }
            }
            catch (Exception ex)
            {
                BugsnagHelper.NotifyAsync(ex, Severity.Warning);
                Log.Error(ex, $"ThisAddIn : AfterSave" + "\nStackTrace : " + ex.StackTrace + "\nInnerException : " + ex.InnerException);
            }
            finally
            {
                Log.Information(Convert.ToString(strBuilder));
            }
        }

        /// <summary>
        /// Save presentation at classified path
        /// </summary>
        /// <param name="pathFromClassification"></param>
        /// <param name="pptName"></param>
        /// <param name="ppt"></param>
        /// <param name="pathFromPPT"></param>
        /// <param name="finalXMLValue"></param>
        private void SavePresentation(string pathFromClassification, string pptName, Presentation ppt, string pathFromPPT, XMLValue finalXMLValue = null)
        {
            try
            {
                // Paths of 260 characters or more are refused before any dialog, in line with the
                // classic Windows MAX_PATH limit. Example: a 250-character folder plus a
                // 10-character name gives 261 with the separator, so it is refused.
                if (Path.Combine(pathFromClassification, pptName)?.Length >= 260)
                {
                    Constants.ToastNotificationTask("Failed to save as file path including name is greater than 259 chars.");
                    return;
                }
                // An existing file of the same name triggers the prompt only when the target
                // folder differs from the current one. The comparison is ordinal and
                // case-sensitive, so the same folder spelled with different case still prompts.
                if (File.Exists(Path.Combine(pathFromClassification, pptName)) && pathFromPPT != pathFromClassification)
                {
                    if (MessageBox.Show("There is already a file with the same name in this location. Do you want to replace it?", "Velveza", MessageBoxButtons.YesNo, MessageBoxIcon.Question).Equals(DialogResult.Yes))
                    {
                        // If the target file is open, the presentation with that name is closed
                        // first. A failed close is logged and the save is still attempted.
                        if (Constants.IsFileinUse(new FileInfo(Path.Combine(pathFromClassification, pptName))))
                        {
                            try
                            {
                                Application.Presentations[pptName].Close();
                            }
                            catch (Exception ex)
                            {
                                Log.Error(ex, "ThisAddIn : File is in use. presentation.Close" + "\nStackTrace : " + ex.StackTrace);
                            }
                        }

                        // The XML part is written before SaveAs so the saved copy carries the
                        // classification; isSave lets that SaveAs skip the before-save checks.
                        if (UpdateXML(finalXMLValue, ppt))
                        {
                            isSave = true;

                            ppt.SaveAs(Path.Combine(pathFromClassification, pptName), PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);
                            Constants.ToastNotification("Document is saved at classified path successfully.", 3000);
                        }
                    }
                    else
                    {
                        // Declining to replace opens a rename dialog instead.
                        using (NewDocumentNameDialog reName = new NewDocumentNameDialog(pptName) { Text = "Rename File", TopLevel = true })
                        {
                            reName.ChangeTextOfButton();
                            if (reName.ShowDialog() == DialogResult.OK)
                            {
                                if (Path.HasExtension(reName.FileName) && supportedFormat.Contains(Path.GetExtension(reName.FileName), StringComparer.OrdinalIgnoreCase))
                                {
                                    pptName = Constants.GetSafeFilename(reName.FileName);
                                }
                                else
                                {
                                    // The .pptx test matches anywhere in the typed name. Example:
                                    // "Plan.pptx.bak" has an unlisted extension but already
                                    // contains ".pptx", so nothing is appended.
                                    pptName = Constants.GetSafeFilename(reName.FileName) + (reName.FileName.Contains(".pptx") ? "" : ".pptx");
                                }
                                // The new name runs through every check again, including length
                                // and existence, so repeated conflicts keep prompting.
                                SavePresentation(pathFromClassification, pptName, ppt, pathFromPPT, finalXMLValue);
                            }
                            else
                            {
                                // Rename dismissed: a free name is found by appending a counter in
                                // parentheses. Example: if "Plan.pptx" and "Plan(1).pptx" both
                                // exist, the loop stops at "Plan(2).pptx".
                                int i = 1;
                                string FileName = Path.GetFileNameWithoutExtension(Path.Combine(pathFromClassification, pptName));
                                string extension = Path.GetExtension(Path.Combine(pathFromClassification, pptName));
                                string dir = Path.GetDirectoryName(Path.Combine(pathFromClassification, pptName));
                                string FullPath = Path.Combine(pathFromClassification, pptName);
                                while (File.Exists(FullPath))
                                {
                                    string tempFileName = string.Format("{0}({1})", FileName, i++);
                                    FullPath = Path.Combine(dir, tempFileName + extension);
                                }
                                if (UpdateXML(finalXMLValue, ppt))
                                {
                                    isSave = true;
                                    ppt.SaveAs(FullPath, PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);
                                    Constants.ToastNotification("Document is saved at classified path successfully.", 3000);
                                }
                            }
                        }
                    }
                }
                else if (UpdateXML(finalXMLValue, ppt))
                {
                    // No name conflict, or the target is the current folder: the XML part is
                    // updated, then SaveAs writes straight to the target.
                    isSave = true;
                    ppt.SaveAs(Path.Combine(pathFromClassification, pptName), PpSaveAsFileType.ppSaveAsDefault, MsoTriState.msoTriStateMixed);
                    Constants.ToastNotification("Document is saved at classified path successfully.", 3000);
                }
            }
            catch (Exception ex)
            {
                BugsnagHelper.NotifyAsync(ex, Severity.Warning);
                Log.Error(ex, "ThisAddIn : SavePresentation" + "\nStackTrace : " + ex.StackTrace);
            }
            finally
            {
                // After a successful SaveAs, FullName is the new location, so window activation
                // treats the moved file as already reconciled. If the save fails, the old name is
                // kept.
                ActiveWindowPpt = ppt?.FullName;
            }
        }

        /// <summary>
        /// Classify document from custom xml data
        /// </summary>
        /// <param name="ppt"></param>
        /// <param name="oldClassification"></param>
        /// <returns></returns>
        private bool ClassifyPresentation(Presentation ppt, int oldClassification = 0)
        {
            // Compares the folder's classification with oldClassification, where 0 means none.
            // Returns false only when an exception is caught; every other outcome returns true.
            try
            {
                string pathFromPPT = Constants.GetSafePath(ppt.Path);
                int matterFromPPT = dataService.GetClassificationIdOfDocFromPathNew(pathFromPPT);
                // The folder's id wins when the file has none or a different one. Example: old 12
                // and folder 15 rewrites the file to 15 and saves it; old 15 and folder 15 match
                // no branch and change nothing.
                if ((matterFromPPT > 0 && oldClassification <= 0) || (matterFromPPT > 0 && oldClassification > 0 && matterFromPPT != oldClassification))
                {
                    XMLValue value = new XMLValue(matterFromPPT);
                    if (value != null && value.TerminalNodeId != null)
                    {
                        var xmlParts = ppt.CustomXMLParts.SelectByNamespace(Constants.XMLNameSpace);
                        if (xmlParts != null && xmlParts.Count > 0)
                        {
                            int count = xmlParts.Count;
                            for (int i = 1; i <= count; i++)
                            {
                                try
                                {
                                    xmlParts[1].Delete();
                                }
                                catch { }
                            }
                        }
                        // The single new part holds the folder's id; the flagged Save then writes
                        // it without re-running the before-save checks.
                        ppt.CustomXMLParts.Add(value.SerializeObject(), Type.Missing);
                        isSave = true;
                        ppt.Save();
                        Constants.ToastNotification($"Document auto-classified successfully.", 3000);
                        Globals.Ribbons.Classification.ClassificationText = dataService.GetClassificationTextFromClassificationIdNew(value?.TerminalNodeId);
                    }
                    else
                    {
                        Globals.Ribbons.Classification.ClassificationText = "";
                    }
                }
                else if (matterFromPPT <= 0 && oldClassification <= 0)
                {
                    // Neither side has an id: a presentation with a non-empty path goes to the
                    // ribbon's classification prompt, and one with an empty path is left alone.
                    if (!string.IsNullOrEmpty(pathFromPPT))
                    {
                        Globals.Ribbons.Classification.UpdateClassification(false, ppt);
                    }
                }
                else if (matterFromPPT <= 0 && oldClassification > 0)
                {
                    // The file carries an id but sits in an unclassified folder, so the user
                    // chooses between moving it to that classification's folder and dropping the
                    // id.
                    if (!string.IsNullOrEmpty(pathFromPPT))
                    {
                        var oldClassificationText = dataService.GetClassificationTextFromClassificationIdNew(oldClassification);
                        if (!string.IsNullOrEmpty(oldClassificationText))
                        {
                            var pathFromDesktop = Path.Combine(Constants.DocumentDefaultPathOrDropboxPath.Value, oldClassificationText);
                            DialogResult result = MessageBox.Show($"Do you wish to save document at {pathFromDesktop}?", "Velveza", MessageBoxButtons.YesNo);
                            // Declined: all classification parts are stripped and saved, and the
                            // user is then prompted to classify.
                            if (result.Equals(DialogResult.No))
                            {
                                var xmlParts = ppt.CustomXMLParts.SelectByNamespace(Constants.XMLNameSpace);
                                if (xmlParts != null && xmlParts.Count > 0)
                                {
                                    int count = xmlParts.Count;
                                    for (int i = 1; i <= count; i++)
                                    {
                                        try
                                        {
                                            xmlParts[1].Delete();
                                        }
                                        catch { }
                                    }
                                }

                                isSave = true;
                                ppt.Save();
                                Globals.Ribbons.Classification.ClassificationText = "";
                                Globals.Ribbons.Classification.UpdateClassification(false, ppt);
                            }
                            else
                            {
                                // Accepted: saved into the classification folder under its current
                                // name. With no new XML value, UpdateXML changes nothing and any
                                // existing part is kept.
                                SavePresentation(pathFromDesktop, ppt.Name, ppt, pathFromPPT);
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                BugsnagHelper.NotifyAsync(ex, Severity.Warning);
                Log.Error(ex, $"ThisAddIn : ClassifyDocument" + "\nStackTrace : " + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Reconciles the stored classification with the assigned list and with the folder; called
        /// on ribbon load and window activation.
        /// </summary>
        private void UpdateClassificationFromMetadata(Presentation ppt)
        {
            try
            {
                XMLValue classificationFromMetadata = GetCustomXmlPartByNamespace<XMLValue>(ppt);

                // A part that has only a GCMID gets its id from the third dash-separated segment.
                // Example: "x-y-42" yields 42, while two or four segments are ignored. A
                // non-numeric third segment makes int.Parse throw, and the outer catch ends the
                // whole reconciliation.
                if (classificationFromMetadata != null && classificationFromMetadata?.TerminalNodeId == null &&
                    classificationFromMetadata?.GCMID != null)
                {
                    string[] ids = classificationFromMetadata.GCMID.Split('-');
                    if (ids.Count() == 3)
                    {
                        classificationFromMetadata.TerminalNodeId = int.Parse(ids[2]);
                        UpdateXML(classificationFromMetadata, ppt);
                    }
                }

                if (classificationFromMetadata != null)
                {
                    if (classificationFromMetadata.TerminalNodeId != null)
                    {
                        // An assigned id is checked against the folder. An id not in the list, or
                        // a null list, is stripped and the file saved; the file is then classified
                        // from its folder alone.
                        if (AssignedMattersClass.AssignedMattersList != null &&
                            AssignedMattersClass.AssignedMattersList.Contains(classificationFromMetadata.TerminalNodeId.GetValueOrDefault()))
                        {
                            ClassifyPresentation(ppt, classificationFromMetadata.TerminalNodeId.GetValueOrDefault());
                        }
                        else
                        {
                            var xmlParts = ppt.CustomXMLParts.SelectByNamespace(Constants.XMLNameSpace);
                            if (xmlParts != null && xmlParts.Count > 0)
                            {
                                int count = xmlParts.Count;
                                for (int i = 1; i <= count; i++)
                                {
                                    try
                                    {
                                        xmlParts[1].Delete();
                                    }
                                    catch { }
                                }
                            }
                            isSave = true;
                            ppt.Save();
                            Globals.Ribbons.Classification.ClassificationText = "";
                            ClassifyPresentation(ppt);
                        }
                    }
                    else
                    {
                        // A part without any id is treated the same as no part: classification
                        // comes from the folder only.
                        ClassifyPresentation(ppt);
                    }
                }
                else
                {
                    ClassifyPresentation(ppt);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"ThisAddIn : UpdateClassificationFromMetadata" + "\nStackTrace : " + ex.StackTrace);
            }
        }

        /// <summary>
        /// get XML value of document
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="ppt"></param>
        /// <returns></returns>
        public T GetCustomXmlPartByNamespace<T>(Presentation ppt)
        {
            // Returns default whenever the part is absent, empty or does not deserialize, so
            // callers must expect null for reference types.
            var xmlParts = ppt.CustomXMLParts.SelectByNamespace(Constants.XMLNameSpace);
            if (xmlParts == null)
            {
                return default;
            }
            if (xmlParts.Count == 0)
            {
                return default;
            }
            // Extra parts are pruned in the file itself, keeping only the last one. Example: with
            // 3 parts, item 1 is deleted twice, leaving the part that was third.
            if (xmlParts.Count > 1)
            {
                int count = xmlParts.Count;
                for (int i = 1; i <= count - 1; i++)
                {
                    try
                    {
                        xmlParts[1].Delete();
                    }
                    catch { }
                }
            }

            // Reads the part at the last index, which is the one the pruning above leaves in
            // place.
            var xmlString = xmlParts[xmlParts.Count].XML;
            if (string.IsNullOrEmpty(xmlString))
            {
                return default;
            }

            T xmlValue = default;

            // Malformed XML, or a root element outside the namespace given to XmlSerializer, ends
            // in the empty catch, and the method returns default.
            try
            {
                var stringreader = new StringReader(xmlString);
                var serializer = new XmlSerializer(typeof(T), Constants.XMLNameSpace);
                xmlValue = (T)serializer.Deserialize(stringreader);
            }
            catch (Exception) { }

            return xmlValue;
        }

        /// <summary>
        /// update document xml
        /// </summary>
        /// <param name="value"></param>
        /// <param name="ppt"></param>
        /// <returns></returns>
        public bool UpdateXML(XMLValue value, Presentation ppt)
        {
            try
            {
                // A null value leaves the file untouched and still returns true, so callers go on
                // to save with whatever parts exist.
                if (value != null)
                {
                    var xmlParts = ppt.CustomXMLParts.SelectByNamespace(Constants.XMLNameSpace);
                    if (xmlParts != null && xmlParts.Count > 0)
                    {
                        int count = xmlParts.Count;
                        // Every existing part is removed before the new one is added, so the file
                        // ends with exactly one part when all deletes succeed.
                        for (int i = 1; i <= count; i++)
                        {
                            try
                            {
                                xmlParts[1].Delete();
                            }
                            catch { }
                        }
                    }

                    // Type.Missing leaves the optional schema argument unset. The ribbon label is
                    // then refreshed from the new id.
                    ppt.CustomXMLParts.Add(value.SerializeObject(), Type.Missing);
                    Globals.Ribbons.Classification.ClassificationText = dataService.GetClassificationTextFromClassificationIdNew(value?.TerminalNodeId);
                }
                // Callers save only on true; false means an Office call threw and was logged.
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ThisAddIn : UpdateXML" + "\nStackTrace : " + ex.StackTrace);
                return false;
            }
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            // Forces a collection, then flushes Serilog so buffered log entries are written before
            // PowerPoint unloads the add-in.
            GC.Collect();
            Log.Information("Log.CloseAndFlush");
            Log.CloseAndFlush();
        }

        #region VSTO Generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InternalStartup()
        {
            // FinishInitialization calls this before OnStartup, so both handlers are attached
            // before the Startup event fires.
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }
        #endregion
    }
}
