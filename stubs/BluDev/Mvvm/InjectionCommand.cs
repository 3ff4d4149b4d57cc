// Stand-in for the maker's BluDev.Mvvm library, which no registry serves: only the members Do calls.
using System;
using System.Windows.Input;

namespace BluDev.Mvvm
{
	/// <summary>
	/// A command that runs the action it is made with and can always execute.
	/// </summary>
	public class InjectionCommand : ICommand
	{
		readonly Action<object> action;

		public InjectionCommand(Action<object> action) {
			this.action = action;
		}

		public event EventHandler CanExecuteChanged { add { } remove { } }

		public bool CanExecute(object parameter) {
			return true;
		}

		public void Execute(object parameter) {
			action(parameter);
		}
	}
}
