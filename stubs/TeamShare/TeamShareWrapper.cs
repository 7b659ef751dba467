// Stand-in for the TeamShare multi-cursor engine, which draws each remote user's cursor over the
// host's desktop and carries out that user's clicks, wheel and keys there: a renderer and an
// input device this machine hasn't got. Here each cursor is a record of its state (position,
// visibility, colour, text, buttons); every change is logged instead of drawn or carried out.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Melsarex
{
    public class TeamShareWrapper
    {
        /// <summary>
        /// Flag bits of the engine's start (ServerFlags): cursors drawn in their user's colour,
        /// cursors drawn with their user's text.
        /// </summary>
        public const int TEAMSHARE_FLAG_CURSOR_COLOR = 1;
        public const int TEAMSHARE_FLAG_CURSOR_TEXT = 2;

        private class Cursor
        {
            public int X, Y;
            public bool Visible;
            public Color Color = Color.Black;
            public string Text = "";
            public Dictionary<int, bool> Buttons = new Dictionary<int, bool>();
        }

        private readonly Dictionary<IntPtr, Cursor> m_cursors = new Dictionary<IntPtr, Cursor>();
        private int m_lastHandle;
        private bool m_running;

        public TeamShareWrapper()
        {
            LocalCursor = AddCursor();
        }

        /// <summary>
        /// The host's own cursor.
        /// </summary>
        public IntPtr LocalCursor { get; private set; }

        public void Start(int flags, int pointerSize)
        {
            m_running = true;
            Log(string.Format("started, flags {0}, pointer size {1}", flags, pointerSize));
        }

        public void Stop()
        {
            m_running = false;
            Log("stopped");
        }

        public IntPtr AddCursor()
        {
            lock (m_cursors)
            {
                IntPtr h = new IntPtr(++m_lastHandle);
                m_cursors[h] = new Cursor();
                Log(string.Format("cursor {0} added (engine running: {1})", h, m_running));
                return h;
            }
        }

        public void RemoveCursor(IntPtr cursor)
        {
            lock (m_cursors)
                m_cursors.Remove(cursor);
            Log(string.Format("cursor {0} removed", cursor));
        }

        public void SetPosition(IntPtr cursor, int x, int y)
        {
            Change(cursor, c => { c.X = x; c.Y = y; c.Visible = true; }, string.Format("at {0},{1}", x, y));
        }

        public void Hide(IntPtr cursor)
        {
            Change(cursor, c => c.Visible = false, "hidden");
        }

        public void SetColor(IntPtr cursor, Color color)
        {
            Change(cursor, c => c.Color = color, "colour " + ColorTranslator.ToHtml(color));
        }

        public void SetText(IntPtr cursor, string text)
        {
            Change(cursor, c => c.Text = text, "text '" + text + "'");
        }

        public void SetButton(IntPtr cursor, int button, bool down)
        {
            Change(cursor, c => c.Buttons[button] = down, string.Format("button {0} {1}", button, down ? "down" : "up"));
        }

        public void Wheel(IntPtr cursor, int delta)
        {
            Change(cursor, c => { }, "wheel " + delta);
        }

        public void Key(IntPtr cursor, int vkey, int scan, bool down)
        {
            Change(cursor, c => { }, string.Format("key {0} (scan {1}) {2}", vkey, scan, down ? "down" : "up"));
        }

        private void Change(IntPtr cursor, Action<Cursor> change, string what)
        {
            Cursor c;
            lock (m_cursors)
            {
                if (!m_cursors.TryGetValue(cursor, out c))
                {
                    Log(string.Format("no cursor {0}: {1} not carried out", cursor, what));
                    return;
                }
                change(c);
            }
            Log(string.Format("cursor {0}: {1}", cursor, what));
        }

        private static void Log(string text)
        {
            Logger.Log("TeamShare stand-in: " + text);
        }
    }
}
