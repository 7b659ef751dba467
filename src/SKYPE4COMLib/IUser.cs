/*
 * Declares embedded interop copies of the user interface, the status enums and the event delegate
 * types. Each TypeIdentifier carries the library's scope GUID and full type name, which lets the
 * runtime treat these as equivalent to the library's own types. For that reason, names and numeric
 * values must stay identical to the library's. Only the members declared here can be called
 * through these views.
 */
using System.Runtime.InteropServices;

namespace SKYPE4COMLib
{
    [TypeIdentifier, Guid("D0BC5168-A518-4192-9D20-0B907B23C4D1"), ComImport]
    public interface IUser
    {
        /// <summary>
        /// Getter and setter share dispatch id 1, making the handle a read-write property.
        /// </summary>
        string Handle
        {
            [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)]
            get; [DispId(1)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        string FullName { [DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        /// <summary>
        /// Read by SkypeUser both for its display status and for change detection.
        /// </summary>
        TOnlineStatus OnlineStatus { [DispId(18)] get; }
    }

    /// <summary>
    /// Same numbers as TSAttachmentStatus, from -1 for unknown to 4 for available.
    /// </summary>
    [Guid("74A50AB8-1E6F-4246-8933-08E4FBBCF4E5"), TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib.TAttachmentStatus")]
    public enum TAttachmentStatus
    {
        apiAttachUnknown = -1,
        apiAttachSuccess = 0,
        apiAttachPendingAuthorization = 1,
        apiAttachRefused = 2,
        apiAttachNotAvailable = 3,
        apiAttachAvailable = 4
    }


    /// <summary>
    /// Contiguous values from -1 to 22; the numbers, not the names, identify each state across the
    /// COM boundary.
    /// </summary>
    [Guid("47E3ACA4-04BD-4A4B-AB17-7EBF9FD7F5DE"), TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib.TCallStatus")]
    public enum TCallStatus
    {
        clsUnknown = -1,
        clsUnplaced = 0,
        clsRouting = 1,
        clsEarlyMedia = 2,
        clsFailed = 3,
        clsRinging = 4,
        clsInProgress = 5,
        clsOnHold = 6,
        clsFinished = 7,
        clsMissed = 8,
        clsRefused = 9,
        clsBusy = 10,
        clsCancelled = 11,
        clsLocalHold = 12,
        clsRemoteHold = 13,
        clsVoicemailBufferingGreeting = 14,
        clsVoicemailPlayingGreeting = 15,
        clsVoicemailRecording = 16,
        clsVoicemailUploading = 17,
        clsVoicemailSent = 18,
        clsVoicemailCancelled = 19,
        clsVoicemailFailed = 20,
        clsTransferring = 21,
        clsTransferred = 22
    }

    /// <summary>
    /// SkypeUser.Status maps these by adding 1: olsOffline 0 becomes Offline 1, olsSkypeMe 6
    /// becomes SkypeMe 7, and olsUnknown -1 becomes Unknown 0.
    /// </summary>
    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib.TOnlineStatus"), Guid("93F10C8A-D3E5-4E62-9315-1A5D21C9DBC3")]
    public enum TOnlineStatus
    {
        olsUnknown = -1,
        olsOffline = 0,
        olsOnline = 1,
        olsAway = 2,
        olsNotAvailable = 3,
        olsDoNotDisturb = 4,
        olsSkypeOut = 5,
        olsSkypeMe = 6
    }

    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib.TPluginContactType"), Guid("000D0FD6-DC80-4CB1-A5AF-1A748DF8159E")]
    public enum TPluginContactType
    {
        pluginContactTypeUnknown = -1,
        pluginContactTypeAll = 0,
        pluginContactTypeSkype = 1,
        pluginContactTypeSkypeOut = 2
    }

    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib.TPluginContext"), Guid("ED06559A-B942-49F5-AE48-DBD6BEF807B9")]
    public enum TPluginContext
    {
        pluginContextUnknown = -1,
        pluginContextChat = 0,
        pluginContextCall = 1,
        pluginContextContact = 2,
        pluginContextMyself = 3,
        pluginContextTools = 4
    }
    /// <summary>
    /// Handler signature taking the application and a user collection, both marshaled as COM
    /// interfaces.
    /// </summary>
    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib._ISkypeEvents_ApplicationConnectingEventHandler")]
    public delegate void _ISkypeEvents_ApplicationConnectingEventHandler([In, MarshalAs(UnmanagedType.Interface)] Application pApp, [In, MarshalAs(UnmanagedType.Interface)] UserCollection pUsers);

    /// <summary>
    /// The receiving and streams handlers share one signature: the application plus its stream
    /// collection.
    /// </summary>
    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib._ISkypeEvents_ApplicationReceivingEventHandler")]
    public delegate void _ISkypeEvents_ApplicationReceivingEventHandler([In, MarshalAs(UnmanagedType.Interface)] Application pApp, [In, MarshalAs(UnmanagedType.Interface)] ApplicationStreamCollection pStreams);


    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib._ISkypeEvents_ApplicationStreamsEventHandler")]
    public delegate void _ISkypeEvents_ApplicationStreamsEventHandler([In, MarshalAs(UnmanagedType.Interface)] Application pApp, [In, MarshalAs(UnmanagedType.Interface)] ApplicationStreamCollection pStreams);


    /// <summary>
    /// Receives the new status as a TAttachmentStatus value, which has the same numbers as
    /// TSAttachmentStatus.
    /// </summary>
    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib._ISkypeEvents_AttachmentStatusEventHandler")]
    public delegate void _ISkypeEvents_AttachmentStatusEventHandler([In] TAttachmentStatus Status);

    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib._ISkypeEvents_CallStatusEventHandler")]
    public delegate void _ISkypeEvents_CallStatusEventHandler([In, MarshalAs(UnmanagedType.Interface)] Call pCall, [In] TCallStatus Status);

    /// <summary>
    /// Receives the user object together with the new TOnlineStatus.
    /// </summary>
    [TypeIdentifier("03282b5d-b38f-469d-849a-09b0a7f4881b", "SKYPE4COMLib._ISkypeEvents_OnlineStatusEventHandler")]
    public delegate void _ISkypeEvents_OnlineStatusEventHandler([In, MarshalAs(UnmanagedType.Interface)] User pUser, [In] TOnlineStatus Status);

}
