/*
 * Data contract for one additional SQL instance, mirroring the instance, port, database and
 * credential members of OmegaCMDBXEntityPropSQL.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropSQLInstance
	{
		[DataMember]
		public string instance { get; set; }

		[DataMember]
		public int? port { get; set; }

		[DataMember]
		public string database { get; set; }

		[DataMember]
		public string sql_logon { get; set; }

		[DataMember]
		public string sql_password { get; set; }
	}
}
