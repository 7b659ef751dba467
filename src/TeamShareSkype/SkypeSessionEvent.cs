/*
 * Declares the handler signature for events that carry SkypeEventArgs.
 */
#region Using


using Melsarex;

#endregion Using

namespace TeamShareSkype
{
    public delegate void SkypeSessionEvent(object sender, SkypeEventArgs e);
}
