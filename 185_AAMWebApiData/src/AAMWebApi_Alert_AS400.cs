/*
 * Alert action that holds one command string on a BrireVia.OmegaDbObject base.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_AS400 : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string Command { get; set; }
	}
}
