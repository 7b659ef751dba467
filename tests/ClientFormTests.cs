using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Melsarex;
using Melsarex.Common;
using Melsarex.UserControls;
using Xunit;

namespace Melsarex.Tests
{
    /// <summary>
    /// The participant window joined to ClientController as ParticitooManager.ShowClientWindow
    /// joins them, with a stand-in host contact at the other end of the stream.
    /// </summary>
    public class ClientFormTests : IDisposable
    {
        /// <summary>
        /// A mouse move above the top edge, given to the installed hooks; true when swallowed.
        /// </summary>
        private static bool MoveAboveTheTop()
        {
            return Input.Mouse(Input.WM_MOUSEMOVE, 640, -3);
        }

        private readonly Contact m_host;
        private readonly ClientForm m_form;

        public ClientFormTests()
        {
            BaseParticitooForm.m_particitooProperties = new ParticitooProperties { UserLabel = "Ann" };
            m_host = SkypeWorld.AddContact();
            m_form = Open();
        }

        /// <summary>
        /// Compiled only when called, after SkypeWorld is up (ClientController's start takes its
        /// ElriLin); subscribes and shows as ParticitooManager.ShowClientWindow does.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ClientForm Open()
        {
            ClientController.Instance.SubscribeEvents();
            var form = new ClientForm(new ParticitooManager());
            form.Show();
            return form;
        }

        public void Dispose()
        {
            // the host's SESSION_STOP ends the pings and the hooks, as after every session
            var stopped = new ManualResetEvent(false);
            SkypeEventHandler h = (s, e) => stopped.Set();
            ClientController.Instance.OnSessionStop += h;
            m_host.Send(DataType.SESSION_STOP);
            Pump(() => stopped.WaitOne(0));
            Pump(() => false, 100);
            ClientController.Instance.OnSessionStop -= h;
            m_form.Dispose();
            ClientController.Instance.UnSubscribeEvents();
            m_host.Dispose();
        }

        /// <summary>
        /// Runs the message loop, where the form's handlers are re-posted, until the condition.
        /// </summary>
        private static bool Pump(Func<bool> until, int millis = 5000)
        {
            for (int i = 0; i < millis / 20; i++)
            {
                Application.DoEvents();
                if (until()) return true;
                Thread.Sleep(20);
            }
            return false;
        }

        private string Expect(DataType type)
        {
            string payload = null;
            Pump(() => (payload = m_host.Expect(type, 0)) != null);
            return payload;
        }

        private static T Find<T>(Control parent, Func<T, bool> match) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                T t = c as T;
                if (t != null && match(t)) return t;
                t = Find(c, match);
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>
        /// The host connects and invites; the user answers the prompt with Yes.
        /// </summary>
        private void AcceptInvitation()
        {
            m_host.Connect().Send(DataType.REQUEST_JOIN);
            TSMessageBox prompt = null;
            Pump(() => (prompt = Find<TSMessageBox>(m_form, b => true)) != null);
            Assert.NotNull(prompt);
            Find<Button>(prompt, b => b.Text == "Yes").PerformClick();
            Assert.Equal("", Expect(DataType.JOIN_ACKNOWLEDGED));
        }

        [Fact]
        public void TheHostsInvitationIsPromptedAndYesAcknowledges()
        {
            AcceptInvitation();
        }

        [Fact]
        public void JoinSendsTheJoinRequestOnceTheHostAcknowledgesTheConnection()
        {
            var contacts = Find<ListBox>(m_form, l => l.Name == "lbContacts");
            foreach (SkypeUser u in contacts.Items)
                if (u.Partnerhandle == m_host.Handle) contacts.SelectedItem = u;
            Find<Button>(m_form, b => b.Text == "Join").PerformClick();

            Assert.Equal("", m_host.Expect(DataType.CONNECTION_ACKNOWLEDGE));
            Pump(() => false, 200);
            Assert.Null(m_host.Expect(DataType.REQUEST_JOIN, 0));
            m_host.Send(DataType.CONNECTION_ACKNOWLEDGE);
            Assert.Equal("", Expect(DataType.REQUEST_JOIN));
        }

        [Fact]
        public void SessionStartInstallsTheHooksAndSessionStopRemovesThem()
        {
            AcceptInvitation();
            m_host.Send(DataType.SESSION_START);
            Assert.True(Pump(MoveAboveTheTop));
            Assert.Equal("1:50", Expect(DataType.USER_ENTER));

            // the user is on the host's screen: a hook still installed would swallow the move
            m_host.Send(DataType.SESSION_STOP);
            Assert.True(Pump(() => !MoveAboveTheTop()));

            // the host sends the user back, so the user is on the own screen for the next tests
            m_host.Send(DataType.USER_LEAVEFROMSERVER, "50");
            var state = Find<Label>(m_form, l => l.Name == "labelState");
            Assert.True(Pump(() => state.Text == "On your own screen"));
        }

        [Fact]
        public void ALabelRequestIsAnsweredWithTheSavedLabel()
        {
            AcceptInvitation();
            m_host.Send(DataType.LABEL_REQUEST);
            Assert.Equal("Ann", Expect(DataType.LABEL));
        }
    }
}
