using System.Collections.Generic;
using System.Linq;
using Do.Model;
using Xunit;

namespace Do.Tests
{
	public class SearchTests
	{
		[Fact]
		public void ResultsFollowTheScoreOfEachMatchRule() {
			Index.Current.IndexedValues = new List<IndexItem> {
				new IndexItem { Name = "Z", Path = @"C:\tools\calc" }, // file name, whole: 0.5
				new IndexItem { Name = "Mycalc", Path = @"C:\a" }, // inside a word: 0.7
				new IndexItem { Name = "V", Path = @"C:\calc\Calc" }, // folder and other case: no match
				new IndexItem { Name = "Calculator", Path = @"C:\b" }, // name prefix: 0.9
				new IndexItem { Name = "W", Path = @"C:\w", IsShortcut = true, Target = @"C:\x\my calc" }, // target: 0.3
				new IndexItem { Name = "Y", Path = @"C:\y", AdditionalDescription = "Windows calc tool" }, // description: 0.71
				new IndexItem { Name = "CALC", Path = @"C:\c" }, // whole name: 1
				new IndexItem { Name = "X", Path = @"C:\x", AdditionalDescription = "calc" }, // whole description: 0.75
				new IndexItem { Name = "Win calc", Path = @"C:\d" } // after a space: 0.8
			};

			Helpers.Search("calc");
			Assert.Equal(new[] { "CALC", "Calculator", "Win calc", "X", "Y", "Mycalc", "Z", "W" },
			             Searcher.Current.Results.Select(x => x.Name));

			Helpers.Search("");
			Assert.Empty(Searcher.Current.Results);
		}

		[Fact]
		public void TypingOnWhileASearchRunsShowsOnlyTheNewPatternsResults() {
			// The "a" items match only the first pattern. Of the others, "b" puts the "ba" items first
			// (0.9 against 0.8), "a" the "a b" items (0.9 against 0.7).
			Index.Current.IndexedValues = Enumerable.Range(0, 1000).Select(i => new IndexItem { Name = "a" + i, Path = @"C:\x" })
				.Concat(Enumerable.Range(0, 100000).SelectMany(i => new[] {
					new IndexItem { Name = "a b" + i, Path = @"C:\x" }, new IndexItem { Name = "ba" + i, Path = @"C:\y" } }))
				.ToList();

			// The search for "a" is still running when "b" is typed.
			Searcher.Current.Pattern = "a";
			System.Threading.Thread.Sleep(50);
			Helpers.Search("b");
			Assert.Equal(200000, Searcher.Current.Results.Count);
			Assert.All(Searcher.Current.Results.Take(100000), x => Assert.StartsWith("ba", x.Name));
		}
	}
}
