/*
 * Declares the delegate signature for shortcut-pressed handlers, which take a sender and
 * arguments.
 */
namespace Do.Model.Hotkey
{
    public delegate void ShortcutPressedEventHandler(object sender, ShortcutPressedEventHandlerArgs args);
}
