using System;
using System.Windows.Forms;

namespace Melsarex
{
    /// <summary>
    /// The preferences: cursor colour, cursor text and minimizing to the tray when a session
    /// starts. OK saves them in the ParticitooProperties.
    /// </summary>
    public class PreferencesForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private CheckBox cbColors;
        private CheckBox cbLabels;
        private CheckBox cbMinimizeTray;
        private Button buttonOK;
        private Button buttonCancel;
        private ParticitooProperties m_properties;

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
            this.cbColors = new System.Windows.Forms.CheckBox();
            this.cbLabels = new System.Windows.Forms.CheckBox();
            this.cbMinimizeTray = new System.Windows.Forms.CheckBox();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // cbColors
            // 
            this.cbColors.AutoSize = true;
            this.cbColors.Location = new System.Drawing.Point(12, 12);
            this.cbColors.Name = "cbColors";
            this.cbColors.Size = new System.Drawing.Size(107, 17);
            this.cbColors.TabIndex = 0;
            this.cbColors.Text = "Use cursor color";
            this.cbColors.UseVisualStyleBackColor = true;
            // 
            // cbLabels
            // 
            this.cbLabels.AutoSize = true;
            this.cbLabels.Location = new System.Drawing.Point(12, 35);
            this.cbLabels.Name = "cbLabels";
            this.cbLabels.Size = new System.Drawing.Size(101, 17);
            this.cbLabels.TabIndex = 1;
            this.cbLabels.Text = "Use cursor text";
            this.cbLabels.UseVisualStyleBackColor = true;
            // 
            // cbMinimizeTray
            // 
            this.cbMinimizeTray.AutoSize = true;
            this.cbMinimizeTray.Location = new System.Drawing.Point(12, 58);
            this.cbMinimizeTray.Name = "cbMinimizeTray";
            this.cbMinimizeTray.Size = new System.Drawing.Size(238, 17);
            this.cbMinimizeTray.TabIndex = 2;
            this.cbMinimizeTray.Text = "Minimize to the tray when a session starts";
            this.cbMinimizeTray.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(116, 90);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(197, 90);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // PreferencesForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(284, 125);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.cbMinimizeTray);
            this.Controls.Add(this.cbLabels);
            this.Controls.Add(this.cbColors);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PreferencesForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Preferences";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public PreferencesForm(ParticitooProperties properties)
        {
            m_properties = properties;
            InitializeComponent();

            cbColors.Checked = m_properties.UseColor;
            cbLabels.Checked = m_properties.UseLabel;
            cbMinimizeTray.Checked = m_properties.MinimizeTray;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Only the two cursor bits change; other ServerFlags bits stay as they were.
            m_properties.ServerFlags &= ~(TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_COLOR | TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_TEXT);
            if (cbColors.Checked) m_properties.ServerFlags |= TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_COLOR;
            if (cbLabels.Checked) m_properties.ServerFlags |= TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_TEXT;
            m_properties.MinimizeTray = cbMinimizeTray.Checked;
            m_properties.Save();
        }
    }
}
