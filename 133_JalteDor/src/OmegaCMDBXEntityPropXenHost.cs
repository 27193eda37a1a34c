/*
 * Data contract for a Xen host entity, naming its XenServer and carrying an explicit-connect flag,
 * an optional port and logon credentials.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropXenHost
	{
		[DataMember]
		public string internal_name { get; set; }

		[DataMember]
		public bool bConnectExplicit { get; set; }

		[DataMember]
		public string XenServer { get; set; }

		[DataMember]
		public int? Port { get; set; }

		[DataMember]
		public string Logon { get; set; }

		[DataMember]
		public string Password { get; set; }
	}
}
