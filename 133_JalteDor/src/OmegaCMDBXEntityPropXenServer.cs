/*
 * Data contract for a Xen server entity with an internal name, an optional port, logon credentials
 * and an alternative IP address.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropXenServer
	{
		[DataMember]
		public string internal_name { get; set; }

		[DataMember]
		public int? Port { get; set; }

		[DataMember]
		public string Logon { get; set; }

		[DataMember]
		public string Password { get; set; }

		[DataMember]
		public string alternative_ipaddress { get; set; }
	}
}
