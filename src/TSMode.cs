/*
 * Declares the Client/Server mode enum and the UserDetailEvent handler signature.
 */
#region Using

using System.Windows.Forms;

#endregion Using


namespace Melsarex
{
	public enum TSMode { Client, Server };

	public delegate void UserDetailEvent(object sender, UserDetailEventArgs e);
}
