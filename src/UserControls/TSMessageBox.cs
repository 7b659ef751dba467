using System;
using System.Windows.Forms;

namespace Melsarex.UserControls
{
    /// <summary>
    /// A message shown in the host window's message area: Yes and No buttons, or OK. Yes and OK
    /// raise OnOkClicked, No raises OnCancelClicked, the box being the sender. After
    /// TimeoutMillisec from being shown the box closes (is disposed) raising neither; -1 keeps it.
    /// </summary>
    public class TSMessageBox : UserControl
    {
        private System.ComponentModel.IContainer components = null;
        private Label labelText;
        private Button buttonYes;
        private Button buttonNo;
        private Button buttonOK;
        private Timer timerClose;

        public event EventHandler OnOkClicked;
        public event EventHandler OnCancelClicked;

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
            this.labelText = new System.Windows.Forms.Label();
            this.buttonYes = new System.Windows.Forms.Button();
            this.buttonNo = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.timerClose = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // labelText
            // 
            this.labelText.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelText.Location = new System.Drawing.Point(8, 4);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(490, 49);
            this.labelText.TabIndex = 0;
            this.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonYes
            // 
            this.buttonYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonYes.Location = new System.Drawing.Point(504, 17);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new System.Drawing.Size(75, 23);
            this.buttonYes.TabIndex = 1;
            this.buttonYes.Text = "Yes";
            this.buttonYes.UseVisualStyleBackColor = true;
            this.buttonYes.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonNo
            // 
            this.buttonNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonNo.Location = new System.Drawing.Point(585, 17);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new System.Drawing.Size(75, 23);
            this.buttonNo.TabIndex = 2;
            this.buttonNo.Text = "No";
            this.buttonNo.UseVisualStyleBackColor = true;
            this.buttonNo.Click += new System.EventHandler(this.buttonNo_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.Location = new System.Drawing.Point(585, 17);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 3;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // timerClose
            // 
            this.timerClose.Tick += new System.EventHandler(this.timerClose_Tick);
            // 
            // TSMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(244)))), ((int)(((byte)(214)))));
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonNo);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.labelText);
            this.Name = "TSMessageBox";
            this.Size = new System.Drawing.Size(668, 57);
            this.Load += new System.EventHandler(this.TSMessageBox_Load);
            this.ResumeLayout(false);
        }

        public TSMessageBox(string text, TBMesssageBoxType type)
        {
            InitializeComponent();

            labelText.Text = text;
            buttonYes.Visible = buttonNo.Visible = (type == TBMesssageBoxType.YesNo);
            buttonOK.Visible = (type == TBMesssageBoxType.Info);
            // A question waits for its answer; a notice goes away by itself.
            TimeoutMillisec = (type == TBMesssageBoxType.Info) ? 10000 : -1;
        }

        #region Properties

        /// <summary>
        /// The contact the message is about, if any.
        /// </summary>
        public SkypeUser SkypeUser { get; set; }

        /// <summary>
        /// How long the box stays once shown; -1 keeps it until it is answered.
        /// </summary>
        public int TimeoutMillisec { get; set; }

        #endregion

        private void TSMessageBox_Load(object sender, EventArgs e)
        {
            if (TimeoutMillisec > 0)
            {
                timerClose.Interval = TimeoutMillisec;
                timerClose.Start();
            }
        }

        private void timerClose_Tick(object sender, EventArgs e)
        {
            timerClose.Stop();
            Dispose();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            var h = OnOkClicked;
            if (h != null) h(this, e);
        }

        private void buttonNo_Click(object sender, EventArgs e)
        {
            var h = OnCancelClicked;
            if (h != null) h(this, e);
        }
    }
}
