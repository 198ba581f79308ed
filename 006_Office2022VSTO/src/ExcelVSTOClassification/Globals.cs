namespace ExcelVSTOClassification
{
    /// <summary>
    /// VSTO's generated Globals: the add-in, the factory it was built with and its ribbons.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "14.0.0.0")]
    internal sealed partial class Globals
    {
        private Globals()
        {
        }

        internal static ThisAddIn ThisAddIn { get; set; }

        internal static global::Microsoft.Office.Tools.Excel.ApplicationFactory Factory { get; set; }

        internal static ThisRibbonCollection Ribbons { get { return new ThisRibbonCollection(Factory.GetRibbonFactory()); } }
    }
}
