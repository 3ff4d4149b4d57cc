// Stand-in for the maker's BluDev.Helpers library, which no registry serves: only the members Do calls.
using System.IO;
using Microsoft.Win32;

namespace BluDev.Helpers
{
	public static class StartupHelper
	{
		const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

		/// <summary>
		/// Writes the program's autorun value (the quoted path, then the arguments) or removes it.
		/// </summary>
		public static void SetAutorun(string file, bool enabled, string arguments) {
			string name = Path.GetFileNameWithoutExtension(file);
			using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey)) {
				if (enabled)
					key.SetValue(name, ("\"" + file + "\" " + arguments).TrimEnd());
				else
					key.DeleteValue(name, false);
			}
		}
	}
}
