/*
 * Data holder for one search index entry: URL, image, tag, folder and word lists, and an optional
 * high-security flag.
 */
using System.Collections.Generic;

public class SearchIndexObject
{
	public string url { get; set; }
	public string image { get; set; }
	public string tag { get; set; }
	public List<string> folders { get; set; }
	public List<string> subfolders { get; set; }
	public List<string> words { get; set; }
	public bool? highsecuritymode { get; set; }
}
