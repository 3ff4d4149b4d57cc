using System.Windows.Input;

namespace Do.Model.Hotkey
{
	/// <summary>
	/// A key pressed with exactly these modifiers held.
	/// </summary>
	public class Shortcut
	{
		public Shortcut(Key key, ModifierKeys modifiers) {
			Key = key;
			Modifiers = modifiers;
		}

		public Key Key { get; private set; }

		public ModifierKeys Modifiers { get; private set; }
	}
}
