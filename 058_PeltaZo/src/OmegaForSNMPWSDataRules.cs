/*
 * Plain settings containers, one per kind of monitoring rule, each extending OmegaRuleBase and
 * holding only auto-properties with no logic. The DataContract and DataMember attributes make each
 * listed property part of the serialized shape, and Json.NET honours the same opt-in.
 * OmegaRuleConvert.Wrap turns an instance into JSON inside an envelope, and Unwrap or Convertwrap
 * rebuild the class named by the envelope's type tag. Nullable int? properties may be missing or
 * null in that JSON, while plain int and bool properties fall back to 0 and false when missing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

using TellaVo;

namespace PeltaZo
{
    #region OmegaSDKRuleDeviceMagicPort 

    /// <summary>
    /// Settings for a per-port rule: a context filter, ping switches, ping blast sizing, and
    /// five-step threshold ladders for loss, latency and in, out and combined Mbps. Wrap tags it
    /// DEVICEMAGICPORT and sets bUseTaskState.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class OmegaSDKRuleDeviceMagicPort : OmegaRuleBase
    {
        //  Base Data Load
        [DataMember()]
        public string context_names { get; set; }

        /// <summary>
        /// filter_option and filter_compare are nullable codes paired with the string filter_value,
        /// and null leaves them unset.
        /// </summary>
        [DataMember()]
        public int? filter_option { get; set; }

        [DataMember()]
        public int? filter_compare { get; set; }

        [DataMember()]
        public string filter_value { get; set; }

        [DataMember()]
        public bool ping_host { get; set; }

        [DataMember()]
        public bool ping_neighbors { get; set; }

        [DataMember()]
        public bool port_down { get; set; }

        [DataMember()]
        public bool port_down_save_prd_only { get; set; }

        [DataMember()]
        public bool port_status_changed { get; set; }

        [DataMember()]
        public bool correct_port_status_changed { get; set; }

        /// <summary>
        /// The three ping blast sizes are non-nullable, so JSON that omits them yields 0 rather
        /// than null, unlike the threshold values below.
        /// </summary>
        [DataMember()]
        public int ping_blast_count { get; set; }

        [DataMember()]
        public int ping_blast_buffer_size { get; set; }

        [DataMember()]
        public int ping_blast_ttl { get; set; }

        /// <summary>
        /// Loss thresholds come as five named steps, acceptable_operation through major_overload,
        /// and each is int? so any step can be null on its own. Nothing here enforces that the
        /// steps increase. The same pattern repeats for latency and the three Mbps directions.
        /// </summary>
        [DataMember()]
        public int? ping_blast_loss_acceptable_operation { get; set; }

        [DataMember()]
        public int? ping_blast_loss_approaching_limit { get; set; }

        [DataMember()]
        public int? ping_blast_loss_at_limit { get; set; }

        [DataMember()]
        public int? ping_blast_loss_exceed_limit { get; set; }

        [DataMember()]
        public int? ping_blast_loss_major_overload { get; set; }

        /// <summary>
        /// Each ladder carries its own save_prd_only flag, which defaults to false and is
        /// independent of the other ladders' flags.
        /// </summary>
        [DataMember()]
        public bool ping_blast_loss_save_prd_only { get; set; }

        [DataMember()]
        public int? ping_blast_latency_acceptable_operation { get; set; }

        [DataMember()]
        public int? ping_blast_latency_approaching_limit { get; set; }

        [DataMember()]
        public int? ping_blast_latency_at_limit { get; set; }

        [DataMember()]
        public int? ping_blast_latency_exceed_limit { get; set; }

        [DataMember()]
        public int? ping_blast_latency_major_overload { get; set; }

        [DataMember()]
        public bool ping_blast_latency_save_prd_only { get; set; }

        [DataMember()]
        public int? in_mbps_acceptable_operation { get; set; }

        [DataMember()]
        public int? in_mbps_approaching_limit { get; set; }

        [DataMember()]
        public int? in_mbps_at_limit { get; set; }

        [DataMember()]
        public int? in_mbps_exceed_limit { get; set; }

        [DataMember()]
        public int? in_mbps_major_overload { get; set; }

        [DataMember()]
        public bool in_mbps_save_prd_only { get; set; }

        [DataMember()]
        public int? out_mbps_acceptable_operation { get; set; }

        [DataMember()]
        public int? out_mbps_approaching_limit { get; set; }

        [DataMember()]
        public int? out_mbps_at_limit { get; set; }

        [DataMember()]
        public int? out_mbps_exceed_limit { get; set; }

        [DataMember()]
        public int? out_mbps_major_overload { get; set; }

        [DataMember()]
        public bool out_mbps_save_prd_only { get; set; }

        /// <summary>
        /// inout_mbps is a ladder of its own, stored apart from in_mbps and out_mbps and not
        /// derived from them in this class.
        /// </summary>
        [DataMember()]
        public int? inout_mbps_acceptable_operation { get; set; }

        [DataMember()]
        public int? inout_mbps_approaching_limit { get; set; }

        [DataMember()]
        public int? inout_mbps_at_limit { get; set; }

        [DataMember()]
        public int? inout_mbps_exceed_limit { get; set; }

        [DataMember()]
        public int? inout_mbps_major_overload { get; set; }

        [DataMember()]
        public bool inout_mbps_save_prd_only { get; set; }

        //  End of Base Date Load

        //  FINA stuff
        [DataMember()]
        public bool fina { get; set; }
    }

    #endregion

    #region OmegaSDKRuleCISCORemoteAccessVPNActivity

    /// <summary>
    /// Remote access VPN activity settings: single limits, not ladders, for duration and traffic,
    /// plus user and client text matching. Wrap tags it CISCOREMOTEACCESSVPNACTIVITY and sets
    /// bUseTaskState.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class OmegaSDKRuleCISCORemoteAccessVPNActivity : OmegaRuleBase
    {
        //  Base Data Load
        [DataMember()]
        public string context_names { get; set; }

        [DataMember()]
        public string check_location { get; set; }

        [DataMember()]
        public bool check_multiple { get; set; }

        [DataMember()]
        public int? duration_limit { get; set; }

        [DataMember()]
        public int? in_mbps_limit { get; set; }

        [DataMember()]
        public int? out_mbps_limit { get; set; }

        [DataMember()]
        public int? inout_mbps_limit { get; set; }

        /// <summary>
        /// user_compare and client_compare are nullable compare codes, each paired with the string
        /// property that follows it.
        /// </summary>
        [DataMember()]
        public int? user_compare { get; set; }

        [DataMember()]
        public string user_value { get; set; }

        [DataMember()]
        public int? client_compare { get; set; }

        [DataMember()]
        public string client_value { get; set; }

        [DataMember()]
        public bool save_prd_only { get; set; }

        //  End of Base Date Load

        //  FINA stuff
        [DataMember()]
        public bool fina { get; set; }
    }

    #endregion

    #region OmegaSDKRuleCISCORemoteAccessVPNGlobalStatistics

    /// <summary>
    /// One optional limit each for sessions, traffic and dropped packets. Its properties match
    /// OmegaSDKRuleCISCOVPNTunnelGlobalStatistics name for name, so in marshalled form only the tag
    /// chosen by Wrap tells the two apart.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class OmegaSDKRuleCISCORemoteAccessVPNGlobalStatistics : OmegaRuleBase
    {
        //  Base Data Load
        [DataMember()]
        public string context_names { get; set; }

        [DataMember()]
        public int? session_total { get; set; }

        [DataMember()]
        public int? in_mbps_limit { get; set; }

        [DataMember()]
        public int? out_mbps_limit { get; set; }

        [DataMember()]
        public int? inout_mbps_limit { get; set; }

        [DataMember()]
        public int? in_drop_packet_limit { get; set; }

        [DataMember()]
        public int? out_drop_packet_limit { get; set; }

        [DataMember()]
        public bool save_prd_only { get; set; }

        //  End of Base Date Load

        //  FINA stuff
        [DataMember()]
        public bool fina { get; set; }
    }

    #endregion

    #region OmegaSDKRuleCISCORemoteAccessVPNLogonFailure

    /// <summary>
    /// Count-over-window settings. limit_value and past_minutes are non-nullable ints, so both read
    /// as 0 when the JSON lacks them. Wrap leaves bUseTaskState false for this type.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class OmegaSDKRuleCISCORemoteAccessVPNLogonFailure : OmegaRuleBase
    {
        //  Base Data Load
        [DataMember()]
        public string context_names { get; set; }

        [DataMember()]
        public int limit_value { get; set; }

        [DataMember()]
        public int past_minutes { get; set; }

        //  End of Base Date Load

        //  FINA stuff
        [DataMember()]
        public bool fina { get; set; }
    }

    #endregion

    #region OmegaSDKRuleCISCOVPNTunnelGlobalStatistics

    /// <summary>
    /// Same property set as the remote access global statistics class, kept as a distinct type so
    /// that Wrap can emit CISCOVPNTUNNELGLOBALSTATISTICS and Unwrap can restore it.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class OmegaSDKRuleCISCOVPNTunnelGlobalStatistics : OmegaRuleBase
    {
        //  Base Data Load
        [DataMember()]
        public string context_names { get; set; }

        [DataMember()]
        public int? session_total { get; set; }

        [DataMember()]
        public int? in_mbps_limit { get; set; }

        [DataMember()]
        public int? out_mbps_limit { get; set; }

        [DataMember()]
        public int? inout_mbps_limit { get; set; }

        [DataMember()]
        public int? in_drop_packet_limit { get; set; }

        [DataMember()]
        public int? out_drop_packet_limit { get; set; }

        [DataMember()]
        public bool save_prd_only { get; set; }

        //  End of Base Date Load

        //  FINA stuff
        [DataMember()]
        public bool fina { get; set; }
    }

    #endregion

    #region OmegaSDKRuleCISCOVPNTunnelPeerLost

    /// <summary>
    /// Same limit_value and past_minutes pair as the logon failure class, and it is also marshalled
    /// with bUseTaskState false.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class OmegaSDKRuleCISCOVPNTunnelPeerLost : OmegaRuleBase
    {
        //  Base Data Load
        [DataMember()]
        public string context_names { get; set; }

        [DataMember()]
        public int limit_value { get; set; }

        [DataMember()]
        public int past_minutes { get; set; }

        //  End of Base Date Load

        //  FINA stuff
        [DataMember()]
        public bool fina { get; set; }
    }

    #endregion

    #region OmegaSDKRuleCISCOVPNTunnelActivity

    /// <summary>
    /// Tunnel activity settings: an optional session_total, a location check with a check_multiple
    /// switch, and separate switches for alerts on tunnel creation and on termination.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class OmegaSDKRuleCISCOVPNTunnelActivity : OmegaRuleBase
    {
        //  Base Data Load
        [DataMember()]
        public string context_names { get; set; }

        [DataMember()]
        public int? session_total { get; set; }

        [DataMember()]
        public string check_location { get; set; }

        [DataMember()]
        public bool check_multiple { get; set; }

        [DataMember()]
        public bool alert_create_tunnel { get; set; }

        [DataMember()]
        public bool alert_terminate_tunnel { get; set; }

        [DataMember()]
        public bool save_prd_only { get; set; }

        //  End of Base Date Load

        //  FINA stuff
        [DataMember()]
        public bool fina { get; set; }
    }

    #endregion

    #region OmegaSDKRuleGenericVPN

    /// <summary>
    /// Tunnel activity switches and traffic limits in one class, with vendor as a free string.
    /// Nothing in this class restricts which vendor values are accepted.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class OmegaSDKRuleGenericVPN : OmegaRuleBase
    {
        //  Base Data Load

        [DataMember()]
        public string context_names { get; set; }

        [DataMember()]
        public string vendor { get; set; }

        [DataMember()]
        public int? session_total { get; set; }

        [DataMember()]
        public string check_location { get; set; }

        [DataMember()]
        public bool check_multiple { get; set; }

        [DataMember()]
        public bool alert_create_tunnel { get; set; }

        [DataMember()]
        public bool alert_terminate_tunnel { get; set; }

        [DataMember()]
        public int? in_mbps_limit { get; set; }

        [DataMember()]
        public int? out_mbps_limit { get; set; }

        [DataMember()]
        public int? inout_mbps_limit { get; set; }

        [DataMember()]
        public bool save_prd_only { get; set; }

        //  End of Base Date Load

        //  FINA stuff
        [DataMember()]
        public bool fina { get; set; }
    }

    #endregion

    #region OmegaSDKRuleSNMP 

    /// <summary>
    /// Names a MIB, an optional table and filter OID, the value OID with its syntax, instance
    /// selection, a calculation with optional delta and scale, text and numeric compares, a
    /// five-step ladder and a list of sub-objects. Wrap tags it SNMP and leaves bUseTaskState
    /// false.
    /// </summary>
    [Serializable()]
    [DataContract()]
    public class OmegaSDKRuleSNMP : OmegaRuleBase
    {
        //  Base Data Load
        [DataMember()]
        public string mib { get; set; }

        /// <summary>
        /// rule_option is a plain int, so an instance built from JSON without it carries 0.
        /// </summary>
        [DataMember()]
        public int rule_option { get; set; }

        [DataMember()]
        public string context_names { get; set; }

        [DataMember()]
        public string table_oid { get; set; }

        [DataMember()]
        public string table_object_name { get; set; }

        [DataMember()]
        public string filter_oid { get; set; }

        [DataMember()]
        public string filter_object_name { get; set; }

        /// <summary>
        /// The filter block is entirely optional: a filter OID, its object name, an int? type code,
        /// and a text compare code with its value.
        /// </summary>
        [DataMember()]
        public int? filter_oid_type { get; set; }

        [DataMember()]
        public int? filter_text_compare { get; set; }

        [DataMember()]
        public string filter_text_value { get; set; }

        [DataMember()]
        public bool continue_checking { get; set; }

        [DataMember()]
        public string oid { get; set; }

        [DataMember()]
        public string object_name { get; set; }

        [DataMember()]
        public string syntax { get; set; }

        [DataMember()]
        public int? oid_type { get; set; }

        [DataMember()]
        public string instance_oid { get; set; }

        [DataMember()]
        public string instance_object_name { get; set; }

        /// <summary>
        /// The regex is held as a raw string. No pattern is compiled or checked when the object is
        /// built or deserialized.
        /// </summary>
        [DataMember()]
        public string instance_value_regex { get; set; }

        /// <summary>
        /// calculation, text_compare and compare are required ints that default to 0, whereas
        /// delta_interval and scale are int? and stay null when absent.
        /// </summary>
        [DataMember()]
        public int calculation { get; set; }

        [DataMember()]
        public int? delta_interval { get; set; }

        [DataMember()]
        public int? scale { get; set; }

        [DataMember()]
        public int text_compare { get; set; }

        [DataMember()]
        public string text_value { get; set; }

        [DataMember()]
        public int compare { get; set; }

        /// <summary>
        /// value_1 and value_2 are the two optional operands stored beside compare.
        /// </summary>
        [DataMember()]
        public int? value_1 { get; set; }

        [DataMember()]
        public int? value_2 { get; set; }

        /// <summary>
        /// A single five-step ladder for this rule, using the same step names as the per-metric
        /// ladders of OmegaSDKRuleDeviceMagicPort but without a prefix.
        /// </summary>
        [DataMember()]
        public int? acceptable_operation { get; set; }

        [DataMember()]
        public int? approaching_limit { get; set; }

        [DataMember()]
        public int? at_limit { get; set; }

        [DataMember()]
        public int? exceed_limit { get; set; }

        [DataMember()]
        public int? major_overload { get; set; }

        /// <summary>
        /// subrule_logic is an optional code and fire_individual a flag, both stored beside the
        /// sub-object list.
        /// </summary>
        [DataMember()]
        public int? subrule_logic { get; set; }

        [DataMember()]
        public bool fire_individual { get; set; }

        [DataMember()]
        public bool fina { get; set; }

        [DataMember()]
        public bool save_prd_only { get; set; }

        /// <summary>
        /// When Wrap serializes with TypeNameHandling.Objects, each object in this list also gets a
        /// $type entry. A null list is written as null and read back as null.
        /// </summary>
        [DataMember()]
        public List<OmegaSDKRuleOneObject> omegasdkruleoneobjects { get; set; }
    }

    #endregion
}
