/*
 * Embedded COM interface exposing only a call's partner handle, bound to dispatch id 3.
 */
using System.Runtime.InteropServices;

namespace SKYPE4COMLib
{
    [Guid("76036886-436C-405F-A96E-7835CCFB82F3"), TypeIdentifier, ComImport]
    public interface ICall
    {
        string PartnerHandle { [DispId(3)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
