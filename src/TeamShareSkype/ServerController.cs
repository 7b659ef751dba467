#region Using

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Melsarex;
using SKYPE4COMLib;

#endregion Using

namespace TeamShareSkype
{
    /// <summary>
    /// The host's session: its participants, their invitations and answers, the session's start,
    /// stop and topic, and the remote users' cursors in the cursor engine. Everything goes
    /// through ElriLin.Instance.
    /// </summary>
    public class ServerController
    {
        #region private member

        private const string TOPIC_LABEL = "topic";
        private const string INVITATION = "I'd like to invite you to a Particitoo session. Please start Particitoo for Skype to join it.";

        private static ServerController m_instance;

        private readonly ElriLin m_elriLin;
        private readonly ParticitooProperties m_properties;
        private readonly TeamShareWrapper m_teamShare;
        private readonly List<SkypeUser> m_participants = new List<SkypeUser>();
        private Rectangle m_bounds;
        private string m_sessionTopic = "";
        private bool m_sessionRunning;
        private bool m_subscribed;

        #endregion private member

        #region public events

        public event SkypeSessionEvent OnContactListChanged;
        public event SkypeSessionEvent OnUserListChanged;
        public event SkypeSessionEvent OnUserSignin;
        public event SkypeSessionEvent OnUserJoinRequest;
        public event SkypeSessionEvent OnUserStreamAdded;
        public event SkypeSessionEvent OnUserJoinDenied;
        public event SkypeSessionEvent OnUserJoinLeave;
        public event SkypeSessionEvent OnUserJoinAccepted;
        public event SkypeSessionEvent OnUserConnectFailed;
        public event SkypeSessionEvent OnUserLimitReached;
        public event EventHandler OnAttached;
        public event EventHandler OnSessionTopicSet;
        public event EventHandler OnSessionStarted;
        public event EventHandler OnSessionStopped;

        #endregion public events

        #region constructor

        private ServerController(ParticitooProperties properties)
        {
            m_elriLin = ElriLin.Instance;
            m_properties = properties;
            m_teamShare = new TeamShareWrapper();
        }

        /// <summary>
        /// The program's one controller; later calls return the same one.
        /// </summary>
        public static ServerController CreateInstance(ParticitooProperties properties)
        {
            if (m_instance == null)
                m_instance = new ServerController(properties);
            return m_instance;
        }

        #endregion constructor

        #region properties

        public IList<SkypeUser> Participants
        {
            get
            {
                lock (m_participants)
                    return new List<SkypeUser>(m_participants);
            }
        }

        /// <summary>
        /// How many participants the licence allows.
        /// </summary>
        public int RemoteUserLimit { get; set; }

        public bool IsSessionRunning
        {
            get { return m_sessionRunning; }
        }

        public string SessionTopic
        {
            get { return m_sessionTopic; }
        }

        #endregion properties

        #region participants

        public bool IsParticipant(SkypeUser user)
        {
            lock (m_participants)
                return m_participants.Contains(user);
        }

        /// <summary>
        /// ElriLin's available contacts that are not participants.
        /// </summary>
        public IList<SkypeUser> GetAvailableContacts()
        {
            IList<SkypeUser> contacts = m_elriLin.GetAvailableContacts();
            if (contacts == null)
                return null;
            return contacts.Where(u => !IsParticipant(u)).ToList();
        }

        public void AddParticipant(string handle)
        {
            AddParticipant(m_elriLin.GetSkypeUser(handle));
        }

        /// <summary>
        /// Makes the contact a participant and invites it, unless that would pass RemoteUserLimit.
        /// </summary>
        public void AddParticipant(SkypeUser user)
        {
            if (user == null)
                return;
            lock (m_participants)
            {
                if (!m_participants.Contains(user))
                {
                    if (m_participants.Count >= RemoteUserLimit)
                    {
                        if (user.Stream != null)
                            m_elriLin.SendSessionFull(user);
                        Raise(OnUserLimitReached, user);
                        return;
                    }
                    m_participants.Add(user);
                }
            }
            user.IsParticipant = true;
            user.KickedOut = false;
            Raise(OnUserListChanged, user);

            /* Without a stream the join request follows once the stream is there */
            if (user.Stream == null)
                m_elriLin.ConnectUser(user.Partnerhandle);
            else
                m_elriLin.SendJoinRequest(user);
        }

        public void RemoveParticipant(string handle)
        {
            RemoveParticipant(m_elriLin.GetSkypeUser(handle));
        }

        public void RemoveParticipant(SkypeUser user)
        {
            lock (m_participants)
            {
                if (user == null || !m_participants.Remove(user))
                    return;
            }
            if (user.InSession)
                m_elriLin.SendUserRemoveFromSession(user);
            LeaveSession(user);
            user.IsParticipant = false;
            Raise(OnUserListChanged, user);
        }

        /// <summary>
        /// Sends a Skype chat invitation to each participant not yet in the session.
        /// </summary>
        public void SendParticitantInvitation()
        {
            foreach (SkypeUser u in Participants.Where(u => !u.InSession))
                m_elriLin.SendChat(u.Partnerhandle, INVITATION);
        }

        #endregion participants

        #region session

        public void StartSession()
        {
            if (m_sessionRunning)
                return;
            m_teamShare.Start(m_properties.ServerFlags, m_properties.PointerSize);
            m_sessionRunning = true;
            foreach (SkypeUser u in InSession())
                m_elriLin.SendSessionStart(u);
            Raise(OnSessionStarted);
        }

        public void StopSession()
        {
            if (!m_sessionRunning)
                return;
            m_sessionRunning = false;
            foreach (SkypeUser u in InSession())
            {
                m_elriLin.SendSessionStop(u);
                RemoveCursor(u);
            }
            m_teamShare.Stop();
            Raise(OnSessionStopped);
        }

        /// <summary>
        /// Keeps the topic and sends it to those in the session; only a changed topic raises
        /// OnSessionTopicSet.
        /// </summary>
        public void SetSessionTopic(string topic)
        {
            bool changed = topic != m_sessionTopic;
            m_sessionTopic = topic;
            foreach (SkypeUser u in InSession())
                m_elriLin.SendText(u, TOPIC_LABEL, topic);
            if (changed)
                Raise(OnSessionTopicSet);
        }

        /// <summary>
        /// The area the remote cursors move in.
        /// </summary>
        public void SetBoundaries(Rectangle bounds)
        {
            m_bounds = bounds;
            m_elriLin.ScreenDimensions = bounds;
        }

        public void SetLocalUserLabel(string label)
        {
            m_teamShare.SetText(m_teamShare.LocalCursor, label);
        }

        public void SetLocalUserCursorColor(Color color)
        {
            m_teamShare.SetColor(m_teamShare.LocalCursor, color);
        }

        private List<SkypeUser> InSession()
        {
            return Participants.Where(u => u.InSession).ToList();
        }

        private void LeaveSession(SkypeUser user)
        {
            user.InSession = false;
            RemoveCursor(user);
        }

        #endregion session

        #region events

        public void SubscribeEvents()
        {
            if (m_subscribed)
                return;
            m_subscribed = true;
            m_elriLin.OnSkypeAttached += m_elriLin_OnSkypeAttached;
            m_elriLin.OnUserStatusChanged += m_elriLin_OnUserStatusChanged;
            m_elriLin.OnUserStreamAdded += m_elriLin_OnUserStreamAdded;
            m_elriLin.OnApplicationConnect += m_elriLin_OnApplicationConnect;
            m_elriLin.OnUserJoinRequest += m_elriLin_OnUserJoinRequest;
            m_elriLin.OnJoinAcknowledged += m_elriLin_OnJoinAcknowledged;
            m_elriLin.OnJoinDenied += m_elriLin_OnJoinDenied;
            m_elriLin.OnJoinLeave += m_elriLin_OnJoinLeave;
            m_elriLin.OnUserPingReceived += m_elriLin_OnUserPingReceived;
            m_elriLin.OnUserEnter += m_elriLin_OnUserEnter;
            m_elriLin.OnMouseMovedRelative += m_elriLin_OnMouseMovedRelative;
            m_elriLin.OnMouseMovedAbsolute += m_elriLin_OnMouseMovedAbsolute;
            m_elriLin.OnButtonDown += m_elriLin_OnButtonDown;
            m_elriLin.OnButtonUp += m_elriLin_OnButtonUp;
            m_elriLin.OnMouseWheel += m_elriLin_OnMouseWheel;
            m_elriLin.OnKeyDown += m_elriLin_OnKeyDown;
            m_elriLin.OnKeyUp += m_elriLin_OnKeyUp;
            m_elriLin.OnUserLabelChanged += m_elriLin_OnUserLabelChanged;
            m_elriLin.OnUserColorChanged += m_elriLin_OnUserColorChanged;
        }

        public void UnsubscribeEvents()
        {
            m_subscribed = false;
            m_elriLin.OnSkypeAttached -= m_elriLin_OnSkypeAttached;
            m_elriLin.OnUserStatusChanged -= m_elriLin_OnUserStatusChanged;
            m_elriLin.OnUserStreamAdded -= m_elriLin_OnUserStreamAdded;
            m_elriLin.OnApplicationConnect -= m_elriLin_OnApplicationConnect;
            m_elriLin.OnUserJoinRequest -= m_elriLin_OnUserJoinRequest;
            m_elriLin.OnJoinAcknowledged -= m_elriLin_OnJoinAcknowledged;
            m_elriLin.OnJoinDenied -= m_elriLin_OnJoinDenied;
            m_elriLin.OnJoinLeave -= m_elriLin_OnJoinLeave;
            m_elriLin.OnUserPingReceived -= m_elriLin_OnUserPingReceived;
            m_elriLin.OnUserEnter -= m_elriLin_OnUserEnter;
            m_elriLin.OnMouseMovedRelative -= m_elriLin_OnMouseMovedRelative;
            m_elriLin.OnMouseMovedAbsolute -= m_elriLin_OnMouseMovedAbsolute;
            m_elriLin.OnButtonDown -= m_elriLin_OnButtonDown;
            m_elriLin.OnButtonUp -= m_elriLin_OnButtonUp;
            m_elriLin.OnMouseWheel -= m_elriLin_OnMouseWheel;
            m_elriLin.OnKeyDown -= m_elriLin_OnKeyDown;
            m_elriLin.OnKeyUp -= m_elriLin_OnKeyUp;
            m_elriLin.OnUserLabelChanged -= m_elriLin_OnUserLabelChanged;
            m_elriLin.OnUserColorChanged -= m_elriLin_OnUserColorChanged;
        }

        private void Raise(SkypeSessionEvent evt, SkypeUser user = null)
        {
            var h = evt;
            if (h != null) h(this, user == null ? new SkypeEventArgs() : new SkypeEventArgs(user));
        }

        private void Raise(EventHandler evt)
        {
            var h = evt;
            if (h != null) h(this, EventArgs.Empty);
        }

        #endregion events

        #region skype events callbacks

        private void m_elriLin_OnSkypeAttached(object sender, SkypeEventArgs e)
        {
            Raise(OnAttached);
            Raise(OnContactListChanged);
        }

        private void m_elriLin_OnUserStatusChanged(object sender, SkypeEventArgs e)
        {
            Raise(OnContactListChanged, e.SkypeUser);
            if (e.SkypeUser.User.OnlineStatus == TOnlineStatus.olsOnline)
                Raise(OnUserSignin, e.SkypeUser);
        }

        private void m_elriLin_OnUserStreamAdded(object sender, SkypeEventArgs e)
        {
            SkypeUser u = e.SkypeUser;
            if (IsParticipant(u) && !u.InSession && !u.KickedOut)
                m_elriLin.SendJoinRequest(u);
            Raise(OnUserStreamAdded, u);
        }

        /// <summary>
        /// ElriLin reports, with the contact that failed, every contact still marked connecting;
        /// those that have a stream did not fail.
        /// </summary>
        private void m_elriLin_OnApplicationConnect(object sender, SkypeEventArgs e)
        {
            if (!e.Result && IsParticipant(e.SkypeUser) && e.SkypeUser.Stream == null)
                Raise(OnUserConnectFailed, e.SkypeUser);
        }

        private void m_elriLin_OnUserJoinRequest(object sender, SkypeEventArgs e)
        {
            Raise(OnUserJoinRequest, e.SkypeUser);
        }

        private void m_elriLin_OnJoinAcknowledged(object sender, SkypeEventArgs e)
        {
            SkypeUser u = e.SkypeUser;
            if (!IsParticipant(u))
                return;
            u.InSession = true;
            Raise(OnUserJoinAccepted, u);
            if (m_properties.UseLabel)
                m_elriLin.SendUserLabelRequest(u);
            if (m_properties.UseColor)
                m_elriLin.SendUserColorRequest(u);
            if (m_sessionRunning)
                m_elriLin.SendSessionStart(u);
            if (!string.IsNullOrEmpty(m_sessionTopic))
                m_elriLin.SendText(u, TOPIC_LABEL, m_sessionTopic);
            SkypeUser[] list = Participants.ToArray();
            foreach (SkypeUser p in InSession())
                m_elriLin.SendUserList(p, list);
        }

        private void m_elriLin_OnJoinDenied(object sender, SkypeEventArgs e)
        {
            e.SkypeUser.KickedOut = true;
            Raise(OnUserJoinDenied, e.SkypeUser);
        }

        private void m_elriLin_OnJoinLeave(object sender, SkypeEventArgs e)
        {
            SkypeUser u = e.SkypeUser;
            LeaveSession(u);
            lock (m_participants)
                m_participants.Remove(u);
            u.IsParticipant = false;
            Raise(OnUserJoinLeave, u);
        }

        /// <summary>
        /// The participant's PingMachine ends its session when the pongs stop.
        /// </summary>
        private void m_elriLin_OnUserPingReceived(object sender, SkypeEventArgs e)
        {
            if (IsParticipant(e.SkypeUser))
                m_elriLin.SendPong(e.SkypeUser);
        }

        #endregion skype events callbacks

        #region remote input

        /// <summary>
        /// The user's cursor while it is on the host's screen in a running session, else zero.
        /// </summary>
        private IntPtr Cursor(SkypeUser user)
        {
            if (!m_sessionRunning || !user.InSession || user.DidLeftServer)
                return IntPtr.Zero;
            return user.TeamShareHandle;
        }

        private void RemoveCursor(SkypeUser user)
        {
            if (user.TeamShareHandle == IntPtr.Zero)
                return;
            m_teamShare.RemoveCursor(user.TeamShareHandle);
            user.TeamShareHandle = IntPtr.Zero;
        }

        /// <summary>
        /// The user came in at ElriLin's entry point; its cursor is made on its first entry.
        /// </summary>
        private void m_elriLin_OnUserEnter(object sender, SkypeEventArgs e)
        {
            SkypeUser u = e.SkypeUser;
            if (!m_sessionRunning || !u.InSession)
                return;
            if (u.TeamShareHandle == IntPtr.Zero)
            {
                u.TeamShareHandle = m_teamShare.AddCursor();
                if (m_properties.UseLabel)
                    m_teamShare.SetText(u.TeamShareHandle, u.Label);
                if (m_properties.UseColor)
                    m_teamShare.SetColor(u.TeamShareHandle, u.Color);
            }
            m_teamShare.SetPosition(u.TeamShareHandle, u.X, u.Y);
        }

        /// <summary>
        /// Moves the cursor inside the boundaries. A move past the bottom edge is let through for
        /// ElriLin to send the user back; the cursor is then hidden.
        /// </summary>
        private void m_elriLin_OnMouseMovedRelative(object sender, SkypeEventArgs e)
        {
            SkypeUser u = e.SkypeUser;
            IntPtr h = Cursor(u);
            if (h == IntPtr.Zero)
                return;
            u.X = Math.Min(Math.Max(u.X + u.DX, m_bounds.Left), m_bounds.Right - 1);
            u.Y = Math.Max(u.Y + u.DY, m_bounds.Top);
            if (m_elriLin.EvaluateUserLeave(u))
            {
                m_teamShare.Hide(h);
                return;
            }
            u.Y = Math.Min(u.Y, m_bounds.Bottom - 1);
            m_teamShare.SetPosition(h, u.X, u.Y);
        }

        private void m_elriLin_OnMouseMovedAbsolute(object sender, SkypeEventArgs e)
        {
            IntPtr h = Cursor(e.SkypeUser);
            if (h != IntPtr.Zero)
                m_teamShare.SetPosition(h, e.SkypeUser.X, e.SkypeUser.Y);
        }

        private void HandleButton(SkypeEventArgs e, bool down)
        {
            IntPtr h = Cursor(e.SkypeUser);
            int button;
            if (h != IntPtr.Zero && int.TryParse(e.Packet.value.Split(':')[0], out button))
                m_teamShare.SetButton(h, button, down);
        }

        private void m_elriLin_OnButtonDown(object sender, SkypeEventArgs e)
        {
            HandleButton(e, true);
        }

        private void m_elriLin_OnButtonUp(object sender, SkypeEventArgs e)
        {
            HandleButton(e, false);
        }

        private void m_elriLin_OnMouseWheel(object sender, SkypeMouseWheelArgs e)
        {
            IntPtr h = Cursor(e.SkypeUser);
            if (h != IntPtr.Zero)
                m_teamShare.Wheel(h, e.WheelDelta);
        }

        private void m_elriLin_OnKeyDown(object sender, SkypeEventArgs e)
        {
            IntPtr h = Cursor(e.SkypeUser);
            if (h != IntPtr.Zero)
                m_teamShare.Key(h, e.VKEY, e.Scan, true);
        }

        private void m_elriLin_OnKeyUp(object sender, SkypeEventArgs e)
        {
            IntPtr h = Cursor(e.SkypeUser);
            if (h != IntPtr.Zero)
                m_teamShare.Key(h, e.VKEY, e.Scan, false);
        }

        private void m_elriLin_OnUserLabelChanged(object sender, SkypeEventArgs e)
        {
            if (m_properties.UseLabel && e.SkypeUser.TeamShareHandle != IntPtr.Zero)
                m_teamShare.SetText(e.SkypeUser.TeamShareHandle, e.SkypeUser.Label);
        }

        private void m_elriLin_OnUserColorChanged(object sender, SkypeEventArgs e)
        {
            if (m_properties.UseColor && e.SkypeUser.TeamShareHandle != IntPtr.Zero)
                m_teamShare.SetColor(e.SkypeUser.TeamShareHandle, e.SkypeUser.Color);
        }

        #endregion remote input
    }
}
