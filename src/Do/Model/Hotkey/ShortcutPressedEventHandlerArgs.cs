using System;

namespace Do.Model.Hotkey
{
	/// <summary>
	/// Carries the shortcut that was pressed.
	/// </summary>
	public class ShortcutPressedEventHandlerArgs : EventArgs
	{
		public ShortcutPressedEventHandlerArgs(Shortcut shortcut) {
			Shortcut = shortcut;
		}

		public Shortcut Shortcut { get; private set; }
	}
}
