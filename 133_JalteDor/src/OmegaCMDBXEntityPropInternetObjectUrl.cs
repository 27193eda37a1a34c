/*
 * Data contract wrapping a single URL string for an internet object's urls list.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropInternetObjectUrl
	{
		[DataMember]
		public string url { get; set; }
	}
}
