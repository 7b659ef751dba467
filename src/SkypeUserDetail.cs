using System;
using System.Drawing;
using System.Windows.Forms;

using Melsarex.Properties;

namespace Melsarex
{
    /// <summary>
    /// The selected contact: avatar, name, handle and status icon, with Call and Invite buttons
    /// and, in server mode when ShowAddRemoveBuddies is set, Add or Remove as a participant.
    /// </summary>
    public class SkypeUserDetail : UserControl
    {
        private PictureBox pictureBoxAvatar;
        private PictureBox pictureBoxStatus;
        private Label labelName;
        private Label labelHandle;
        private Button buttonCall;
        private Button buttonInvite;
        private Button buttonAdd;
        private Button buttonRemove;

        private SkypeUser m_user;
        private bool m_serverMode = false;
        private bool m_showAddRemove = false;

        public event UserDetailEvent OnUserCall;
        public event UserDetailEvent OnUserInvited;
        public event UserDetailEvent OnBuddyAddClick;
        public event UserDetailEvent OnBuddyRemoveClick;

        private void InitializeComponent()
        {
            this.pictureBoxAvatar = new System.Windows.Forms.PictureBox();
            this.pictureBoxStatus = new System.Windows.Forms.PictureBox();
            this.labelName = new System.Windows.Forms.Label();
            this.labelHandle = new System.Windows.Forms.Label();
            this.buttonCall = new System.Windows.Forms.Button();
            this.buttonInvite = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.buttonRemove = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAvatar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStatus)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBoxAvatar
            // 
            this.pictureBoxAvatar.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxAvatar.Name = "pictureBoxAvatar";
            this.pictureBoxAvatar.Size = new System.Drawing.Size(96, 96);
            this.pictureBoxAvatar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBoxAvatar.TabIndex = 0;
            this.pictureBoxAvatar.TabStop = false;
            // 
            // pictureBoxStatus
            // 
            this.pictureBoxStatus.Location = new System.Drawing.Point(104, 4);
            this.pictureBoxStatus.Name = "pictureBoxStatus";
            this.pictureBoxStatus.Size = new System.Drawing.Size(16, 16);
            this.pictureBoxStatus.TabIndex = 1;
            this.pictureBoxStatus.TabStop = false;
            // 
            // labelName
            // 
            this.labelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelName.Location = new System.Drawing.Point(124, 4);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(124, 20);
            this.labelName.TabIndex = 2;
            // 
            // labelHandle
            // 
            this.labelHandle.ForeColor = System.Drawing.Color.Gray;
            this.labelHandle.Location = new System.Drawing.Point(104, 24);
            this.labelHandle.Name = "labelHandle";
            this.labelHandle.Size = new System.Drawing.Size(144, 16);
            this.labelHandle.TabIndex = 3;
            // 
            // buttonCall
            // 
            this.buttonCall.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonCall.Location = new System.Drawing.Point(104, 48);
            this.buttonCall.Name = "buttonCall";
            this.buttonCall.Size = new System.Drawing.Size(70, 23);
            this.buttonCall.TabIndex = 4;
            this.buttonCall.Text = "Call";
            this.buttonCall.Click += new System.EventHandler(this.buttonCall_Click);
            // 
            // buttonInvite
            // 
            this.buttonInvite.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonInvite.Location = new System.Drawing.Point(178, 48);
            this.buttonInvite.Name = "buttonInvite";
            this.buttonInvite.Size = new System.Drawing.Size(70, 23);
            this.buttonInvite.TabIndex = 5;
            this.buttonInvite.Text = "Invite";
            this.buttonInvite.Click += new System.EventHandler(this.buttonInvite_Click);
            // 
            // buttonAdd
            // 
            this.buttonAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonAdd.Location = new System.Drawing.Point(104, 77);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(144, 23);
            this.buttonAdd.TabIndex = 6;
            this.buttonAdd.Text = "Add to participants";
            this.buttonAdd.Visible = false;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // buttonRemove
            // 
            this.buttonRemove.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonRemove.Location = new System.Drawing.Point(104, 77);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.Size = new System.Drawing.Size(144, 23);
            this.buttonRemove.TabIndex = 7;
            this.buttonRemove.Text = "Remove from participants";
            this.buttonRemove.Visible = false;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // SkypeUserDetail
            // 
            this.Controls.Add(this.buttonRemove);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonInvite);
            this.Controls.Add(this.buttonCall);
            this.Controls.Add(this.labelHandle);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.pictureBoxStatus);
            this.Controls.Add(this.pictureBoxAvatar);
            this.Name = "SkypeUserDetail";
            this.Size = new System.Drawing.Size(248, 148);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxAvatar)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxStatus)).EndInit();
            this.ResumeLayout(false);
        }

        public SkypeUserDetail()
        {
            InitializeComponent();
            updateDetails();
        }

        #region Properties

        public SkypeUser SkypeUser
        {
            get { return m_user; }
            set { m_user = value; updateDetails(); }
        }

        /// <summary>
        /// The status icons, indexed by SkypeUserStatus.
        /// </summary>
        public ImageList StatusImageList { get; set; }

        public bool ShowAddRemoveBuddies
        {
            get { return m_showAddRemove; }
            set { m_showAddRemove = value; updateDetails(); }
        }

        public Color ButtonHoverColor
        {
            get { return buttonCall.FlatAppearance.MouseOverBackColor; }
            set
            {
                foreach (Button b in new Button[] { buttonCall, buttonInvite, buttonAdd, buttonRemove })
                {
                    b.FlatAppearance.MouseOverBackColor = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// The host's window: Add and Remove are offered (as ShowAddRemoveBuddies allows).
        /// </summary>
        public void SetServerMode()
        {
            m_serverMode = true;
            updateDetails();
        }

        /// <summary>
        /// Shows the contact's current state.
        /// </summary>
        public void updateDetails()
        {
            bool has = (m_user != null);
            pictureBoxAvatar.Image = has ? (m_user.Avatar ?? Resources.unknown_avatar) : null;
            labelName.Text = has ? m_user.FullName : "";
            labelHandle.Text = has ? m_user.Partnerhandle : "";
            int status = has ? (int)m_user.Status : -1;
            pictureBoxStatus.Image = (StatusImageList != null && status >= 0 && status < StatusImageList.Images.Count) ? StatusImageList.Images[status] : null;
            buttonCall.Enabled = buttonInvite.Enabled = has;
            buttonAdd.Visible = m_serverMode && m_showAddRemove && has && !m_user.IsParticipant;
            buttonRemove.Visible = m_serverMode && m_showAddRemove && has && m_user.IsParticipant;
        }

        private void Raise(UserDetailEvent h)
        {
            if (h != null) h(this, new UserDetailEventArgs(m_user));
        }

        private void buttonCall_Click(object sender, EventArgs e)
        {
            Raise(OnUserCall);
        }

        private void buttonInvite_Click(object sender, EventArgs e)
        {
            Raise(OnUserInvited);
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            Raise(OnBuddyAddClick);
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            Raise(OnBuddyRemoveClick);
        }
    }
}
