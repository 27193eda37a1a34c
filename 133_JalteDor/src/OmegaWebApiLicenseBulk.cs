/*
 * Data contract for bulk licensing that pairs product and node string arrays with a remove_license
 * flag.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaWebApiLicenseBulk
	{
		[DataMember]
		public string[] products { get; set; }

		[DataMember]
		public string[] nodes { get; set; }

		[DataMember]
		public bool remove_license { get; set; }
	}
}
