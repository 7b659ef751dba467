using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Melsarex;
using Melsarex.HostWizard;
using TeamShareSkype;
using Xunit;

namespace Melsarex.Tests
{
    /// <summary>
    /// The session wizard, its pages and their buttons, clicked as the program wires them. The
    /// settings file they save is put back as it was after each test.
    /// </summary>
    public class WizardTests : IDisposable
    {
        private readonly SavedSettings m_savedSettings = new SavedSettings();
        private readonly ServerController m_controller;
        private readonly Form m_owner = new Form();

        public WizardTests()
        {
            var elrilin = SkypeWorld.ElriLin;
            m_controller = ServerController.CreateInstance(ParticitooProperties.Load());
        }

        public void Dispose()
        {
            m_owner.Dispose();
            m_savedSettings.Dispose();
        }

        private static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        private static void Click(Control page, string button)
        {
            Find<Button>(page, button).PerformClick();
        }

        private static void ClickLabel(Control page, string button)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(Find<Control>(page, button), new object[] { EventArgs.Empty });
        }

        [Fact]
        public void WizardWalksItsSevenPagesAndEnds()
        {
            var properties = new ParticitooProperties();
            var pages = new BaseWizardPage[] {
                new Introduction(properties), new SelectParticipant(m_controller), new SessionTopic(m_controller),
                new SelectScreen(m_controller), new StartScreenSharing(), new CursorDisplayOptions(properties),
                new StartSession(m_controller, properties) };
            var wizard = new Wizard(m_owner);
            foreach (var p in pages)
                wizard.AddPage(p);
            int finished = 0, cancelled = 0;
            wizard.OnFinish += (s, e) => finished++;
            wizard.OnCancel += (s, e) => cancelled++;
            Func<BaseWizardPage[]> shown = () => pages.Where(p => p.Visible).ToArray();

            wizard.Start();
            for (int i = 0; i < pages.Length - 1; i++)
            {
                Assert.Equal(new[] { pages[i] }, shown());
                Click(pages[i], "btnNext");
            }
            Assert.Equal(new[] { pages[6] }, shown());
            Click(pages[6], "btnPrevious");
            Assert.Equal(new[] { pages[5] }, shown());
            Click(pages[5], "btnPrevious");
            Click(pages[4], "btnFinish");
            Assert.Empty(shown());
            Assert.Equal(1, finished);

            wizard.Start();
            Assert.Equal(new[] { pages[0] }, shown());
            Click(pages[0], "btnCancel");
            Assert.Empty(shown());
            Assert.Equal(new[] { 1, 1 }, new[] { finished, cancelled });
            foreach (var p in pages)
                p.Dispose();
        }

        [Fact]
        public void StartSessionButtonStartsTheSessionSavesTheBoxAndFinishes()
        {
            var properties = new ParticitooProperties { AutoStartWizard = true };
            using (var page = new StartSession(m_controller, properties))
            {
                var wizard = new Wizard(m_owner);
                wizard.AddPage(page);
                bool finished = false;
                wizard.OnFinish += (s, e) => finished = true;
                wizard.Start();
                Find<CheckBox>(page, "cbShowWziard").Checked = false;
                try
                {
                    ClickLabel(page, "tsbtnStartStopSession");
                    Assert.True(m_controller.IsSessionRunning);
                }
                finally
                {
                    m_controller.StopSession();
                }
                Assert.False(ParticitooProperties.Load().AutoStartWizard);
                Assert.True(finished);
                Assert.False(page.Visible);
            }
        }

        [Fact]
        public void RememberSettingsSavesEachFlagOnItsOwnAndThePointerSize()
        {
            var properties = new ParticitooProperties { ServerFlags = TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_TEXT | 0x100, PointerSize = 10 };
            using (var page = new CursorDisplayOptions(properties))
            {
                page.Show();
                Find<CheckBox>(page, "cbColors").Checked = true;
                Find<CheckBox>(page, "cbLabels").Checked = false;
                Find<TrackBar>(page, "tbPointerSize").Value = 15;
                Click(page, "buttonRemember");
            }
            var saved = ParticitooProperties.Load();
            Assert.Equal(TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_COLOR | 0x100, saved.ServerFlags);
            Assert.Equal(15, saved.PointerSize);
        }

        [Fact]
        public void TopicAndScreenPagesReachTheController()
        {
            using (var topic = new SessionTopic(m_controller))
            {
                topic.Show();
                Find<TextBox>(topic, "tbTopic").Text = "wizard topic";
                Assert.Equal("wizard topic", m_controller.SessionTopic);
            }

            // ElriLin places an entering user at the bottom edge of the chosen screen.
            using (var alice = SkypeWorld.AddContact().Connect())
            using (var screen = new SelectScreen(m_controller))
            {
                m_controller.SetBoundaries(new Rectangle(0, 0, 10, 10));
                screen.Show();
                Find<FlowLayoutPanel>(screen, "flpScreens").Controls.OfType<Button>().First().PerformClick();
                alice.Send(DataType.USER_ENTER, "1:50");
                Rectangle bounds = Screen.AllScreens[0].Bounds;
                SkypeWorld.WaitFor(() => alice.User.Y == bounds.Bottom - 1);
                Assert.Equal(new Point(bounds.X + bounds.Width / 2, bounds.Bottom - 1), new Point(alice.User.X, alice.User.Y));
            }
        }
    }
}
