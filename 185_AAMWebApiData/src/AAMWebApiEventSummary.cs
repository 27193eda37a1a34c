/*
 * Per-machine event counts by answer state, with a suspended flag.
 */
namespace AAMWebApiData
{
	public class AAMWebApiEventSummary
	{
        public string machine { get; set; }
		public int not_answered { get; set; }
		public int answered { get; set; }
		public int resolved { get; set; }
		public bool suspended { get; set; }
	}
}
