/*
 * Groups wire-level constants as enums nested in one static class: packet kinds, protocol version,
 * handshake kinds, event and error codes, and the edges a pointer can warp across. Most members
 * carry explicit numbers, so those values stay fixed whatever order the members are listed in.
 */
#region Using

using System.Windows.Forms;

using Melsarex;
using Melsarex.Properties;
using Melsarex.UserControls;


#endregion Using

namespace Melsarex.Common
{
	public static class EkitEnumerations
	{
		/// <summary>
		/// Packet kinds use spaced numbers, such as 110, 200 and 210, and each is pinned, so a new
		/// kind needs an unused number of its own.
		/// </summary>
		public enum NETWORK_PACKET { ERROR = 0,
                                    EVENT = 1,
                                    REPLY = 2,
                                    VERSION = 3,
                                    AUTH = 4,

                                    SCREEN_DIMENSIONS = 10,

                                    USER_ENTER = 110,
                                    USER_REMOVE = 200,
                                    USER_LEAVE = 210,
                                    USER_COLOR = 300,
                                    USER_TEXT = 400,
                                    USER_ALIVE = 500,
                                    USER_MOUSE_MOTION_ABS = 1000,
                                    USER_MOUSE_MOTION_REL = 1100,
                                    USER_MOUSE_BUTTON = 1200,
                                    USER_MOUSE_WHEEL = 1300,

                                    USER_KEYBOARD_KEY = 2000,

                                    USER_CUSTOM = 3000,
                                    USER_CUSTOM_A = 5000,
                                    USER_CUSTOM_B = 6000,
		};

		public enum NETWORK_VERSION { MAJOR = 1, MINOR = 0 };

		public enum NETWORK_AUTHORIZATION { HANDSHAKE_SIMPLE = 0,
                                           HANDSHAKE_PASSWORD = 1
		};

		public enum NETWORK_EVENT { LEAVE = 0 };

		public enum NETWORK_ERROR { OLD_VERSION = 0 };

		/// <summary>
		/// Only NONE is pinned and the rest count up from it, so YMIN is 1, YMAX 2, XMIN 3 and XMAX
		/// 4, and inserting a member shifts every one after it.
		/// </summary>
		public enum NETWORK_WARPTYPE { NONE        = 0,
                                       YMIN,
                                       YMAX,
                                       XMIN,
                                       XMAX
		};
	} // end class EkitEnumerations

}
