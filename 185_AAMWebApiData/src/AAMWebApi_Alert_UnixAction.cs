/*
 * Unix action settings: script text, an integer timeout and an AAM_Alert_UnixAction_Category
 * value.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_UnixAction : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string Script { get; set; }
		[DataMember]
		public int Timeout { get; set; }
		[DataMember]
		public AAMCommon.AAM_Alert_UnixAction_Category Category { get; set; }
	}
}
