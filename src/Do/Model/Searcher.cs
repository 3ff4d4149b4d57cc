using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Do.Model
{
	public class Searcher : INotifyPropertyChanged
	{
		BackgroundWorker lastsearcher;
		
		BackgroundWorker searcher;
		
		// Scores are kept on the shared index items, so only one search scores and sorts at a time.
		static readonly object scoring = new object();
		
		bool hasPattern;
		
		string pattern;

		public Searcher ()
		{
			LastPattern = string.Empty;
			pattern = string.Empty;
		}
		
		#region INotifyPropertyChanged
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		#endregion

		#region Singleton stuff
		
		static Searcher instance;
		
		public static Searcher Current {
			get {
				return instance ?? (instance = new Searcher());
			}
		}
		
		#endregion
		
		#region Public Properties
		
		public string LastPattern { get; set; }
		
		/// <summary>
		/// returns the opposite of HasPattern
		/// </summary>
		public bool HasNoPattern {
			get {
				return !HasPattern;
			}
		}
		
		/// <summary>
		/// does the user search for a pattern at the moment?
		/// </summary>
		public bool HasPattern {
			get {
				return hasPattern;
			}
			set {
				hasPattern = value;
				OnPropertyChanged("HasPattern");
				OnPropertyChanged("HasNoPattern");
			}
		}
		
		/// <summary>
		/// this is the current user/search pattern, which is currently used for searching
		/// </summary>
		public string Pattern {
			get {
				return pattern;
			}
			set {
				// The previous value is kept in LastPattern before it is overwritten.
				LastPattern = pattern;
				pattern = value;
				HasPattern = !string.IsNullOrEmpty(value);
				// Each change starts a fresh worker, and the previous one is only asked to cancel.
				CancelSearch();
				BeginSearch();
				OnPropertyChanged("Pattern");
			}
		}
		
		/// <summary>
		/// this is interesting for the User interface
		/// all matching items, reverse sorted by their score
		/// </summary>
		public List<IndexItem> Results { get; set; }
		
		#endregion
		
		/// <summary>
		/// does the search using the Current.Index of indexed items
		/// </summary>
		/// <param name="args">
		/// A <see cref="DoWorkEventArgs"/>
		/// </param>
		public void Search (DoWorkEventArgs args)
		{
			var p = Pattern;
			
			// An empty pattern yields an empty list, not every indexed item.
			if (string.IsNullOrEmpty(p)) {
				args.Result = new List<IndexItem>();
				return;
			}
			
			List<IndexItem> items = Index.Current.IndexedValues;
			
			// Highest score first. OrderByDescending is stable, so equal scores keep index order.
			lock (scoring) {
				args.Result = items
					.Where(MatchItem)
					.OrderByDescending(x => x.Score)
					.ToList();
			}
		}
		
		void BeginSearch ()
		{
			lastsearcher = searcher;
			
			searcher = InitSearcher();
			searcher.RunWorkerAsync();
		}
		
		void CancelSearch ()
		{
			if (searcher != null) {
				searcher.CancelAsync();
			}
		}
		
		BackgroundWorker InitSearcher ()
		{
			var result = 
					new BackgroundWorker{
						WorkerSupportsCancellation = true,
					};
			
			// A run that was asked to cancel while it searched ends as cancelled, so its results are dropped.
			result.DoWork += (s, a) => {
				Search(a);
				a.Cancel = result.CancellationPending;
			};
			// RunWorkerCompleted is raised on the synchronization context that started the worker,
			// so Results changes reach the UI thread when Pattern is set from the UI.
			result.RunWorkerCompleted += (s, a) => SearchCompleted(a);
			return result;
		}
		
		/// <summary>
		/// applies scoring to the current item and checks, whether it matches the pattern
		/// </summary>
		/// <param name="item">
		/// A <see cref="IndexItem"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.Boolean"/>
		/// </returns>
		bool MatchItem (IndexItem item)
		{
			// search for the pattern in the item name
			var i = item.Name.IndexOf(Pattern, StringComparison.InvariantCultureIgnoreCase);
			
			// if the pattern is in the item name
			if (i == 0) {
				// if the item name consists of the pattern
				if (i + Pattern.Length == item.Name.Length) {
					// The first match wins. Name hits score 1 to 0.7, description hits 0.75 to
					// 0.65 and file-name hits 0.5 to 0.1, so a name hit always outranks the
					// others.
					item.SetScore(1, true);
					return true;
				} else {
					// if the pattern is in the beginning of the item name
					item.SetScore(0.9, true);
					// Example: "note" in "Notepad" is found at 0, but 4 is not 7, so the score is
					// 0.9.
					return true;
				}
			} else if (i > 0) {
				// if the pattern is in the item name, but not at the beginning
				var prev = item.Name[i - 1];
				
				// if the previous char is a space or some other symbol
				if (Char.IsWhiteSpace(prev) || Char.IsSymbol(prev)) {
					// Char.IsSymbol covers math, currency and modifier symbols but not
					// punctuation, so "note" in "my-note" scores 0.7, not 0.8.
					item.SetScore(0.8, true);
					return true;
				} else {
					item.SetScore(0.7, true);
					return true;
				}
			}
			
			if (item.HasDescription) {
				i = item.AdditionalDescription.IndexOf(Pattern, StringComparison.InvariantCultureIgnoreCase);
				// A description that starts with the pattern without equalling it scores nothing
				// here and falls through to the file-name checks.
				if (i == 0 && i + Pattern.Length == item.AdditionalDescription.Length) {
					item.SetScore(0.75, true);
					return true;
				} else if (i > 0) {
					var prev = item.AdditionalDescription[i - 1];
					if (Char.IsWhiteSpace(prev) || Char.IsSymbol(prev)) {
						item.SetScore(0.71, true);
						return true;
					} else {
						item.SetScore(0.65, true);
						return true;
					}
				}
			}

			// Only the part after the last backslash is compared, and a path with no backslash is
			// not searched.
			var li = item.Path.LastIndexOf('\\');
			if (li >= 0) {
				string path = item.Path.Remove(0, li + 1);

				// This is culture-sensitive and case-sensitive, unlike the name and description
				// checks. A file name that only starts with the pattern does not match.
				var k = path.IndexOf(Pattern);
				// if the pattern is at the start and the complete path guess
				if (k == 0 && k + Pattern.Length == path.Length) {
					item.SetScore(0.5, true);
					return true;
				}

				if (k > 0) {
					var prev = path[k - 1];

					// if the previous char is a space or some other symbol
					if (Char.IsWhiteSpace(prev) || Char.IsSymbol(prev)) {
						item.SetScore(0.3, true);
						return true;
					} else {
						item.SetScore(0.1, true);
						return true;
					}
				}
			}			

			// Shortcut targets get the same file-name scoring as Path.
			if (item.IsShortcut) {
				var li2 = item.Target.LastIndexOf('\\');
				if (li2 >= 0) {
					string path = item.Target.Remove(0, li2 + 1);

					var j = path.IndexOf(Pattern);
					// if the pattern is at the start and the complete path guess
					if (j == 0 && j + Pattern.Length == path.Length) {
						item.SetScore(0.5, true);
						return true;
					}

					if (j > 0) {
						var prev = path[j - 1];

						// if the previous char is a space or some other symbol
						if (Char.IsWhiteSpace(prev) || Char.IsSymbol(prev)) {
							item.SetScore(0.3, true);
							return true;
						} else {
							item.SetScore(0.1, true);
							return true;
						}
					}
				}
			}
			return false;
		}
		
		void OnPropertyChanged (string name)
		{
			if (PropertyChanged != null) {
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}
		
		void SearchCompleted (RunWorkerCompletedEventArgs a)
		{
			// A cancelled run leaves the previous Results in place.
			if (!a.Cancelled) {
				Results = (List<IndexItem>)a.Result;
				OnPropertyChanged("Results");
			}
		}
		
		#region Not yet usable
		/// <summary>
		/// currently not used
		/// </summary>
		/// <param name="value">
		/// A <see cref="System.String"/>
		/// </param>
		void Matched (string value)
		{
		}
		#endregion
	}
}
