using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Melsarex;
using Melsarex.UserControls;
using Xunit;

namespace Melsarex.Tests
{
    /// <summary>
    /// The host window's parts that run without ServerForm (which a test cannot create: there is
    /// no licence).
    /// </summary>
    public class HostWindowTests
    {
        private static Control Find(Control parent, Func<Control, bool> match)
        {
            foreach (Control c in parent.Controls)
            {
                if (match(c)) return c;
                Control found = Find(c, match);
                if (found != null) return found;
            }
            return null;
        }

        private static void Click(Control parent, string text)
        {
            ((Button)Find(parent, c => c is Button && c.Text == text)).PerformClick();
        }

        private static void Pump(Func<bool> until, int millis = 3000)
        {
            for (int i = 0; i < millis / 20 && !until(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        [Fact]
        public void MessageAreaShowsQueuedBoxesOneAtATime()
        {
            using (var form = new BaseParticitooForm())
            {
                form.Show();
                var first = new TSMessageBox("first", TBMesssageBoxType.YesNo);
                var second = new TSMessageBox("second", TBMesssageBoxType.YesNo);
                form.AddMessage(first);
                var other = new Thread(() => form.AddMessage(second));
                other.Start();
                other.Join();
                Pump(() => false, 200);

                Assert.NotNull(first.Parent);
                Assert.Null(second.Parent);

                form.CloseActiveMessage();
                Assert.True(first.IsDisposed);
                Assert.NotNull(second.Parent);
            }
        }

        [Theory]
        [InlineData("Yes", true)]
        [InlineData("No", false)]
        public void YesNoBoxRaisesTheAnswer(string button, bool ok)
        {
            using (var form = new BaseParticitooForm())
            {
                form.Show();
                var box = new TSMessageBox("Allow?", TBMesssageBoxType.YesNo);
                object okSender = null, cancelSender = null;
                box.OnOkClicked += (s, e) => okSender = s;
                box.OnCancelClicked += (s, e) => cancelSender = s;
                form.AddMessage(box);

                Click(box, button);

                Assert.Same(ok ? box : null, okSender);
                Assert.Same(ok ? null : box, cancelSender);
            }
        }

        [Fact]
        public void InfoBoxTimesOutRaisingNeitherAndTheNextShows()
        {
            using (var form = new BaseParticitooForm())
            {
                form.Show();
                var info = new TSMessageBox("Trying to connect", TBMesssageBoxType.Info) { TimeoutMillisec = 300 };
                var next = new TSMessageBox("next", TBMesssageBoxType.Info);
                bool raised = false;
                info.OnOkClicked += (s, e) => raised = true;
                info.OnCancelClicked += (s, e) => raised = true;
                form.AddMessage(info);
                form.AddMessage(next);

                Pump(() => info.IsDisposed);

                Assert.True(info.IsDisposed);
                Assert.False(raised);
                Assert.NotNull(next.Parent);
            }
        }

        [Fact]
        public void MessageFormSendsTheEditedTextToTheContact()
        {
            using (var alice = SkypeWorld.AddContact())
            using (var form = new SkypeMessageForm())
            {
                form.SkypeUser = alice.User;
                form.Message = "Join my session";
                form.Show();
                Find(form, c => c is TextBox).Text = "Join my session at noon";

                var log = new StringWriter();
                TextWriter console = Console.Out;
                Console.SetOut(log);
                try
                {
                    Click(form, "Send");
                }
                finally
                {
                    Console.SetOut(console);
                }

                Assert.Contains("chat message to " + alice.Handle + " not sent: Join my session at noon", log.ToString());
            }
        }

        [Fact]
        public void MonitorSelectionGivesTheChosenScreen()
        {
            using (var form = new MonitorSelection())
            {
                form.Show();
                Control ok = Find(form, c => c is Button && c.Text == "OK");
                Assert.False(ok.Enabled);

                Screen screen = Screen.AllScreens.Last();
                ((Button)Find(form, c => c.Tag is Screen && ((Screen)c.Tag).Bounds == screen.Bounds)).PerformClick();

                Assert.Equal(screen.Bounds, form.Monitor.Bounds);
                Assert.True(ok.Enabled);
            }
        }

        [Fact]
        public void PreferencesAreSaved()
        {
            using (new SavedSettings())
            {
                var properties = new ParticitooProperties { ServerFlags = 4 | TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_COLOR, MinimizeTray = false };
                using (var form = new PreferencesForm(properties))
                {
                    form.Show();
                    ((CheckBox)Find(form, c => c.Text == "Use cursor color")).Checked = false;
                    ((CheckBox)Find(form, c => c.Text == "Use cursor text")).Checked = true;
                    ((CheckBox)Find(form, c => c.Text.StartsWith("Minimize"))).Checked = true;
                    Click(form, "OK");
                }

                var loaded = ParticitooProperties.Load();
                Assert.Equal(4 | TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_TEXT, loaded.ServerFlags);
                Assert.True(loaded.MinimizeTray);
            }
        }
    }
}
