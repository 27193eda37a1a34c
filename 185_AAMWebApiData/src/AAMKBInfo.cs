/*
 * A knowledge record with a Guid, a modify time, the five fields AAMKBFilter also has, plus
 * content and author text.
 */
using System;

namespace AAMWebApiData
{
	public class AAMKBInfo
	{
		public Guid uuid { get; set; }
		/// <summary>
		/// Holds DateTime.MinValue until assigned, and nothing here sets or checks its Kind.
		/// </summary>
		public DateTime modify_time_utc { get; set; }
		public string application { get; set; }
		public string machine { get; set; }
		public string machine_type { get; set; }
		public string rule { get; set; }
		public string vendor { get; set; }
		public string content { get; set; }
		public string author { get; set; }
	}
}
