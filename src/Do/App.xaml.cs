using System.Threading;
using System.Windows;
using Do.Model;

namespace Do {
	/// <summary>
	/// The start: Controller opens the main window (hidden with -silent) and saves on exit.
	/// </summary>
	public partial class App : Application {
		void AppStartup(object sender, StartupEventArgs e) {
			Controller.Current.DoStartup(e.Args);
			// The update check downloads on a pool thread so that the start is not held up.
			ThreadPool.QueueUserWorkItem(x => ProgramUpdater.Current.CheckForUpdates());
		}

		void AppExit(object sender, ExitEventArgs e) {
			Controller.Current.OnExit();
		}
	}
}
