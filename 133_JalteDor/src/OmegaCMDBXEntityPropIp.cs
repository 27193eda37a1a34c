/*
 * Data contract for IP device properties: alternative address, MAC address, vendor, make and model
 * strings, and a list of OmegaCMDBXEntityPropIpDevicePort entries describing its ports.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropIp
	{
		[DataMember]
		public string alternative_ipaddress { get; set; }

		[DataMember]
		public string mac_address { get; set; }

		[DataMember]
		public string vendor { get; set; }

		[DataMember]
		public string make { get; set; }

		[DataMember]
		public string model { get; set; }

		[DataMember]
		public List<OmegaCMDBXEntityPropIpDevicePort> ports { get; set; }
	}
}
