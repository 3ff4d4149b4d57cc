using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Do
{
	/// <summary>
	/// Reads the shell icons of files and folders.
	/// </summary>
	public static class IconInterop
	{
		#region Native Methods
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct SHFILEINFO
		{
			public IntPtr hIcon;
			public int iIcon;
			public uint dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
			public string szTypeName;
		}

		private const uint SHGFI_ICON = 0x100;
		private const uint SHGFI_LARGEICON = 0x0;
		private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
		private const uint SHGFI_ADDOVERLAYS = 0x20;
		private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

		[DllImport("user32.dll")]
		private static extern bool DestroyIcon(IntPtr hIcon);
		#endregion

		/// <summary>
		/// The large shell icon of path. Without checkDisk only the name is looked at, so a path
		/// that does not exist gets the icon of its type; addOverlays adds marks such as the
		/// shortcut arrow. Throws when the path gives no icon.
		/// </summary>
		public static ImageSource icon_of_path_large(string path, bool checkDisk, bool addOverlays) {
			uint flags = SHGFI_ICON | SHGFI_LARGEICON;
			if (!checkDisk) flags |= SHGFI_USEFILEATTRIBUTES;
			if (addOverlays) flags |= SHGFI_ADDOVERLAYS;
			var info = new SHFILEINFO();
			SHGetFileInfo(path, FILE_ATTRIBUTE_NORMAL, ref info, (uint) Marshal.SizeOf(info), flags);
			if (info.hIcon == IntPtr.Zero) throw new FileNotFoundException("The path gives no icon.", path);
			try {
				ImageSource icon = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
				// Frozen so that bindings on any thread can read it.
				icon.Freeze();
				return icon;
			} finally {
				DestroyIcon(info.hIcon);
			}
		}
	}
}
