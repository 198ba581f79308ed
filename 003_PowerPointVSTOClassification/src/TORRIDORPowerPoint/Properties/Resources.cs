namespace PowerPointVSTOClassification.Properties
{
    /// <summary>
    /// The ribbon's images (Resources.resx in the designer), as blank placeholders.
    /// </summary>
    internal static class Resources
    {
        internal static System.Drawing.Bitmap Classify => new System.Drawing.Bitmap(32, 32);

        internal static System.Drawing.Bitmap Edit => new System.Drawing.Bitmap(32, 32);
    }
}
