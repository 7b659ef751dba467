using System;
using System.Windows.Forms;

using TeamShareSkype;

namespace Melsarex.HostWizard
{
    /// <summary>
    /// The session's topic, sent to the participants through the controller.
    /// </summary>
    public class SessionTopic : BaseWizardPage
    {
        private Label lblTopic;
        private TextBox tbTopic;
        private ServerController m_controller = null;

        private void InitializeComponent()
        {
            this.lblTopic = new System.Windows.Forms.Label();
            this.tbTopic = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // lblTopic
            // 
            this.lblTopic.AutoSize = true;
            this.lblTopic.BackColor = System.Drawing.Color.Transparent;
            this.lblTopic.Location = new System.Drawing.Point(183, 60);
            this.lblTopic.Name = "lblTopic";
            this.lblTopic.Size = new System.Drawing.Size(260, 13);
            this.lblTopic.TabIndex = 3;
            this.lblTopic.Text = "What is the session about? The participants will see it.";
            // 
            // tbTopic
            // 
            this.tbTopic.Location = new System.Drawing.Point(183, 80);
            this.tbTopic.Name = "tbTopic";
            this.tbTopic.Size = new System.Drawing.Size(378, 20);
            this.tbTopic.TabIndex = 4;
            this.tbTopic.TextChanged += new System.EventHandler(this.tbTopic_TextChanged);
            // 
            // SessionTopic
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 351);
            this.Controls.Add(this.tbTopic);
            this.Controls.Add(this.lblTopic);
            this.HasFinish = true;
            this.HasNext = true;
            this.HasPrevious = true;
            this.Name = "SessionTopic";
            this.StepText = "Session topic";
            this.Text = "Session Wizard";
            this.VisibleChanged += new System.EventHandler(this.SessionTopic_VisibleChanged);
            this.Controls.SetChildIndex(this.lblTopic, 0);
            this.Controls.SetChildIndex(this.tbTopic, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public SessionTopic(ServerController controller)
        {
            m_controller = controller;
            InitializeComponent();
        }

        private void SessionTopic_VisibleChanged(object sender, EventArgs e)
        {
            // The topic may have been set in the host window since the page was last shown.
            if (this.Visible) tbTopic.Text = m_controller.SessionTopic;
        }

        private void tbTopic_TextChanged(object sender, EventArgs e)
        {
            m_controller.SetSessionTopic(tbTopic.Text);
        }
    }
}
