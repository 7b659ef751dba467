using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Melsarex.Tests
{
    public class PacketTests
    {
        [Fact]
        public void TeamsharePacketsCrossASocketPair()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using (var a = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                a.Connect((IPEndPoint)listener.LocalEndpoint);
                using (var b = listener.AcceptSocket())
                {
                    int type, x, y, z;
                    Assert.True(Teamshare.Packet.Send(a, 210, 1, -2, 3));
                    Assert.True(Teamshare.Packet.Receive(b, out type, out x, out y, out z));
                    Assert.Equal(new[] { 210, 1, -2, 3 }, new[] { type, x, y, z });

                    a.Send(new byte[] { 1, 2, 3 });
                    Assert.False(Teamshare.Packet.Receive(b, out type, out x, out y, out z));
                }
            }
            listener.Stop();
        }
    }
}
