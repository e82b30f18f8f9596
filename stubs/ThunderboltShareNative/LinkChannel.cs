// Stand-in for the Thunderbolt link and the Wi-Fi/LAN secure channel (the native Transports over Winsock).
// The other computer is another instance of this program on this machine, reached over TCP on the loopback
// address at ports from the settings: of the two instances, the one with the lower port dials, the other listens.
// Frames are an int32 length, a type byte (control text or diagnostics data) and the payload.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using ThunderboltShare;

namespace ThunderboltShareNative
{
    // What each side tells the other in the handshake
    internal sealed class PeerInfo
    {
        public string Version { get; set; }
        public string ComputerName { get; set; }
        public int Brand { get; set; }
        public bool Licensed { get; set; }
        public Dictionary<string, string> UserFolders { get; set; }
    }

    internal sealed class LinkChannel
    {
        private const byte ControlFrame = 0;
        private const byte DataFrame = 1;
        private const int HandshakeTimeoutMs = 10000;

        private readonly AppContainer m_Owner;
        private readonly int m_LocalPort;
        private readonly int m_PeerPort;
        private readonly Thread m_Thread;
        private readonly object m_SendLock = new object();
        private readonly CoreChannelStatistics m_Statistics = new CoreChannelStatistics();
        private volatile bool m_Stop;
        private volatile bool m_Connected;
        private TcpListener m_Listener;
        private volatile TcpClient m_Client;

        public LinkChannel(AppContainer owner, bool isNetwork, int localPort, int peerPort)
        {
            m_Owner = owner;
            IsNetwork = isNetwork;
            m_LocalPort = localPort;
            m_PeerPort = peerPort;
            m_Thread = new Thread(Run) { IsBackground = true, Name = isNetwork ? "Network channel" : "Thunderbolt link" };
        }

        public bool IsNetwork { get; }

        // the handshake is done and the socket is up
        public bool IsConnected => m_Connected;

        public bool IsRunning => !m_Stop && m_Thread.IsAlive;

        public PeerInfo Peer { get; private set; }

        public void Start()
        {
            m_Thread.Start();
        }

        public void Stop()
        {
            m_Stop = true;
            m_Connected = false;
            m_Listener?.Stop();
            m_Client?.Close();
            if (Thread.CurrentThread != m_Thread && m_Thread.IsAlive)
            {
                m_Thread.Join(2000);
            }
        }

        public bool SendControl(string text)
        {
            return Send(ControlFrame, Encoding.UTF8.GetBytes(text));
        }

        public bool SendData(byte[] buffer)
        {
            return Send(DataFrame, buffer);
        }

        public CoreChannelStatistics GetStatistics()
        {
            lock (m_Statistics)
            {
                return new CoreChannelStatistics
                {
                    BytesSent = m_Statistics.BytesSent,
                    BytesReceived = m_Statistics.BytesReceived,
                    PacketsSent = m_Statistics.PacketsSent,
                    PacketsReceived = m_Statistics.PacketsReceived,
                    PayloadBytesSent = m_Statistics.PayloadBytesSent,
                    PayloadBytesReceived = m_Statistics.PayloadBytesReceived,
                    UncompressedBytesSent = m_Statistics.PayloadBytesSent,
                    CompressedBytesSent = m_Statistics.PayloadBytesSent,
                    UncompressedBytesReceived = m_Statistics.PayloadBytesReceived,
                    CompressedBytesReceived = m_Statistics.PayloadBytesReceived,
                };
            }
        }

        private bool Send(byte type, byte[] payload)
        {
            var header = new byte[5];
            BinaryPrimitives.WriteInt32LittleEndian(header, payload.Length + 1);
            header[4] = type;
            lock (m_SendLock)
            {
                if (m_Client == null || (type == DataFrame && !m_Connected))
                {
                    return false;
                }
                try
                {
                    NetworkStream stream = m_Client.GetStream();
                    stream.Write(header);
                    stream.Write(payload);
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return false;
                }
            }
            lock (m_Statistics)
            {
                m_Statistics.BytesSent += (ulong)(header.Length + payload.Length);
                m_Statistics.PacketsSent++;
                m_Statistics.PayloadBytesSent += (ulong)payload.Length;
            }
            return true;
        }

        // returns null when the other side closed the link
        private (byte type, byte[] payload)? ReadFrame(NetworkStream stream)
        {
            var header = new byte[5];
            if (!ReadExactly(stream, header))
            {
                return null;
            }
            int length = BinaryPrimitives.ReadInt32LittleEndian(header);
            if (length < 1)
            {
                throw new InvalidDataException("Bad frame length " + length);
            }
            var payload = new byte[length - 1];
            if (!ReadExactly(stream, payload))
            {
                return null;
            }
            lock (m_Statistics)
            {
                m_Statistics.BytesReceived += (ulong)(header.Length + payload.Length);
                m_Statistics.PacketsReceived++;
                m_Statistics.PayloadBytesReceived += (ulong)payload.Length;
            }
            return (header[4], payload);
        }

        private static bool ReadExactly(NetworkStream stream, byte[] buffer)
        {
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = stream.Read(buffer, offset, buffer.Length - offset);
                if (read == 0)
                {
                    return false;
                }
                offset += read;
            }
            return true;
        }

        private void Run()
        {
            while (!m_Stop)
            {
                TcpClient client = WaitForPeer();
                if (client == null)
                {
                    return;
                }
                lock (m_SendLock)
                {
                    m_Client = client;
                }

                bool wasConnected = false;
                try
                {
                    wasConnected = Serve(client);
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException || ex is InvalidDataException)
                {
                    wasConnected = m_Connected;
                }
                finally
                {
                    m_Connected = false;
                    lock (m_SendLock)
                    {
                        m_Client = null;
                        client.Close();
                    }
                }

                if (m_Stop)
                {
                    return;
                }
                if (wasConnected && !m_Owner.OnChannelDropped(this))
                {
                    return;
                }
            }
        }

        private TcpClient WaitForPeer()
        {
            bool dial = m_LocalPort < m_PeerPort;
            try
            {
                if (!dial && m_Listener == null)
                {
                    m_Listener = new TcpListener(IPAddress.Loopback, m_LocalPort);
                    m_Listener.Start();
                }
                while (!m_Stop)
                {
                    if (dial)
                    {
                        var client = new TcpClient();
                        try
                        {
                            client.Connect(IPAddress.Loopback, m_PeerPort);
                            return client;
                        }
                        catch (SocketException)
                        {
                            client.Dispose();
                        }
                    }
                    else if (m_Listener.Pending())
                    {
                        return m_Listener.AcceptTcpClient();
                    }
                    m_Owner.OnWaitingForPeer();
                    Thread.Sleep(dial ? 250 : 50);
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is ObjectDisposedException || ex is InvalidOperationException)
            {
                if (!m_Stop)
                {
                    NativeModule.LogError(string.Format("{0} cannot use port {1}: {2}", m_Thread.Name, m_LocalPort, ex.Message));
                }
            }
            return null;
        }

        // Handshake, then the frames until the link drops; returns whether the handshake was done
        private bool Serve(TcpClient client)
        {
            client.NoDelay = true;
            NetworkStream stream = client.GetStream();
            SendControl("HELLO " + JsonSerializer.Serialize(m_Owner.LocalPeerInfo()));

            client.ReceiveTimeout = HandshakeTimeoutMs;
            PeerInfo peer = null;
            try
            {
                var hello = ReadFrame(stream);
                if (hello == null)
                {
                    // closed before it said hello: wait for the other computer again
                    return false;
                }
                string text = hello.Value.type == ControlFrame ? Encoding.UTF8.GetString(hello.Value.payload) : "";
                if (text.StartsWith("HELLO "))
                {
                    peer = JsonSerializer.Deserialize<PeerInfo>(text.Substring(6));
                }
            }
            catch (IOException ex) when (ex.InnerException is SocketException socketException && socketException.SocketErrorCode == SocketError.TimedOut)
            {
                peer = null;
            }
            catch (JsonException)
            {
                peer = null;
            }
            if (peer == null || string.IsNullOrEmpty(peer.Version))
            {
                if (!m_Stop)
                {
                    m_Owner.OnHandshakeFailed(this);
                }
                return false;
            }
            client.ReceiveTimeout = 0;

            Peer = peer;
            m_Connected = true;
            m_Owner.OnChannelConnected(this);

            while (!m_Stop)
            {
                var frame = ReadFrame(stream);
                if (frame == null)
                {
                    break;
                }
                if (frame.Value.type == ControlFrame)
                {
                    m_Owner.OnControl(this, Encoding.UTF8.GetString(frame.Value.payload));
                }
            }
            return true;
        }
    }
}
