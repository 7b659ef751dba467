using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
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

                    // A message split over two segments is read whole.
                    byte[] split = new[] { 7, 8, 9, 10 }.SelectMany(BitConverter.GetBytes).ToArray();
                    a.Send(split, 0, 3, SocketFlags.None);
                    var rest = Task.Run(() => { Thread.Sleep(200); a.Send(split, 3, 13, SocketFlags.None); });
                    Assert.True(Teamshare.Packet.Receive(b, out type, out x, out y, out z));
                    Assert.Equal(new[] { 7, 8, 9, 10 }, new[] { type, x, y, z });
                    rest.Wait();

                    // The connection closed in the middle of a message.
                    a.Send(new byte[] { 1, 2, 3 });
                    a.Shutdown(SocketShutdown.Send);
                    Assert.False(Teamshare.Packet.Receive(b, out type, out x, out y, out z));
                }
            }
            listener.Stop();
        }
    }
}
