/*
 * Data contract for AS400 entity connection properties; the nullable Port and bUseUTC serialize as
 * null when unset rather than as 0 or false.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropAS400
	{
		[DataMember]
		public string alternative_ipaddress { get; set; }

		[DataMember]
		public string Logon { get; set; }

		[DataMember]
		public string Password { get; set; }

		[DataMember]
		public int? Port { get; set; }

		[DataMember]
		public bool? bUseUTC { get; set; }
	}
}
