/*
 * Data contract for Oracle entity connection properties: optional port, service name and
 * credentials for the main instance, plus a list of further instances with the same members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropOracle
	{
		[DataMember]
		public int? port { get; set; }

		[DataMember]
		public string service_name { get; set; }

		[DataMember]
		public string logon { get; set; }

		[DataMember]
		public string password { get; set; }

		[DataMember]
		public List<OmegaCMDBXEntityPropOracleInstance> oracleotherinstances { get; set; }
	}
}
