/*
 * Wraps a CustomSource for the editing window: each property writes straight through to the
 * wrapped source and raises change notifications, with File and Icon also refreshing IconSource,
 * which depends on them. BeginEdit keeps a deep clone; EndEdit either copies the clone's values
 * back through the properties or, on commit, calls Invalidate on the source.
 */
using System;
using System.IO;
using Path=System.IO.Path;
using Do.Model;
using BluDev.Mvvm;

namespace Do.ViewModel
{
	public class CustomSourceViewModel : ViewModelBase, IEditable
	{
		public CustomSourceViewModel(CustomSource source) {
			Inner = source;
		}

		#region Properties

		public string Argument {
			get { return Inner.Argument; }
			set {
				Inner.Argument = value;
				OnPropertyChanged("Argument");
			}
		}

		public string File {
			get { return Inner.File; }
			set {
				Inner.File = value;
				OnPropertyChanged("File");
				OnPropertyChanged("IconSource");
			}
		}

		public string Icon {
			get { return Inner.Icon; }
			set {
				Inner.Icon = value;
				OnPropertyChanged("Icon");
				OnPropertyChanged("IconSource");
			}
		}

		public System.Windows.Media.ImageSource IconSource {
			get {
				// An empty Icon falls back to the icon of File; a path that yields no icon gives
				// null rather than an exception.
				string iconsource = string.IsNullOrEmpty(Icon)
				                    ? File : Icon;
				System.Windows.Media.ImageSource result;
				if (this.TryGetIcon(out result, iconsource)) {
					return result;
				}

				return null;
			}
		}

		public string Name {
			get { return Inner.Name; }
			set {
				Inner.Name = value;
				OnPropertyChanged("Name");
			}
		}

		public CustomSource Inner { get; protected set; }

		#endregion

		public override void InitShell() { }

		#region IEditable implementation

		/// <summary>
		/// Set by BeginEdit, which must run before EndEdit(true).
		/// </summary>
		CustomSource clone;

		public void EndEdit(bool revertChanges) {
			if (revertChanges) {
				// Through the properties, so that bound controls show the restored values and icon.
				Argument = clone.Argument;
				File = clone.File;
				Icon = clone.Icon;
				Name = clone.Name;
			} else {
				Inner.Invalidate();
			}
		}

		public void BeginEdit() {
			clone = Inner.DeepClone();
		}

		#endregion IEditable implementation
		
		private bool TryGetIcon(out System.Windows.Media.ImageSource result, string filename)
		{
			try {
				result = IconInterop.icon_of_path_large(filename, true, true);
				return true;
			}
			catch (Exception) {
				result = null;
				return false;
			}
		}
	}
}
