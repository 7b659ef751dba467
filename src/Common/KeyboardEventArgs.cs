using System;

namespace Melsarex.Common
{
    /// <summary>
    /// A key the global hook saw: its virtual key code, its scan code and whether it went down.
    /// </summary>
    public class KeyboardEventArgs : EventArgs
    {
        public KeyboardEventArgs(int vkey, int scan, bool isKeyDown)
        {
            VKEY = vkey;
            SCAN = scan;
            IsKeyDown = isKeyDown;
        }

        public int VKEY { get; private set; }

        public int SCAN { get; private set; }

        public bool IsKeyDown { get; private set; }
    }
}
