using System;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using Melsarex;
using Melsarex.Common;
using Xunit;

namespace Melsarex.Tests
{
    /// <summary>
    /// The participant's ClientController, with a stand-in host contact at the other end of the
    /// stream and input delivered through the user32 stand-in.
    /// </summary>
    public class ClientControllerTests : IDisposable
    {
        #region user32 stand-in
        private const int WH_KEYBOARD_LL = 13, WH_MOUSE_LL = 14;
        private const int WM_KEYDOWN = 0x0100, WM_MOUSEMOVE = 0x0200, WM_LBUTTONDOWN = 0x0201;

        private struct MouseInput { public Point Pt; public int MouseData, Flags, Time; public IntPtr Extra; }

        private struct KeyInput { public int VKey, Scan, Flags, Time; public IntPtr Extra; }

        [DllImport("user32.dll")]
        private static extern IntPtr DeliverHookInput(int idHook, IntPtr wParam, ref MouseInput input);

        [DllImport("user32.dll")]
        private static extern IntPtr DeliverHookInput(int idHook, IntPtr wParam, ref KeyInput input);

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out Point pt);

        /// <summary>
        /// True when the hook swallowed the input.
        /// </summary>
        private static bool Mouse(int message, int x, int y)
        {
            var input = new MouseInput { Pt = new Point(x, y) };
            return DeliverHookInput(WH_MOUSE_LL, (IntPtr)message, ref input) != IntPtr.Zero;
        }

        private static bool Key(int vkey, int scan)
        {
            var input = new KeyInput { VKey = vkey, Scan = scan };
            return DeliverHookInput(WH_KEYBOARD_LL, (IntPtr)WM_KEYDOWN, ref input) != IntPtr.Zero;
        }

        private static Point Cursor()
        {
            Point p;
            GetCursorPos(out p);
            return p;
        }
        #endregion

        private readonly Contact m_host;
        private readonly ClientController m_client;

        public ClientControllerTests()
        {
            m_host = SkypeWorld.AddContact().Connect();
            m_client = Client();
            m_client.AppScreenDimensions = new Rectangle(0, 0, 1280, 1024);
            m_client.SubscribeEvents();
        }

        /// <summary>
        /// Compiled only when called, after SkypeWorld is up: ClientController's start must take
        /// SkypeWorld's ElriLin.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ClientController Client()
        {
            return ClientController.Instance;
        }

        public void Dispose()
        {
            m_client.StopHooking();
            Raised(h => m_client.OnSessionStop += h, h => m_client.OnSessionStop -= h, () => m_host.Send(DataType.SESSION_STOP));
            m_client.UnSubscribeEvents();
            m_host.Dispose();
        }

        /// <summary>
        /// Does act and waits for the event that add joins; its arguments, or null.
        /// </summary>
        private static SkypeEventArgs Raised(Action<SkypeEventHandler> add, Action<SkypeEventHandler> remove, Action act)
        {
            SkypeEventArgs raised = null;
            var done = new ManualResetEvent(false);
            SkypeEventHandler h = (s, e) => { raised = e; done.Set(); };
            add(h);
            try
            {
                act();
                done.WaitOne(5000);
            }
            finally
            {
                remove(h);
            }
            return raised;
        }

        /// <summary>
        /// The host asks the user to join, the user accepts, the host starts the session.
        /// </summary>
        private SkypeUser Join()
        {
            var request = Raised(h => m_client.OnUserJoinRequest += h, h => m_client.OnUserJoinRequest -= h, () => m_host.Send(DataType.REQUEST_JOIN));
            m_client.SendJoinAcknowledged(request.SkypeUser);
            Assert.NotNull(Raised(h => m_client.OnSessionStart += h, h => m_client.OnSessionStart -= h, () => m_host.Send(DataType.SESSION_START)));
            return request.SkypeUser;
        }

        [Fact]
        public void TheHostsJoinRequestIsRaisedAndAcknowledged()
        {
            var request = Raised(h => m_client.OnUserJoinRequest += h, h => m_client.OnUserJoinRequest -= h, () => m_host.Send(DataType.REQUEST_JOIN));
            Assert.Equal(m_host.Handle, request.SkypeUser.Partnerhandle);
            m_client.SendJoinAcknowledged(request.SkypeUser);
            Assert.Equal("", m_host.Expect(DataType.JOIN_ACKNOWLEDGED));
        }

        [Fact]
        public void InputAboveTheTopEdgeGoesToTheHostUntilEsc()
        {
            Join();
            m_client.StartHooking();
            Assert.False(Mouse(WM_MOUSEMOVE, 640, 5));
            Assert.True(Mouse(WM_MOUSEMOVE, 640, -3));
            Assert.Equal("1:50", m_host.Expect(DataType.USER_ENTER));

            // the cursor is held at the reference point; a move there ends the first high deltas' discarding
            Point p = Cursor();
            Assert.True(Mouse(WM_MOUSEMOVE, p.X, p.Y));
            Assert.True(Mouse(WM_MOUSEMOVE, p.X + 12, p.Y - 7));
            Assert.Equal("12,-7", m_host.Expect(DataType.MOUSE_MOVE_REL));
            Assert.Equal(p, Cursor());
            Assert.True(Mouse(WM_LBUTTONDOWN, p.X, p.Y));
            Assert.Equal("0:1", m_host.Expect(DataType.BUTTON_CLICK));
            Assert.True(Key(65, 30));
            Assert.Equal("65:30:1", m_host.Expect(DataType.KEYBOARD));

            Assert.False(Key(27, 1));
            Assert.False(Key(65, 30));
            Assert.False(Mouse(WM_MOUSEMOVE, 700, 500));
            Assert.Equal(new Point(700, 500), Cursor());
        }

        [Fact]
        public void TheHostSendingTheUserBackPutsTheCursorAtTheExitPoint()
        {
            Join();
            m_client.StartHooking();
            Mouse(WM_MOUSEMOVE, 640, -3);
            Assert.NotNull(m_host.Expect(DataType.USER_ENTER));

            var left = new ManualResetEvent(false);
            ClientController.UserLeftRemote_EventHandler h = (s, e) => left.Set();
            m_client.OnUserLeftRemote += h;
            m_host.Send(DataType.USER_LEAVEFROMSERVER, "25");
            Assert.True(left.WaitOne(5000));
            m_client.OnUserLeftRemote -= h;
            Assert.Equal(new Point(320, 10), Cursor());
            Assert.False(Mouse(WM_MOUSEMOVE, 320, 12));
        }

        [Fact]
        public void SessionStopIsRaisedAndInputStaysLocal()
        {
            var host = Join();
            var stop = Raised(h => m_client.OnSessionStop += h, h => m_client.OnSessionStop -= h, () => m_host.Send(DataType.SESSION_STOP));
            Assert.Same(host, stop.SkypeUser);
            SkypeWorld.WaitFor(() => !host.IsConnected); /* the controller ends the session after raising the event */
            m_client.StartHooking();
            Assert.False(Mouse(WM_MOUSEMOVE, 640, -3));
            Assert.Null(m_host.Expect(DataType.USER_ENTER, 300));
        }

        [Fact]
        public void AHostThatStopsAnsweringPingsEndsTheSession()
        {
            Join();
            var stop = Raised(h => m_client.OnSessionStop += h, h => m_client.OnSessionStop -= h, () =>
            {
                Assert.Equal("", m_host.Expect(DataType.PING));
                m_host.Send(DataType.PONG);
                Assert.Equal("", m_host.Expect(DataType.PING));
            });
            Assert.Equal(m_host.Handle, stop.SkypeUser.Partnerhandle);
        }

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
