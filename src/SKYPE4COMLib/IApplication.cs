/*
 * Embedded COM interop view of the application object. Each DispId fixes the dispatch slot a
 * member binds to, so these ids must match the library.
 */
using System.Runtime.InteropServices;

namespace SKYPE4COMLib
{
    [TypeIdentifier, Guid("F9ADA565-2FAD-424D-878C-7AD12DF9E617"), ComImport]
    public interface IApplication
    {
        string Name { [DispId(1)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(2)] void Create();
        ApplicationStreamCollection Streams { [DispId(4)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        [DispId(7)] void Connect([MarshalAs(UnmanagedType.BStr), In] string Username, [In] bool WaitConnected = false);
    }


}
