// Stand-in for Skype4COM's application streams, which Skype carries between two signed-in
// clients. Here a stream joins two stand-in clients (Skype.cs) of this process: Connect(handle)
// reaches the client signed in as that handle which created an application of the same name.
// Each Write is one message, queued at the other end, where ApplicationReceiving is raised.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace SKYPE4COMLib
{
    public class Application : IApplication
    {
        private static int s_streamCount;

        private readonly Skype m_skype;
        private readonly List<ApplicationStream> m_streams = new List<ApplicationStream>();

        internal Application(Skype skype, string name)
        {
            m_skype = skype;
            Name = name;
        }

        public string Name { get; private set; }

        internal bool IsCreated { get; private set; }

        internal Skype Skype
        {
            get { return m_skype; }
        }

        public void Create()
        {
            IsCreated = true;
        }

        public ApplicationStreamCollection Streams
        {
            get
            {
                lock (m_streams)
                    return new ApplicationStreamCollection(m_streams);
            }
        }

        /// <summary>
        /// As Skype does: ApplicationConnecting with the user while connecting, then, connected,
        /// ApplicationStreams at both ends and ApplicationConnecting with no users; not connected,
        /// ApplicationConnecting with no users and no stream.
        /// </summary>
        public void Connect(string Username, bool WaitConnected = false)
        {
            string me = m_skype.CurrentUser.Handle;
            m_skype.RaiseApplicationConnecting(this, new UserCollection(new[] { m_skype.GetUser(Username) }));
            m_skype.Post(() =>
            {
                var peer = Skype.FindApplication(Username, Name);
                if (peer != null)
                {
                    int n = Interlocked.Increment(ref s_streamCount);
                    var mine = new ApplicationStream(this, Username + ":" + n, Username);
                    var theirs = new ApplicationStream(peer, me + ":" + n, me);
                    mine.Peer = theirs;
                    theirs.Peer = mine;
                    Add(mine);
                    peer.Add(theirs);
                    peer.Skype.RaiseApplicationStreams(peer);
                    m_skype.RaiseApplicationStreams(this);
                }
                else
                    Skype.Log("no client signed in as " + Username + " runs " + Name);
                m_skype.RaiseApplicationConnecting(this, new UserCollection(new User[0]));
            });
        }

        private void Add(ApplicationStream stream)
        {
            lock (m_streams)
                m_streams.Add(stream);
        }

        internal void Remove(ApplicationStream stream)
        {
            lock (m_streams)
                m_streams.Remove(stream);
            m_skype.RaiseApplicationStreams(this);
        }
    }

    public class ApplicationStream : IApplicationStream
    {
        private readonly Application m_application;
        private readonly Queue<string> m_received = new Queue<string>();
        private bool m_closed;

        internal ApplicationStream(Application application, string handle, string partner)
        {
            m_application = application;
            Handle = handle;
            PartnerHandle = partner;
        }

        internal ApplicationStream Peer { get; set; }

        public string Handle { get; private set; }

        public string PartnerHandle { get; private set; }

        public int DataLength
        {
            get
            {
                lock (m_received)
                    return m_received.Count > 0 ? m_received.Peek().Length : 0;
            }
        }

        /// <summary>
        /// The oldest message not yet read, or an empty text.
        /// </summary>
        public string Read()
        {
            lock (m_received)
                return m_received.Count > 0 ? m_received.Dequeue() : "";
        }

        public void Write(string Text)
        {
            if (m_closed)
                throw new InvalidOperationException("Stream is disconnected.");
            lock (Peer.m_received)
                Peer.m_received.Enqueue(Text);
            Peer.m_application.Skype.RaiseApplicationReceiving(Peer.m_application);
        }

        public void Disconnect()
        {
            if (m_closed)
                return;
            m_closed = Peer.m_closed = true;
            m_application.Remove(this);
            Peer.m_application.Remove(Peer);
        }
    }

    public interface IApplicationStreamCollection : IEnumerable
    {
        int Count { get; }
        ApplicationStream this[int index] { get; }
    }

    public class ApplicationStreamCollection : Collection<ApplicationStream>, IApplicationStreamCollection
    {
        internal ApplicationStreamCollection(IEnumerable<ApplicationStream> items) : base(items)
        {
        }
    }
}
