/*
 * SQL alert settings: query text with a stored-procedure flag, server and database names, logon
 * and password, and two connection flags for encryption and server certificate trust.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_Sql : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string Query { get; set; }
		[DataMember]
		public bool bStoredProcedure { get; set; }
		[DataMember]
		public string SqlServer { get; set; }
		[DataMember]
		public string Database { get; set; }
		[DataMember]
		public string SqlLogon { get; set; }
		[DataMember]
		public string SqlPassword { get; set; }
		[DataMember]
		public bool TrustServerCertificate { get; set; }
		[DataMember]
		public bool Encrypt { get; set; }
	}
}
