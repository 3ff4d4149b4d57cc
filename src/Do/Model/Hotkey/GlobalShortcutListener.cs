using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Input;

namespace Do.Model.Hotkey
{
	/// <summary>
	/// Reports the listened shortcuts from every program through a low-level keyboard hook.
	/// </summary>
	public class GlobalShortcutListener : IDisposable
	{
		#region Native Methods
		private const int WH_KEYBOARD_LL = 13;
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_SYSKEYDOWN = 0x0104;

		private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

		[DllImport("user32.dll")]
		private static extern bool UnhookWindowsHookEx(IntPtr hhk);

		[DllImport("user32.dll")]
		private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		private static extern short GetAsyncKeyState(int vKey);

		[DllImport("kernel32.dll")]
		private static extern IntPtr GetModuleHandle(string lpModuleName);
		#endregion

		private readonly List<Shortcut> shortcuts = new List<Shortcut>();
		// Kept in a field so that the collector does not free the callback while the hook is set.
		private readonly LowLevelKeyboardProc callback;
		private IntPtr hook = IntPtr.Zero;

		public GlobalShortcutListener() {
			callback = HookCallback;
		}

		public event ShortcutPressedEventHandler ShortcutPressed;

		public void ListenOn(Shortcut shortcut) {
			shortcuts.Add(shortcut);
		}

		public void UnListenOn(Shortcut shortcut) {
			shortcuts.Remove(shortcut);
		}

		public void Install() {
			if (hook != IntPtr.Zero) return;
			hook = SetWindowsHookEx(WH_KEYBOARD_LL, callback, GetModuleHandle(null), 0);
			if (hook == IntPtr.Zero) throw new Win32Exception(Marshal.GetLastWin32Error());
		}

		public void Uninstall() {
			if (hook == IntPtr.Zero) return;
			UnhookWindowsHookEx(hook);
			hook = IntPtr.Zero;
		}

		public void Dispose() {
			Uninstall();
			shortcuts.Clear();
		}

		/// <summary>
		/// A listened shortcut is reported and kept from the program in the foreground.
		/// </summary>
		private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam) {
			if (nCode >= 0 && ((int) wParam == WM_KEYDOWN || (int) wParam == WM_SYSKEYDOWN)) {
				// The virtual key code is the first field of KBDLLHOOKSTRUCT.
				int virtualKey = Marshal.ReadInt32(lParam);
				foreach (Shortcut shortcut in shortcuts.ToArray()) {
					if (KeyInterop.VirtualKeyFromKey(shortcut.Key) == virtualKey && shortcut.Modifiers == HeldModifiers()) {
						if (ShortcutPressed != null)
							ShortcutPressed(this, new ShortcutPressedEventHandlerArgs(shortcut));
						return (IntPtr) 1;
					}
				}
			}
			return CallNextHookEx(hook, nCode, wParam, lParam);
		}

		private static ModifierKeys HeldModifiers() {
			ModifierKeys held = ModifierKeys.None;
			if (IsDown(0x10)) held |= ModifierKeys.Shift; // VK_SHIFT
			if (IsDown(0x11)) held |= ModifierKeys.Control; // VK_CONTROL
			if (IsDown(0x12)) held |= ModifierKeys.Alt; // VK_MENU
			if (IsDown(0x5B) || IsDown(0x5C)) held |= ModifierKeys.Windows; // VK_LWIN, VK_RWIN
			return held;
		}

		private static bool IsDown(int virtualKey) {
			return (GetAsyncKeyState(virtualKey) & 0x8000) != 0;
		}
	}
}
