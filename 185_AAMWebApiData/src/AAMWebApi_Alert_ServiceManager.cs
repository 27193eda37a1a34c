/*
 * Service manager alert settings reduced to a single Parameters string.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_ServiceManager : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string Parameters { get; set; }
	}
}
