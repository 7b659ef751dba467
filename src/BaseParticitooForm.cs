using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Melsarex.Licensing;
using Melsarex.UserControls;

namespace Melsarex
{
    /// <summary>
    /// What the program's windows share: the settings, the manager and the licence, the status
    /// icons, the tray icon, the menu (preferences, client mode) and the message area at the
    /// bottom, where queued TSMessageBoxes are shown one at a time.
    /// </summary>
    public class BaseParticitooForm : Form
    {
        public static ParticitooProperties m_particitooProperties;

        protected ParticitooManager m_particitoomanager;
        protected LicenseManager m_license;
        protected bool m_justPoppedFromTray = false;

        private Queue<TSMessageBox> m_messages = new Queue<TSMessageBox>();
        private TSMessageBox m_activeMessage;

        private System.ComponentModel.IContainer components = null;
        protected ImageList imageListStatusIcons;
        protected NotifyIcon notifyIcon;
        private MenuStrip menuStrip1;
        protected ToolStripMenuItem particitooToolStripMenuItem;
        protected ToolStripMenuItem preferencesToolStripMenuItem;
        private ToolStripMenuItem clientModeToolStripMenuItem;
        private Panel panelMessages;

        [DllImport("user32.dll")]
        public static extern bool ShowScrollBar(IntPtr hWnd, int wBar, bool bShow);

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.imageListStatusIcons = new System.Windows.Forms.ImageList(this.components);
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.particitooToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.preferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clientModeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panelMessages = new System.Windows.Forms.Panel();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageListStatusIcons
            // 
            this.imageListStatusIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            this.imageListStatusIcons.ImageSize = new System.Drawing.Size(16, 16);
            this.imageListStatusIcons.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // notifyIcon
            // 
            this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.particitooToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(668, 24);
            this.menuStrip1.TabIndex = 0;
            // 
            // particitooToolStripMenuItem
            // 
            this.particitooToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.preferencesToolStripMenuItem,
            this.clientModeToolStripMenuItem});
            this.particitooToolStripMenuItem.Name = "particitooToolStripMenuItem";
            this.particitooToolStripMenuItem.Size = new System.Drawing.Size(68, 20);
            this.particitooToolStripMenuItem.Text = "Particitoo";
            // 
            // preferencesToolStripMenuItem
            // 
            this.preferencesToolStripMenuItem.Name = "preferencesToolStripMenuItem";
            this.preferencesToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.preferencesToolStripMenuItem.Text = "Preferences...";
            this.preferencesToolStripMenuItem.Click += new System.EventHandler(this.preferencesToolStripMenuItem_Click);
            // 
            // clientModeToolStripMenuItem
            // 
            this.clientModeToolStripMenuItem.Name = "clientModeToolStripMenuItem";
            this.clientModeToolStripMenuItem.Size = new System.Drawing.Size(200, 22);
            this.clientModeToolStripMenuItem.Text = "Join a session (participant)";
            this.clientModeToolStripMenuItem.Click += new System.EventHandler(this.clientModeToolStripMenuItem_Click);
            // 
            // panelMessages
            // 
            this.panelMessages.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelMessages.Location = new System.Drawing.Point(0, 421);
            this.panelMessages.Name = "panelMessages";
            this.panelMessages.Size = new System.Drawing.Size(668, 57);
            this.panelMessages.TabIndex = 1;
            // 
            // BaseParticitooForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(668, 478);
            this.Controls.Add(this.panelMessages);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "BaseParticitooForm";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public BaseParticitooForm()
        {
            InitializeComponent();
        }

        #region Messages

        /// <summary>
        /// Queues a message; it is shown when the ones before it are closed. Safe from any thread.
        /// </summary>
        public void AddMessage(TSMessageBox mb)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<TSMessageBox>(AddMessage), mb);
                return;
            }
            mb.Disposed += message_Disposed;
            m_messages.Enqueue(mb);
            if (m_activeMessage == null)
            {
                ShowNextMessage();
            }
        }

        /// <summary>
        /// Closes the message shown and shows the next one.
        /// </summary>
        public void CloseActiveMessage()
        {
            if (m_activeMessage != null)
            {
                m_activeMessage.Dispose();
            }
        }

        private void ShowNextMessage()
        {
            m_activeMessage = (m_messages.Count > 0) ? m_messages.Dequeue() : null;
            if (m_activeMessage != null)
            {
                m_activeMessage.Dock = DockStyle.Fill;
                panelMessages.Controls.Add(m_activeMessage);
            }
        }

        /* A box is disposed when it is closed or times out. */
        private void message_Disposed(object sender, EventArgs e)
        {
            if (sender == m_activeMessage && !this.Disposing)
            {
                ShowNextMessage();
            }
        }

        protected void mb_OnOkClicked(object sender, EventArgs e)
        {
            CloseActiveMessage();
        }

        protected void mb_OnCancelClicked(object sender, EventArgs e)
        {
            CloseActiveMessage();
        }

        #endregion

        #region Menu and tray

        /// <summary>
        /// The client-mode item is offered only when the host window allows it.
        /// </summary>
        protected void SetClientMenuStatus(bool enabled)
        {
            clientModeToolStripMenuItem.Enabled = enabled;
        }

        private void preferencesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (PreferencesForm f = new PreferencesForm(m_particitooProperties))
            {
                f.ShowDialog(this);
            }
        }

        private void clientModeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            m_particitoomanager.ShowClientWindow();
        }

        /// <summary>
        /// Hides the window to the tray; the tray icon brings it back.
        /// </summary>
        protected void MinimizeApplication()
        {
            notifyIcon.Visible = true;
            base.Hide();
        }

        private void notifyIcon_Click(object sender, EventArgs e)
        {
            notifyIcon.Visible = false;
            m_justPoppedFromTray = true;
            base.Show();
            this.WindowState = FormWindowState.Normal;
            this.Activate();
        }

        #endregion
    }
}
