using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Melsarex.Tests
{
    /// <summary>
    /// Input given to the installed low-level hooks through the user32 stand-in.
    /// </summary>
    public static class Input
    {
        private const int WH_KEYBOARD_LL = 13, WH_MOUSE_LL = 14;
        public const int WM_KEYDOWN = 0x0100, WM_MOUSEMOVE = 0x0200, WM_LBUTTONDOWN = 0x0201;

        private struct MouseInput { public Point Pt; public int MouseData, Flags, Time; public IntPtr Extra; }

        private struct KeyInput { public int VKey, Scan, Flags, Time; public IntPtr Extra; }

        [DllImport("user32.dll")]
        private static extern IntPtr DeliverHookInput(int idHook, IntPtr wParam, ref MouseInput input);

        [DllImport("user32.dll")]
        private static extern IntPtr DeliverHookInput(int idHook, IntPtr wParam, ref KeyInput input);

        [DllImport("user32.dll")]
        private static extern bool GetCursorPos(out Point pt);

        /// <summary>
        /// True when the hook swallowed the input.
        /// </summary>
        public static bool Mouse(int message, int x, int y)
        {
            var input = new MouseInput { Pt = new Point(x, y) };
            return DeliverHookInput(WH_MOUSE_LL, (IntPtr)message, ref input) != IntPtr.Zero;
        }

        public static bool Key(int vkey, int scan)
        {
            var input = new KeyInput { VKey = vkey, Scan = scan };
            return DeliverHookInput(WH_KEYBOARD_LL, (IntPtr)WM_KEYDOWN, ref input) != IntPtr.Zero;
        }

        public static Point Cursor()
        {
            Point p;
            GetCursorPos(out p);
            return p;
        }
    }
}
