/*
 * Names one file as a source: GetFiles yields File alone, and GetIndexItem fills a new IndexItem
 * from the path it is given.
 */
using System.Collections.Generic;

namespace Do.Model
{
	/// <summary>
	/// A single file.
	/// </summary>
	public class FileSource : Source
	{
		public string File { get; set; }

		#region Source Implementation
		public override IEnumerable<string> GetFiles()
		{
			return new string[] { File };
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
