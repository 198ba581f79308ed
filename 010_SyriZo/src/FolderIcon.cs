/*
 * Customizes and reverts folder icons through the Windows shell. CreateFolderIcon passes an icon
 * path to SHGetSetFolderCustomSettings in write mode. RemoveFolderIcon reverts the folder by
 * deleting its desktop.ini file and clearing the folder's System attribute. Both methods log any
 * exception and return false instead of throwing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SyriZo
{
    public static class FolderIcon
    {

        /// <summary>
        /// Sequential layout with Auto charset lets this struct marshal field by field to the
        /// shell's folder-settings structure, with strings as native text.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct  LPSHFOLDERCUSTOMSETTINGS
        {
            public uint dwSize;
            public uint dwMask;
            public IntPtr pvid;
            public string pszWebViewTemplate;
            public uint cchWebViewTemplate;
            public string pszWebViewTemplateVersion;
            public string pszInfoTip;
            public uint cchInfoTip;
            public IntPtr pclsid;
            public uint dwFlags;
            public string pszIconFile;
            public uint cchIconFile;
            public int iIconIndex;
            public string pszLogo;
            public uint cchLogo;
        }

        [DllImport("Shell32.dll", CharSet = CharSet.Auto)]
        private static extern uint SHGetSetFolderCustomSettings(ref LPSHFOLDERCUSTOMSETTINGS pfcs, string pszPath, uint dwReadWrite); 

        public static bool CreateFolderIcon(string folderPath, string iconFilePath)
        {
            try
            {
                LPSHFOLDERCUSTOMSETTINGS folderOptions = new LPSHFOLDERCUSTOMSETTINGS();
                // The mask tells the shell which fields of the struct to read. Only the icon file
                // and index are filled in.
                folderOptions.dwMask = 16;
                folderOptions.pszIconFile = iconFilePath;
                folderOptions.iIconIndex = 0;
                uint FCS_READ = 0x00000001, FCS_FORCEWRITE = 0x00000002;
                // The write mode combines both flags: 0x1 | 0x2 gives 3.
                uint FCS_WRITE = FCS_READ | FCS_FORCEWRITE;
                SHGetSetFolderCustomSettings(ref folderOptions, folderPath, FCS_WRITE);
                // True only means the shell call did not throw.
                return true;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Exception : CreateFolderIcon : FolderPath");
                return false;
            }
        }

        public static bool RemoveFolderIcon(string folderPath)
        {
            try
            {
                FileInfo iniFile = new FileInfo(Path.Combine(folderPath, "desktop.ini"));

                // If the folder has no desktop.ini, nothing is changed and the method reports
                // false.
                if (iniFile.Exists)
                {
                    iniFile.Delete();
                    DirectoryInfo parentDir = new DirectoryInfo(folderPath);
                    // Only the System flag is removed. Any other attributes on the folder stay as
                    // they are.
                    parentDir.Attributes &= ~FileAttributes.System;
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Exception : RemoveFolderIcon : FolderPath : " + folderPath);
                return false;
            }

            
        }
    }
}
