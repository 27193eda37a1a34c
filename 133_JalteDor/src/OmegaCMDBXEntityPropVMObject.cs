/*
 * Data contract for a VMware object entity: a VMwareObjectType, name, domain, alternative address,
 * OS and version strings, and SSH and PLink connection settings.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropVMObject
	{
		[DataMember]
		public VMwareObjectType type { get; set; }

		[DataMember]
		public string internal_name { get; set; }

		[DataMember]
		public string domain { get; set; }

		[DataMember]
		public string alternative_ipaddress { get; set; }

		[DataMember]
		public string os { get; set; }

		[DataMember]
		public string version { get; set; }

		/// <summary>
		/// SSHPort and SSHTimeout are non-nullable ints, so an absent value arrives as 0 rather
		/// than null.
		/// </summary>
		[DataMember]
		public int SSHPort { get; set; }

		[DataMember]
		public ESXLogonOption LogonOption { get; set; }

		[DataMember]
		public int SSHTimeout { get; set; }

		[DataMember]
		public string PPK { get; set; }

		[DataMember]
		public bool bUsePLink { get; set; }

		[DataMember]
		public string PlinkOtherParameters { get; set; }
	}
}
