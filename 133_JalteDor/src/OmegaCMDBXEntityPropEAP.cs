/*
 * Data contract for EAP entity properties: an EAPOption, an optional threshold, and the list of
 * OmegaCMDBXEAPObject entries it groups.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEntityPropEAP
	{
		[DataMember]
		public EAPOption option { get; set; }

		[DataMember]
		public double? threshold { get; set; }

		[DataMember]
		public List<OmegaCMDBXEAPObject> objects { get; set; }
	}
}
