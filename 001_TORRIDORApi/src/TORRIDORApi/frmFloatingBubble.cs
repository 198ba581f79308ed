/*
 * Shows a small borderless, rounded, always-on-top bar near the bottom-right of the primary screen
 * that displays and edits one saved auto-classification. The constructor builds the controls,
 * places and shapes the window, then calls setIncognitoMode. That method either greys the bar out,
 * or reads the permission and the saved record from the data service to fill the label, tooltip
 * and action button. btnAction's Tag holds the bar's state: "Clear" makes the next click delete
 * the saved record, and any other value opens a classification editor dialog. Both that dialog
 * path and a label click write the chosen node back and set the Tag again.
 */
using SyriZo.Helper;
using SyriZo.Models;
using WinFApplicationTimer.Properties;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SyriZo;

namespace SyriZo
{
    public class frmFloatingBubble : Form
    {
        #region Constructor

        /// <summary>
        /// Windows message for a left-button press in a window's non-client area. Sent with
        /// HT_CAPTION as the hit-test code, it makes the system treat the press as a grab of the
        /// title bar, which moves this borderless window; button1_MouseDown is its only user.
        /// </summary>
        public const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x2;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button btnAction;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label labelMsg;
        private System.Windows.Forms.ToolTip toolTip1;

        /// <summary>
        /// SendMessage and ReleaseCapture are the Win32 calls that let button1 hand a mouse press
        /// over to the window manager for dragging.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("user32.dll")]
        public static extern int SendMessage(IntPtr hWnd,
                         int Msg, int wParam, int lParam);

        [System.Runtime.InteropServices.DllImportAttribute("user32.dll")]
        public static extern bool ReleaseCapture();

        /// <summary>
        /// Order matters here. InitializeComponent must run first because every later step reads or
        /// changes its controls, and SetRegion needs the final ClientRectangle. incognitoMode is
        /// passed straight to setIncognitoMode, which fills in the text and state.
        /// </summary>
        public frmFloatingBubble(bool incognitoMode)
        {
            InitializeComponent();
            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            // The bar sits one thirtieth of the screen width in from the right edge and one tenth
            // of the height up from the bottom. For a 1920x1040 working area and a 350-wide form,
            // X = 1920 - 350 - 64 = 1506 and Y = 1040 - 104 = 936.
            this.Location = new System.Drawing.Point(Screen.PrimaryScreen.WorkingArea.Size.Width - this.Width - Screen.PrimaryScreen.WorkingArea.Size.Width / 30,
                Screen.PrimaryScreen.WorkingArea.Size.Height - Screen.PrimaryScreen.WorkingArea.Size.Height / 10);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            SetRegion();

            setIncognitoMode(incognitoMode);
        }

        /// <summary>
        /// Recomputes the rounded clip whenever the size changes, for example after auto-scaling,
        /// so the corners match the current client area.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            SetRegion();
        }

        private void toast_MouseDown(object sender, MouseEventArgs e)
        {
            this.Opacity = 0.9;
        }

        private void toast_MouseHover(object sender, EventArgs e)
        {
            this.Opacity = 0.9;
        }

        private void labelMsg_MouseHover(object sender, EventArgs e)
        {
            this.Opacity = 0.9;
        }

        private void toast_Load(object sender, EventArgs e)
        {
            this.TopMost = true;
        }

        /// <summary>
        /// Clips the window to a rounded rectangle with a 5-pixel corner radius. The old Region is
        /// disposed only after the new one is assigned, since setting Region does not free the
        /// previous GDI object. The path itself is disposed by the using block once the Region has
        /// been built from it.
        /// </summary>
        private void SetRegion()
        {
            using (System.Drawing.Drawing2D.GraphicsPath GP = RoundedRect(this.ClientRectangle, 5))
            {
                Region oldRegion = this.Region;
                this.Region = new Region(GP);
                oldRegion?.Dispose();
            }
        }

        /// <summary>
        /// Builds a closed path of four quarter arcs, one per corner, joined by the straight edges
        /// that AddArc and CloseFigure insert. With radius 5 the arc box is 10x10, so for 350x32
        /// bounds at the origin the boxes sit at (0,0), (340,0), (340,22) and (0,22). The caller
        /// owns the returned path and must dispose it.
        /// </summary>
        public static System.Drawing.Drawing2D.GraphicsPath RoundedRect(Rectangle bounds, int radius)
        {
            int diameter = radius * 2;
            Size size = new Size(diameter, diameter);
            Rectangle arc = new Rectangle(bounds.Location, size);
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();

            // A zero radius would give a zero-size arc box, so the plain rectangle is returned
            // instead.
            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }

            // top left arc  
            path.AddArc(arc, 180, 90);

            // top right arc  
            arc.X = bounds.Right - diameter;
            // Angles are degrees measured clockwise from the positive x axis. Each arc sweeps 90
            // degrees, starting where the previous one ended: 180, 270, 0, 90.
            path.AddArc(arc, 270, 90);

            // bottom right arc  
            arc.Y = bounds.Bottom - diameter;
            path.AddArc(arc, 0, 90);

            // bottom left arc 
            arc.X = bounds.Left;
            path.AddArc(arc, 90, 90);

            path.CloseFigure();
            return path;
        }


        #endregion

        /// <summary>
        /// Acts on the state stored in btnAction.Tag. With "Clear" it empties the saved
        /// auto-classification and returns the bar to "Select". Otherwise it opens the editor and
        /// the outcome sets the new state: no result or no terminal node resets to "Select", an
        /// empty classification text leaves everything unchanged with a retry toast, and a found
        /// text saves the choice and switches to "Clear".
        /// </summary>
        private void btnAction_Click(object sender, EventArgs e)
        {
            // Tag can be null before any state is set; the null-conditional then yields null,
            // which the == true check treats as not "Clear".
            if (btnAction.Tag?.ToString().Equals("Clear") == true)
            {
                #region Clear Auto-Classification
                using (TORRIDORClassificationContext context = new DataServiceHelper().GetDBConnection())
                { 
                    // Deletes every saved row, then removes the table's entry from SQLite's
                    // autoincrement bookkeeping so that new rows are numbered from 1 again.
                    context.Database.ExecuteSqlCommand("DELETE FROM AutoClassifyGCMs;");
                    context.Database.ExecuteSqlCommand("DELETE FROM SQLITE_SEQUENCE WHERE name='AutoClassifyGCMs';");
                    // SQLite refuses VACUUM inside a transaction, and Entity Framework wraps
                    // ExecuteSqlCommand in one by default, so DoNotEnsureTransaction is needed
                    // here.
                    context.Database.ExecuteSqlCommand(System.Data.Entity.TransactionalBehavior.DoNotEnsureTransaction, "VACUUM;");
                    toolTip1.RemoveAll();
                    toolTip1.SetToolTip(button1, "Drag to move Velveza Bubble\nToggle-Off from Velveza Panel to hide");
                    labelMsg.Text = "Select to Auto-Classify";
                    btnAction.Image = Resources._010_ellipsis;
                    btnAction.Tag = "Select";
                }
                #endregion
            }
            else
            {
                #region Edit Auto-Classification
                IDataService dataService = DataServiceHelper.GetDataService();
                XMLValue xmlOB = null;
                // There are two editor variants. The task/subtask editor is seeded with the
                // matter, task and subtask ids, and the other only with the matter id. With no
                // saved record, either one is opened empty and Refresh is called on it.
                if (EditorTypeClass.UseTaskSubtaskEditor)
                {
                    ClassificationEditorTS classificationEditor;
                    AutoClassifyTORRIDOR autoClassification = dataService.GetAutoClassifyTORRIDOR();
                    if (autoClassification != null)
                    {
                        classificationEditor = new ClassificationEditorTS(new XMLValue(autoClassification.MatterId,
                        autoClassification.TaskId,
                        autoClassification.SubTaskId), false);
                    }
                    else
                    {
                        classificationEditor = new ClassificationEditorTS(null, false);
                        classificationEditor.Refresh();
                    }
                    classificationEditor.Text = "AutoClassification - Classification Editor";
                    classificationEditor.BackColor = Color.FromArgb(165, 185, 209);
                    classificationEditor.ShowDialog();
                    // The result is read before Dispose so the choice made in the dialog outlives
                    // it; a null result resets the bar to "Select" below.
                    xmlOB = classificationEditor.ClassificationXMLOB;
                    classificationEditor.Dispose();
                    classificationEditor = null;
                }
                else
                {
                    ClassificationEditorWTS classificationEditor;
                    AutoClassifyTORRIDOR autoClassification = dataService.GetAutoClassifyTORRIDOR();
                    if (autoClassification != null)
                    {
                        classificationEditor = new ClassificationEditorWTS(new XMLValue(autoClassification.MatterId), false);
                    }
                    else
                    {
                        classificationEditor = new ClassificationEditorWTS(null, false);
                        classificationEditor.Refresh();
                    }
                    classificationEditor.Text = "AutoClassification - Classification Editor";
                    classificationEditor.BackColor = Color.FromArgb(165, 185, 209);
                    classificationEditor.ShowDialog();
                    xmlOB = classificationEditor.ClassificationXMLOB;
                    classificationEditor.Dispose();
                    classificationEditor = null;
                }

                if (xmlOB != null)
                {
                    if (xmlOB.TerminalNodeId.HasValue)
                    {
                        // The text is a path whose segments are separated by backslashes or
                        // slashes. When it comes back empty, nothing is saved and the bar keeps
                        // its previous state.
                        string text = dataService.GetClassificationTextFromClassificationIdNew(xmlOB.TerminalNodeId.Value);

                        if (!string.IsNullOrEmpty(text))
                        {
                            dataService.UpdateAutoClassifyTORRIDOR(xmlOB.TerminalNodeId, xmlOB.TaskId, xmlOB.SubTaskId);

                            // Only the last segment goes on the label, while the full path goes in
                            // the tooltip. For "A\B/C" the label shows "C", and text with no
                            // separator is shown whole.
                            string[] splitText = text.Split('\\', '/');
                            labelMsg.Text = splitText[splitText.Length - 1];
                            // RemoveAll clears every tooltip, so the drag hint on button1 has to
                            // be set again each time the label's tooltip changes.
                            toolTip1.RemoveAll();
                            toolTip1.SetToolTip(button1, "Drag to move Velveza Bubble\nToggle-Off from Velveza Panel to hide");
                            toolTip1.SetToolTip(labelMsg, text);

                            Constants.ToastNotification("Timesheet will be Auto-Classified", 3000);
                            btnAction.Image = Resources._009_bin_with_lid;
                            btnAction.Tag = "Clear";
                        }
                        else
                        {
                            Constants.ToastNotification("Sync in progress, Please retry later", 3000);
                        }
                    }
                    else
                    {
                        labelMsg.Text = "Select to Auto-Classify";
                        btnAction.Image = Resources._010_ellipsis;
                        btnAction.Tag = "Select";
                    }
                }
                else
                {
                    labelMsg.Text = "Select to Auto-Classify";
                    btnAction.Image = Resources._010_ellipsis;
                    btnAction.Tag = "Select";
                }
                #endregion
            }
        }

        private void labelMsg_MouseDown(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Public so the owner can switch modes after construction. Each call rewrites colours,
        /// visibility, label text, tooltips, the label click handler, and btnAction's Tag and
        /// Enabled from scratch.
        /// </summary>
        public void setIncognitoMode(bool incognitoMode)
        {
            if (incognitoMode)
            {
                labelMsg.Text = "Privacy Mode";
                btnAction.Image = Resources._010_ellipsis;
                btnAction.Tag = "Select";
                btnAction.Enabled = false;
                // In incognito mode the label no longer opens the editor; removing a handler that
                // is not attached does nothing.
                this.labelMsg.Click -= new System.EventHandler(labelMsg_Click);
                toolTip1.RemoveAll();
                toolTip1.SetToolTip(button1, "Drag to move Velveza Bubble\nToggle-Off from Velveza Panel to hide");
                this.BackColor = Color.FromArgb(53, 54, 58);
                labelMsg.BackColor = Color.FromArgb(53, 54, 58);
                btnAction.Hide();
                button1.BackColor = Color.FromArgb(53, 54, 58);
                // ForeColor matches BackColor so any button text blends into the bar.
                button1.ForeColor = Color.FromArgb(53, 54, 58);

            }
            else
            {
                btnAction.Enabled = true;
                #region Fill Auto-Classification
                // Removing before adding keeps exactly one subscription however many times this
                // method runs. Delegates for the same method on the same instance compare equal,
                // so the new EventHandler removes the one already attached.
                this.labelMsg.Click -= new System.EventHandler(labelMsg_Click);
                this.labelMsg.Click += new System.EventHandler(labelMsg_Click);
                this.BackColor = Color.FromArgb(244, 122, 62);
                labelMsg.BackColor = Color.FromArgb(244, 122, 62);
                btnAction.Show();
                btnAction.BackColor = Color.FromArgb(244, 122, 62);
                button1.BackColor = Color.FromArgb(244, 122, 62);
                button1.ForeColor = Color.FromArgb(244, 122, 62);
                IDataService dataService = DataServiceHelper.GetDataService();

                // Without the auto-classify permission, the bar shows a disabled state and the
                // label stops responding to clicks.
                if (dataService.GetAllowAutoClassifyPermission())
                {
                    AutoClassifyTORRIDOR autoClassification = dataService.GetAutoClassifyTORRIDOR();
                    // MatterId is read through a null-conditional, so a missing record gives null.
                    // The lifted comparison is then false, and the bar falls into the "Select"
                    // branch.
                    if (autoClassification?.MatterId > 0)
                    {
                        this.labelMsg.Click -= new System.EventHandler(labelMsg_Click);
                        this.labelMsg.Click += new System.EventHandler(labelMsg_Click);
                        string text = dataService.GetClassificationTextFromClassificationIdNew(autoClassification.MatterId);
                        if (!string.IsNullOrEmpty(text))
                        {
                            string[] splitText = text.Split('\\', '/');
                            labelMsg.Text = splitText[splitText.Length - 1];
                        }
                        else
                        {
                            // An empty text still leaves the bar in the "Clear" state below,
                            // because a saved record exists to delete.
                            labelMsg.Text = "Sync in Progress";
                        }
                        if (autoClassification.TaskId > 0)
                        {
                            // Task and subtask names are added as extra tooltip lines only when
                            // their ids are positive. If a lookup returns null, only the line
                            // break is appended.
                            text += "\n" + dataService.GetTask((int)autoClassification.TaskId)?.MatterTaskName;
                        }
                        if (autoClassification.SubTaskId > 0)
                        {
                            text += "\n" + dataService.GetSubTask((int)autoClassification.SubTaskId)?.MatterSubTaskName;
                        }
                        toolTip1.RemoveAll();
                        toolTip1.SetToolTip(button1, "Drag to move Velveza Bubble\nToggle-Off from Velveza Panel to hide");
                        toolTip1.SetToolTip(labelMsg, text);
                        btnAction.Image = Resources._009_bin_with_lid;
                        btnAction.Tag = "Clear";
                        btnAction.Enabled = true;
                    }
                    else
                    {
                        toolTip1.RemoveAll();
                        toolTip1.SetToolTip(button1, "Drag to move Velveza Bubble\nToggle-Off from Velveza Panel to hide");
                        this.labelMsg.Click -= new System.EventHandler(labelMsg_Click);
                        this.labelMsg.Click += new System.EventHandler(labelMsg_Click);
                        labelMsg.Text = "Select to Auto-Classify";
                        btnAction.Image = Resources._010_ellipsis;
                        btnAction.Tag = "Select";
                        btnAction.Enabled = true;
                    }
                }
                else
                {
                    toolTip1.RemoveAll();
                    toolTip1.SetToolTip(button1, "Drag to move Velveza Bubble\nToggle-Off from Velveza Panel to hide");
                    this.labelMsg.Click -= new System.EventHandler(labelMsg_Click);
                    labelMsg.Text = "Auto-Classify Disabled";
                    btnAction.Image = Resources._010_ellipsis;
                    btnAction.Tag = "Select";
                    btnAction.Enabled = false;
                }
                #endregion
            }
        }

        /// <summary>
        /// Only a left press starts a drag. The button's mouse capture is released and a caption
        /// press is sent to this window, so the system moves the whole form until the button is let
        /// go.
        /// </summary>
        private void button1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                ReleaseCapture();
                SendMessage(this.Handle, WM_NCLBUTTONDOWN, HT_CAPTION, 0);
            }
        }

        /// <summary>
        /// Follows the same editor flow as btnAction's non-"Clear" branch, but runs whatever the
        /// current Tag is, so clicking the label replaces a saved classification directly. Here the
        /// task and subtask names are also appended to the text.
        /// </summary>
        private void labelMsg_Click(object sender, EventArgs e)
        {
            #region Edit Auto-Classification
            IDataService dataService = DataServiceHelper.GetDataService();
            XMLValue xmlOB = null;
            if (EditorTypeClass.UseTaskSubtaskEditor)
            {
                ClassificationEditorTS classificationEditor;
                AutoClassifyTORRIDOR autoClassification = dataService.GetAutoClassifyTORRIDOR();
                if (autoClassification != null)
                {
                    classificationEditor = new ClassificationEditorTS(new XMLValue(autoClassification.MatterId,
                    autoClassification.TaskId,
                    autoClassification.SubTaskId), false);
                }
                else
                {
                    classificationEditor = new ClassificationEditorTS(null, false);
                    classificationEditor.Refresh();
                }
                classificationEditor.Text = "AutoClassification - Classification Editor";
                classificationEditor.BackColor = Color.FromArgb(165, 185, 209);
                classificationEditor.ShowDialog();
                xmlOB = classificationEditor.ClassificationXMLOB;
                classificationEditor.Dispose();
                classificationEditor = null;
            }
            else
            {
                ClassificationEditorWTS classificationEditor;
                AutoClassifyTORRIDOR autoClassification = dataService.GetAutoClassifyTORRIDOR();
                if (autoClassification != null)
                {
                    classificationEditor = new ClassificationEditorWTS(new XMLValue(autoClassification.MatterId), false);
                }
                else
                {
                    classificationEditor = new ClassificationEditorWTS(null, false);
                    classificationEditor.Refresh();
                }
                classificationEditor.Text = "AutoClassification - Classification Editor";
                classificationEditor.BackColor = Color.FromArgb(165, 185, 209);
                classificationEditor.ShowDialog();
                xmlOB = classificationEditor.ClassificationXMLOB;
                classificationEditor.Dispose();
                classificationEditor = null;
            }

            if (xmlOB != null)
            {
                if (xmlOB.TerminalNodeId.HasValue)
                {
                    string text = dataService.GetClassificationTextFromClassificationIdNew(xmlOB.TerminalNodeId.Value);
                    // Whether the text was found is captured before the task and subtask lines are
                    // appended, because those line breaks make the text non-empty even when the
                    // lookup returned nothing.
                    bool synced = !string.IsNullOrEmpty(text);
                    if (xmlOB.TaskId > 0)
                    {
                        text += "\n" + dataService.GetTask((int)xmlOB.TaskId)?.MatterTaskName;
                    }
                    if (xmlOB.SubTaskId > 0)
                    {
                        text += "\n" + dataService.GetSubTask((int)xmlOB.SubTaskId)?.MatterSubTaskName;
                    }

                    if (synced)
                    {
                        dataService.UpdateAutoClassifyTORRIDOR(xmlOB.TerminalNodeId, xmlOB.TaskId, xmlOB.SubTaskId);

                        // The split runs over the text with the appended lines included. The label
                        // therefore gets everything after the last separator, including any task
                        // and subtask names on the following lines.
                        string[] splitText = text.Split('\\', '/');
                        labelMsg.Text = splitText[splitText.Length - 1];
                        toolTip1.RemoveAll();
                        toolTip1.SetToolTip(button1, "Drag to move Velveza Bubble\nToggle-Off from Velveza Panel to hide");
                        toolTip1.SetToolTip(labelMsg, text);

                        Constants.ToastNotification("Timesheet will be Auto-Classified", 3000);
                        btnAction.Image = Resources._009_bin_with_lid;
                        btnAction.Tag = "Clear";
                    }
                    else
                    {
                        Constants.ToastNotification("Sync in progress, Please retry later", 3000);
                    }
                }
                else
                {
                    labelMsg.Text = "Select to Auto-Classify";
                    btnAction.Image = Resources._010_ellipsis;
                    btnAction.Tag = "Select";
                }
            }
            else
            {
                labelMsg.Text = "Select to Auto-Classify";
                btnAction.Image = Resources._010_ellipsis;
                btnAction.Tag = "Select";
            }
            #endregion
        }

        /// <summary>
        /// components owns toolTip1, so disposing it releases the tooltip along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds three docked controls inside a 350x32 client area. Controls added later are
        /// docked first, so button1 on the left and btnAction on the right each take a 38-pixel
        /// edge, and labelMsg fills the remaining 274 pixels. btnAction gets no image here;
        /// setIncognitoMode assigns it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmFloatingBubble));
            this.btnAction = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.labelMsg = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // btnAction
            // 
            this.btnAction.BackColor = System.Drawing.Color.FromArgb(244, 122, 62);
            this.btnAction.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnAction.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAction.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnAction.FlatAppearance.BorderSize = 0;
            this.btnAction.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnAction.Font = new System.Drawing.Font("Consolas", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnAction.ForeColor = System.Drawing.Color.FromArgb(244, 122, 62);
            this.btnAction.Location = new System.Drawing.Point(312, 0);
            this.btnAction.Name = "btnAction";
            this.btnAction.Size = new System.Drawing.Size(38, 32);
            this.btnAction.TabIndex = 1;
            this.btnAction.UseVisualStyleBackColor = false;
            this.btnAction.Click += new System.EventHandler(this.btnAction_Click);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.Color.FromArgb(244, 122, 62);
            this.button1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.button1.Cursor = System.Windows.Forms.Cursors.SizeAll;
            this.button1.Dock = System.Windows.Forms.DockStyle.Left;
            this.button1.FlatAppearance.BorderSize = 0;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.Font = new System.Drawing.Font("Consolas", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button1.ForeColor = System.Drawing.Color.FromArgb(244, 122, 62);
            this.button1.Image = ((System.Drawing.Image)(resources.GetObject("button1.Image")));
            this.button1.Location = new System.Drawing.Point(0, 0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(38, 32);
            this.button1.TabIndex = 3;
            this.button1.UseVisualStyleBackColor = false;
            this.button1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.button1_MouseDown);
            // 
            // labelMsg
            // 
            this.labelMsg.AutoEllipsis = true;
            this.labelMsg.BackColor = System.Drawing.Color.FromArgb(244, 122, 62);
            this.labelMsg.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelMsg.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelMsg.Font = new System.Drawing.Font("Calibri", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelMsg.ForeColor = System.Drawing.Color.White;
            this.labelMsg.Location = new System.Drawing.Point(38, 0);
            this.labelMsg.Name = "labelMsg";
            this.labelMsg.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.labelMsg.Size = new System.Drawing.Size(274, 32);
            this.labelMsg.TabIndex = 4;
            this.labelMsg.Text = "label1";
            this.labelMsg.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.labelMsg.UseCompatibleTextRendering = true;
            // 
            // frmFloatingBubble
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlText;
            this.ClientSize = new System.Drawing.Size(350, 32);
            this.Controls.Add(this.labelMsg);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.btnAction);
            this.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "frmFloatingBubble";
            this.Opacity = 0.9D;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Velveza Bubble";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.toast_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.toast_MouseDown);
            this.MouseHover += new System.EventHandler(this.toast_MouseHover);
            this.ResumeLayout(false);
        }
    }
}
