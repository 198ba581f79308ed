using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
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

        /// <summary>A self-signed certificate of the current user whose alternative name is the e-mail, as IdentityCertReader reads it.</summary>
        public static X509Certificate2 IdentityCertificate(string email)
        {
            var der = Path.Combine(Root, "identity-" + email + ".der");
            Directory.CreateDirectory(Root);
            Process.Start(new ProcessStartInfo("openssl", $"req -x509 -newkey rsa:2048 -nodes -keyout {der}.key -outform DER -out {der} -days 1 -subj /CN={Environment.UserName} -addext subjectAltName=email:{email}") { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
            return new X509Certificate2(der);
        }

        /// <summary>
        /// A new, empty database, initialized as the SDK does it. Its rows are deleted rather than its file, as work that
        /// an earlier test started in the background (sign-in fetches the terminology so) may still write to it.
        /// </summary>
        public static void NewDatabase()
        {
            using (var context = new DataServiceHelper().GetDBConnection())
            {
                context.Database.Initialize(false);
                foreach (var table in context.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList())
                {
                    context.Database.ExecuteSqlCommand("DELETE FROM [" + table + "]");
                }
                context.Database.Initialize(true);
            }
        }
    }
}
