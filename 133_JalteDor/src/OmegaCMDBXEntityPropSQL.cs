/*
 * Data contract for SQL entity connection properties: instance, optional port, database and SQL
 * logon credentials, plus a sqlotherinstances list of OmegaCMDBXEntityPropSQLInstance entries with
 * the same members.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropSQL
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

		[DataMember]
		public List<OmegaCMDBXEntityPropSQLInstance> sqlotherinstances { get; set; }
	}
}
