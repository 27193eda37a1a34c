/*
 * Defines the serializable shapes the web API exchanges: datastore and engine settings, server
 * registration, saved chart, SLA, dashboard and log viewer views, global collection settings, and
 * performance-counter lookup requests. In the [DataContract] classes only [DataMember] properties
 * take part in serialization, each under its own property name, so renaming a property changes its
 * name on the wire. The view types get their shared time-window and display settings by inheriting
 * AOFWebApiBookmark. The performance requests form a chain in which each subclass adds narrowing
 * fields. GetInfoOther is the only code with behavior: it builds a text filter or returns none,
 * and AOFWebApiLogViewerInfo holds those filters.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BrireVia;
using AOFCommon;
using DrareVel;

namespace AOFWebApiData
{
    /// <summary>
    /// One extra interval entry that a datastore keeps in its ds_intervals list. None of the three
    /// members are nullable, so an unset member stays 0 or the enum's default value.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiDSCustomInterval
    {
        [DataMember]
        public int interval { set; get; }
        [DataMember]
        public AOFCommon.DS_INTERVAL interval_unit { set; get; }
        [DataMember]
        public int keep_sharding { set; get; }   
    }

    /// <summary>
    /// Connection and retention settings for one SQL Server datastore, added on top of whatever
    /// OmegaDbObject carries.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiDataStore: OmegaDbObject 
    {
        [DataMember]
        public string sql_server { set; get; }
        [DataMember]
        public string sql_database { set; get; }
        [DataMember]
        public string sql_logon_user { set; get; }
        [DataMember]
        public string sql_logon_password { set; get; }
        /// <summary>
        /// TrustServerCertificate and Encrypt are plain bools, so an instance that never sets them
        /// holds false for both.
        /// </summary>
        [DataMember]
        public bool TrustServerCertificate { set; get; }
        [DataMember]
        public bool Encrypt { set; get; }
        [DataMember]
        public string sql_schema { set; get; }
        /// <summary>
        /// sharding carries no unit itself; sharding_unit sits beside it, so change the two
        /// together.
        /// </summary>
        [DataMember]
        public int sharding { set; get; }
        [DataMember]
        public DrareVel.DS_SHARDING sharding_unit { set; get; }
        [DataMember]
        public AOFCommon.DS_SAVERAW save_raw_data { set; get; }
        [DataMember]
        public int keep_raw_sharding { set; get; }
        [DataMember]
        public int keep_sla_interval { set; get; }      
        /// <summary>
        /// The initializer gives every instance made with new an empty list rather than null, so
        /// callers can add to it right away. The setter can still replace it with null.
        /// </summary>
        [DataMember]
        public List<AOFWebApiDSCustomInterval> ds_intervals { set; get; } = new List<AOFWebApiDSCustomInterval>();
    }
   
    
    /// <summary>
    /// A bare pair of an identifier and a display name. Unlike most classes here it does not derive
    /// from OmegaDbObject, so it carries only these two members.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiMotor
    {
        [DataMember]
        public Guid uuid { set; get; }
        [DataMember]
        public string name { set; get; }
    }
    /// <summary>
    /// Describes one engine host. weight, port, status, tz_bias, core and memory are plain ints
    /// with no range enforced here, so any value, negatives included, passes through unchanged.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiEngine : OmegaDbObject
    {        
        [DataMember]
        public string cluster { get; set; }
        [DataMember]
        public string ip_address { get; set; }
        [DataMember]
        public string location { get; set; }
        [DataMember]
        public int weight { get; set; }
        [DataMember]
        public int port { get; set; }
        [DataMember]
        public int status { get; set; }
        /// <summary>
        /// TZ, use_dst and tz_bias are separate members, and nothing here keeps them consistent
        /// with one another.
        /// </summary>
        [DataMember]
        public string TZ { get; set; }
        [DataMember]
        public bool use_dst { get; set; }
        [DataMember]
        public bool dr_backup_engine { get; set; }
        [DataMember]
        public string version { get; set; }
        [DataMember]
        public string netbios { get; set; }
        [DataMember]
        public string home_path { get; set; }
        [DataMember]
        public string share { get; set; }
        [DataMember]
        public int tz_bias { get; set; }
        [DataMember]
        public string os { get; set; }
        [DataMember]
        public int core { get; set; }
        [DataMember]
        public int memory { get; set; }
    }
    /// <summary>
    /// Wraps a single license string on top of OmegaDbObject; its content is neither checked nor
    /// parsed here.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiLicense : OmegaDbObject
    {        
        [DataMember]
        public string license { get; set; }        
    }

    /// <summary>
    /// last_update_utc is a non-nullable DateTime, so an instance that never sets it holds
    /// DateTime.MinValue rather than null. Nothing here enforces that its Kind is UTC.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiRegisterServer : OmegaDbObject
    {        
        [DataMember]
        public string assigned_engine { get; set; }
        [DataMember]
        public DateTime last_update_utc { get; set; }
        [DataMember]
        public bool disabled { get; set; }
        [DataMember]
        public string default_datastore { get; set; }
    }
    /// <summary>
    /// Request body naming servers by Guid, together with a datastore and a comment. uuids has no
    /// initializer, so it stays null until set, and any duplicates in it are kept as given.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiRegisterServerReq
    {
        [DataMember]
        public List<Guid> uuids { get; set; }
        [DataMember]
        public string datastore { get; set; }
        [DataMember]
        public string comment { get; set; }
    }

    /// <summary>
    /// Shared base for saved views: AOFWebApiGraphInfo, AOFWebApiSLAInfo, AOFWebApiDashboardInfo
    /// and AOFWebApiLogViewerInfo all inherit these members. use_date_range sits beside both a
    /// relative window (past, past_unit) and absolute bounds, and this class does not choose
    /// between them.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiBookmark : OmegaDbObject
    {
        [DataMember]
        public bool use_date_range { get; set; }
        [DataMember]
        public int past { get; set; }
        [DataMember]
        public DrareVel.PAST_UNIT past_unit { get; set; }
        /// <summary>
        /// Both bounds are nullable, so either end of the absolute range can be left open with
        /// null. Nothing here keeps start before end.
        /// </summary>
        [DataMember]
        public DateTime? start_datetime {get; set; }
        [DataMember]
        public DateTime? end_datetime { get; set; }
        [DataMember]
        public bool use_utc { get; set; }
        [DataMember]
        public string display_datetime_format { get; set; }
        [DataMember]
        public string color_scheme { get; set; }
        /// <summary>
        /// refresh_interval is nullable, so "not set" (null) can be told apart from 0.
        /// </summary>
        [DataMember]
        public int? refresh_interval { get; set; }
    }
    /// <summary>
    /// A saved performance chart: which datastore, tag, machine and counter to read, how to
    /// aggregate and scale the data, and how to title it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiGraphInfo : AOFWebApiBookmark
    {
        [DataMember]
        public string datastore { set; get; }
        [DataMember]
        public string tag { set; get; }
        [DataMember]
        public string machine { set; get; }
        [DataMember]
        public string perf_object { set; get; }
        [DataMember]
        public string perf_counter { set; get; }
        [DataMember]
        public string perf_instance { set; get; }
        /// <summary>
        /// These two flags qualify how perf_instance is read, as a regular expression and as an
        /// exclusion. Both default to false.
        /// </summary>
        [DataMember]
        public bool perf_instance_use_regex { set; get; }
        [DataMember]
        public bool perf_instance_exclude { set; get; }

        /// <summary>
        /// scale stays null when unset. resolution is a plain int and defaults to 0.
        /// </summary>
        [DataMember]
        public int? scale { set; get; }
        [DataMember]
        public int resolution { set; get; }
        [DataMember]
        public DrareVel.RESOLUTION_UNIT resolution_unit { set; get; }

        [DataMember]
        public bool combine_shardings { set; get; }

        /// <summary>
        /// use_average, use_max and use_min are independent flags; nothing here requires any of
        /// them to be true.
        /// </summary>
        [DataMember]
        public bool use_average { set; get; }
        [DataMember]
        public bool use_max { set; get; }
        [DataMember]
        public bool use_min { set; get; }

        /// <summary>
        /// Each range bound is nullable, so either end can be left unset. auto_range is a separate
        /// flag beside them.
        /// </summary>
        [DataMember]
        public int? data_range_min { set; get; }
        [DataMember]
        public int? data_range_max { set; get; }
        [DataMember]
        public bool auto_range { set; get; }

        [DataMember]
        public SERIES_NAME series_name { set; get; }

        [DataMember]
        public string title { set; get; }
        [DataMember]
        public string subtitle { set; get; }
        [DataMember]
        public string value_title { set; get; }

        /// <summary>
        /// topN is null when no count was given, and ascending holds the sort direction that goes
        /// with it.
        /// </summary>
        [DataMember]
        public int? topN { set; get; }
        [DataMember]
        public bool ascending { set; get; }
        [DataMember]
        public bool interpolateNulls { set; get; }
        /// <summary>
        /// extrapolate and regression are plain ints with no range defined here.
        /// </summary>
        [DataMember]
        public int extrapolate { set; get; }
        [DataMember]
        public int regression { set; get; }
    }

    /// <summary>
    /// SLA view settings on top of AOFWebApiBookmark, naming the datastore, tag, instance match
    /// rules, method and grouping.
    /// </summary>
    public class AOFWebApiSLAInfo : AOFWebApiBookmark
    {
        [DataMember]
        public string datastore { set; get; }
        [DataMember]
        public string tag { set; get; }

        /// <summary>
        /// sla_instance_any sits beside the sla_instance text and its match options.
        /// sla_instance_if_condition is nullable, so null can stand for no condition.
        /// </summary>
        [DataMember]
        public bool sla_instance_any { set; get; }
        [DataMember]
        public string sla_instance { set; get; }
        [DataMember]
        public int? sla_instance_if_condition { set; get; }
        [DataMember]
        public bool sla_instance_match_case { set; get; }
        [DataMember]
        public bool sla_instance_match_whole_word { set; get; }

        [DataMember]
        public string sla_method { set; get; }
        [DataMember]
        public bool group_by_node { set; get; }


        /// <summary>
        /// ignore_interval_less_than and sla_missing_data are plain ints with no unit or range
        /// defined here.
        /// </summary>
        [DataMember]
        public int ignore_interval_less_than { set; get; }

        [DataMember]
        public int sla_missing_data { set; get; }

        [DataMember]
        public int? topN { set; get; }
        [DataMember]
        public bool ascending { set; get; }
        [DataMember]
        public string machine { set; get; }

        [DataMember]
        public SERIES_NAME series_name { set; get; }

        [DataMember]
        public string title { set; get; }
        [DataMember]
        public string subtitle { set; get; }
    }

    /// <summary>
    /// A dashboard layout: an optional design width, a fullscreen flag and a list of widgets.
    /// </summary>
    public class AOFWebApiDashboardInfo : AOFWebApiBookmark
    {
        [DataMember]
        public int? design_width { set; get; }
        [DataMember]
        public bool fullscreen { set; get; }

        /// <summary>
        /// widgets has no initializer, so it is null until set, and its order is kept as given.
        /// </summary>
        [DataMember]
        public List<AOFWebApiDashboardWidget> widgets { set; get; }
    }
    /// <summary>
    /// One dashboard tile. It puts position, colors, an SQL source, a datastore performance source,
    /// and SLA, clock, list, map and ad hoc table settings into one flat class. Every widget
    /// therefore carries every member whether its type uses it or not, and unused reference members
    /// stay null.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiDashboardWidget
    {
        [DataMember]
        public string uid { set; get; }
        [DataMember]
        public int width { set; get; }
        [DataMember]
        public int height { set; get; }
        [DataMember]
        public string split { set; get; }
        /// <summary>
        /// col and row are nullable, so a widget can leave its grid position unset.
        /// </summary>
        [DataMember]
        public int? col { set; get; }
        [DataMember]
        public int? row { set; get; }
       

        [DataMember]
        public ChartType type { set; get; }
        [DataMember]
        public string text_color { set; get; }
        [DataMember]
        public string background { set; get; }
        [DataMember]
        public string title_background { set; get; }
        [DataMember]
        public String drill_down { set; get; }

        /// <summary>
        /// use_sql is an int rather than a bool, so values other than 0 and 1 pass through
        /// unchanged.
        /// </summary>
        [DataMember]
        public int use_sql { set; get; }
        [DataMember]
        public string sql { set; get; }
        [DataMember]
        public bool is_sp { set; get; }
        /// <summary>
        /// sql_pars is an array with no initializer, so it stays null until set.
        /// </summary>
        [DataMember]
        public OmegaRunSqlParameter[] sql_pars { set; get; }
        [DataMember]
        public string credential { set; get; }
        [DataMember]
        public bool use_trusted_connection { set; get; }

        /// <summary>
        /// value_type and db_location are ints whose values are not named here.
        /// </summary>
        [DataMember]
        public int value_type { set; get; }
        [DataMember]
        public int db_location { set; get; }
        [DataMember]
        public string datastore { set; get; }
        [DataMember]
        public string tag { set; get; }
        [DataMember]
        public string machine { set; get; }
        [DataMember]
        public string perf_object { set; get; }
        [DataMember]
        public string perf_counter { set; get; }
        [DataMember]
        public string perf_instance { set; get; }
        [DataMember]
        public bool perf_instance_use_regex { set; get; }
        [DataMember]
        public bool perf_instance_exclude { set; get; }

        [DataMember]
        public int? scale { set; get; }
        [DataMember]
        public int resolution { set; get; }
        [DataMember]
        public DrareVel.RESOLUTION_UNIT resolution_unit { set; get; }

        [DataMember]
        public bool combine_shardings { set; get; }
        [DataMember]
        public bool use_average { set; get; }
        [DataMember]
        public bool use_max { set; get; }
        [DataMember]
        public bool use_min { set; get; }

        [DataMember]
        public int? data_range_min { set; get; }
        [DataMember]
        public int? data_range_max { set; get; }
        [DataMember]
        public bool auto_range { set; get; }

        [DataMember]
        public SERIES_NAME series_name { set; get; }

        [DataMember]
        public string title { set; get; }
        [DataMember]
        public string subtitle { set; get; }
        [DataMember]
        public string value_title { set; get; }
        [DataMember]
        public int? value_label_align { set; get; }
               

        /// <summary>
        /// These SLA members repeat, by name, those on AOFWebApiSLAInfo. They are separate copies
        /// and are not shared with that class.
        /// </summary>
        [DataMember]
        public int sla_up_down_time { set; get; }
        [DataMember]
        public bool hide_all_up { set; get; }

        [DataMember]
        public bool sla_instance_any { set; get; }
        [DataMember]
        public string sla_instance { set; get; }
        [DataMember]
        public int? sla_instance_if_condition { set; get; }
        [DataMember]
        public bool sla_instance_match_case { set; get; }
        [DataMember]
        public bool sla_instance_match_whole_word { set; get; }

        [DataMember]
        public string sla_method { set; get; }
        [DataMember]
        public bool group_by_node { set; get; }


        [DataMember]
        public int ignore_interval_less_than { set; get; }

        [DataMember]
        public int sla_missing_data { set; get; }

        [DataMember]
        public int? topN { set; get; }
        [DataMember]
        public bool ascending { set; get; }
        [DataMember]
        public bool interpolateNulls { set; get; }

        /// <summary>
        /// TZ and bNoDST give the widget its own time zone settings, separate from those on
        /// AOFWebApiEngine.
        /// </summary>
        [DataMember]
        public string TZ { set; get; }
        [DataMember]
        public bool bNoDST { set; get; }

        [DataMember]
        public bool digital_clock { set; get; }
        [DataMember]
        public string digital_color { set; get; }
        [DataMember]
        public string font_size { set; get; }
        [DataMember]
        public string digital_format { set; get; }

        [DataMember]
        public bool listview { set; get; }

        [DataMember]
        public string superconsole { set; get; }

        [DataMember]
        public string map { set; get; }

        [DataMember]
        public string legend { set; get; }
        /// <summary>
        /// stacked, use_markers and province_resolution are declared as Boolean, which is the same
        /// type as bool.
        /// </summary>
        [DataMember]
        public Boolean stacked { set; get; }
        [DataMember]
        public Boolean use_markers { set; get; }
        [DataMember]
        public string region { set; get; }
        [DataMember]
        public Boolean province_resolution { set; get; }
        /// <summary>
        /// The adhoc members are plain strings; nothing here parses the column list, the filter or
        /// the sort.
        /// </summary>
        [DataMember]
        public string adhoc_table_id { set; get; }
        [DataMember]
        public string adhoc_display_columns { set; get; }
        [DataMember]
        public string adhoc_filter { set; get; }
        [DataMember]
        public string adhoc_sort { set; get; }
        /// <summary>
        /// last_x is nullable, so null marks it as unset.
        /// </summary>
        [DataMember]
        public int? last_x { set; get; }
    }
    /// <summary>
    /// One text filter for a log field: a value, a TextCondition and two match options.
    /// GetInfoOther never sets name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiLogViewerInfoOther
    {
        [DataMember]
        public string name { set; get; }
        [DataMember]
        public string value { set; get; }
        [DataMember]
        public TextCondition condition { set; get; }
        [DataMember]
        public Boolean match_case { set; get; }
        [DataMember]
        public Boolean match_whole_words { set; get; }
        /// <summary>
        /// Builds a filter, or returns null when there is nothing to filter on. For IS_EMPTY and
        /// IS_NOT_EMPTY the value is ignored and only the condition is kept, so value and both
        /// match flags are dropped. For any other condition, a non-empty value gives a full filter,
        /// while null or "" gives null, so callers must handle a null result. For example, value ""
        /// with IS_EMPTY returns a filter holding only that condition, but value "" with any other
        /// condition returns null.
        /// </summary>
        public static AOFWebApiLogViewerInfoOther GetInfoOther(string value, TextCondition condition, bool match_case, bool match_whole_words)
        {
            // This test runs first, so these two conditions produce a filter even when value is
            // null.
            if (condition == TextCondition.IS_NOT_EMPTY || condition == TextCondition.IS_EMPTY)
            {
                return new AOFWebApiLogViewerInfoOther() { condition = condition};
            }

            if (!string.IsNullOrEmpty(value))
            {
                return new AOFWebApiLogViewerInfoOther() { value = value, condition = condition, match_case = match_case, match_whole_words = match_whole_words };
            }
            // Reached only when the condition needs a value and none was given.
            return null;
        }
    }
    /// <summary>
    /// A saved log query view on top of AOFWebApiBookmark. It names the log table, how to graph it,
    /// which columns to select, group and aggregate, and the filters to apply.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiLogViewerInfo : AOFWebApiBookmark
    {
        [DataMember]
        public string log_table_name { set; get; }
        [DataMember]
        public DrareVel.LogViewerGraphType graph_type { set; get; }
        [DataMember]
        public string title { set; get; }
        [DataMember]
        public string value_title { set; get; }
        [DataMember]
        public Boolean stacked { set; get; }
        /// <summary>
        /// datetime_format is nullable, so null means no RunSqlDateTime was chosen.
        /// </summary>
        [DataMember]
        public RunSqlDateTime? datetime_format { set; get; }
        /// <summary>
        /// Column lists are single strings, not collections; nothing here splits or checks them.
        /// </summary>
        [DataMember]
        public string select_column_names { set; get; }

        [DataMember]
        public string group_column_names { set; get; }

        [DataMember]
        public string aggregate_column_name { set; get; }
        [DataMember]
        public DrareVel.LogViewAggrMethod aggregate_method { set; get; }
        [DataMember]
        public string description_column_name { set; get; }
        [DataMember]
        public string severity { set; get; }
        [DataMember]
        public string log_type { set; get; }
        [DataMember]
        public string machines { set; get; }
        [DataMember]
        public string event_id { set; get; }

        /// <summary>
        /// Each of these four filters can be null, which is what GetInfoOther returns when a
        /// value-based condition has no value.
        /// </summary>
        [DataMember]
        public AOFWebApiLogViewerInfoOther event_source { set; get; }

        [DataMember]
        public AOFWebApiLogViewerInfoOther event_user { set; get; }

        [DataMember]
        public AOFWebApiLogViewerInfoOther event_category { set; get; }

        [DataMember]
        public AOFWebApiLogViewerInfoOther event_body { set; get; }

        [DataMember]
        public string other_filter { set; get; }
        [DataMember]
        public string repository { set; get; }

        /// <summary>
        /// others holds further filters. It has no initializer and stays null until set.
        /// </summary>
        [DataMember]
        public List<AOFWebApiLogViewerInfoOther> others { set; get; }

        /// <summary>
        /// limit is nullable, so null means no limit was given.
        /// </summary>
        [DataMember]
        public int? limit { set; get; }
    }

    /// <summary>
    /// Global collection settings: a default datastore, retention days, BCP row thresholds, and the
    /// SQL batch size and timeout. All numbers are plain ints with no unit or range stated here.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiMobar
    {
        [DataMember]
        public String defaultDataStore { set; get; }
        [DataMember]
        public int retain_days { set; get; }
        [DataMember]
        public int bcpRowCountThresholdInfo { set; get; }
        [DataMember]
        public int bcpRowAgeThresholdInfo { set; get; }
        [DataMember]
        public int sqlBatchUpdateSize { set; get; }
        [DataMember]
        public int sqlBcpTimeout { set; get; }       
    }

    /// <summary>
    /// A request keyed on datastore, tag, object and counter, separate from the inheritance chain
    /// below. least_end_time_utc is nullable, so it can be omitted. exclude is a plain bool and
    /// defaults to false.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiPerfMachineReq
    {
        [DataMember]
        public string datastore { set; get; }
        [DataMember]
        public string tag { set; get; }
        [DataMember]
        public string perf_object { set; get; }
        [DataMember]
        public string perf_counter { set; get; }
        [DataMember]
        public DateTime? least_end_time_utc { set; get; }
        [DataMember]
        public bool exclude { set; get; }        
    }

    /// <summary>
    /// Root of a request chain. AOFWebApiPerfCounterReq adds perf_object, AOFWebApiPerfInstanceReq
    /// adds perf_counter, and AOFWebApiPerfObjectCounterReq adds perf_instance and bExclude, so
    /// each level holds every field of the levels above it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiPerfObjectReq
    {
        [DataMember]
        public string datastore { set; get; }
        [DataMember]
        public string tag { set; get; }
        [DataMember]
        public string machine { set; get; }
        [DataMember]
        public DateTime? least_end_time_utc { set; get; }
        [DataMember]
        public string instance { set; get; }
        /// <summary>
        /// use_regex and exclude are nullable, so "not given" (null) can be told apart from false.
        /// </summary>
        [DataMember]
        public bool? use_regex { set; get; }
        [DataMember]
        public bool? exclude { set; get; }
    }

    /// <summary>
    /// Adds perf_object to the base request fields.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiPerfCounterReq : AOFWebApiPerfObjectReq
    {
        [DataMember]
        public string perf_object { set; get; }
    }

    /// <summary>
    /// Adds perf_counter to everything in AOFWebApiPerfCounterReq.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiPerfInstanceReq : AOFWebApiPerfCounterReq
    {
        [DataMember]
        public string perf_counter { set; get; }

    }

    /// <summary>
    /// Adds perf_instance and bExclude. bExclude is a plain bool and a separate member from the
    /// inherited nullable exclude, and each is serialized under its own name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class AOFWebApiPerfObjectCounterReq : AOFWebApiPerfInstanceReq
    {
        [DataMember]
        public string perf_instance { set; get; }

        [DataMember]
        public bool bExclude { set; get; }
    }

    
}
