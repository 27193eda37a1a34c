/*
 * Pairs an alert name with NextFireTimeUtc for a machine, rule, relator and keyword set; Keywords
 * stays null until it is assigned.
 */
using System;

namespace AAMWebApiData
{
	public class AAMWebApiEscalationOrDelayAlert
	{
		public Guid uuid { get; set; }
		public string Machine { get; set; }
		public string Rule { get; set; }
		public string Relator { get; set; }
		public string[] Keywords { get; set; }
		public string Alert { get; set; }
		public DateTime NextFireTimeUtc { get; set; }
	}
}
