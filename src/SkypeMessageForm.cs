using System;
using System.Windows.Forms;

namespace Melsarex
{
    /// <summary>
    /// Lets the host edit Message and send it to SkypeUser as a Skype chat message.
    /// </summary>
    public class SkypeMessageForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Label labelTo;
        private TextBox textBoxMessage;
        private Button buttonSend;
        private Button buttonCancel;
        private SkypeUser m_user;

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
            this.labelTo = new System.Windows.Forms.Label();
            this.textBoxMessage = new System.Windows.Forms.TextBox();
            this.buttonSend = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelTo
            // 
            this.labelTo.Location = new System.Drawing.Point(12, 9);
            this.labelTo.Name = "labelTo";
            this.labelTo.Size = new System.Drawing.Size(360, 16);
            this.labelTo.TabIndex = 0;
            // 
            // textBoxMessage
            // 
            this.textBoxMessage.Location = new System.Drawing.Point(12, 30);
            this.textBoxMessage.Multiline = true;
            this.textBoxMessage.Name = "textBoxMessage";
            this.textBoxMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBoxMessage.Size = new System.Drawing.Size(360, 120);
            this.textBoxMessage.TabIndex = 1;
            // 
            // buttonSend
            // 
            this.buttonSend.Location = new System.Drawing.Point(216, 160);
            this.buttonSend.Name = "buttonSend";
            this.buttonSend.Size = new System.Drawing.Size(75, 23);
            this.buttonSend.TabIndex = 2;
            this.buttonSend.Text = "Send";
            this.buttonSend.UseVisualStyleBackColor = true;
            this.buttonSend.Click += new System.EventHandler(this.buttonSend_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(297, 160);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // SkypeMessageForm
            // 
            this.AcceptButton = this.buttonSend;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(384, 195);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSend);
            this.Controls.Add(this.textBoxMessage);
            this.Controls.Add(this.labelTo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SkypeMessageForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Send a Skype message";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public SkypeMessageForm()
        {
            InitializeComponent();
        }

        #region Properties

        public SkypeUser SkypeUser
        {
            get { return m_user; }
            set
            {
                m_user = value;
                labelTo.Text = (value != null) ? "To: " + value.FullName : "";
            }
        }

        public string Message
        {
            get { return textBoxMessage.Text; }
            set { textBoxMessage.Text = value; }
        }

        #endregion

        private void buttonSend_Click(object sender, EventArgs e)
        {
            ElriLin.Instance.SendChat(m_user.Partnerhandle, textBoxMessage.Text);
            this.DialogResult = DialogResult.OK;
            Close();
        }
    }
}
