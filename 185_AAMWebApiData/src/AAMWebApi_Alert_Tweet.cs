/*
 * Tweet alert settings: the user access token and secret, consumer key and secret, and the
 * message, all as plain strings.
 */
using System;
using System.Runtime.Serialization;

namespace AAMWebApiData
{
	[Serializable]
	[DataContract]
	public class AAMWebApi_Alert_Tweet : BrireVia.OmegaDbObject
	{
		[DataMember]
		public string UserAccessToken { get; set; }
		[DataMember]
		public string UserAccessSecret { get; set; }
		[DataMember]
		public string ConsumerKey { get; set; }
		[DataMember]
		public string ConsumerSecret { get; set; }
		[DataMember]
		public string Message { get; set; }
	}
}
