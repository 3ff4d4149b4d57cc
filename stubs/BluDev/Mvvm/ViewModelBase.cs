// Stand-in for the maker's BluDev.Mvvm library, which no registry serves: only the members Do calls.
using System.ComponentModel;

namespace BluDev.Mvvm
{
	public abstract class ViewModelBase : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged(string name) {
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Called by the Controller before the view model is given to its window.
		/// </summary>
		public abstract void InitShell();
	}
}
