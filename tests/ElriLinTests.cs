using System.IO;
using System.Linq;
using System.Threading;
using Melsarex;
using SKYPE4COMLib;
using Xunit;

namespace Melsarex.Tests
{
    public class ElriLinTests
    {
        private static ElriLin ElriLin
        {
            get { return SkypeWorld.ElriLin; }
        }

        [Fact]
        public void AttachingListsOnlineContactsOnly()
        {
            using (var alice = SkypeWorld.AddContact())
            {
                Assert.Equal(TSAttachmentStatus.TSAttachSuccess, SkypeWorld.Attached.AttachmentStatus);
                var handles = ElriLin.GetAvailableContacts().Select(u => u.Partnerhandle).ToList();
                Assert.Contains(alice.Handle, handles);
                Assert.DoesNotContain("offlinebob", handles);
                Assert.DoesNotContain("echo123", handles);
            }
        }

        [Fact]
        public void PacketsTravelBothWays()
        {
            // Someone not among the contacts opens a stream first and sends on it.
            string profile = Path.Combine(SkypeWorld.Folder, "stranger.profile");
            File.WriteAllText(profile, "stranger;Stranger\nhost;Host User;Online\n");
            using (var stranger = new Contact("stranger", new Skype(profile), true))
            using (var alice = SkypeWorld.AddContact())
            {
                stranger.Skype[SkypeWorld.AppName].Connect("host");
                SkypeWorld.WaitFor(() => stranger.Stream != null);
                stranger.Send(DataType.TEXT, "topic:z");
                ElriLin.ConnectUser(alice.Handle);
                Assert.NotNull(alice.Expect(DataType.CONNECTION_ACKNOWLEDGE));

                ElriLin.SendText(alice.User, "topic", "a:b");
                Assert.Equal("topic:a:b", alice.Expect(DataType.TEXT));

                SkypeEventArgs moved = null, down = null, up = null, text = null, list = null;
                var done = new AutoResetEvent(false);
                MouseEventHandler onMove = (s, e) => { moved = e; done.Set(); };
                KeyBoardEventHandler onDown = (s, e) => { down = e; done.Set(); };
                KeyBoardEventHandler onUp = (s, e) => { up = e; done.Set(); };
                SkypeEventHandler onText = (s, e) => { text = e; done.Set(); };
                SkypeEventHandler onList = (s, e) => { list = e; done.Set(); };
                ElriLin.OnMouseMovedRelative += onMove;
                ElriLin.OnKeyDown += onDown;
                ElriLin.OnKeyUp += onUp;
                ElriLin.OnTextReceived += onText;
                ElriLin.OnUserListReceived += onList;
                try
                {
                    alice.Send(DataType.MOUSE_MOVE_REL, "7");
                    alice.Send(DataType.KEYBOARD, "65:30");
                    alice.Send(DataType.MOUSE_MOVE_REL, "5,-3");
                    Assert.True(done.WaitOne(5000));
                    Assert.Equal(5, moved.SkypeUser.DX);
                    Assert.Equal(-3, moved.SkypeUser.DY);
                    Assert.Null(down);

                    alice.Send(DataType.KEYBOARD, "65:30:1");
                    Assert.True(done.WaitOne(5000));
                    Assert.Equal(65, down.VKEY);
                    Assert.Null(up);
                    alice.Send(DataType.KEYBOARD, "65:30:0");
                    Assert.True(done.WaitOne(5000));
                    Assert.Equal(30, up.Scan);

                    alice.Send(DataType.TEXT, "topic:x:y");
                    Assert.True(done.WaitOne(5000));
                    Assert.Equal("topic", text.InfoText.Label);
                    Assert.Equal("x:y", text.InfoText.Text);

                    alice.Send(DataType.USER_LIST, "nobody;InSession,offlinebob;InSession,");
                    Assert.True(done.WaitOne(5000));
                    Assert.Equal(new[] { alice.Handle, "offlinebob" }, list.UserList.Select(u => u.Partnerhandle));
                    Assert.Equal(SkypeUserStatus.InSession, list.UserList[1]["OnlineStatus"]);
                }
                finally
                {
                    ElriLin.OnMouseMovedRelative -= onMove;
                    ElriLin.OnKeyDown -= onDown;
                    ElriLin.OnKeyUp -= onUp;
                    ElriLin.OnTextReceived -= onText;
                    ElriLin.OnUserListReceived -= onList;
                }
            }
        }
    }
}
