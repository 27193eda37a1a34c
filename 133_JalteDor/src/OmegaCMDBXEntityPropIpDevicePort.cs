/*
 * Data contract for one IP device port with interface identifiers, speed, VLAN, tier, tags and
 * flags. Two methods derive a name from it, both preferring ifname, then port, then ifindex.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropIpDevicePort
	{
		[DataMember]
		public string port { get; set; }

		[DataMember]
		public string mac_address { get; set; }

		[DataMember]
		public string ifindex { get; set; }

		[DataMember]
		public string ifdesc { get; set; }

		[DataMember]
		public string ifname { get; set; }

		[DataMember]
		public string ifalias { get; set; }

		[DataMember]
		public int? line_speed { get; set; }

		[DataMember]
		public string vlan { get; set; }

		[DataMember]
		public string type { get; set; }

		[DataMember]
		public int? tier { get; set; }

		[DataMember]
		public string tag_1 { get; set; }

		[DataMember]
		public string tag_2 { get; set; }

		[DataMember]
		public string tag_3 { get; set; }

		[DataMember]
		public bool critical_flag { get; set; }

		[DataMember]
		public bool ignore_flag { get; set; }

		[DataMember]
		public string description { get; set; }

		/// <summary>
		/// Numeric fallbacks are zero-padded to six digits, so port "12" gives "000012", while a
		/// non-numeric port such as "Gi0/1" is returned unchanged.
		/// </summary>
		public string GetNativePortName()
		{
			if (!string.IsNullOrEmpty(ifname))
			{
				return ifname;
			}
			if (!string.IsNullOrEmpty(port))
			{
				int portNumber;
				return (!int.TryParse(port, out portNumber)) ? port : portNumber.ToString("D6");
			}
			int ifIndexNumber;
			// Reached only when both ifname and port are empty; an empty or null ifindex fails to
			// parse and is returned as it is.
			return (!int.TryParse(ifindex, out ifIndexNumber)) ? ifindex : ifIndexNumber.ToString("D6");
		}

		/// <summary>
		/// Labels the fallback instead of padding it: port "12" gives "PORT#12", and with no port
		/// an ifindex of "5" gives "IFINDEX#5".
		/// </summary>
		public string GetPortName()
		{
			string format;
			if (!string.IsNullOrEmpty(ifname))
			{
				return ifname;
			}
			if (!string.IsNullOrEmpty(port))
			{
				format = "PORT#{0}";
				return string.Format(format, new object[1] { port });
			}
			format = "IFINDEX#{0}";
			return string.Format(format, new object[1] { ifindex });
		}
	}
}
