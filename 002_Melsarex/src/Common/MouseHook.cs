using System.Windows.Forms;

namespace Melsarex.Common
{
    /// <summary>
    /// Handler signature for mouse events raised by the hook, using the Windows Forms
    /// MouseEventArgs.
    /// </summary>
    public delegate void MouseHookEventHandler(object sender, System.Windows.Forms.MouseEventArgs e);
} // Melsarex.Common
