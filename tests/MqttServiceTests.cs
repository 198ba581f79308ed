using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SyriZo;
using SyriZo.Helper;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The MQTT service (005) as its user runs it: signed in to the tenant, whose names point at this machine
    /// (/etc/hosts: 127.0.0.1 acme.velveza.test mqtt-acme.velveza.test), Debian's mosquitto on 1883, the server's stand-in on 443.
    /// </summary>
    public class MqttServiceTests : IClassFixture<MqttServiceTests.Tenant>
    {
        private const string TenantOrigin = "acme.velveza.test";
        private readonly StandInServer server;

        /// <summary>The server's stand-in as the tenant's server: on port 443, its certificate naming the tenant's host.</summary>
        public sealed class Tenant : IDisposable
        {
            public readonly StandInServer Server = new StandInServer("0", "443", TenantOrigin);

            public void Dispose() => Server.Dispose();
        }

        public MqttServiceTests(Tenant tenant)
        {
            server = tenant.Server;
        }

        private static Process Start(string file, string arguments) =>
            Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });

        private static bool BrokerListening()
        {
            try { using (new TcpClient("127.0.0.1", 1883)) return true; }
            catch (SocketException) { return false; }
        }

        private static void Publish(string topic, string type) =>
            Start("mosquitto_pub", $"-p 1883 -q 2 -t {topic} -m \"{{\\\"type\\\":\\\"{type}\\\"}}\"").WaitForExit();

        /// <summary>Publishes until the condition holds, as the service may still be connecting.</summary>
        private static bool PublishUntil(string topic, string type, Func<bool> condition)
        {
            for (int i = 0; i < 30; i++)
            {
                Publish(topic, type);
                Thread.Sleep(1000);
                if (condition()) return true;
            }
            return false;
        }

        private static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        private static bool HasMatter(int matterId)
        {
            using (var db = new DataServiceHelper().GetDBConnection()) return db.L3Path.Any(p => p.MatterId == matterId);
        }

        [Fact]
        public void ServiceHandlesEachMessageType()
        {
            Assert.Contains(IPAddress.Loopback, Dns.GetHostAddresses("mqtt-" + TenantOrigin));
            TestEnvironment.NewDatabase();
            DataServiceHelper.GetDataService().APILogin(TenantOrigin, "alice@velveza.test", "alice-pass").Wait();
            var broker = BrokerListening() ? null : Start("mosquitto", "-p 1883");
            for (int i = 0; i < 50 && !BrokerListening(); i++) Thread.Sleep(100);
            var exe = Path.Combine(StandInServer.RepoRoot, "005_MQTTServicemaster", "src", "MQTT_Service", "bin", "Debug", "net48", "MQTT_Service.exe");
            var mqttService = Start("mono", $"\"{exe}\"");
            try
            {
                // fetch_logs first: once the logs arrive the service is connected and subscribed
                Assert.True(PublishUntil("velveza/acme/1/windows", "fetch_logs", () => server.State()["uploads"].ToString().Contains("Logs_")));
                Thread.Sleep(2000);

                server.Admin("assign", new { userId = 1, matterId = 110, assigned = true });
                Publish("velveza/windows", "something_else");
                Thread.Sleep(2000);
                Assert.False(HasMatter(110));
                Publish("velveza/acme/1", "matter_assign");
                Assert.True(Wait(() => HasMatter(110)));

                Thread.Sleep(1100);
                server.Admin("assign", new { userId = 1, matterId = 101, assigned = false });
                Publish("velveza", "matter_unassign");
                Assert.True(Wait(() => !HasMatter(101)));

                // the broker goes away: 180 s after the connection closed the service tries again, and keeps running when that fails
                if (broker != null)
                {
                    broker.Kill();
                    broker.WaitForExit();
                    Thread.Sleep(190000);
                    Assert.False(mqttService.HasExited);
                    broker = Start("mosquitto", "-p 1883");
                }
            }
            finally
            {
                if (!mqttService.HasExited)
                {
                    mqttService.Kill();
                }
                broker?.Kill();
            }
        }
    }
}
