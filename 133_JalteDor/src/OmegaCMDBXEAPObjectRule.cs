/*
 * Data contract for one rule inside an OmegaCMDBXEAPObject, holding toolset, assembly prefix and
 * rule strings, an outstanding-event flag and an optional weight.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXEAPObjectRule
	{
		[DataMember]
		public string toolset { get; set; }

		[DataMember]
		public string assemblyPrefix { get; set; }

		[DataMember]
		public string rule { get; set; }

		[DataMember]
		public bool use_outstanding_event { get; set; }

		[DataMember]
		public double? weight { get; set; }
	}
}
