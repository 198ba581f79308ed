/*
 * Ribbon for PowerPoint presentations that shows a document's classification as three label
 * buttons and opens a classification editor dialog. The ClassificationText setter splits a
 * path-like string into group, client and matter labels and switches the action button between
 * Classify and Update. UpdateClassification and the Classify button's click handler both read the
 * presentation's custom XML part and show the editor. Each passes the chosen result to the
 * add-in's AfterSave and releases the presentation's COM wrapper when done.
 */
using System;
using System.Drawing;
using System.Linq;
using SyriZo;
using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Tools.Ribbon;
using PowerPointVSTOClassification.Properties;
using Image = System.Drawing.Image;
using Serilog;
using System.Runtime.InteropServices;

namespace PowerPointVSTOClassification
{
    public partial class Classification : RibbonBase
    {
        /// <summary>
        /// The buttons are created by InitializeComponent in the designer half, so they exist only
        /// after this constructor runs.
        /// </summary>
        public Classification()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        public string ClassificationText
        {
            get
            {
                // Concatenates the three labels with no separator. Hidden buttons still contribute
                // their last label, because the unclassified branch below hides them without
                // clearing their labels.
                return ClassificationGroup.Label + ClassificationClient.Label + ClassificationMatter.Label;
            }
            set
            {
                try
                {
                    ClassificationClient.ShowLabel = true;
                    ClassificationClient.Visible = true;
                    if (!string.IsNullOrEmpty(value))
                    {
                        ClassificationGroup.Visible = true;
                        ClassificationMatter.Visible = true;

                        ClassificationGroup.ShowLabel = true;
                        ClassificationMatter.ShowLabel = true;

                        // Splits on either slash, so "Acme\Client A\Matter 7" gives three
                        // segments. The tooltips below use these untruncated segments joined with
                        // " > ".
                        string[] str_array = value?.Split('\\', '/');

                        ClassificationGroup.SuperTip = string.Join(" > ", str_array);
                        ClassificationClient.SuperTip = string.Join(" > ", str_array);
                        ClassificationMatter.SuperTip = string.Join(" > ", str_array);



                        // Shortens any segment over 15 characters to its first 15 plus "..", so a
                        // 20-character name becomes 17 characters. The tooltips were set before
                        // this loop, so they keep the full text.
                        for (int i = 0; i < str_array.Length; i++)
                        {
                            if (str_array[i].Length > 15)
                            {
                                str_array[i] = str_array[i].Substring(0, 15) + "..";

                            }

                        }


                        // Takes the last three segments, so the value needs at least three parts,
                        // and extra leading parts appear only in the tooltip. With fewer parts the
                        // index drops below zero and the exception goes to the catch below. The
                        // visibility and tooltip changes made before it stay in place.
                        ClassificationGroup.Label = str_array[str_array.Length - 3];
                        ClassificationClient.Label = str_array[str_array.Length - 2];
                        ClassificationMatter.Label = str_array[str_array.Length - 1];

                        ClassifyButton.Label = "Update";
                        ClassifyButton.Image = Resources.Edit;
                    }
                    else
                    {
                        // Null or empty input hides the group and matter buttons and leaves only
                        // the client button showing "Unclassified".
                        ClassificationClient.SuperTip = "Unclassified";
                        ClassificationGroup.Visible = false;
                        ClassificationClient.Label = "Unclassified";
                        ClassificationMatter.Visible = false;
                        ClassifyButton.Label = "Classify";
                        ClassifyButton.Image = Resources.Classify;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Classification : ClassificationText" + "\nStackTrace : " + ex.StackTrace);

                }
            }
        }

        private void EditClassificationButton_Click(object sender, RibbonControlEventArgs e)
        {
            UpdateClassification();
        }
        /// <summary>
        /// When ppt is null it defaults to the active presentation. isNew makes a cancelled dialog
        /// close the active presentation.
        /// </summary>
        public void UpdateClassification(bool isNew = false, Microsoft.Office.Interop.PowerPoint.Presentation ppt = null)
        {

            if(ppt == null)
            {
                ppt = Globals.ThisAddIn.Application.ActivePresentation;
            }
            try
            {

                XMLValue XML = Globals.ThisAddIn.GetCustomXmlPartByNamespace<XMLValue>(ppt);

                IClassificationEditor ce;
                if (EditorTypeClass.UseTaskSubtaskEditor)
                    ce = new ClassificationEditorTS(XML, false);
                else
                    ce = new ClassificationEditorWTS(XML, false);
                using (ce)
                {
                    if (!string.IsNullOrEmpty(ppt.Name))
                    {
                        // Appends ".pptx" when the name has no extension, so "Presentation1"
                        // titles the dialog "Presentation1.pptx - " followed by the editor's own
                        // title.
                        ce.Text = ppt.Name + (System.IO.Path.HasExtension(ppt.Name) ? "" : ".pptx") + " - " + ce.Text;
                    }

                    // Wraps PowerPoint's main window handle so the modal dialog is owned by it.
                    // ReleaseHandle in the finally detaches the wrapper without destroying that
                    // window.
                    System.Windows.Forms.NativeWindow window = new System.Windows.Forms.NativeWindow();

                    window.AssignHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);

                    try
                    {
                        if (ce.ShowDialog(window) == System.Windows.Forms.DialogResult.OK)
                        {
                            Globals.ThisAddIn.AfterSave(ppt, ce.ClassificationXMLOB);
                        }
                        else
                        {
                            if (isNew)
                            {
                                // Acts on whichever presentation is active, not on the ppt
                                // argument.
                                Globals.ThisAddIn.Application.ActivePresentation.Close();
                            }
                        }
                    }
                    finally
                    {
                        window.ReleaseHandle();
                    }
                }


            }
            catch (Exception ex)
            {
                Log.Error(ex, "Classification : UpdateClassification" + "\nStackTrace : " + ex.StackTrace);

            }
            finally
            {
                // Runs for a ppt supplied by the caller as well as for the defaulted one.
                if (ppt != null && Marshal.IsComObject(ppt))
                    Marshal.ReleaseComObject(ppt);
            }
        }
        /// <summary>
        /// The designer code attaches this handler to the Classify/Update button. Unlike
        /// UpdateClassification, it shows the dialog without an owner window, and a cancel does
        /// nothing.
        /// </summary>
        private void ViewClassificationButton_Click(object sender, RibbonControlEventArgs e)
        {
            Microsoft.Office.Interop.PowerPoint.Presentation ppt = null;
            try
            {
                ppt = Globals.ThisAddIn.Application.ActivePresentation;
                XMLValue XMLOld = Globals.ThisAddIn.GetCustomXmlPartByNamespace<XMLValue>(ppt);
                IClassificationEditor ce;
                if (EditorTypeClass.UseTaskSubtaskEditor)
                    ce = new ClassificationEditorTS(XMLOld, true, false);
                else
                    ce = new ClassificationEditorWTS(XMLOld, true, false);
                using (ce)
                {
                    ce.Text = ppt.Name + " - " + ce.Text;
       
                    if (ce.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (XMLOld != null)
                        {
                            // Saves only when the terminal node, task or subtask id differs from
                            // the stored part, so an identical selection writes nothing. When no
                            // part existed, any OK result is saved.
                            if (ce.ClassificationXMLOB?.TerminalNodeId == XMLOld?.TerminalNodeId && ce.ClassificationXMLOB?.TaskId == XMLOld?.TaskId && ce.ClassificationXMLOB?.SubTaskId == XMLOld?.SubTaskId)
                            {

                            }
                            else
                                Globals.ThisAddIn.AfterSave(ppt, ce.ClassificationXMLOB);
                        }
                        else
                        {
                            Globals.ThisAddIn.AfterSave(ppt, ce.ClassificationXMLOB);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Classification : ViewClassificationButton_Click");
            }
            finally
            {
                // ppt stays null if reading the active presentation threw, so the check skips the
                // release in that case.
                if (ppt != null && Marshal.IsComObject(ppt))
                    Marshal.ReleaseComObject(ppt);
            }
        }

    }
}
