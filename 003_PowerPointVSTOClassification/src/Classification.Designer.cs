namespace PowerPointVSTOClassification
{
    partial class Classification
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.VelvezaTab = this.Factory.CreateRibbonTab();
            this.ClassificationLabelGroup = this.Factory.CreateRibbonGroup();
            this.ClassificationGroup = this.Factory.CreateRibbonButton();
            this.ClassificationClient = this.Factory.CreateRibbonButton();
            this.ClassificationMatter = this.Factory.CreateRibbonButton();
            this.Separator = this.Factory.CreateRibbonSeparator();
            this.ClassifyButton = this.Factory.CreateRibbonButton();
            this.VelvezaTab.SuspendLayout();
            this.ClassificationLabelGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // VelvezaTab
            // 
            this.VelvezaTab.ControlId.ControlIdType = Microsoft.Office.Tools.Ribbon.RibbonControlIdType.Office;
            this.VelvezaTab.ControlId.OfficeId = "TabHome";
            this.VelvezaTab.Groups.Add(this.ClassificationLabelGroup);
            this.VelvezaTab.Label = "TabHome";
            this.VelvezaTab.Name = "VelvezaTab";
            this.VelvezaTab.Position = this.Factory.RibbonPosition.AfterOfficeId("GroupClipboard");
            // 
            // ClassificationLabelGroup
            // 
            this.ClassificationLabelGroup.Items.Add(this.ClassificationGroup);
            this.ClassificationLabelGroup.Items.Add(this.ClassificationClient);
            this.ClassificationLabelGroup.Items.Add(this.ClassificationMatter);
            this.ClassificationLabelGroup.Items.Add(this.Separator);
            this.ClassificationLabelGroup.Items.Add(this.ClassifyButton);
            this.ClassificationLabelGroup.Label = "Velveza";
            this.ClassificationLabelGroup.Name = "ClassificationLabelGroup";
            this.ClassificationLabelGroup.Position = this.Factory.RibbonPosition.AfterOfficeId("GroupClipboard");
            // 
            // ClassificationGroup
            // 
            this.ClassificationGroup.Label = "Unclassified";
            this.ClassificationGroup.Name = "ClassificationGroup";
            this.ClassificationGroup.ShowLabel = false;
            // 
            // ClassificationClient
            // 
            this.ClassificationClient.Label = "Unclassified";
            this.ClassificationClient.Name = "ClassificationClient";
            this.ClassificationClient.ShowLabel = false;
            // 
            // ClassificationMatter
            // 

            this.ClassificationMatter.Label = "Unclassified";
            this.ClassificationMatter.Name = "ClassificationMatter";
            this.ClassificationMatter.ShowLabel = false;
            // 
            // Separator
            // 
            this.Separator.Name = "Separator";
            // 
            // ClassifyButton
            // 
            this.ClassifyButton.ControlSize = Microsoft.Office.Core.RibbonControlSize.RibbonControlSizeLarge;
            this.ClassifyButton.Description = "Classify";
            this.ClassifyButton.Image = global::PowerPointVSTOClassification.Properties.Resources.Classify;
            this.ClassifyButton.Label = "Classify";
            this.ClassifyButton.Name = "ClassifyButton";
            this.ClassifyButton.ShowImage = true;
            this.ClassifyButton.Click += new Microsoft.Office.Tools.Ribbon.RibbonControlEventHandler(this.ViewClassificationButton_Click);
            // 
            // Classification
            // 
            this.Name = "Classification";
            this.RibbonType = "Microsoft.PowerPoint.Presentation";
            this.Tabs.Add(this.VelvezaTab);
            this.VelvezaTab.ResumeLayout(false);
            this.VelvezaTab.PerformLayout();
            this.ClassificationLabelGroup.ResumeLayout(false);
            this.ClassificationLabelGroup.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        internal Microsoft.Office.Tools.Ribbon.RibbonTab VelvezaTab;
        internal Microsoft.Office.Tools.Ribbon.RibbonGroup ClassificationLabelGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonSeparator Separator;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton ClassificationGroup;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton ClassificationClient;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton ClassificationMatter;
        internal Microsoft.Office.Tools.Ribbon.RibbonButton ClassifyButton;
    }
}
