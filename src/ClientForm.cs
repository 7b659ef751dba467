using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Melsarex.Common;
using Melsarex.UserControls;

namespace Melsarex
{
    /// <summary>
    /// The participant window: joins a host's session through ClientController, answers the host's
    /// invitation, shows the topic, the state and the participants, and hooks the mouse and the
    /// keyboard while the session runs.
    /// </summary>
    public class ClientForm : BaseParticitooForm
    {
        private ClientController m_controller;
        private WarpBarManager m_warpBars;

        /// <summary>
        /// The contact Join was pressed for, until its connection is acknowledged.
        /// </summary>
        private SkypeUser m_joining;

        /// <summary>
        /// The host of the session joined, whom Leave tells.
        /// </summary>
        private SkypeUser m_host;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnsubscribeController();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        private ToolStripMenuItem hostModeToolStripMenuItem;
        private Label labelContacts;
        private ListBox lbContacts;
        private Button buttonJoin;
        private Button buttonLeave;
        private Label labelTopic;
        private Label labelState;
        private ListBox lbParticipants;

        private void InitializeComponent()
        {
            this.hostModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.labelContacts = new System.Windows.Forms.Label();
            this.lbContacts = new System.Windows.Forms.ListBox();
            this.buttonJoin = new System.Windows.Forms.Button();
            this.buttonLeave = new System.Windows.Forms.Button();
            this.labelTopic = new System.Windows.Forms.Label();
            this.labelState = new System.Windows.Forms.Label();
            this.lbParticipants = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // hostModeToolStripMenuItem
            // 
            this.hostModeToolStripMenuItem.Name = "hostModeToolStripMenuItem";
            this.hostModeToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.hostModeToolStripMenuItem.Text = "Host a session";
            this.hostModeToolStripMenuItem.Click += new System.EventHandler(this.hostModeToolStripMenuItem_Click);
            this.particitooToolStripMenuItem.DropDownItems.Add(this.hostModeToolStripMenuItem);
            // 
            // labelContacts
            // 
            this.labelContacts.Location = new System.Drawing.Point(12, 35);
            this.labelContacts.Name = "labelContacts";
            this.labelContacts.Size = new System.Drawing.Size(300, 20);
            this.labelContacts.Text = "Join the session of:";
            // 
            // lbContacts
            // 
            this.lbContacts.DisplayMember = "FullName";
            this.lbContacts.Location = new System.Drawing.Point(12, 58);
            this.lbContacts.Name = "lbContacts";
            this.lbContacts.Size = new System.Drawing.Size(300, 316);
            this.lbContacts.TabIndex = 1;
            // 
            // buttonJoin
            // 
            this.buttonJoin.Location = new System.Drawing.Point(12, 385);
            this.buttonJoin.Name = "buttonJoin";
            this.buttonJoin.Size = new System.Drawing.Size(75, 23);
            this.buttonJoin.TabIndex = 2;
            this.buttonJoin.Text = "Join";
            this.buttonJoin.UseVisualStyleBackColor = true;
            this.buttonJoin.Click += new System.EventHandler(this.buttonJoin_Click);
            // 
            // buttonLeave
            // 
            this.buttonLeave.Location = new System.Drawing.Point(93, 385);
            this.buttonLeave.Name = "buttonLeave";
            this.buttonLeave.Size = new System.Drawing.Size(75, 23);
            this.buttonLeave.TabIndex = 3;
            this.buttonLeave.Text = "Leave";
            this.buttonLeave.UseVisualStyleBackColor = true;
            this.buttonLeave.Click += new System.EventHandler(this.buttonLeave_Click);
            // 
            // labelTopic
            // 
            this.labelTopic.Location = new System.Drawing.Point(330, 35);
            this.labelTopic.Name = "labelTopic";
            this.labelTopic.Size = new System.Drawing.Size(326, 20);
            this.labelTopic.Text = "No session";
            // 
            // labelState
            // 
            this.labelState.Location = new System.Drawing.Point(330, 58);
            this.labelState.Name = "labelState";
            this.labelState.Size = new System.Drawing.Size(326, 20);
            this.labelState.Text = "Not joined";
            // 
            // lbParticipants
            // 
            this.lbParticipants.DisplayMember = "FullName";
            this.lbParticipants.Location = new System.Drawing.Point(330, 84);
            this.lbParticipants.Name = "lbParticipants";
            this.lbParticipants.Size = new System.Drawing.Size(326, 290);
            this.lbParticipants.TabIndex = 4;
            // 
            // ClientForm
            // 
            this.Controls.Add(this.labelContacts);
            this.Controls.Add(this.lbContacts);
            this.Controls.Add(this.buttonJoin);
            this.Controls.Add(this.buttonLeave);
            this.Controls.Add(this.labelTopic);
            this.Controls.Add(this.labelState);
            this.Controls.Add(this.lbParticipants);
            this.Name = "ClientForm";
            this.Text = "Particitoo - participant";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ClientForm_FormClosing);
            this.VisibleChanged += new System.EventHandler(this.ClientForm_VisibleChanged);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public ClientForm(ParticitooManager manager)
        {
            m_particitoomanager = manager;
            InitializeComponent();
            SetClientMenuStatus(false);

            m_controller = ClientController.Instance;
            m_controller.OnConnectionAcknowledged += m_controller_OnConnectionAcknowledged;
            m_controller.OnUserJoinRequest += m_controller_OnUserJoinRequest;
            m_controller.OnSessionTopic += m_controller_OnSessionTopic;
            m_controller.OnUserlistReceived += m_controller_OnUserlistReceived;
            m_controller.OnLabelRequest += m_controller_OnLabelRequest;
            m_controller.OnColorRequest += m_controller_OnColorRequest;
            m_controller.OnSessionStart += m_controller_OnSessionStart;
            m_controller.OnSessionStop += m_controller_OnSessionStop;
            m_controller.OnSessionFull += m_controller_OnSessionFull;
            m_controller.OnUserRemovedFromSession += m_controller_OnUserRemovedFromSession;
            m_controller.OnUserEnteredRemote += m_controller_OnUserEnteredRemote;
            m_controller.OnUserLeftRemote += m_controller_OnUserLeftRemote;
        }

        /* The controller is the program's one: its events must not keep a closed window. */
        private void UnsubscribeController()
        {
            m_controller.OnConnectionAcknowledged -= m_controller_OnConnectionAcknowledged;
            m_controller.OnUserJoinRequest -= m_controller_OnUserJoinRequest;
            m_controller.OnSessionTopic -= m_controller_OnSessionTopic;
            m_controller.OnUserlistReceived -= m_controller_OnUserlistReceived;
            m_controller.OnLabelRequest -= m_controller_OnLabelRequest;
            m_controller.OnColorRequest -= m_controller_OnColorRequest;
            m_controller.OnSessionStart -= m_controller_OnSessionStart;
            m_controller.OnSessionStop -= m_controller_OnSessionStop;
            m_controller.OnSessionFull -= m_controller_OnSessionFull;
            m_controller.OnUserRemovedFromSession -= m_controller_OnUserRemovedFromSession;
            m_controller.OnUserEnteredRemote -= m_controller_OnUserEnteredRemote;
            m_controller.OnUserLeftRemote -= m_controller_OnUserLeftRemote;
        }

        #region Joining and leaving

        private void ClientForm_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible) return;

            lbContacts.Items.Clear();
            IList<SkypeUser> contacts = ElriLin.Instance.GetAvailableContacts();
            if (contacts != null)
            {
                lbContacts.Items.AddRange(contacts.ToArray());
            }
        }

        private void buttonJoin_Click(object sender, EventArgs e)
        {
            SkypeUser contact = lbContacts.SelectedItem as SkypeUser;
            if (contact == null) return;

            m_joining = m_host = contact;
            m_controller.Connect_Skype(contact.Partnerhandle);
        }

        /* REQUEST_JOIN goes once the host's end of the stream has answered. */
        void m_controller_OnConnectionAcknowledged(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_controller_OnConnectionAcknowledged), new object[] { sender, e });
                return;
            }
            if (m_joining != null && e.SkypeUser.Partnerhandle == m_joining.Partnerhandle)
            {
                m_joining = null;
                ElriLin.Instance.SendJoinRequest(e.SkypeUser);
                labelState.Text = string.Format("Asked {0} to join", e.SkypeUser.FullName);
            }
        }

        void m_controller_OnUserJoinRequest(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_controller_OnUserJoinRequest), new object[] { sender, e });
                return;
            }
            TSMessageBox mb = new TSMessageBox(string.Format("{0} invites you to a session. Join?", e.SkypeUser.FullName), TBMesssageBoxType.YesNo);
            mb.SkypeUser = e.SkypeUser;
            mb.OnOkClicked += mb_OnInvitationAccepted;
            mb.OnCancelClicked += mb_OnInvitationDeclined;
            AddMessage(mb);
        }

        void mb_OnInvitationAccepted(object sender, EventArgs e)
        {
            TSMessageBox mb = sender as TSMessageBox;
            if (mb == null) return;

            m_host = mb.SkypeUser;
            m_controller.SendJoinAcknowledged(m_host);
            labelState.Text = string.Format("Joined {0}", m_host.FullName);
            CloseActiveMessage();
        }

        void mb_OnInvitationDeclined(object sender, EventArgs e)
        {
            TSMessageBox mb = sender as TSMessageBox;
            if (mb == null) return;

            m_controller.SendJoinDenied(mb.SkypeUser);
            CloseActiveMessage();
        }

        /* The stream's end is reported back as OnUserRemovedFromSession, which unhooks. */
        private void buttonLeave_Click(object sender, EventArgs e)
        {
            if (m_host == null) return;

            m_controller.SendJoinLeave(m_host);
            m_controller.DisconnectStream(m_host);
            m_host = null;
            labelState.Text = "Not joined";
        }

        #endregion

        #region Session

        void m_controller_OnSessionTopic(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_controller_OnSessionTopic), new object[] { sender, e });
                return;
            }
            labelTopic.Text = e.InfoText.Text;
        }

        void m_controller_OnUserlistReceived(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_controller_OnUserlistReceived), new object[] { sender, e });
                return;
            }
            lbParticipants.Items.Clear();
            lbParticipants.Items.AddRange(e.UserList);
        }

        /* These touch no control: answered on the event's thread. */
        void m_controller_OnLabelRequest(object sender, SkypeEventArgs e)
        {
            if (m_particitooProperties.UseLabel)
            {
                m_controller.SetUserLabel(m_particitooProperties.UserLabel);
            }
        }

        void m_controller_OnColorRequest(object sender, SkypeEventArgs e)
        {
            if (m_particitooProperties.UseColor)
            {
                m_controller.SetUserColor(Color.FromArgb(m_particitooProperties.UserColor));
            }
        }

        void m_controller_OnSessionStart(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_controller_OnSessionStart), new object[] { sender, e });
                return;
            }
            // the hook's entry point is computed against these; left empty it divides by zero
            m_controller.AppScreenDimensions = Screen.PrimaryScreen.Bounds;
            m_controller.StartHooking();
            if (m_warpBars == null)
            {
                m_warpBars = new WarpBarManager(Screen.AllScreens.Select(s => s.Bounds).ToList());
            }
            m_warpBars.Show();
            labelState.Text = "Session running: cross the top edge to the host's screen";
        }

        void m_controller_OnSessionStop(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_controller_OnSessionStop), new object[] { sender, e });
                return;
            }
            EndSession(string.Format("{0} stopped the session", e.SkypeUser.FullName));
        }

        void m_controller_OnSessionFull(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_controller_OnSessionFull), new object[] { sender, e });
                return;
            }
            EndSession(string.Format("The session of {0} is full", e.SkypeUser.FullName));
        }

        void m_controller_OnUserRemovedFromSession(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_controller_OnUserRemovedFromSession), new object[] { sender, e });
                return;
            }
            EndSession(string.Format("You are no longer in the session of {0}", e.SkypeUser.FullName));
        }

        private void EndSession(string message)
        {
            m_controller.StopHooking();
            if (m_warpBars != null)
            {
                m_warpBars.Hide();
            }
            labelState.Text = "No session";
            TSMessageBox mb = new TSMessageBox(message, TBMesssageBoxType.Info);
            mb.OnOkClicked += mb_OnOkClicked;
            AddMessage(mb);
        }

        void m_controller_OnUserEnteredRemote(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(m_controller_OnUserEnteredRemote), new object[] { sender, e });
                return;
            }
            labelState.Text = "On the host's screen (Esc comes back)";
        }

        void m_controller_OnUserLeftRemote(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(m_controller_OnUserLeftRemote), new object[] { sender, e });
                return;
            }
            labelState.Text = "On your own screen";
        }

        #endregion

        #region Menu and closing

        private void hostModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_particitoomanager.ShowServerWindow();
        }

        private void ClientForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            m_particitoomanager.Stop();
        }

        #endregion
    }
}
