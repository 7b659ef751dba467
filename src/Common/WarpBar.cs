using System.Drawing;
using System.Windows.Forms;

namespace Melsarex.Common
{
    /// <summary>
    /// A thin top-most bar along the top edge of one screen rectangle, where the cursor crosses to
    /// the host.
    /// </summary>
    class WarpBar : Form
    {
        /// <summary>
        /// Height of the bar in pixels.
        /// </summary>
        private const int BAR_HEIGHT = 4;

        private Rectangle m_screenBounds;

        public WarpBar(Rectangle screenBounds)
        {
            m_screenBounds = screenBounds;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // WarpBar
            //
            this.BackColor = System.Drawing.Color.Orange;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "WarpBar";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Bounds = new System.Drawing.Rectangle(m_screenBounds.X, m_screenBounds.Y, m_screenBounds.Width, BAR_HEIGHT);
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        public void Start()
        {
            Show();
        }

        public void Stop()
        {
            Hide();
        }
    }
}
