// Stand-in for Skype4COM's Skype object and the Skype desktop client behind it, which this
// machine hasn't got. The signed-in user and the contacts come from a profile text file named by
// the SKYPE_PROFILE environment variable (or handed to the constructor):
//   first line:  <handle>;<full name>                 the signed-in user
//   other lines: <handle>;<full name>;<online status>  one contact (Online, Offline, Away, ...)
// Application streams join the stand-in instances of this process (Application.cs). What the
// client would carry out and this machine can't (calls, chat messages, commands) is logged.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

namespace SKYPE4COMLib
{
    public delegate void _ISkypeEvents_PluginMenuItemClickedEventHandler(PluginMenuItem pMenuItem, UserCollection pUsers, TPluginContext PluginContext, string ContextId);

    public class Skype
    {
        public const string ProfileVariable = "SKYPE_PROFILE";

        private static readonly List<Skype> s_instances = new List<Skype>();

        private readonly string m_profilePath;
        private readonly Dictionary<string, User> m_users = new Dictionary<string, User>();
        private readonly Dictionary<string, Application> m_applications = new Dictionary<string, Application>();
        private readonly BlockingCollection<Action> m_events = new BlockingCollection<Action>();
        private User m_currentUser;

        public event _ISkypeEvents_AttachmentStatusEventHandler AttachmentStatus;
        public event _ISkypeEvents_ApplicationConnectingEventHandler ApplicationConnecting;
        public event _ISkypeEvents_ApplicationReceivingEventHandler ApplicationReceiving;
        public event _ISkypeEvents_ApplicationStreamsEventHandler ApplicationStreams;
        public event _ISkypeEvents_CallStatusEventHandler CallStatus;
        public event _ISkypeEvents_OnlineStatusEventHandler OnlineStatus;
        public event _ISkypeEvents_PluginMenuItemClickedEventHandler PluginMenuItemClicked;

        public Skype() : this(Environment.GetEnvironmentVariable(ProfileVariable))
        {
        }

        /// <summary>
        /// A client signed in with the profile at profilePath; a test or a try creates a second one
        /// to play a contact.
        /// </summary>
        public Skype(string profilePath)
        {
            m_profilePath = profilePath;
            Client = new Client(this);
            Convert = new Conversion();
            if (Client.IsRunning)
                ReadProfile();
            var t = new Thread(() => { foreach (var a in m_events.GetConsumingEnumerable()) a(); })
                { IsBackground = true, Name = "Skype stand-in events" };
            t.Start();
            lock (s_instances)
                s_instances.Add(this);
        }

        public Client Client { get; private set; }

        public Conversion Convert { get; private set; }

        public User CurrentUser
        {
            get
            {
                if (m_currentUser == null)
                    throw new InvalidOperationException("Skype is not running.");
                return m_currentUser;
            }
        }

        internal bool IsRunning
        {
            get { return !string.IsNullOrEmpty(m_profilePath) && File.Exists(m_profilePath); }
        }

        /// <summary>
        /// The contacts, read from the profile again on each call.
        /// </summary>
        public UserCollection Friends
        {
            get { return new UserCollection(ReadProfile()); }
        }

        public Application this[string name]
        {
            get
            {
                lock (m_applications)
                {
                    Application app;
                    if (!m_applications.TryGetValue(name, out app))
                        m_applications[name] = app = new Application(this, name);
                    return app;
                }
            }
        }

        public IEnumerable<Call> ActiveCalls
        {
            get { return new Call[0]; }
        }

        public void Attach(int Protocol = 5, bool Wait = true)
        {
            if (!IsRunning)
                throw new InvalidOperationException("Skype is not running.");
            Post(() => { var h = AttachmentStatus; if (h != null) h(TAttachmentStatus.apiAttachSuccess); });
        }

        public void SendCommand(Command pCommand)
        {
            Log("command not carried out: " + pCommand.Command);
        }

        public Call PlaceCall(string Target, string Target2 = "", string Target3 = "", string Target4 = "")
        {
            Log("call not placed: " + Target);
            var call = new Call(Target);
            Post(() => { var h = CallStatus; if (h != null) h(call, TCallStatus.clsFailed); });
            return call;
        }

        public Chat CreateChatWith(string Username)
        {
            return new Chat(Username);
        }

        public UserCollection SearchForUsers(string Target)
        {
            var found = ReadProfile().Where(u => u.Handle == Target).ToList();
            if (found.Count == 0)
            {
                lock (s_instances)
                    found = s_instances.Where(s => s.m_currentUser != null && s.m_currentUser.Handle == Target)
                        .Select(s => s.m_currentUser).Take(1).ToList();
            }
            return new UserCollection(found);
        }

        #region stand-in internals

        internal static void Log(string text)
        {
            Console.WriteLine("[Skype stand-in] " + text);
        }

        /// <summary>
        /// Runs an event handler on this client's event thread, in the order posted.
        /// </summary>
        internal void Post(Action action)
        {
            m_events.Add(() =>
            {
                try { action(); }
                catch (Exception e) { Log("event handler failed: " + e.Message); }
            });
        }

        internal void RaiseApplicationConnecting(Application app, UserCollection users)
        {
            Post(() => { var h = ApplicationConnecting; if (h != null) h(app, users); });
        }

        internal void RaiseApplicationStreams(Application app)
        {
            Post(() => { var h = ApplicationStreams; if (h != null) h(app, app.Streams); });
        }

        internal void RaiseApplicationReceiving(Application app)
        {
            Post(() => { var h = ApplicationReceiving; if (h != null) h(app, app.Streams); });
        }

        /// <summary>
        /// The application of that name created by the client signed in as handle, or null.
        /// </summary>
        internal static Application FindApplication(string handle, string name)
        {
            lock (s_instances)
            {
                foreach (var s in s_instances)
                {
                    if (s.m_currentUser == null || s.m_currentUser.Handle != handle)
                        continue;
                    lock (s.m_applications)
                    {
                        Application app;
                        if (s.m_applications.TryGetValue(name, out app) && app.IsCreated)
                            return app;
                    }
                }
            }
            return null;
        }

        internal User GetUser(string handle)
        {
            lock (m_users)
            {
                User u;
                return m_users.TryGetValue(handle, out u) ? u : new User(handle, "", TOnlineStatus.olsUnknown);
            }
        }

        /// <summary>
        /// Reads the profile: sets the signed-in user, updates the kept contacts' status (raising
        /// OnlineStatus for a change) and returns the contacts.
        /// </summary>
        private List<User> ReadProfile()
        {
            if (!IsRunning)
                throw new InvalidOperationException("Skype is not running.");
            var lines = File.ReadAllLines(m_profilePath).Where(l => l.Trim().Length > 0).ToList();
            var result = new List<User>();
            lock (m_users)
            {
                if (m_currentUser == null && lines.Count > 0)
                {
                    var me = lines[0].Split(';');
                    m_currentUser = new User(me[0].Trim(), me.Length > 1 ? me[1].Trim() : "", TOnlineStatus.olsOnline);
                }
                foreach (var line in lines.Skip(1))
                {
                    var f = line.Split(';');
                    string handle = f[0].Trim();
                    TOnlineStatus status = TOnlineStatus.olsUnknown;
                    if (f.Length > 2)
                        Enum.TryParse("ols" + f[2].Trim(), true, out status);
                    User u;
                    if (!m_users.TryGetValue(handle, out u))
                        m_users[handle] = u = new User(handle, f.Length > 1 ? f[1].Trim() : "", status);
                    else if (u.OnlineStatus != status)
                    {
                        u.OnlineStatus = status;
                        var changed = u;
                        Post(() => { var h = OnlineStatus; if (h != null) h(changed, status); });
                    }
                    result.Add(u);
                }
            }
            return result;
        }

        #endregion stand-in internals
    }

    public class Client
    {
        private readonly Skype m_skype;

        internal Client(Skype skype)
        {
            m_skype = skype;
        }

        public bool IsRunning
        {
            get { return m_skype.IsRunning; }
        }

        public PluginMenuItem CreateMenuItem(string MenuItemId, TPluginContext PluginContext, string CaptionText,
            string HintText, string IconPath, bool Enabled, TPluginContactType ContactType, bool MultipleContacts)
        {
            Skype.Log("menu item not shown: " + CaptionText);
            return new PluginMenuItem(MenuItemId);
        }
    }

    public class Conversion
    {
        public string AttachmentStatusToText(TAttachmentStatus Status)
        {
            return Status.ToString().Substring("apiAttach".Length);
        }

        public string CallStatusToText(TCallStatus Status)
        {
            return Status.ToString().Substring("cls".Length);
        }
    }

    public class Chat
    {
        private readonly string m_partner;

        internal Chat(string partner)
        {
            m_partner = partner;
        }

        public void SendMessage(string MessageText)
        {
            Skype.Log("chat message to " + m_partner + " not sent: " + MessageText);
        }
    }

    public class PluginMenuItem
    {
        internal PluginMenuItem(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }

    public interface ICommand
    {
        string Command { get; set; }
    }

    [ComImport, Guid("48E046A8-31D7-4E5F-A611-47BF32B86405"), CoClass(typeof(CommandClass))]
    public interface Command : ICommand
    {
    }

    public class CommandClass : Command
    {
        public string Command { get; set; }
    }
}
