/*
 * Works out which file a given window or process has open and returns the answer as a JSON array
 * of Record objects. PopulateList picks a strategy by process name. Photoshop is reached through a
 * PsDotNet connection, Visual Studio through its DTE object in the running object table, and
 * CorelDRAW and PHOTO-PAINT through COM objects created from fixed CLSIDs. Any other process is
 * handled by parsing its window title. When the title gives only a bare file name, notepad's
 * command line is read through WMI, and then a jump list compound file under AppData is parsed and
 * its DestList entries are matched against that name.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Linq;
using OleCf;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text.RegularExpressions;
using System.Diagnostics;
using EnvDTE80;
using CorelDRAW;
using ExtensionBlocks;
using PHOTOPAINT;
using PsDotNet;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UniversalPath
{
    /// <summary>
    /// One result row, serialized into the JSON answer. Status 1 carries either a path or a
    /// placeholder message such as "No file opened" or "No active file". Status 0 means the lookup
    /// threw, and ExceptionDetails then holds the exception message while FilePath is empty.
    /// </summary>
    public class Record
    {
        public int Status { get; set; }
        public string AppName { get; set; }
        public string FilePath { get; set; }
        public string ExceptionDetails { get; set; }

        /// <summary>
        /// The parameters come in the order status, app name, path, exception text, which is not
        /// the order the properties are declared in.
        /// </summary>
        public Record(int status, string appName, string filePath, string exception)
        {
            AppName = appName;
            FilePath = filePath;
            ExceptionDetails = exception;
            Status = status;
        }
    }

    public static class UtilsCommon
    {
        /// <summary>
        /// Supplies the bind context that GetVisualStudioInstance uses to reach the running object
        /// table and to read moniker display names.
        /// </summary>
        [DllImport("ole32.dll")]
        private static extern void CreateBindCtx(int reserved, out IBindCtx ppbc);

        [DllImport("ole32.dll")]
        private static extern int GetRunningObjectTable(int reserved, out IRunningObjectTable prot);
        /// <summary>
        /// Only the member names matter here. ReadPathFromJumplist compares them case-sensitively
        /// against the last dot-separated piece of a Cindex jump list path, so each name must stay
        /// exactly the lowercase extension it matches.
        /// </summary>
        private enum CindexExtensions
        {
            ucdx,
            cdx,
            ndx,
            tpl,
            utpl,
            ustl,
            stl,
            ixml,
            arc
        }

        /// <summary>
        /// Copies at most count minus one characters of the window title into the buffer, leaving
        /// room for the terminating null.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder text, int count);
        [DllImport("user32")]
        private static extern int GetWindowThreadProcessId(IntPtr hWnd, out int pid);
        /// <summary>
        /// Roaming AppData folder. The jump list file path is built from it.
        /// </summary>
        public static string AppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        public static string activeFilePathAutoCAD = null;
        /// <summary>
        /// Shared capacity of the title buffer and the count passed to GetWindowText, so titles
        /// longer than 255 characters come back truncated.
        /// </summary>
        public static int size = 256;
        /// <summary>
        /// Entry point for callers that want text. It serializes the list with Json.NET, so each
        /// element appears as an object with Status, AppName, FilePath and ExceptionDetails.
        /// </summary>
        public static string GetProcessAndPopulateListFromHandle(IntPtr currentWindowHandle, Process process)
        {
            var list = PopulateList(process, currentWindowHandle);
            return JsonConvert.SerializeObject(list);
        }
        /// <summary>
        /// Dispatches on the process name, compared case-insensitively, and usually returns a
        /// single record. The jump list path replaces the list and may return several records.
        /// Every branch catches its own exceptions and turns them into records, so callers always
        /// receive a list rather than an exception.
        /// </summary>
        public static List<Record> PopulateList(Process p, IntPtr hwnd)
        {
            var recordList = new List<Record>();
            try
            {
                // Runs on every call, whatever the process is, because it sits before the branch
                // that uses PsConnection.
                PsConnection.RegisterLicense("YOUR-PSDOTNET-LICENSE-KEY");
                // Both conditions are needed. A process named photoshop that PsConnection does not
                // report as running falls through to the window title path.
                if (string.Equals(p.ProcessName, "photoshop", StringComparison.OrdinalIgnoreCase) && PsConnection.IsPhotoshopRunning)
                {
                    try
                    {
                        // Picks the installed version that matches this executable before
                        // connecting, so the connection targets the matching installation.
                        var version = GetPhotoshopVersion(p);
                        var app = PsConnection.StartAndConnect(version);
                        app.Connect();
                        var doc = app.ActiveDocument;
                        recordList.Add(new Record(1, p.ProcessName, doc.FullName, ""));
                    }
                    catch (NullReferenceException ex)
                    {
                        // A missing active document shows up as a NullReferenceException and is
                        // reported with status 1 and a placeholder. COM failures also get status 1
                        // but keep their message. Any other exception becomes status 0.
                        recordList.Add(new Record(1, p.ProcessName, "No file opened", ""));
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        Console.WriteLine("COMException");
                        recordList.Add(new Record(1, p.ProcessName, "No active file", ex.Message));
                    }
                    catch (Exception ex)
                    {
                        recordList.Add(new Record(0, p.ProcessName, "", ex.Message));
                    }

                }
                else if (string.Equals(p.ProcessName, "devenv", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // If no DTE in the running object table matches this process id, the
                        // lookup returns null. The cast keeps it null, so reading ActiveDocument
                        // throws NullReferenceException and the result is "No file opened".
                        var dte = (DTE2)GetVisualStudioInstance(p.Id);
                        recordList.Add(new Record(1, p.ProcessName, dte.ActiveDocument.FullName, ""));
                    }
                    catch (NullReferenceException ex)
                    {
                        recordList.Add(new Record(1, p.ProcessName, "No file opened", ""));
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        Console.WriteLine("COMException");
                        recordList.Add(new Record(1, p.ProcessName, "No active file", ex.Message));
                    }
                    catch (ArgumentException exc)
                    {
                        // An ArgumentException raised while reading the DTE document is reported
                        // as status 1 with "No extension file" and no exception text.
                        recordList.Add(new Record(1, p.ProcessName, "No extension file", ""));
                    }
                    catch (Exception ex)
                    {
                        recordList.Add(new Record(0, p.ProcessName, "", ex.Message));
                    }
                }
                else if (string.Equals(p.ProcessName, "coreldrw", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        // The automation object is created from a fixed CLSID, and nothing in this
                        // call ties it to p. The document reported is whichever one that object
                        // exposes as active.
                        CorelDRAW.Application app = (CorelDRAW.Application)Activator.CreateInstance(
                        Type.GetTypeFromCLSID(
                            new Guid("F3110002-1771-7086-4DFA-3A9E19087E76")));
                        String fileName = app.ActiveDocument.FullFileName;
                        // An empty full file name means the document has never been saved, and it
                        // is reported as "Unsaved file" instead of an empty path.
                        if (String.IsNullOrEmpty(fileName))
                        {
                            recordList.Add(new Record(1, p.ProcessName, "Unsaved file", ""));
                        }
                        else
                        {
                            recordList.Add(new Record(1, p.ProcessName, fileName, ""));
                        }
                    }
                    catch (NullReferenceException ex)
                    {
                        recordList.Add(new Record(1, p.ProcessName, "No file opened", ""));
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        recordList.Add(new Record(1, p.ProcessName, "No active file", ex.Message));
                    }
                    catch (Exception ex)
                    {
                        recordList.Add(new Record(0, p.ProcessName, "", ex.Message));
                    }
                }
                else if (string.Equals(p.ProcessName, "corelpp", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        PHOTOPAINT.Application app = (PHOTOPAINT.Application)Activator.CreateInstance(
                        Type.GetTypeFromCLSID(
                            new Guid("2E300005-660F-1CA2-476C-A5DC088FD7A5")));
                        // There is no empty-name check here, unlike the CorelDRAW branch. An
                        // unsaved PHOTO-PAINT document therefore produces a status-1 record whose
                        // path is empty.
                        recordList.Add(new Record(1, p.ProcessName, app.ActiveDocument.FullFileName, ""));
                    }
                    catch (NullReferenceException ex)
                    {
                        recordList.Add(new Record(1, p.ProcessName, "No file opened", ""));
                    }
                    catch (System.Runtime.InteropServices.COMException ex)
                    {
                        recordList.Add(new Record(1, p.ProcessName, "No active file", ex.Message));
                    }
                    catch (Exception ex)
                    {
                        recordList.Add(new Record(0, p.ProcessName, "", ex.Message));
                    }
                }
                else
                {
                    try
                    {
                        // The process name is passed so that Revit, Cindex and TExtract titles get
                        // their app-specific trimming before the name is cut out.
                        string fileName = GetFileNameUsingHandleAndDotSpace(hwnd, p.ProcessName);
                        // VS Code: if title does not contain the full path, switch the title setting to show it
                        if (
                            string.Equals(p.ProcessName, "code", StringComparison.OrdinalIgnoreCase) && (!fileName.Contains("\\"))
                        )
                        {
                            // The settings file is rewritten only when window.title is missing or
                            // holds a different value. When it is rewritten, the whole parsed
                            // object is serialized back indented, so the other keys stay as they
                            // were parsed.
                            bool presetChanged = false;
                            String jsonPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Code\User\settings.json";
                            JObject json_doc = JObject.Parse(File.ReadAllText(jsonPath));
                            if (json_doc.ContainsKey("window.title"))
                            {
                                if (!json_doc.Value<string>("window.title").Equals(@"${dirty}${activeEditorLong}${separator}${rootName}${separator}${appName}"))
                                {
                                    json_doc["window.title"] = @"${dirty}${activeEditorLong}${separator}${rootName}${separator}${appName}";
                                    presetChanged = true;
                                }
                            }
                            else
                            {
                                json_doc.Add("window.title", @"${dirty}${activeEditorLong}${separator}${rootName}${separator}${appName}");
                                presetChanged = true;
                            }

                            if (presetChanged)
                            {
                                using (StreamWriter writer = File.CreateText(jsonPath))
                                {
                                    JsonSerializer serializer = new JsonSerializer
                                    {
                                        Formatting = Formatting.Indented
                                    };
                                    serializer.Serialize(writer, json_doc);
                                }
                            }

                            // The one-second pause gives VS Code time to apply the new title
                            // setting. The second read omits the process name, so no app-specific
                            // trimming applies to it.
                            System.Threading.Thread.Sleep(1000);
                            fileName = GetFileNameUsingHandleAndDotSpace(hwnd);
                        }

                        // Checked in order. An empty name gives "No window title". A name
                        // containing a backslash is already a full path. For notepad the command
                        // line is tried first. Every other case falls back to the jump list.
                        if (string.IsNullOrEmpty(fileName))
                        {
                            recordList.Add(new Record(1, p.ProcessName, "No window title", ""));
                        }
                        else if (fileName.Contains("\\"))
                        {
                            recordList.Add(new Record(1, p.ProcessName, fileName, ""));
                        }
                        else if (string.Equals(p.ProcessName, "notepad", StringComparison.OrdinalIgnoreCase))
                        {
                            // Returns the last file-like command line argument, or an empty string
                            // when none qualifies. If that value has no backslash, the jump list
                            // is searched instead.
                            String result = GetFilePathFromCommandLine(p.Id);
                            if (result.Contains("\\"))
                            {
                                recordList.Add(new Record(1, p.ProcessName, result, ""));
                            }
                            else
                            {
                                // The jump list result replaces recordList instead of being
                                // appended, because that method builds its own complete list.
                                recordList = ReadAutomaticDestinationFileAndGetPath(fileName, hwnd, p);
                            }
                        }
                        else
                        {
                            recordList = ReadAutomaticDestinationFileAndGetPath(fileName, hwnd, p);
                        }

                    }
                    catch (Exception exc)
                    {
                        // Any failure in the title-based path, including reading or writing
                        // settings.json, becomes a status-0 record carrying the exception message.
                        Console.WriteLine("Ignore this: " + exc.ToString());
                        recordList.Add(new Record(0, p.ProcessName, "", exc.Message));
                    }
                }
            }
            catch (Win32Exception ex)
            {
                // These outer handlers cover code that runs outside the per-app try blocks, such
                // as license registration and the process name checks.
                Console.WriteLine("Win32Exception");
                recordList.Add(new Record(0, p.ProcessName, "", ex.Message));
            }
            catch (NullReferenceException ex)
            {
                Console.WriteLine("NullReferenceException");
                recordList.Add(new Record(0, p.ProcessName, "", ex.Message));
            }
            catch (Exception ex)
            {
                recordList.Add(new Record(0, p.ProcessName, "", ex.Message));
            }
            return recordList;
        }

        /// <summary>
        /// Walks the running object table one moniker at a time. Visual Studio registers its DTE
        /// under a display name like "!VisualStudio.DTE.&lt;major&gt;.&lt;minor&gt;:&lt;pid&gt;".
        /// Returns the first object whose name ends in ":" plus this process id, or null if the
        /// bind context is missing or nothing matches.
        /// </summary>
        public static object GetVisualStudioInstance(int processId)
        {
            IBindCtx bindCtx;
            CreateBindCtx(0, out bindCtx);
            if (bindCtx == null)
            {
                return null;
            }
            IRunningObjectTable runningObjectTable;
            bindCtx.GetRunningObjectTable(out runningObjectTable);
            IEnumMoniker enumMoniker;
            runningObjectTable.EnumRunning(out enumMoniker);

            // A one-element array, so Next fetches a single moniker per call. Next returns 0 while
            // it still has monikers to hand out.
            IMoniker[] monikers = new IMoniker[1];
            while (enumMoniker.Next(1, monikers, IntPtr.Zero) == 0)
            {
                string name;
                monikers[0].GetDisplayName(bindCtx, null, out name);
                const string candidate = @"!VisualStudio.DTE\.[0-9]*\.[0-9]*:";
                // The pattern is anchored at the end and the id follows the colon. With processId
                // 12, ":12" matches, but neither ":123" nor ":112" does.
                if (Regex.Match(name, candidate + processId + "$").Success)
                {
                    object instance;
                    runningObjectTable.GetObject(monikers[0], out instance);
                    return instance;
                }
            }
            return null;
        }

        /// <summary>
        /// With several installed versions, returns the first one whose enum member name appears in
        /// the running executable's file description. The Contains check is case-sensitive. If none
        /// matches, or only one version is installed, the first installed version is used. If none
        /// is installed, First throws, and PopulateList records that as status 0.
        /// </summary>
        public static EPsVersion GetPhotoshopVersion(Process p)
        {
            var versions = PsConnection.InstalledVersions;
            if (versions.Count() > 1)
            {
                foreach (var version in versions)
                {
                    if (p.MainModule.FileVersionInfo.FileDescription.Contains(Enum.GetName(version.GetType(), version)))
                    {
                        return version;
                    }
                }
                return versions.First();
            }
            else
            {
                return versions.First();
            }
        }

        /// <summary>
        /// Asks WMI for the process command line. Returns the last piece that looks like a file
        /// argument, an empty string when no piece qualifies, or null when WMI returns no row for
        /// the id.
        /// </summary>
        public static string GetFilePathFromCommandLine(int processId)
        {
            var fileArguments = new List<string>();
            var query = $"SELECT CommandLine FROM Win32_Process WHERE ProcessId = {processId}";
            using (var searcher = new ManagementObjectSearcher(query))
            using (var results = searcher.Get())
            {
                var p = results.Cast<ManagementObject>().FirstOrDefault();
                if (p != null)
                {
                    // The line is split on quotes and on ".exe ". For C:\Windows\notepad.exe
                    // C:\docs\a.txt the pieces are C:\Windows\notepad and C:\docs\a.txt, and only
                    // the second passes the filter because the first has no dot. With a quoted exe
                    // path, the kept piece keeps its leading space, since nothing trims it.
                    foreach (var item in ((string)p["CommandLine"]).Split(new String[] { "\"", ".exe " }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        // A piece is kept only if it is longer than four characters, contains a
                        // dot, and does not end in .exe, so the executable's own path is skipped.
                        if (item.Length > 4 && item.Contains('.') && !item.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                        {
                            fileArguments.Add(item);
                        }
                    }

                    return fileArguments.Count > 0 ? fileArguments.Last() : "";
                }
            }
            return null;
        }
        /// <summary>
        /// Reads the window title, applies any app-specific trimming, and cuts the text at the
        /// first space after the last dot. For "report.docx - Word" the last dot is at index 6 and
        /// the next space at 11, giving "report.docx". All exceptions are swallowed and whatever
        /// filename holds is returned, which is an empty string if the failure came before any
        /// assignment.
        /// </summary>
        public static string GetFileNameUsingHandleAndDotSpace(IntPtr currentWindowHandle, string processName = null)
        {
            string filename = string.Empty;
            try
            {
                // get title bar window text (if any)
                StringBuilder buff = new StringBuilder(size);
                GetWindowText(currentWindowHandle, buff, size);
                string windowTitle = buff.ToString();
                if (!string.IsNullOrEmpty(processName))
                {
                    if (string.Equals(processName, "Revit", StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(processName, "Cindex", StringComparison.OrdinalIgnoreCase))
                    {
                        // Keeps the text between the first '[' and the last ']'. If the title has
                        // no brackets, Substring throws, the catch below swallows it, and the
                        // result is an empty string.
                        int start = windowTitle.IndexOf('[');
                        int end = windowTitle.LastIndexOf(']');
                        windowTitle = windowTitle.Substring(start + 1, end - start - 1);
                    }
                    else if (string.Equals(processName, "TExtract", StringComparison.OrdinalIgnoreCase))
                    {
                        // Keeps everything after the first '-'. If the title has no '-', start is
                        // -1 and the whole title is kept.
                        int start = windowTitle.IndexOf('-');
                        windowTitle = windowTitle.Substring(start + 1);
                    }
                }

                int lastDot = windowTitle.LastIndexOf('.');
                // When the title has no dot, or no space after its last dot, the whole title is
                // taken as the name.
                if (lastDot == -1)
                {
                    filename = windowTitle;
                }
                else
                {
                    int firstSpaceAfterLastDot = windowTitle.IndexOf(' ', lastDot);
                    if (firstSpaceAfterLastDot == -1)
                    {
                        filename = windowTitle;
                    }
                    else
                    {
                        filename = windowTitle.Substring(0, firstSpaceAfterLastDot);
                    }
                }

                if (!string.IsNullOrEmpty(filename))
                {
                    // Removes the '*' that editors add to the title to mark unsaved changes.
                    filename = filename.Replace("*", "");

                    byte[] asciiBytes = Encoding.ASCII.GetBytes(filename);
                    // Code 63 is '?', which the ASCII encoder substitutes for any character it
                    // cannot encode. Such positions are removed only when the original character
                    // is not a letter or digit, so accented letters stay. A literal '?' is also
                    // removed.
                    if (asciiBytes.Contains((byte)63))
                    {
                        // Walks backwards so that removing a character does not shift the indices
                        // still to be visited.
                        for (int i = asciiBytes.Length - 1; i >= 0; i--)
                        {
                            if (asciiBytes[i] == 63 && !char.IsLetterOrDigit(filename[i]))
                                filename = filename.Remove(i, 1);
                        }
                    }
                    filename = filename.Trim();
                }
            }
            catch (Exception)
            {
                // Ignore
            }
            return filename;
        }
        /// <summary>
        /// Returns the raw title with no trimming. IsFileOpen uses it to look at the text that
        /// follows the file name.
        /// </summary>
        public static string GetWindowTitle(IntPtr currentWindowHandle)
        {
            // get title bar window text
            StringBuilder buff = new StringBuilder(size);
            GetWindowText(currentWindowHandle, buff, size);
            return buff.ToString();
        }
        /// <summary>
        /// Searches the jump list for entries that match the bare file name. If no entry is
        /// accepted, a status-1 record with just the bare name is added as a fallback. Error
        /// records with empty app names can appear alongside that fallback, because failures inside
        /// the jump list reader leave noPathFound true.
        /// </summary>
        public static List<Record> ReadAutomaticDestinationFileAndGetPath(string fileName,
            IntPtr currentWindowHandle, Process process)
        {
            List<Record> records = new List<Record>();
            try
            {
                bool noPathFound = true;
                var windowTitle = GetWindowTitle(currentWindowHandle);

                // The list is passed by reference and also returned, so both refer to the same
                // list.
                records = ReadPathFromJumplist(ref records, fileName, windowTitle, process, ref noPathFound);
                if (noPathFound)
                    records.Add(new Record(1, process.ProcessName, fileName, ""));
            }
            catch (Exception ex)
            {
                records.Add(new Record(0, "", "", ex.Message));
            }
            return records;
        }

        /// <summary>
        /// Reads one fixed jump list file, parses it as a compound file and walks the entries of
        /// its DestList stream. Each decoded path that matches the name for this process, exists on
        /// disk and passes IsFileOpen adds a status-1 record and clears noPathFound. Failures add
        /// status-0 records with empty app name and path.
        /// </summary>
        private static List<Record> ReadPathFromJumplist(ref List<Record> records, string fileName, string windowTitle,
            Process process, ref bool noPathFound)
        {
            try
            {
                // The file name is built from this fixed app id, so the same jump list file is
                // read whichever process is being queried.
                string appId = "5f7b5f1e01b83767";
                //Path of jumplist location
                string jumpListFile = AppDataPath + @"\Microsoft\Windows\Recent\AutomaticDestinations\" + appId + ".automaticDestinations-ms";

                // The thrown exception is caught by the outermost handler below and becomes a
                // status-0 record.
                if (!File.Exists(jumpListFile))
                {
                    Console.WriteLine("File " + jumpListFile + " not found.");
                    throw new Exception("JumpListFile not found");
                }

                try
                {
                    //Read all bytes
                    byte[] originalFileBytes = File.ReadAllBytes(jumpListFile);
                    if (originalFileBytes.Length == 0)
                    {
                        throw new Exception("Empty JumpListFile");
                    }
                    //CfbReader parse and get the DestList stram
                    var cfbReader = new OleCfFile(originalFileBytes, jumpListFile);
                    // Stream names are compared in lowercase. If more than one stream is named
                    // destlist, SingleOrDefault throws and the inner catch records the error.
                    var destListStream = cfbReader.Directory.SingleOrDefault(t => t.DirectoryName.ToLowerInvariant() == "destlist");
                    if (destListStream != null
                        && destListStream.DirectorySize > 0)
                    {
                        //Extract the content of DestList
                        var destListStreamContent = cfbReader.GetPayloadForDirectory(destListStream);
                        //Work out the version number and entry count
                        byte[] destListHeader = new byte[32];
                        // Throws if the stream is shorter than 32 bytes, and the inner catch turns
                        // that into a status-0 record.
                        Buffer.BlockCopy(destListStreamContent, 0, destListHeader, 0, 32);
                        //first four bytes are the version number
                        int version = BitConverter.ToInt32(destListHeader, 0);
                        //next four bytes are the number of entries
                        int entrycount = BitConverter.ToInt32(destListHeader, 4);
                        // index is the byte offset of the current entry. Path is reused for each
                        // entry's decoded path.
                        int index = 32;
                        int pathLength = 0;
                        int entrySize = 0;
                        int records_count = 0;
                        string Path = string.Empty;

                        //Version 0x00000001 has 114 byte entry headers
                        if (version == 1)
                        {
                            //Loop through each entry in the DestList stream
                            index = 32; //start just after the header

                            //each entry has a 114 byte header which contains various
                            //hashes and GUIDS used by Microsoft for sorting
                            while (index < destListStreamContent.Length && records_count < entrycount)
                            {
                                //at byte position 112 of each entry is the length of the
                                //name skip about the header.
                                //Length is x2 as the file name is encoded as UTF-16
                                pathLength = BitConverter.ToInt16(destListStreamContent, index + 112);

                                // The name length counts UTF-16 characters. A 20-character path
                                // gives an entry of 114 + 40 = 154 bytes.
                                entrySize = 114 + pathLength * 2;

                                //extract the record
                                byte[] tempBuffer = new byte[entrySize];
                                Buffer.BlockCopy(destListStreamContent, index, tempBuffer, 0, entrySize);
                                // Decodes the path at the fixed offset for this version.
                                // Known-folder and shell paths come back with a resolved form
                                // appended after " ==> ".
                                GetPathFromJumplistBytes(tempBuffer, version, ref Path);

                                // The leading backslash stops partial matches. Name "a.txt"
                                // matches C:\x\a.txt but not C:\x\ba.txt.
                                if (Path.EndsWith("\\" + fileName))
                                {
                                    // Every entry that passes adds its own record, so several
                                    // paths can be returned for one name.
                                    if (File.Exists(Path) && IsFileOpen(fileName, windowTitle, Path, process))
                                    {
                                        noPathFound = false;
                                        records.Add(new Record(1, process.ProcessName, Path, ""));
                                    }
                                }
                                else if (process.ProcessName == "Cindex")
                                {
                                    var items = Path.Split('\\');
                                    if (items[items.Length - 1].StartsWith(fileName))
                                    {
                                        var filenameArr = items[items.Length - 1].Split('.');
                                        if (System.Enum.GetNames(typeof(CindexExtensions)).Any(f => f.Equals(filenameArr[filenameArr.Length - 1])))
                                        {
                                            if (File.Exists(Path) && IsFileOpen(fileName, windowTitle, Path, process))
                                            {
                                                noPathFound = false;
                                                records.Add(new Record(1, process.ProcessName, Path, ""));
                                            }
                                        }
                                    }
                                }
                                else if (process.ProcessName == "TExtract")
                                {
                                    var items = Path.Split('\\');
                                    if (items[items.Length - 1].StartsWith(fileName))
                                    {
                                        if (File.Exists(Path) && IsFileOpen(fileName, windowTitle, Path, process))
                                        {
                                            noPathFound = false;
                                            records.Add(new Record(1, process.ProcessName, Path, ""));
                                        }
                                    }
                                }

                                // In this version-1 loop the count stops the walk after the number
                                // of entries the header declares, even if bytes remain.
                                records_count += 1;
                                index += entrySize;
                            }
                        }
                        else //all other versions have 130 byte entry headers
                        {
                            //Loop through each entry in the DestList stream
                            index = 32; //start just after the header

                            //each entry has a 130 byte header which contains various
                            //hashes and GUIDS used by Microsoft for sorting
                            while (index < destListStreamContent.Length)
                            {
                                //at byte position 128 of each entry is the length of the
                                //name skip about the header.
                                //Length is x2 as the file name is encoded as UTF-16
                                pathLength = BitConverter.ToInt16(destListStreamContent, index + 128);

                                // The entry is four bytes longer than header plus name. A
                                // 20-character path gives 130 + 40 + 4 = 174 bytes. This loop ends
                                // only when the stream runs out, not at the declared entry count.
                                entrySize = 130 + pathLength * 2 + 4;

                                //extract the record
                                byte[] tempBuffer = new byte[entrySize];
                                Buffer.BlockCopy(destListStreamContent, index, tempBuffer, 0, entrySize);
                                GetPathFromJumplistBytes(tempBuffer, version, ref Path);

                                if (Path.EndsWith("\\" + fileName))
                                {
                                    if (File.Exists(Path) && IsFileOpen(fileName, windowTitle, Path, process))
                                    {
                                        noPathFound = false;
                                        records.Add(new Record(1, process.ProcessName, Path, ""));
                                    }
                                }
                                else if (process.ProcessName == "Cindex")
                                {
                                    var items = Path.Split('\\');
                                    if (items[items.Length - 1].StartsWith(fileName))
                                    {
                                        var filenameArr = items[items.Length - 1].Split('.');
                                        if (System.Enum.GetNames(typeof(CindexExtensions)).Any(f => f.Equals(filenameArr[filenameArr.Length - 1])))
                                        {
                                            if (File.Exists(Path) && IsFileOpen(fileName, windowTitle, Path, process))
                                            {
                                                noPathFound = false;
                                                records.Add(new Record(1, process.ProcessName, Path, ""));
                                            }
                                        }
                                    }
                                }
                                else if (process.ProcessName == "TExtract")
                                {
                                    var items = Path.Split('\\');
                                    if (items[items.Length - 1].StartsWith(fileName))
                                    {
                                        if (File.Exists(Path) && IsFileOpen(fileName, windowTitle, Path, process))
                                        {
                                            noPathFound = false;
                                            records.Add(new Record(1, process.ProcessName, Path, ""));
                                        }
                                    }
                                }

                                records_count += 1;
                                index += entrySize;
                            }
                        }
                    }
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Access-denied errors produce a status-0 record and a console hint about
                    // running as administrator.
                    records.Add(new Record(0, "", "", ex.Message));
                    Console.WriteLine(@"Unable to access " + jumpListFile + ". Are you running as an administrator? Error: " + ex.Message);
                }
                catch (Exception ex)
                {
                    records.Add(new Record(0, "", "", ex.Message));
                }
            }
            catch (Exception ex)
            {
                records.Add(new Record(0, "", "", ex.Message));
            }
            return records;
        }

        /// <summary>
        /// Decodes the UTF-16 path from a single entry. For version 2 and later the length is at
        /// byte 128 and the text starts at 130; otherwise they are at 112 and 114. Any exception
        /// leaves Path as it was at that moment, which is empty if decoding failed.
        /// </summary>
        private static void GetPathFromJumplistBytes(byte[] rawBytes, int version, ref string Path)
        {
            Path = string.Empty;
            try
            {
                if (version > 1)
                {
                    int length = BitConverter.ToInt16(rawBytes, 128) * 2;
                    Path = Encoding.Unicode.GetString(rawBytes, 130, length);
                }
                else
                {
                    int length = BitConverter.ToInt16(rawBytes, 112) * 2;
                    Path = Encoding.Unicode.GetString(rawBytes, 114, length);
                }
                // For an entry ending in {GUID}, the text after the last '{' has its closing brace
                // dropped, and the folder name that Utils.GetFolderNameFromGuid returns is
                // appended after " ==> ".
                if (Path.StartsWith("knownfolder"))
                {
                    var guid = Path.Split('{').Last();
                    guid = guid.Substring(0, guid.Length - 1);
                    var folder = Utils.GetFolderNameFromGuid(guid);
                    Path = Path + " ==> " + folder;
                }
                if (Path.StartsWith("::"))
                {
                    // Shell namespace paths are split into segments. Each segment containing a
                    // GUID is replaced by its folder name, and the rebuilt path is appended after
                    // " ==> ".
                    var paths = Path.Split('\\');
                    List<string> newPaths = new List<string>();
                    foreach (var item in paths)
                    {
                        try
                        {
                            Regex r = new Regex(@"\b[A-F0-9]{8}(?:-[A-F0-9]{4}){3}-[A-F0-9]{12}\b|\(\b[A-F0-9]{8}(?:-[A-F0-9]{4}){3}-[A-F0-9]{12}\b\)|\{\b[A-F0-9]{8}(?:-[A-F0-9]{4}){3}-[A-F0-9]{12}\b\}", RegexOptions.IgnoreCase);
                            Match myMatch = r.Match(item);
                            if (myMatch.Success)
                            {
                                var guid = myMatch.Groups[0].Value;
                                // Drops the first and last character of the match, which are the
                                // enclosing braces or parentheses.
                                guid = guid.Substring(1, guid.Length - 2);
                                var folder = Utils.GetFolderNameFromGuid(guid);
                                newPaths.Add(folder);
                            }
                            else
                            {
                                newPaths.Add(item);
                            }
                        }
                        catch (ArgumentException ex)
                        {
                            // Syntax error in the regular expression
                        }
                    }
                    Path = Path + " ==> " + String.Join(@"\", newPaths);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// For Acrobat Reader and the Office and WPS processes, the file is opened with
        /// FileMode.Open, which by default requests read-write access. If that succeeds the app is
        /// not holding the file, so the file counts as open only when the title text after the name
        /// contains "Protected View". If opening throws, the file counts as open. Every other
        /// process always gets true.
        /// </summary>
        private static bool IsFileOpen(string fileName, string windowTitle, string filePath, Process process)
        {
            // https://stackoverflow.com/a/17829091
            if (string.Equals(process.ProcessName, "acrord32", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(process.ProcessName, "excel", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(process.ProcessName, "powerpnt", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(process.ProcessName, "winword", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(process.ProcessName, "et", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(process.ProcessName, "wpp", StringComparison.OrdinalIgnoreCase) ||
                string.Equals(process.ProcessName, "wps", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    using (var inputFile = new FileStream(filePath, FileMode.Open))
                    {
                        //for PDF and Office documents
                        if (windowTitle.Substring(fileName.Length).Contains("Protected View"))
                        {
                            return true;
                        }
                        return false;
                    }
                }
                catch
                {
                    return true;
                }
            }

            return true;
        }

        /// <summary>
        /// Reads the whole file and compares its first eight bytes against the compound file
        /// signature. Files shorter than eight bytes, or files that cannot be read, return false.
        /// </summary>
        private static bool IsAutomaticDestinationFile(string file)
        {
            try
            {
                //Read the file into a byte array
                byte[] bytes = File.ReadAllBytes(file);

                // BitConverter reads the bytes little-endian on Windows, which is why the constant
                // below has the signature's bytes in reverse order.
                UInt64 magicNumber = BitConverter.ToUInt64(bytes, 0);

                //The file starts with the magic number 0xD0CF11E0A1B11AE1 for a compound file.
                return (0xE11AB1A1E011CFD0 == magicNumber);
            }
            catch (Exception)
            {

            }
            return false;
        }
    }

}
