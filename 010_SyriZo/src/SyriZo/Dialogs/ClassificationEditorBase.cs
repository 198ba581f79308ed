using System.Threading.Tasks;
using System.Windows.Forms;

namespace SyriZo
{
    /// <summary>
    /// What every classification dialog does: label its levels and fill its drop-downs.
    /// </summary>
    public abstract class IClassificationEditor : Form
    {
        public abstract void GetLabelText();

        public abstract Task<bool> UpdateClassificationDropdown(TORRIDORType? changeType = null, int value = -1, bool sync = false);
    }

    /// <summary>
    /// A classification dialog that hands back the chosen classification.
    /// </summary>
    public abstract class ClassificationEditorBase : IClassificationEditor
    {
        public XMLValue ClassificationXMLOB { get; set; }
    }
}
