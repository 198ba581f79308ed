namespace PowerPointVSTOClassification.Properties
{
    /// <summary>
    /// The ribbon's images (Resources.resx in the designer), as blank placeholders.
    /// </summary>
    internal static class Resources
    {
        internal static System.Drawing.Bitmap Classify { get { return new System.Drawing.Bitmap(32, 32); } }

        internal static System.Drawing.Bitmap Edit { get { return new System.Drawing.Bitmap(32, 32); } }
    }
}
