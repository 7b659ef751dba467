using System;
using System.Windows.Forms;

using Melsarex.UserControls;
using TeamShareSkype;

namespace Melsarex.HostWizard
{
    /// <summary>
    /// The screen the participants' cursors move on, when there is more than one.
    /// </summary>
    public class SelectScreen : BaseWizardPage
    {
        private Label lblScreen;
        private MonitorSelect monitorSelect1;
        private ServerController m_controller = null;

        private void InitializeComponent()
        {
            this.lblScreen = new System.Windows.Forms.Label();
            this.monitorSelect1 = new Melsarex.UserControls.MonitorSelect();
            this.SuspendLayout();
            // 
            // lblScreen
            // 
            this.lblScreen.AutoSize = true;
            this.lblScreen.BackColor = System.Drawing.Color.Transparent;
            this.lblScreen.Location = new System.Drawing.Point(183, 60);
            this.lblScreen.Name = "lblScreen";
            this.lblScreen.Size = new System.Drawing.Size(280, 13);
            this.lblScreen.TabIndex = 3;
            this.lblScreen.Text = "Choose the screen on which the participants' cursors appear.";
            // 
            // monitorSelect1
            // 
            this.monitorSelect1.Location = new System.Drawing.Point(183, 85);
            this.monitorSelect1.Name = "monitorSelect1";
            this.monitorSelect1.Size = new System.Drawing.Size(378, 180);
            this.monitorSelect1.TabIndex = 4;
            this.monitorSelect1.OnMonitorSelected += new Melsarex.UserControls.MonitorSelectEvent(this.monitorSelect1_OnMonitorSelected);
            // 
            // SelectScreen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 351);
            this.Controls.Add(this.monitorSelect1);
            this.Controls.Add(this.lblScreen);
            this.HasFinish = true;
            this.HasNext = true;
            this.HasPrevious = true;
            this.Name = "SelectScreen";
            this.StepText = "Select the screen";
            this.Text = "Session Wizard";
            this.Controls.SetChildIndex(this.lblScreen, 0);
            this.Controls.SetChildIndex(this.monitorSelect1, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public SelectScreen(ServerController controller)
        {
            m_controller = controller;
            InitializeComponent();
        }

        private void monitorSelect1_OnMonitorSelected(object sender, MonitorSelectEventArgs e)
        {
            m_controller.SetBoundaries(e.Monitor.Bounds);
        }
    }
}
