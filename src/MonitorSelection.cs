using System;
using System.Windows.Forms;

using Melsarex.UserControls;

namespace Melsarex
{
    /// <summary>
    /// Asks on which screen the cursors will appear; Monitor is the chosen Screen. OK is enabled
    /// only after a choice.
    /// </summary>
    public class MonitorSelection : Form
    {
        private System.ComponentModel.IContainer components = null;
        private MonitorSelect monitorSelect1;
        private Button buttonOK;
        private Button buttonCancel;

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
            this.monitorSelect1 = new Melsarex.UserControls.MonitorSelect();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // monitorSelect1
            // 
            this.monitorSelect1.Location = new System.Drawing.Point(12, 12);
            this.monitorSelect1.Name = "monitorSelect1";
            this.monitorSelect1.Size = new System.Drawing.Size(378, 180);
            this.monitorSelect1.TabIndex = 0;
            this.monitorSelect1.OnMonitorSelected += new Melsarex.UserControls.MonitorSelectEvent(this.monitorSelect1_OnMonitorSelected);
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(234, 204);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(315, 204);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // MonitorSelection
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(402, 239);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.monitorSelect1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MonitorSelection";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Select screen";
            this.ResumeLayout(false);
        }

        public MonitorSelection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The chosen screen; null before a choice.
        /// </summary>
        public Screen Monitor { get; private set; }

        private void monitorSelect1_OnMonitorSelected(object sender, MonitorSelectEventArgs e)
        {
            Monitor = e.Monitor;
            buttonOK.Enabled = true;
        }
    }
}
