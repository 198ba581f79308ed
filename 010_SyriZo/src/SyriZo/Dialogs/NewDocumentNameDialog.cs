using System.Drawing;
using System.Windows.Forms;

namespace SyriZo
{
    /// <summary>
    /// Asks the name under which the Office add-ins save a document in its matter's folder (Save, or Rename when the name is taken).
    /// </summary>
    public class NewDocumentNameDialog : Form
    {
        public readonly TextBox FileNameTextBox = new TextBox { Name = "FileNameTextBox", Location = new Point(15, 35), Width = 310 };
        public readonly Button SaveButton = new Button { Name = "SaveButton", Text = "Save", Location = new Point(165, 70), DialogResult = DialogResult.OK };
        public readonly Button CancelDialogButton = new Button { Name = "CancelDialogButton", Text = "Cancel", Location = new Point(250, 70), DialogResult = DialogResult.Cancel };

        public NewDocumentNameDialog(string fileName)
        {
            Text = "Save File";
            ClientSize = new Size(340, 105);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = MinimizeBox = false;
            Controls.Add(new Label { Text = "File name:", Location = new Point(15, 12), Width = 310 });
            Controls.AddRange(new Control[] { FileNameTextBox, SaveButton, CancelDialogButton });
            FileNameTextBox.Text = fileName;
            AcceptButton = SaveButton;
            CancelButton = CancelDialogButton;
        }

        public string FileName => FileNameTextBox.Text.Trim();

        /// <summary>The dialog renames a file whose name is already taken in the folder.</summary>
        public void ChangeTextOfButton()
        {
            SaveButton.Text = "Rename";
        }
    }
}
