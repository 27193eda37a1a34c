/*
 * Holds an XML-serialized time window: optional start and end, a calendar name, and flags, with
 * within-range and UTC defaulting to true. Trim returns the object itself only when both ends are
 * set, and null otherwise.
 */
using System;
using System.Xml.Serialization;

namespace DrareVel
{
	[XmlType(TypeName = "USE_TIME_RANGE")]
	public class Use_Time_Range
	{
		[XmlElement("START_TIME")]
		public DateTime? StartTime { get; set; }
	
		[XmlElement("END_TIME")]
		public DateTime? EndTime { get; set; }
		
		[XmlElement("CALENDAR")]
		public string Calendar { get; set; }
		
		[XmlElement("FIRE_LATER")]
		public bool bFireLater { get; set; }
		
		[XmlElement("WITHIN_TIME_RANGE")]
		public bool bWithinTimeRange { get; set; } = true;
		
		[XmlElement("USE_UTC")]
		public bool bUseUtc { get; set; } = true;

		public Use_Time_Range Trim()
		{
			if (StartTime.HasValue && EndTime.HasValue) return this;
			else return null;
		}
	}
}
