/*
 * Declares the handler signature MouseHook uses for its OnKeyDown and OnKeyUp events.
 */
using System.Windows.Forms;

namespace Melsarex.Common
{
	public delegate void     KeyboardHookEventHandler(object sender, KeyboardEventArgs e);
}// end namespace Melsarex.Common
