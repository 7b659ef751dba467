using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Melsarex.HostWizard
{
    /// <summary>
    /// A page of the session wizard: the step text as a heading, and the navigation buttons. The
    /// Wizard listens to Next, Previous and Cancel; Finish and DoFinish raise OnFinishClicked.
    /// </summary>
    public class BaseWizardPage : Form
    {
        private PictureBox pbOrnament;
        private Label lblStepText;
        private Button btnHelp;
        private Button btnPrevious;
        private Button btnNext;
        private Button btnFinish;
        private Button btnCancel;

        private bool m_hasPrevious = false;
        private bool m_hasNext = false;
        private bool m_hasFinish = false;

        #region Events

        public event EventHandler OnFinishClicked;
        public event EventHandler OnNextClicked;
        public event EventHandler OnPreviousClicked;
        public event EventHandler OnCancelClicked;

        #endregion

        public BaseWizardPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.pbOrnament = new System.Windows.Forms.PictureBox();
            this.lblStepText = new System.Windows.Forms.Label();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnPrevious = new System.Windows.Forms.Button();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnFinish = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pbOrnament)).BeginInit();
            this.SuspendLayout();
            // 
            // pbOrnament
            // 
            this.pbOrnament.Image = Melsarex.Properties.Resources.wizard_ornament;
            this.pbOrnament.Location = new System.Drawing.Point(12, 12);
            this.pbOrnament.Name = "pbOrnament";
            this.pbOrnament.Size = new System.Drawing.Size(155, 290);
            this.pbOrnament.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbOrnament.TabStop = false;
            // 
            // lblStepText
            // 
            this.lblStepText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblStepText.Location = new System.Drawing.Point(180, 12);
            this.lblStepText.Name = "lblStepText";
            this.lblStepText.Size = new System.Drawing.Size(392, 25);
            this.lblStepText.TabIndex = 0;
            // 
            // btnHelp
            // 
            this.btnHelp.Location = new System.Drawing.Point(12, 316);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(75, 23);
            this.btnHelp.TabIndex = 5;
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnPrevious
            // 
            this.btnPrevious.Location = new System.Drawing.Point(253, 316);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new System.Drawing.Size(75, 23);
            this.btnPrevious.TabIndex = 1;
            this.btnPrevious.Text = "< Previous";
            this.btnPrevious.Visible = false;
            this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
            // 
            // btnNext
            // 
            this.btnNext.Location = new System.Drawing.Point(334, 316);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 23);
            this.btnNext.TabIndex = 2;
            this.btnNext.Text = "Next >";
            this.btnNext.Visible = false;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnFinish
            // 
            this.btnFinish.Location = new System.Drawing.Point(415, 316);
            this.btnFinish.Name = "btnFinish";
            this.btnFinish.Size = new System.Drawing.Size(75, 23);
            this.btnFinish.TabIndex = 3;
            this.btnFinish.Text = "Finish";
            this.btnFinish.Visible = false;
            this.btnFinish.Click += new System.EventHandler(this.btnFinish_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(497, 316);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // BaseWizardPage
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(584, 351);
            this.Controls.Add(this.pbOrnament);
            this.Controls.Add(this.lblStepText);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnPrevious);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.btnFinish);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BaseWizardPage";
            this.ShowInTaskbar = false;
            ((System.ComponentModel.ISupportInitialize)(this.pbOrnament)).EndInit();
            this.ResumeLayout(false);
        }

        #region Properties

        public string StepText
        {
            get { return lblStepText.Text; }
            set { lblStepText.Text = value; }
        }

        public string HelpUrl { get; set; }

        public bool HasPrevious
        {
            get { return m_hasPrevious; }
            set { m_hasPrevious = value; btnPrevious.Visible = value; }
        }

        public bool HasNext
        {
            get { return m_hasNext; }
            set { m_hasNext = value; btnNext.Visible = value; }
        }

        public bool HasFinish
        {
            get { return m_hasFinish; }
            set { m_hasFinish = value; btnFinish.Visible = value; }
        }

        #endregion

        /// <summary>
        /// The Wizard disables Previous on its first page and Next on its last.
        /// </summary>
        internal void SetNavigation(bool canPrevious, bool canNext)
        {
            btnPrevious.Enabled = canPrevious;
            btnNext.Enabled = canNext;
        }

        /// <summary>
        /// Ends the wizard as the Finish button does.
        /// </summary>
        protected void DoFinish()
        {
            Raise(OnFinishClicked);
        }

        /// <summary>
        /// The string's text as a stream, for RichTextBox.LoadFile.
        /// </summary>
        public static Stream GenerateStreamFromString(string s)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(s));
        }

        private void Raise(EventHandler handler)
        {
            var h = handler;
            if (h != null) h(this, EventArgs.Empty);
        }

        /// <summary>
        /// Closing the page from its title bar cancels the wizard; the page is kept for the next start.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                Raise(OnCancelClicked);
            }
            base.OnFormClosing(e);
        }

        private void btnHelp_Click(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(HelpUrl))
            {
                System.Diagnostics.Process.Start(HelpUrl);
            }
        }

        private void btnPrevious_Click(object sender, EventArgs e)
        {
            Raise(OnPreviousClicked);
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            Raise(OnNextClicked);
        }

        private void btnFinish_Click(object sender, EventArgs e)
        {
            Raise(OnFinishClicked);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Raise(OnCancelClicked);
        }
    }
}
