/*
 * Exposes one configured file as an index source and builds its index item from the stored name,
 * argument and icon. It can also copy itself and tell listeners that every property changed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using BluDev.Mvvm;

namespace Do.Model
{
	public class CustomSource : Source, IDeepClonable<CustomSource>, INotifyPropertyChanged
	{
		#region Properties
		public string File { get; set; }

		public string Argument { get; set; }

		public string Name { get; set; }

		public string Icon { get; set; }
		#endregion
		#region Methods
		#region Source Implementation
		public override IEnumerable<string> GetFiles()
		{
			// Always yields exactly one entry, even when File is null.
			return new string[] { File };
		}

		public override IndexItem GetIndexItem(string file)
		{
			var res = new IndexItem { Name = Name, Argument = Argument, Icon = Icon };
			res.ApplyPath(file);
			return res;
		}
		#endregion
		#region IDeepClonable Implementation
		public CustomSource DeepClone()
		{
			// Only the four strings are copied; PropertyChanged subscribers are not carried over.
			return new CustomSource
			{
				Argument = Argument,
				File = File,
				Icon = Icon,
				Name = Name
			};
		}
		#endregion
		#region INotifyPropertyChanged Implementation
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// The auto-property setters raise nothing, so callers must call this after edits; an empty
		/// property name tells bindings that all properties changed.
		/// </summary>
		public void Invalidate()
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(string.Empty));
		}
		#endregion
		#endregion
	}
}
