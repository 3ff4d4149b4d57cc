/*
 * Settings tests work on the shared Settings.Current and the settings.xml next to the executable:
 * a round trip through SaveCurrent and ReloadSettings, the defaults after a missing, broken or
 * unwritable file, and the revert and commit of SettingsViewModel and CustomSourceViewModel edits.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Do.Model;
using Do.ViewModel;
using Xunit;

namespace Do.Tests
{
	public class SettingsTests
	{
		static string SettingsFile {
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings.xml"); }
		}

		[Fact]
		public void SettingsAreWrittenAndReadBack() {
			Settings.ResetSettings();
			Settings s = Settings.Current;
			s.LaunchKeyKey = Key.F2;
			s.LaunchKeyModifiers = ModifierKeys.Control | ModifierKeys.Alt;
			s.RunAtStartup = false;
			s.InvisibleStartup = true;
			s.UseTargetSymbolForShortcuts = false;
			// One source of each kind, so the read back shows that each keeps its kind, its fields
			// and its place.
			s.Sources = new ObservableCollection<Source> {
				new FolderSource(@"C:\Folder"), new FileSource { File = @"C:\file.exe" },
				new CustomSource { File = "cmd.exe", Name = "Shell", Argument = "/k", Icon = "shell.ico" }
			};
			Settings.SaveCurrent();

			Settings.ReloadSettings();
			s = Settings.Current;
			Assert.Equal(Key.F2, s.LaunchKeyKey);
			Assert.Equal(ModifierKeys.Control | ModifierKeys.Alt, s.LaunchKeyModifiers);
			Assert.False(s.RunAtStartup);
			Assert.True(s.InvisibleStartup);
			Assert.False(s.UseTargetSymbolForShortcuts);
			Assert.Equal(@"C:\Folder", ((FolderSource) s.Sources[0]).Folder);
			Assert.Equal(@"C:\file.exe", ((FileSource) s.Sources[1]).File);
			var custom = (CustomSource) s.Sources[2];
			Assert.Equal(new[] { "cmd.exe", "Shell", "/k", "shell.ico" }, new[] { custom.File, custom.Name, custom.Argument, custom.Icon });
		}

		[Fact]
		public void MissingOrUnreadableSettingsGiveTheDefaults() {
			// A folder in the file's place can be neither read nor written, as in a folder the user may not write to.
			Action unwritable = () => { File.Delete(SettingsFile); Directory.CreateDirectory(SettingsFile); };
			// Each case saves F9 before spoiling the file, so reading Space afterwards shows the
			// defaults and not the saved value.
			foreach (Action spoil in new Action[] { () => File.Delete(SettingsFile), () => File.WriteAllText(SettingsFile, "<broken"), unwritable }) {
				Settings.ResetSettings();
				Settings.Current.LaunchKeyKey = Key.F9;
				Settings.SaveCurrent();
				spoil();

				Settings.ReloadSettings();
				Assert.Equal(Key.Space, Settings.Current.LaunchKeyKey);
				Assert.Equal(ModifierKeys.Control, Settings.Current.LaunchKeyModifiers);
				Assert.True(Settings.Current.RunAtStartup);
				// The defaults hold two folder sources.
				Assert.Equal(2, Settings.Current.Sources.OfType<FolderSource>().Count());
				// Must not throw either, even over the folder of the third case.
				Settings.SaveCurrent(); // as on exit
			}
			// Removes the folder the third case leaves, so later tests can write the file.
			Directory.Delete(SettingsFile);
		}

		[Fact]
		public void SettingsEditIsRevertedOrCommittedAlsoAfterACancel() {
			Settings.ResetSettings();
			int changed = 0;
			// The handler sits on the instance that is current before both edits.
			Settings.Current.SettingsChanged += delegate { changed++; };
			var vm = new SettingsViewModel();

			vm.BeginEdit();
			vm.LaunchKeyKey = Key.F5;
			vm.RunAtStartup = false;
			// Reverted: the old values return and SettingsChanged stays silent.
			vm.EndEdit(true);
			Assert.Equal(Key.Space, Settings.Current.LaunchKeyKey);
			Assert.True(Settings.Current.RunAtStartup);
			Assert.Equal(0, changed);

			vm.BeginEdit();
			vm.LaunchKeyKey = Key.F6;
			// Committed: F6 stays and SettingsChanged fires once.
			vm.EndEdit(false);
			Assert.Equal(Key.F6, Settings.Current.LaunchKeyKey);
			Assert.Equal(1, changed);
		}

		[Fact]
		public void CustomSourceEditIsRevertedOrCommitted() {
			var source = new CustomSource { File = "a.exe", Name = "A", Argument = "-a", Icon = "a.ico" };
			// The view model edits the given source itself, as the asserts on source show.
			var vm = new CustomSourceViewModel(source);
			vm.BeginEdit();
			vm.File = "b.exe";
			vm.Name = "B";
			vm.Argument = "-b";
			vm.Icon = "b.ico";
			var notified = new List<string>();
			// Subscribed after the changes, so only what EndEdit(true) raises is recorded.
			vm.PropertyChanged += (s, a) => notified.Add(a.PropertyName);
			vm.EndEdit(true);
			Assert.Equal(new[] { "a.exe", "A", "-a", "a.ico" }, new[] { source.File, source.Name, source.Argument, source.Icon });
			// Superset checks that every notification is among these five names, not that each of
			// them came.
			Assert.Superset(new HashSet<string> { "File", "Name", "Argument", "Icon", "IconSource" }, new HashSet<string>(notified));

			bool invalidated = false;
			// A commit must also raise the source's own PropertyChanged.
			source.PropertyChanged += delegate { invalidated = true; };
			vm.BeginEdit();
			vm.Name = "C";
			vm.EndEdit(false);
			Assert.Equal("C", source.Name);
			Assert.True(invalidated);
		}
	}
}
