using System;

namespace Melsarex.Teamshare.Connection
{
    /// <summary>
    /// The host sent the user back: where along the edge the cursor left, in percent of its width.
    /// </summary>
    public class LeaveEventArgs : EventArgs
    {
        public int RelativeEntryX { get; set; }
    }
}
