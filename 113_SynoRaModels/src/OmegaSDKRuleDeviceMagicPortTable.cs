/*
 * Holds one magic port rule made up of a filter, ping and port-status flags, and ping blast
 * sizing. It also has five levels of nullable thresholds, from acceptable_operation to
 * major_overload, for each of five measures: ping blast loss, ping blast latency, and in, out and
 * inout mbps. Each measure group ends with its own save_prd_only flag. The checksum comes from
 * Utilities.calculateCheckSum over this object and the caller's list.
 */
using System.Collections.Generic;
using System.Data.Entity.ModelConfiguration.Conventions;

using RalriTor;
using RalriTor.Helper;

namespace SynoRa.Models
{
    public class OmegaSDKRuleDeviceMagicPortTable : OmegaSDKRuleTable
    {
        public string context_names { get; set; }
        public int? filter_option { get; set; }
        public int? filter_compare { get; set; }
        public string filter_value { get; set; }
        public bool ping_host { get; set; }
        public bool ping_neighbors { get; set; }
        public bool port_down { get; set; }
        public bool port_status_changed { get; set; }

        public bool correct_port_status_changed { get; set; }
        
        /// <summary>
        /// Unlike the thresholds below, these three are non-nullable int, so a row always stores a
        /// count, a buffer size and a ttl, each zero on a new object.
        /// </summary>
        public int ping_blast_count { get; set; }
        public int ping_blast_buffer_size { get; set; }
        public int ping_blast_ttl { get; set; }

        /// <summary>
        /// The same five suffixes repeat for each measure below; each level is int?, so any level
        /// can be left null independently of the others.
        /// </summary>
        public int? ping_blast_loss_acceptable_operation { get; set; }
        public int? ping_blast_loss_approaching_limit { get; set; }
        public int? ping_blast_loss_at_limit { get; set; }
        public int? ping_blast_loss_exceed_limit { get; set; }
        public int? ping_blast_loss_major_overload { get; set; }
        /// <summary>
        /// Each measure group has its own save_prd_only flag rather than sharing one, so loss,
        /// latency and each mbps direction are set separately.
        /// </summary>
        public bool ping_blast_loss_save_prd_only { get; set; }


        public int? ping_blast_latency_acceptable_operation { get; set; }
        public int? ping_blast_latency_approaching_limit { get; set; }
        public int? ping_blast_latency_at_limit { get; set; }
        public int? ping_blast_latency_exceed_limit { get; set; }
        public int? ping_blast_latency_major_overload { get; set; }
        public bool ping_blast_latency_save_prd_only { get; set; }

        public int? in_mbps_acceptable_operation { get; set; }
        public int? in_mbps_approaching_limit { get; set; }
        public int? in_mbps_at_limit { get; set; }
        public int? in_mbps_exceed_limit { get; set; }
        public int? in_mbps_major_overload { get; set; }
        public bool in_mbps_save_prd_only { get; set; }


        public int? out_mbps_acceptable_operation { get; set; }
        public int? out_mbps_approaching_limit { get; set; }
        public int? out_mbps_at_limit { get; set; }
        public int? out_mbps_exceed_limit { get; set; }
        public int? out_mbps_major_overload { get; set; }
        public bool out_mbps_save_prd_only { get; set; }


        public int? inout_mbps_acceptable_operation { get; set; }
        public int? inout_mbps_approaching_limit { get; set; }
        public int? inout_mbps_at_limit { get; set; }
        public int? inout_mbps_exceed_limit { get; set; }
        public int? inout_mbps_major_overload { get; set; }
        public bool inout_mbps_save_prd_only { get; set; }

        public bool fina { get; set; }

        /// <summary>
        /// No children are added here; the checksum input is this object and the caller's list.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
