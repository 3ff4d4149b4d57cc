/*
 * Code behind the launcher window: a text box whose Enter launches the top search result or runs
 * the typed text, a results list popup reached with Down, and a path-completion popup filled on
 * Tab. The global hotkey, subscribed once the window has loaded, toggles the window, centred on
 * the primary screen; losing activation, a launch or Escape on an empty box hides it and clears
 * the text. Keys pass from the list back to the text box, so typing keeps working while the list
 * has focus.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BluDev.Mvvm;
using Do.Model;
using Microsoft.Windows.Themes;
using Path=System.IO.Path;
using Do.ViewModel;

namespace Do.View {
	public partial class MainWindow : Window, IView {

		private readonly Popup suggestions;
		private readonly Popup popup;
		/// <summary>
		/// Counts the times the suggestions were shown, so that only the latest delay closes them.
		/// </summary>
		private int suggestionsshown;
		private readonly Key[] navigationkeys = new Key[] {Key.Up, Key.Down
		, Key.Left, Key.Right, Key.PageUp, Key.PageDown, Key.Home, Key.End};

		public MainWindow() {
			InitializeComponent();
			// Both popups are resources of LayoutRoot and use PlacePopup, so they open centred
			// just below it.
			popup = (Popup) LayoutRoot.FindResource("list");
			popup.CustomPopupPlacementCallback = this.PlacePopup;
			popup.PlacementTarget = LayoutRoot;
			suggestions = (Popup) LayoutRoot.FindResource("autocomplete");
			suggestions.CustomPopupPlacementCallback = this.PlacePopup;
			suggestions.PlacementTarget = LayoutRoot;

			Searcher.Current.PropertyChanged += delegate(object s, System.ComponentModel.PropertyChangedEventArgs a) {
				// With one result or none the list is closed, since Enter in the text box already
				// launches the first result.
				if (a.PropertyName == "Results"
				&& popup.IsOpen && Searcher.Current.Results.Count <= 1)
					popup.IsOpen = false;
			};
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e) {
			// Tab is caught in the preview phase so completion runs before the text box handles
			// the key.
			if (e.Key == Key.Tab)
				TryAutoComplete();
			base.OnPreviewKeyDown(e);
		}

		void HideWindow(object sender, RoutedEventArgs e) {
			Hide();
			text.Clear();
		}

		void MainLoaded(object sender, RoutedEventArgs e) {
			text.Focus();
			// The handler queues ReshowWindow on the Dispatcher, so the window is only touched on
			// the UI thread; it is attached before Install so no press after the hook starts is
			// missed.
			Controller.Current.KeyboardListener.ShortcutPressed +=
			delegate(object s, Model.Hotkey.ShortcutPressedEventHandlerArgs a) {
				Dispatcher.BeginInvoke(new Model.Hotkey.ShortcutPressedEventHandler(ReshowWindow), s, a);
			};
			Controller.Current.KeyboardListener.Install();
		}

		void ReshowWindow(object sender, Model.Hotkey.ShortcutPressedEventHandlerArgs args) {
			if (this.Visibility != Visibility.Visible) {
				Show(); Activate();
				// Centres on the primary screen: with a screen height of 1080 and a window height
				// of 200, Top is 440.
				Top = (SystemParameters.PrimaryScreenHeight - Height) / 2;
				Left = (SystemParameters.PrimaryScreenWidth - Width) / 2;
				text.Focus();
			} else HideWindow(this, null);
		}

		void TextKeyPress(object sender, KeyEventArgs e) {
			// An error shown for the last Enter disappears on the next key.
			if (errtxt.Visibility == Visibility.Visible)
				errtxt.Visibility = Visibility.Hidden;

			if (e.Key == Key.Return) {
				try {
					e.Handled = true;

					// With no results the typed text goes to Process.Start, so a path or command
					// can run directly; any failure leaves the window open and shows the error
					// text.
					if (Searcher.Current.Results.Count > 0) {
						Searcher.Current.Results[0].Launch();
					} else {
						Process.Start(text.Text);
					}
					HideWindow(this, null);
				} catch (Exception) {
					errtxt.Visibility = Visibility.Visible;
				}
			} else if (e.Key == Key.Down) {
				popup.IsOpen = true;
				popup.Child.Focus();
				((ListBox) popup.Child).SelectedIndex = 1;
			} else if (e.Key == Key.Escape) {
				// Escape first clears the text, and a second Escape hides the window.
				if (string.IsNullOrEmpty(text.Text))
					HideWindow(this, null);
				else
					text.Clear();
			}
		}

		private CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize,
		                                          Point offset) {
			// Centres the popup horizontally under LayoutRoot, clamped at 0: a root 500 wide and a
			// popup 300 wide give X 100, while a popup 600 wide gives 0 rather than -50.
			double X = (LayoutRoot.ActualWidth - popupSize.Width) / 2;
			CustomPopupPlacement placement = new CustomPopupPlacement(
				new Point(Math.Max(0, X), LayoutRoot.ActualHeight),
				PopupPrimaryAxis.Vertical
			);

			return new CustomPopupPlacement[] {placement};
		}

		void ItemActivating(object sender, MouseButtonEventArgs e) {
			((IndexItem) ((FrameworkElement) sender).DataContext).Launch();
			HideWindow(null, null);
		}

		void ItemKeyPress(object sender, KeyEventArgs e) {
			// With nothing selected, Enter launches nothing and goes back to the text box like other keys.
			if (e.Key == Key.Return && ((ListBox) sender).SelectedItem != null) {
				((IndexItem) ((ListBox) sender).SelectedItem).Launch();
				HideWindow(null, null);
			} else if (e.Key == Key.Escape || (e.Key == Key.Up && ((ListBox) popup.Child).SelectedIndex == 0)) {
				popup.IsOpen = false;
				text.Focus();
			} else if (Array.IndexOf(navigationkeys, e.Key) == -1) {
				text.Focus();
				KeyEventArgs nevent = new KeyEventArgs(Keyboard.PrimaryDevice,
				PresentationSource.FromVisual(text), 0, e.Key);
				nevent.RoutedEvent = KeyDownEvent;
				InputManager.Current.ProcessInput(nevent);
			}
		}

		void TransferFocus(object sender, RoutedEventArgs e) {
			text.Focus();
		}

		void ShowSettings(object sender, RoutedEventArgs e) {
			var vm = new SettingsViewModel();
			vm.BeginEdit();
			// A false result reverts the edits through EndEdit(true); true keeps them.
			bool success = Controller.Current.InitAndOpenRegisteredWindowKind((int) WindowKind.SettingsWindow, true, vm);
			vm.EndEdit(!success);
		}

		void TryAutoComplete() {
			// Completion runs only when the search found nothing, and the pattern is then taken as
			// a file-system path.
			if (Searcher.Current.Results != null
			&& Searcher.Current.Results.Count == 0) {
				string pattern = Searcher.Current.Pattern;
				string dir;

				// An existing path is completed inside itself; otherwise its parent folder is
				// searched. GetDirectoryName throws ArgumentException for characters not allowed
				// in a path, which leaves nothing to complete.
				if (File.Exists(pattern) || Directory.Exists(pattern)) {
					dir = pattern;
				} else {
					try {
						dir = Path.GetDirectoryName(pattern);
					} catch (ArgumentException) {
						dir = null;
					}
				}

				if (dir != null && Directory.Exists(dir)) {
					// With the backslash, dir has the same form as a common prefix that ends at
					// the folder, so the check further down can tell when no letters were gained.
					if (!dir.EndsWith(@"\")) dir += @"\";

					string[] dircontents;
					try {
						dircontents = Directory.GetDirectories(dir)
						              .Concat(Directory.GetFiles(dir))
						              .Where(x => x.StartsWith(pattern)).ToArray();
					} catch (UnauthorizedAccessException) {
						// A folder the user may not list, such as "C:\Documents and Settings", offers
						// nothing to complete.
						return;
					}

					// A single match is taken whole; a folder gets a trailing backslash so the
					// next Tab lists its contents.
					if (dircontents.Length == 1) {
						text.Text = File.Exists(dircontents[0])
						            ? dircontents[0]
						            : dircontents[0] + @"\";
						text.CaretIndex = text.Text.Length;
					} else if (dircontents.Length > 0) {
						// Grows the prefix one character at a time while every match shares it:
						// for pattern C:\Pro with C:\Program Files and C:\ProgramData, it stops at
						// C:\Program.
						string currGcp = pattern;
						string gcp = dircontents[0].Substring(0, pattern.Length + 1);
						while (dircontents.All(x => x.StartsWith(gcp))) {
							currGcp = gcp;
							if (gcp.Length == dircontents[0].Length) break;
							gcp = dircontents[0].Substring(0, gcp.Length + 1);
						}

						// When the shared prefix is only the folder itself, the text is left as
						// typed.
						if (currGcp != dir) {
							text.Text = currGcp;
							text.CaretIndex = text.Text.Length;
						}

						((TextBlock) ((SystemDropShadowChrome) suggestions.Child).Child).Text
						= string.Join("\n", dircontents);
						suggestions.IsOpen = true;
						// The list is hidden after 6 s on a pool thread, so the UI is not blocked.
						// Invoke puts the close back on the UI thread. A later Tab starts its own 6 s.
						int shown = ++suggestionsshown;
						ThreadPool.QueueUserWorkItem(x => {
							Thread.Sleep(6000);
							Dispatcher.Invoke(
								(Action) delegate {
									if (shown == suggestionsshown) suggestions.IsOpen = false;
								}
							);
						});
					}
				}
			}
		}

		/// <summary>
		/// Clicking or switching to another window hides the launcher and clears its text.
		/// </summary>
		void WindowDeactivated(object sender, EventArgs e) {
			HideWindow(this, null);
		}
	}
}
