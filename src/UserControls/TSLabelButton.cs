using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Melsarex.UserControls
{
    /// <summary>
    /// A flat, label-like button: its text centred on BackColor, HoverColor under the mouse, and
    /// BackgroundImage drawn at its left.
    /// </summary>
    public class TSLabelButton : Control
    {
        private ToolTip toolTip1;
        private Color m_hoverColor = Color.Empty;
        private bool m_hover = false;

        public event ButtonClickEvent OnLabelClicked;

        public TSLabelButton()
        {
            this.toolTip1 = new System.Windows.Forms.ToolTip();
            this.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ForeColor = System.Drawing.Color.White;
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }

        #region Properties

        public Color HoverColor
        {
            get { return m_hoverColor; }
            set { m_hoverColor = value; Invalidate(); }
        }

        [Browsable(true)]
        public string ToolTipText
        {
            get { return toolTip1.GetToolTip(this); }
            set { toolTip1.SetToolTip(this, value); }
        }

        #endregion

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            e.Graphics.Clear(m_hover && !m_hoverColor.IsEmpty ? m_hoverColor : BackColor);
            if (BackgroundImage != null)
            {
                e.Graphics.DrawImage(BackgroundImage, 4, (Height - BackgroundImage.Height) / 2, BackgroundImage.Width, BackgroundImage.Height);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            m_hover = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            m_hover = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            var h = OnLabelClicked;
            if (h != null) h(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) toolTip1.Dispose();
            base.Dispose(disposing);
        }
    }
}
