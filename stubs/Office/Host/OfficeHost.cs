// Stand-in for Office loading a VSTO add-in (example host): loads the add-in the way the VSTO runtime does, then plays
// the user's part from its command line:
//   OfficeHost.exe <addin.dll> [open <file> | new | activate <name> | save <name> | saveas <name> <file> | close <name>
//                               | click <button> | ribbon]...
// <name> is a document's name or path ("Presentation1" for a new one). Which Office (PowerPoint, Excel, Word) is the
// one whose Application the add-in asks for. After each step the host runs the message loop a moment, so that the
// add-in's timers tick; "ribbon" prints each ribbon button's label, visibility and state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Ribbon;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace OfficeStandIn
{
    public static class OfficeHost
    {
        public static void Main(string[] args) => Run(args);

        /// <summary>Runs the add-in over these steps and shuts it down; returns the Office application.</summary>
        public static OfficeApplication Run(params string[] args)
        {
            // As Office does, the add-in's dependencies come from the add-in's own folder.
            var folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(args[0]));
            AppDomain.CurrentDomain.AssemblyResolve += (s, e) => FromFolder(folder, e.Name);
            var assembly = Assembly.LoadFrom(args[0]);
            var types = assembly.GetTypes();
            var addInType = types.Single(t => typeof(AddInBase).IsAssignableFrom(t) && t.IsDefined(typeof(StartupObjectAttribute)));
            var constructor = addInType.GetConstructors().Single();
            var factory = (Factory)Activator.CreateInstance(constructor.GetParameters()[0].ParameterType);
            var host = new HostItems();
            var addIn = (IEntryPoint)constructor.Invoke(new object[] { factory, host });
            addIn.Initialize(host);
            addIn.InitializeDataBindings();
            var ribbons = types.Where(t => typeof(RibbonBase).IsAssignableFrom(t) && !t.IsAbstract)
                .Select(t => (RibbonBase)Activator.CreateInstance(t, true)).ToList();
            addIn.FinishInitialization();
            ribbons.ForEach(r => r.PerformLoad());
            var app = host.Application;
            Pump();
            for (int i = 1; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "open": app.Open(args[++i]); break;
                    case "new": app.New(); break;
                    case "activate": app.Activate(app.Find(args[++i])); break;
                    case "save": app.Save(app.Find(args[++i])); break;
                    case "saveas": app.Save(app.Find(args[++i]), args[++i]); break;
                    case "close": app.Close(app.Find(args[++i])); break;
                    case "click":
                        var name = args[++i];
                        ribbons.SelectMany(r => r.Buttons).First(b => b.Name == name).PerformClick();
                        break;
                    case "ribbon":
                        foreach (var b in ribbons.SelectMany(r => r.Buttons))
                            Console.WriteLine($"{b.Name}: {b.Label}{(b.Visible ? "" : " (hidden)")}{(b.Enabled ? "" : " (disabled)")}");
                        break;
                    default: throw new ArgumentException("Unknown step: " + args[i]);
                }
                Pump();
            }
            addIn.OnShutdown();
            return app;
        }

        static Assembly FromFolder(string folder, string name)
        {
            var file = System.IO.Path.Combine(folder, new AssemblyName(name).Name + ".dll");
            return System.IO.File.Exists(file) ? Assembly.LoadFrom(file) : null;
        }

        static void Pump()
        {
            var until = DateTime.Now.AddMilliseconds(300);
            while (DateTime.Now < until)
            {
                System.Windows.Forms.Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>What the add-in's GetHostItem asks for: Office's Application, made on first request.</summary>
        class HostItems : IServiceProvider
        {
            public OfficeApplication Application;
            public object GetService(Type type) => Application ?? (Application = (OfficeApplication)Activator.CreateInstance(type));
        }
    }
}
