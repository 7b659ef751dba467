using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using Melsarex;
using Melsarex.Common;
using Xunit;
using static Melsarex.Tests.Input;

namespace Melsarex.Tests
{
    /// <summary>
    /// The participant's ClientController, with a stand-in host contact at the other end of the
    /// stream and input delivered through the user32 stand-in.
    /// </summary>
    public class ClientControllerTests : IDisposable
    {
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
            Settle();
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
        /// ClientController takes a session as started or stopped after its event's handlers ran:
        /// a later packet's event, handled in order on the same queue, tells it has.
        /// </summary>
        private void Settle()
        {
            Assert.NotNull(Raised(h => m_client.OnSessionTopic += h, h => m_client.OnSessionTopic -= h, () => m_host.Send(DataType.TEXT, "topic:t")));
        }

        /// <summary>
        /// The host asks the user to join, the user accepts, the host starts the session.
        /// </summary>
        private SkypeUser Join()
        {
            var request = Raised(h => m_client.OnUserJoinRequest += h, h => m_client.OnUserJoinRequest -= h, () => m_host.Send(DataType.REQUEST_JOIN));
            m_client.SendJoinAcknowledged(request.SkypeUser);
            Assert.NotNull(Raised(h => m_client.OnSessionStart += h, h => m_client.OnSessionStart -= h, () => m_host.Send(DataType.SESSION_START)));
            Settle();
            return request.SkypeUser;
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
        public void SessionStopOnTheHostsScreenGivesTheInputBack()
        {
            var host = Join();
            m_client.StartHooking();
            Assert.True(Mouse(WM_MOUSEMOVE, 640, -3));
            Assert.NotNull(m_host.Expect(DataType.USER_ENTER));
            var stop = Raised(h => m_client.OnSessionStop += h, h => m_client.OnSessionStop -= h, () => m_host.Send(DataType.SESSION_STOP));
            Assert.Same(host, stop.SkypeUser);
            Settle();
            Assert.False(Key(65, 30));
            Assert.Null(m_host.Expect(DataType.KEYBOARD, 300));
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
    }
}
