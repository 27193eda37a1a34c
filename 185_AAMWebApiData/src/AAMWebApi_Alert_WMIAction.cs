/*
 * WMI action settings: script text and an integer timeout, stored on a BrireVia.OmegaDbObject
 * base.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_WMIAction : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string Script { get; set; }
		[DataMember]
		public int Timeout { get; set; }
	}
}
