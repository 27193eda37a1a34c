/*
 * Serializable data contracts for one rule's settings. OmegaBaselineRuleDown extends OmegaRuleBase
 * with mostly flat flags and numbers, and carries two nested lists: one of OmegaRuleDownScript
 * entries and one of OmegaRuleDownCascadedLogic entries. No behaviour lives here. Every property
 * is a DataMember, so it takes part in data-contract serialization. The nullable ints let an unset
 * value be told apart from an explicit zero.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TellaVo;

namespace TelbeTia
{
	/// <summary>
	/// One entry of the tcp_scripts list below; each entry carries its own keyword text and its own
	/// matching flags.
	/// </summary>
	[Serializable]
	[DataContract]
	public class OmegaRuleDownScript
	{
		[DataMember]
		public bool send { get; set; }

		[DataMember]
		public string keywords { get; set; }

		[DataMember]
		public bool match_case { get; set; }

		[DataMember]
		public bool use_regexp { get; set; }

		[DataMember]
		public bool end_with_newline { get; set; }
	}

	/// <summary>
	/// One entry of the cascaded_logic list below; success and failure are plain ints that become 0
	/// when absent from the data.
	/// </summary>
	[Serializable]
	[DataContract]
	public class OmegaRuleDownCascadedLogic
	{
		[DataMember]
		public int option { get; set; }

		[DataMember]
		public string parameters { get; set; }

		[DataMember]
		public int success { get; set; }

		[DataMember]
		public int failure { get; set; }
	}

	[Serializable]
	[DataContract]
	public class OmegaBaselineRuleDown : OmegaRuleBase
	{
		[DataMember]
        public int option { get; set; }
		[DataMember]
		public bool use_snmp { get; set; }
		[DataMember]
		public string exist_file_path { get; set; }
		[DataMember]
		public bool save_response_time { get; set; }
		[DataMember]
		public bool rpc_packet_privacy { get; set; }
		[DataMember]
		public bool ping_first { get; set; }
		[DataMember]
		public bool double_check { get; set; }
		/// <summary>
		/// The ints from here on are nullable, so null means "no value given" and stays distinct
		/// from 0, unlike option above.
		/// </summary>
		[DataMember]
		public int? final_method { get; set; }
		[DataMember]
		public string final_unc_path { get; set; }
		[DataMember]
		public int? api_timeout { get; set; }
		[DataMember]
		public int? api_retry { get; set; }
		[DataMember]
		public string ignore_error_codes { get; set; }
		[DataMember]
		public int? ping_blast_count { get; set; }
		[DataMember]
		public int? ping_blast_buffer_size { get; set; }
		[DataMember]
		public int? ping_blast_ttl { get; set; }
		[DataMember]
		public int? ping_blast_loss { get; set; }
		[DataMember]
		public int? ping_blast_latency { get; set; }
		[DataMember]
		public int? tcp_port { get; set; }
		[DataMember]
		public int? ssl { get; set; }
		/// <summary>
		/// Neither list is initialised, so a new instance, or deserialized data without these
		/// members, leaves them null and callers must check before iterating.
		/// </summary>
		[DataMember]
		public List<OmegaRuleDownScript> tcp_scripts { get; set; }
		[DataMember]
		public List<OmegaRuleDownCascadedLogic> cascaded_logic { get; set; }
		[DataMember]
		public bool query_hardware { get; set; }
		[DataMember]
		public int? query_hardware_hours { get; set; }
    }
}
