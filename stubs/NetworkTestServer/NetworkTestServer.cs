// Stand-in for the outside hosts that the network bandwidth program (008) measures against, over HTTP on 127.0.0.1 at
// the paths of the real ones: checkip.dyndns.org (GET /: the caller's address in its HTML), ip-api.com (GET /json/: the
// place of the caller's address, looked up in a table of networks), downloads.example (GET /network/test.zip: a 5 MB
// file) and upload.example (POST /: reads the body, answers its length). Its port also takes the TCP connects that
// measure latency and jitter.
// Start: mono stubs/NetworkTestServer/bin/Debug/net48/NetworkTestServer.exe [--port 8089] [--places places.json]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace NetworkTestServer
{
    public static class NetworkHosts
    {
        private static readonly byte[] TestFile = new byte[5000000];

        public static void Main(string[] args)
        {
            var opt = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2) opt[args[i].TrimStart('-')] = args[i + 1];
            var places = opt.TryGetValue("places", out var p) ? p : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "places.json");
            int port = Start(int.Parse(opt.TryGetValue("port", out var s) ? s : "8089"), places);
            Console.WriteLine("listening on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts answering on the port (0: a free one) and returns the port.</summary>
        public static int Start(int port, string placesPath)
        {
            var places = JArray.Parse(File.ReadAllText(placesPath));
            new Random().NextBytes(TestFile);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Answer(context, places));
                }
            }) { IsBackground = true }.Start();
            return port;
        }

        private static void Answer(HttpListenerContext context, JArray places)
        {
            var request = context.Request;
            var caller = request.RemoteEndPoint.Address;
            byte[] body;
            if (request.HttpMethod == "POST" && request.Url.AbsolutePath == "/")
            {
                long length = 0;
                var buffer = new byte[81920];
                for (int n; (n = request.InputStream.Read(buffer, 0, buffer.Length)) > 0;) length += n;
                body = Encoding.UTF8.GetBytes(length.ToString());
            }
            else if (request.Url.AbsolutePath == "/")
            {
                body = Encoding.UTF8.GetBytes("<html><head><title>Current IP Check</title></head><body>Current IP Address: " + caller + "</body></html>");
                context.Response.ContentType = "text/html";
            }
            else if (request.Url.AbsolutePath == "/json/")
            {
                var place = places.Children<JObject>().FirstOrDefault(n => InNetwork(caller, (string)n["network"]));
                var answer = place == null ? new JObject { ["status"] = "fail", ["message"] = "reserved range" }
                    : new JObject { ["status"] = "success", ["country"] = place["country"], ["regionName"] = place["regionName"], ["city"] = place["city"], ["isp"] = place["isp"] };
                answer["query"] = caller.ToString();
                body = Encoding.UTF8.GetBytes(answer.ToString());
                context.Response.ContentType = "application/json";
            }
            else if (request.Url.AbsolutePath == "/network/test.zip")
            {
                body = TestFile;
                context.Response.ContentType = "application/zip";
            }
            else
            {
                body = new byte[0];
                context.Response.StatusCode = 404;
            }
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private static bool InNetwork(IPAddress address, string cidr)
        {
            var parts = cidr.Split('/');
            byte[] a = address.MapToIPv4().GetAddressBytes(), n = IPAddress.Parse(parts[0]).GetAddressBytes();
            int bits = int.Parse(parts[1]);
            for (int i = 0; i < 4; i++, bits -= 8)
            {
                int mask = bits >= 8 ? 0xFF : bits <= 0 ? 0 : 0xFF << (8 - bits) & 0xFF;
                if ((a[i] & mask) != (n[i] & mask)) return false;
            }
            return true;
        }
    }
}
