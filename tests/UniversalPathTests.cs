using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using UniversalPath;
using Xunit;
using Record = UniversalPath.Record;

namespace Backend.Tests
{
    // Windows are real X11 windows (WinForms under Mono): run under xvfb-run -a.
    public class UniversalPathTests : IDisposable
    {
        private const string VsCodeTitleSetting = "${dirty}${activeEditorLong}${separator}${rootName}${separator}${appName}";
        private readonly string root = Path.Combine(Path.GetTempPath(), "upt" + Guid.NewGuid().ToString("N"));
        private readonly List<Form> forms = new List<Form>();
        private readonly List<Process> processes = new List<Process>();
        private readonly List<IDisposable> locks = new List<IDisposable>();

        public UniversalPathTests()
        {
            Directory.CreateDirectory(root);
            UtilsCommon.AppDataPath = root + "/appdata";
        }

        public void Dispose()
        {
            Ui.Run(() => forms.ForEach(f => f.Dispose()));
            processes.ForEach(p => { p.Kill(); p.WaitForExit(); });
            locks.ForEach(l => l.Dispose());
            Directory.Delete(root, true);
        }

        // The path as the code computes it: Windows separators, so on Linux a file name with backslashes in it
        private string JumpListFile => UtilsCommon.AppDataPath + @"\Microsoft\Windows\Recent\AutomaticDestinations\5f7b5f1e01b83767.automaticDestinations-ms";

        private string WinPath(string relative)
        {
            string path = root + @"/C:\" + relative;
            File.WriteAllText(path, "content");
            return path;
        }

        // Shown on the test run's one WinForms thread (Ui), as Mono's WinForms wants
        private Form Window(string title)
        {
            Form form = null;
            Ui.Run(() =>
            {
                form = new Form { Text = title, ShowInTaskbar = false };
                form.Show();
                form.CreateControl();
                Application.DoEvents();
            }, false);
            forms.Add(form);
            return form;
        }

        // A running process with the given name (a copy of sleep)
        private Process Program(string name)
        {
            string exe = Path.Combine(root, name);
            File.Copy("/bin/sleep", exe);
            var process = Process.Start(exe, "60");
            processes.Add(process);
            Thread.Sleep(100);
            return process;
        }

        private string Run(string processName, string title) =>
            UtilsCommon.GetProcessAndPopulateListFromHandle(Window(title).Handle, Program(processName));

        private static string Json(params Record[] records) => JsonConvert.SerializeObject(records);

        // Jump list DestList stream: 32-byte header, then per entry a 114-byte (version 1) or 130-byte header
        // ending in the path length, the UTF-16 path and (after version 1) 4 more bytes
        private static byte[] DestList(int version, params string[] paths)
        {
            var stream = new MemoryStream();
            var w = new BinaryWriter(stream);
            w.Write(version);
            w.Write(paths.Length);
            w.Write(new byte[24]);
            foreach (var path in paths)
            {
                w.Write(new byte[version == 1 ? 112 : 128]);
                w.Write((short)path.Length);
                w.Write(Encoding.Unicode.GetBytes(path));
                if (version > 1)
                    w.Write(0);
            }
            return stream.ToArray();
        }

        // OLE compound file, version 3 (512-byte sectors), up to 3 streams: those under 4096 bytes go to the mini stream.
        // Every chain is laid out backwards, so a reader has to follow the FAT and mini-FAT chains.
        private static byte[] CompoundFile(params (string Name, byte[] Data)[] streams)
        {
            var fat = new List<int> { -3, -2 }; // sector 0: the FAT, sector 1: the directory
            var sectors = new List<byte[]> { null, null };
            var miniFat = new List<int>();
            var miniSectors = new List<byte[]>();
            int Chain(byte[] data, int unit, List<int> table, List<byte[]> store)
            {
                int count = (data.Length + unit - 1) / unit, first = table.Count;
                for (int i = 0; i < count; i++)
                {
                    table.Add(0);
                    store.Add(null);
                }
                for (int i = 0; i < count; i++)
                {
                    int slot = first + count - 1 - i;
                    store[slot] = new byte[unit];
                    Buffer.BlockCopy(data, i * unit, store[slot], 0, Math.Min(unit, data.Length - i * unit));
                    table[slot] = i == count - 1 ? -2 : slot - 1;
                }
                return count == 0 ? -2 : first + count - 1;
            }
            var starts = streams.Select(s => s.Data.Length < 4096 ? Chain(s.Data, 64, miniFat, miniSectors) : -1).ToArray();
            byte[] miniStream = miniSectors.SelectMany(s => s).ToArray();
            int miniFatStart = Chain(miniFat.SelectMany(BitConverter.GetBytes).ToArray(), 512, fat, sectors);
            int miniStreamStart = Chain(miniStream, 512, fat, sectors);
            for (int i = 0; i < streams.Length; i++)
                if (starts[i] == -1)
                    starts[i] = Chain(streams[i].Data, 512, fat, sectors);
            sectors[0] = Enumerable.Range(0, 128).SelectMany(i => BitConverter.GetBytes(i < fat.Count ? fat[i] : -1)).ToArray();

            var directory = new BinaryWriter(new MemoryStream());
            var entries = new[] { ("Root Entry", (byte)5, miniStreamStart, miniStream.Length) }
                .Concat(streams.Select((s, i) => (s.Name, (byte)2, starts[i], s.Data.Length))).ToList();
            for (int i = 0; i < 4; i++)
            {
                var (name, type, start, size) = i < entries.Count ? entries[i] : ("", (byte)0, -1, 0);
                var nameBytes = new byte[64];
                Encoding.Unicode.GetBytes(name, 0, name.Length, nameBytes, 0);
                directory.Write(nameBytes);
                directory.Write((short)(name.Length == 0 ? 0 : name.Length * 2 + 2));
                directory.Write(new[] { type, (byte)1 });
                directory.Write(-1); // left sibling
                directory.Write(i > 0 && i + 1 < entries.Count ? i + 1 : -1); // right sibling
                directory.Write(i == 0 && entries.Count > 1 ? 1 : -1); // child
                directory.Write(new byte[36]); // CLSID, state bits, times
                directory.Write(start);
                directory.Write((long)size);
            }
            sectors[1] = ((MemoryStream)directory.BaseStream).ToArray();

            var header = new BinaryWriter(new MemoryStream());
            header.Write(0xE11AB1A1E011CFD0);
            header.Write(new byte[16]);
            foreach (short value in new short[] { 0x3E, 3, -2, 9, 6, 0, 0, 0 })
                header.Write(value);
            foreach (int value in new[] { 0, 1, 1, 0, 4096, miniFatStart, (miniFat.Count + 127) / 128, -2, 0, 0 })
                header.Write(value);
            for (int i = 1; i < 109; i++)
                header.Write(-1);
            return ((MemoryStream)header.BaseStream).ToArray().Concat(sectors.SelectMany(s => s)).ToArray();
        }

        private void WriteJumpList(int version, params string[] paths)
        {
            File.WriteAllBytes(JumpListFile, CompoundFile(("1", new byte[5000]), ("DestList", DestList(version, paths))));
        }

        [Fact]
        public void Word_window_names_the_full_path_from_the_jump_list()
        {
            string other = WinPath(@"Other\notes.txt"), report = WinPath(@"Docs\report.docx");
            WriteJumpList(4, other, report);
            locks.Add(new FileStream(report, FileMode.Open, FileAccess.ReadWrite, FileShare.None)); // Word holds its file open

            Assert.Equal(Json(new Record(1, "WINWORD", report, "")), Run("WINWORD", "report.docx - Word"));
        }

        [Theory]
        [InlineData("report.docx - Word", false)]
        [InlineData("report.docx  [Protected View] - Word", true)]
        public void Office_file_not_held_open_counts_only_in_protected_view(string title, bool found)
        {
            string report = WinPath(@"Docs\report.docx");
            WriteJumpList(3, report);

            Assert.Equal(Json(new Record(1, "WINWORD", found ? report : "report.docx", "")), Run("WINWORD", title));
        }

        [Fact]
        public void Revit_title_in_brackets_with_version_1_jump_list()
        {
            string model = WinPath(@"Models\house.rvt");
            WriteJumpList(1, WinPath(@"Models\garage.rvt"), model);

            Assert.Equal(Json(new Record(1, "Revit", model, "")), Run("Revit", "Autodesk Revit 2022 - [house.rvt - Floor Plan: Level 1]"));
        }

        [Fact]
        public void Cindex_title_in_brackets_matches_an_index_extension()
        {
            string index = WinPath(@"Idx\MyIndex.ucdx");
            WriteJumpList(4, WinPath(@"Idx\MyIndex.txt"), index);

            Assert.Equal(Json(new Record(1, "Cindex", index, "")), Run("Cindex", "CINDEX - [MyIndex]"));
        }

        [Fact]
        public void TExtract_title_after_the_dash()
        {
            string book = WinPath(@"Books\chapter1.txt");
            WriteJumpList(4, book);

            Assert.Equal(Json(new Record(1, "TExtract", book, "")), Run("TExtract", "TExtract - chapter1"));
        }

        [Fact]
        public void VS_Code_with_full_path_title()
        {
            string title = root + @"\proj\app.js - proj - Visual Studio Code";

            Assert.Equal(Json(new Record(1, "code", root + @"\proj\app.js", "")), Run("code", title));
        }

        [Fact]
        public void VS_Code_without_full_path_title_gets_its_title_setting_rewritten()
        {
            string settings = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Code\User\settings.json";
            string saved = File.Exists(settings) ? File.ReadAllText(settings) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(settings));
            File.WriteAllText(settings, "{ \"editor.fontSize\": 14, \"window.title\": \"${activeEditorShort}\" }");
            try
            {
                var form = Window("app.js - proj - Visual Studio Code");
                var code = Program("code");
                string json = null;
                var worker = new Thread(() => json = UtilsCommon.GetProcessAndPopulateListFromHandle(form.Handle, code));
                worker.Start();
                // VS Code reacts to the new setting by showing the full path in its title
                var deadline = DateTime.Now.AddSeconds(10);
                bool Rewritten()
                {
                    using (var reader = new StreamReader(new FileStream(settings, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                        return reader.ReadToEnd().Contains("activeEditorLong");
                }
                while (!Rewritten() && DateTime.Now < deadline)
                    Thread.Sleep(50);
                Ui.Run(() => { form.Text = root + @"\proj\app.js - proj - Visual Studio Code"; Application.DoEvents(); }, false);
                worker.Join();

                Assert.Equal(Json(new Record(1, "code", root + @"\proj\app.js", "")), json);
                var written = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(settings));
                Assert.Equal(VsCodeTitleSetting, (string)written["window.title"]);
                Assert.Equal(14, (int)written["editor.fontSize"]);
            }
            finally
            {
                if (saved == null)
                    File.Delete(settings);
                else
                    File.WriteAllText(settings, saved);
            }
        }

        [Fact]
        public void Window_without_title()
        {
            Assert.Equal(Json(new Record(1, "WINWORD", "No window title", "")), Run("WINWORD", ""));
            Assert.Equal(Json(new Record(1, "WINWORD", "No window title", "")),
                UtilsCommon.GetProcessAndPopulateListFromHandle(new IntPtr(0x7ffffff0), processes[0])); // no such window
        }

        [Fact]
        public void Missing_jump_list_falls_back_to_the_title_file_name()
        {
            Assert.Equal(Json(new Record(0, "", "", "JumpListFile not found"), new Record(1, "WINWORD", "report.docx", "")),
                Run("WINWORD", "report.docx - Word"));
        }

        [Fact]
        public void Photoshop_lookup_fails_without_a_licence()
        {
            Assert.Equal(Json(new Record(0, "photoshop", "", "PsDotNet: no valid licence key registered")), Run("photoshop", "Untitled-1 @ 100%"));
        }

        [Theory]
        [InlineData("*report.docx - Word", "WINWORD", "report.docx")]
        [InlineData("\u200Eplan v2.pdf - Adobe Acrobat Reader", "AcroRd32", "plan v2.pdf")]
        [InlineData("Café menü.docx - Word", "WINWORD", "Café menü.docx")]
        [InlineData("Untitled - Notepad", "notepad", "Untitled - Notepad")]
        public void Title_rules(string title, string processName, string fileName)
        {
            Assert.Equal(fileName, UtilsCommon.GetFileNameUsingHandleAndDotSpace(Window(title).Handle, processName));
        }

        [Fact]
        public void Folder_icon_is_set_and_removed_through_desktop_ini()
        {
            var folder = Path.Combine(root, "Matter");
            Directory.CreateDirectory(folder);
            Assert.True(SyriZo.FolderIcon.CreateFolderIcon(folder, "/icons/velveza.ico"));
            Assert.Contains("IconResource=/icons/velveza.ico,0", File.ReadAllText(Path.Combine(folder, "desktop.ini")));
            Assert.True(SyriZo.FolderIcon.RemoveFolderIcon(folder));
            Assert.False(File.Exists(Path.Combine(folder, "desktop.ini")));
        }
    }
}
