using System;
using System.IO;
using System.Threading;
using Do.Model;
using Xunit;

// The program's singletons and its files next to the executable are shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Do.Tests
{
	static class Helpers
	{
		public static string IndexFile {
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "index.xml"); }
		}

		public static string NewFolder() {
			string folder = Path.Combine(Path.GetTempPath(), "do-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>
		/// Runs the indexer as Controller starts it and waits until the new index is saved.
		/// </summary>
		public static void RunIndexer() {
			var before = Index.Current.IndexedValues;
			File.Delete(IndexFile);
			Indexer.Current.BeginIndexing();
			DateTime deadline = DateTime.UtcNow.AddSeconds(20);
			while ((Indexer.Current.Running || Index.Current.IndexedValues == before || !File.Exists(IndexFile))
			       && DateTime.UtcNow < deadline)
				Thread.Sleep(20);
			Assert.NotSame(before, Index.Current.IndexedValues);
		}

		/// <summary>
		/// Types a pattern as the main window does and waits for its results.
		/// </summary>
		public static void Search(string pattern) {
			using (var done = new ManualResetEventSlim()) {
				System.ComponentModel.PropertyChangedEventHandler handler = (s, a) => {
					if (a.PropertyName == "Results") done.Set();
				};
				Searcher.Current.PropertyChanged += handler;
				Searcher.Current.Pattern = pattern;
				bool finished = done.Wait(TimeSpan.FromSeconds(10));
				Searcher.Current.PropertyChanged -= handler;
				Assert.True(finished);
			}
		}
	}
}
