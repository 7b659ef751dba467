using System;
using System.Net.Sockets;

namespace Melsarex.Teamshare
{
// The Melsarex.Teamshare defines data message buffers between computers
// Each message buffer holds 16 bytes.
// The first 4 bytes form an integer type that tells the type of message being sent
// The other 12 bytes are typically used to send numbers about the actual message such as mouse coordinates.

    public static class Packet
    {

        /// <summary>
        /// Fixed codes for handshake replies. Both ends must use the same numbers.
        /// </summary>
        public enum HandShakeEnums { CLIENT_REPLY = 4321, SERVER_REPLY = 1234 };
   

		// Some helper functions in handling small messages as defined above
		public static bool Send(System.Net.Sockets.Socket socket, int type, int A, int B, int C)
		{
			int count = 0;
			// Layout is type, A, B, C as four 4-byte integers in BitConverter byte order, 16 bytes
			// in total.
			byte[] buffer = new byte[16];
			byte[] h;

			h = BitConverter.GetBytes(type);
			foreach (byte b in h)
				buffer[count++] = b;

			h = BitConverter.GetBytes(A);
			foreach (byte b in h)
				buffer[count++] = b;

			h = BitConverter.GetBytes(B);
			foreach (byte b in h)
				buffer[count++] = b;

			h = BitConverter.GetBytes(C);
			foreach (byte b in h)
				buffer[count++] = b;

			try
			{
				// A partial send counts as a failure.
				if (socket.Send(buffer) != buffer.Length)
					return (false);
			}
			catch (System.Net.Sockets.SocketException)
			{
				return false;
			}
			return true;
		}

		// Some helper functions in handling small messages as defined above
		public static bool Receive(System.Net.Sockets.Socket socket, out int type, out int codeA, out int codeB, out int codeC)
		{
			byte[] buffer = new byte[16];
			int received = 0;

			// Outputs are zeroed first so they are defined even when false is returned.
			type = codeA = codeB = codeC = 0;
			try
			{
				// Reads until the 16 bytes are in; a message split across reads is put together,
				// and a connection closed before its end returns false.
				int n;
				do
				{
					n = socket.Receive(buffer, received, buffer.Length - received, System.Net.Sockets.SocketFlags.None);
					received += n;
				}
				while (n > 0 && received < buffer.Length);
			}
			catch (System.Exception)
			{
				return (false);
			}

			if (received < buffer.Length)
			{
				return false;
			}

			type = BitConverter.ToInt32(buffer, 0);
			codeA = BitConverter.ToInt32(buffer, 4);
			codeB = BitConverter.ToInt32(buffer, 8);
			codeC = BitConverter.ToInt32(buffer, 12);

			return true;
		}

    }
}
