/*
 * Index tests run through the shared singletons: each sets Settings.Current.Sources, empties
 * Index.Current and runs the indexer with Helpers.RunIndexer, then checks the items, what Load
 * reads back from index.xml, or a launch.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Do.Model;
using Xunit;

namespace Do.Tests
{
	public class IndexTests
	{
		[Fact]
		public void IndexingBuildsSavesAndUpdatesTheIndex() {
			string folder = Helpers.NewFolder();
			Directory.CreateDirectory(Path.Combine(folder, "sub"));
			// deleted lies in a subfolder, so its item shows that FolderSource descends into
			// subfolders.
			string kept = Path.Combine(folder, "kept.txt"), deleted = Path.Combine(folder, "sub", "deleted.txt");
			string other = Helpers.NewFolder();
			string single = Path.Combine(other, "single.txt"), custom = Path.Combine(other, "custom.txt");
			foreach (string file in new[] { kept, deleted, single, custom }) File.WriteAllText(file, "x");
			Settings.ResetSettings();
			Settings.Current.Sources = new ObservableCollection<Source> {
				new FolderSource(folder), new FileSource { File = single },
				new CustomSource { File = custom, Name = "My entry", Argument = "--flag" }
			};
			Index.Current.IndexedValues = new List<IndexItem>();

			Helpers.RunIndexer();
			// The custom source keeps its own Name, the others take their file names without
			// extension; ordinal order puts the capital M first.
			Assert.Equal(new[] { "My entry", "deleted", "kept", "single" },
			             Index.Current.IndexedValues.Select(x => x.Name).OrderBy(x => x, System.StringComparer.Ordinal));
			Assert.Equal("--flag", Index.Current.IndexedValues.Single(x => x.Name == "My entry").Argument);

			// The setter turns null into an empty list, so the asserts below pass only through
			// what Load reads from the saved file.
			Index.Current.IndexedValues = null;
			Index.Load();
			Assert.Equal(kept, Index.Current.IndexedValues.Single(x => x.Name == "kept").Path);
			Assert.Equal("--flag", Index.Current.IndexedValues.Single(x => x.Name == "My entry").Argument);

			// IndexItem has no Equals of its own, so Contains below proves that the same object
			// survives the second run.
			IndexItem keptItem = Index.Current.IndexedValues.Single(x => x.Name == "kept");
			File.Delete(deleted);
			Helpers.RunIndexer();
			// Three items: the deleted file's item is dropped.
			Assert.Equal(3, Index.Current.IndexedValues.Count);
			Assert.DoesNotContain(Index.Current.IndexedValues, x => x.Name == "deleted");
			Assert.Contains(keptItem, Index.Current.IndexedValues);
		}

		[Fact]
		public void LoadGivesAnEmptyIndexWhenTheFileIsMissingOrUnreadable() {
			Index.Current.IndexedValues = new List<IndexItem> { new IndexItem { Name = "old" } };
			// Text that is not XML makes Load fall back to an empty list.
			File.WriteAllText(Helpers.IndexFile, "not xml");
			Index.Load();
			Assert.Empty(Index.Current.IndexedValues);

			Index.Current.IndexedValues = new List<IndexItem> { new IndexItem { Name = "old" } };
			File.Delete(Helpers.IndexFile);
			Index.Load();
			Assert.Empty(Index.Current.IndexedValues);

			// A folder in the file's place cannot be written, as in a folder the user may not write to.
			Directory.CreateDirectory(Helpers.IndexFile);
			// Passes only if Save lets the failed write go without throwing.
			Index.Current.Save();
			Directory.Delete(Helpers.IndexFile);
		}

		[Fact]
		public void LaunchRunsTheIndexedScriptWithItsArgument() {
			string folder = Helpers.NewFolder();
			string script = Path.Combine(folder, "launchme.sh"), output = Path.Combine(folder, "out.txt");
			// The script writes to its first argument, so the output file shows that Launch ran
			// Path with Argument.
			File.WriteAllText(script, "#!/bin/sh\necho launched > \"$1\"\n");
			Process.Start("chmod", "+x " + script).WaitForExit();
			Settings.ResetSettings();
			Settings.Current.Sources = new ObservableCollection<Source> {
				new CustomSource { File = script, Name = "Launch me", Argument = output }
			};
			Index.Current.IndexedValues = new List<IndexItem>();
			Helpers.RunIndexer();

			Helpers.Search("launch me");
			Searcher.Current.Results[0].Launch();
			for (int i = 0; i < 250 && !File.Exists(output); i++) Thread.Sleep(20);
			Assert.Equal("launched", File.ReadAllText(output).Trim());
		}
	}
}
