/*
 * Data contract for one EAP object: a device string, optional weight and threshold, an
 * EAPRuleOption, and the list of rules applied to it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEAPObject
	{
		[DataMember]
		public string device { get; set; }

		[DataMember]
		public double? weight { get; set; }

		[DataMember]
		public EAPRuleOption option { get; set; }

		[DataMember]
		public double? threshold { get; set; }

		[DataMember]
		public List<OmegaCMDBXEAPObjectRule> rules { get; set; }
	}
}
