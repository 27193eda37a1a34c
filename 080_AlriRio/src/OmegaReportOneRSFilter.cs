/*
 * Holds one column filter: names, an integer column type, and nullable number, date, text and
 * boolean criteria, any of which can be left unset.
 */
using System;

using DrareVel;

namespace AlriRio
{
	public class OmegaReportOneRSFilter
	{
		public string display_name { get; set; }

		public string column_name { get; set; }

		public int column_type { get; set; }

		public NumericCondition? numberCondition { get; set; }

		public int? upperNumberLimit { get; set; }
		public int? lowerNumberLimit { get; set; }

		/// <summary>
		/// Dates use the same NumericCondition type as numbers.
		/// </summary>
		public NumericCondition? dateCondition { get; set; }

		public DateTime? upperDateLimit { get; set; }
		public DateTime? lowerDateLimit { get; set; }

		public TextCondition? stringCondition { get; set; }

		public string stringValue { get; set; }

		public bool? stringMatchCase { get; set; }
		public bool? stringMatchWholeWord { get; set; }


		public bool? boolVal { get; set; }
	}
}
