// Stand-in for the maker's BluDev.Mvvm library, which no registry serves: only the members Do calls.
using System;
using System.Collections.Generic;
using System.Windows;

namespace BluDev.Mvvm
{
	/// <summary>
	/// Creates the registered windows with their view models.
	/// </summary>
	public abstract class Controller
	{
		#region Properties
		protected Dictionary<int, Type> RegisteredWindows { get; private set; }

		protected Dictionary<Type, Type> ViewToViewModelDictionary { get; private set; }

		public string[] CommandLineArguments { get; set; }
		#endregion

		protected Controller() {
			RegisteredWindows = new Dictionary<int, Type>();
			ViewToViewModelDictionary = new Dictionary<Type, Type>();
		}

		#region Abstract Members
		protected abstract int GetMainWindowDictionaryEntry();
		protected abstract void OnViewModelAssociation(ViewModelBase viewModel, IView view);
		protected abstract void InitializeMatchingDictionary();
		protected abstract void RegisterWindows();
		protected abstract void DoAdditionalPrelaunchTasks(Window mainWindow);
		protected abstract void DoAdditionalPostLaunchTasks(Window mainWindow);
		public abstract void DoStartup(string[] arguments = null);
		#endregion

		#region Methods
		protected void DoPrelaunchTasks(Window mainWindow) {
			DoAdditionalPrelaunchTasks(mainWindow);
		}

		public Window InitRegisteredWindowKind(int kind) {
			EnsureRegistered();
			Type viewModelType = ViewToViewModelDictionary[RegisteredWindows[kind]];
			return InitWindow(kind, (ViewModelBase) Activator.CreateInstance(viewModelType));
		}

		/// <summary>
		/// Returns whether a modal window closed with DialogResult true; a window that is not
		/// modal is shown and gives true.
		/// </summary>
		public bool InitAndOpenRegisteredWindowKind(int kind, bool modal, ViewModelBase viewModel) {
			EnsureRegistered();
			Window window = InitWindow(kind, viewModel);
			if (modal) return window.ShowDialog() == true;
			window.Show();
			return true;
		}

		Window InitWindow(int kind, ViewModelBase viewModel) {
			var window = (Window) Activator.CreateInstance(RegisteredWindows[kind]);
			viewModel.InitShell();
			window.DataContext = viewModel;
			OnViewModelAssociation(viewModel, (IView) window);
			return window;
		}

		void EnsureRegistered() {
			if (RegisteredWindows.Count > 0) return;
			RegisterWindows();
			InitializeMatchingDictionary();
		}
		#endregion
	}
}
