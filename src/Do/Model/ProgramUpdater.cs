/*
 * Supplies the base updater with the version-document address and the running version, and reacts
 * to the check's outcome: when an update exists the user is asked and, on Yes, the product page is
 * opened with the shell; when the program is up to date nothing is shown. One instance is created
 * on first access through Current.
 */
using System.Windows;
using BluDev.Updater;
using System.Diagnostics;
using System;

namespace Do.Model
{
	public class ProgramUpdater : BluDev.Updater.ProgramUpdaterBase
	{
		private const string NewVersionUrl = "http://updates.example/download.php?file=doversion";
		private const string ProgramUrl = "http://updates.example/products/do/index.html";

		public static readonly Version CurrentVersion = new Version(1, 0, 0, 1, 'c');

		public static Uri FeedbackUri {
			get { return new Uri("http://updates.example/products/feedback.php?pid=3"); }
		}

		private static ProgramUpdater instance;
		public static ProgramUpdater Current {
			get { return instance ?? (instance = new ProgramUpdater()); }
		}

		public string ProgramLink {
			get { return ProgramUrl; }
		}

		private ProgramUpdater() : base() {
		}

		protected override string GetVersionDocumentUrl() {
			return NewVersionUrl;
		}

		protected override Version GetCurrentVersion() {
			return CurrentVersion;
		}

		protected override void OnUpdateAvailable() {
			if (MessageBox.Show("An update is available. Do you want to download the update?",
			                    "Update available", MessageBoxButton.YesNo, MessageBoxImage.Asterisk)
			    == MessageBoxResult.Yes)
				Process.Start(ProgramUrl);
		}

		protected override void OnProgramUpToDate() {
			return;
		}
	}
}
