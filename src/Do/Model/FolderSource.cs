/*
 * Names a folder as a source: GetFiles lists every file beneath it, and GetIndexItem fills a new
 * IndexItem from each path it is given.
 */
using System.Collections.Generic;
using System.IO;

namespace Do.Model
{
	/// <summary>
	/// Every file under a folder, subfolders included.
	/// </summary>
	public class FolderSource : Source
	{
		public FolderSource() {
		}

		public FolderSource(string folder) {
			Folder = folder;
		}

		public string Folder { get; set; }

		#region Source Implementation
		public override IEnumerable<string> GetFiles()
		{
			// Throws when Folder is null or does not exist.
			return Directory.GetFiles(Folder, "*", SearchOption.AllDirectories);
		}

		public override IndexItem GetIndexItem(string file)
		{
			var res = new IndexItem();
			res.ApplyPath(file);
			return res;
		}
		#endregion
	}
}
