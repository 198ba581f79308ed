using System.Windows.Forms;

namespace SyriZo
{
    /// <summary>
    /// Asks the name under which the Office add-ins save a document in its matter's folder (Save, or Rename when the name is taken).
    /// </summary>
    public partial class NewDocumentNameDialog : Form
    {
        public NewDocumentNameDialog(string fileName)
        {
            InitializeComponent();
            FileNameTextBox.Text = fileName;
        }

        public string FileName { get { return FileNameTextBox.Text.Trim(); } }

        /// <summary>The dialog renames a file whose name is already taken in the folder.</summary>
        public void ChangeTextOfButton()
        {
            SaveButton.Text = "Rename";
        }
    }
}
