/*
 * Keeps one persistent client connection to the game server over the Unity low-level transport and
 * exchanges encrypted, fixed-size NetMsg packets with it. Init sets up the transport and host, and
 * ConnectToServer opens the connection. UpdateMessagePump runs every frame, moves
 * CurConnectionState from Connecting to Connected or Disconnected, and hands decrypted messages to
 * OnData. Sends go through SendServer, which serializes into a BufferSizeBeforeEncryption-byte
 * buffer and encrypts it to exactly BufferSize bytes; DecryptDataToNetMsg reverses this on
 * receipt. Disconnects, whether requested here or reported by the transport, raise
 * onDisconnectedHandler.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

using NetworkOperatingMessage;
using EncryptionRelated;

namespace NetworkRelated
{
    public class NetworkClient : MonoBehaviour
    {
        private const int PORT_ANDROID = 36360;// make sure this (port as well as the backend codes) is consistent with server-side codes.
        /// <summary>
        /// iOS players connect on this port; every other platform, including the editor, uses
        /// PORT_ANDROID.
        /// </summary>
        private const int PORT_IOS = 36361;
        [SerializeField]
        private string SERVER_IP = "127.0.0.1";

        /// <summary>
        /// Maximum connection count for the HostTopology built in Init.
        /// </summary>
        [SerializeField]
        private int MaxUser = 10000;
        /// <summary>
        /// Size of every encrypted packet sent and of the receive buffer. It must equal the
        /// PKCS7-padded size of BufferSizeBeforeEncryption, the next multiple of 8 above it: 508
        /// gives 512. If the two drift apart, SendServer logs an error and sends nothing, and
        /// received packets fail the size check.
        /// </summary>
        [SerializeField]
        private int BufferSize = 512;
        /// <summary>
        /// Every serialized message must fit in this many bytes. SendServer's buffer cannot grow,
        /// so a larger message throws NotSupportedException during serialization.
        /// </summary>
        [SerializeField]
        private int BufferSizeBeforeEncryption = 508;

        /// <summary>
        /// These connection settings are copied into the ConnectionConfig in Init; changing them
        /// afterwards does not affect the running host.
        /// </summary>
        [SerializeField]
        private uint DisconnectTimeout = 5000;
        [SerializeField]
        private byte NetworkDropThreshold = 40;
        [SerializeField]
        private byte OverflowDropThreshold = 10;
        [SerializeField]
        private ushort PacketSize = 600;
        [SerializeField]
        private uint PingTimeout = 1000;
        [SerializeField]
        private ushort FragmentSize = 100;

        //instance related
        public static NetworkClient Instance { get; private set; }
        public bool IsStarted { get; private set; }
        public NetworkConnectionStatus CurConnectionState { get; private set; }
        /// <summary>
        /// Index of the single reliable channel added in Init; every send uses it.
        /// </summary>
        byte reliableChannel;
        /// <summary>
        /// hostId comes from AddHost and connectionId from Connect; together they identify the
        /// connection in later Send and Disconnect calls.
        /// </summary>
        int hostId;
        int connectionId;
        /// <summary>
        /// Shared out parameter that every transport call overwrites.
        /// </summary>
        byte error;


        //  report player profile
        public bool HasReportedPlayerProfile { get; private set; }


        /// <summary>
        /// Only the first instance survives and persists across scene loads; a later copy destroys
        /// its own GameObject and returns before touching shared state.
        /// </summary>
        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);

            HasReportedPlayerProfile = false;
            IsStarted = false;
            CurConnectionState = NetworkConnectionStatus.Disconnected;
        }


        // Start is called before the first frame update
        void Start()
        {
        }


        // Update is called once per frame
        void Update()
        {
            UpdateMessagePump();
        }

        public void Init()
        {
            // The guard makes the transport initialise and the host get added only once, until
            // Shutdown clears IsStarted.
            if (IsStarted)
            {
                return;
            }

            Debug.Log("initing network client...");

            NetworkTransport.Init();
            ConnectionConfig config = new ConnectionConfig();
            reliableChannel = config.AddChannel(QosType.Reliable);
            config.DisconnectTimeout = DisconnectTimeout;
            config.NetworkDropThreshold = NetworkDropThreshold;
            config.OverflowDropThreshold = OverflowDropThreshold;
            config.PacketSize = PacketSize;
            config.PingTimeout = PingTimeout;
            config.FragmentSize = FragmentSize;

            HostTopology topology = new HostTopology(config, MaxUser);
            // Port 0 lets the transport choose the local port. IsStarted is set only after the
            // host exists, so the methods it gates can rely on hostId.
            hostId = NetworkTransport.AddHost(topology, 0);
            IsStarted = true;
        }

        public void Shutdown()
        {
            if (IsStarted)
            {
                // Clears state before shutting the transport down; unlike DisconnectFromServer,
                // this does not raise onDisconnectedHandler.
                IsStarted = false;
                CurConnectionState = NetworkConnectionStatus.Disconnected;
                NetworkTransport.Shutdown();
            }
        }

        /// <summary>
        /// try connect to server @IP
        /// </summary>
        public void ConnectToServer()
        {
            // Does nothing before Init, and nothing unless the state is Disconnected, so repeated
            // calls while connecting or connected do not open a second connection.
            if (!IsStarted)
            {
                return;
            }

            if (CurConnectionState != NetworkConnectionStatus.Disconnected)
            {
                return;
            }

            string platform_name = (
                Application.platform == RuntimePlatform.IPhonePlayer ?
                "iOS" : "Android");

            // The state becomes Connecting right away; the message pump later moves it to
            // Connected or Disconnected when the transport reports the outcome.
            connectionId = NetworkTransport.Connect(
                hostId, SERVER_IP, Application.platform == RuntimePlatform.IPhonePlayer ? PORT_IOS : PORT_ANDROID, 0, out error);
            Debug.Log(
                $"Attempting to connect to server from " + platform_name
                );
            CurConnectionState = NetworkConnectionStatus.Connecting;
        }

        /// <summary>
        /// try disconnect from server
        /// </summary>
        public void DisconnectFromServer()
        {
            if (!IsStarted) // If you aren't connected, there's noting to disconnect
            {
                return;
            }

            if (CurConnectionState == NetworkConnectionStatus.Disconnected)
            {
                return;
            }

            // The state is set to Disconnected here without waiting for the transport, and
            // listeners are told at once.
            NetworkTransport.Disconnect(hostId, connectionId, out error);
            CurConnectionState = NetworkConnectionStatus.Disconnected;
            Debug.Log("attempting to disconnect from server");

            // event notification
            onDisconnectedHandler?.Invoke(this, EventArgs.Empty);
        }

        //event notification
        public EventHandler onDisconnectedHandler;

        private void UpdateMessagePump()
        {
            if (!IsStarted)  // If I'm not started, there is nothing to do
            {
                return;
            }

            int cnnId;
            int channelId;
            int recHostId;
            // A fresh buffer is allocated on each call. Only one event is taken per frame, so
            // queued events wait for later frames.
            byte[] recBuffer_encrypted = new byte[BufferSize];
            int dataSize;
            NetworkEventType networkEvent = NetworkTransport.Receive(out recHostId, out cnnId, out channelId, recBuffer_encrypted, BufferSize, out dataSize, out error);
            switch (networkEvent)
            {
                case NetworkEventType.ConnectEvent:
                    CurConnectionState = NetworkConnectionStatus.Connected;
                    Debug.Log("We have connected to the server");
                    break;
                case NetworkEventType.DisconnectEvent:
                    CurConnectionState = NetworkConnectionStatus.Disconnected;
                    // event notification
                    onDisconnectedHandler?.Invoke(this, EventArgs.Empty);
                    Debug.Log("We have been disconnected");
                    break;
                case NetworkEventType.DataEvent:

                    // Decryption and deserialization happen before dispatch; a size mismatch
                    // yields null, and the packet is dropped.
                    NetMsg msg = EncryptionHelper.DecryptDataToNetMsg(recBuffer_encrypted, BufferSizeBeforeEncryption);
                    if (msg == null)
                        return;

                    OnData(cnnId, channelId, recHostId, msg);
                    break;
                case NetworkEventType.Nothing:
                    break;
                default: // anything else is considered abnormal
                    Debug.LogError("Unexpected network event type");
                    break;
            }
        }

        private void OnData(int cnnId, int channelId, int recHostId, NetMsg msg)
        {
            // Only SyncTimeAndVersion is handled; any other code is logged as an error and
            // ignored.
            switch (msg.OP)
            {
                case NetOP.SyncTimeAndVersion:
                    Debug.Log("received server msg. cnnid:" + cnnId + ", recHostId:" + recHostId);
                    OnSyncTimeReceived(msg);
                    break;
                default:
                    Debug.LogError("Unexpected NETOP: " + msg.OP);
                    break;
            }
        }

        // a protocol received from server
        public bool DisconnectWhenReceivedServerTime { get; private set; }
        /// <summary>
        /// Expects a Net_SyncTime. Convert.ToDateTime parses ServerTime with the current culture
        /// and throws FormatException on text it cannot read. DisconnectWhenReceivedServerTime is
        /// stored before ServerDataManager is updated, and TitleManager reads it once the sync is
        /// reported.
        /// </summary>
        private void OnSyncTimeReceived(NetMsg msg)
        {
            Net_SyncTime net_msg = msg as Net_SyncTime;
            DateTime dt = Convert.ToDateTime(net_msg.ServerTime);
            string version = net_msg.VersionIndex;
            bool disconnect_after_receiving_server_time = net_msg.DisconnectWhenReceived;
            DisconnectWhenReceivedServerTime = disconnect_after_receiving_server_time;
            Debug.Log("received server time: " + dt + ", version: " + version + ", required to disconnect? " + disconnect_after_receiving_server_time);
            ServerDataManager.Instance.UpdateServerData(dt, version);
        }

        // a protocol send to server
        private void SendServer(NetMsg msg)
        {
            // Refuses to send unless the client is started and connected; both cases only log, so
            // a message sent too early is lost.
            if (!IsStarted)
            {
                Debug.LogError("network is not initialized.");
                return;
            }
            if (CurConnectionState != NetworkConnectionStatus.Connected)
            {
                Debug.LogError("network is not connected.");
                return;
            }

            // The message is written at the start of this fixed-size buffer and the rest stays
            // zero, so every packet has the same plaintext length whatever the message size.
            byte[] buffer = new byte[BufferSizeBeforeEncryption];
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter =
       new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.MemoryStream stream = new System.IO.MemoryStream(buffer);
            formatter.Serialize(stream, msg);

            //////// encryption
            byte[] buffer_encrypted = EncryptionHelper.EncryptByteToByte(buffer, use_net_key: true);

            // The whole buffer is encrypted, which gives 512 bytes with the defaults. If
            // BufferSizeBeforeEncryption were set to 512, the result would be 520 and the send
            // would be abandoned here.
            if (buffer_encrypted.Length != BufferSize)
            {
                Debug.Log("raw-buffer-size: " + buffer.Length + ", encrypted-size: " + buffer_encrypted.Length);
                Debug.LogError("msg buffer after encryption does NOT have defined buffer-size.");
                return;
            }

            // Sends exactly BufferSize bytes on the reliable channel, the size the receive side
            // decrypts.
            NetworkTransport.Send(hostId, connectionId, reliableChannel, buffer_encrypted, BufferSize, out error);
        }

        /// <summary>
        /// Logs the ciphertext length of the fixed-buffer path next to that of the XML-serialized
        /// path so the two packet sizes can be compared; it sends nothing.
        /// </summary>
        void EncryptTest(byte[] buffer_tobe_sent, NetMsg msg)
        {
            // step 1 encrypt raw buffer
            // process: raw buffer ---(encrypt)--> encrypted buffer
            byte[] buffer_encrypted = EncryptionHelper.EncryptByteToByte(buffer_tobe_sent, use_net_key: true);

            // step 2 test decryption 
            // process: serialized buffer ---(EncryptByteToByte)--> encrypted-buffer(byte format) ---(serialize to str)--> encrytpedBuffer(str format) ---(deserialize to str) --> serialized-buffer (byte)
            byte[] buffer_test_1 = EncryptionHelper.SerializeToByte<NetMsg>(msg);
            byte[] buffer_test_encrypted = EncryptionHelper.EncryptByteToByte(buffer_test_1, use_net_key: true);

            Debug.Log("[length] buffer: " + buffer_tobe_sent.Length + ", encrypted-buffer: " + buffer_encrypted.Length
                + ", test-serialized: " + buffer_test_1.Length + ", encrypted-test: " + buffer_test_encrypted.Length);
        }

        void PrintBuffer(byte[] buffer)
        {
            string str = "";
            // Builds one line of byte values followed by the count: {7, 42} prints "7, 42, count:
            // 2".
            for (int i = 0; i < buffer.Length; i++)
            {
                str += buffer[i] + ", ";
            }
            str += "count: " + buffer.Length;
            Debug.Log(str);
        }

        /// <summary>
        /// request to get server time from server. will try converting server time to standard time if not done already.
        /// </summary>
        public void SendRequestServerTime()
        {
            // Unlike SendPlayerProfile, this has no once-only flag, so each call sends a request
            // whenever the client is connected.
            if (!IsStarted)
            {
                Debug.LogError("network is not initialized.");
                return;
            }

            Net_RequestServerTime msg = new Net_RequestServerTime();
            // Reading the properties applies the 40-character cap.
            msg.TaptapUername = TaptapUsername;
            msg.TaptapUserId = TaptapUserId;
            Debug.Log("sending request server time. name:" + TaptapUsername + ", id:" + TaptapUserId);
            SendServer(msg);
        }

        /// <summary>
        /// send player profile to server
        /// </summary>
        public void SendPlayerProfile()
        {
            if (!IsStarted)
            {
                Debug.LogError("network is not initialized.");
                return;
            }

            if (HasReportedPlayerProfile)
            {
                return;
            }

            Net_ReportProfile msg = new Net_ReportProfile();
            msg.TaptapUername = TaptapUsername;
            msg.TaptapUserId = TaptapUserId;
            Debug.Log("sending profile. name:" + TaptapUsername + ", id:" + TaptapUserId);
            SendServer(msg);

            // The profile is marked reported only if the connection was up at send time, because
            // SendServer drops the message otherwise. A call made while disconnected leaves the
            // flag false, so a later call tries again.
            HasReportedPlayerProfile = CurConnectionState == NetworkConnectionStatus.Connected;
        }

        public void SendReportAdPlayed()
        {
            if (!IsStarted)
            {
                Debug.LogError("network is not initialized.");
                return;
            }
            Net_ReportAdPlayed msg = new Net_ReportAdPlayed();
            msg.TaptapUername = TaptapUsername;
            msg.TaptapUserId = TaptapUserId;
            Debug.Log("player has played an ad");
            SendServer(msg);
        }

        public void OnTaptapProfileReceived(string taptap_username, string taptap_user_id)
        {
            // Raw values are stored; the cap is applied when the properties are read.
            TaptapUsername = taptap_username;
            TaptapUserId = taptap_user_id;
        }

        private string _taptapUserName;
        public string TaptapUsername
        {
            get => CapStringAtGivenLength(_taptapUserName);
            set => _taptapUserName = value;
        }
        private string _taptapUserId;
        public string TaptapUserId
        {
            get => CapStringAtGivenLength(_taptapUserId);
            set => _taptapUserId = value;
        }
        /// <summary>
        /// Returns an empty string for null, the input unchanged if it has at most 40 characters,
        /// and otherwise its first 40: a 55-character id is sent as its first 40.
        /// </summary>
        private string CapStringAtGivenLength(string input_str, int specified_max_length = 40)
        {
            string output_str = "";
            int cur_max_length = input_str?.Length ?? 0;
            if (cur_max_length > specified_max_length)
                cur_max_length = specified_max_length;
            for (int i = 0; i < cur_max_length; i++)
                output_str += input_str[i].ToString();

            return output_str;
        }
    }
}
