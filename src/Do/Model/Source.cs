/*
 * Base for item sources: each lists its files and turns a file into an index item.
 */
using System.Collections.Generic;
using System.IO;
using Path=System.IO.Path;

namespace Do.Model
{
	public abstract class Source
	{
		public abstract IEnumerable<string> GetFiles();
		public abstract IndexItem GetIndexItem(string file);
	}
}
