/*
 * Data contract for an internet object: type, name, credentials, optional port and AuthMode,
 * SSLMode and Service strings, plus a destination email address, proxy server settings, a URL list
 * and one nested associate object. Port and UrlProxyPort are nullable ints, so they stay null when
 * no value is supplied instead of becoming 0.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropInternetObject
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

		[DataMember]
		public string DestinationEmailAddress { get; set; }

		[DataMember]
		public string UrlProxyServer { get; set; }

		[DataMember]
		public int? UrlProxyPort { get; set; }

		[DataMember]
		public string UrlProxyUser { get; set; }

		[DataMember]
		public string UrlProxyPassword { get; set; }

		[DataMember]
		public List<OmegaCMDBXEntityPropInternetObjectUrl> urls { get; set; }

		/// <summary>
		/// Left null unless set; it reuses the same type, name, credential and connection members
		/// as this object.
		/// </summary>
		[DataMember]
		public OmegaCMDBXEntityPropInternetAssociateObject associate { get; set; }
	}
}
