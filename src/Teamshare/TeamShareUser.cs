using System.Collections.Generic;
using System.Drawing;

namespace Melsarex.TeamShare
{
    /// <summary>
    /// A remote user's cursor: its position, last relative move, label, colour and button states.
    /// </summary>
    public class TeamShareUser
    {
        /// <summary>
        /// The values a BUTTON_CLICK packet carries for a button's state.
        /// </summary>
        public enum ButtonStatus { Up = 0, Down = 1 }

        private Dictionary<int, ButtonStatus> m_buttons;

        public int X { get; set; }
        public int Y { get; set; }
        public int DX { get; set; }
        public int DY { get; set; }
        public string Label { get; set; }
        public Color Color { get; set; }
        public bool DidLeftServer { get; set; }

        protected virtual void init()
        {
            m_buttons = new Dictionary<int, ButtonStatus>();
            Label = "";
            Color = Color.Black;
            DidLeftServer = true;
        }

        public void SetButtonStatus(int button, ButtonStatus status)
        {
            m_buttons[button] = status;
        }
    }
}
