/*
 * Declares the data contracts for report definitions, report groups, verification requests,
 * report-type catalogs, compliance requests and the Relator rule, group, alert, escalation,
 * notification and schedule settings. The classes hold only auto-properties with no logic,
 * constructors or initializers, so every list property stays null until a caller or the serializer
 * assigns it. Every property is a [DataMember], so DataContractSerializer writes each one under
 * its own member name, and renaming one changes the serialized shape. OmegaReport gathers lists of
 * OmegaReportParam, OmegaReportNode, OmegaReportPerf, OmegaReportColumn and RDLParameter.
 * OmegaVerifyQuery and OmegaVerifyPS share OmegaVerifyBase's time-range members and parameter
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BrireVia;

namespace TelbeTia
{
    /// <summary>
    /// Derives from OmegaDbObject, so DataContractSerializer writes that base class's data members
    /// before the ones declared here. The logo, header, footer, timeout, custom_file_name and
    /// easy_automator members have the same names and types as on OmegaReport, but they are
    /// separate properties, and nothing in this class copies values between the two.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaReportGroup : OmegaDbObject
    {
        [DataMember]
        public bool use_cover_page { get; set; }
        [DataMember]
        public string cover_rdl { get; set; }
        [DataMember]
        public COVER_CONTENT_TYPE cover_content_type { get; set; }
        [DataMember]
        public string cover_title_1 { get; set; }
        [DataMember]
        public string cover_title_2 { get; set; }
        [DataMember]
        public string cover_title_3 { get; set; }
        [DataMember]
        public bool cover_landscape { get; set; }
        [DataMember]
        public string cover_header { get; set; }
        [DataMember]
        public string cover_footer { get; set; }

        [DataMember]
        public bool use_table_content { get; set; }

        [DataMember]
        public string header { get; set; }
        [DataMember]
        public string footer { get; set; }

        [DataMember]
        public string logo_name { get; set; }
        /// <summary>
        /// The logo position and size members are nullable, so an absent value deserializes as null
        /// rather than 0. logo_keep_ratio is a plain bool and falls back to false.
        /// </summary>
        [DataMember]
        public int? logo_position { get; set; }
        [DataMember]
        public bool logo_keep_ratio { get; set; }
        [DataMember]
        public int? logo_width_per { get; set; }
        [DataMember]
        public int? logo_height_per { get; set; }

        [DataMember]
        public string custom_file_name { get; set; }
        /// <summary>
        /// Nullable, so a group with no timeout comes back null here, not 0.
        /// </summary>
        [DataMember]
        public int? timeout { get; set; }
        [DataMember]
        public string easy_automator { get; set; }


        /// <summary>
        /// Holds plain strings, not OmegaReport objects. Nothing initializes the list, so it is
        /// null rather than empty when a caller leaves it unset or the serialized data lacks it,
        /// and readers must check for null before iterating.
        /// </summary>
        [DataMember]
        public List<String> items { get; set; }


    }
    /// <summary>
    /// Every member is a string, including type and value, so any conversion of value to the kind
    /// named in type happens outside this class. Members serialize in ordinal name order, not
    /// declaration order: display_name, name, type, value.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaReportParam
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string display_name { get; set; }
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public string value { get; set; }

    }
    /// <summary>
    /// type is a plain int rather than an enum, so the contract accepts any integer and gives no
    /// meaning to particular values.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaReportNode
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public int type { get; set; }
    }
    /// <summary>
    /// rank is a non-nullable int, so a column whose data omits it deserializes with rank 0, the
    /// same as an explicit 0.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaReportColumn
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public int rank { get; set; }

        [DataMember]
        public bool hide { get; set; }
        [DataMember]
        public bool remove_html_tag { get; set; }
        [DataMember]
        public string column_header_text { get; set; }
        /// <summary>
        /// Nullable, so a missing width stays null and can be told apart from a width of 0.
        /// </summary>
        [DataMember]
        public double? width { get; set; }
        [DataMember]
        public string column_display_format { get; set; }
        /// <summary>
        /// Only the comparison flag of this threshold pair is nullable. threshold_value is a plain
        /// double, so a missing value comes back as 0 and cannot be told apart from an explicit 0.
        /// </summary>
        [DataMember]
        public bool? threshold_less_than { get; set; }
        [DataMember]
        public double threshold_value { get; set; }

    }
    /// <summary>
    /// Used in this file only as the element type of OmegaReport.report_perf_objects.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaReportPerf
    {
        [DataMember]
        public string perf_object { get; set; }
        [DataMember]
        public string perf_counter { get; set; }
        [DataMember]
        public string perf_instance { get; set; }
        [DataMember]
        public bool use_regex { get; set; }
        [DataMember]
        public bool excluded { get; set; }
        /// <summary>
        /// scale and threshold are nullable ints and come back null when absent, while use_regex
        /// and excluded are plain bools that default to false.
        /// </summary>
        [DataMember]
        public int? scale { get; set; }
        [DataMember]
        public int? threshold { get; set; }
        /// <summary>
        /// filter_upper has three states: null when unset, otherwise true or false. filter_value is
        /// nullable as well, so either can be present without the other.
        /// </summary>
        [DataMember]
        public bool? filter_upper { get; set; }
        [DataMember]
        public int? filter_value { get; set; }
    }
    /// <summary>
    /// Shared by OmegaReport.parameters, OmegaRDLParameters.parameters and
    /// OmegaReportType.built_in_parameters, so a change here alters all three contracts.
    /// </summary>
    [DataContract]
    [Serializable]
    public class RDLParameter
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string type { get; set; }
        [DataMember]
        public string display_name { get; set; }

        /// <summary>
        /// Nothing in this class ties bMultiValue to the number of entries in default_values, so a
        /// parameter flagged single-valued can still carry several defaults.
        /// </summary>
        [DataMember]
        public List<String> default_values { get; set; }
        [DataMember]
        public bool bMultiValue { get; set; }
    }
    /// <summary>
    /// Because DataContractSerializer orders members by ordinal name, the capitalized Encrypt, RDL
    /// and TrustServerCertificate are written ahead of every lowercase member, after the
    /// OmegaDbObject members. All of its nested lists travel inside this one serialized object.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaReport:OmegaDbObject
    {
        // security
        [DataMember]
        public string credential { get; set; }
        [DataMember]
        public bool is_sql_account { get; set; }
        [DataMember]
        public string custom_file_name { get; set; }
        // from opsview
        [DataMember]
        public Guid report_type { get; set; }
        [DataMember]
        public string RDL { get; set; }
        [DataMember]
        public bool landscape { get; set; }

        [DataMember]
        public string logo_name { get; set; }
        [DataMember]
        public int? logo_position { get; set; }
        [DataMember]
        public bool logo_keep_ratio { get; set; }
        [DataMember]
        public int? logo_width_per { get; set; }
        [DataMember]
        public int? logo_height_per { get; set; }
        [DataMember]
        public string logo_image_data { get; set; }
        /// <summary>
        /// past and past_unit are plain ints, so a request that omits them deserializes with 0 for
        /// both. range_time_start and range_time_end are nullable and come back null instead.
        /// </summary>
        [DataMember]
        public int past { get; set; }
        [DataMember]
        public int past_unit { get; set; }
        [DataMember]
        public bool until_past_end { get; set; }
        [DataMember]
        public DateTime? range_time_start { get; set; }
        [DataMember]
        public DateTime? range_time_end { get; set; }
        [DataMember]
        public bool use_utc { get; set; }
        [DataMember]
        public int database { get; set; }
        [DataMember]
        public string sql_server { get; set; }
        [DataMember]
        public string sql_database { get; set; }
        [DataMember]
        public string sql_logon_user { get; set; }
        [DataMember]
        public string sql_logon_password { get; set; }
        [DataMember]
        public bool TrustServerCertificate { get; set; }
        [DataMember]
        public bool Encrypt { get; set; }

        [DataMember]
        public int resolution { get; set; }
        [DataMember]
        public int resolution_unit { get; set; }
        [DataMember]
        public bool display_last_value { get; set; }
        [DataMember]
        public bool combine_shardings { get; set; }
        [DataMember]
        public bool use_average { get; set; }
        [DataMember]
        public bool use_max { get; set; }
        [DataMember]
        public bool use_min { get; set; }
        [DataMember]
        public bool use_last { get; set; }
        /// <summary>
        /// auto_range is a plain bool, while data_range_max and data_range_min are nullable. Each
        /// bound can therefore be absent on its own, whatever auto_range holds.
        /// </summary>
        [DataMember]
        public bool auto_range { get; set; }
        [DataMember]
        public int? data_range_max { get; set; }
        [DataMember]
        public int? data_range_min { get; set; }
        [DataMember]
        public string value_title { get; set; }
        [DataMember]
        public string custom_date_format { get; set; }
        [DataMember]
        public string custom_numeric_format { get; set; }
        [DataMember]
        public bool show_only_last { get; set; }
        [DataMember]
        public bool list_style { get; set; }
        [DataMember]
        public int? query_timeout { get; set; }
        [DataMember]
        public int? topN { get; set; }
        /// <summary>
        /// ascending has three states: null when unset, otherwise true or false. topN and top_on
        /// are nullable ints and are null when absent.
        /// </summary>
        [DataMember]
        public bool? ascending { get; set; }
        [DataMember]
        public int? top_on { get; set; }
        [DataMember]
        public int? series_name { get; set; }
        [DataMember]
        public bool missing_use_prev_value { get; set; }
        [DataMember]
        public int? charts_per_page { get; set; }
        [DataMember]
        public int? counters_per_chart { get; set; }

        [DataMember]
        public bool sla_instance_any { get; set; }
        [DataMember]
        public int? sla_instance_if_condition { get; set; }
        [DataMember]
        public bool sla_instance_match_case { get; set; }
        [DataMember]
        public bool sla_instance_match_whole_word { get; set; }
        [DataMember]
        public string sla_instance { get; set; }
        [DataMember]
        public string sla_method { get; set; }
        [DataMember]
        public bool sla_exclude_detail { get; set; }
        [DataMember]
        public bool sla_detail_first { get; set; }
        [DataMember]
        public int? sla_ignore_interval { get; set; }
        [DataMember]
        public int sla_missing_data { get; set; }
        [DataMember]
        public string data_store { get; set; }

        [DataMember]
        public string tag { get; set; }
        /// <summary>
        /// Unlike report_type, this Guid is nullable, so an OmegaReport whose data lacks it
        /// deserializes with null here.
        /// </summary>
        [DataMember]
        public Guid? compliance_report_type { get; set;}

        [DataMember]
        public string custom_sql_query { get; set; }
        [DataMember]
        public string built_in_sql { get; set; }
        /// <summary>
        /// An int with the same name and type appears on OmegaVerifyQuery and
        /// OmegaComplianceReportType. The contract itself fixes no set of allowed values.
        /// </summary>
        [DataMember]
        public int sql_query_type { get; set; }

        [DataMember]
        public string repository { get; set; }
        [DataMember]
        public string ps { get; set; }

        [DataMember]
        public int? rs_filter_type { get; set; }
        [DataMember]
        public string rs_filter { get; set; }

        [DataMember]
        public int xref_type { get; set; }
        [DataMember]
        public string toolsets { get; set; }

        [DataMember]
        public string easy_automator { get; set; }

        // from omegareportdefs
        [DataMember]
        public string title { get; set; }
        [DataMember]
        public string header { get; set; }
        [DataMember]
        public string footer { get; set; }
        [DataMember]
        public int? timeout { get; set; }
        [DataMember]
        public int? max_record_count { get; set; }
        /// <summary>
        /// The DrareVel types of extrapolation and regression become part of this contract, so a
        /// change to either type changes how OmegaReport serializes.
        /// </summary>
        [DataMember]
        public DrareVel.ExtrapolateTerm? extrapolation { get; set; }
        [DataMember]
        public DrareVel.RegressionAlgorithm? regression { get; set; }

        // from omegareportdefparams
        [DataMember]
        public List<OmegaReportParam> report_params { get; set; }

        // from omegareportdefnodes except instances
        [DataMember]
        public List<OmegaReportNode> report_nodes { get; set; }
        // from omegareportdefperf objects can be node name, nodegate name, opsview hostgroup or service group, business activity name
        [DataMember]
        public List<OmegaReportPerf> report_perf_objects { get; set; }

        // from omegareportdefcolumns
        [DataMember]
        public List<OmegaReportColumn> report_columns { get; set; }

        // optional
        [DataMember]
        public bool use_alias { get; set; }

        [DataMember]
        public string group_column { get; set; }
        [DataMember]
        public bool group_column_descending { get; set; }
        [DataMember]
        public bool group_page_break { get; set; }
        [DataMember]
        public string sort_column { get; set; }
        [DataMember]
        public bool sort_column_descending { get; set; }
        [DataMember]
        public int? show_only_rows { get; set; }
        /// <summary>
        /// xref_column and xref_condition are nullable, unlike xref_type above, so they can be
        /// absent while xref_type still reads as 0.
        /// </summary>
        [DataMember]
        public int? xref_column { get; set; }
        [DataMember]
        public int? xref_condition { get; set; }
        [DataMember]
        public string xref_value { get; set; }
        [DataMember]
        public bool xref_match_case { get; set; }
        [DataMember]
        public bool xref_match_whole_word { get; set; }
        [DataMember]
        public bool sparkline { get; set; }
        [DataMember]
        public bool sparkline_time_label { get; set; }

        [DataMember]
        public bool mg_aggregate { get; set; }
        [DataMember]
        public int? mg_aggregate_time { get; set; }
        [DataMember]
        public bool mg_aggregate_detail { get; set; }
        [DataMember]
        public bool mg_aggregate_group_node { get; set; }

        // request
        [DataMember]
        public List<RDLParameter> parameters { get; set; }
        [DataMember]
        public List<String> images { get; set; }
        [DataMember]
        public bool to_be_constructed { get; set; }

        /// <summary>
        /// From LogV
        /// </summary>
        [DataMember]
        public List<DrareVel.LogVMetaTableColumn> rs_filter_columns { get; set; }
    }
    /// <summary>
    /// Carries parameters, images and to_be_constructed with the same names and types as the
    /// members under OmegaReport's request section, plus a file string. The two classes share no
    /// base, so a member added to one is not added to the other.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaRDLParameters
    {
        [DataMember]
        public string file { get; set; }
        [DataMember]
        public List<RDLParameter> parameters { get; set; }
        [DataMember]
        public List<String> images { get; set; }
        [DataMember]
        public bool to_be_constructed { get; set; }
    }

    /// <summary>
    /// Holds the members shared by both verification requests: rdl, the past and range time
    /// members, use_utc and report_params. When a derived object is serialized, these base members
    /// come first, followed by the derived class's own members in ordinal name order.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaVerifyBase
    {
        [DataMember]
        public string rdl { get; set; }
        [DataMember]
        public int past { get; set; }
        [DataMember]
        public int past_unit { get; set; }
        [DataMember]
        public bool until_past_end { get; set; }
        [DataMember]
        public DateTime? range_time_start { get; set; }
        [DataMember]
        public DateTime? range_time_end { get; set; }
        [DataMember]
        public bool use_utc { get; set; }

        /// <summary>
        /// Uses the same element type as OmegaReport.report_params. Like the other lists here, it
        /// is null rather than empty when absent.
        /// </summary>
        [DataMember]
        public List<OmegaReportParam> report_params { get; set; }
    }
    /// <summary>
    /// Repeats OmegaReport's sql_*, database, Encrypt, TrustServerCertificate, credential,
    /// is_sql_account and repository members with identical names and types. Absent bools such as
    /// Encrypt come back false and absent ints come back 0.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaVerifyQuery : OmegaVerifyBase
    {
        [DataMember]
        public string custom_sql_query { get; set; }
        [DataMember]
        public int sql_query_type { get; set; }

        [DataMember]
        public int database { get; set; }
        [DataMember]
        public string sql_server { get; set; }
        [DataMember]
        public string sql_database { get; set; }
        [DataMember]
        public string sql_logon_user { get; set; }
        [DataMember]
        public string sql_logon_password { get; set; }
        [DataMember]
        public bool TrustServerCertificate { get; set; }
        [DataMember]
        public bool Encrypt { get; set; }

        [DataMember]
        public string credential { get; set; }
        [DataMember]
        public bool is_sql_account { get; set; }

        [DataMember]
        public string repository { get; set; }
    }
    /// <summary>
    /// Adds a string ps and a single node string to the shared base. Here node is one string,
    /// unlike the OmegaReportNode list on OmegaReport.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaVerifyPS : OmegaVerifyBase
    {
        [DataMember]
        public string ps { get; set; }
        [DataMember]
        public string node { get; set; }
    }

    /// <summary>
    /// use_nodes, use_date_range and use_toolset are nullable bools, so whoever reads them must
    /// handle null separately from false. built_in_parameters reuses RDLParameter.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaReportType
    {
        [DataMember]
        public Guid type { get; set; }
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public bool? use_nodes { get; set; }
        [DataMember]
        public bool? use_date_range { get; set; }
        [DataMember]
        public bool? use_toolset { get; set; }

        [DataMember]
        public List<RDLParameter> built_in_parameters { get; set; }
    }

    /// <summary>
    /// The Guid type member has the same type as OmegaReport.compliance_report_type, which is
    /// nullable there but not here.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaComplianceReportType
    {
        [DataMember]
        public Guid type { get; set; }
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string sql_query { get; set; }
        [DataMember]
        public int sql_query_type { get; set; }
    }
    /// <summary>
    /// All six members are strings, so no value is typed or checked at this level.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ComplianceReportReq
    {
        [DataMember]
        public string compliance { get; set; }
        [DataMember]
        public string prefix { get; set; }
        [DataMember]
        public string folder { get; set; }
        [DataMember]
        public string mgroup { get; set; }
        [DataMember]
        public string easy_automator { get; set; }
        [DataMember]
        public string repository { get; set; }
    }
    /// <summary>
    /// report_type has the same Guid type as OmegaReport.report_type and OmegaReportType.type, and
    /// it is not nullable here either.
    /// </summary>
    [DataContract]
    [Serializable]
    public class ReportBuiltInSQL
    {
        [DataMember]
        public Guid report_type { get; set; }
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string sql { get; set; }
    }

    /// <summary>
    /// parameters is one string here, not a list, so any splitting into separate values happens
    /// outside this class. The three bools default to false when absent.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaRelatorRule
    {
        [DataMember]
        public string rule { get; set; }
        [DataMember]
        public string assembly_prefix { get; set; }
        [DataMember]
        public string parameters { get; set; }
        [DataMember]
        public string action { get; set; }
        [DataMember]
        public bool fire_event_always { get; set; }
        [DataMember]
        public bool action_output_as_rca { get; set; }
        [DataMember]
        public bool prerequisite { get; set; }
    }
    /// <summary>
    /// backup_engines and exclude_nodes are single strings rather than lists, and use_local_engine
    /// defaults to false when absent.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaRelatorMGroup
    {
        [DataMember]
        public string mgroup { get; set; }
        [DataMember]
        public string engine { get; set; }
        [DataMember]
        public string backup_engines { get; set; }
        [DataMember]
        public bool use_local_engine { get; set; }
        [DataMember]
        public string exclude_nodes { get; set; }
    }
    /// <summary>
    /// OmegaRelatorAlert, OmegaRelatorEscalation and OmegaRelatorNotification all carry the same
    /// alert, param_1 and param_2 strings but share no base class, so a member added to one is not
    /// added to the others. Only this class adds monitoring_group.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaRelatorAlert
    {
        [DataMember]
        public string alert { get; set; }
        [DataMember]
        public string param_1 { get; set; }
        [DataMember]
        public string param_2 { get; set; }
        [DataMember]
        public string monitoring_group { get; set; }

    }
    [DataContract]
    [Serializable]
    public class OmegaRelatorEscalation
    {
        [DataMember]
        public string alert { get; set; }
        [DataMember]
        public string param_1 { get; set; }
        [DataMember]
        public string param_2 { get; set; }
        /// <summary>
        /// fire_after_minutes is a plain int and defaults to 0 when absent. repeat_every_minutes is
        /// nullable, so a missing repeat comes back null rather than 0.
        /// </summary>
        [DataMember]
        public int fire_after_minutes { get; set; }
        [DataMember]
        public int? repeat_every_minutes { get; set; }
    }
    [DataContract]
    [Serializable]
    public class OmegaRelatorNotification
    {
        [DataMember]
        public string alert { get; set; }
        [DataMember]
        public string param_1 { get; set; }
        [DataMember]
        public string param_2 { get; set; }
    }
    /// <summary>
    /// start_time and repeat_until are strings rather than DateTime, so this contract neither
    /// parses nor validates them. repeat_every is nullable, while repeat_every_unit is a plain int
    /// that defaults to 0.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaRelatorSchedule
    {
        [DataMember]
        public string calendar { get; set; }
        [DataMember]
        public bool dynamic { get; set; }
        [DataMember]
        public string start_time { get; set; }
        [DataMember]
        public int? repeat_every { get; set; }
        [DataMember]
        public int repeat_every_unit { get; set; }
        [DataMember]
        public string repeat_until { get; set; }
    }
    /// <summary>
    /// start_time and end_time are strings as well, and nothing here checks that end_time comes
    /// after start_time.
    /// </summary>
    [DataContract]
    [Serializable]
    public class OmegaRelatorScheduleExclude
    {
        [DataMember]
        public string calendar { get; set; }
        [DataMember]
        public string start_time { get; set; }
        [DataMember]
        public string end_time { get; set; }
    }
}
