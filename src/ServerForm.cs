using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Melsarex.UserControls;
using System.Drawing;
using Melsarex.Licensing;
using System.Linq;

namespace Melsarex
{
    public class ServerForm : BaseParticitooForm
    {
        private const string PRODUCTNAME = "Particitoo";
        private const string MESSAGE_CLIENTONLY = "Your license has expired.\rParticitoo will run without the host session functionality.";

        public static string ApplicationName = "ParticitooSkype";

        TeamShareSkype.ServerController m_controller;

        int m_ParticipantsNumber;
        Melsarex.HostWizard.Wizard m_wizard;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        private SplitContainer splitContainer1;
        private Melsarex.UserControls.BorderTextBox borderTextBox1;
        private TSLabelButton tslblButtonSelectScreen;
        private TSLabelButton tsbtnStartStopSession;
        private SkypeUserDetail skypeUserDetail1;
        private Panel panelColor;
        private TextBox tbLabel;
        private Label label3;
        private Label label2;
        private ColorDialog colorDialog1;
        private ContextMenuStrip contextMenuStripContacts;
        private ToolStripMenuItem addAsParticipantToolStripMenuItem;
        private ContextMenuStrip contextMenuStripParticipant;
        private ToolStripMenuItem removeParticipantsToolStripMenuItem;
        private ListView lvSkypeContacts;
        private ColumnHeader columnHeader1;
        private ListView lvParticipants;
        private ColumnHeader columnHeader2;
        private Panel panelMain;
        private TSLabelButton tslbShowWizard;


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ServerForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.lvSkypeContacts = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStripContacts = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.addAsParticipantToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.tslbShowWizard = new Melsarex.UserControls.TSLabelButton();
            this.panelColor = new System.Windows.Forms.Panel();
            this.tbLabel = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.skypeUserDetail1 = new SkypeUserDetail();
            this.borderTextBox1 = new Melsarex.UserControls.BorderTextBox();
            this.tsbtnStartStopSession = new Melsarex.UserControls.TSLabelButton();
            this.lvParticipants = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.tslblButtonSelectScreen = new Melsarex.UserControls.TSLabelButton();
            this.colorDialog1 = new System.Windows.Forms.ColorDialog();
            this.contextMenuStripParticipant = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeParticipantsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelMain = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.contextMenuStripContacts.SuspendLayout();
            this.contextMenuStripParticipant.SuspendLayout();
            this.panelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageListStatusIcons
            // 
            this.imageListStatusIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListStatusIcons.ImageStream")));
            this.imageListStatusIcons.Images.SetKeyName(0, "icon_olsunknown.png");
            this.imageListStatusIcons.Images.SetKeyName(1, "icon_olsoffline.png");
            this.imageListStatusIcons.Images.SetKeyName(2, "icon_olsonline.png");
            this.imageListStatusIcons.Images.SetKeyName(3, "icon_olsaway.png");
            this.imageListStatusIcons.Images.SetKeyName(4, "icon_olsnotavailable.png");
            this.imageListStatusIcons.Images.SetKeyName(5, "icon_olsdonotdisturb.png");
            this.imageListStatusIcons.Images.SetKeyName(6, "icon_olsskypeout.png");
            this.imageListStatusIcons.Images.SetKeyName(7, "icon_olsskypeme.png");
            this.imageListStatusIcons.Images.SetKeyName(8, "icon_olsinsession.png");
            this.imageListStatusIcons.Images.SetKeyName(9, "icon_olsconnected.png");
            this.imageListStatusIcons.Images.SetKeyName(10, "icon_olsconnectionrefused.png");
            this.imageListStatusIcons.Images.SetKeyName(11, "icon_olsdisconnected.png");
            // 
            // splitContainer1
            // 
            this.splitContainer1.Location = new System.Drawing.Point(5, 3);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.lvSkypeContacts);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tslbShowWizard);
            this.splitContainer1.Panel2.Controls.Add(this.panelColor);
            this.splitContainer1.Panel2.Controls.Add(this.tbLabel);
            this.splitContainer1.Panel2.Controls.Add(this.label3);
            this.splitContainer1.Panel2.Controls.Add(this.label2);
            this.splitContainer1.Panel2.Controls.Add(this.skypeUserDetail1);
            this.splitContainer1.Panel2.Controls.Add(this.borderTextBox1);
            this.splitContainer1.Panel2.Controls.Add(this.tsbtnStartStopSession);
            this.splitContainer1.Panel2.Controls.Add(this.lvParticipants);
            this.splitContainer1.Panel2.Controls.Add(this.tslblButtonSelectScreen);
            this.splitContainer1.Size = new System.Drawing.Size(683, 386);
            this.splitContainer1.SplitterDistance = 205;
            this.splitContainer1.SplitterWidth = 8;
            this.splitContainer1.TabIndex = 5;
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // lvSkypeContacts
            // 
            this.lvSkypeContacts.AllowDrop = true;
            this.lvSkypeContacts.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvSkypeContacts.ContextMenuStrip = this.contextMenuStripContacts;
            this.lvSkypeContacts.FullRowSelect = true;
            this.lvSkypeContacts.Location = new System.Drawing.Point(0, 0);
            this.lvSkypeContacts.Name = "lvSkypeContacts";
            this.lvSkypeContacts.Size = new System.Drawing.Size(205, 386);
            this.lvSkypeContacts.TabIndex = 0;
            this.lvSkypeContacts.UseCompatibleStateImageBehavior = false;
            this.lvSkypeContacts.View = System.Windows.Forms.View.Details;
            this.lvSkypeContacts.SelectedIndexChanged += new System.EventHandler(this.lvSkypeContacts_SelectedIndexChanged);
            this.lvSkypeContacts.SizeChanged += new System.EventHandler(this.lvSkypeContacts_SizeChanged);
            this.lvSkypeContacts.DoubleClick += new System.EventHandler(this.lvSkypeContacts_DoubleClick);
            this.lvSkypeContacts.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lvSkypeContacts_MouseClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Contacts";
            this.columnHeader1.Width = 100;
            // 
            // contextMenuStripContacts
            // 
            this.contextMenuStripContacts.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addAsParticipantToolStripMenuItem});
            this.contextMenuStripContacts.Name = "contextMenuStripContacts";
            this.contextMenuStripContacts.Size = new System.Drawing.Size(162, 26);
            // 
            // addAsParticipantToolStripMenuItem
            // 
            this.addAsParticipantToolStripMenuItem.Name = "addAsParticipantToolStripMenuItem";
            this.addAsParticipantToolStripMenuItem.Size = new System.Drawing.Size(161, 22);
            this.addAsParticipantToolStripMenuItem.Text = "Add participants";
            this.addAsParticipantToolStripMenuItem.Click += new System.EventHandler(this.addAsParticipantToolStripMenuItem_Click);
            // 
            // tslbShowWizard
            // 
            this.tslbShowWizard.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(157)))), ((int)(((byte)(255)))));
            this.tslbShowWizard.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tslbShowWizard.BackgroundImage")));
            this.tslbShowWizard.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(204)))), ((int)(((byte)(255)))));
            this.tslbShowWizard.Location = new System.Drawing.Point(290, 171);
            this.tslbShowWizard.Name = "tslbShowWizard";
            this.tslbShowWizard.Size = new System.Drawing.Size(135, 24);
            this.tslbShowWizard.TabIndex = 33;
            this.tslbShowWizard.Text = "Session Wizard";
            this.tslbShowWizard.ToolTipText = "Choose on which screen the cursors will appear";
            this.tslbShowWizard.OnLabelClicked += new Melsarex.UserControls.ButtonClickEvent(this.tslbShowWizard_OnLabelClicked);
            // 
            // panelColor
            // 
            this.panelColor.BackColor = System.Drawing.Color.White;
            this.panelColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panelColor.Location = new System.Drawing.Point(290, 281);
            this.panelColor.Name = "panelColor";
            this.panelColor.Size = new System.Drawing.Size(111, 20);
            this.panelColor.TabIndex = 28;
            this.panelColor.Click += new System.EventHandler(this.panelColor_Click);
            // 
            // tbLabel
            // 
            this.tbLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tbLabel.Location = new System.Drawing.Point(290, 333);
            this.tbLabel.Name = "tbLabel";
            this.tbLabel.Size = new System.Drawing.Size(111, 20);
            this.tbLabel.TabIndex = 30;
            this.tbLabel.Click += new System.EventHandler(this.tbLabel_Click);
            this.tbLabel.TextChanged += new System.EventHandler(this.tbLabel_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(127)))), ((int)(((byte)(255)))));
            this.label3.Location = new System.Drawing.Point(287, 314);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(103, 16);
            this.label3.TabIndex = 31;
            this.label3.Text = "My cursor text";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(42)))), ((int)(((byte)(127)))), ((int)(((byte)(255)))));
            this.label2.Location = new System.Drawing.Point(287, 262);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(114, 16);
            this.label2.TabIndex = 29;
            this.label2.Text = "My cursor color";
            // 
            // skypeUserDetail1
            // 
            this.skypeUserDetail1.BackColor = System.Drawing.Color.White;
            this.skypeUserDetail1.ButtonHoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(228)))), ((int)(((byte)(228)))), ((int)(((byte)(228)))));
            this.skypeUserDetail1.Location = new System.Drawing.Point(16, 0);
            this.skypeUserDetail1.Name = "skypeUserDetail1";
            this.skypeUserDetail1.ShowAddRemoveBuddies = true;
            this.skypeUserDetail1.Size = new System.Drawing.Size(248, 148);
            this.skypeUserDetail1.SkypeUser = null;
            this.skypeUserDetail1.StatusImageList = null;
            this.skypeUserDetail1.TabIndex = 26;
            this.skypeUserDetail1.OnBuddyAddClick += new UserDetailEvent(this.skypeUserDetail1_OnBuddyAdded);
            this.skypeUserDetail1.OnBuddyRemoveClick += new UserDetailEvent(this.skypeUserDetail1_OnBuddyRemoved);
            // 
            // borderTextBox1
            // 
            this.borderTextBox1.Color = System.Drawing.Color.DarkGray;
            this.borderTextBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.borderTextBox1.HintText = "Set session topic";
            this.borderTextBox1.Location = new System.Drawing.Point(16, 171);
            this.borderTextBox1.Margin = new System.Windows.Forms.Padding(6);
            this.borderTextBox1.Name = "borderTextBox1";
            this.borderTextBox1.Size = new System.Drawing.Size(248, 24);
            this.borderTextBox1.TabIndex = 20;
            this.borderTextBox1.TextChanged += new System.EventHandler(this.borderTextBox1_TextChanged);
            // 
            // tsbtnStartStopSession
            // 
            this.tsbtnStartStopSession.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(127)))), ((int)(((byte)(186)))), ((int)(((byte)(0)))));
            this.tsbtnStartStopSession.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tsbtnStartStopSession.BackgroundImage")));
            this.tsbtnStartStopSession.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(163)))), ((int)(((byte)(231)))), ((int)(((byte)(16)))));
            this.tsbtnStartStopSession.Location = new System.Drawing.Point(290, 0);
            this.tsbtnStartStopSession.Name = "tsbtnStartStopSession";
            this.tsbtnStartStopSession.Size = new System.Drawing.Size(135, 24);
            this.tsbtnStartStopSession.TabIndex = 24;
            this.tsbtnStartStopSession.Text = "Start Session";
            this.tsbtnStartStopSession.ToolTipText = "Start the Particitoo session";
            this.tsbtnStartStopSession.OnLabelClicked += new Melsarex.UserControls.ButtonClickEvent(this.tsbtnStartStopSession_OnLabelClicked);
            // 
            // lvParticipants
            // 
            this.lvParticipants.AllowDrop = true;
            this.lvParticipants.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
            this.lvParticipants.Location = new System.Drawing.Point(16, 217);
            this.lvParticipants.Name = "lvParticipants";
            this.lvParticipants.Size = new System.Drawing.Size(248, 169);
            this.lvParticipants.TabIndex = 9;
            this.lvParticipants.UseCompatibleStateImageBehavior = false;
            this.lvParticipants.View = System.Windows.Forms.View.Details;
            this.lvParticipants.SelectedIndexChanged += new System.EventHandler(this.lvParticipants_SelectedIndexChanged);
            this.lvParticipants.SizeChanged += new System.EventHandler(this.lvParticipants_SizeChanged_1);
            this.lvParticipants.DoubleClick += new System.EventHandler(this.lvParticipants_DoubleClick);
            this.lvParticipants.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lvParticipants_MouseClick);
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Particitoo Participants";
            this.columnHeader2.Width = 189;
            // 
            // tslblButtonSelectScreen
            // 
            this.tslblButtonSelectScreen.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(157)))), ((int)(((byte)(255)))));
            this.tslblButtonSelectScreen.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tslblButtonSelectScreen.BackgroundImage")));
            this.tslblButtonSelectScreen.HoverColor = System.Drawing.Color.FromArgb(((int)(((byte)(122)))), ((int)(((byte)(204)))), ((int)(((byte)(255)))));
            this.tslblButtonSelectScreen.Location = new System.Drawing.Point(290, 217);
            this.tslblButtonSelectScreen.Name = "tslblButtonSelectScreen";
            this.tslblButtonSelectScreen.Size = new System.Drawing.Size(135, 24);
            this.tslblButtonSelectScreen.TabIndex = 23;
            this.tslblButtonSelectScreen.Text = "Select Screen";
            this.tslblButtonSelectScreen.ToolTipText = "Choose on which screen the cursors will appear";
            this.tslblButtonSelectScreen.OnLabelClicked += new Melsarex.UserControls.ButtonClickEvent(this.tslblButtonSelectScreenClicked);
            // 
            // contextMenuStripParticipant
            // 
            this.contextMenuStripParticipant.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeParticipantsToolStripMenuItem});
            this.contextMenuStripParticipant.Name = "contextMenuStripParticipant";
            this.contextMenuStripParticipant.Size = new System.Drawing.Size(183, 26);
            // 
            // removeParticipantsToolStripMenuItem
            // 
            this.removeParticipantsToolStripMenuItem.Name = "removeParticipantsToolStripMenuItem";
            this.removeParticipantsToolStripMenuItem.Size = new System.Drawing.Size(182, 22);
            this.removeParticipantsToolStripMenuItem.Text = "Remove participants";
            this.removeParticipantsToolStripMenuItem.Click += new System.EventHandler(this.removeParticipantsToolStripMenuItem_Click);
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.splitContainer1);
            this.panelMain.Location = new System.Drawing.Point(0, 27);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(686, 394);
            this.panelMain.TabIndex = 13;
            // 
            // ServerForm
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(668, 478);
            this.Controls.Add(this.panelMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ServerForm";
            this.Text = "Particitoo for Skype";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SkypeSessionForm_FormClosing);
            this.Load += new System.EventHandler(this.SkypeSessionForm_Load);
            this.Controls.SetChildIndex(this.panelMain, 0);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.contextMenuStripContacts.ResumeLayout(false);
            this.contextMenuStripParticipant.ResumeLayout(false);
            this.panelMain.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public ServerForm(ParticitooManager manager)
        {

            m_particitoomanager = manager;
            InitializeComponent();
            this.m_license = manager.License;

            m_controller = TeamShareSkype.ServerController.CreateInstance(BaseParticitooForm.m_particitooProperties);
            m_controller.OnContactListChanged += manager_ContactListChanged;
            m_controller.OnUserListChanged += manager_ParticipantListChanged;
            m_controller.OnAttached += manager_OnAttached;
            m_controller.OnUserSignin += m_manager_OnUserSignin;
            m_controller.OnUserJoinRequest += m_manager_OnUserJoinRequest;
            m_controller.OnUserStreamAdded += m_manager_OnUserStreamAdded;
            m_controller.OnUserJoinDenied += m_manager_OnUserJoinDenied;
            m_controller.OnUserJoinLeave += m_manager_OnUserJoinLeave;
            m_controller.OnUserJoinAccepted += m_manager_OnUserJoinAccepted;
            m_controller.OnUserConnectFailed += m_manager_OnUserConnectFailed;
            m_controller.OnUserLimitReached += m_manager_OnUserLimitReached;
            m_controller.OnSessionTopicSet += m_manager_OnSessionTopicSet;
            m_controller.OnSessionStarted += m_controller_OnSessionStarted;
            m_controller.OnSessionStopped += m_controller_OnSessionStopped;
            this.skypeUserDetail1.OnUserCall += skypeUserDetail1_OnUserCall;
            this.skypeUserDetail1.OnUserInvited += skypeUserDetail1_OnUserInvited;

            // Screen selection is offered only when more than one monitor is attached. With one
            // monitor, the primary screen set below is the only boundary.
            tslblButtonSelectScreen.Visible = Screen.AllScreens.Count() > 1;

            // The primary screen is the default cursor area until the user picks another monitor.
            m_controller.SetBoundaries(Screen.PrimaryScreen.Bounds);

            lvSkypeContacts.DragDrop += lvSkypeContacts_DragDrop;

            m_license.LicenseEvent += OnLicenseEvent;
            m_license.CheckValid();

            m_controller.RemoteUserLimit = 10;

            this.VisibleChanged += ServerForm_VisibleChanged;
        }

        void ServerForm_VisibleChanged(object sender, System.EventArgs e)
        {
            // The wizard auto-starts only on the first time the form becomes visible. After that
            // the flag stays set, so later Show calls (such as returning from the tray) do not
            // reopen it.
            if (this.Visible && m_particitooProperties.AutoStartWizard && (!m_justPoppedFromTray))
            {
                this.StartWizard();
                m_justPoppedFromTray = true;
            }
        }

        void m_controller_OnSessionStopped(object sender, EventArgs e)
        {
            SetSessionStartButton();
        }

        void m_controller_OnSessionStarted(object sender, EventArgs e)
        {
            SetSessionStartButton();
        }

        void m_manager_OnSessionTopicSet(object sender, EventArgs e)
        {
            // This assignment fires borderTextBox1_TextChanged, which sends the same topic back to
            // the controller.
            this.borderTextBox1.Text = m_controller.SessionTopic;
        }

        private void OnLicenseEvent(object sender, LicenseEventArgs e)
        {

            // Licence events can arrive off the UI thread. They are re-posted with BeginInvoke so
            // that the dialog and the limit change run on the form's thread without blocking the
            // caller.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new LicenseEventHandler(OnLicenseEvent), new object[] { sender, e });
                return;
            }

            // An invalid licence ends the whole application once the user dismisses the validity
            // dialog, so nothing after this runs for that event.
            if (!e.IsValid)
            {
                ValidityEndForm valform = new ValidityEndForm();
                this.DialogResult = valform.ShowDialog();
                Application.Exit();
                return;
            }
            int rmt = 0;
            // If REMOTE_USERS is missing or not an integer, TryParse leaves rmt at 0, so the
            // remote participant limit becomes zero rather than keeping its old value.
            int.TryParse(m_license.GetProperty("REMOTE_USERS"), out rmt);
            m_controller.RemoteUserLimit = rmt;
        }


        void m_manager_OnUserConnectFailed(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_manager_OnUserConnectFailed), new object[] { sender, e });
                return;
            }

            TSMessageBox tsmb = new TSMessageBox(string.Format("Failed to connect to {0}. Would you like to send a message?", e.SkypeUser.FullName), TBMesssageBoxType.YesNo);
            tsmb.SkypeUser = e.SkypeUser;
            tsmb.OnOkClicked += connectionFailedMessageBox_OnOkClicked;
            tsmb.OnCancelClicked += mb_OnCancelClicked;
            AddMessage(tsmb);

        }

        void connectionFailedMessageBox_OnOkClicked(object sender, EventArgs e)
        {
            TSMessageBox mb = sender as TSMessageBox;
            ShowInvitationForm(mb.SkypeUser);
            CloseActiveMessage();
        }

        void m_manager_OnUserJoinDenied(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_manager_OnUserJoinDenied), new object[] { sender, e });
                return;
            }
            TSMessageBox mb = new TSMessageBox(string.Format("User {0} declined the invitation", e.SkypeUser.FullName), TBMesssageBoxType.Info);
            mb.SkypeUser = e.SkypeUser;
            mb.OnOkClicked += mb_OnOkClicked;
            AddMessage(mb);
        }

        void m_manager_OnUserJoinLeave(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_manager_OnUserJoinLeave), new object[] { sender, e });
                return;
            }
            TSMessageBox mb = new TSMessageBox(string.Format("User {0} left the session", e.SkypeUser.FullName), TBMesssageBoxType.Info);
            mb.SkypeUser = e.SkypeUser;
            mb.OnOkClicked += mb_OnOkClicked;
            AddMessage(mb);

            updateParticpantsList();
            updateContactsList();
        }

        void m_manager_OnUserJoinAccepted(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_manager_OnUserJoinAccepted), new object[] { sender, e });
                return;
            }
            TSMessageBox mb = new TSMessageBox(string.Format("User {0} accepted the invitation", e.SkypeUser.FullName), TBMesssageBoxType.Info);
            mb.SkypeUser = e.SkypeUser;
            mb.OnOkClicked += mb_OnOkClicked;
            AddMessage(mb);
            updateParticpantsList();
            updateContactsList();
        }

        void m_manager_OnUserLimitReached(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_manager_OnUserLimitReached), new object[] { sender, e });
                return;
            }
            TSMessageBox mb = new TSMessageBox(string.Format("No slot for user {0}", e.SkypeUser.FullName), TBMesssageBoxType.Info);
            mb.SkypeUser = e.SkypeUser;
            mb.OnOkClicked += mb_OnOkClicked;
            AddMessage(mb);
            updateParticpantsList();
            updateContactsList();
        }

        void m_manager_OnUserStreamAdded(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_manager_OnUserStreamAdded), new object[] { sender, e });
                return;
            }
        }

        void m_manager_OnUserJoinRequest(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(m_manager_OnUserJoinRequest), new object[] { sender, e });
                return;
            }

            // Join requests from users who are already participants are dropped silently, so a
            // repeated request does not raise a second Allow prompt.
            if (m_controller.IsParticipant(e.SkypeUser))
            {
                return;
            }

            TSMessageBox mb = new TSMessageBox(string.Format("{0} request to join a session. Allow?", e.SkypeUser.FullName), TBMesssageBoxType.YesNo);
            mb.SkypeUser = e.SkypeUser;
            mb.OnCancelClicked += mb_OnUserJoinDeclined;
            mb.OnOkClicked += tsmb_OnUserJoinAllowed;
            AddMessage(mb);

        }

        void tsmb_OnUserJoinAllowed(object sender, EventArgs e)
        {
            TSMessageBox mb = sender as TSMessageBox;
            if (mb == null) return;

            // The user comes from the prompt itself, so the user who is added is the one who asked
            // even if other prompts are queued.
            m_controller.AddParticipant(mb.SkypeUser);
            CloseActiveMessage();

        }

        void mb_OnUserJoinDeclined(object sender, EventArgs e)
        {
            CloseActiveMessage();

        }

        void m_manager_OnUserSignin(object sender, SkypeEventArgs e)
        {
            TSMessageBox mb = new TSMessageBox(string.Format("{0} signed in.", e.SkypeUser.FullName), TBMesssageBoxType.Info);
            AddMessage(mb);
        }

        private void SkypeSessionForm_Load(object sender, EventArgs e)
        {
            if (this.DesignMode) return;

            this.skypeUserDetail1.SetServerMode();
            this.resizeListViews();
            this.notifyIcon.Text = this.Text;
            this.notifyIcon.Icon = this.Icon;
            lvParticipants.SmallImageList = imageListStatusIcons;
            lvSkypeContacts.SmallImageList = imageListStatusIcons;
            // The designer-assigned menu is removed here. Right-clicks are handled in
            // lvSkypeContacts_MouseClick, which shows the menu at the click point.
            lvSkypeContacts.ContextMenuStrip = null;
            ElriLin instance = ElriLin.Instance;
            instance.OnStreamDisconnected += Instance_OnStreamDisconnected;
            ElriLinError error = instance.Init();
            if (error != ElriLinError.NO_ERROR) ShowError(error);

            CreateWizard();


            // The colour is stored as an ARGB integer, matching the ToArgb value written when a
            // colour is picked in panelColor_Click.
            this.panelColor.BackColor = System.Drawing.Color.FromArgb(m_particitooProperties.UserColor);
            // Setting the text fires tbLabel_TextChanged, which writes the same label back to the
            // properties and, if labels are enabled, to the controller.
            this.tbLabel.Text = m_particitooProperties.UserLabel;
        }

        void Instance_OnStreamDisconnected(object sender, SkypeEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(Instance_OnStreamDisconnected), new object[] { sender, e });
                return;
            }
            TSMessageBox mb = new TSMessageBox(string.Format("Connection to {0} was lost", e.SkypeUser.FullName), TBMesssageBoxType.Info);
            mb.SkypeUser = e.SkypeUser;
            mb.OnOkClicked += mb_OnOkClicked;
            AddMessage(mb);

            // A lost stream drops the user from the participant set, and the contacts list is
            // refreshed so the user can be picked again.
            m_controller.RemoveParticipant(e.SkypeUser);
            updateContactsList();
        }

        private void ShowError(ElriLinError error)
        {
            string txtmessage = "An unknown error had occurred.";

            switch (error)
            {
                case ElriLinError.ATTACH_TIMEOUT:
                    txtmessage = "The Skype permission request was not attended in time.\nPlease click 'Allow' and please restart '" + ApplicationName + "'.";
                    break;
                case ElriLinError.ATTACH_REFUSED:
                    txtmessage = "'" + ApplicationName + "' application was not given permission to use Skype.\nPlease verify it and run it again.";
                    break;
                case ElriLinError.SKYPE_NOT_RUNNING:
                    break;
                default:
                    break;
            }

            TSMessageBox tsmb = new TSMessageBox(txtmessage, TBMesssageBoxType.Info);
            tsmb.TimeoutMillisec = -1;
            tsmb.OnOkClicked += mb_OnOkClicked;
            AddMessage(tsmb);

        }

        private void ShowInvitationForm(SkypeUser user)
        {
            SkypeMessageForm smf = new SkypeMessageForm();
            smf.SkypeUser = user;
            smf.Message = "I'd like invite you to a Particitoo session. Please start your Particitoo for Skype. If you don't have Particitoo yet, you can download it for free from http://www.sessionhost.example/.";
            smf.ShowDialog();
        }



        void skypeUserDetail1_OnUserInvited(object sender, UserDetailEventArgs e)
        {
            ShowInvitationForm(e.SkypeUser);
        }

        void skypeUserDetail1_OnUserCall(object sender, UserDetailEventArgs e)
        {
            ElriLin elriLin = ElriLin.Instance;
            if (elriLin == null) return;

            elriLin.Call(e.SkypeUser.Partnerhandle);
        }

        void skypeUserDetail1_OnBuddyAdded(object sender, UserDetailEventArgs e)
        {
            // This adds the user currently shown in the detail panel, not the list selection.
            m_controller.AddParticipant(skypeUserDetail1.SkypeUser);
        }
        void skypeUserDetail1_OnBuddyRemoved(object sender, UserDetailEventArgs e)
        {
            // The detail panel's user is removed by handle, which matches how participants are
            // removed from the list.
            m_controller.RemoveParticipant(skypeUserDetail1.SkypeUser.Partnerhandle);
        }

        void manager_OnAttached(object sender, EventArgs e)
        {

        }

        void lvSkypeContacts_DragDrop(object sender, DragEventArgs e)
        {
        }

        private delegate void updateContactsListCallback();

        public TeamShareSkype.ServerController SkypeSessionManager
        {
            get { return m_controller; }
        }


        private ListViewItem GetListViewItemForUser(SkypeUser user)
        {
            // FullName is shown when it is non-empty; otherwise the handle is used. The status
            // enum value is used directly as the image index, so it must stay within the twelve
            // status icons registered in InitializeComponent.
            ListViewItem li = new ListViewItem()
            {
                Text = (user.FullName != null && user.FullName != "") ? user.FullName : user.Partnerhandle,
                Tag = user,
                ImageIndex = (int)user.Status
            };
            return li;
        }

        private void updateParticpantsList()
        {
            IList<SkypeUser> l = m_controller.Participants;

            // The list is rebuilt from scratch on every call, so the selection and scroll position
            // in the participants view are not kept.
            lvParticipants.Items.Clear();
            ListViewItem li;
            foreach (SkypeUser u in l)
            {
                li = GetListViewItemForUser(u);
                if (li != null)
                {
                    lvParticipants.Items.Add(li);
                }
            }
        }

        private void updateContactsList()
        {
            try
            {
                // Invoke, not BeginInvoke, is used here, so callers from other threads wait until
                // the list is rebuilt. The handle check is needed because Invoke cannot marshal
                // before the window handle exists, and in that case the refresh is simply skipped.
                if (lvSkypeContacts.InvokeRequired)
                {
                    if (this.IsHandleCreated)
                    {
                        updateContactsListCallback d = new updateContactsListCallback(updateContactsList);
                        this.Invoke(d, new object[] { });
                    }
                    return;
                }

                // A null contact list leaves the view empty instead of failing.
                IList<SkypeUser> l = m_controller.GetAvailableContacts();
                lvSkypeContacts.Items.Clear();
                if (l != null)
                {
                    foreach (SkypeUser u in l)
                    {
                        lvSkypeContacts.Items.Add(GetListViewItemForUser(u));
                    }
                }
            }
            catch { }
        }


        void manager_ParticipantListChanged(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(manager_ParticipantListChanged), new object[] { sender, e });
                return;
            }


            // The list view must be rebuilt first, because updateParticipantsCounter counts its
            // items rather than asking the controller.
            updateParticpantsList();
            updateParticipantsCounter();
            SetSwitchBackMode();
        }

        private void updateParticipantsCounter()
        {
            // The count is compared with RemoteUserLimit using a strict greater-than. With a limit
            // of 10, ten participants raise no message and eleven do.
            m_ParticipantsNumber = lvParticipants.Items.Count;
            if (m_ParticipantsNumber > m_controller.RemoteUserLimit)
            {
                TSMessageBox tsmb = new TSMessageBox("Number of participants exceeds the allowed from license", TBMesssageBoxType.Info);
                tsmb.OnOkClicked += mb_OnOkClicked;
                AddMessage(tsmb);
            }
        }

        void manager_ContactListChanged(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new SkypeEventHandler(manager_ContactListChanged), new object[] { sender, e });
                return;
            }

            updateContactsList();

            skypeUserDetail1.updateDetails();

        }


        private void RemoveSelectedParticipants()
        {
            ListView.SelectedListViewItemCollection items = lvParticipants.SelectedItems;
            SkypeUser u;
            // Removal goes by handle for every selected row. The client-mode check then runs once,
            // after all removals.
            foreach (ListViewItem lvi in items)
            {
                u = lvi.Tag as SkypeUser;
                m_controller.RemoveParticipant(u.Partnerhandle);
            }
            SetSwitchBackMode();
        }
        private void AddParticipants()
        {
            ListView.SelectedListViewItemCollection items = lvSkypeContacts.SelectedItems;
            SkypeUser u;
            // Each selected contact gets its own connection attempt and its own "Trying to
            // connect" message.
            foreach (ListViewItem lvi in items)
            {
                u = lvi.Tag as SkypeUser;
                m_controller.AddParticipant(u.Partnerhandle);
                TSMessageBox tsmb = new TSMessageBox(string.Format("Trying to connect to {0}", u.FullName), TBMesssageBoxType.Info);
                tsmb.SkypeUser = u;
                tsmb.OnOkClicked += mb_OnOkClicked;
                AddMessage(tsmb);
            }
            SetSwitchBackMode();
        }

        private void lvSkypeContacts_DoubleClick(object sender, EventArgs e)
        {
            AddParticipants();
        }

        private void btnSendInvitation_Click(object sender, EventArgs e)
        {
            m_controller.SendParticitantInvitation();
        }

        private void lvParticipants_DoubleClick(object sender, EventArgs e)
        {
            RemoveSelectedParticipants();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void lvParticipants_SizeChanged_1(object sender, EventArgs e)
        {
            resizeListViews();
        }
        private void resizeListViews()
        {
            columnHeader1.Width = lvSkypeContacts.Width;
            // Bar 0 is the horizontal scroll bar. It is hidden because the single column is sized
            // to the list width.
            BaseParticitooForm.ShowScrollBar(lvSkypeContacts.Handle, 0, false);

            // Two pixels are subtracted so the column fits inside the participants list border
            // without bringing back the horizontal bar.
            columnHeader2.Width = lvParticipants.Width - 2;
            BaseParticitooForm.ShowScrollBar(lvParticipants.Handle, 0, false);

        }

        private void lvSkypeContacts_SizeChanged(object sender, EventArgs e)
        {
            resizeListViews();
        }

        private void lvParticipants_SizeChanged(object sender, EventArgs e)
        {

        }

        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
        }

        private void lvSkypeContacts_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvSkypeContacts.SelectedItems.Count > 0)
            {
                // Only the first selected item is shown in the detail panel, even when several
                // rows are selected.
                SkypeUser u = lvSkypeContacts.SelectedItems[0].Tag as SkypeUser;
                skypeUserDetail1.SkypeUser = u;
            }
        }

        private void lvParticipants_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvParticipants.SelectedItems.Count > 0)
            {
                SkypeUser u = lvParticipants.SelectedItems[0].Tag as SkypeUser;


                skypeUserDetail1.SkypeUser = u;
            }
        }

        private void tslblButtonSelectScreenClicked(object sender, EventArgs e)
        {
            using (MonitorSelection mform = new MonitorSelection())
            {
                // The boundary changes only when the monitor dialog returns OK. Cancelling keeps
                // the current screen.
                if (DialogResult.OK == mform.ShowDialog())
                {
                    Screen s = mform.Monitor;
                    m_controller.SetBoundaries(s.Bounds);
                }
            }
        }

        private void SetSessionStartButton()
        {
            if (!m_controller.IsSessionRunning)
            {
                tsbtnStartStopSession.BackColor = System.Drawing.Color.FromArgb(127, 186, 0);
                tsbtnStartStopSession.HoverColor = System.Drawing.Color.FromArgb(163, 231, 16);
                tsbtnStartStopSession.Text = "Start Session";
            }
            else
            {
                tsbtnStartStopSession.BackColor = System.Drawing.Color.FromArgb(255, 0, 0);
                tsbtnStartStopSession.HoverColor = System.Drawing.Color.FromArgb(255, 68, 68);
                tsbtnStartStopSession.Text = "Stop Session";
            }
        }


        /// <summary>
        /// The client menu is enabled only when there are no participants and no session is
        /// running. Any participant, or a running session, locks the form in host mode.
        /// </summary>
        private void SetSwitchBackMode()
        {
            SetClientMenuStatus(((m_controller.Participants.Count == 0) && (!m_controller.IsSessionRunning)));
        }

        private void ToggleSession()
        {
            // Preferences are disabled while a session runs and re-enabled when it stops, so they
            // can only be edited between sessions.
            if (m_controller.IsSessionRunning)
            {
                preferencesToolStripMenuItem.Enabled = true;
                m_controller.StopSession();
            }
            else
            {
                preferencesToolStripMenuItem.Enabled = false;
                m_controller.StartSession();
                if (m_particitooProperties.MinimizeTray)
                {
                    MinimizeApplication();
                }
            }
            // The session state has just changed, so the mode, button and lists are refreshed from
            // the controller before the current topic text is pushed into the session.
            SetSwitchBackMode();
            SetSessionStartButton();
            updateContactsList();
            updateParticpantsList();
            // The topic is re-sent on every toggle, so a topic typed before the session started is
            // applied once it is running.
            m_controller.SetSessionTopic(this.borderTextBox1.Text);

        }
        private void tsbtnStartStopSession_OnLabelClicked(object sender, EventArgs e)
        {
            ToggleSession();
        }


        private void tsButtonSendInvitations_OnLabelClicked(object sender, EventArgs e)
        {
            m_controller.SendParticitantInvitation();
        }

        /// <summary>
        /// These hide, rather than override, the Form methods. Controller events are unsubscribed
        /// and re-subscribed only when the call is made through a ServerForm reference, not through
        /// a Form or Control reference.
        /// </summary>
        public new void Hide()
        {
            m_controller.UnsubscribeEvents();
            base.Hide();
        }

        public new void Show()
        {
            m_controller.SubscribeEvents();

            base.Show();
        }

        private void SkypeSessionForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Properties are saved before the manager is stopped, so colour and label changes made
            // in this run are kept.
            m_particitooProperties.Save();
            m_particitoomanager.Stop();
        }

        private void tbLabel_Click(object sender, EventArgs e)
        {
            if (!m_particitooProperties.UseLabel)
            {
                TSMessageBox tsmb = new TSMessageBox("Please enable 'Use cursor text' on Preferences", TBMesssageBoxType.Info);
                tsmb.OnOkClicked += mb_OnOkClicked;
                AddMessage(tsmb);
            }
        }

        private void tbLabel_TextChanged(object sender, System.EventArgs e)
        {
            // The label is always stored in the properties, but it is sent to the session only
            // while 'Use cursor text' is enabled.
            if (m_particitooProperties.UseLabel)
            {
                m_controller.SetLocalUserLabel(tbLabel.Text);
            }
            m_particitooProperties.UserLabel = tbLabel.Text;
        }


        private void panelColor_Click(object sender, EventArgs e)
        {
            // The colour dialog opens only when cursor colour is enabled; otherwise the user is
            // told where to enable it.
            if (m_particitooProperties.UseColor)
            {
                if (this.colorDialog1.ShowDialog() == DialogResult.OK)
                {
                    // The controller, the swatch and the stored properties are all updated from
                    // the same chosen colour, so the three stay consistent.
                    m_controller.SetLocalUserCursorColor(colorDialog1.Color);
                    this.panelColor.BackColor = colorDialog1.Color;
                    m_particitooProperties.UserColor = colorDialog1.Color.ToArgb();
                }

            }
            else
            {
                TSMessageBox tsmb = new TSMessageBox("Please enable 'Use cursor color' on Preferences", TBMesssageBoxType.Info);
                tsmb.OnOkClicked += mb_OnOkClicked;
                AddMessage(tsmb);
            }
        }

        private void addAsParticipantToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddParticipants();
        }

        private void lvSkypeContacts_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                this.contextMenuStripContacts.Show(lvSkypeContacts, e.Location);
            }
        }

        private void removeParticipantsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RemoveSelectedParticipants();
        }

        private void lvParticipants_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                this.contextMenuStripParticipant.Show(lvParticipants, e.Location);
            }
        }

        /// <summary>
        /// Create session wizard
        /// </summary>
        private void CreateWizard()
        {
            // The wizard is built once per form; later Load calls reuse the existing page set.
            if (m_wizard != null) return;

            m_wizard = new Melsarex.HostWizard.Wizard(this);

            Melsarex.HostWizard.BaseWizardPage p1 = new Melsarex.HostWizard.Introduction(m_particitooProperties);
            p1.HelpUrl = "http://www.sessionhost.example/help/#gettingstarted";
            m_wizard.AddPage(p1);

            Melsarex.HostWizard.BaseWizardPage p2 = new Melsarex.HostWizard.SelectParticipant(m_controller);
            p2.HelpUrl = "http://www.sessionhost.example/help/#selectparticipant";
            m_wizard.AddPage(p2);

            Melsarex.HostWizard.BaseWizardPage p3 = new Melsarex.HostWizard.SessionTopic(m_controller);
            p3.HelpUrl = "http://www.sessionhost.example/help/#sessiontopic";
            m_wizard.AddPage(p3);

            // The screen page is added only with multiple monitors, so the page count is six or
            // seven depending on the hardware.
            if (Screen.AllScreens.Count() > 1)
            {
                Melsarex.HostWizard.BaseWizardPage p4 = new Melsarex.HostWizard.SelectScreen(m_controller);
                p4.HelpUrl = "http://www.sessionhost.example/help/#multiplescreens";
                m_wizard.AddPage(p4);
            }

            Melsarex.HostWizard.BaseWizardPage p5 = new Melsarex.HostWizard.StartScreenSharing();
            p5.HelpUrl = "http://www.sessionhost.example/help/#screensharing";
            m_wizard.AddPage(p5);

            Melsarex.HostWizard.BaseWizardPage p6 = new Melsarex.HostWizard.CursorDisplayOptions(m_particitooProperties);
            p6.HelpUrl = "http://www.sessionhost.example/help/#cursors";
            m_wizard.AddPage(p6);

            Melsarex.HostWizard.BaseWizardPage p7 = new Melsarex.HostWizard.StartSession(m_controller, m_particitooProperties);
            p7.HelpUrl = "http://www.sessionhost.example/help/#startingsession";
            m_wizard.AddPage(p7);

            m_wizard.OnCancel += m_wizard_OnCancel;
            m_wizard.OnFinish += m_wizard_OnFinish;
        }

        void m_wizard_OnFinish(object sender, EventArgs e)
        {
            panelMain.Enabled = true;
        }

        void m_wizard_OnCancel(object sender, EventArgs e)
        {
            panelMain.Enabled = true;
        }

        private void StartWizard()
        {
            // The main panel stays disabled while the wizard runs, and is re-enabled only by the
            // wizard's finish or cancel event.
            panelMain.Enabled = false;
            m_wizard.Start();
        }

        private void borderTextBox1_TextChanged(object sender, EventArgs e)
        {
            // Every keystroke in the topic box is sent to the controller, not just the final text.
            m_controller.SetSessionTopic(this.borderTextBox1.Text);
        }

        private void tslbShowWizard_OnLabelClicked(object sender, EventArgs e)
        {
            StartWizard();
        }

    }
}
