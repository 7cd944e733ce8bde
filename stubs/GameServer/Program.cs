// Stand-in for the game's server: listens on 127.0.0.1 and the game's port (36360) through the NetworkTransport
// stand-in, answers every connection with a Net_SyncTime (its own clock, the version string from a setting) in the
// game's own message types and encryption, asking the client to disconnect once it has the time (as the game's
// server does), and prints the reports it receives.
// Settings: --version V (or GAME_SERVER_VERSION, default v0.1).
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using EncryptionRelated;
using NetworkOperatingMessage;
using UnityEngine.Networking;

namespace GameServer
{
    public static class Program
    {
        const int Port = 36360;
        const int BufferSize = 512;
        const int BufferSizeBeforeEncryption = 508;

        public static void Main(string[] args)
        {
            string version = Environment.GetEnvironmentVariable("GAME_SERVER_VERSION") ?? "v0.1";
            for (int i = 0; i < args.Length; i++)
                if (args[i] == "--version") version = args[++i];

            NetworkTransport.Init();
            var config = new ConnectionConfig();
            byte channel = config.AddChannel(QosType.Reliable);
            int host = NetworkTransport.AddHost(new HostTopology(config, 100), Port);
            Console.WriteLine($"server listening on 127.0.0.1:{Port}, version {version}");

            var buffer = new byte[BufferSize];
            while (true)
            {
                var ev = NetworkTransport.Receive(out int hostId, out int conn, out _, buffer, BufferSize, out int size, out _);
                switch (ev)
                {
                    case NetworkEventType.ConnectEvent:
                        Console.WriteLine($"client {conn} connected");
                        var sync = new Net_SyncTime { ServerTime = DateTime.Now.ToString(), VersionIndex = version, DisconnectWhenReceived = true };
                        NetworkTransport.Send(host, conn, channel, Encode(sync), BufferSize, out _);
                        Console.WriteLine($"sent Net_SyncTime {sync.ServerTime} {sync.VersionIndex}");
                        break;
                    case NetworkEventType.DataEvent:
                        NetMsg msg = EncryptionHelper.DecryptDataToNetMsg(buffer, BufferSizeBeforeEncryption);
                        switch (msg)
                        {
                            case Net_ReportProfile p: Console.WriteLine($"received Net_ReportProfile {p.TaptapUername} {p.TaptapUserId}"); break;
                            case Net_ReportAdPlayed a: Console.WriteLine($"received Net_ReportAdPlayed {a.TaptapUername} {a.TaptapUserId}"); break;
                            case Net_RequestServerTime r: Console.WriteLine($"received Net_RequestServerTime {r.TaptapUername} {r.TaptapUserId}"); break;
                            default: Console.WriteLine($"received message OP {msg?.OP}"); break;
                        }
                        break;
                    case NetworkEventType.DisconnectEvent:
                        Console.WriteLine($"client {conn} disconnected");
                        break;
                    default:
                        Thread.Sleep(5);
                        break;
                }
            }
        }

        /// <summary>As the client frames a message: serialised into 508 bytes, then encrypted to 512.</summary>
        static byte[] Encode(NetMsg msg)
        {
            var raw = new byte[BufferSizeBeforeEncryption];
            new BinaryFormatter().Serialize(new MemoryStream(raw), msg);
            return EncryptionHelper.EncryptByteToByte(raw, use_net_key: true);
        }
    }
}
