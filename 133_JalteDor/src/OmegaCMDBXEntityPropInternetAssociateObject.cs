/*
 * Data contract for an internet object nested as another's associate; its eight members match the
 * first eight of OmegaCMDBXEntityPropInternetObject, which holds one.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropInternetAssociateObject
	{
		[DataMember]
		public InternetObjectType type { get; set; }

		[DataMember]
		public string internal_name { get; set; }

		[DataMember]
		public string Logon { get; set; }

		[DataMember]
		public string Password { get; set; }

		[DataMember]
		public int? Port { get; set; }

		[DataMember]
		public string AuthMode { get; set; }

		[DataMember]
		public string SSLMode { get; set; }

		[DataMember]
		public string Service { get; set; }
	}
}
