/*
 * Serializable usage summary for one tag, identified by uuid and name. For each of three object
 * kinds it holds a flag paired with a count, plus an orphan flag. Nothing here ties a flag to its
 * count, so each is set independently.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TelbeTia
{
	[Serializable]
	[DataContract]
	public class OmegaTagUsage
	{
		[DataMember]
		public Guid uuid { get; set; }

		[DataMember]
		public string name { get; set; }

		[DataMember]
		public bool used_in_node { get; set; }

		[DataMember]
		public int usage_in_node { get; set; }

		[DataMember]
		public bool used_in_port { get; set; }

		[DataMember]
		public int usage_in_port { get; set; }

		[DataMember]
		public bool used_in_rule { get; set; }

		[DataMember]
		public int usage_in_rule { get; set; }

		[DataMember]
		public bool orphan { get; set; }
	}
}
