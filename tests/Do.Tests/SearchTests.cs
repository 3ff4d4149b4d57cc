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
	}
}
