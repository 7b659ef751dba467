/*
 * Declares the enumerations shared by the namespace: packet kinds, a per-user display status,
 * attachment states and error codes.
 */
using SKYPE4COMLib;

namespace Melsarex
{
    #region ElriLin SDK Enums
	
    /// <summary>
    /// Members take implicit values counting up from 0 in declaration order. Inserting or
    /// reordering one renumbers every member after it, and UNKNOWN is the last value.
    /// </summary>
    public enum DataType : int
    {
        MOUSE_MOVE_ABS,
        MOUSE_MOVE_REL,
        MOUSE_WHEEL,
        BUTTON_CLICK,
        KEYBOARD,
        USER_CONNECT,
        USER_ENTER,
        USER_LEAVE,
        USER_LEAVEFROMSERVER,
        TEXT,
        DATA,
        LABEL,
        LABEL_REQUEST,
        COLOR,
        COLOR_REQUEST,
        REQUEST_JOIN,
        SESSION_STOP,
        SESSION_START,
        SESSION_FULL,        
        CONNECTION_ACKNOWLEDGE,
        JOIN_ACKNOWLEDGED,
        JOIN_DENIED,
        JOIN_LEAVE,
        USER_REMOVE_FROM_SESSION,
        USER_LIST,
        PING,
        PONG,

        UNKNOWN
    }

    /// <summary>
    /// Offline through SkypeMe sit exactly one above their TOnlineStatus counterparts, and Unknown
    /// at 0 pairs with olsUnknown at -1. SkypeUser.Status depends on this when it adds 1 to the
    /// online status.
    /// </summary>
    public enum SkypeUserStatus : int
    {
        Unknown,
        Offline,
        Online,
        Away,
        NotAvailable,
        DoNotDisturb,
        SkypeOut,
        SkypeMe,
        InSession,
        InvitationSend,
        InvitationRefused,
        TSDisconnected,
        WaitingForSession
    }


    /// <summary>
    /// Values match TAttachmentStatus one for one, so an integer cast between the two keeps the
    /// meaning.
    /// </summary>
    public enum TSAttachmentStatus : int
    {
        TSAttachUnknown = -1,
        TSAttachSuccess = 0,
        TSAttachPendingAuthorization = 1,
        TSAttachRefused = 2,
        TSAttachNotAvailable = 3,
        TSAttachAvailable = 4
    }

    public enum ElriLinError : int
    {
        NO_ERROR,
        SKYPE_NOT_RUNNING,
        ATTACH_TIMEOUT,
        ATTACH_REFUSED,
        ATTACH_GENERAL_ERROR,
        UNKNOWN_ERROR 
    }

    #endregion

}
