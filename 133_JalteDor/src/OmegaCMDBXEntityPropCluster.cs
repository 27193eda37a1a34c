/*
 * Data contract for cluster entity properties: a WindowsClusterObjectType, the cluster and
 * internal name strings, and logon credentials.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropCluster
	{
		[DataMember]
		public WindowsClusterObjectType type { get; set; }

		[DataMember]
		public string cluster { get; set; }

		[DataMember]
		public string internal_name { get; set; }

		[DataMember]
		public string Logon { get; set; }

		[DataMember]
		public string Password { get; set; }
	}
}
