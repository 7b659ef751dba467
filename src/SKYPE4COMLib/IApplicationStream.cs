/*
 * Embedded COM interface for an application stream. Read and Write move text as BSTR strings,
 * while DataLength, Handle and PartnerHandle are read-only properties and Disconnect closes the
 * stream.
 */
using System.Runtime.InteropServices;

namespace SKYPE4COMLib
{
    [TypeIdentifier, Guid("E072F615-F833-4BCA-B473-CEE44D302030"), ComImport]
    public interface IApplicationStream
    {
        string Handle { [DispId(2)] [return: MarshalAs(UnmanagedType.BStr)] get; }
        [DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] string Read();
        [DispId(4)] void Write([In, MarshalAs(UnmanagedType.BStr)] string Text);
        int DataLength { [DispId(6)] get; }
        [DispId(7)] void Disconnect();
        string PartnerHandle { [DispId(8)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
