/*
 * InitializeComponent must run first, so that the flow panel exists before the constructor adds
 * buttons to it. Each button's Tag holds its Screen, which is how screen_Click knows which one was
 * chosen.
 */
using System;
using System.Windows.Forms;

using Melsarex.Properties;

namespace Melsarex.UserControls
{
    /// <summary>
    /// One button per screen of Screen.AllScreens; choosing one raises OnMonitorSelected with that
    /// Screen.
    /// </summary>
    public class MonitorSelect : UserControl
    {
        private FlowLayoutPanel flpScreens;

        public event MonitorSelectEvent OnMonitorSelected;

        private void InitializeComponent()
        {
            this.flpScreens = new System.Windows.Forms.FlowLayoutPanel();
            this.SuspendLayout();
            // 
            // flpScreens
            // 
            this.flpScreens.AutoScroll = true;
            this.flpScreens.Dock = System.Windows.Forms.DockStyle.Fill;
            this.flpScreens.Name = "flpScreens";
            this.flpScreens.TabIndex = 0;
            // 
            // MonitorSelect
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.flpScreens);
            this.Name = "MonitorSelect";
            this.Size = new System.Drawing.Size(378, 180);
            this.ResumeLayout(false);
        }

        public MonitorSelect()
        {
            InitializeComponent();

            Screen[] screens = Screen.AllScreens;
            for (int i = 0; i < screens.Length; i++)
            {
                Button b = new Button();
                b.Size = new System.Drawing.Size(110, 90);
                b.Image = Resources.desktop_normal;
                b.TextImageRelation = TextImageRelation.ImageAboveText;
                // Numbers screens from 1 in AllScreens order, and the primary one gets " (main)",
                // giving for example "Screen 1 (main)" over "1920 x 1080".
                b.Text = String.Format("Screen {0}{1}\n{2} x {3}", i + 1, screens[i].Primary ? " (main)" : "", screens[i].Bounds.Width, screens[i].Bounds.Height);
                b.Tag = screens[i];
                b.Click += new EventHandler(screen_Click);
                flpScreens.Controls.Add(b);
            }
        }

        private void screen_Click(object sender, EventArgs e)
        {
            var h = OnMonitorSelected;
            // The casts hold because only these buttons subscribe to this handler.
            if (h != null) h(this, new MonitorSelectEventArgs((Screen)((Button)sender).Tag));
        }
    }
}
