using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Melsarex.UserControls
{
    /// <summary>
    /// A text box drawn with a border of Color, showing HintText while it is empty. Text and
    /// TextChanged are those of the text inside.
    /// </summary>
    public class BorderTextBox : UserControl
    {
        private TextBox textBox1;
        private Label labelHint;
        private Color m_color = Color.DarkGray;

        private void InitializeComponent()
        {
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.labelHint = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Location = new System.Drawing.Point(4, 4);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(240, 16);
            this.textBox1.TabIndex = 0;
            this.textBox1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            // 
            // labelHint
            // 
            this.labelHint.BackColor = System.Drawing.Color.White;
            this.labelHint.ForeColor = System.Drawing.Color.Gray;
            this.labelHint.Location = new System.Drawing.Point(4, 4);
            this.labelHint.Name = "labelHint";
            this.labelHint.Size = new System.Drawing.Size(240, 16);
            this.labelHint.TabIndex = 1;
            this.labelHint.Click += new System.EventHandler(this.labelHint_Click);
            // 
            // BorderTextBox
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.labelHint);
            this.Controls.Add(this.textBox1);
            this.Name = "BorderTextBox";
            this.Size = new System.Drawing.Size(248, 24);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        public BorderTextBox()
        {
            InitializeComponent();
        }

        #region Properties

        /// <summary>
        /// The border's colour.
        /// </summary>
        public Color Color
        {
            get { return m_color; }
            set { m_color = value; Invalidate(); }
        }

        /// <summary>
        /// Shown in grey while the box is empty.
        /// </summary>
        public string HintText
        {
            get { return labelHint.Text; }
            set { labelHint.Text = value; labelHint.Height = labelHint.PreferredHeight; }
        }

        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return textBox1.Text; }
            set { textBox1.Text = value; }
        }

        #endregion

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen pen = new Pen(m_color))
            {
                e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            labelHint.Height = labelHint.PreferredHeight;
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            labelHint.Visible = (textBox1.Text.Length == 0);
            OnTextChanged(e);
        }

        private void labelHint_Click(object sender, EventArgs e)
        {
            textBox1.Focus();
        }
    }
}
