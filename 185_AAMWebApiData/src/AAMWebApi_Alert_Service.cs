/*
 * Service alert settings: an AAM_Alert_Service_Operation plus both the service name and the
 * display name strings.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_Service : BrireVia.OmegaDbObject
	{
		[DataMember]
		public AAMCommon.AAM_Alert_Service_Operation Operation { get; set; }
		[DataMember]
		public string ServiceName { get; set; }
		[DataMember]
		public string DisplayName { get; set; }
	}
}
