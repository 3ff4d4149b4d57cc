/*
 * Holds the user's settings as one shared instance, read from and written to an XML file beside
 * the executable. Current loads on first access; a missing file is created empty, and an empty or
 * unreadable file fails deserialization, so defaults are applied and saved straight away. Editing
 * runs BeginEdit, then EndEdit: revert swaps the shared instance for the clone taken at BeginEdit,
 * while commit raises SettingsChanged for its listeners.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using log4net;
using System.Windows.Input;
using BluDev.Mvvm;
using System.Collections.ObjectModel;

namespace Do.Model
{
	/// <summary>
	/// XmlInclude lists the Source subclasses so that XmlSerializer can write and read the derived
	/// items held in Sources.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(FolderSource))]
	[XmlInclude(typeof(CustomSource))]
	[XmlInclude(typeof(FileSource))]
	public class Settings : IDeepClonable<Settings>, IEditable
	{
		private static readonly ILog Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
		private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(Settings));
		private const string SettingsFile = "settings.xml";

		private static Settings instance;
		public static Settings Current {
			get {
				if (instance == null) ReloadSettings();
				return instance;
			}
		}

		private Settings() {
			Sources = new ObservableCollection<Source>();
		}

		private Settings editingclone;

		public ObservableCollection<Source> Sources { get; set; }
		public bool UseTargetSymbolForShortcuts { get; set; }
		public Key LaunchKeyKey { get; set; }
		public ModifierKeys LaunchKeyModifiers { get; set; }
		public bool RunAtStartup { get; set; }
		public bool InvisibleStartup { get; set; }

		/// <summary>
		/// Path of the running executable, used as the autorun target; the Process object is
		/// disposed after it is read.
		/// </summary>
		public string ApplicationFile {
			get {
				using (var currentProcess = System.Diagnostics.Process.GetCurrentProcess()) {
					return currentProcess.MainModule.FileName;
				}
			}
		}

		public static void ReloadSettings() {
			string path = GetFullFileName();

			try {
				// On first run this leaves an empty file, whose deserialization throws and so
				// leads to RecreateSettings below.
				if (!File.Exists(path)) File.Create(path).Close();

				using (FileStream stream = File.OpenRead(path)) {
					try {
						instance = (Settings) Serializer.Deserialize(stream);
					} catch (Exception e) {
						Logger.Error("Deserialization failed: {0}", e);
						Logger.Info("Creating new settings file.");
						// The read stream is closed first because RecreateSettings opens the same
						// file for writing, which the open read handle would block.
						stream.Close();
						RecreateSettings();
					}
				}
			} catch (UnauthorizedAccessException e) {
				// A folder the user may not write to, or a file that may not be read, gives the defaults.
				Logger.Error("Settings file not accessible: {0}", e);
				ResetSettings();
			}
		}

		public static void ResetSettings() {
			instance = new Settings();
			instance.ApplyDefaults();
		}

		/// <summary>
		/// Saves only settings already loaded; going through Current with nothing loaded would read
		/// the file just to write it back.
		/// </summary>
		public static void SaveCurrent() {
			if (instance != null)
				Current.Save();
		}

		#region IEditable and IDeepClonable

		public Settings DeepClone() {
			// Sources is a new collection holding the same Source objects, so adding or removing
			// sources in the edited copy leaves the clone's list unchanged, but changes inside a
			// Source are shared.
			Settings clone = new Settings {
				Sources = new ObservableCollection<Source>(Sources),
				LaunchKeyKey = LaunchKeyKey, LaunchKeyModifiers = LaunchKeyModifiers,
				InvisibleStartup = InvisibleStartup, RunAtStartup = RunAtStartup,
				UseTargetSymbolForShortcuts = UseTargetSymbolForShortcuts
			};
			return clone;
		}

		#region IEditable Members

		public event EventHandler SettingsChanged;
		public void InvokeSettingsChanged() {
			if (SettingsChanged != null) {
				SettingsChanged(this, null);
			}
		}
		
		/// <summary>
		/// BeginEdit must have run first, since a revert reads editingclone.
		/// </summary>
		public void EndEdit(bool revertChanges) {
			if (revertChanges) {
				// The clone keeps the handlers, so Controller still rebinds after a Cancel.
				editingclone.SettingsChanged = SettingsChanged;
				instance = editingclone;
			} else InvokeSettingsChanged();
		}

		public void BeginEdit() {
			this.editingclone = DeepClone();
		}

		#endregion IEditable Members

		#endregion

		public void Save() {
			try {
				using (Stream stream = File.Create(GetFullFileName())) {
					Serializer.Serialize(stream, Current);
				}
			} catch (UnauthorizedAccessException e) {
				// In a folder the user may not write to, the settings are kept for this run only.
				Logger.Error("Settings could not be saved: {0}", e);
			}
		}

		/// <summary>
		/// Truncates the file, puts the defaults in the shared instance and writes them, so the
		/// next start reads valid XML.
		/// </summary>
		private static void RecreateSettings() {
			File.Open(GetFullFileName(), FileMode.Create).Close();
			ResetSettings();
			Current.Save();
		}

		private static string GetFullFileName() {
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFile);
		}

		/// <summary>
		/// The defaults index the common and per-user Start Menu folders and use Ctrl+Space as the
		/// launch hotkey.
		/// </summary>
		private void ApplyDefaults() {
			Sources = new ObservableCollection<Source>() {
				new FolderSource(Environment.GetFolderPath(Environment.SpecialFolder.CommonStartMenu)),
				new FolderSource(Environment.GetFolderPath(Environment.SpecialFolder.StartMenu))
			};
			LaunchKeyKey = Key.Space;
			LaunchKeyModifiers = ModifierKeys.Control;
			UseTargetSymbolForShortcuts = true;
			RunAtStartup = true;
			InvisibleStartup = false;
		}
	}
}
