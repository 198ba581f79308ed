using System.Threading.Tasks;
using System.Windows.Forms;

namespace SyriZo
{
    /// <summary>
    /// What every classification dialog does: label its levels, fill its drop-downs and hand back the chosen classification.
    /// </summary>
    public abstract class IClassificationEditor : Form
    {
        public XMLValue ClassificationXMLOB { get; set; }

        public abstract void GetLabelText();

        public abstract Task<bool> UpdateClassificationDropdown(TORRIDORType? changeType = null, int value = -1, bool sync = false);
    }

    /// <summary>
    /// A classification dialog of the newer tree (ClassificationEditorWTS, ClassificationEditorTS).
    /// </summary>
    public abstract class ClassificationEditorBase : IClassificationEditor
    {
    }
}
