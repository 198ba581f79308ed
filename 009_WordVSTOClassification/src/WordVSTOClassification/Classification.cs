using System;
using System.Drawing;
using System.Linq;
using SyriZo;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Ribbon;
using WordVSTOClassification.Properties;
using Image = System.Drawing.Image;
using Serilog;
using System.Runtime.InteropServices;

namespace WordVSTOClassification
{
    public partial class Classification : RibbonBase
    {
        public Classification()
            : base(Globals.Factory.GetRibbonFactory())
        {
            InitializeComponent();
        }

        public string ClassificationText
        {
            get
            {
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

                        string[] str_array = value?.Split('\\', '/');

                        ClassificationGroup.SuperTip = string.Join(" > ", str_array);
                        ClassificationClient.SuperTip = string.Join(" > ", str_array);
                        ClassificationMatter.SuperTip = string.Join(" > ", str_array);



                        for (int i = 0; i < str_array.Length; i++)
                        {
                            if (str_array[i].Length > 15)
                            {
                                str_array[i] = str_array[i].Substring(0, 15) + "..";

                            }

                        }


                        ClassificationGroup.Label = str_array[str_array.Length - 3];
                        ClassificationClient.Label = str_array[str_array.Length - 2];
                        ClassificationMatter.Label = str_array[str_array.Length - 1];

                        ClassifyButton.Label = "Update";
                        ClassifyButton.Image = Resources.Edit;
                    }
                    else
                    {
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

        public void UpdateClassification(bool isNew = false, Microsoft.Office.Interop.Word.Document doc = null)
        {

            if(doc == null)
            {
                doc = Globals.ThisAddIn.Application.ActiveDocument;
            }
            try
            {

                XMLValue XML = Globals.ThisAddIn.GetCustomXmlPartByNamespace<XMLValue>(doc);

                IClassificationEditor ce;
                if (EditorTypeClass.UseTaskSubtaskEditor)
                    ce = new ClassificationEditorTS(XML, false);
                else
                    ce = new ClassificationEditorWTS(XML, false);
                using (ce)
                {
                    if (!string.IsNullOrEmpty(doc.Name))
                    {
                        ce.Text = doc.Name + (System.IO.Path.HasExtension(doc.Name) ? "" : ".docx") + " - " + ce.Text;
                    }

                    System.Windows.Forms.NativeWindow window = new System.Windows.Forms.NativeWindow();

                    window.AssignHandle(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);

                    try
                    {
                        if (ce.ShowDialog(window) == System.Windows.Forms.DialogResult.OK)
                        {
                            Globals.ThisAddIn.Application_DocumentAfterSave(doc, ce.ClassificationXMLOB);
                        }
                        else
                        {
                            if (isNew)
                            {
                                object saveOption = WdSaveOptions.wdDoNotSaveChanges, missing = Type.Missing;
                                Globals.ThisAddIn.Application.ActiveDocument.Close(ref saveOption, ref missing, ref missing);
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
                if (doc != null && Marshal.IsComObject(doc))
                    Marshal.ReleaseComObject(doc);
            }
        }
        private void ViewClassificationButton_Click(object sender, RibbonControlEventArgs e)
        {
            Microsoft.Office.Interop.Word.Document doc = null;
            try
            {
                doc = Globals.ThisAddIn.Application.ActiveDocument;
                XMLValue XMLOld = Globals.ThisAddIn.GetCustomXmlPartByNamespace<XMLValue>(doc);
                IClassificationEditor ce;
                if (EditorTypeClass.UseTaskSubtaskEditor)
                    ce = new ClassificationEditorTS(XMLOld, true, false);
                else
                    ce = new ClassificationEditorWTS(XMLOld, true, false);
                using (ce)
                {
                    ce.Text = doc.Name + " - " + ce.Text;
       
                    if (ce.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        if (XMLOld != null)
                        {
                            if (ce.ClassificationXMLOB?.TerminalNodeId == XMLOld?.TerminalNodeId && ce.ClassificationXMLOB?.TaskId == XMLOld?.TaskId && ce.ClassificationXMLOB?.SubTaskId == XMLOld?.SubTaskId)
                            {

                            }
                            else
                                Globals.ThisAddIn.Application_DocumentAfterSave(doc, ce.ClassificationXMLOB);
                        }
                        else
                        {
                            Globals.ThisAddIn.Application_DocumentAfterSave(doc, ce.ClassificationXMLOB);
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
                if (doc != null && Marshal.IsComObject(doc))
                    Marshal.ReleaseComObject(doc);
            }
        }

    }
}
