namespace Melsarex.HostWizard
{
    partial class StartSession
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartSession));
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.tsbtnStartStopSession = new Melsarex.UserControls.TSLabelButton();
            this.cbShowWziard = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.Color.White;
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox1.Location = new System.Drawing.Point(183, 45);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(378, 169);
            this.richTextBox1.TabIndex = 3;
            this.richTextBox1.Text = "";
            // 
            // tsbtnStartStopSession
            // 
            this.tsbtnStartStopSession.BackColor = System.Drawing.Color.FromArgb(127, 186, 0);
            this.tsbtnStartStopSession.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("tsbtnStartStopSession.BackgroundImage")));
            this.tsbtnStartStopSession.HoverColor = System.Drawing.Color.FromArgb(163, 231, 16);
            this.tsbtnStartStopSession.Location = new System.Drawing.Point(304, 249);
            this.tsbtnStartStopSession.Name = "tsbtnStartStopSession";
            this.tsbtnStartStopSession.Size = new System.Drawing.Size(135, 24);
            this.tsbtnStartStopSession.TabIndex = 25;
            this.tsbtnStartStopSession.Text = "Start Session";
            this.tsbtnStartStopSession.ToolTipText = "Start the Particitoo session";
            this.tsbtnStartStopSession.OnLabelClicked += new Melsarex.UserControls.ButtonClickEvent(this.tsbtnStartStopSession_OnLabelClicked);
            // 
            // cbShowWziard
            // 
            this.cbShowWziard.AutoSize = true;
            this.cbShowWziard.Checked = true;
            this.cbShowWziard.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbShowWziard.Location = new System.Drawing.Point(183, 288);
            this.cbShowWziard.Name = "cbShowWziard";
            this.cbShowWziard.Size = new System.Drawing.Size(139, 17);
            this.cbShowWziard.TabIndex = 26;
            this.cbShowWziard.Text = "Always show this wizard";
            this.cbShowWziard.UseVisualStyleBackColor = true;
            // 
            // StartSession
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(584, 351);
            this.Controls.Add(this.cbShowWziard);
            this.Controls.Add(this.tsbtnStartStopSession);
            this.Controls.Add(this.richTextBox1);
            this.HasFinish = true;
            this.HasNext = true;
            this.HasPrevious = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "StartSession";
            this.StepText = "Start the session";
            this.Text = "StartSession";
            this.Load += new System.EventHandler(this.StartSession_Load);
            this.Controls.SetChildIndex(this.richTextBox1, 0);
            this.Controls.SetChildIndex(this.tsbtnStartStopSession, 0);
            this.Controls.SetChildIndex(this.cbShowWziard, 0);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.RichTextBox richTextBox1;
        private Melsarex.UserControls.TSLabelButton tsbtnStartStopSession;
        private System.Windows.Forms.CheckBox cbShowWziard;
    }
}
