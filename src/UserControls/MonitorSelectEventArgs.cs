using System;
using System.Windows.Forms;

namespace Melsarex.UserControls
{
    /// <summary>
    /// Carries the screen chosen in the monitor selector. Monitor is set only through the
    /// constructor.
    /// </summary>
    public class MonitorSelectEventArgs : EventArgs
    {
        public Screen Monitor { get; private set; }

        public MonitorSelectEventArgs (Screen s)
        {
            Monitor = s;
        }
    }

    // Delegate for the monitor select event
    public delegate void MonitorSelectEvent(object sender, MonitorSelectEventArgs e);

    // Delegate for the apply click event
    public delegate void ButtonClickEvent(object sender, EventArgs e);
}
