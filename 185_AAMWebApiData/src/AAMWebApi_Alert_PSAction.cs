/*
 * Script action settings: script text, an integer timeout, the use_ps_remoting flag and a
 * pre_script string.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_PSAction : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string Script { get; set; }
		[DataMember]
		public int Timeout { get; set; }
		[DataMember]
		public bool use_ps_remoting { get; set; }
		[DataMember]
		public string pre_script { get; set; }
	}
}
