// Stand-in for M2Mqtt (uPLibrary.Networking.M2Mqtt): the members 005's Program.cs calls, speaking MQTT 3.1.1 over TCP.
// Subscriptions made before Connect are queued and sent after CONNACK; a foreground reader thread receives
// PUBLISH at QoS 0-2 (with PUBACK / PUBREC-PUBREL-PUBCOMP), sends PINGREQ on the keep-alive, and raises ConnectionClosed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using uPLibrary.Networking.M2Mqtt.Messages;

namespace uPLibrary.Networking.M2Mqtt
{
    public class MqttClient
    {
        public delegate void MqttMsgPublishEventHandler(object sender, MqttMsgPublishEventArgs e);
        public delegate void ConnectionClosedEventHandler(object sender, EventArgs e);
        public event MqttMsgPublishEventHandler MqttMsgPublishReceived;
        public event ConnectionClosedEventHandler ConnectionClosed;
        public bool IsConnected { get; private set; }

        const int KeepAliveSeconds = 60;
        readonly string host;
        readonly List<byte[]> queued = new List<byte[]>();
        readonly HashSet<ushort> qos2Received = new HashSet<ushort>();
        readonly object sendLock = new object();
        TcpClient tcp;
        NetworkStream stream;
        DateTime lastSent;
        int nextId;

        public MqttClient(string brokerHostName) { host = brokerHostName; }

        // Returns the CONNACK return code (0 = accepted).
        public byte Connect(string clientId, string username, string password)
        {
            tcp = new TcpClient(host, 1883) { ReceiveTimeout = 30000 };
            stream = tcp.GetStream();
            qos2Received.Clear();
            var body = new List<byte>();
            AddString(body, "MQTT");
            body.Add(4); // protocol level 3.1.1
            body.Add((byte)(0x02 | (username != null ? 0x80 : 0) | (username != null && password != null ? 0x40 : 0))); // clean session
            body.Add(KeepAliveSeconds >> 8);
            body.Add(KeepAliveSeconds & 0xFF);
            AddString(body, clientId);
            if (username != null) AddString(body, username);
            if (username != null && password != null) AddString(body, password);
            Write(Packet(0x10, body));
            byte[] ack = ReadPacket(out byte header);
            if (header >> 4 != 2 || ack[1] != 0)
            {
                tcp.Close();
                return header >> 4 != 2 ? (byte)0xFF : ack[1];
            }
            tcp.ReceiveTimeout = 0;
            lock (queued)
            {
                IsConnected = true;
                foreach (byte[] packet in queued) Write(packet);
                queued.Clear();
            }
            new Thread(Read) { IsBackground = false, Name = "M2Mqtt reader" }.Start(tcp);
            return 0;
        }

        public ushort Subscribe(string[] topics, byte[] qosLevels)
        {
            ushort id = (ushort)(Interlocked.Increment(ref nextId) % 65535 + 1);
            var body = new List<byte> { (byte)(id >> 8), (byte)id };
            for (int i = 0; i < topics.Length; i++) { AddString(body, topics[i]); body.Add(qosLevels[i]); }
            byte[] packet = Packet(0x82, body);
            lock (queued)
            {
                if (!IsConnected) { queued.Add(packet); return id; }
                Write(packet);
            }
            return id;
        }

        void Read(object connection)
        {
            var socket = ((TcpClient)connection).Client;
            try
            {
                while (true)
                {
                    double untilPing = KeepAliveSeconds - (DateTime.UtcNow - lastSent).TotalSeconds;
                    if (untilPing <= 0) { Write(new byte[] { 0xC0, 0 }); continue; }
                    if (!socket.Poll((int)(untilPing * 1000000), SelectMode.SelectRead)) continue;
                    byte[] body = ReadPacket(out byte header);
                    switch (header >> 4)
                    {
                        case 3: Received(header, body); break;
                        case 6: // PUBREL: the QoS 2 exchange ends with PUBCOMP
                            qos2Received.Remove((ushort)(body[0] << 8 | body[1]));
                            Write(new byte[] { 0x70, 2, body[0], body[1] });
                            break;
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
            ((TcpClient)connection).Close();
            if (tcp != connection) return;
            IsConnected = false;
            ConnectionClosed?.Invoke(this, EventArgs.Empty);
        }

        void Received(byte header, byte[] body)
        {
            int qos = (header >> 1) & 3;
            int topicLength = body[0] << 8 | body[1];
            string topic = Encoding.UTF8.GetString(body, 2, topicLength);
            int start = 2 + topicLength + (qos > 0 ? 2 : 0);
            byte[] message = new byte[body.Length - start];
            Array.Copy(body, start, message, 0, message.Length);
            bool deliver = qos < 2 || qos2Received.Add((ushort)(body[2 + topicLength] << 8 | body[3 + topicLength]));
            if (deliver) MqttMsgPublishReceived?.Invoke(this, new MqttMsgPublishEventArgs(topic, message));
            if (qos > 0) Write(new byte[] { (byte)(qos == 1 ? 0x40 : 0x50), 2, body[2 + topicLength], body[3 + topicLength] }); // PUBACK / PUBREC
        }

        byte[] ReadPacket(out byte header)
        {
            header = ReadBytes(1)[0];
            int length = 0, multiplier = 1;
            byte b;
            do { b = ReadBytes(1)[0]; length += (b & 127) * multiplier; multiplier *= 128; } while ((b & 128) != 0);
            return ReadBytes(length);
        }

        byte[] ReadBytes(int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) <= 0) throw new IOException("Connection closed by the broker.");
            return buffer;
        }

        void Write(byte[] packet)
        {
            lock (sendLock) { stream.Write(packet, 0, packet.Length); lastSent = DateTime.UtcNow; }
        }

        static byte[] Packet(byte header, List<byte> body)
        {
            var packet = new List<byte> { header };
            int length = body.Count;
            do { byte b = (byte)(length % 128); length /= 128; packet.Add(length > 0 ? (byte)(b | 128) : b); } while (length > 0);
            packet.AddRange(body);
            return packet.ToArray();
        }

        static void AddString(List<byte> body, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            body.Add((byte)(bytes.Length >> 8));
            body.Add((byte)bytes.Length);
            body.AddRange(bytes);
        }
    }
}

namespace uPLibrary.Networking.M2Mqtt.Messages
{
    public class MqttMsgPublishEventArgs : EventArgs
    {
        public string Topic { get; }
        public byte[] Message { get; }

        public MqttMsgPublishEventArgs(string topic, byte[] message) { Topic = topic; Message = message; }
    }
}
