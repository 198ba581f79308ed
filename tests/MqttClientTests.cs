using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using uPLibrary.Networking.M2Mqtt;
using uPLibrary.Networking.M2Mqtt.Messages;
using Xunit;

namespace Backend.Tests
{
    // The M2Mqtt stand-in against a real mosquitto that each test starts on a free port (1883 may be taken);
    // the broker's verbose log shows which packets the client sent.
    public class MqttClientTests : IDisposable
    {
        readonly int port;
        readonly Process broker;
        readonly StringBuilder brokerLog = new StringBuilder();
        readonly BlockingCollection<MqttMsgPublishEventArgs> received = new BlockingCollection<MqttMsgPublishEventArgs>();

        public MqttClientTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            broker = Process.Start(new ProcessStartInfo("mosquitto", $"-v -p {port}") { UseShellExecute = false, RedirectStandardError = true });
            broker.ErrorDataReceived += (s, e) => { lock (brokerLog) brokerLog.AppendLine(e.Data); };
            broker.BeginErrorReadLine();
            WaitForLog("running");
        }

        public void Dispose()
        {
            if (!broker.HasExited) broker.Kill();
            broker.WaitForExit();
        }

        MqttClient NewClient()
        {
            var client = new MqttClient("localhost", port);
            client.MqttMsgPublishReceived += (s, e) => received.Add(e);
            return client;
        }

        void WaitForLog(string text, int times = 1)
        {
            for (var watch = Stopwatch.StartNew(); watch.ElapsedMilliseconds < 5000; Thread.Sleep(20))
                lock (brokerLog)
                    if ((brokerLog.Length - brokerLog.ToString().Replace(text, "").Length) / text.Length >= times) return;
            Assert.Fail($"broker log lacks {times}x '{text}':\n{brokerLog}");
        }

        void Publish(string topic, int qos, string message)
        {
            using (var pub = Process.Start(new ProcessStartInfo("mosquitto_pub", $"-p {port} -q {qos} -t {topic} -m {message}") { UseShellExecute = false }))
            {
                pub.WaitForExit();
                Assert.Equal(0, pub.ExitCode);
            }
        }

        string Next()
        {
            Assert.True(received.TryTake(out var e, 5000), "no message delivered");
            return e.Topic + " " + Encoding.UTF8.GetString(e.Message);
        }

        [Fact]
        public void SubscriptionsMadeBeforeConnectAreSentAfterConnack()
        {
            var client = NewClient();
            client.Subscribe(new[] { "velveza/acme" }, new byte[] { 2 });
            client.Subscribe(new[] { "velveza/acme/7" }, new byte[] { 2 });
            Assert.False(client.IsConnected);
            try
            {
                Assert.Equal(0, client.Connect("early", "acme:7", "secret"));
                Assert.True(client.IsConnected);
                WaitForLog("as early (p2, c1, k60, u'acme:7')");
                WaitForLog("Sending SUBACK to early", 2);
                Publish("velveza/acme", 0, "zero");
                Assert.Equal("velveza/acme zero", Next());
                Publish("velveza/acme/7", 1, "one");
                Assert.Equal("velveza/acme/7 one", Next());
                WaitForLog("Received PUBACK from early");
            }
            finally { client.Disconnect(); }
        }

        [Fact]
        public void Qos2MessagesAreDeliveredOnceAndCompleted()
        {
            var client = NewClient();
            client.Subscribe(new[] { "velveza/windows" }, new byte[] { 2 });
            try
            {
                client.Connect("exactly", null, null);
                WaitForLog("Sending SUBACK to exactly");
                Publish("velveza/windows", 2, "first");
                Publish("velveza/windows", 2, "second");
                Assert.Equal("velveza/windows first", Next());
                Assert.Equal("velveza/windows second", Next());
                WaitForLog("Received PUBREC from exactly", 2);
                WaitForLog("Received PUBCOMP from exactly", 2);
                Assert.False(received.TryTake(out _, 300));
            }
            finally { client.Disconnect(); }
        }

        [Fact]
        public void BrokerGoingAwayRaisesConnectionClosed()
        {
            var client = NewClient();
            var closed = new ManualResetEventSlim();
            client.ConnectionClosed += (s, e) => closed.Set();
            client.Connect("dropped", "acme:7", "secret");
            broker.Kill();
            broker.WaitForExit();
            Assert.True(closed.Wait(5000));
            Assert.False(client.IsConnected);
        }
    }
}
