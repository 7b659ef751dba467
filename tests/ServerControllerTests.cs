using System;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Melsarex;
using TeamShareSkype;
using Xunit;

namespace Melsarex.Tests
{
    public class ServerControllerTests : IDisposable
    {
        private static readonly ServerController Controller = Create();

        private static ServerController Create()
        {
            GC.KeepAlive(SkypeWorld.ElriLin); /* ElriLin first, as at the program's start */
            return ServerController.CreateInstance(new ParticitooProperties());
        }

        public ServerControllerTests()
        {
            Controller.SubscribeEvents();
            Controller.RemoteUserLimit = 10;
            Controller.SetBoundaries(Screen.PrimaryScreen.Bounds);
            Controller.SetSessionTopic("");
        }

        public void Dispose()
        {
            Controller.StopSession();
            foreach (var u in Controller.Participants)
                Controller.RemoveParticipant(u);
        }

        /// <summary>
        /// The args of the event that <paramref name="act"/> raises, or null after five seconds.
        /// </summary>
        private static SkypeEventArgs Raised(Action<SkypeSessionEvent> add, Action<SkypeSessionEvent> remove, Action act)
        {
            SkypeEventArgs args = null;
            var done = new ManualResetEvent(false);
            SkypeSessionEvent h = (s, e) => { args = e; done.Set(); };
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
            return args;
        }

        private static void Invite(Contact contact)
        {
            Controller.AddParticipant(contact.Handle);
            Assert.NotNull(contact.Expect(DataType.REQUEST_JOIN));
        }

        private static void Join(Contact contact)
        {
            Invite(contact);
            var accepted = Raised(h => Controller.OnUserJoinAccepted += h, h => Controller.OnUserJoinAccepted -= h,
                () => contact.Send(DataType.JOIN_ACKNOWLEDGED));
            Assert.Same(contact.User, accepted.SkypeUser);
        }

        [Fact]
        public void InvitedContactThatAcknowledgesIsInTheSession()
        {
            using (var alice = SkypeWorld.AddContact())
            {
                Join(alice);
                Assert.True(Controller.IsParticipant(alice.User));
                Assert.Equal(SkypeUserStatus.InSession, alice.User.Status);
                Assert.DoesNotContain(alice.User, Controller.GetAvailableContacts());
            }
        }

        [Fact]
        public void InvitedContactThatDeniesIsRefused()
        {
            using (var alice = SkypeWorld.AddContact())
            {
                Invite(alice);
                var denied = Raised(h => Controller.OnUserJoinDenied += h, h => Controller.OnUserJoinDenied -= h,
                    () => alice.Send(DataType.JOIN_DENIED));
                Assert.Same(alice.User, denied.SkypeUser);
                Assert.Equal(SkypeUserStatus.InvitationRefused, alice.User.Status);
            }
        }

        [Fact]
        public void ContactPastTheLimitIsNotAdded()
        {
            using (var alice = SkypeWorld.AddContact())
            using (var bob = SkypeWorld.AddContact().Connect())
            {
                Controller.RemoteUserLimit = 1;
                Invite(alice);
                var full = Raised(h => Controller.OnUserLimitReached += h, h => Controller.OnUserLimitReached -= h,
                    () => Controller.AddParticipant(bob.Handle));
                Assert.Same(bob.User, full.SkypeUser);
                Assert.False(Controller.IsParticipant(bob.User));
                Assert.NotNull(bob.Expect(DataType.SESSION_FULL));
            }
        }

        [Fact]
        public void RunningSessionReachesThoseInIt()
        {
            using (var alice = SkypeWorld.AddContact())
            {
                Join(alice);
                Controller.StartSession();
                Assert.True(Controller.IsSessionRunning);
                Assert.NotNull(alice.Expect(DataType.SESSION_START));

                // the same topic again is re-sent, but raises no second OnSessionTopicSet
                int topics = 0;
                EventHandler counted = (s, e) => topics++;
                Controller.OnSessionTopicSet += counted;
                Controller.SetSessionTopic("Plans");
                Controller.SetSessionTopic("Plans");
                Controller.OnSessionTopicSet -= counted;
                Assert.Equal("topic:Plans", alice.Expect(DataType.TEXT));
                Assert.Equal("topic:Plans", alice.Expect(DataType.TEXT));
                Assert.Equal(1, topics);

                alice.Send(DataType.PING);
                Assert.NotNull(alice.Expect(DataType.PONG));
            }
        }

        [Fact]
        public void ContactJoiningARunningSessionGetsItsTopic()
        {
            using (var alice = SkypeWorld.AddContact())
            {
                Controller.StartSession();
                Controller.SetSessionTopic("Later joiners");
                Join(alice);
                Assert.NotNull(alice.Expect(DataType.SESSION_START));
                Assert.Equal("topic:Later joiners", alice.Expect(DataType.TEXT));
            }
        }

        [Fact]
        public void RemovedParticipantIsToldAndKeepsItsStream()
        {
            using (var alice = SkypeWorld.AddContact())
            {
                Join(alice);
                bool lost = false;
                SkypeEventHandler h = (s, e) => lost |= e.SkypeUser == alice.User;
                SkypeWorld.ElriLin.OnStreamDisconnected += h;
                Controller.RemoveParticipant(alice.User);
                Assert.NotNull(alice.Expect(DataType.USER_REMOVE_FROM_SESSION));
                SkypeWorld.WaitFor(() => lost, 1000);
                SkypeWorld.ElriLin.OnStreamDisconnected -= h;
                Assert.False(lost);
                Assert.False(Controller.IsParticipant(alice.User));
            }
        }

        [Fact]
        public void RemoteCursorMovesAndLeavesPastTheBottomEdge()
        {
            using (var alice = SkypeWorld.AddContact())
            {
                Join(alice);
                Controller.StartSession();
                var user = alice.User;
                alice.Send(DataType.USER_ENTER, "1:25");
                alice.Send(DataType.MOUSE_MOVE_REL, "10,-100");
                SkypeWorld.WaitFor(() => user.Y == 923);
                Assert.Equal(new Point(330, 923), new Point(user.X, user.Y));
                Assert.NotEqual(IntPtr.Zero, user.TeamShareHandle);

                alice.Send(DataType.MOUSE_MOVE_REL, "0,200");
                Assert.Equal("25", alice.Expect(DataType.USER_LEAVEFROMSERVER));
            }
        }

        [Fact]
        public void FailedConnectionIsReported()
        {
            using (var carol = SkypeWorld.AddContact(withApplication: false))
            {
                var failed = Raised(h => Controller.OnUserConnectFailed += h, h => Controller.OnUserConnectFailed -= h,
                    () => Controller.AddParticipant(carol.Handle));
                Assert.Same(carol.User, failed.SkypeUser);
            }
        }
    }
}
