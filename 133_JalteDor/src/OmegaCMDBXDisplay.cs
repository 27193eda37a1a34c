/*
 * Data contract carrying display filter settings: a numeric node display option, a licensed
 * product array, and network group, monitoring group and type strings.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXDisplay
	{
		[DataMember]
		public int show_node_option { get; set; }

		[DataMember]
		public string[] filterLicensedProducts { get; set; }

		[DataMember]
		public string network_groups { get; set; }

		[DataMember]
		public string monitoring_groups { get; set; }

		[DataMember]
		public string types { get; set; }
	}
}
