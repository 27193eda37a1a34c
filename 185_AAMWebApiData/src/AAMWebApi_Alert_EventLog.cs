/*
 * Event log alert settings: an integer event id, an AAM_Alert_Severity, detail text, and the
 * source and log type names.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_EventLog : BrireVia.OmegaDbObject
	{
		[DataMember]
		public int EventId { get; set; }
		[DataMember]
		public AAMCommon.AAM_Alert_Severity Severity { get; set; }
		[DataMember]
		public string Detail { get; set; }
		[DataMember]
		public string Source { get; set; }
		[DataMember]
		public string LogType { get; set; }
	}
}
