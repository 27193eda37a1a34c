using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using DrareVel;
using BrireVia;

namespace ObbeTo
{
#pragma warning restore 1591

    #region SIEMArchiveRepository
    /// <summary>
    /// SIEMArchiveRepository
    /// </summary>
    [Serializable]
    [DataContract]
	   public class SIEMArchiveRepository : OmegaDbObject
	{
            /// <summary>
            /// sql_server
            /// </summary>
            [DataMember]
            public string sql_server { get; set; }

            /// <summary>
            /// sql_database
            /// </summary>
            [DataMember]
            public string sql_database { get; set; }

            /// <summary>
            /// sql_logon_user
            /// </summary>
            [DataMember]
            public string sql_logon_user { get; set; }

            /// <summary>
            /// sql_logon_password
            /// </summary>
            [DataMember]
            public string sql_logon_password { get; set; }

            /// <summary>
            /// TrustServerCertificate
            /// </summary>
            [DataMember]
            public bool TrustServerCertificate { get; set; }

            /// <summary>
            /// Encrypt
            /// </summary>
            [DataMember]
            public bool Encrypt { get; set; }

            /// <summary>
            /// sql_schema
            /// </summary>
            [DataMember]
            public string sql_schema { get; set; }

            /// <summary>
            /// sql_table_prefix
            /// </summary>
            [DataMember]
            public string sql_table_prefix { get; set; }

            /// <summary>
            /// sharding
            /// </summary>
            [DataMember]
            public int sharding { get; set; }

            /// <summary>
            /// sharding_unit
            /// </summary>
            [DataMember]
            public DS_SHARDING sharding_unit { get; set; }

            /// <summary>
            /// retain_days
            /// </summary>
            [DataMember]
            public int retain_days { get; set; }

            /// <summary>
            /// long_term_archive
            /// </summary>
            [DataMember]
            public string long_term_archive { get; set; }

            /// <summary>
            /// lta_retain_days
            /// </summary>
            [DataMember]
            public int lta_retain_days { get; set; }

	}
    #endregion

    #region SIEMMobar
    /// <summary>
    /// SIEMMobar
    /// </summary>
    [Serializable]
    [DataContract]
	   public class SIEMMobar
	{
            /// <summary>
            /// defaultDataStore
            /// </summary>
            [DataMember]
            public string defaultDataStore { get; set; }

            /// <summary>
            /// retain_days
            /// </summary>
            [DataMember]
            public int retain_days { get; set; }

            /// <summary>
            /// long_term_archive
            /// </summary>
            [DataMember]
            public string long_term_archive { get; set; }

            /// <summary>
            /// lta_retain_days
            /// </summary>
            [DataMember]
            public int lta_retain_days { get; set; }

            /// <summary>
            /// bcpRowCountThresholdInfo
            /// </summary>
            [DataMember]
            public int bcpRowCountThresholdInfo { get; set; }

            /// <summary>
            /// bcpRowAgeThresholdInfo
            /// </summary>
            [DataMember]
            public int bcpRowAgeThresholdInfo { get; set; }

            /// <summary>
            /// sqlBatchUpdateSize
            /// </summary>
            [DataMember]
            public int sqlBatchUpdateSize { get; set; }

            /// <summary>
            /// sqlBcpTimeout
            /// </summary>
            [DataMember]
            public int sqlBcpTimeout { get; set; }

            /// <summary>
            /// workHourStart
            /// </summary>
            [DataMember]
            public string workHourStart { get; set; }

            /// <summary>
            /// workHourEnd
            /// </summary>
            [DataMember]
            public string workHourEnd { get; set; }

	}
    #endregion

    #region SIEMPolicyParam
    /// <summary>
    /// SIEMPolicyParam
    /// </summary>
    [Serializable]
    [DataContract]
    public class SIEMPolicyParam
    {
            /// <summary>
            /// name
            /// </summary>
            [DataMember]
            public string name { get; set; }

            /// <summary>
            /// value
            /// </summary>
            [DataMember]
            public string value { get; set; }

    }
    #endregion

    #region SIEMPolicy
    /// <summary>
    /// SIEMPolicy
    /// </summary>
    [Serializable]
    [DataContract]
    public class SIEMPolicy : OmegaDbObject
    {
            /// <summary>
            /// logic_uuid
            /// </summary>
            [DataMember]
            public Guid logic_uuid { get; set; }

            /// <summary>
            /// repository
            /// </summary>
            [DataMember]
            public string repository { get; set; }

            /// <summary>
            /// threshold
            /// </summary>
            [DataMember]
            public int? threshold { get; set; }

            /// <summary>
            /// work_hour_threshold
            /// </summary>
            [DataMember]
            public int? work_hour_threshold { get; set; }

            /// <summary>
            /// off_hour_threshold
            /// </summary>
            [DataMember]
            public int? off_hour_threshold { get; set; }

            /// <summary>
            /// use_past_average
            /// </summary>
            [DataMember]
            public bool use_past_average { get; set; }

            /// <summary>
            /// instances
            /// </summary>
            [DataMember]
            public string instances { get; set; }

            /// <summary>
            /// instance_match_case
            /// </summary>
            [DataMember]
            public bool instance_match_case { get; set; }

            /// <summary>
            /// instance_match_whole_word
            /// </summary>
            [DataMember]
            public bool instance_match_whole_word { get; set; }

            /// <summary>
            /// instance_condition
            /// </summary>
            [DataMember]
            public int? instance_condition { get; set; }

            /// <summary>
            /// save_all_instance
            /// </summary>
            [DataMember]
            public bool save_all_instance { get; set; }

            /// <summary>
            /// ignore_past
            /// </summary>
            [DataMember]
            public int ignore_past { get; set; }

            /// <summary>
            /// past_unit
            /// </summary>
            [DataMember]
            public int past_unit { get; set; }

            /// <summary>
            /// monitoring_groups
            /// </summary>
            [DataMember]
            public string monitoring_groups { get; set; }

            /// <summary>
            /// console_comment
            /// </summary>
            [DataMember]
            public string console_comment { get; set; }

            /// <summary>
            /// save_to_apu
            /// </summary>
            [DataMember]
            public bool save_to_apu { get; set; }

            /// <summary>
            /// DataStore
            /// </summary>
            [DataMember]
            public string DataStore { get; set; }

            /// <summary>
            /// logeach
            /// </summary>
            [DataMember]
            public bool logeach { get; set; }

            /// <summary>
            /// logeach_after
            /// </summary>
            [DataMember]
            public int? logeach_after { get; set; }

            /// <summary>
            /// check_occurrence
            /// </summary>
            [DataMember]
            public bool check_occurrence { get; set; }

            /// <summary>
            /// occurrence
            /// </summary>
            [DataMember]
            public int? occurrence { get; set; }

            /// <summary>
            /// reset_after
            /// </summary>
            [DataMember]
            public int? reset_after { get; set; }

            /// <summary>
            /// ignore_same_event_lookback
            /// </summary>
            [DataMember]
            public int? ignore_same_event_lookback { get; set; }

            /// <summary>
            /// url
            /// </summary>
            [DataMember]
            public string url { get; set; }

            /// <summary>
            /// runbook
            /// </summary>
            [DataMember]
            public string runbook { get; set; }

            /// <summary>
            /// application
            /// </summary>
            [DataMember]
            public string application { get; set; }

            /// <summary>
            /// calendar
            /// </summary>
            [DataMember]
            public string calendar { get; set; }

            /// <summary>
            /// start_time
            /// </summary>
            [DataMember]
            public string start_time { get; set; }

            /// <summary>
            /// repeat_every
            /// </summary>
            [DataMember]
            public int? repeat_every { get; set; }

            /// <summary>
            /// repeat_every_unit
            /// </summary>
            [DataMember]
            public int repeat_every_unit { get; set; }

            /// <summary>
            /// repeat_until
            /// </summary>
            [DataMember]
            public string repeat_until { get; set; }

            /// <summary>
            /// alert
            /// </summary>
            [DataMember]
            public string alert { get; set; }

            /// <summary>
            /// trace_flag
            /// </summary>
            [DataMember]
            public int trace_flag { get; set; }

            /// <summary>
            /// policyparams
            /// </summary>
            [DataMember]
            public List<SIEMPolicyParam> policyparams { get; set; }

            /// <summary>
            /// category
            /// </summary>
            [DataMember]
            public string category { get; set; }

            /// <summary>
            /// subcategory
            /// </summary>
            [DataMember]
            public string subcategory { get; set; }
    }
    #endregion


#pragma warning disable 1591
}
