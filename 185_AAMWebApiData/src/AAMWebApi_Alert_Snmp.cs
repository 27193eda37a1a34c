/*
 * SNMP trap alert settings: the trap message, manager address, version, enterprise OID and
 * specific code, community string, and user credentials with protocol choices.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_Snmp : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string TrapMessage { get; set; }
		[DataMember]
		public string SnmpManagerIpAddress { get; set; }
		[DataMember]
		public int SnmpVersion { get; set; }
		[DataMember]
		public string EnterpriseOid { get; set; }
		[DataMember]
		public int EnterpriseSpecific { get; set; }
		[DataMember]
		public string Community { get; set; }
		[DataMember]
		public string SnmpUser { get; set; }
		[DataMember]
		public string SnmpAuthPassword { get; set; }
		[DataMember]
		public string SnmpEncryptPassword { get; set; }
		/// <summary>
		/// AuthenticationProtocol and EncryptionAlgorithm are raw integers, and no enum or range
		/// check applies to them here.
		/// </summary>
		[DataMember]
		public int AuthenticationProtocol { get; set; }
		[DataMember]
		public int EncryptionAlgorithm { get; set; }
	}
}
