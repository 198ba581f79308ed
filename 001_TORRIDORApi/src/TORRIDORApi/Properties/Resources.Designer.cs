namespace WinFApplicationTimer.Properties
{
    /// <summary>
    /// The desktop timer app's images, from Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static readonly System.Resources.ResourceManager resourceMan = new System.Resources.ResourceManager("WinFApplicationTimer.Properties.Resources", typeof(Resources).Assembly);

        internal static System.Drawing.Bitmap _010_ellipsis { get { return (System.Drawing.Bitmap)resourceMan.GetObject("010_ellipsis"); } }

        internal static System.Drawing.Bitmap _009_bin_with_lid { get { return (System.Drawing.Bitmap)resourceMan.GetObject("009_bin_with_lid"); } }
    }
}
