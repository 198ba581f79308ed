namespace SyriZo
{
    partial class ClassificationEditorTS
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ClassificationEditorTS));
            this.GroupDropDown = new System.Windows.Forms.ComboBox();
            this.ClassifyButton = new System.Windows.Forms.Button();
            this.MatterDropDown = new System.Windows.Forms.ComboBox();
            this.ClientDropDown = new System.Windows.Forms.ComboBox();
            this.lblLevelOne = new System.Windows.Forms.Label();
            this.lblLevelThree = new System.Windows.Forms.Label();
            this.lblLevelTwo = new System.Windows.Forms.Label();
            this.DiscardButton = new System.Windows.Forms.Button();
            this.UpdateClassificationButton = new System.Windows.Forms.Button();
            this.btnReset = new System.Windows.Forms.Button();
            this.SyncButton = new System.Windows.Forms.Button();
            this.lblTask = new System.Windows.Forms.Label();
            this.lblSubTask = new System.Windows.Forms.Label();
            this.taskDropDown = new System.Windows.Forms.ComboBox();
            this.subTaskDropDown = new System.Windows.Forms.ComboBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // GroupDropDown
            // 
            this.GroupDropDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.GroupDropDown.FormattingEnabled = true;
            this.GroupDropDown.Location = new System.Drawing.Point(38, 30);
            this.GroupDropDown.Name = "GroupDropDown";
            this.GroupDropDown.Size = new System.Drawing.Size(348, 22);
            this.GroupDropDown.TabIndex = 1;
            this.GroupDropDown.SelectedIndexChanged += new System.EventHandler(this.GroupDropDown_SelectedIndexChanged);
            this.GroupDropDown.SelectionChangeCommitted += new System.EventHandler(this.GroupDropDown_SelectionChangeCommitted);
            this.GroupDropDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.GroupDropDown_KeyPress);
            this.GroupDropDown.Validated += new System.EventHandler(this.GroupDropDown_Validated);
            // 
            // ClassifyButton
            // 
            this.ClassifyButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(87)))), ((int)(((byte)(154)))));
            this.ClassifyButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ClassifyButton.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ClassifyButton.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClassifyButton.Location = new System.Drawing.Point(134, 260);
            this.ClassifyButton.Name = "ClassifyButton";
            this.ClassifyButton.Size = new System.Drawing.Size(75, 32);
            this.ClassifyButton.TabIndex = 4;
            this.ClassifyButton.Text = "Classify";
            this.ClassifyButton.UseVisualStyleBackColor = false;
            this.ClassifyButton.Click += new System.EventHandler(this.ClassifyButton_Click);
            this.ClassifyButton.MouseEnter += new System.EventHandler(this.ClassifyButton_MouseEnter);
            this.ClassifyButton.MouseLeave += new System.EventHandler(this.ClassifyButton_MouseLeave);
            // 
            // MatterDropDown
            // 
            this.MatterDropDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.MatterDropDown.FormattingEnabled = true;
            this.MatterDropDown.Location = new System.Drawing.Point(38, 128);
            this.MatterDropDown.Name = "MatterDropDown";
            this.MatterDropDown.Size = new System.Drawing.Size(348, 22);
            this.MatterDropDown.TabIndex = 3;
            this.MatterDropDown.SelectionChangeCommitted += new System.EventHandler(this.MatterDropDown_SelectionChangeCommitted);
            this.MatterDropDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MatterDropDown_KeyPress);
            this.MatterDropDown.Validated += new System.EventHandler(this.MatterDropDown_Validated);
            // 
            // ClientDropDown
            // 
            this.ClientDropDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ClientDropDown.FormattingEnabled = true;
            this.ClientDropDown.Location = new System.Drawing.Point(38, 79);
            this.ClientDropDown.Name = "ClientDropDown";
            this.ClientDropDown.Size = new System.Drawing.Size(348, 22);
            this.ClientDropDown.TabIndex = 2;
            this.ClientDropDown.SelectedIndexChanged += new System.EventHandler(this.ClientDropDown_SelectedIndexChanged);
            this.ClientDropDown.SelectionChangeCommitted += new System.EventHandler(this.ClientDropDown_SelectionChangeCommitted);
            this.ClientDropDown.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ClientDropDown_KeyPress);
            this.ClientDropDown.Validated += new System.EventHandler(this.ClientDropDown_Validated);
            // 
            // lblLevelOne
            // 
            this.lblLevelOne.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLevelOne.Font = new System.Drawing.Font("Verdana", 8F);
            this.lblLevelOne.Location = new System.Drawing.Point(35, 3);
            this.lblLevelOne.Name = "lblLevelOne";
            this.lblLevelOne.Size = new System.Drawing.Size(114, 21);
            this.lblLevelOne.TabIndex = 7;
            this.lblLevelOne.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lblLevelThree
            // 
            this.lblLevelThree.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLevelThree.Font = new System.Drawing.Font("Verdana", 8F);
            this.lblLevelThree.Location = new System.Drawing.Point(35, 104);
            this.lblLevelThree.Name = "lblLevelThree";
            this.lblLevelThree.Size = new System.Drawing.Size(114, 21);
            this.lblLevelThree.TabIndex = 8;
            this.lblLevelThree.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lblLevelTwo
            // 
            this.lblLevelTwo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLevelTwo.Font = new System.Drawing.Font("Verdana", 8F);
            this.lblLevelTwo.Location = new System.Drawing.Point(35, 55);
            this.lblLevelTwo.Name = "lblLevelTwo";
            this.lblLevelTwo.Size = new System.Drawing.Size(114, 21);
            this.lblLevelTwo.TabIndex = 9;
            this.lblLevelTwo.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // DiscardButton
            // 
            this.DiscardButton.BackColor = System.Drawing.Color.OrangeRed;
            this.DiscardButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.DiscardButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.DiscardButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.DiscardButton.ForeColor = System.Drawing.SystemColors.ButtonHighlight;
            this.DiscardButton.Location = new System.Drawing.Point(528, 1);
            this.DiscardButton.Name = "DiscardButton";
            this.DiscardButton.Size = new System.Drawing.Size(0, 0);
            this.DiscardButton.TabIndex = 8;
            this.DiscardButton.Text = "X";
            this.DiscardButton.UseVisualStyleBackColor = false;
            this.DiscardButton.Click += new System.EventHandler(this.DiscardButton_Click);
            // 
            // UpdateClassificationButton
            // 
            this.UpdateClassificationButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.UpdateClassificationButton.Location = new System.Drawing.Point(555, -2);
            this.UpdateClassificationButton.Name = "UpdateClassificationButton";
            this.UpdateClassificationButton.Size = new System.Drawing.Size(0, 0);
            this.UpdateClassificationButton.TabIndex = 6;
            this.UpdateClassificationButton.Text = "Update Classification";
            this.UpdateClassificationButton.UseVisualStyleBackColor = true;
            this.UpdateClassificationButton.Visible = false;
            this.UpdateClassificationButton.Click += new System.EventHandler(this.UpdateClassificationButton_Click);
            // 
            // btnReset
            // 
            this.btnReset.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(87)))), ((int)(((byte)(154)))));
            this.btnReset.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnReset.Font = new System.Drawing.Font("Verdana", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnReset.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.btnReset.Location = new System.Drawing.Point(215, 260);
            this.btnReset.Name = "btnReset";
            this.btnReset.Size = new System.Drawing.Size(75, 32);
            this.btnReset.TabIndex = 5;
            this.btnReset.Text = "Reset";
            this.btnReset.UseVisualStyleBackColor = false;
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            this.btnReset.MouseEnter += new System.EventHandler(this.btnReset_MouseEnter);
            this.btnReset.MouseLeave += new System.EventHandler(this.btnReset_MouseLeave);
            // 
            // SyncButton
            // 
            this.SyncButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(87)))), ((int)(((byte)(154)))));
            this.SyncButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.SyncButton.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.SyncButton.ForeColor = System.Drawing.SystemColors.ControlLightLight;
            this.SyncButton.Location = new System.Drawing.Point(134, 296);
            this.SyncButton.Name = "SyncButton";
            this.SyncButton.Size = new System.Drawing.Size(156, 23);
            this.SyncButton.TabIndex = 7;
            this.SyncButton.Text = "Re-Sync";
            this.SyncButton.UseVisualStyleBackColor = false;
            this.SyncButton.Click += new System.EventHandler(this.SyncButton_Click);
            this.SyncButton.MouseEnter += new System.EventHandler(this.SyncButton_MouseEnter);
            this.SyncButton.MouseLeave += new System.EventHandler(this.SyncButton_MouseLeave);
            // 
            // lblTask
            // 
            this.lblTask.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTask.Font = new System.Drawing.Font("Verdana", 8F);
            this.lblTask.Location = new System.Drawing.Point(35, 156);
            this.lblTask.Name = "lblTask";
            this.lblTask.Size = new System.Drawing.Size(114, 21);
            this.lblTask.TabIndex = 13;
            this.lblTask.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // lblSubTask
            // 
            this.lblSubTask.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblSubTask.Font = new System.Drawing.Font("Verdana", 8F);
            this.lblSubTask.Location = new System.Drawing.Point(35, 205);
            this.lblSubTask.Name = "lblSubTask";
            this.lblSubTask.Size = new System.Drawing.Size(114, 21);
            this.lblSubTask.TabIndex = 12;
            this.lblSubTask.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // taskDropDown
            // 
            this.taskDropDown.Enabled = false;
            this.taskDropDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.taskDropDown.FormattingEnabled = true;
            this.taskDropDown.Location = new System.Drawing.Point(38, 180);
            this.taskDropDown.Name = "taskDropDown";
            this.taskDropDown.Size = new System.Drawing.Size(348, 22);
            this.taskDropDown.TabIndex = 10;
            this.taskDropDown.SelectedIndexChanged += new System.EventHandler(this.taskDropDown_SelectedIndexChanged);
            // 
            // subTaskDropDown
            // 
            this.subTaskDropDown.Enabled = false;
            this.subTaskDropDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.subTaskDropDown.FormattingEnabled = true;
            this.subTaskDropDown.Location = new System.Drawing.Point(38, 229);
            this.subTaskDropDown.Name = "subTaskDropDown";
            this.subTaskDropDown.Size = new System.Drawing.Size(348, 22);
            this.subTaskDropDown.TabIndex = 11;
            // 
            // progressBar1
            // 
            this.progressBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.progressBar1.Location = new System.Drawing.Point(0, 331);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(424, 10);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 14;
            // 
            // ClassificationEditorTS
            // 
            this.AcceptButton = this.ClassifyButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(210)))), ((int)(((byte)(210)))), ((int)(((byte)(210)))));
            this.CancelButton = this.DiscardButton;
            this.ClientSize = new System.Drawing.Size(424, 341);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.lblTask);
            this.Controls.Add(this.lblSubTask);
            this.Controls.Add(this.taskDropDown);
            this.Controls.Add(this.subTaskDropDown);
            this.Controls.Add(this.btnReset);
            this.Controls.Add(this.UpdateClassificationButton);
            this.Controls.Add(this.DiscardButton);
            this.Controls.Add(this.lblLevelTwo);
            this.Controls.Add(this.lblLevelThree);
            this.Controls.Add(this.lblLevelOne);
            this.Controls.Add(this.SyncButton);
            this.Controls.Add(this.ClientDropDown);
            this.Controls.Add(this.MatterDropDown);
            this.Controls.Add(this.ClassifyButton);
            this.Controls.Add(this.GroupDropDown);
            this.Font = new System.Drawing.Font("Verdana", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ClassificationEditorTS";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Classification Editor";
            this.Click += new System.EventHandler(this.ClassificationEditorTS_Click);
            this.ResumeLayout(false);

        }

        #endregion
        private System.Windows.Forms.ComboBox GroupDropDown;
        private System.Windows.Forms.Button ClassifyButton;
        private System.Windows.Forms.ComboBox MatterDropDown;
        private System.Windows.Forms.ComboBox ClientDropDown;
        private System.Windows.Forms.Button SyncButton;
        private System.Windows.Forms.Label lblLevelOne;
        private System.Windows.Forms.Label lblLevelThree;
        private System.Windows.Forms.Label lblLevelTwo;
        private System.Windows.Forms.Button DiscardButton;
        private System.Windows.Forms.Button UpdateClassificationButton;
        private System.Windows.Forms.Button btnReset;
        private System.Windows.Forms.Label lblTask;
        private System.Windows.Forms.Label lblSubTask;
        private System.Windows.Forms.ComboBox taskDropDown;
        private System.Windows.Forms.ComboBox subTaskDropDown;
        private System.Windows.Forms.ProgressBar progressBar1;
    }
}
