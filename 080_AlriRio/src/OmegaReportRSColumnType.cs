/*
 * Lists four column value kinds, numbered 0 to 3 in declared order.
 */
using System;

namespace AlriRio
{
	public enum OmegaReportRSColumnType
	{
		String = 0,
		Date,
		Number,
		Boolean
	}
}
