/*
 * Keyword list with a search option and an exclude flag.
 */
namespace AAMWebApiData
{
	public class AAMWebApiEventFilter_Keyword
	{
		public AAMCommon.AAMWebApiEventFilter_Keyword_Search option { get; set; }
		public string[] keywords { get; set; }
		public bool exclude { get; set; }
	}
}
