/*
 * Bridges a Skype client's app-to-app streams to a shared mouse, keyboard and session protocol,
 * exposed through a single instance built by CreateInstance. When attachment succeeds,
 * OnAttachmentStatus starts a five-second contact refresh and creates the named application, and
 * the stream callbacks then bind each contact's SkypeUser to its stream. Incoming chunks of the
 * form "<opcode>:<payload>" are parsed into Packets by OnApplicationReceiving, queued under
 * _syncObj and drained by the ProcessQueue thread, which dispatches them through HandlePacket to
 * typed events. Outgoing Send* calls queue StreamPackets under _syncObj2 for the
 * ProcessStreamPacketQueue thread to write, and a failed write drops the stream. Both queues wake
 * their threads through static AutoResetEvents, and every path resolves users through the contact
 * dictionary keyed by handle.
 */
#define SKYPE
#undef DEBUG

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using System.ComponentModel;

using SKYPE4COMLib;

using Melsarex.Common;

using Melsarex.TeamShare;
using NETWORK_WARPTYPE = Melsarex.Common.EkitEnumerations.NETWORK_WARPTYPE;

namespace Melsarex
{
    public partial class ElriLin
    {
        #region private member

        /// <summary>
        /// COM automation root for attaching, commands, chats, calls and app-to-app streams; its
        /// events are wired once in the constructor.
        /// </summary>
        private Skype m_skype; /* Skype object */

        /* Regular expressions for parsing packets */
        private Regex m_regOpcode;
        /// <summary>
        /// Captures everything before the first colon of a stream handle, e.g. "alice:3" yields
        /// "alice"; used to map a stream back to its contact.
        /// </summary>
        private Regex m_regFindHandle;
        /// <summary>
        /// Splits a TEXT payload at its first colon; Singleline lets the value part span newlines.
        /// </summary>
        private Regex m_regText;

        /// <summary>
        /// Last status recorded by OnAttachmentStatus; CreateApplication and Init read it, so it
        /// must be assigned before CreateApplication runs.
        /// </summary>
        private TAttachmentStatus m_attachmentStatus; /* Current attachment status */

        /// <summary>
        /// Calls UpdateContacts every 5000 ms once attachment succeeds; UpdateContacts stops it
        /// when the client reports it is no longer attached.
        /// </summary>
        private System.Timers.Timer m_contactsTimer;

        /* Control flags */
        private bool m_isAttached;

        /// <summary>
        /// Set by the background avatar fetch when its loop ends; while true, DoFetchAvatars does
        /// not start another fetch.
        /// </summary>
        private bool m_avatarsAreFetched;

        /// <summary>
        /// Name under which the app-to-app application is created and looked up through
        /// m_skype[AppName]; incoming traffic for other application names is ignored.
        /// </summary>
        private string m_appName; /* Name of the application */

        /* Queuest */
        private Queue<Packet> m_messageque;
        /// <summary>
        /// Outgoing packets waiting for ProcessStreamPacketQueue; Enqueue and Dequeue both happen
        /// under _syncObj2.
        /// </summary>
        private Queue<StreamPacket> m_streamPacketQueue;
        /// <summary>
        /// Static, so the receive path and the ProcessQueue thread share one signal; several Sets
        /// before a wait collapse into a single wake-up, which is why the consumer drains the whole
        /// queue each time it wakes.
        /// </summary>
        private static AutoResetEvent m_queueEvent = new AutoResetEvent(false);
        /// <summary>
        /// Wakes ProcessStreamPacketQueue after SendStreamPacket enqueues; the same collapsing
        /// applies, so the writer keeps dequeuing until the queue is empty.
        /// </summary>
        private static AutoResetEvent m_streamPacketEvent = new AutoResetEvent(false);

        /// <summary>
        /// Background threads started by the constructor, so they do not keep the process alive at
        /// exit.
        /// </summary>
        private Thread m_queueProcessThread;
        private Thread m_streamPacketThread;


        // Skipping of mouse movements
        private int m_skipCounter;
        /// <summary>
        /// m_skipCounter counts relative moves since the last packet; a packet goes out when it
        /// equals m_skipvalue, so skipvalue+1 moves merge into one packet, and a value of 0 sends
        /// every move.
        /// </summary>
        private int m_skipvalue;
        /// <summary>
        /// Running sums of relative deltas not yet sent; cleared after each send and whenever the
        /// target user changes.
        /// </summary>
        private int m_sumDx;
        private int m_sumDy;
        /// <summary>
        /// Target of the pending sums; switching to another user discards them so one user's motion
        /// never reaches another.
        /// </summary>
        private SkypeUser m_lastUserForSkip;

        /// <summary>
        /// Loop condition of ProcessQueue; set true when the thread starts and cleared by the
        /// finalizer.
        /// </summary>
        private bool m_queueProcessRunning;
        /// <summary>
        /// Guards m_messageque between the COM receive callback that enqueues and ProcessQueue that
        /// dequeues.
        /// </summary>
        private readonly object _syncObj;
        private readonly object _syncObj2; // For stream packet sending

        /// <summary>
        /// Edge the remote pointer entered through, taken from the peer's USER_ENTER packet in
        /// HandleUserEnter and read by TriggerLeave and EvaluateUserLeave to choose the exit edge.
        /// </summary>
        private NETWORK_WARPTYPE m_warpType;
        /// <summary>
        /// Local screen area supplied through ScreenDimensions; entry and exit positions are
        /// computed against it.
        /// </summary>
        private Rectangle m_screenDimensions;

        /// <summary>
        /// Known contacts by handle, filled by UpdateContacts; incoming packets and streams resolve
        /// their user through it, and packets from handles not present are dropped.
        /// </summary>
        private Dictionary<string, SkypeUser> m_contacts;
        /// <summary>
        /// Runs fetchAvatars off the calling thread; started by DoFetchAvatars.
        /// </summary>
        private BackgroundWorker backgroundWorker1;
        /// <summary>
        /// The single instance returned by CreateInstance and Instance.
        /// </summary>
        private static ElriLin m_elrilin;
        /// <summary>
        /// Folder holding cached avatar JPEGs, set by DoFetchAvatars before the worker starts and
        /// used by GetAvatar to build file paths.
        /// </summary>
        private string m_avatarpath;
        private string[] fakename;
        private int fakenameindex;
        /// <summary>
        /// Set by CreateApplication after the application has been created, inside its subscriber
        /// check.
        /// </summary>
        private bool m_isApplicationCreated;

        #endregion private member

        #region public events

        /// <summary>
        /// Events driven by incoming packets are raised on the ProcessQueue background thread, not
        /// the UI thread, so WinForms subscribers must marshal back themselves.
        /// </summary>
        public event MouseEventHandler OnMouseMovedAbsolute;
        public event MouseEventHandler OnMouseMovedRelative;
        public event MouseWheelEventHandler OnMouseWheel;
        public event ButtonEventHandler OnButtonUp;
        public event ButtonEventHandler OnButtonDown;
        public event SkypeEventHandler OnSkypeAttached;
        public event SkypeEventHandler OnApplicationCreated;
        public event SkypeEventHandler OnApplicationConnect;
        public event SkypeEventHandler OnStreamDisconnected;
        public event SkypeEventHandler OnStreamWriteError;
        public event PluginMenuEventHandler OnMenuItemClicked;
        public event SkypeEventHandler OnUserStreamAdded;
        public event SkypeEventHandler OnConnectionAcknowledged;
        public event SkypeEventHandler OnJoinAcknowledged;
        public event SkypeEventHandler OnJoinDenied;
        public event SkypeEventHandler OnJoinLeave;
        public event SkypeEventHandler OnUserRemovedFromSession;
        public event SkypeEventHandler OnUserListReceived;
        public event SkypeEventHandler OnUserEnter;
        public event SkypeEventHandler OnSessionStop;
        public event SkypeEventHandler OnSessionStart;
        public event SkypeEventHandler OnSessionFull;
        public event SkypeEventHandler OnUserStatusChanged;
        public event SkypeEventHandler OnUserSignin;
        public event SkypeEventHandler OnUserLabelChanged;
        public event SkypeEventHandler OnUserColorChanged;
        public event SkypeEventHandler OnUserLabelRequest;
        public event SkypeEventHandler OnUserColorRequest;
        public event SkypeEventHandler OnUserJoinRequest;
        public event SkypeEventHandler OnTextReceived;
        public event LeaveEventHandler OnUserLeftServer;

        public event KeyBoardEventHandler OnKeyUp;
        public event KeyBoardEventHandler OnKeyDown;

        public event SkypeEventHandler OnUserPingReceived;
        public event SkypeEventHandler OnUserPongReceived;

        #endregion public events

        #region constructor

        /// <summary>
        /// Private so instances come only from CreateInstance. The queues and locks are created
        /// before the two consumer threads start at the end, and the COM handlers are attached
        /// before any Attach call can deliver a status change.
        /// </summary>
        private ElriLin(string appname)
        {
            m_appName = appname;

            m_messageque = new Queue<Packet>();
            m_streamPacketQueue = new Queue<StreamPacket>();
            m_contacts = new Dictionary<string, SkypeUser>();
            _syncObj = new object();
            _syncObj2 = new object();

            /* "<opcode>:<payload>", "<partner handle>:<stream number>", "<label>:<value>" */
            m_regOpcode = new Regex(@"^(\d+):");
            m_regFindHandle = new Regex(@"^([^:]+):");
            m_regText = new Regex(@"^([^:]*):(.*)$", RegexOptions.Singleline);

            m_skype = new Skype();
            m_skype.AttachmentStatus += OnAttachmentStatus;
            m_skype.ApplicationConnecting += OnApplicationConnecting;
            m_skype.ApplicationReceiving += OnApplicationReceiving;
            m_skype.ApplicationStreams += OnApplicationStreams;
            m_skype.CallStatus += OnCallStatus;
            m_skype.OnlineStatus += ElriLin_OnlineStatus;
            m_skype.PluginMenuItemClicked += ElriLin_PluginMenuItemClicked;

            // 5000 ms interval; it is not started until attachment succeeds.
            m_contactsTimer = new System.Timers.Timer(5000);
            m_contactsTimer.Elapsed += m_contactsTimer_Elapsed;

            backgroundWorker1 = new BackgroundWorker();
            // Cancellation is requested only by the finalizer; fetchAvatars does not check it, so
            // a running fetch finishes its loop.
            backgroundWorker1.WorkerSupportsCancellation = true;
            backgroundWorker1.DoWork += backgroundWorker1_DoWork;

            // Started at once; ProcessQueue drains whatever is queued, then blocks on m_queueEvent
            // until the receive callback signals.
            m_queueProcessThread = new Thread(ProcessQueue) { IsBackground = true, Name = "ProcessQueue" };
            m_queueProcessThread.Start();
            m_streamPacketThread = new Thread(ProcessStreamPacketQueue) { IsBackground = true, Name = "ProcessStreamPacketQueue" };
            m_streamPacketThread.Start();
        }

        #endregion constructor

        #region properties

        public string AppName
        {
            get { return m_appName; }
        }

        /// <summary>
        /// Null until CreateInstance has run.
        /// </summary>
        public static ElriLin Instance
        {
            get { return m_elrilin; }
        }

        /// <summary>
        /// Reads SkypePath from the per-user Software\Skype\Phone key, falling back to the
        /// machine-wide key; null when neither key exists or the value is not a string. The opened
        /// key is disposed after reading.
        /// </summary>
        public static string SkypePath
        {
            get
            {
                RegistryKey regKey = Registry.CurrentUser.OpenSubKey(@"Software\Skype\Phone");
                if (regKey == null)
                    // if not found, try local machine (for Vista)
                    regKey = Registry.LocalMachine.OpenSubKey(@"Software\Skype\Phone");

                if (regKey == null) return null;

                using (regKey)
                    return regKey.GetValue("SkypePath") as string;
            }
        }

        /// <summary>
        /// True only when the registry lookup yields an install path; it says nothing about whether
        /// the client is running.
        /// </summary>
        public static bool HasSkype
        {
            get
            {
                return null != SkypePath;
            }
        }

        /// <summary>
        /// Later calls return the first instance unchanged and ignore their appname.
        /// </summary>
        public static ElriLin CreateInstance(string appname)
        {
            if (m_elrilin == null)
                m_elrilin = new ElriLin(appname);
            return m_elrilin;
        }

        /// <summary>
        /// Copies the file into a fresh 32bpp ARGB bitmap and disposes the source, so the returned
        /// image no longer holds the file open as Image.FromFile does, and its pixel format is not
        /// indexed, which Graphics.FromImage refuses.
        /// </summary>
        public static Image CreateNonIndexedImage(string path)
        {
            using (var src = Image.FromFile(path))
            {
                var newImage = new Bitmap(src.Width, src.Height, PixelFormat.Format32bppArgb);
                using (var gr = Graphics.FromImage(newImage))
                {
                    gr.DrawImageUnscaled(src, 0, 0);
                }

                return newImage;
            }
        }


        /// <summary>
        /// Returns null for a missing or empty file and for any file that fails to load as an
        /// image, so callers need only a null check.
        /// </summary>
        public Image LoadAvatarBitmap(string path)
        {
            // check whether the file has meaningful content
            if (!File.Exists(path)) return null;

            FileInfo info = new FileInfo(path);
            if (info.Length == 0) return null;
            
            try
            {
                return CreateNonIndexedImage(path);
            }
            catch (Exception)
            {
                // file is not an image
            }
            return null;
        }

        /// <summary>
        /// Creates the cache folder if needed and starts the background fetch unless one is running
        /// or has finished. UpdateContacts calls this on every refresh, so the folder check repeats
        /// while later calls start nothing once the flag is set.
        /// </summary>
        public void DoFetchAvatars(string path)
        {
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);

            m_avatarpath = path;

            if (!backgroundWorker1.IsBusy && !m_avatarsAreFetched)
            {
                backgroundWorker1.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Write-only; should be set before remote users enter, since entry and exit positions are
        /// computed from it.
        /// </summary>
        public Rectangle ScreenDimensions

        {set{m_screenDimensions = value;}}

        /// <summary>
        /// Copies the contact list under its lock, then fetches each avatar outside it so
        /// UpdateContacts can keep adding contacts meanwhile; avatars are assigned on the worker
        /// thread.
        /// </summary>
        private void fetchAvatars(BackgroundWorker worker, DoWorkEventArgs e)
        {
            List<SkypeUser> users;
            lock (m_contacts)
                users = m_contacts.Values.ToList();
            foreach (var user in users)
            {
                // get the avatars
                user.Avatar = GetAvatar(user.Partnerhandle);
            }

            m_avatarsAreFetched = true;
        }

        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            fetchAvatars(sender as BackgroundWorker, e);
        }

        /// <summary>
        /// Reuses the cached &lt;handle&gt;.jpg if it was created within ten days and loads;
        /// otherwise sends the API command GET USER &lt;handle&gt; AVATAR 1 &lt;path&gt; so the
        /// client writes the file there, waits 10 ms and loads it. If the file is not written by
        /// then, the result is null and a later call retries.
        /// </summary>
        public Image GetAvatar(string user)
        {
            // try to load avatar from cache

            string filepath = m_avatarpath + String.Format("\\{0}.jpg", user);
            Image result = null;
            if (File.Exists(filepath))
            {
                // A file created 11 days ago fails the check below and is requested again; one
                // created yesterday is reused.
                DateTime tenDaysAgo = DateTime.Now.AddDays(-10);

                DateTime creationTime = File.GetCreationTime(filepath);

                if (creationTime > tenDaysAgo)
                {
                    result = LoadAvatarBitmap(filepath);
                    if (result != null)
                        return result;
                }
            }

            Command cmd = new Command();
            cmd.Command = string.Format("GET USER {0} AVATAR 1 {1}", user, filepath);
            m_skype.SendCommand(cmd);
            // Short pause before reading back the file the client writes.
            Thread.Sleep(10);

            result = LoadAvatarBitmap(filepath);
            return result;
        }

        /// <summary>
        /// Unlike SkypeIsRunning, treats any COM failure as not running.
        /// </summary>
        public bool IsSkypeRunning
        {
            get
            {
                try
                {
                    return (m_skype.Client.IsRunning);
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// With delayed true the disconnect runs on a new background thread after 500 ms and the
        /// caller returns at once; otherwise it runs inline.
        /// </summary>
        public void DisconnectStream(SkypeUser user, bool delayed)
        {
            if (delayed)
            {
                ParameterizedThreadStart threadstart = new ParameterizedThreadStart(DisconnectStream_forThread);
                var t = new Thread(threadstart) { IsBackground = true, Name = "DisconnectStream" };
                t.Start(user);
            }
            else
                DisconnectStream(user);
        }

        private void DisconnectStream_forThread(object obj)
        {
            SkypeUser u = obj as SkypeUser;
            // delaying here has proven effective sometimes not to get the sent contents eaten up 
            // or hang the application at Disconnect() call
            Thread.Sleep(500);
            DisconnectStream(u);
        }

        /// <summary>
        /// Acts only when the user has a stream: errors from Disconnect are swallowed, the stream
        /// is cleared and OnStreamDisconnected fires, so a second call for the same user does
        /// nothing.
        /// </summary>
        private void DisconnectStream(SkypeUser user)
        {
            if (user != null && user.Stream != null)
            {
                try
                {
                    user.Stream.Disconnect();
                }
                catch
                {
                }
                user.Stream = null;

                var n = OnStreamDisconnected;
                if (n != null)
                {
                    SkypeEventArgs e = new SkypeEventArgs(user);
                    n(this, e);
                }
            }
        }

        /// <summary>
        /// Applies the immediate disconnect to every known contact; those without a stream are
        /// passed over by DisconnectStream.
        /// </summary>
        public void DisconnectAllUserStreams()
        {
            foreach (var user in m_contacts.Values)
            {
                DisconnectStream(user);
            }
        }

        /// <summary>
        /// Runs when the instance is collected: clears the queue loop flag, stops the contact
        /// timer, requests worker cancellation and drops every stream. ProcessQueue only sees the
        /// cleared flag after its next wake-up.
        /// </summary>
        ~ElriLin()
        {
            m_queueProcessRunning = false;
            m_contactsTimer.Stop();
            m_contactsTimer.Dispose();

            // Make sure to cancel the backgroundworking thread
            backgroundWorker1.CancelAsync();

            DisconnectAllUserStreams();
        }

        #endregion properties

        #region Skype Events

        /// <summary>
        /// Only the clicked item's id is forwarded; the users and context are not passed on.
        /// </summary>
        private void ElriLin_PluginMenuItemClicked(PluginMenuItem pMenuItem, UserCollection pUsers, TPluginContext PluginContext, string ContextId)
        {
            PluginMenuEventHandler h = OnMenuItemClicked;
            if (h != null)
            {
                PluginMenuEventArgs e = new PluginMenuEventArgs(pMenuItem.Id);
                h(this, e);
            }
        }

        /// <summary>
        /// Logs presence changes together with this application's stream count; errors, e.g. before
        /// the application exists, are ignored.
        /// </summary>
        private void ElriLin_OnlineStatus(User pUser, TOnlineStatus Status)
        {
            try
            {
                Logger.Log(pUser.Handle + " = " + Status + ",  stream count is = " + m_skype[AppName].Streams.Count);
            }
            catch
            {
            }
        }

        /* Timer-based update info */
        private void m_contactsTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so contact updates run
            // alongside the queue threads.
            UpdateContacts();
        }

        #endregion Skype Events

        #region Public Methods

        /// <summary>
        /// Syncs m_contacts with the friend list: new handles are added with the current timestamp,
        /// known ones get LastSeen refreshed and raise OnUserStatusChanged when their status flag
        /// reports a change. Entries are never removed here. The avatar fetch is triggered
        /// afterwards.
        /// </summary>
        public void UpdateContacts()
        {
            DateTime timestamp = DateTime.Now;

            if (m_skype == null) return;

            try
            {
                foreach (IUser user in m_skype.Friends)
                {
                    // Skips the echo123 sound-test contact.
                    if (user.Handle == "echo123") continue;
                    if (!m_contacts.ContainsKey(user.Handle))
                    {
                        SkypeUser u = new SkypeUser(user);
                        u.LastSeen = timestamp;
                        lock (m_contacts)
                            m_contacts.Add(user.Handle, u);
                    }
                    else
                    {
                        SkypeUser u = m_contacts[user.Handle];
                        u.LastSeen = timestamp;

                        if (u.IsStatusChanged && OnUserStatusChanged != null)
                        {
                            SkypeEventArgs evt = new SkypeEventArgs(u);
                            OnUserStatusChanged(this, evt);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Loss of attachment is recognised by this message text; the timer stops and the
                // avatar step is skipped. Any other error falls through to the avatar fetch.
                if (e.Message == "Not attached.")
                {
                    m_contactsTimer.Stop();
                    return;
                }
            }

            #region better way to fetch avatars
            try
            {
                // Builds a fixed cache folder path under the user's local application data
                // directory.
                var avatarPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                avatarPath = Path.Combine(avatarPath, "MelsaRex");
                avatarPath = Path.Combine(avatarPath, "Particitoo");
                avatarPath = Path.Combine(avatarPath, "Avatars");
                DoFetchAvatars(avatarPath);
            }
            catch
            {
            }
            #endregion
        }

        /// <summary>
        /// Looks up the signed-in user's own entry in m_contacts through GetSkypeUser; null when
        /// that handle is not stored.
        /// </summary>
        public SkypeUser SkypeUser
        {
            get { return GetSkypeUser(User.Handle); }
        }

        /// <summary>
        /// Null when reading CurrentUser throws, e.g. before attachment.
        /// </summary>
        public IUser User
        {
            get
            {
                try
                {
                    return m_skype.CurrentUser;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Refreshes contacts first, then returns those whose status is not offline; null when the
        /// client is not running or anything throws, so callers must tell null apart from an empty
        /// list.
        /// </summary>
        public IList<SkypeUser> GetAvailableContacts()
        {
            if (!IsSkypeRunning) return null;

            try
            {
                UpdateContacts();
                return m_contacts.Values.Where(c => (c.User.OnlineStatus != TOnlineStatus.olsOffline))
                        .ToList();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// apiAttachAvailable means the client can be attached again, so a non-waiting Attach with
        /// protocol 8 is issued and nothing is recorded. Every other status is stored and reported
        /// through OnSkypeAttached; on success the contact timer starts and the application is
        /// created.
        /// </summary>
        private void OnAttachmentStatus(TAttachmentStatus status)
        {
            Logger.Log("attachment: " + m_skype.Convert.AttachmentStatusToText(status));
            if (status == TAttachmentStatus.apiAttachAvailable)
            {
                m_skype.Attach(8, false);
            }
            else
            {
                if (TAttachmentStatus.apiAttachSuccess == status)
                {
                    m_isAttached = true;
                }
                m_attachmentStatus = status;

                if (this.OnSkypeAttached != null)
                {
                    SkypeEventArgs e = new SkypeEventArgs();
                    e.AttachmentStatus = (TSAttachmentStatus)m_attachmentStatus;
                    OnSkypeAttached(this, e);
                }
                // CreateApplication checks m_attachmentStatus, assigned above, so this step must
                // follow that assignment.
                if (TAttachmentStatus.apiAttachSuccess == status)
                {
                    m_contactsTimer.Start();
                    CreateApplication();
                }
            }
        }

        /// <summary>
        /// Does nothing until attached; adds an enabled Tools-menu entry for all contact types, and
        /// any error is ignored.
        /// </summary>
        public void CreateMenuItem(string id, string text)
        {
            if (!IsAttached) return;

            try
            {
                m_skype.Client.CreateMenuItem(id, TPluginContext.pluginContextTools,
                    text, "", "",
                    true, TPluginContactType.pluginContactTypeAll, false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Places a call to one handle; failures are swallowed.
        /// </summary>
        public void Call(String handle)
        {
            try
            {
                m_skype.PlaceCall(handle, "", "", "");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns contacts that are partners in active calls; partners not in m_contacts are left
        /// out, and an empty list means none matched.
        /// </summary>
        public IList<SkypeUser> GetCallParticipants()
        {
            var result = new List<SkypeUser>();
            foreach (ICall call in m_skype.ActiveCalls)
            {
                if (m_contacts.Keys.Contains(call.PartnerHandle))
                {
                    result.Add(m_contacts[call.PartnerHandle]);
                }
            }

            return result;
        }

        public bool IsApplicationCreated
        {
            get { return m_isApplicationCreated; }
        }

        /// <summary>
        /// Lets a COM failure propagate, unlike IsSkypeRunning.
        /// </summary>
        public bool SkypeIsRunning
        {
            get { return m_skype.Client.IsRunning; }
        }

        /// <summary>
        /// Creates the app-to-app application named AppName, only while attached; returns false
        /// when not attached or when Create throws. m_isApplicationCreated is set inside the
        /// subscriber check, so it changes only when OnApplicationCreated has a handler.
        /// </summary>
        public bool CreateApplication()
        {
            if (m_attachmentStatus == TAttachmentStatus.apiAttachSuccess)
            {
                // create the application
                try
                {
                    m_skype[AppName].Create();
                }
                catch (Exception)
                {
                    Logger.Log("Can't create application");
                    return false;
                }

                if (OnApplicationCreated != null)
                {
                    SkypeEventArgs args = new SkypeEventArgs();
                    args.AttachmentStatus = (TSAttachmentStatus)m_attachmentStatus;

                    m_isApplicationCreated = true;
                    OnApplicationCreated(this, args);
                }

                return true;
            }
            else
                return false;
        }

        public bool IsAttached
        {
            get { return m_isAttached; }
        }

        /// <summary>
        /// Opens a chat with the contact and sends the text; errors are ignored.
        /// </summary>
        public void SendChat(string contact, string text)
        {
            try
            {
                var c = m_skype.CreateChatWith(contact);
                c.SendMessage(text);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads every stream of this application that has pending data, parses each chunk into a
        /// Packet tagged with the partner handle and stream index, and queues it for ProcessQueue,
        /// so parsing and dispatch leave the COM callback; the event is set once per packet.
        /// </summary>
        private void OnApplicationReceiving(IApplication pApp, IApplicationStreamCollection pStreams)
        {
            try
            {
                if (pApp.Name != AppName) return;

                for (int i = 1; i <= pStreams.Count; i++)
                {
                    IApplicationStream stream = pStreams[i];
                    // Only streams reporting pending data are read.
                    if (stream.DataLength <= 0) continue;
                    String chunk = stream.Read();
                    Packet p = GetPacket(chunk);
                    p.Handle = getPartnerHandleFromStreamHandle(stream.Handle);
                    // Index within pStreams, starting at 1 as Skype collections do; ProcessQueue
                    // copies it onto the user.
                    p.StreamId = i;
                    lock (_syncObj)
                    {
                        m_messageque.Enqueue(p);
                    }

                    /* Have to notify the background thread to continue */
                    m_queueEvent.Set();
                };
            }
            catch (Exception e)
            {
                Logger.Log("Exception caught: " + e.Message);
            }
        }

        /// <summary>
        /// Follows a Connect attempt through the user lists Skype reports. With no streams yet, one
        /// user means an attempt to that contact began and it is flagged IsConnecting, while zero
        /// users means it ended without a stream, so flagged contacts are cleared and
        /// OnApplicationConnect fires with Result false. With streams present and zero users, each
        /// unconnected partner gets its stream and OnApplicationConnect fires with Result true.
        /// </summary>
        private void OnApplicationConnecting(IApplication pApp, IUserCollection users)
        {
            /* If there is nobody to connect to and we are not connected to anyone 
             * then we are in an error session. */
            if (pApp.Streams.Count == 0)
            {
                if (users.Count == 1)
                {
                    // Skype collections start at 1, so [1] is the only element.
                    var u = GetSkypeUser(users[1].Handle);
                    if (u != null)
                        u.IsConnecting = true;
                }

                /* Update the user status in the user list */
                if (users.Count == 0)
                {
                    Logger.Log("Failed to Connect...");

                    // Clears every contact still flagged, since the empty list does not say whose
                    // attempt failed.
                    var connectings = m_contacts.Values.Where(u => u.IsConnecting);
                    foreach (var u in connectings)
                    {
                        u.IsConnecting = false;
                        var h = OnApplicationConnect;
                        if (h != null)
                        {
                            SkypeEventArgs args = new SkypeEventArgs(u);
                            args.Result = false;
                            h(this, args);
                        }
                    }
                }
            }
            else
            {
                if (users.Count == 1)
                {
                    Logger.Log("Trying to Connect to " + users[1].Handle);
                }

                if (users.Count == 0)
                {
                    Logger.Log("Streams count: " + pApp.Streams.Count);
                    for (int i = 1; i <= pApp.Streams.Count; ++i)
                    {
                        String partnerHandle = getPartnerHandleFromStreamHandle(pApp.Streams[i].Handle);
                        SkypeUser u = GetSkypeUser(partnerHandle);
                        if (u == null) continue;
                        // Partners already connected are only logged, so an assigned stream is not
                        // replaced and the event is not raised twice.
                        if (!u.IsConnected)
                        {
                            Logger.Log("NOT CONNECTED: " + u.FullName);
                            u.Stream = pApp.Streams[i];
                            u.IsConnected = true;

                            /* inform */
                            var h = OnApplicationConnect;
                            if (h != null)
                            {
                                SkypeEventArgs args = new SkypeEventArgs(u);
                                args.Result = true;
                                h(this, args);
                            }
                        }
                        else
                            Logger.Log("IS CONNECTED: " + u.FullName);
                    }
                }
            }
        }

        private void OnCallStatus(Call pCall, TCallStatus Status)
        {
            Logger.Log("Callstatus: " + m_skype.Convert.CallStatusToText(Status));
        }

        #endregion Public Methods

        #region Packet Handling

        /* Convert bytestring to packet */
        private Packet GetPacket(String s)
        {
            // A chunk like "5:10,20" yields type 5 and value "10,20"; a chunk without leading
            // digits and a colon becomes UNKNOWN with the whole text as value, which HandlePacket
            // ignores. Digits that overflow int leave type at 0.
            Match m = m_regOpcode.Match(s);
            if (m.Success && m.Groups.Count >= 1)
            {
                int type = 0;
                int.TryParse(m.Groups[1].Value, out type);
                // Groups[0] is the matched "5:" prefix, so the substring starts right after the
                // colon.
                return new Packet((DataType)type, s.Substring(m.Groups[0].Length));
            }
            else
                return new Packet(DataType.UNKNOWN, s);
        }

        /// <summary>
        /// Asks the client to open a stream to skypename through this application; progress arrives
        /// later through OnApplicationConnecting and OnApplicationStreams. Errors are ignored.
        /// </summary>
        public void ConnectUser(string skypename)
        {
            try
            {
                SKYPE4COMLib.Application app = m_skype[AppName];
                if (app != null)
                    app.Connect(skypename, false);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Attaches only when the client runs, is not yet attached and is not waiting for the user
        /// to authorize; every other case returns NO_ERROR, including a client that is not running.
        /// </summary>
        public ElriLinError Init()
        {
            if (IsSkypeRunning && !IsAttached && !(m_attachmentStatus == TAttachmentStatus.apiAttachPendingAuthorization))
            {
                return Attach();
            }
            return ElriLinError.NO_ERROR;
        }

        /// <summary>
        /// Waiting Attach with protocol 8, with exception texts mapped to error codes. Success here
        /// does not set m_isAttached; that happens when OnAttachmentStatus receives
        /// apiAttachSuccess.
        /// </summary>
        public ElriLinError Attach()
        {
            if (!IsSkypeRunning)
                return ElriLinError.SKYPE_NOT_RUNNING;

            if (!m_isAttached)
            {
                try
                {
                    m_skype.Attach(8, true);
                }
                catch (Exception e)
                {
                    if (e.Message == "Wait timeout.")
                        return ElriLinError.ATTACH_TIMEOUT;
                    else if (e.Message == "Connection refused.")
                        return ElriLinError.ATTACH_REFUSED;
                    else
                        return ElriLinError.ATTACH_GENERAL_ERROR;
                }
            }
            return ElriLinError.NO_ERROR;
        }

        /// <summary>
        /// Queues the packet and wakes the writer, returning without waiting for the write. A null
        /// user or missing stream is only logged here; the writer discards such packets. One thread
        /// writes from a FIFO queue, so packets go out in the order they were sent.
        /// </summary>
        public void SendStreamPacket(DataType type, string s, SkypeUser user = null)
        {
            if (user == null || user.Stream == null)
                Logger.Log("Not sending to user null");

            // just Enqueue the stream packet

            StreamPacket p = new StreamPacket();
            p.Type = type;
            p.Command = s;
            p.User = user;
            lock (_syncObj2)
            {
                m_streamPacketQueue.Enqueue(p);
            }
            // trigger packetthread

            m_streamPacketEvent.Set();
        }

        /// <summary>
        /// Writes "&lt;numeric type&gt;:&lt;payload&gt;", the format GetPacket parses on the
        /// receiving side, e.g. type 5 with "10,20" gives "5:10,20". On failure OnStreamWriteError
        /// fires, the stream is dropped (raising OnStreamDisconnected) and the connection and ping
        /// flags are cleared.
        /// </summary>
        public void WriteStreamPacket(DataType type, string s, SkypeUser user)
        {
            try
            {
                user.Stream.Write(string.Format("{0}:{1}", (int)type, s));
            }
            catch (Exception)
            {
                Logger.Log(" got exception on WriteStreamPacket() : packet type = " + type);

                var n = OnStreamWriteError;
                if (n != null)
                {
                    SkypeEventArgs e = new SkypeEventArgs(user);
                    n(this, e);
                }

                DisconnectStream(user);
                user.IsConnected = false;
                user.PingSent = false;
                user.PingReplied = false;
            }
        }

        /// <summary>
        /// Waits for a signal, then writes queued packets until the queue is empty, so packets
        /// queued by several sends before one wake-up are all written. Packets without a user or
        /// stream are logged and skipped; WriteStreamPacket handles its own write errors, and the
        /// catch here logs anything else.
        /// </summary>
        private void ProcessStreamPacketQueue()
        {
            while (true)
            {
                m_streamPacketEvent.WaitOne();

                if(m_streamPacketQueue.Count>0)
                {
                    while (m_streamPacketQueue.Count != 0)
                    {
                        StreamPacket p;
                        lock (_syncObj2)
                        {
                            p = m_streamPacketQueue.Dequeue();
                        }

                        try
                        {
                            if (p.User == null || p.User.Stream == null)
                            {
                                Logger.Log(string.Format("null == user.Stream for user NULL and packet type {0}", p.Type));
                                continue;
                            }

                            WriteStreamPacket(p.Type, p.Command, p.User);

                        }
                        catch (Exception e)
                        {
                            Logger.Log(string.Format("WriteStream exception: {0}", e.Message));
                        }
                    }
                }
            }

        }

        public void SendMouseWheel(int delta, SkypeUser user = null)
        {
            // Payload is the signed delta as text, parsed back by HandleMouseWheel.
            SendStreamPacket(DataType.MOUSE_WHEEL, delta.ToString(), user);
        }

        public void SendMouseMoveAbsolute(int x, int y, SkypeUser user = null)
        {
            // Payload "x,y", e.g. "640,480", matching the two-part split in HandleMouseMovement.
            string move = string.Format("{0},{1}", x, y);
            SendStreamPacket(DataType.MOUSE_MOVE_ABS, move, user);
        }

        public void SendJoinRequest(SkypeUser to)
        {
            // The recipient's handle is read for the log, so a null recipient throws here.
            Logger.Log("Sending join request to " + to.Partnerhandle);
            SendStreamPacket(DataType.REQUEST_JOIN, "", to);
        }

        public void SendJoinAcknowledged(SkypeUser to)
        {
            SendStreamPacket(DataType.JOIN_ACKNOWLEDGED, "", to);
        }

        public void SendUserRemoveFromSession(SkypeUser to)
        {
            SendStreamPacket(DataType.USER_REMOVE_FROM_SESSION, "", to);
        }

        public void SendJoinDenied(SkypeUser to)
        {
            SendStreamPacket(DataType.JOIN_DENIED, "", to);
        }

        public void SendJoinLeave(SkypeUser to)
        {
            SendStreamPacket(DataType.JOIN_LEAVE, "", to);
        }
        public void SendPing(SkypeUser to)
        {
            SendStreamPacket(DataType.PING, "", to);
        }
        public void SendPong(SkypeUser to)
        {
            SendStreamPacket(DataType.PONG, "", to);
        }
        /// <summary>
        /// Encodes users as "handle;status" entries each followed by a comma, e.g. two users give
        /// "a;X,b;Y,"; on the receiver HandleUserList passes over the empty last entry because it
        /// lacks two fields.
        /// </summary>
        public void SendUserList(SkypeUser to, SkypeUser[] list)
        {
            string value = "";
            for (int i = 0; i < list.Count(); i++)
            {
                SkypeUser u = list[i];
                value += u.Partnerhandle + ";" + u.Status;
                if (i < list.Count())
                    value += ",";
            }

            SendStreamPacket(DataType.USER_LIST, value, to);
        }

        /// <summary>
        /// Sums deltas and sends them every m_skipvalue+1 calls. With m_skipvalue 2 and dx 1, 2, 3:
        /// the first call makes the counter 1, the second 2, and the third finds 2 == 2 and sends
        /// "6,&lt;sum dy&gt;", then resets counter and sums.
        /// </summary>
        public void SendMouseMoveRelative(int dx, int dy, SkypeUser user = null)
        {
            // reset the skipped parameters if the sending user has changed
            if (m_lastUserForSkip != user)
            {
                m_sumDx = 0;
                m_sumDy = 0;
                m_lastUserForSkip = user;
            }

            m_sumDx += dx;
            m_sumDy += dy;

            if (m_skipCounter != m_skipvalue)
            {
                m_skipCounter++;
                return;
            }

            string move = string.Format("{0},{1}", m_sumDx, m_sumDy);
            SendStreamPacket(DataType.MOUSE_MOVE_REL, move, user);
            m_skipCounter = 0;
            m_sumDx = 0;
            m_sumDy = 0;
        }

        public void SendKeboard(int vkey, int scan, int state, SkypeUser user = null)
        {
            // Payload "vkey:scan:state"; HandleKeyboard treats state 0 as key up and 1 as key
            // down.
            string k = string.Format("{0}:{1}:{2}", vkey, scan, state);
            SendStreamPacket(DataType.KEYBOARD, k, user);
        }

        public void SendNotifyStopSession(SkypeUser user)
        {
            SendStreamPacket(DataType.SESSION_STOP, "", user);
        }

        public void SendButtonStatus(int button, int status, SkypeUser user = null)
        {
            // Payload "button:status"; the receiver treats status 1 as down and any other value as
            // up.
            SendStreamPacket(DataType.BUTTON_CLICK, string.Format("{0}:{1}", button, status), user);
        }

        public void SendUserConnected(SkypeUser user = null)
        {
            SendStreamPacket(DataType.USER_CONNECT, "", user);
        }

        public void SendConnectionAcknowledge(SkypeUser user)
        {
            SendStreamPacket(DataType.CONNECTION_ACKNOWLEDGE, "", user);
        }

        public void SendUserLabelChange(string label, SkypeUser user = null)
        {
            SendStreamPacket(DataType.LABEL, label, user);
        }

        public void SendUserLabelRequest(SkypeUser user)
        {
            SendStreamPacket(DataType.LABEL_REQUEST, "", user);
        }

        public void SendUserColorChange(Color c, SkypeUser user = null)
        {
            // The colour travels as an HTML colour string from ColorTranslator.ToHtml and is
            // parsed back with FromHtml.
            SendStreamPacket(DataType.COLOR, ColorTranslator.ToHtml(c), user);
        }

        public void SendUserColorRequest(SkypeUser user)
        {
            SendStreamPacket(DataType.COLOR_REQUEST, "", user);
        }

        public void SendUserEnter(int warpType, int relativeEntry, SkypeUser user = null)
        {
            // Payload "warpType:relativeEntry"; relativeEntry is a percentage along the entry edge
            // that HandleUserEnter scales to the local screen.
            SendStreamPacket(DataType.USER_ENTER, string.Format("{0}:{1}", warpType, relativeEntry), user);
        }

        public void SendSessionStart(SkypeUser user = null)
        {
            SendStreamPacket(DataType.SESSION_START, "", user);
        }

        public void SendSessionFull(SkypeUser user = null)
        {
            SendStreamPacket(DataType.SESSION_FULL, "", user);
        }

        public void SendSessionStop(SkypeUser user = null)
        {
            SendStreamPacket(DataType.SESSION_STOP, "", user);
        }

        public void SendText(SkypeUser user, string label, string value)
        {
            // Payload "label:value"; the receiver splits at the first colon, so a colon inside the
            // label would shift it into the value, while the value may contain colons.
            SendStreamPacket(DataType.TEXT, string.Format("{0}:{1}", label, value), user);
        }

        /// <summary>
        /// Drains m_messageque, resolving each packet's handle to a contact and dispatching it,
        /// then blocks on m_queueEvent; draining before the first wait picks up packets queued
        /// before the thread started waiting. Packets from handles not in m_contacts are dropped.
        /// </summary>
        private void ProcessQueue()
        {
            m_queueProcessRunning = true;
            while (m_queueProcessRunning)
            {
                if (m_messageque.Count > 0)
                {
                    while (m_messageque.Count > 0)
                    {
                        Packet p = null;
                        lock (_syncObj)
                        {
                            p = m_messageque.Dequeue();
                        }

                        /* Pass SkypeUser username + Packet to user object */
                        SkypeUser user = GetSkypeUser(p.Handle);

                        if (user == null)
                        {
                            continue;
                        }
                        // Records which stream the latest packet from this user arrived on.
                        user.StreamId = p.StreamId;
                        HandlePacket(user, p);
                    }
                }
                m_queueEvent.WaitOne();
            }

        }
        /* Packet dispatching */

        private void HandlePacket(SkypeUser user, Packet packet)
        {
            switch (packet.datatype)
            {
                // UNKNOWN and any type not listed below are ignored.
                default:
                    break;
                case DataType.MOUSE_MOVE_ABS:
                    HandleMouseMovement(user, packet);
                    break;
                case DataType.BUTTON_CLICK:
                    HandleButtonClicks(user, packet);
                    break;
                case DataType.MOUSE_MOVE_REL:
                    HandleMouseMovement(user, packet);
                    break;
                case DataType.MOUSE_WHEEL:
                    HandleMouseWheel(user, packet);
                    break;
                case DataType.KEYBOARD:
                    HandleKeyboard(user, packet);
                    break;
                case DataType.USER_CONNECT:
                    HandleUserConnect(user, packet);
                    break;
                case DataType.USER_ENTER:
                    HandleUserEnter(user, packet);
                    break;
                case DataType.USER_LEAVEFROMSERVER:
                    HandleUserLeaveFromServer(user, packet);
                    break;
                case DataType.REQUEST_JOIN:
                    HandleUserJoinRequest(user, packet);
                    break;
                case DataType.LABEL:
                    HandleUserLabel(user, packet);
                    break;
                case DataType.LABEL_REQUEST:
                    HandleUserLabelRequest(user, packet);
                    break;
                case DataType.COLOR:
                    HandleUserColor(user, packet);
                    break;
                case DataType.COLOR_REQUEST:
                    HandleUserColorRequest(user, packet);
                    break;
                case DataType.TEXT:
                    HandleText(user, packet);
                    break;
                case DataType.SESSION_STOP:
                    HandleSessionStop(user, packet);
                    break;
                case DataType.SESSION_START:
                    HandleSessionStart(user, packet);
                    break;
                case DataType.SESSION_FULL:
                    HandleSessionFull(user, packet);
                    break;
                case DataType.CONNECTION_ACKNOWLEDGE:
                    HandleConnectionAcknowledge(user, packet);
                    break;
                case DataType.JOIN_ACKNOWLEDGED:
                    HandleJoinAcknowledged(user, packet);
                    break;
                case DataType.JOIN_DENIED:
                    HandleJoinDenied(user, packet);
                    break;
                case DataType.JOIN_LEAVE:
                    HandleJoinLeave(user, packet);
                    break;
                case DataType.USER_REMOVE_FROM_SESSION:
                    HandleUserRemoveFromSession(user, packet);
                    break;
                case DataType.USER_LIST:
                    HandleUserList(user, packet);
                    break;
                case DataType.PING:
                    HandlePing(user, packet);
                    break;
                case DataType.PONG:
                    HandlePong(user, packet);
                    break;
            }
        }
        #region Handle functions

        /// <summary>
        /// The label is cut to at most 32 characters, e.g. a 40-character label keeps its first 32;
        /// the user is updated only when OnUserLabelChanged has a subscriber.
        /// </summary>
        private void HandleUserLabel(SkypeUser user, Packet packet)
        {
            if (OnUserLabelChanged != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                user.Label = packet.value.Substring(0, Math.Min(32, packet.value.Length));
                OnUserLabelChanged(this, e);
            }
        }

        private void HandleUserLabelRequest(SkypeUser user, Packet packet)
        {
            if (OnUserLabelRequest != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                OnUserLabelRequest(this, e);
            }
        }

        /// <summary>
        /// FromHtml reads strings such as "#FF0000" or a colour name, as SendUserColorChange
        /// produces, and throws on text it cannot parse; the user's colour is updated only when a
        /// subscriber exists.
        /// </summary>
        private void HandleUserColor(SkypeUser user, Packet packet)
        {
            if (OnUserColorChanged != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                Color c = ColorTranslator.FromHtml(packet.value);
                user.Color = c;
                OnUserColorChanged(this, e);
            }
        }

        private void HandleUserColorRequest(SkypeUser user, Packet packet)
        {
            if (OnUserColorRequest != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                OnUserColorRequest(this, e);
            }
        }

        private void HandleSessionStop(SkypeUser user, Packet packet)
        {
            var n = OnSessionStop;
            if (n != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                n(this, e);
            }
        }

        private void HandleSessionStart(SkypeUser user, Packet packet)
        {
            if (OnSessionStart != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                OnSessionStart(this, e);
            }
        }

        private void HandleSessionFull(SkypeUser user, Packet packet)
        {
            if (OnSessionFull != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                OnSessionFull(this, e);
            }
        }

        private void HandleConnectionAcknowledge(SkypeUser user, Packet packet)
        {
            var n = OnConnectionAcknowledged;
            if (n != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                n(this, e);
            }
        }

        private void HandleJoinAcknowledged(SkypeUser user, Packet packet)
        {
            var n = OnJoinAcknowledged;
            if (n != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                n(this, e);
            }
        }

        private void HandleJoinDenied(SkypeUser user, Packet packet)
        {
            var n = OnJoinDenied;
            if (n != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                n(this, e);
            }
        }

        private void HandleJoinLeave(SkypeUser user, Packet packet)
        {
            var n = OnJoinLeave;
            if (n != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                n(this, e);
            }
        }

        /// <summary>
        /// Builds the list with the sender first, marked InvitationSend, followed by each listed
        /// user found in contacts or by search, with status and avatar set. Entries without exactly
        /// two ';' fields and handles found nowhere are skipped. Avatars load here on the queue
        /// thread, including the client round-trip in GetAvatar.
        /// </summary>
        private void HandleUserList(SkypeUser user, Packet packet)
        {
            string value = packet.value;
            string[] users = value.Split(new char[] { ',' });
            List<SkypeUser> userlist = new List<SkypeUser>();
            user["OnlineStatus"] = SkypeUserStatus.InvitationSend;
            userlist.Add(user);
            foreach (var str in users)
            {
                string[] info = str.Split(new char[] { ';' });
                if (info.Count() == 2)
                {
                    var u = GetSkypeUser(info[0]);
                    if (u == null)
                        u = SearchUser(info[0]);
                    if (u == null)
                        continue;
                    // Enum.Parse accepts a member name or its number as text and throws for
                    // anything else; this method does not catch it.
                    var stat = (SkypeUserStatus)Enum.Parse(typeof(SkypeUserStatus), info[1]);
                    u["OnlineStatus"] = stat;
                    u.Avatar = GetAvatar(u.Partnerhandle);
                    userlist.Add(u);
                }
            }
            if (OnUserListReceived != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user);
                e.UserList = userlist.ToArray();
                OnUserListReceived(this, e);
            }
        }

        private void HandlePing(SkypeUser user, Packet packet)
        {
            var n = OnUserPingReceived;
            if (n != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user);
                n(this, e);
            }
        }

        private void HandlePong(SkypeUser user, Packet packet)
        {
            var n = OnUserPongReceived;
            if(n != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user);
                n(this, e);
            }
        }


        private void HandleUserRemoveFromSession(SkypeUser user, Packet packet)
        {
            // The stream reference is cleared without calling Disconnect, so the writer thread
            // drops later sends to this user.
            user.Stream = null;
            var n = OnUserRemovedFromSession;
            if (n != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                n(this, e);
            }
        }

        private void HandleMouseWheel(SkypeUser user, Packet packet)
        {
            int delta = 0;
            // A non-numeric delta drops the packet without raising an event.
            if (int.TryParse(packet.value, out delta))
            {
                SkypeMouseWheelArgs msArgs = new SkypeMouseWheelArgs(user, packet, delta);
                var h = OnMouseWheel;
                if (h != null)
                    h(this, msArgs);
            }
        }

        private void HandleText(SkypeUser user, Packet packet)
        {
            // E.g. "title:a:b" gives label "title" and value "a:b"; a payload without a colon does
            // not match and is ignored.
            Match mat = m_regText.Match(packet.value);
            if (mat.Success && mat.Groups.Count == 3)
            {
                string label = mat.Groups[1].Value;
                string value = mat.Groups[2].Value;

                var h = OnTextReceived;
                if (h != null)
                {
                    SkypeEventArgs e = new SkypeEventArgs(user, packet);
                    e.InfoText = new InfoText(label, value);
                    h(this, e);
                }
            }
        }

        /// <summary>
        /// Shared by absolute and relative moves; the payload must split into exactly two parts,
        /// and unparsable numbers become 0 through TryParse, so "12,abc" yields 12,0.
        /// </summary>
        private void HandleMouseMovement(SkypeUser user, Packet packet)
        {
            /* Make x,y position from packet */
            string[] pos = packet.value.Split(',');
            if (pos.Length != 2)
                return;

            /* convert to int */
            int x;
            int.TryParse(pos[0], out x);

            int y;
            int.TryParse(pos[1], out y);

            SkypeEventArgs e = new SkypeEventArgs(user, packet);

            /* Absolute mouse */
            if (packet.datatype == DataType.MOUSE_MOVE_ABS)
            {
                user.X = x;
                user.Y = y;
                var n = OnMouseMovedAbsolute;
                if (n != null)
                {
                    n(this, e);
                }
            }

            /* Relative mouse */
            if (packet.datatype == DataType.MOUSE_MOVE_REL)
            {
                user.DX = x;
                user.DY = y;
                var n = OnMouseMovedRelative; 
                if (n != null)
                {
                    n(this, e);
                }
            }
        }

        /// <summary>
        /// Decides whether the remote pointer reached the edge opposite its entry. YMIN checks the
        /// bottom of the monitor containing the pointer; the others use m_screenDimensions: YMAX
        /// leaves at or above its top, XMIN at or past its right edge, XMAX at or before its left
        /// edge. Other values return false.
        /// </summary>
        private bool TriggerLeave(TeamShareUser user)
        {
            switch (m_warpType)
            {
                case NETWORK_WARPTYPE.YMIN:
                    Screen currentScreen = Screen.FromPoint(new Point(user.X, user.Y));
                    if (user.Y >= currentScreen.Bounds.Bottom)
                        return true;
                    break;

                case NETWORK_WARPTYPE.YMAX:
                    if (user.Y <= m_screenDimensions.Y)
                        return true;
                    break;

                case NETWORK_WARPTYPE.XMIN:
                    if (user.X >= m_screenDimensions.Right)
                        return true;
                    break;

                case NETWORK_WARPTYPE.XMAX:
                    if (user.X <= m_screenDimensions.X)
                        return true;
                    break;
                default:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Payload "warp:percent". Only YMIN positions the pointer: X is the percentage along the
        /// local width and Y the last row, e.g. left 0, width 1920 and 25 give entryX 480, and
        /// Bottom 1080 gives entryY 1079. Other types place it at 0,0. Clearing DidLeftServer lets
        /// EvaluateUserLeave report an exit again.
        /// </summary>
        private void HandleUserEnter(SkypeUser user, Packet packet)
        {
            /* Fetch warping parameters */
            string[] parameters = packet.value.Split(':');
            if (parameters.Length != 2)
                return;

            /* Parse into integers */
            int warp_int;
            int.TryParse(parameters[0], out warp_int);

            int relative_value;
            int.TryParse(parameters[1], out relative_value);

            // Kept after this call; later exit checks use the value from the most recent
            // USER_ENTER.
            m_warpType = (NETWORK_WARPTYPE)warp_int;
            int entryX = 0;
            int entryY = 0;
            switch (m_warpType)
            {
                case NETWORK_WARPTYPE.YMIN:
                    entryX = m_screenDimensions.X + (m_screenDimensions.Width * relative_value) / 100;
                    entryY = m_screenDimensions.Bottom - 1;
                    break;
                default:
                    break;
            }
            user.X = entryX;
            user.Y = entryY;
            user.DidLeftServer = false;

            /* Fire event */
            var n = OnUserEnter;
            if (n != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                n(this, e);
            }
        }

        private void HandleUserConnect(SkypeUser user, Packet packet)
        {
            // StreamId becomes the current stream count of this application.
            user.StreamId = m_skype[AppName].Streams.Count;

            var n = OnUserStreamAdded;
            if (n != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user);
                n(this, e);
            }
        }

        private void HandleUserLeaveFromServer(SkypeUser user, Packet packet)
        {
            if (OnUserLeftServer != null)
            {
                int x = 0;
                // The payload is a single integer; anything unparsable is reported as 0.
                int.TryParse(packet.value, out x);
                LeaveEventArgs e = new LeaveEventArgs(user, packet, x);
                OnUserLeftServer(this, e);
            }
        }

        private void HandleUserJoinRequest(SkypeUser user, Packet packet)
        {
            if (OnUserJoinRequest != null)
            {
                SkypeEventArgs e = new SkypeEventArgs(user, packet);
                OnUserJoinRequest(this, e);
            }
        }

        /// <summary>
        /// Needs exactly three ':' fields, and unparsable ones become 0. State 0 raises OnKeyUp, 1
        /// raises OnKeyDown, and any other value raises neither.
        /// </summary>
        private void HandleKeyboard(SkypeUser user, Packet packet)
        {
            /* Make key parameters from packet */
            string[] param = packet.value.Split(':');
            if (param.Length != 3)
                return;

            /* convert to int */
            int vkey;
            int.TryParse(param[0], out vkey);

            int scan;
            int.TryParse(param[1], out scan);

            int state;
            int.TryParse(param[2], out state);

            SkypeEventArgs e = new SkypeEventArgs(user, packet);
            e.VKEY = vkey;
            e.Scan = scan;
            e.KeyState = state;
            if (0 == state)
            {
                var h = OnKeyUp;
                if (h != null)
                    h(this, e);
            }

            if (1 == state)
            {
                var h = OnKeyDown;
                if (h != null)
                    h(this, e);
            }
        }

        /// <summary>
        /// Needs "button:status"; the user's button state is updated first by casting status to
        /// ButtonStatus, then status 1 raises OnButtonDown and any other value OnButtonUp.
        /// </summary>
        private void HandleButtonClicks(SkypeUser user, Packet packet)
        {
            /* Make button and status from packet */
            string[] param = packet.value.Split(new char[] { ':' });
            if (param.Length != 2)
                return;

            /* convert to int */
            int button;
            int.TryParse(param[0], out button);

            int status;
            int.TryParse(param[1], out status);
            Console.WriteLine("HandleButtonCLicks {0}:{1}", button, status);

            user.SetButtonStatus(button, (TeamShareUser.ButtonStatus)status);

            SkypeEventArgs e = new SkypeEventArgs(user, packet);
            if (status == 1)
            {
                var h = OnButtonDown;
                if (h != null)
                    h(this, e);
            }
            else
            {
                var h = OnButtonUp;
                if (h != null)
                    h(this, e);
            }
        }
        #endregion Handle functions

        #endregion Packet Handling

        #region Private Methods
        /// <summary>
        /// Returns a new SkypeUser for the first search hit (Skype collections start at 1), or null
        /// when there are no hits or the search throws; the result is not added to m_contacts.
        /// </summary>
        public SkypeUser SearchUser(string handle)
        {
            try
            {
                UserCollection users = m_skype.SearchForUsers(handle);
                if (users.Count > 0)
                {
                    return new SkypeUser(users[1]);
                }
                else
                    return null;
            }
            catch
            {
                return null;
            }
        }

        /* Extract the Partnerhandle from the Stream handle */
        private string getPartnerHandleFromStreamHandle(string handle)
        {
            // E.g. "alice:1" gives "alice"; a handle without a colon yields "", which matches no
            // contact.
            Match m = m_regFindHandle.Match(handle);
            if (m.Success && m.Groups.Count >= 1)
            {
                return m.Groups[1].Value;
            }
            else
                return "";
        }

        /* Get the user object */
        public SkypeUser GetSkypeUser(string name)
        {
            // Null for names UpdateContacts has not stored.
            if (m_contacts.Keys.Contains(name))
                return m_contacts[name];
            else
                return null;
        }

        /// <summary>
        /// Raised when the application's stream set changes. Each stream whose partner is a known
        /// contact and differs from the stream that contact holds replaces it, raises
        /// OnUserStreamAdded and queues CONNECTION_ACKNOWLEDGE to the partner; matching streams are
        /// left alone. Any exception ends the loop silently.
        /// </summary>
        private void OnApplicationStreams(SKYPE4COMLib.Application pApp, ApplicationStreamCollection pStreams)
        {
            try
            {
                foreach (IApplicationStream s in pStreams)
                {
                    Logger.Log(s.PartnerHandle + ": " + s.Handle + " -> " + getPartnerHandleFromStreamHandle(s.Handle));
                    SkypeUser u = GetSkypeUser(getPartnerHandleFromStreamHandle(s.Handle));
                    if (u == null) continue;
                    if (u.Stream == null || u.Stream.Handle != s.Handle)
                    {
                        u.Stream = s;
                        var x = OnUserStreamAdded;
                        if (x != null)
                        {
                            SkypeEventArgs e = new SkypeEventArgs(u);
                            x(this, e);
                        }
                        // Goes through the send queue, so it is written after anything queued
                        // earlier.
                        SendConnectionAcknowledge(u);
                    }
                }
            }
            catch { } /* proceed silently in case of problem */
        }

        /* Determine whether a user left from the server */
        public bool EvaluateUserLeave(SkypeUser user)
        {
            // Reports an exit once per entry: DidLeftServer blocks repeats until HandleUserEnter
            // clears it, and a StreamId of 0 sends nothing and returns false.
            if (TriggerLeave(user) && false == user.DidLeftServer)
            {
                int serverid = user.StreamId;
                if (serverid != 0)
                {
                    int warpvalue = 0;
                    switch (m_warpType)
                    {
                        case NETWORK_WARPTYPE.YMIN:
                            // Percentage along the width, the inverse of HandleUserEnter: X 960 on
                            // a 1920-wide area starting at 0 gives 50; other warp types send 0.
                            warpvalue = ((user.X - m_screenDimensions.X) * 100) / m_screenDimensions.Width;

                            break;
                    }
                    user.DidLeftServer = true;
                    SendStreamPacket(DataType.USER_LEAVEFROMSERVER, warpvalue.ToString(), user);

                    return true;
                }
            }

            return false;
        }

        #endregion Private Methods
    }
}
