/*
 * Holds the data objects passed with events. Packet pairs a DataType with a string payload and
 * stamps its creation time. The event argument classes wrap a SkypeUser with an optional Packet
 * and event-specific values. Values given to a constructor are read-only afterwards, while the
 * key, result and list properties of SkypeEventArgs stay settable.
 */
using System;
using SKYPE4COMLib;

namespace Melsarex
{
    #region ElriLin SDK EventArgs

    public class Packet
    {
        public DataType datatype;
        public string value;
        public DateTime DateTime;
        public String Handle;
        public int StreamId;

        /// <summary>
        /// Only the type, payload and timestamp are set here; Handle stays null and StreamId 0
        /// until the caller assigns them.
        /// </summary>
        public Packet(DataType opcode, string value)
        {
            datatype = opcode;
            this.value = value;
            // Local clock time at construction, so it records when the object was built rather
            // than when it is sent or handled.
            DateTime = System.DateTime.Now;
        }
    }

    public class StreamPacket
    {
        public DataType Type;
        public string Command;
        public SkypeUser User;
    }

    public class InfoText
    {        	
        public InfoText(string label, string text)
        {
            this.Label = label;
            this.Text = text;
        }
        
        public String Label { get; private set; }
        
        public String Text { get; private set; }
    }

    public class SkypeEventArgs : EventArgs
    {

        public TSAttachmentStatus AttachmentStatus { get; set; }
        public int VKEY { get; set; }
        public int Scan { get; set; }
        public int KeyState { get; set; }
        public bool Result { get; set; }
        public InfoText InfoText { get; set; }
        public SkypeUser[] UserList { get; set; }
        
        private SkypeUser user;
        public SkypeUser SkypeUser
        {
            get { return user; }
        }

        private Packet packet;
        public Packet Packet
        {
            get { return packet; }
        }

        /// <summary>
        /// Leaves the packet null and AttachmentStatus at the enum default 0, which is
        /// TSAttachSuccess, not TSAttachUnknown.
        /// </summary>
        public SkypeEventArgs()
        {
            user = null;
            VKEY = Scan = KeyState = 0;
            Result = false;
        }

        /// <summary>
        /// Packet stays null here, so handlers for events built this way get null from Packet.
        /// </summary>
        public SkypeEventArgs(SkypeUser user)
        {
            this.user = user;
            VKEY = Scan = KeyState = 0;
        }

        public SkypeEventArgs(SkypeUser user, Packet packet)
        {
            this.user = user;
            this.packet = packet;
            VKEY = Scan = KeyState = 0;
        }
    }


    public class LeaveEventArgs : EventArgs
    {
        private SkypeUser user;
        public SkypeUser SkypeUser
        {
            get { return user; }
        }
        private Packet packet;
        public Packet Packet
        {
            get { return packet; }
        }
        private int relativeEntry;
        public int RelativeEntry
        {
            get { return relativeEntry;}
        }
        /// <summary>
        /// relativeEntry is stored as given, with no range check.
        /// </summary>
        public LeaveEventArgs(SkypeUser user, Packet packet, int relativeEntry)
        {
            this.user = user;
            this.packet = packet;
            this.relativeEntry = relativeEntry;
        }
    }

    public class PluginMenuEventArgs : EventArgs
    {
        public string MenuId { get; private set;  }
        public PluginMenuEventArgs(string id)
        {
            MenuId = id;
        }
    }

    public class SkypeMouseWheelArgs : EventArgs
    {
        private SkypeUser user;
        private Packet packet;
        private int wheelDelta;
        /// <summary>
        /// The delta is stored unchanged; its sign and scale are left to the handler.
        /// </summary>
        public SkypeMouseWheelArgs(SkypeUser user, Packet packet, int wheelDelta)
        {
            this.user = user;
            this.packet = packet;
            this.wheelDelta = wheelDelta;
        }

        public SkypeUser SkypeUser
        {
            get { return user; }
        }

        public Packet Packet
        {
            get { return packet; }
        }

        public int WheelDelta
        {
            get { return wheelDelta; }
        }
    }

    #endregion
}
