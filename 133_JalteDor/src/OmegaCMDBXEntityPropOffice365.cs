/*
 * Data contract for Office 365 entity properties: GlobalAdmin, application and directory ids, an
 * application key, a certificate thumbprint, the organization and an SPUrl string.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropOffice365
	{
		[DataMember]
		public string GlobalAdmin { get; set; }

		[DataMember]
		public string ApplicationId { get; set; }

		[DataMember]
		public string DirectoryId { get; set; }

		[DataMember]
		public string ApplicationKey { get; set; }

		[DataMember]
		public string CertificateThumbPrint { get; set; }

		[DataMember]
		public string Organization { get; set; }

		[DataMember]
		public string SPUrl { get; set; }
	}
}
