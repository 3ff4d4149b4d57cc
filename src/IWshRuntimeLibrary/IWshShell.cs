/*
 * Declares an embeddable COM type for the WSH shell with only CreateShortcut, which returns an
 * IDispatch object.
 */
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport, TypeIdentifier, Guid("F935DC21-1CF0-11D0-ADB9-00C04FD58A0B")]
    public interface IWshShell
    {
        [DispId(1002)][return: MarshalAs(UnmanagedType.IDispatch)]
        object CreateShortcut([In, MarshalAs(UnmanagedType.BStr)] string PathLink);
    }
}
