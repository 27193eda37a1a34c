/*
 * Data contract for one extended property: a key and value string pair tagged with a vendor.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXExtendedProp
	{
		[DataMember]
		public string Vendor { get; set; }

		[DataMember]
		public string Key { get; set; }

		[DataMember]
		public string Value { get; set; }
	}
}
