/*
 * Data contract for SNMP entity properties: system object id, explicit-connect flag, version,
 * community string, and v3-style user, authentication and encryption settings.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropSnmp
	{
		[DataMember]
		public string SysObjectId { get; set; }

		[DataMember]
		public bool bConnectExplicit { get; set; }

		[DataMember]
		public SnmpVersion version { get; set; }

		[DataMember]
		public string Community { get; set; }

		[DataMember]
		public string SnmpUser { get; set; }

		[DataMember]
		public string SnmpAuthPassword { get; set; }

		[DataMember]
		public string SnmpEncryptPassword { get; set; }

		/// <summary>
		/// AuthenticationProtocol and EncryptionAlgorithm are plain ints, so they serialize as 0
		/// when unset, unlike the nullable Port, which stays null.
		/// </summary>
		[DataMember]
		public int AuthenticationProtocol { get; set; }

		[DataMember]
		public int EncryptionAlgorithm { get; set; }

		[DataMember]
		public int? Port { get; set; }
	}
}
