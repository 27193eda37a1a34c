/*
 * Rule settings extending OmegaRuleBase with nullable timeout and retry_wait values and two flags,
 * all serialized as data members.
 */
using System;
using System.Runtime.Serialization;
using TellaVo;

namespace TelbeTia
{
	[Serializable]
	[DataContract]
	public class OmegaBaselineRuleSLA : OmegaRuleBase
	{
		[DataMember]
		public int? timeout { get; set; }
		[DataMember]
		public int? retry_wait { get; set; }
		[DataMember]
		public bool use_snmp { get; set; }
		[DataMember]
		public bool save_response_time { get; set; }
	}
}
