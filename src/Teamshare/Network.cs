using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Melsarex.Common;

namespace Melsarex.Teamshare
{
    /// <summary>
    /// The program's socket connections to other machines, by id (IdManager gives the ids).
    /// </summary>
    public class Network
    {
        /// <summary>
        /// A connection failed: the id of that connection.
        /// </summary>
        public class ConnectionErrorEventArgs : EventArgs
        {
            public ConnectionErrorEventArgs(int id)
            {
                Id = id;
            }

            public int Id { get; private set; }
        }

        private static readonly Network instance = new Network();

        private readonly Dictionary<int, Socket> m_connections = new Dictionary<int, Socket>();

        private Network()
        {
        }

        public static Network Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Sends one USER_LEAVE packet on the connection with that id; nothing where there is none.
        /// </summary>
        public void SendUserLeave(int id)
        {
            Socket socket;
            if (m_connections.TryGetValue(id, out socket))
                Packet.Send(socket, (int)EkitEnumerations.NETWORK_PACKET.USER_LEAVE, 0, 0, 0);
        }
    }
}
