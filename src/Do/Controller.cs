/*
 * Sets up and tears down the launcher: it maps each window kind to its view type and each view to
 * its view model, creates the main window, and, in the prelaunch tasks, registers the global
 * launch hotkey, loads the index and starts indexing now and every 20 minutes. A handler on the
 * settings object rebinds the hotkey and the autorun entry whenever the settings change. OnExit
 * saves settings and index and removes the keyboard hook, so it relies on the prelaunch tasks
 * having created KeyboardListener.
 */
using System.Windows;
using BluDev.Helpers;
using BluDev.Mvvm;
using Do.Model;
using System.Diagnostics;
using System.Timers;
using Do.Model.Hotkey;
using Do.View;
using Do.ViewModel;

namespace Do
{
	internal class Controller : BluDev.Mvvm.Controller
	{
		/// <summary>
		/// Created on first access through Current; the private constructor leaves that as the only
		/// way to get one.
		/// </summary>
		private static Controller instance;
		public static Controller Current {
			get { return instance ?? (instance = new Controller()); }
		}

		private Controller() {
		}

		public Window MainWindow { get; set; }

		public GlobalShortcutListener KeyboardListener { get; set; }

		public Shortcut LaunchHotkey { get; set; }

		protected override int GetMainWindowDictionaryEntry() { return (int) WindowKind.MainWindow; }

		protected override void OnViewModelAssociation(ViewModelBase viewModel, IView view) { }

		protected override void InitializeMatchingDictionary() {
			ViewToViewModelDictionary.Add(typeof(MainWindow), typeof(MainViewModel));
			ViewToViewModelDictionary.Add(typeof(SettingsWindow), typeof(SettingsViewModel));
			ViewToViewModelDictionary.Add(typeof(CustomSourceEditingWindow), typeof(CustomSourceViewModel));
		}

		protected override void RegisterWindows() {
			RegisteredWindows.Add((int) WindowKind.MainWindow, typeof(MainWindow));
			RegisteredWindows.Add((int) WindowKind.SettingsWindow, typeof(SettingsWindow));
			RegisteredWindows.Add((int) WindowKind.CustomSourceEditingWindow, typeof(CustomSourceEditingWindow));
		}

		protected override void DoAdditionalPrelaunchTasks(Window mainWindow) {
			KeyboardListener = new GlobalShortcutListener();
			// The hotkey is built from the saved key and modifiers, for example the defaults
			// Ctrl+Space.
			LaunchHotkey = new Shortcut(Settings.Current.LaunchKeyKey, Settings.Current.LaunchKeyModifiers);
			KeyboardListener.ListenOn(LaunchHotkey);
			Index.Load();
			// 1000 × 60 × 20 = 1,200,000 ms. Elapsed fires on a pool thread, not the UI thread,
			// and with AutoReset it keeps repeating; nothing here stops it.
			var timer = new Timer(1000 * 60 * 20); // 20 minutes in ms
			timer.AutoReset = true;
			timer.Elapsed += delegate {
				if (!Do.Model.Indexer.Current.Running // Don't start if running
				    && BatteryHelper.GetBatteryStatus() != BatteryStatus.Discharging) // Don't start if discharging
					Do.Model.Indexer.Current.BeginIndexing();
			};
			timer.Start();
			// The first indexing starts at once, without the battery check; the timer only covers
			// later runs.
			Indexer.Current.BeginIndexing();

			// The autorun entry is not written at startup under a debugger; "-silent" is the
			// argument DoStartup checks to start hidden.
			if (!Debugger.IsAttached) {
				StartupHelper.SetAutorun(
					Settings.Current.ApplicationFile,
					Settings.Current.RunAtStartup,
					Settings.Current.InvisibleStartup ? "-silent" : null
				);
			}
			Settings.Current.SettingsChanged += delegate {
				// The old shortcut must be unregistered before LaunchHotkey is replaced, since
				// afterwards no reference to it remains.
				KeyboardListener.UnListenOn(LaunchHotkey);
				LaunchHotkey = new Shortcut(Settings.Current.LaunchKeyKey, Settings.Current.LaunchKeyModifiers);
				KeyboardListener.ListenOn(LaunchHotkey);
				StartupHelper.SetAutorun(
					Settings.Current.ApplicationFile,
					Settings.Current.RunAtStartup,
					Settings.Current.InvisibleStartup ? "-silent" : null
				);
			};
		}

		protected override void DoAdditionalPostLaunchTasks(Window mainWindow) {
			Settings.SaveCurrent();
			Index.Current.Save();
			KeyboardListener.Uninstall();
			KeyboardListener.Dispose();
		}

		public override void DoStartup(string[] arguments = null) {
			CommandLineArguments = arguments;
			Window initialWindow = InitRegisteredWindowKind((int) WindowKind.MainWindow);
			MainWindow = initialWindow;
			DoPrelaunchTasks(initialWindow);
			// Only the first argument is checked. Showing the window once, minimized and off the
			// taskbar, and hiding it at once runs its first show without it being seen; the state
			// and taskbar flag are then restored so a later show by the hotkey looks normal.
			if (arguments != null && arguments.Length > 0 && arguments[0] == "-silent") {
				initialWindow.WindowState = WindowState.Minimized;
				bool wasInTaskbar = initialWindow.ShowInTaskbar;
				initialWindow.ShowInTaskbar = false;
				initialWindow.Show();
				initialWindow.Hide();
				initialWindow.WindowState = WindowState.Normal;
				initialWindow.ShowInTaskbar = wasInTaskbar;
			} else {
				initialWindow.Show();
			}
		}

		public void OnExit() {
			DoAdditionalPostLaunchTasks(MainWindow);
		}
	}
}
