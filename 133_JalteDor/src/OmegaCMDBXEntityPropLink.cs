/*
 * Data contract for a link between two devices, giving each end's device, port, system name and
 * neighbor flag, plus devices_in_between and link_to_location strings.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropLink
	{
		[DataMember]
		public string device_1 { get; set; }

		[DataMember]
		public string port_1 { get; set; }

		[DataMember]
		public string system_name_1 { get; set; }

		[DataMember]
		public string device_2 { get; set; }

		[DataMember]
		public string port_2 { get; set; }

		[DataMember]
		public string system_name_2 { get; set; }

		[DataMember]
		public string devices_in_between { get; set; }

		[DataMember]
		public string link_to_location { get; set; }

		[DataMember]
		public bool device_neighbor_1 { get; set; }

		[DataMember]
		public bool device_neighbor_2 { get; set; }
	}
}
