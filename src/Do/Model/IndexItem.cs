using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Media;
using System.Xml.Serialization;
using IWshRuntimeLibrary;

namespace Do.Model
{
	/// <summary>
	/// One launchable entry of the index.
	/// </summary>
	public class IndexItem
	{
		#region Properties
		public string Name { get; set; }

		public string Argument { get; set; }

		public string Icon { get; set; }

		public string Path { get; set; }

		/// <summary>
		/// The file a shortcut points at.
		/// </summary>
		public string Target { get; set; }

		public bool IsShortcut { get; set; }

		/// <summary>
		/// The file's version-info description, the target's for a shortcut.
		/// </summary>
		public string AdditionalDescription { get; set; }

		public bool HasDescription {
			get { return !string.IsNullOrEmpty(AdditionalDescription); }
		}

		[XmlIgnore]
		public double Score { get; set; }

		/// <summary>
		/// The icon of Icon when set, else of the shortcut's target when the settings say so, else
		/// of Path; null when there is none.
		/// </summary>
		[XmlIgnore]
		public ImageSource IconSource {
			get {
				string file = !string.IsNullOrEmpty(Icon) ? Icon
				              : IsShortcut && Settings.Current.UseTargetSymbolForShortcuts ? Target : Path;
				try {
					return IconInterop.icon_of_path_large(file, true, true);
				} catch (Exception) {
					return null;
				}
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// A score that is already set is only replaced when overwrite is true.
		/// </summary>
		public void SetScore(double score, bool overwrite)
		{
			if (overwrite || Score == 0) Score = score;
		}

		/// <summary>
		/// Takes the name (unless one is set), the shortcut target and the description from the
		/// file.
		/// </summary>
		public void ApplyPath(string file)
		{
			Path = file;
			if (string.IsNullOrEmpty(Name)) Name = System.IO.Path.GetFileNameWithoutExtension(file);
			if (string.Equals(System.IO.Path.GetExtension(file), ".lnk", StringComparison.OrdinalIgnoreCase)) {
				IsShortcut = true;
				var shell = (IWshShell) Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
				Target = ((IWshShortcut) shell.CreateShortcut(file)).TargetPath;
			}
			string described = IsShortcut ? Target : Path;
			if (File.Exists(described))
				AdditionalDescription = FileVersionInfo.GetVersionInfo(described).FileDescription;
		}

		/// <summary>
		/// Starts Path with Argument through the shell.
		/// </summary>
		public void Launch()
		{
			Process.Start(new ProcessStartInfo(Path, Argument) { UseShellExecute = true });
		}

		public override string ToString()
		{
			return Name;
		}
		#endregion
	}
}
