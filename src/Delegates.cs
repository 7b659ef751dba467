/*
 * Declares the event handler signatures: four pass a SkypeEventArgs, while mouse-wheel, leave and
 * plugin-menu events each carry their own argument type.
 */
namespace Melsarex
{
    #region ElriLin SDK Delegates

    public delegate void SkypeEventHandler(object sender, SkypeEventArgs e);
    public delegate void ButtonEventHandler(object sender, SkypeEventArgs e);
    public delegate void KeyBoardEventHandler(object sender, SkypeEventArgs e);
    public delegate void MouseEventHandler(object sender, SkypeEventArgs e);
    public delegate void MouseWheelEventHandler(object sender, SkypeMouseWheelArgs e);
    public delegate void LeaveEventHandler(object sender, LeaveEventArgs e);
    public delegate void PluginMenuEventHandler(object sender, PluginMenuEventArgs e);
    #endregion
}
