using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend.Tests
{
    /// <summary>
    /// The stand-in of the product's server (stubs/Server) on a free port, its certificate trusted in Mono's store.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        public static readonly string RepoRoot = FindRepoRoot();
        private readonly Process process;
        private static readonly HttpClient http = new HttpClient();
        public readonly int Port;
        public string Origin => "localhost:" + Port;
        public string BaseUri => "https://localhost:" + Port + "/";

        public StandInServer() : this("0") { }

        internal StandInServer(string smtpPort, string port = "0", string host = "localhost")
        {
            var certDir = Path.Combine(TestEnvironment.Root, "server");
            var dll = Path.Combine(RepoRoot, "stubs", "Server", "bin", "Debug", "net10.0", "TorridorServer.dll");
            process = Process.Start(new ProcessStartInfo("dotnet", $"\"{dll}\" --port {port} --host {host} --smtp-port {smtpPort} --data \"{Path.Combine(RepoRoot, "stubs", "Server", "data.json")}\" --cert \"{Path.Combine(certDir, host + ".pfx")}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("listening on https://localhost:"))
            {
            }
            if (line == null)
            {
                throw new InvalidOperationException("The stand-in server did not start.");
            }
            Port = int.Parse(line.Substring(line.LastIndexOf(':') + 1));
            process.StandardOutput.BaseStream.CopyToAsync(Stream.Null);
            Process.Start(new ProcessStartInfo("cert-sync", $"--quiet --user \"{Path.Combine(certDir, host + ".pem")}\"") { UseShellExecute = false }).WaitForExit();
        }

        public JObject State() => JObject.Parse(http.GetStringAsync(BaseUri + "admin/state").Result);

        public void Admin(string action, object body)
        {
            http.PostAsync(BaseUri + "admin/" + action, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();
        }

        private static string FindRepoRoot()
        {
            var dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "Backend.slnx")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
            process.Dispose();
        }
    }
}
