/*
 * Binds the settings window to Settings.Current: each property reads and writes it at once and
 * raises PropertyChanged, and BeginEdit and EndEdit pass the edit on to Settings. The add commands
 * open the custom source editor on a new CustomSource and, once it is accepted, turn its File into
 * a folder, file or custom source. Edit runs the editor between BeginEdit and EndEdit of a
 * CustomSourceViewModel.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using BluDev.Mvvm;
using Do.Model;

namespace Do.ViewModel
{
	/// <summary>
	/// Edits the settings. Every property goes to Settings.Current, since a reverted edit puts
	/// another instance there.
	/// </summary>
	public class SettingsViewModel : ViewModelBase, IEditable
	{
		#region Properties

		public Key LaunchKeyKey {
			get { return Settings.Current.LaunchKeyKey; }
			set {
				Settings.Current.LaunchKeyKey = value;
				OnPropertyChanged("LaunchKeyKey");
			}
		}

		public ModifierKeys LaunchKeyModifiers {
			get { return Settings.Current.LaunchKeyModifiers; }
			set {
				Settings.Current.LaunchKeyModifiers = value;
				OnPropertyChanged("LaunchKeyModifiers");
			}
		}

		public bool RunAtStartup {
			get { return Settings.Current.RunAtStartup; }
			set {
				Settings.Current.RunAtStartup = value;
				OnPropertyChanged("RunAtStartup");
			}
		}

		public bool InvisibleStartup {
			get { return Settings.Current.InvisibleStartup; }
			set {
				Settings.Current.InvisibleStartup = value;
				OnPropertyChanged("InvisibleStartup");
			}
		}

		public bool UseTargetSymbolForShortcuts {
			get { return Settings.Current.UseTargetSymbolForShortcuts; }
			set {
				Settings.Current.UseTargetSymbolForShortcuts = value;
				OnPropertyChanged("UseTargetSymbolForShortcuts");
			}
		}

		/// <summary>
		/// Read at each get, so it is the collection of whichever instance is Settings.Current at
		/// that moment.
		/// </summary>
		public ObservableCollection<Source> Sources {
			get { return Settings.Current.Sources; }
		}

		public Source SelectedSource { get; set; }

		public InjectionCommand AddFolderSourceCommand { get; private set; }

		public InjectionCommand AddFileSourceCommand { get; private set; }

		public InjectionCommand AddCustomSourceCommand { get; private set; }

		public InjectionCommand EditCustomSourceCommand { get; private set; }

		public InjectionCommand RemoveSourceCommand { get; private set; }

		/// <summary>
		/// The only way that a removed source's items leave the index.
		/// </summary>
		public InjectionCommand RecreateIndexCommand { get; private set; }

		#endregion

		/// <summary>
		/// The commands exist only after this runs; a view model made with new alone, as in
		/// SettingsTests, has them all null.
		/// </summary>
		public override void InitShell() {
			// The editor asks for the path of a folder or file source too; its File is taken.
			AddFolderSourceCommand = new InjectionCommand(x => AddThroughEditor(s => new FolderSource(s.File)));
			AddFileSourceCommand = new InjectionCommand(x => AddThroughEditor(s => new FileSource { File = s.File }));
			AddCustomSourceCommand = new InjectionCommand(x => AddThroughEditor(s => s));
			// A selected folder or file source opens no editor.
			EditCustomSourceCommand = new InjectionCommand(x => {
				if (SelectedSource is CustomSource) Edit((CustomSource) SelectedSource);
			});
			RemoveSourceCommand = new InjectionCommand(x => Sources.Remove(SelectedSource));
			RecreateIndexCommand = new InjectionCommand(x => Indexer.Current.RecreateIndex());
		}

		#region IEditable implementation

		public void BeginEdit() {
			Settings.Current.BeginEdit();
		}

		/// <summary>
		/// True restores the values from before BeginEdit without raising SettingsChanged; false
		/// keeps the edit and raises it once, as SettingsTests shows.
		/// </summary>
		public void EndEdit(bool revertChanges) {
			Settings.Current.EndEdit(revertChanges);
		}

		#endregion IEditable implementation

		/// <summary>
		/// A new source is added only when the editor is accepted.
		/// </summary>
		void AddThroughEditor(Func<CustomSource, Source> make) {
			var source = new CustomSource();
			// make runs on the accepted source, so a folder or file source copies the File typed
			// in, and a custom one is added as it was edited.
			if (Edit(source)) Sources.Add(make(source));
		}

		static bool Edit(CustomSource source) {
			var vm = new CustomSourceViewModel(source);
			vm.BeginEdit();
			bool success = Controller.Current.InitAndOpenRegisteredWindowKind((int) WindowKind.CustomSourceEditingWindow, true, vm);
			// A window closed without OK gives false, so the source gets back its values from
			// before BeginEdit.
			vm.EndEdit(!success);
			return success;
		}
	}
}
