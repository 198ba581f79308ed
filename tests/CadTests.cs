using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Backend.Tests
{
    // Runs a CAD host example (stubs/AutoCAD/Host, stubs/ZWCAD/Host) as a child process with its own ApplicationData
    // (XDG_CONFIG_HOME under Mono) and records, for each step the host prints, what that step wrote to the plug-in's log.
    public sealed class CadHostRun
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "cad-" + Guid.NewGuid().ToString("N"));
        public readonly Dictionary<string, string> Written = new Dictionary<string, string>();

        public CadHostRun(string host, string plugin, string logName, params string[] drawings)
        {
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            var log = Path.Combine(Folder, "TORRIDORPlugin", logName);
            var arguments = string.Join(" ", new[] { Path.Combine(bin, host), Path.Combine(bin, plugin) }.Concat(drawings.Select(Drawing)).Select(a => "\"" + a + "\""));
            var start = new ProcessStartInfo("mono", arguments) { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = Folder;
            Directory.CreateDirectory(Folder);
            using (var process = Process.Start(start))
            {
                string step;
                while ((step = process.StandardOutput.ReadLine()) != null)
                {
                    Written[step] = File.Exists(log) ? File.ReadAllText(log) : null;
                    File.Delete(log);
                    process.StandardInput.WriteLine();
                }
                process.WaitForExit();
            }
        }

        public string Drawing(string name) => Path.Combine(Folder, name);

        public string[] LogMessages(string database)
        {
            using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(Folder, "TORRIDORPlugin", database)).OpenAndReturn())
            using (var reader = new SQLiteCommand("SELECT RenderedMessage FROM Logs ORDER BY id", connection).ExecuteReader())
            {
                var messages = new List<string>();
                while (reader.Read()) messages.Add(reader.GetString(0));
                return messages.ToArray();
            }
        }

        // Calls the plug-in's private Do and Undo on the stand-in's document collection (with one drawing open),
        // and returns the stand-in events that still have a handler after Undo.
        public static string[] HookedAfterUndo(Type plugin, object documents, object document, object eventsOfDocument, object interopApp)
        {
            var instance = Activator.CreateInstance(plugin, true);
            plugin.GetField("documentCollection", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(instance, documents);
            var sources = new[] { (documents, "DocumentCreated"), (documents, "DocumentToBeDestroyed"), (documents, "DocumentActivated"), (eventsOfDocument, eventsOfDocument.GetType().Name == "Database" ? "SaveComplete" : "CommandEnded"), (interopApp, "AppActivate") };
            string[] Hooked() => sources.Where(s => s.Item1.GetType().GetField(s.Item2, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(s.Item1) != null).Select(s => s.Item2).ToArray();
            plugin.GetMethod("Do", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(instance, null);
            Assert.Equal(5, Hooked().Length);
            plugin.GetMethod("Undo", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(instance, null);
            return Hooked();
        }
    }

    public class AutocadTests
    {
        private static CadHostRun Run() => new CadHostRun("AcadHost.exe", "AutocadLibrary.dll", "autocad.log", "a.dwg", "b.dwg");

        [Fact]
        public void SwitchingToADrawingWritesItsPath()
        {
            var run = Run();
            Assert.Equal(run.Drawing("b.dwg") + Environment.NewLine, run.Written["open " + run.Drawing("b.dwg")]);
            Assert.Equal(run.Drawing("a.dwg") + Environment.NewLine, run.Written["activate " + run.Drawing("a.dwg")]);
        }

        [Fact]
        public void ActivatingAutocadWritesTheActiveDrawingsPath()
        {
            var run = Run();
            Assert.Equal(run.Drawing("b.dwg") + Environment.NewLine, run.Written["appactivate " + run.Drawing("b.dwg")]);
        }

        [Fact]
        public void SavingWritesTheSavedPath()
        {
            var run = Run();
            Assert.Equal(run.Drawing("a.dwg") + Environment.NewLine, run.Written["save " + run.Drawing("a.dwg")]);
            Assert.True(File.Exists(run.Drawing("a.dwg")));
            Assert.Null(run.Written["close " + run.Drawing("a.dwg")]);
        }

        [Fact]
        public void PluginLogsIntoItsSqliteFile()
        {
            Assert.Equal(new[] { "Initialize", "Terminate", "Log.CloseAndFlush" }, Run().LogMessages("Autocad-s.db"));
        }

        [Fact]
        public void UndoLeavesNoHandlerHooked()
        {
            var documents = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;
            var document = documents.Open(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg"));
            try
            {
                var plugin = Assembly.Load("AutocadLibrary").GetType("AutocadLibrary.AcadClass");
                Assert.Empty(CadHostRun.HookedAfterUndo(plugin, documents, document, document.Database, Autodesk.AutoCAD.ApplicationServices.Core.Application.AcadApplication));
            }
            finally { document.CloseAndDiscard(); }
        }
    }

    public class ZwcadTests
    {
        private static CadHostRun Run() => new CadHostRun("ZwcadHost.exe", "ZwcadLibrary.dll", "zwcad.log", "a.dwg", "b.dwg", "c.dwg");

        [Fact]
        public void SwitchingToADrawingWritesItsPath()
        {
            var run = Run();
            Assert.Equal(run.Drawing("c.dwg") + Environment.NewLine, run.Written["open " + run.Drawing("c.dwg")]);
            Assert.Equal(run.Drawing("b.dwg") + Environment.NewLine, run.Written["activate " + run.Drawing("b.dwg")]);
        }

        [Fact]
        public void ActivatingZwcadWritesTheActiveDrawingsPath()
        {
            var run = Run();
            Assert.Equal(run.Drawing("a.dwg") + Environment.NewLine, run.Written["appactivate " + run.Drawing("a.dwg")]);
        }

        [Fact]
        public void QsaveSaveAndSaveasWriteTheDrawingsPath()
        {
            var run = Run();
            Assert.Equal(run.Drawing("a.dwg") + Environment.NewLine, run.Written["qsave " + run.Drawing("a.dwg")]);
            Assert.Equal(run.Drawing("b.dwg") + Environment.NewLine, run.Written["save " + run.Drawing("b.dwg")]);
            Assert.Equal(run.Drawing("c.dwg") + Environment.NewLine, run.Written["saveas " + run.Drawing("c.dwg")]);
        }

        [Fact]
        public void ClosingTheLastDrawingWritesAnEmptyLine()
        {
            var run = Run();
            Assert.Null(run.Written["close " + run.Drawing("b.dwg")]);
            Assert.Equal(Environment.NewLine, run.Written["close " + run.Drawing("c.dwg")]);
        }

        [Fact]
        public void PluginLogsIntoItsSqliteFile()
        {
            Assert.Equal(new[] { "Initialize", "Terminate", "Log.CloseAndFlush" }, Run().LogMessages("Zwcad-s.db"));
        }

        [Fact]
        public void UndoLeavesNoHandlerHooked()
        {
            var documents = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager;
            var document = documents.Open(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dwg"));
            try
            {
                var plugin = Assembly.Load("ZwcadLibrary").GetType("ZwcadClassLibrary.ZwcadClass");
                Assert.Empty(CadHostRun.HookedAfterUndo(plugin, documents, document, document, ZwSoft.ZwCAD.ApplicationServices.Application.ZcadApplication));
            }
            finally { document.CloseAndDiscard(); }
        }
    }
}
