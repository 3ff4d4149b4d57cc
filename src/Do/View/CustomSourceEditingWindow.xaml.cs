using System.Windows;
using BluDev.Mvvm;

namespace Do.View {
	/// <summary>
	/// Edits a CustomSourceViewModel; OK closes with DialogResult true, Cancel with false.
	/// </summary>
	public partial class CustomSourceEditingWindow : Window, IView {
		public CustomSourceEditingWindow() {
			InitializeComponent();
		}

		void Accept(object sender, RoutedEventArgs e) {
			DialogResult = true;
		}
	}
}
