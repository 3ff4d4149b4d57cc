/*
 * Rebuilds the shared file index in the background and publishes progress through property-change
 * notifications. BeginIndexing starts the worker, whose Index step keeps the indexed items whose
 * files still exist and adds files from each configured source that are not indexed yet. On
 * success, IndexingFinished installs the combined list in Index.Current and saves it on the thread
 * pool. Running is true from start until completion, whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Diagnostics;
using System.Linq;

namespace Do.Model
{
	public class Indexer : INotifyPropertyChanged
	{
		static Indexer instance;

		readonly BackgroundWorker worker;
		
		bool running;

		/// <summary>
		/// Worker events are wired once here, so every run of the one worker reports through the
		/// same handlers.
		/// </summary>
		public Indexer ()
		{
			worker = new BackgroundWorker {
				WorkerReportsProgress = true,
				WorkerSupportsCancellation = true
			};
			
			worker.DoWork += (s, a) => {
				Index(a);
			};
			
			worker.ProgressChanged += (s, a) => {
				IndexingStatusChanged(a.UserState.ToString());
			};
			
			worker.RunWorkerCompleted += (s, a) => {
				IndexingFinished(a);
			};
		}

		public static Indexer Current {
			get {
				return instance ?? (instance = new Indexer());
			}
		}

		public bool Running {
			get { return running; }
			set {
				running = value;
				OnPropertyChanged("Running");
			}
		}

		public string Status { get; set; }

		/// <summary>
		/// A call while a run is active is ignored, so at most one indexing run exists at a time.
		/// </summary>
		public void BeginIndexing ()
		{
			if (!worker.IsBusy) {
				Running = true;
				worker.RunWorkerAsync();
			}
		}

		public void RecreateIndex ()
		{
			// Cleared before a run starts, so that the run does not keep the old items. Searches see
			// an empty index until IndexingFinished installs the rebuilt list.
			Do.Model.Index.Current.IndexedValues = new List<IndexItem>();
			// After cancelling, a retry is queued after five seconds; if the old run is still busy
			// then, BeginIndexing ignores the retry.
			if (worker.IsBusy) {
				worker.CancelAsync();
				ThreadPool.QueueUserWorkItem(x => {
					Thread.Sleep(5000);
					BeginIndexing();
				});
			} else {
				BeginIndexing();
			}
		}

		#region INotifyPropertyChanged Implementation

		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null){
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}

		#endregion

		#region Background Worker Stuff

		void Index(DoWorkEventArgs args)
		{
			
			Stopwatch sw = new Stopwatch();
			sw.Start();
				
			if(worker.CancellationPending){
				args.Cancel = true;
				return;
			}
			
			//let's retrieve a list with all currently indexed files that are still existing.
			var indexedFiles = Do.Model.Index.Current.IndexedValues;
			// Both queries are deferred, so existence checks run when remainingItems is
			// enumerated, not here.
			var nonExistingFiles = indexedFiles.Where(x => !File.Exists(x.Path));
			var remainingItems = indexedFiles.Except(nonExistingFiles);
			
			//now let's Index
			if(worker.CancellationPending){
				args.Cancel = true;
				return;
			}

			List<IndexItem> newIndex = new List<IndexItem>();
			
			var sources = Settings.Current.Sources;
			
			var sourceCount = sources.Count;
			
			for (int i = 0; i < sourceCount; i++) {
				if(worker.CancellationPending){
					args.Cancel = true;
					return;
				}
				// Percent uses the zero-based index: with 4 sources, i = 1 reports 25 and
				// "Indexing source 1 of 4". With no sources the loop never runs, so it never
				// divides by zero.
				worker.ReportProgress(i * 100 / sourceCount, string.Format("Indexing source {0} of {1}", i, sourceCount));
				var sourceFiles = sources[i].GetFiles();
				
				// AddRange enumerates at once, so sources[i] in the lambda still names this
				// iteration's source.
				newIndex.AddRange(sourceFiles
				                  .Where(x => !remainingItems.Any(y => y.Path == x))
				                  .Select(x => sources[i].GetIndexItem(x)));
			}

			//we return all remainingItems and the newly indexed stuff.
			args.Result = remainingItems.Concat(newIndex).ToList();
			
			worker.ReportProgress(1, "Indexing finished");
			sw.Stop();
		}

		void IndexingStatusChanged(string status)
		{
			Status = status;
			OnPropertyChanged("Status");
		}

		void IndexingFinished(RunWorkerCompletedEventArgs args)
		{
			Running = false;
			// Cancelled, failed or empty runs leave Index.Current unchanged.
			if (!args.Cancelled && args.Error == null && args.Result != null) {
				if (args.Result is List<IndexItem>) {
					//save result to static class
					Do.Model.Index.Current.IndexedValues = (List<IndexItem>)args.Result;
					ThreadPool.QueueUserWorkItem(x => Do.Model.Index.Current.Save());
				}
			}
		}

		#endregion

	}
}
