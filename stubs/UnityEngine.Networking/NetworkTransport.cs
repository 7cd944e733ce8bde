// Stand-in for UNET's low-level transport (UnityEngine.Networking.NetworkTransport): connections over UDP
// datagrams, each starting with one kind byte (connect, accept, data, disconnect). A connect that gets no
// answer within the config's DisconnectTimeout ends in a DisconnectEvent, as UNET does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace UnityEngine.Networking
{
    public enum QosType { Unreliable, Reliable }
    public enum NetworkEventType { DataEvent, ConnectEvent, DisconnectEvent, Nothing, BroadcastEvent }

    public class ConnectionConfig
    {
        public uint DisconnectTimeout = 2000;
        public byte NetworkDropThreshold;
        public byte OverflowDropThreshold;
        public ushort PacketSize;
        public uint PingTimeout;
        public ushort FragmentSize;
        readonly List<QosType> channels = new List<QosType>();
        /// <summary>
        /// Channel kinds are recorded but never used. No other config field except
        /// DisconnectTimeout is read anywhere, so drop thresholds, sizes and MaxDefaultConnections
        /// have no effect, unlike UNET.
        /// </summary>
        public byte AddChannel(QosType value) { channels.Add(value); return (byte)(channels.Count - 1); }
    }

    public class HostTopology
    {
        public ConnectionConfig DefaultConfig { get; }
        public int MaxDefaultConnections { get; }
        public HostTopology(ConnectionConfig config, int maxDefaultConnections) { DefaultConfig = config; MaxDefaultConnections = maxDefaultConnections; }
    }

    public static class NetworkTransport
    {
        const byte Connect_ = 1, Accept = 2, Data = 3, Disconnect_ = 4;

        class Conn { public IPEndPoint remote; public bool open; public long connectStarted; }
        class Host
        {
            public UdpClient socket;
            public ConnectionConfig config;
            public readonly Dictionary<int, Conn> conns = new Dictionary<int, Conn>();
            public int nextId = 1;
        }
        static readonly Dictionary<int, Host> hosts = new Dictionary<int, Host>();
        static int nextHost;

        public static void Init() { }

        /// <summary>
        /// The socket binds only to the loopback address, whereas UNET's AddHost without an address
        /// listens on every interface.
        /// </summary>
        public static int AddHost(HostTopology topology, int port)
        {
            var socket = new UdpClient(new IPEndPoint(IPAddress.Loopback, port));
            hosts[nextHost] = new Host { socket = socket, config = topology.DefaultConfig };
            return nextHost++;
        }

        public static int Connect(int hostId, string address, int port, int exceptionConnectionId, out byte error)
        {
            error = 0;
            // An unknown hostId throws KeyNotFoundException here, where UNET reports it through
            // error as WrongHost.
            Host h = hosts[hostId];
            var conn = new Conn { remote = new IPEndPoint(IPAddress.Parse(address), port), connectStarted = Stopwatch.GetTimestamp() };
            int id = h.nextId++;
            h.conns[id] = conn;
            SendRaw(h, conn.remote, Connect_, null, 0);
            return id;
        }

        /// <summary>
        /// channelId is ignored: every message goes as one plain UDP datagram, with no reliable
        /// delivery even on a Reliable channel. A bad host gives error 2 (WrongConnection), where
        /// UNET gives WrongHost.
        /// </summary>
        public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
        {
            error = 0;
            if (!hosts.TryGetValue(hostId, out Host h) || !h.conns.TryGetValue(connectionId, out Conn c) || !c.open) { error = 2; return false; }
            SendRaw(h, c.remote, Data, buffer, size);
            return true;
        }

        public static bool Disconnect(int hostId, int connectionId, out byte error)
        {
            error = 0;
            if (!hosts.TryGetValue(hostId, out Host h) || !h.conns.TryGetValue(connectionId, out Conn c)) { error = 2; return false; }
            SendRaw(h, c.remote, Disconnect_, null, 0);
            h.conns.Remove(connectionId);
            return true;
        }

        public static void Shutdown()
        {
            foreach (Host h in hosts.Values) h.socket.Dispose();
            hosts.Clear();
        }

        static void SendRaw(Host h, IPEndPoint to, byte kind, byte[] buffer, int size)
        {
            var datagram = new byte[size + 1];
            datagram[0] = kind;
            if (size > 0) Array.Copy(buffer, 0, datagram, 1, size);
            try { h.socket.Send(datagram, datagram.Length, to); } catch (SocketException) { }
        }

        /// <summary>One event from any host: a datagram that arrived, a connect that timed out, or Nothing.</summary>
        public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            // channelId always comes back as 0, whichever channel the sender named.
            hostId = connectionId = channelId = receivedSize = 0;
            error = 0;
            foreach (var pair in hosts)
            {
                Host h = pair.Value;
                hostId = pair.Key;
                while (h.socket.Available > 0)
                {
                    IPEndPoint from = null;
                    byte[] d;
                    try { d = h.socket.Receive(ref from); } catch (SocketException) { continue; }
                    if (d.Length == 0) continue;
                    var known = h.conns.FirstOrDefault(c => c.Value.remote.Equals(from));
                    switch (d[0])
                    {
                        case Connect_:
                            if (known.Value == null) { connectionId = h.nextId++; h.conns[connectionId] = new Conn { remote = from, open = true }; }
                            else connectionId = known.Key;
                            SendRaw(h, from, Accept, null, 0);
                            return NetworkEventType.ConnectEvent;
                        case Accept:
                            if (known.Value == null || known.Value.open) continue;
                            known.Value.open = true;
                            connectionId = known.Key;
                            return NetworkEventType.ConnectEvent;
                        case Data:
                            if (known.Value == null || !known.Value.open) continue;
                            connectionId = known.Key;
                            receivedSize = Math.Min(d.Length - 1, bufferSize);
                            Array.Copy(d, 1, buffer, 0, receivedSize);
                            return NetworkEventType.DataEvent;
                        case Disconnect_:
                            if (known.Value == null) continue;
                            h.conns.Remove(known.Key);
                            connectionId = known.Key;
                            return NetworkEventType.DisconnectEvent;
                    }
                }
                long timeoutTicks = (long)(h.config.DisconnectTimeout / 1000.0 * Stopwatch.Frequency);
                foreach (var c in h.conns.ToArray())
                    if (!c.Value.open && Stopwatch.GetTimestamp() - c.Value.connectStarted > timeoutTicks)
                    {
                        h.conns.Remove(c.Key);
                        connectionId = c.Key;
                        return NetworkEventType.DisconnectEvent;
                    }
            }
            return NetworkEventType.Nothing;
        }
    }
}
