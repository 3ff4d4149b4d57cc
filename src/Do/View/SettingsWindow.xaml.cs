using System.Windows;
using BluDev.Mvvm;

namespace Do.View {
	/// <summary>
	/// Edits a SettingsViewModel; OK closes with DialogResult true, Cancel with false.
	/// </summary>
	public partial class SettingsWindow : Window, IView {
		public SettingsWindow() {
			InitializeComponent();
		}

		void Accept(object sender, RoutedEventArgs e) {
			DialogResult = true;
		}
	}
}
