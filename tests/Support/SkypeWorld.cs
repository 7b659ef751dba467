using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using Melsarex;
using SKYPE4COMLib;

namespace Melsarex.Tests
{
    /// <summary>
    /// The program's ElriLin, attached to a Skype stand-in signed in as "host", as the start joins it.
    /// </summary>
    public static class SkypeWorld
    {
        public const string AppName = "ParticitooSkype";
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "particitoo-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string HostProfile = Path.Combine(Folder, "host.profile");
        public static SkypeEventArgs Attached;
        private static int s_count;

        static SkypeWorld()
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllText(HostProfile, "host;Host User\necho123;Echo Test;Online\nofflinebob;Bob;Offline\n");
            Environment.SetEnvironmentVariable(Skype.ProfileVariable, HostProfile);
            var created = new ManualResetEvent(false);
            SkypeEventArgs attached = null;
            var elrilin = ElriLin.CreateInstance(AppName);
            elrilin.OnSkypeAttached += (s, e) => attached = e;
            elrilin.OnApplicationCreated += (s, e) => created.Set();
            elrilin.Init();
            created.WaitOne(5000);
            Attached = attached;
        }

        public static ElriLin ElriLin
        {
            get { return ElriLin.Instance; }
        }

        /// <summary>
        /// A new contact of the host's, signed in on a second stand-in; with the application it can
        /// take a stream.
        /// </summary>
        public static Contact AddContact(bool withApplication = true)
        {
            string handle = "contact" + Interlocked.Increment(ref s_count);
            File.AppendAllText(HostProfile, handle + ";Contact " + s_count + ";Online\n");
            string profile = Path.Combine(Folder, handle + ".profile");
            File.WriteAllText(profile, handle + ";Contact\nhost;Host User;Online\n");
            ElriLin.UpdateContacts();
            return new Contact(handle, new Skype(profile), withApplication);
        }

        public static void WaitFor(Func<bool> condition, int millis = 5000)
        {
            for (int i = 0; i < millis / 20 && !condition(); i++)
                Thread.Sleep(20);
        }
    }

    /// <summary>
    /// The other end of a stream: reads and writes "number:payload" packets.
    /// </summary>
    public class Contact : IDisposable
    {
        private readonly ConcurrentQueue<string> m_received = new ConcurrentQueue<string>();

        public Contact(string handle, Skype skype, bool withApplication)
        {
            Handle = handle;
            Skype = skype;
            if (withApplication)
                skype[SkypeWorld.AppName].Create();
        }

        public string Handle { get; private set; }

        public Skype Skype { get; private set; }

        public SkypeUser User
        {
            get { return SkypeWorld.ElriLin.GetSkypeUser(Handle); }
        }

        public ApplicationStream Stream
        {
            get
            {
                var streams = Skype[SkypeWorld.AppName].Streams;
                return streams.Count > 0 ? streams[streams.Count] : null;
            }
        }

        /// <summary>
        /// The host connects to this contact, as ElriLin.ConnectUser does.
        /// </summary>
        public Contact Connect()
        {
            SkypeWorld.ElriLin.ConnectUser(Handle);
            Expect(DataType.CONNECTION_ACKNOWLEDGE);
            return this;
        }

        public void Send(DataType type, string payload = "")
        {
            Stream.Write((int)type + ":" + payload);
        }

        /// <summary>
        /// The payload of the next packet of that type, skipping others; null when none comes.
        /// </summary>
        public string Expect(DataType type, int millis = 5000)
        {
            string prefix = (int)type + ":";
            var until = DateTime.Now.AddMilliseconds(millis);
            do
            {
                foreach (ApplicationStream s in Skype[SkypeWorld.AppName].Streams)
                    while (s.DataLength > 0)
                        m_received.Enqueue(s.Read());
                string packet;
                while (m_received.TryDequeue(out packet))
                    if (packet.StartsWith(prefix))
                        return packet.Substring(prefix.Length);
                Thread.Sleep(20);
            }
            while (DateTime.Now < until);
            return null;
        }

        public void Dispose()
        {
            var s = Stream;
            if (s != null)
                s.Disconnect();
        }
    }
}
