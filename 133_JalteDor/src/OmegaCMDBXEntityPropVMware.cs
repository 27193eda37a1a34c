/*
 * Data contract for VMware entity properties: internal name, object id, an explicit-connect flag,
 * credentials, a non-nullable VMPort, a bNoHttps flag and a VCenter string.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropVMware
	{
		[DataMember]
		public string internal_name { get; set; }

		[DataMember]
		public string VMObjectId { get; set; }

		[DataMember]
		public bool bConnectExplicit { get; set; }

		[DataMember]
		public string vm_logon { get; set; }

		[DataMember]
		public string vm_password { get; set; }

		[DataMember]
		public int VMPort { get; set; }

		[DataMember]
		public bool bNoHttps { get; set; }

		[DataMember]
		public string VCenter { get; set; }
	}
}
