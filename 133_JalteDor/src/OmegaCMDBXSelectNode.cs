/*
 * Data contract describing a selected node by name, alias, type, subtype and location, plus a
 * numeric suspension mode, an optional UTC suspension end and a SuspensionCollectData flag.
 */
using System;
using System.Runtime.Serialization;

namespace JalteDor
{
	[Serializable]
	[DataContract]
	public class OmegaCMDBXSelectNode
	{
		[DataMember]
		public string name { get; set; }

		[DataMember]
		public string alias { get; set; }

		[DataMember]
		public string type { get; set; }

		[DataMember]
		public string subtype { get; set; }

		[DataMember]
		public string location { get; set; }

		[DataMember]
		public int SuspensionMode { get; set; }

		[DataMember]
		public DateTime? SuspendedUntilUtc { get; set; }

		[DataMember]
		public bool SuspensionCollectData { get; set; }
	}
}
