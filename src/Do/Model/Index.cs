using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Do.Model
{
	/// <summary>
	/// The indexed items, kept in index.xml next to the executable.
	/// </summary>
	public class Index
	{
		private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<IndexItem>));
		// Indexer saves on a pool thread while Controller may save on exit.
		private static readonly object FileLock = new object();
		private const string IndexFile = "index.xml";

		private static Index instance;
		public static Index Current {
			get { return instance ?? (instance = new Index()); }
		}

		private List<IndexItem> indexedValues = new List<IndexItem>();

		public List<IndexItem> IndexedValues {
			get { return indexedValues; }
			set { indexedValues = value ?? new List<IndexItem>(); }
		}

		/// <summary>
		/// Reads the saved index; a missing or unreadable file leaves an empty one.
		/// </summary>
		public static void Load() {
			lock (FileLock) {
				try {
					using (FileStream stream = File.OpenRead(GetFullFileName()))
						Current.IndexedValues = (List<IndexItem>) Serializer.Deserialize(stream);
				} catch (Exception) {
					Current.IndexedValues = new List<IndexItem>();
				}
			}
		}

		/// <summary>
		/// In a folder the user may not write to, nothing is saved and the next start indexes anew.
		/// </summary>
		public void Save() {
			lock (FileLock) {
				try {
					using (Stream stream = File.Create(GetFullFileName()))
						Serializer.Serialize(stream, IndexedValues);
				} catch (UnauthorizedAccessException) {
				}
			}
		}

		private static string GetFullFileName() {
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IndexFile);
		}
	}
}
