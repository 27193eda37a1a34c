/*
 * Carries five string filter criteria and no logic; any criterion left unset stays null.
 */
namespace AAMWebApiData
{
	public class AAMKBFilter
	{
		public string application { get; set; }
		public string machine { get; set; }
		public string machine_type { get; set; }
		public string rule { get; set; }
		public string vendor { get; set; }
	}
}
