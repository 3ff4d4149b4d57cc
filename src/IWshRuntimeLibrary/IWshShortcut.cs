/*
 * Declares an embeddable COM type for a WSH shortcut whose only member, TargetPath, is read and
 * written as a BSTR.
 */
using System.Reflection;
using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    [ComImport, DefaultMember("FullName"), TypeIdentifier, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B")]
    public interface IWshShortcut
    {
        string TargetPath { [DispId(1005)][return: MarshalAs(UnmanagedType.BStr)]get; [DispId(1005)][param: In, MarshalAs(UnmanagedType.BStr)]
        set; }
    }
}
