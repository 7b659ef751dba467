/*
 * Taps the mouse and keyboard input of the whole desktop through Windows' low-level hooks and
 * republishes it as .NET events. The constructor wraps MouseProc and KeyboardProc in delegates
 * kept in fields. HookMouseKeyboard registers them and UnHookMouseKeyboard removes them, and the
 * handle fields tell whether each hook is in place. Each callback reads the struct user32 passes
 * and raises the matching event. It then swallows the input when DoFilterInput is set, or hands it
 * on down the hook chain.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Melsarex.Common
{
    public delegate void MouseHookEventHandler(object sender, System.Windows.Forms.MouseEventArgs e);

    /// <summary>
    /// The global mouse and keyboard hook (Windows' low-level hooks, through user32). The position
    /// is the hook's own and may lie outside the screen. While DoFilterInput is true the input is
    /// swallowed instead of passed on to the user's own desktop.
    /// </summary>
    public class MouseHook
    {
        #region user32
        /// <summary>
        /// Hook ids for SetWindowsHookEx; the _LL kinds see input for the whole session, which is
        /// why the thread id passed is 0.
        /// </summary>
        private const int WH_KEYBOARD_LL = 13;
        private const int WH_MOUSE_LL = 14;

        /// <summary>
        /// Message ids that arrive in wParam; any other id, such as an X-button one, raises no
        /// mouse event, and in KeyboardProc it counts as key-up.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONUP = 0x0205;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MBUTTONUP = 0x0208;
        private const int WM_MOUSEWHEEL = 0x020A;

        private delegate IntPtr LowLevelHookProc(int nCode, IntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        private struct MSLLHOOKSTRUCT
        {
            public int x;
            public int y;
            public int mouseData;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct KBDLLHOOKSTRUCT
        {
            public int vkCode;
            public int scanCode;
            public int flags;
            public int time;
            public IntPtr dwExtraInfo;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelHookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);
        #endregion

        #region members & events
        // kept here so the collector leaves the procedures user32 calls
        private LowLevelHookProc m_mouseProc;
        private LowLevelHookProc m_keyboardProc;
        /// <summary>
        /// Zero means not installed, and a failed SetWindowsHookEx also yields zero, so a later
        /// HookMouseKeyboard call retries it.
        /// </summary>
        private IntPtr m_mouseHook = IntPtr.Zero;
        private IntPtr m_keyboardHook = IntPtr.Zero;

        /// <summary>
        /// Read on each callback, so switching it takes effect from the next input message.
        /// </summary>
        public bool DoFilterInput { get; set; }

        public event MouseHookEventHandler MouseMoveCallback;
        public event MouseHookEventHandler MouseButtonDownCallback;
        public event MouseHookEventHandler MouseButtonUpCallback;
        public event MouseHookEventHandler MouseWheelCallback;
        public event KeyboardHookEventHandler OnKeyDown;
        public event KeyboardHookEventHandler OnKeyUp;
        #endregion

        public MouseHook()
        {
            m_mouseProc = new LowLevelHookProc(MouseProc);
            m_keyboardProc = new LowLevelHookProc(KeyboardProc);
        }

        /// <summary>
        /// Installs the low-level mouse and keyboard hooks.
        /// </summary>
        public void HookMouseKeyboard()
        {
            // Each hook is installed only while its handle is zero, so a second call adds no
            // duplicate hook.
            if (m_mouseHook == IntPtr.Zero)
                m_mouseHook = SetWindowsHookEx(WH_MOUSE_LL, m_mouseProc, IntPtr.Zero, 0);
            if (m_keyboardHook == IntPtr.Zero)
                m_keyboardHook = SetWindowsHookEx(WH_KEYBOARD_LL, m_keyboardProc, IntPtr.Zero, 0);
        }

        /// <summary>
        /// Removes the hooks.
        /// </summary>
        public void UnHookMouseKeyboard()
        {
            if (m_mouseHook != IntPtr.Zero)
                UnhookWindowsHookEx(m_mouseHook);
            if (m_keyboardHook != IntPtr.Zero)
                UnhookWindowsHookEx(m_keyboardHook);
            // Both handles are reset so that HookMouseKeyboard can install the hooks again.
            m_mouseHook = m_keyboardHook = IntPtr.Zero;
        }

        private IntPtr MouseProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            // A negative nCode means the message must go straight to CallNextHookEx unprocessed.
            if (nCode >= 0)
            {
                var s = (MSLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(MSLLHOOKSTRUCT));
                switch ((int)wParam)
                {
                    case WM_MOUSEMOVE:
                        Raise(MouseMoveCallback, MouseButtons.None, s);
                        break;
                    case WM_LBUTTONDOWN:
                        Raise(MouseButtonDownCallback, MouseButtons.Left, s);
                        break;
                    case WM_RBUTTONDOWN:
                        Raise(MouseButtonDownCallback, MouseButtons.Right, s);
                        break;
                    case WM_MBUTTONDOWN:
                        Raise(MouseButtonDownCallback, MouseButtons.Middle, s);
                        break;
                    case WM_LBUTTONUP:
                        Raise(MouseButtonUpCallback, MouseButtons.Left, s);
                        break;
                    case WM_RBUTTONUP:
                        Raise(MouseButtonUpCallback, MouseButtons.Right, s);
                        break;
                    case WM_MBUTTONUP:
                        Raise(MouseButtonUpCallback, MouseButtons.Middle, s);
                        break;
                    case WM_MOUSEWHEEL:
                        Raise(MouseWheelCallback, MouseButtons.None, s);
                        break;
                }
                // The filter applies after the switch and to every message, so unmatched ones such
                // as X-button clicks are swallowed too while DoFilterInput is true.
                if (DoFilterInput)
                    return (IntPtr)1;
            }
            return CallNextHookEx(m_mouseHook, nCode, wParam, lParam);
        }

        /// <summary>
        /// Builds the MouseEventArgs with a click count of 0. The delta is the signed high word, so
        /// mouseData 0xFF880000 gives -120 and 0x00780000 gives 120, and it has meaning only for
        /// wheel messages.
        /// </summary>
        private void Raise(MouseHookEventHandler h, MouseButtons button, MSLLHOOKSTRUCT s)
        {
            // the wheel delta is the high word of mouseData
            if (h != null) h(this, new MouseEventArgs(button, 0, s.x, s.y, (short)(s.mouseData >> 16)));
        }

        private IntPtr KeyboardProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0)
            {
                var s = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));
                // Only WM_KEYDOWN and WM_SYSKEYDOWN count as down; every other message id, key-up
                // ones included, goes to OnKeyUp.
                bool down = (int)wParam == WM_KEYDOWN || (int)wParam == WM_SYSKEYDOWN;
                var h = down ? OnKeyDown : OnKeyUp;
                if (h != null) h(this, new KeyboardEventArgs(s.vkCode, s.scanCode, down));
                if (DoFilterInput)
                    return (IntPtr)1;
            }
            return CallNextHookEx(m_keyboardHook, nCode, wParam, lParam);
        }
    }
} // Melsarex.Common
