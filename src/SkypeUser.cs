/*
 * Wraps a user COM object with session flags, a property bag and the application stream used for
 * that user. Status combines the local flags, which are checked first, with the live online
 * status.
 */
using System.Collections.Generic;
using System;
using System.Drawing;
using Melsarex.TeamShare;
using SKYPE4COMLib;

namespace Melsarex
{
    public class SkypeUser : TeamShareUser
    {
        private string partnerhandle;

        private Dictionary<string, object> properties;

        public Image Avatar { get; set; }

        private bool m_isconnected;
        public bool IsParticipant { get; set; }
        public bool InSession { get; set; }
        public bool KickedOut { get; set; }
        public bool IsConnecting { get; set; }
        public bool PingReplied { get; set; }
        public bool PingSent { get; set; }

        /// <summary>
        /// The setter tests the previous value. IsConnecting is cleared only when the user was
        /// already connected before this assignment, so the first switch to true leaves
        /// IsConnecting as it was.
        /// </summary>
        public bool IsConnected
        {
            get { return m_isconnected; }
            set
            {
                if (m_isconnected == true)
                    IsConnecting = false;
                m_isconnected = value;
            }
        }

        public IntPtr TeamShareHandle { get; set; }

        /// <summary>
        /// Sets defaults through the override: an empty partner handle, LastSeen set to now and
        /// StreamId 1. The constructor then replaces the partner handle with the user's handle.
        /// </summary>
        protected override void init()
        {
            base.init();
            partnerhandle = "";
            LastSeen = System.DateTime.Now;
            StreamId = 1;
        }

        private IApplicationStream m_stream;
        public IApplicationStream Stream
        {
            get { return m_stream; }
            set 
            {
                m_stream = value;
            }
        }

        private TOnlineStatus m_oldStatus;

        /// <summary>
        /// Checks in priority order. No user gives Unknown, and InSession wins over any participant
        /// flag. A participant is InvitationRefused if kicked out, InvitationSend while connecting
        /// or connected, and otherwise TSDisconnected.
        /// </summary>
        public SkypeUserStatus Status
        {
            get
            {
                if (user == null)
                    return SkypeUserStatus.Unknown;
                if (InSession == true)
                    return SkypeUserStatus.InSession;

                if (IsParticipant == true)
                {
                    if (KickedOut == true)
                        return SkypeUserStatus.InvitationRefused;
                    if (IsConnecting == true)
                        return SkypeUserStatus.InvitationSend;
                    if (IsConnected == true)
                        return SkypeUserStatus.InvitationSend;
                    return SkypeUserStatus.TSDisconnected;
                }
                try
                {
                    // Shifts by one into the display enum, e.g. olsAway 2 becomes 3, Away. An
                    // exception while reading the COM property falls back to Unknown.
                    return (SkypeUserStatus)((int)user.OnlineStatus + 1);
                }
                catch (Exception)
                {
                    return SkypeUserStatus.Unknown;
                }
            }
        }

        /// <summary>
        /// Reading has a side effect: it stores the current status, so two reads in a row give true
        /// then false unless the status changed in between.
        /// </summary>
        public bool IsStatusChanged
        {
            get
            {
                bool ret = (m_oldStatus != User.OnlineStatus);
                m_oldStatus = User.OnlineStatus;
                return ret;
            }
        }

        public DateTime LastSeen { get; set; }

        private IUser user;
        public IUser User
        {
            get { return user; }
        }

        public string FullName
        {
            get
            {
                try
                {
                    // A non-empty FakeName takes precedence, and any exception while reading the
                    // COM name yields null.
                    if (string.IsNullOrEmpty(FakeName) == false)
                        return FakeName;
                    return user.FullName;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public string FakeName { get; set; }

        /// <summary>
        /// Missing keys read as null, so a stored null and an absent key look the same; the setter
        /// adds or replaces.
        /// </summary>
        public object this[string key]
        {
            get
            {
                if (properties.ContainsKey(key) == true)
                    return properties[key];
                return null;
            }
            set
            {
                properties[key] = value;
            }
        }

        public string Partnerhandle
        {
            get
            {
                return partnerhandle;
            }
        }

        public int StreamId { get; set; }

        public SkypeUser(IUser user)
        {
            init();
            this.user = user;
            InSession = false;
            this.partnerhandle = user.Handle;
            // Baseline for IsStatusChanged, so its first read compares against the status at
            // construction.
            m_oldStatus = user.OnlineStatus;
            properties = new Dictionary<string, object>();
        }
    }

}
