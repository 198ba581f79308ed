using System;
using System.IO;
using SyriZo;
using SyriZo.Helper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace Backend.Tests
{
    /// <summary>
    /// Points ApplicationData (and so Constants.TORRIDORDataDirectory) at a temporary folder before any test runs.
    /// </summary>
    internal static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "backend-tests-" + Guid.NewGuid().ToString("N"));

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Init()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
        }

        public static string DatabasePath => Path.Combine(Constants.TORRIDORDataDirectory, "TORRIDORLogbase.sdf");

        /// <summary>A new, empty database, initialized as the SDK does it.</summary>
        public static void NewDatabase()
        {
            File.Delete(DatabasePath);
            using (var context = new DataServiceHelper().GetDBConnection())
            {
                context.Database.Initialize(true);
            }
        }
    }
}
