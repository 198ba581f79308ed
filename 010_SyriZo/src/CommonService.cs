using System;
using System.IO;

namespace SyriZo
{
    /// <summary>
    /// Helpers that the Office add-ins call by their simple names (using static): Constants' extension methods as plain methods, and the web cache folder.
    /// </summary>
    public static class CommonService
    {
        public static string GetSafePath(string path)
        {
            return path.GetSafePath();
        }

        public static string GetSafeFilename(string fileName)
        {
            return fileName.GetSafeFilename();
        }

        public static string SerializeObject<T>(T value)
        {
            return value.SerializeObject();
        }

        /// <summary>
        /// The folder of documents opened from the web (Windows' INetCache); where the system names none (Mono), its Windows place under the local application data.
        /// </summary>
        public static string InternetCache
        {
            get
            {
                var path = Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
                return path != "" ? path : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Microsoft", "Windows", "INetCache");
            }
        }
    }
}
