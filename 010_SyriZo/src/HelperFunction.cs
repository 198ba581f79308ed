/*
 * Holds static helpers for an Office add-in. One deserializes the first custom XML part of a
 * collection into a typed object under Constants.XMLNameSpace. The others create or delete a
 * hidden read-only ".classification" marker file that holds a GCMID. The file helpers run on
 * background tasks, so callers get no result or error back. Failures are only logged.
 */
using Microsoft.Office.Core;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace SyriZo
{
    public static class HelperFunction 
    {
        /// <summary>
        /// Returns default(T) for a null collection, an empty collection, empty XML, or XML that
        /// fails to deserialize.
        /// </summary>
        public static T GetCustomXmlPartByNamespace<T>(CustomXMLParts xmlParts)
        {
            if (xmlParts == null)
            {
                return default(T);
            }

            if (xmlParts.Count == 0)
            {
                return default(T);
            }

            // Office collections are 1-based, so index 1 is the first part. Any later parts are
            // ignored.
            var strxml = xmlParts[1].XML;

            if (string.IsNullOrEmpty(strxml))
            {
                return default(T);
            }

            var settings = default(T);

            try
            {
                using (var reader = new StringReader(strxml))
                {
                    var serializer = new XmlSerializer(typeof(T), Constants.XMLNameSpace);
                    settings = (T)serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "GetCustomXmlPartByNamespace");
            }

            return settings;

        }

        public static void CreateMetaFile(string path, string GCMID)
        {
            // This is fire-and-forget, so the method returns before the file exists.
            Task.Run(() => {
                try
                {
                    string metaFilePath = Path.Combine(path, ".classification");
                    // An existing marker is left untouched, so its GCMID is never overwritten.
                    if (!File.Exists(metaFilePath))
                    {
                        File.Create(metaFilePath).Close();
                        File.WriteAllText(metaFilePath, GCMID);
                        File.SetAttributes(metaFilePath,
                            FileAttributes.ReadOnly | FileAttributes.Hidden 
                            | FileAttributes.Archive);
                    }
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "CreateMetaFile : ");
                }
            });
        }

        public static void DeleteMetaFile(string path)
        {
            Task.Run(() => {
                try
                {
                    // Subdirectories are listed before anything is deleted, and each one is
                    // cleared recursively below.
                    var dirs = Directory.EnumerateDirectories(path);
                    string metaFilePath = Path.Combine(path, ".classification");
                    if (File.Exists(metaFilePath))
                    {
                        // The ReadOnly attribute is cleared first so that File.Delete does not
                        // fail on the file set up by CreateMetaFile.
                        File.SetAttributes(metaFilePath, FileAttributes.Normal);
                        File.Delete(metaFilePath);
                    }

                    foreach (var dir in dirs)
                    {
                        // Each recursive call starts its own task, so the subtrees are cleared
                        // concurrently and without ordering.
                        DeleteMetaFile(Path.Combine(path, dir));
                    }
                }
                catch (Exception ex)
                {
                    Serilog.Log.Error(ex, "CreateMetaFile : ");
                }
            });
        }
    }
}
