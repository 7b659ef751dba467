/*
 * Wizard step that shows and edits the cursor options of a ParticitooProperties object: two flag
 * bits in ServerFlags and a pointer size. The constructor loads the stored values into the
 * controls, and moving the trackbar only refreshes the percent label. Values are written back and
 * saved only when Remember settings is clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Melsarex.HostWizard
{
    public class CursorDisplayOptions : BaseWizardPage
    {
        private System.ComponentModel.IContainer components;
        private Label lblPointerSize;
        private CheckBox cbColors;
        private TrackBar tbPointerSize;
        private CheckBox cbLabels;
        private Label labelPointerSize;
        private Button buttonRemember;
        private ParticitooProperties m_properties = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CursorDisplayOptions));
            this.lblPointerSize = new System.Windows.Forms.Label();
            this.cbColors = new System.Windows.Forms.CheckBox();
            this.tbPointerSize = new System.Windows.Forms.TrackBar();
            this.cbLabels = new System.Windows.Forms.CheckBox();
            this.labelPointerSize = new System.Windows.Forms.Label();
            this.buttonRemember = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.tbPointerSize)).BeginInit();
            this.SuspendLayout();
            // 
            // lblPointerSize
            // 
            this.lblPointerSize.AutoSize = true;
            this.lblPointerSize.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPointerSize.Location = new System.Drawing.Point(401, 176);
            this.lblPointerSize.Name = "lblPointerSize";
            this.lblPointerSize.Size = new System.Drawing.Size(49, 16);
            this.lblPointerSize.TabIndex = 60;
            this.lblPointerSize.Text = "100 %";
            // 
            // cbColors
            // 
            this.cbColors.AutoSize = true;
            this.cbColors.BackColor = System.Drawing.Color.Transparent;
            this.cbColors.Location = new System.Drawing.Point(263, 120);
            this.cbColors.Name = "cbColors";
            this.cbColors.Size = new System.Drawing.Size(231, 17);
            this.cbColors.TabIndex = 56;
            this.cbColors.Text = "Use colored cursors (user can set the color)";
            this.cbColors.UseVisualStyleBackColor = false;
            // 
            // tbPointerSize
            // 
            this.tbPointerSize.BackColor = System.Drawing.Color.White;
            this.tbPointerSize.Location = new System.Drawing.Point(343, 195);
            this.tbPointerSize.Maximum = 20;
            this.tbPointerSize.Minimum = 5;
            this.tbPointerSize.Name = "tbPointerSize";
            this.tbPointerSize.Size = new System.Drawing.Size(124, 45);
            this.tbPointerSize.TabIndex = 59;
            this.tbPointerSize.Value = 5;
            this.tbPointerSize.ValueChanged += new System.EventHandler(this.tbPointerSize_ValueChanged_1);
            // 
            // cbLabels
            // 
            this.cbLabels.AutoSize = true;
            this.cbLabels.BackColor = System.Drawing.Color.Transparent;
            this.cbLabels.Location = new System.Drawing.Point(263, 143);
            this.cbLabels.Name = "cbLabels";
            this.cbLabels.Size = new System.Drawing.Size(216, 17);
            this.cbLabels.TabIndex = 57;
            this.cbLabels.Text = "Use cursor text (user can set cursor text)";
            this.cbLabels.UseVisualStyleBackColor = false;
            // 
            // labelPointerSize
            // 
            this.labelPointerSize.AutoSize = true;
            this.labelPointerSize.BackColor = System.Drawing.Color.Transparent;
            this.labelPointerSize.Location = new System.Drawing.Point(260, 179);
            this.labelPointerSize.Name = "labelPointerSize";
            this.labelPointerSize.Size = new System.Drawing.Size(58, 13);
            this.labelPointerSize.TabIndex = 58;
            this.labelPointerSize.Text = "Cursor size";
            // 
            // buttonRemember
            // 
            this.buttonRemember.Location = new System.Drawing.Point(388, 246);
            this.buttonRemember.Name = "buttonRemember";
            this.buttonRemember.Size = new System.Drawing.Size(106, 23);
            this.buttonRemember.TabIndex = 61;
            this.buttonRemember.Text = "Remember settings";
            this.buttonRemember.UseVisualStyleBackColor = true;
            this.buttonRemember.Click += new System.EventHandler(this.buttonRemember_Click);
            // 
            // CursorDisplayOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 351);
            this.Controls.Add(this.buttonRemember);
            this.Controls.Add(this.lblPointerSize);
            this.Controls.Add(this.cbColors);
            this.Controls.Add(this.tbPointerSize);
            this.Controls.Add(this.cbLabels);
            this.Controls.Add(this.labelPointerSize);
            this.HasFinish = true;
            this.HasNext = true;
            this.HasPrevious = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "CursorDisplayOptions";
            this.StepText = "Choose cursor appearance";
            this.Text = "CursorDisplayOptions";
            this.Controls.SetChildIndex(this.labelPointerSize, 0);
            this.Controls.SetChildIndex(this.cbLabels, 0);
            this.Controls.SetChildIndex(this.tbPointerSize, 0);
            this.Controls.SetChildIndex(this.cbColors, 0);
            this.Controls.SetChildIndex(this.lblPointerSize, 0);
            this.Controls.SetChildIndex(this.buttonRemember, 0);
            ((System.ComponentModel.ISupportInitialize)(this.tbPointerSize)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// InitializeComponent must run before SetUIControls, which reads m_properties into the
        /// controls it creates; a null p fails there.
        /// </summary>
        public CursorDisplayOptions(ParticitooProperties p)
        {
            m_properties = p;
            InitializeComponent();

            this.SetUIControls();
        }

        private void SetUIControls()
        {
            // A flag counts as set only when all of its bits are present in ServerFlags.
            this.cbColors.Checked = ( TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_COLOR == (m_properties.ServerFlags & TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_COLOR) );
            this.cbLabels.Checked = ( TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_TEXT == (m_properties.ServerFlags & TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_TEXT) );
            // Clamps into the trackbar's 5..20 range, since an out-of-range Value throws: 25
            // becomes 20, 3 becomes 5.
            this.tbPointerSize.Value = Math.Min(Math.Max(this.tbPointerSize.Minimum, m_properties.PointerSize), this.tbPointerSize.Maximum);
            // Needed because ValueChanged does not fire when the value stays 5, which would leave
            // the designer text "100 %".
            this.SetPointerSizeLabel(this.tbPointerSize.Value);
        }

        private void SetPointerSizeLabel(int value)
        {
            // Each step is ten percent: 5 shows "50 %" and 20 shows "200 %".
            this.lblPointerSize.Text = String.Format("{0} %",value * 10);
        }

        private void tbPointerSize_ValueChanged(object sender, EventArgs e)
        {
            this.SetPointerSizeLabel(this.tbPointerSize.Value);
        }

        /// <summary>
        /// Sets or clears each flag bit without touching the other bits of ServerFlags.
        /// </summary>
        private void UpdateSettings()
        {
            if (cbColors.Checked)
            {
                m_properties.ServerFlags |= TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_COLOR;
            }
            else
            {
                m_properties.ServerFlags &= ~TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_COLOR;
            }
            if (cbLabels.Checked)
            {
                m_properties.ServerFlags |= TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_TEXT;
            }
            else
            {
                m_properties.ServerFlags &= ~TeamShareWrapper.TEAMSHARE_FLAG_CURSOR_TEXT;
            }
            m_properties.PointerSize = tbPointerSize.Value;
        }

        /// <summary>
        /// Runs UpdateSettings first so that Save stores the current control state.
        /// </summary>
        private void buttonRemember_Click(object sender, EventArgs e)
        {
            this.UpdateSettings();
            m_properties.Save();
        }

        private void tbPointerSize_ValueChanged_1(object sender, EventArgs e)
        {
            this.SetPointerSizeLabel(this.tbPointerSize.Value);
        }
    }
}
