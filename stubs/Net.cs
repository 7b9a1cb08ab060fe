// Small working stand-in for XNA's system-link sessions (Microsoft.Xna.Framework.Net), which MonoGame does not have.
// Loopback only, with only the members the game calls. A host answers UDP queries on the first free port of
// FITG_NET_PORT .. FITG_NET_PORT + 3 (default 3074); Find asks them all and collects answers for about a second.
// Each joined gamer has a TCP connection to the host carrying frames [byte type][int length][payload]; a closed
// connection is a gamer leaving. Background threads queue what arrives; Update() applies it on the game's thread
// and raises the events there.
using System;
using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType
    {
        SystemLink
    }

    public enum NetworkSessionState
    {
        Lobby,
        Playing
    }

    public enum NetworkSessionEndReason
    {
        HostEndedSession
    }

    public enum SendDataOptions
    {
        ReliableInOrder
    }

    public class NetworkSessionProperties
    {
        readonly int?[] values = new int?[8];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }
    }

    #region Event arguments

    public class GameStartedEventArgs : EventArgs
    {
    }

    public class GameEndedEventArgs : EventArgs
    {
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        internal GamerJoinedEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        internal GamerLeftEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    public class HostChangedEventArgs : EventArgs
    {
        public NetworkGamer NewHost { get; private set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        internal NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason)
        {
            EndReason = endReason;
        }

        public NetworkSessionEndReason EndReason { get; private set; }
    }

    #endregion

    #region Packets

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream())
        {
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream())
        {
        }
    }

    #endregion

    #region Gamers

    public class NetworkGamer : Gamer
    {
        internal readonly NetworkSession session;

        internal NetworkGamer(NetworkSession session, string gamertag, bool isHost)
        {
            this.session = session;
            Gamertag = gamertag;
            IsHost = isHost;
        }

        public bool IsHost { get; private set; }

        public bool IsLocal
        {
            get { return this is LocalNetworkGamer; }
        }

        public bool IsReady { get; internal set; }
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal readonly Queue<KeyValuePair<NetworkGamer, byte[]>> received = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, string gamertag, bool isHost)
            : base(session, gamertag, isHost)
        {
        }

        public new bool IsReady
        {
            get { return base.IsReady; }
            set
            {
                if (value == base.IsReady)
                    return;
                base.IsReady = value;
                session.SendToAll(NetworkSession.Frame.Ready, new byte[] { (byte)(value ? 1 : 0) });
            }
        }

        public bool IsDataAvailable
        {
            get { return received.Count > 0; }
        }

        // Sent to every remote gamer; the writer is emptied.
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            // options is not read, because TCP makes every packet reliable and in order. On a
            // joined machine the only peer is the host, so another joiner never gets the packet,
            // unlike XNA, where it reaches every gamer in the session.
            MemoryStream stream = (MemoryStream)data.BaseStream;
            session.SendToAll(NetworkSession.Frame.Data, stream.ToArray());
            stream.SetLength(0);
        }

        // One packet per call: the reader is refilled with it.
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet = received.Dequeue();
            sender = packet.Key;
            MemoryStream stream = (MemoryStream)data.BaseStream;
            stream.SetLength(0);
            stream.Write(packet.Value, 0, packet.Value.Length);
            stream.Position = 0;
            return packet.Value.Length;
        }

        /// <summary>
        /// Does nothing in this stub; XNA turns voice to that gamer on or off.
        /// </summary>
        public void EnableSendVoice(NetworkGamer remoteGamer, bool enable)
        {
        }
    }

    #endregion

    #region Found sessions

    public class AvailableNetworkSession
    {
        internal int Port;

        public string HostGamertag { get; internal set; }
    }

    public class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions)
            : base(sessions)
        {
        }

        public void Dispose()
        {
        }
    }

    #endregion

    public sealed class NetworkSession : IDisposable
    {
        internal enum Frame : byte { Join, Welcome, Ready, Start, Data, Leave }

        class Peer
        {
            public TcpClient Client;
            public NetworkGamer Gamer;

            public void Send(Frame type, byte[] data)
            {
                byte[] frame = new byte[5 + data.Length];
                frame[0] = (byte)type;
                BinaryPrimitives.WriteInt32LittleEndian(frame.AsSpan(1), data.Length);
                data.CopyTo(frame, 5);
                try { Client.GetStream().Write(frame, 0, frame.Length); }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { }
            }
        }

        class Message
        {
            public Peer From;
            public Frame Type;
            public byte[] Data;
        }

        const int HostPorts = 4;
        static readonly byte[] Query = Encoding.ASCII.GetBytes("FITG?");

        readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        readonly List<NetworkGamer> remoteGamers = new List<NetworkGamer>();
        readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        readonly Queue<NetworkGamer> newGamers = new Queue<NetworkGamer>();
        readonly List<Peer> peers = new List<Peer>();
        readonly ConcurrentQueue<Message> messages = new ConcurrentQueue<Message>();
        int maxGamers;
        NetworkSessionProperties properties;
        TcpListener listener;
        UdpClient discovery;

        NetworkSession(string gamertag, bool isHost)
        {
            LocalNetworkGamer gamer = new LocalNetworkGamer(this, gamertag, isHost);
            localGamers.Add(gamer);
            allGamers.Add(gamer);
            newGamers.Enqueue(gamer);
        }

        static int DiscoveryPort
        {
            get
            {
                int port;
                return int.TryParse(Environment.GetEnvironmentVariable("FITG_NET_PORT"), out port) ? port : 3074;
            }
        }

        #region Properties and events

        /// <summary>
        /// Never read: the host role never moves, whereas XNA hands it on when this is true.
        /// </summary>
        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }
        public bool IsDisposed { get; private set; }
        public NetworkSessionState SessionState { get; private set; }

        public bool IsHost
        {
            get { return localGamers[0].IsHost; }
        }

        public bool IsEveryoneReady
        {
            get { return allGamers.TrueForAll(gamer => gamer.IsReady); }
        }

        public ReadOnlyCollection<NetworkGamer> AllGamers
        {
            get { return allGamers.AsReadOnly(); }
        }

        public ReadOnlyCollection<NetworkGamer> RemoteGamers
        {
            get { return remoteGamers.AsReadOnly(); }
        }

        public ReadOnlyCollection<LocalNetworkGamer> LocalGamers
        {
            get { return localGamers.AsReadOnly(); }
        }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        // Never raised: the host does not migrate and nothing ends a game but leaving.
        public event EventHandler<HostChangedEventArgs> HostChanged { add { } remove { } }
        public event EventHandler<GameEndedEventArgs> GameEnded { add { } remove { } }

        #endregion

        #region Create, find, join

        /// <summary>
        /// sessionType and privateGamerSlots are ignored, and only the first local gamer enters the
        /// session, whereas XNA adds every gamer passed.
        /// </summary>
        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers,
            int privateGamerSlots, NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            string gamertag = localGamers.First().Gamertag;
            return Begin(() => Create(gamertag, maxGamers, sessionProperties ?? new NetworkSessionProperties()), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties,
            AsyncCallback callback, object asyncState)
        {
            return Begin(() => Find(searchProperties), callback, asyncState);
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            return Begin(() => Find(searchProperties), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return End<AvailableNetworkSessionCollection>(result);
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            string gamertag = Gamer.SignedInGamers[PlayerIndex.One].Gamertag;
            return Begin(() => Join(availableSession, gamertag), callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return End<NetworkSession>(result);
        }

        static IAsyncResult Begin<T>(Func<T> work, AsyncCallback callback, object asyncState)
        {
            Task<T> task = Task.Factory.StartNew(state => work(), asyncState);
            if (callback != null)
                task.ContinueWith(done => callback(done));
            return task;
        }

        static T End<T>(IAsyncResult result)
        {
            return ((Task<T>)result).GetAwaiter().GetResult();
        }

        static NetworkSession Create(string gamertag, int maxGamers, NetworkSessionProperties properties)
        {
            NetworkSession session = new NetworkSession(gamertag, true);
            session.maxGamers = maxGamers;
            session.properties = properties;
            for (int i = 0; i < HostPorts && session.discovery == null; i++)
            {
                try { session.discovery = new UdpClient(new IPEndPoint(IPAddress.Loopback, DiscoveryPort + i)); }
                catch (SocketException) { }
            }
            if (session.discovery == null)
                throw new InvalidOperationException("No free system link port on this machine.");
            session.listener = new TcpListener(IPAddress.Loopback, 0);
            session.listener.Start();
            Socket discoverySocket = session.discovery.Client;
            Run(session.Accept);
            Run(() => session.Answer(discoverySocket));
            return session;
        }

        static AvailableNetworkSessionCollection Find(NetworkSessionProperties searchProperties)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                for (int i = 0; i < HostPorts; i++)
                    udp.Send(Query, Query.Length, new IPEndPoint(IPAddress.Loopback, DiscoveryPort + i));
                udp.Client.ReceiveTimeout = 1000;
                try
                {
                    while (true)
                    {
                        IPEndPoint from = null;
                        BinaryReader answer = new BinaryReader(new MemoryStream(udp.Receive(ref from)));
                        AvailableNetworkSession session = new AvailableNetworkSession();
                        session.HostGamertag = answer.ReadString();
                        session.Port = answer.ReadInt32();
                        bool matches = true;
                        for (int i = 0; i < 8; i++)
                        {
                            int? value = answer.ReadBoolean() ? answer.ReadInt32() : (int?)null;
                            if (searchProperties != null && searchProperties[i] != null && searchProperties[i] != value)
                                matches = false;
                        }
                        if (matches)
                            found.Add(session);
                    }
                }
                catch (SocketException)
                {
                    // nothing more answered for a second
                }
            }
            found.Sort((a, b) => a.Port.CompareTo(b.Port));
            return new AvailableNetworkSessionCollection(found);
        }

        static NetworkSession Join(AvailableNetworkSession availableSession, string gamertag)
        {
            TcpClient client = new TcpClient();
            client.Connect(IPAddress.Loopback, availableSession.Port);
            NetworkSession session = new NetworkSession(gamertag, false);
            Peer host = session.AddPeer(client);
            host.Send(Frame.Join, Encoding.UTF8.GetBytes(gamertag));

            // The host closes the connection instead of welcoming when the session is full or playing.
            BinaryReader reader = new BinaryReader(client.GetStream());
            // A refused join closes the connection, so ReadByte throws EndOfStreamException, which
            // EndJoin rethrows. XNA reports a refused join with NetworkSessionJoinException
            // instead.
            if ((Frame)reader.ReadByte() != Frame.Welcome)
                throw new InvalidOperationException("The session could not be joined.");
            byte[] welcome = reader.ReadBytes(reader.ReadInt32());
            host.Gamer = new NetworkGamer(session, Encoding.UTF8.GetString(welcome, 2, welcome.Length - 2), true);
            host.Gamer.IsReady = welcome[0] == 1;
            session.SessionState = (NetworkSessionState)welcome[1];
            // A joiner knows only the host and itself, because the host sends no gamer list and
            // relays nothing. So on a joiner, AllGamers, IsEveryoneReady and GamerJoined leave out
            // other joiners, unlike XNA, where every machine sees every gamer.
            session.allGamers.Insert(0, host.Gamer);
            session.remoteGamers.Add(host.Gamer);
            session.newGamers.Enqueue(host.Gamer);
            Run(() => session.Read(host, reader));
            return session;
        }

        #endregion

        #region Background threads

        static void Run(ThreadStart loop)
        {
            Thread thread = new Thread(() =>
            {
                try { loop(); }
                catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) { }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        Peer AddPeer(TcpClient client)
        {
            Peer peer = new Peer();
            peer.Client = client;
            lock (peers)
                peers.Add(peer);
            return peer;
        }

        void Accept()
        {
            while (true)
            {
                Peer peer = AddPeer(listener.AcceptTcpClient());
                Run(() => Read(peer, new BinaryReader(peer.Client.GetStream())));
            }
        }

        void Read(Peer peer, BinaryReader reader)
        {
            try
            {
                while (true)
                {
                    Message message = new Message();
                    message.From = peer;
                    message.Type = (Frame)reader.ReadByte();
                    message.Data = reader.ReadBytes(reader.ReadInt32());
                    messages.Enqueue(message);
                }
            }
            finally
            {
                Message leave = new Message();
                leave.From = peer;
                leave.Type = Frame.Leave;
                messages.Enqueue(leave);
            }
        }

        // Answers a finder while a gamer can still join. On the socket itself: a disposed UdpClient
        // throws NullReferenceException from Receive.
        void Answer(Socket socket)
        {
            byte[] query = new byte[64];
            while (true)
            {
                EndPoint from = new IPEndPoint(IPAddress.Loopback, 0);
                int length = socket.ReceiveFrom(query, ref from);
                if (!query.AsSpan(0, length).SequenceEqual(Query) || allGamers.Count >= maxGamers ||
                    (SessionState == NetworkSessionState.Playing && !AllowJoinInProgress))
                    continue;
                MemoryStream stream = new MemoryStream();
                BinaryWriter answer = new BinaryWriter(stream);
                answer.Write(localGamers[0].Gamertag);
                answer.Write(((IPEndPoint)listener.LocalEndpoint).Port);
                for (int i = 0; i < 8; i++)
                {
                    answer.Write(properties[i].HasValue);
                    if (properties[i].HasValue)
                        answer.Write(properties[i].Value);
                }
                socket.SendTo(stream.ToArray(), from);
            }
        }

        #endregion

        internal void SendToAll(Frame type, byte[] data)
        {
            lock (peers)
                foreach (Peer peer in peers)
                    if (peer.Gamer != null)
                        peer.Send(type, data);
        }

        public void StartGame()
        {
            SessionState = NetworkSessionState.Playing;
            SendToAll(Frame.Start, new byte[0]);
            Message started = new Message();
            started.Type = Frame.Start;
            messages.Enqueue(started);
        }

        // Applies what arrived since the last call, raising the events on the caller's thread.
        public void Update()
        {
            while (newGamers.Count > 0 && !IsDisposed)
            {
                NetworkGamer gamer = newGamers.Dequeue();
                if (GamerJoined != null)
                    GamerJoined(this, new GamerJoinedEventArgs(gamer));
            }

            Message message;
            while (!IsDisposed && messages.TryDequeue(out message))
            {
                Peer peer = message.From;
                switch (message.Type)
                {
                    case Frame.Join:
                        if (allGamers.Count >= maxGamers || (SessionState == NetworkSessionState.Playing && !AllowJoinInProgress))
                        {
                            peer.Client.Close();
                            break;
                        }
                        peer.Gamer = new NetworkGamer(this, Encoding.UTF8.GetString(message.Data), false);
                        allGamers.Add(peer.Gamer);
                        remoteGamers.Add(peer.Gamer);
                        byte[] tag = Encoding.UTF8.GetBytes(localGamers[0].Gamertag);
                        byte[] welcome = new byte[2 + tag.Length];
                        welcome[0] = (byte)(localGamers[0].IsReady ? 1 : 0);
                        welcome[1] = (byte)SessionState;
                        tag.CopyTo(welcome, 2);
                        peer.Send(Frame.Welcome, welcome);
                        if (GamerJoined != null)
                            GamerJoined(this, new GamerJoinedEventArgs(peer.Gamer));
                        break;

                    case Frame.Ready:
                        peer.Gamer.IsReady = message.Data[0] == 1;
                        break;

                    case Frame.Start:
                        SessionState = NetworkSessionState.Playing;
                        if (GameStarted != null)
                            GameStarted(this, new GameStartedEventArgs());
                        break;

                    case Frame.Data:
                        localGamers[0].received.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(peer.Gamer, message.Data));
                        break;

                    case Frame.Leave:
                        peer.Client.Close();
                        lock (peers)
                            peers.Remove(peer);
                        if (peer.Gamer == null)
                            break;
                        allGamers.Remove(peer.Gamer);
                        remoteGamers.Remove(peer.Gamer);
                        if (GamerLeft != null)
                            GamerLeft(this, new GamerLeftEventArgs(peer.Gamer));
                        if (peer.Gamer.IsHost && SessionEnded != null && !IsDisposed)
                            SessionEnded(this, new NetworkSessionEndedEventArgs(NetworkSessionEndReason.HostEndedSession));
                        break;
                }
            }
        }

        // Leaving: the other side sees the connection close. Safe to call more than once.
        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            if (discovery != null)
                discovery.Close();
            if (listener != null)
                listener.Stop();
            lock (peers)
                foreach (Peer peer in peers)
                    peer.Client.Close();
        }
    }
}
