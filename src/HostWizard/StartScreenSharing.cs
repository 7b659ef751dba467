using System;
using System.Windows.Forms;

namespace Melsarex.HostWizard
{
    /// <summary>
    /// Tells the host to share the screen with the participants in Skype; the program doesn't share it.
    /// </summary>
    public class StartScreenSharing : BaseWizardPage
    {
        private Label lblShareScreen;

        private void InitializeComponent()
        {
            this.lblShareScreen = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lblShareScreen
            // 
            this.lblShareScreen.BackColor = System.Drawing.Color.Transparent;
            this.lblShareScreen.Location = new System.Drawing.Point(183, 45);
            this.lblShareScreen.Name = "lblShareScreen";
            this.lblShareScreen.Size = new System.Drawing.Size(378, 120);
            this.lblShareScreen.TabIndex = 3;
            this.lblShareScreen.Text = "The participants need to see your screen to point at it: call them in Skype and share your "
                + "screen in that call, then come back here.";
            // 
            // StartScreenSharing
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 351);
            this.Controls.Add(this.lblShareScreen);
            this.HasFinish = true;
            this.HasNext = true;
            this.HasPrevious = true;
            this.Name = "StartScreenSharing";
            this.StepText = "Share your screen";
            this.Text = "Session Wizard";
            this.Controls.SetChildIndex(this.lblShareScreen, 0);
            this.ResumeLayout(false);
        }

        public StartScreenSharing()
        {
            InitializeComponent();
        }
    }
}
