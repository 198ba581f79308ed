using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using SyriZo;
using SyriZo.Helper;
using SyriZo.Models;
using WinFNetworkBandwidth;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// Job P8: the network bandwidth program's ticks against the server stand-in and stubs/NetworkTestServer
    /// (the IP check, location, test file, upload and latency hosts), and the grading of a measured record.
    /// </summary>
    public class NetworkBandwidthTests : IClassFixture<StandInServer>, IDisposable
    {
        private static readonly int hostsPort = NetworkTestServer.NetworkHosts.Start(0, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "places.json"));
        private readonly StandInServer server;
        private readonly IDataService service = DataServiceHelper.GetDataService();
        private readonly Program program = new Program { BandwidthUpdateTimer = new System.Timers.Timer(), BandwidthDatabaseTimer = new System.Timers.Timer(), BandwidthAPITimer = new System.Timers.Timer() };

        public NetworkBandwidthTests(StandInServer server)
        {
            this.server = server;
            TestEnvironment.NewDatabase();
            Program.NetworkBandwidthParameters.Clear();
            var hosts = "http://127.0.0.1:" + hostsPort + "/";
            Setting("CheckIpUrl", hosts);
            Setting("LocationUrl", hosts + "json/");
            Setting("DownloadTestUrl", hosts + "network/test.zip");
            Setting("UploadTestUrl", hosts);
            Setting("LatencyAddress", "127.0.0.1");
            Setting("LatencyPort", hostsPort.ToString());
        }

        // The download test writes its five files into the current folder.
        public void Dispose()
        {
            for (int i = 1; i <= 5; i++) File.Delete("a" + i + ".zip");
            program.BandwidthUpdateTimer.Dispose();
            program.BandwidthDatabaseTimer.Dispose();
            program.BandwidthAPITimer.Dispose();
        }

        // The program reads its hosts from appSettings, and the test process has its own config: the settings go into the
        // configuration that Mono parsed once for the process (ClientConfigurationSystem.cfg), which AppSettings reads.
        private static void Setting(string key, string value)
        {
            ConfigurationManager.AppSettings.Get(key);
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var settings = ((Configuration)system.GetType().GetField("cfg", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system)).AppSettings.Settings;
            settings.Remove(key);
            settings.Add(key, value);
        }

        // Runs a tick (async void) and waits for its finally, which starts the tick's timer again.
        private static void Run(ElapsedEventHandler tick, System.Timers.Timer timer)
        {
            Task.Run(() => tick(null, null));
            for (var watch = Stopwatch.StartNew(); !timer.Enabled; Thread.Sleep(50)) Assert.True(watch.ElapsedMilliseconds < 60000, "the tick did not finish");
            timer.Stop();
        }

        private static TORRIDORClassificationContext Db() => new DataServiceHelper().GetDBConnection();

        private void SignIn()
        {
            Assert.False(string.IsNullOrEmpty(service.APILogin(server.Origin, "alice@velveza.test", "alice-pass").Result));
            Assert.Equal(5, service.GetCaptureNetworkBandwidthAndSaveLocally().Result);
            Program.UserId = service.GetUserInfo().UserId;
        }

        [Fact]
        public void ATickMeasuresTheNetworkThenTheRecordIsStoredAndSent()
        {
            SignIn();
            Run(program.BandwidthUpdateTimer_Tick, program.BandwidthUpdateTimer);
            var record = Assert.Single(Program.NetworkBandwidthParameters);
            Assert.Equal("127.0.0.1", record.IPAddress.Trim());
            Assert.Equal(new[] { "Localland", "Loopback Region", "Localhost", "Loopback Networks" }, new[] { record.Country, record.State, record.City, record.ISP });
            Assert.True(record.DownloadSpeed > 25 && record.UploadSpeed > 15 && record.Latency < 50 && record.Jitter < 50, $"{record.DownloadSpeed} {record.UploadSpeed} {record.Latency} {record.Jitter}");
            Assert.Equal(StatusDescription.NETWORK_EXZCLLENT, record.StatusDescription);
            Assert.Equal(NetworkStatus.GOOD, record.FinalStatus);
            Assert.Equal(60, Program.Offset);
            Assert.Equal(TimeSpan.FromMinutes(5).TotalMilliseconds, program.BandwidthUpdateTimer.Interval);

            Run(program.BandwidthDatabaseTimer_Tick, program.BandwidthDatabaseTimer);
            Assert.Empty(Program.NetworkBandwidthParameters);
            using (var db = Db()) Assert.Equal("Localhost", db.NetworkBandwidthParameters.Single().City);

            Run(program.BandwidthAPITimer_Tick, program.BandwidthAPITimer);
            using (var db = Db()) Assert.Empty(db.NetworkBandwidthParameters);
            var sent = server.State()["networkBandwidth"].Single();
            Assert.Equal(1, (int)sent["userId"]);
            Assert.Equal("Loopback Networks", (string)sent["isp"]);
            Assert.Equal(record.StatusDescription, (int)sent["status_description"]);
        }

        [Fact]
        public void AFailedUploadIsGradedNoUpload()
        {
            SignIn();
            Setting("UploadTestUrl", "http://127.0.0.1:" + hostsPort + "/refused");
            Run(program.BandwidthUpdateTimer_Tick, program.BandwidthUpdateTimer);
            var record = Assert.Single(Program.NetworkBandwidthParameters);
            Assert.Equal(0, record.UploadSpeed);
            Assert.Equal(StatusDescription.NO_UPLOAD, record.StatusDescription);
            Assert.Equal(NetworkStatus.BAD, record.FinalStatus);
        }

        [Fact]
        public void AFailedDownloadIsGradedNoDownload()
        {
            SignIn();
            Setting("DownloadTestUrl", "http://127.0.0.1:" + hostsPort + "/refused");
            Run(program.BandwidthUpdateTimer_Tick, program.BandwidthUpdateTimer);
            var record = Assert.Single(Program.NetworkBandwidthParameters);
            Assert.Equal(0, record.DownloadSpeed);
            Assert.Equal(StatusDescription.NO_DOWNLOAD, record.StatusDescription);
            Assert.Equal(NetworkStatus.BAD, record.FinalStatus);
        }

        // The health check goes to the settings' origin (a closed port here); the user row still reaches the server for the offset.
        [Fact]
        public void WithoutTheServerTheRecordSaysNoInternetAndStaysLocal()
        {
            SignIn();
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var closed = "localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            new UserSettings { Origin = closed, ServerUri = "https://" + closed + "/" }.Save();

            Run(program.BandwidthUpdateTimer_Tick, program.BandwidthUpdateTimer);
            var record = Assert.Single(Program.NetworkBandwidthParameters);
            Assert.Equal(StatusDescription.NO_INTERNET_CONNECTION, record.StatusDescription);
            Assert.Equal(NetworkStatus.NO_INTERNET_CONNECTION, record.FinalStatus);
            Assert.Equal("No internet", record.City);
            Assert.Equal(0, record.DownloadSpeed);
            Assert.Equal(60, Program.Offset);

            Run(program.BandwidthDatabaseTimer_Tick, program.BandwidthDatabaseTimer);
            Run(program.BandwidthAPITimer_Tick, program.BandwidthAPITimer);
            using (var db = Db()) Assert.Equal(StatusDescription.NO_INTERNET_CONNECTION, db.NetworkBandwidthParameters.Single().StatusDescription);
        }
    }
}
