using System;
using System.IO;
using System.Windows.Forms;

namespace Melsarex.HostWizard
{
    /// <summary>
    /// The wizard's first page: what the wizard does, and whether it shows at start.
    /// </summary>
    public class Introduction : BaseWizardPage
    {
        private RichTextBox richTextBox1;
        private CheckBox cbShowWizard;
        private ParticitooProperties m_properties = null;

        private void InitializeComponent()
        {
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.cbShowWizard = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.Color.White;
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox1.Location = new System.Drawing.Point(183, 45);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(378, 220);
            this.richTextBox1.TabIndex = 3;
            this.richTextBox1.Text = "";
            // 
            // cbShowWizard
            // 
            this.cbShowWizard.AutoSize = true;
            this.cbShowWizard.Checked = true;
            this.cbShowWizard.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbShowWizard.Location = new System.Drawing.Point(183, 288);
            this.cbShowWizard.Name = "cbShowWizard";
            this.cbShowWizard.Size = new System.Drawing.Size(139, 17);
            this.cbShowWizard.TabIndex = 26;
            this.cbShowWizard.Text = "Always show this wizard";
            this.cbShowWizard.UseVisualStyleBackColor = true;
            // 
            // Introduction
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 351);
            this.Controls.Add(this.cbShowWizard);
            this.Controls.Add(this.richTextBox1);
            this.HasFinish = true;
            this.HasNext = true;
            this.Name = "Introduction";
            this.StepText = "Welcome";
            this.Text = "Session Wizard";
            this.Load += new System.EventHandler(this.Introduction_Load);
            this.Controls.SetChildIndex(this.richTextBox1, 0);
            this.Controls.SetChildIndex(this.cbShowWizard, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public Introduction(ParticitooProperties properties)
        {
            m_properties = properties;
            InitializeComponent();

            // The saved setting replaces the designer's default, as on the StartSession page.
            cbShowWizard.Checked = m_properties.AutoStartWizard;

            this.OnFinishClicked += new EventHandler(Introduction_OnFinishClicked);
        }

        void Introduction_OnFinishClicked(object sender, EventArgs e)
        {
            m_properties.AutoStartWizard = cbShowWizard.Checked;
            m_properties.Save();
        }

        private void Introduction_Load(object sender, EventArgs e)
        {
            using (Stream s = GenerateStreamFromString(Melsarex.Properties.Resources.introduction))
            {
                richTextBox1.LoadFile(s, RichTextBoxStreamType.RichText);
            }
        }
    }
}
