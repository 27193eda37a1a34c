/*
 * Models a report definition: its data source, time range, aggregation, filtering, layout and SLA
 * settings. It also holds four kinds of child rows, for parameters, nodes, performance counters
 * and columns. OmegaReportTable.calculateCheckSum visits the four child collections in a fixed
 * order and takes each row's own checksum. It passes the combined list, with the report, to
 * Utilities.calculateCheckSum through the protected virtual helper. Child rows checksum only their
 * own fields. The report supports the standard header through record_header and treats name as its
 * single unique key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Collections;
using RalriTor;
using RalriTor.Helper;

namespace TorsaTor.Models
{
    public class OmegaReportTable : COPIA_Object
    {

        #region Copia_Object In/Out Mapping
        
        public Guid uuid { get; set; }
        public String name { get; set; }

        public Nullable<int> group_access { get; set; }

        public Nullable<int> other_access { get; set; }
        
        public bool bundled { get; set; }

        public String description { get; set; }

        public String folderPath { get; set; }
        #endregion

        #region Backing fields
        /// <summary>
        /// The region split is only a grouping in the source; these are public properties just like
        /// the ones above.
        /// </summary>
        public String credential { get; set; }
        public bool is_sql_account { get; set; }
        public String custom_file_name { get; set; }
        public Guid report_type { get; set; }
        /// <summary>
        /// This RDL is a string held inline on the report, apart from the named rdl records in
        /// OmegaRDLTable.
        /// </summary>
        public String RDL { get; set; }
        public bool landscape { get; set; }
        public String logo_name { get; set; }
        public Nullable<int> logo_position { get; set; }
        public bool logo_keep_ratio { get; set; }

        public Nullable<int> logo_width_per { get; set; }
        public Nullable<int> logo_height_per { get; set; }

        /// <summary>
        /// past and past_unit are plain ints defaulting to 0, while range_time_start and
        /// range_time_end are nullable. So an explicit range can be absent, but a relative period
        /// always has a value.
        /// </summary>
        public int past { get; set; }
        public int past_unit { get; set; }
        public bool until_past_end { get; set; }
        public Nullable<DateTime> range_time_start { get; set; }
        public Nullable<DateTime> range_time_end { get; set; }
        public bool use_utc { get; set; }


        public int database { get; set; }
        public String sql_server { get; set; }
        public String sql_database { get; set; }
        public String sql_logon_user { get; set; }
        public String sql_logon_password { get; set; }
        public bool TrustServerCertificate { get; set; }
        public bool Encrypt { get; set; }

        public int resolution { get; set; }
        public int resolution_unit { get; set; }
        public bool display_last_value { get; set; }
        public bool combine_shardings { get; set; }
        /// <summary>
        /// use_average, use_max, use_min and use_last are four independent flags rather than one
        /// choice, so any combination, including all or none, can be stored.
        /// </summary>
        public bool use_average { get; set; }
        public bool use_max { get; set; }
        public bool use_min { get; set; }
        public bool use_last { get; set; }
        public bool auto_range { get; set; }
        /// <summary>
        /// data_range_max and data_range_min are separate nullable values, and either can be set
        /// without the other.
        /// </summary>
        public Nullable<int> data_range_max { get; set; }
        public Nullable<int> data_range_min { get; set; }
        public String value_title { get; set; }
        public String custom_date_format { get; set; }
        public String custom_numeric_format { get; set; }
        public bool show_only_last { get; set; }

        public bool list_style { get; set; }
        public Nullable<int> query_timeout { get; set; }

        /// <summary>
        /// topN, ascending and top_on are each nullable, so a report can carry any subset of them.
        /// </summary>
        public Nullable<int> topN { get; set; }

        public Nullable<bool> ascending { get; set; }

        public Nullable<int> top_on { get; set; }

        public bool missing_use_prev_value { get; set; }

        public Nullable<int> charts_per_page { get; set; }

        public Nullable<int> counters_per_chart { get; set; }

        public Nullable<int> series_name { get; set; }

        /// <summary>
        /// compliance_report_type is a nullable Guid. By contrast, report_type above always holds a
        /// value and defaults to Guid.Empty.
        /// </summary>
        public Nullable<System.Guid> compliance_report_type { get; set; }
        public String custom_sql_query { get; set; }
        public String built_in_sql { get; set; }
        public bool sla_instance_any { get; set; }
        public String sla_instance { get; set; }
        public Nullable<int> sla_instance_if_condition { get; set; }
        public bool sla_instance_match_case { get; set; }
        public bool sla_instance_match_whole_word { get; set; }
        public String sla_method { get; set; }
        public bool sla_exclude_detail { get; set; }
        public bool sla_detail_first { get; set; }
        public Nullable<int> sla_ignore_interval { get; set; }
        public int sla_missing_data { get; set; }
        public String tag { get; set; }
        public String data_store { get; set; }
        /// <summary>
        /// sql_query_type and xref_type are plain ints defaulting to 0, unlike the nullable
        /// rs_filter_type.
        /// </summary>
        public int sql_query_type { get; set; }
        public String repository { get; set; }
        public String ps { get; set; }
        public Nullable<int> rs_filter_type { get; set; }
        public String rs_filter { get; set; }
        public int xref_type { get; set; }
        public String toolsets { get; set; }
        public String easy_automator { get; set; }
        public String title { get; set; }
        public String header { get; set; }
        public String footer { get; set; }
        public Nullable<int> timeout { get; set; }
        public Nullable<int> max_record_count { get; set; }
        public Nullable<int> extrapolation { get; set; }
        public Nullable<int> regression { get; set; }

        public bool use_alias { get; set; }
        public String group_column { get; set; }
        public bool group_column_descending { get; set; }
        public bool group_page_break { get; set; }
        public String sort_column { get; set; }
        public bool sort_column_descending { get; set; }
        public Nullable<int> show_only_rows { get; set; }
        public Nullable<int> xref_column { get; set; }
        public Nullable<int> xref_condition { get; set; }
        public String xref_value { get; set; }
        public bool xref_match_case { get; set; }
        public bool xref_match_whole_word { get; set; }

        public bool sparkline { get; set; }
        public bool sparkline_time_label { get; set; }

        public bool mg_aggregate { get; set; }
        /// <summary>
        /// mg_aggregate_time is nullable while mg_aggregate is a plain bool, so aggregation can be
        /// switched on with no time set.
        /// </summary>
        public Nullable<int> mg_aggregate_time { get; set; }
        public bool mg_aggregate_detail { get; set; }
        public bool mg_aggregate_group_node { get; set; }

        public byte[] RowVersion { get; set; }
        #endregion
        #region Navigation properties

        /// <summary>
        /// Any of these four collections may be null, and calculateCheckSum tests each one
        /// separately.
        /// </summary>
        public virtual ICollection<OmegaReportParamTable> omegareportparams { get; set; }
        public virtual ICollection<OmegaReportNodeTable> omegareportnodes { get; set; }
        public virtual ICollection<OmegaReportPerfTable> omegareportperfs { get; set; }
        public virtual ICollection<OmegaReportColumnTable> omegareportcolumns { get; set; }

        #endregion

        public string calculateCheckSum()
        {
            // Children list
            List<String> childCheckSums = new System.Collections.Generic.List<String>();
            // child table lists...
            if (omegareportparams != null)
            {
                // The order of the list matters: params come first, then nodes, perfs and columns,
                // each in its collection's enumeration order. For example, 2 params, null nodes, 1
                // perf and 3 columns give six strings, at positions 0-1, 2 and 3-5. Reordering
                // these blocks reorders the list handed to Utilities.calculateCheckSum.
                foreach (var child in omegareportparams)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            // A null collection adds nothing, so a null nodes collection and an empty one produce
            // the same list.
            if (omegareportnodes != null)
            {
                foreach (var child in omegareportnodes)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            if (omegareportperfs != null)
            {
                foreach (var child in omegareportperfs)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            if (omegareportcolumns != null)
            {
                foreach (var child in omegareportcolumns)
                {
                    childCheckSums.Add(child.calculateCheckSum());
                }
            }
            return calculateCheckSumHelper(childCheckSums);
        }

        /// <summary>
        /// A subclass can override this to change how the report's own fields combine with the
        /// child checksums. It receives the finished list.
        /// </summary>
        protected virtual string calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        public bool UseBigIntId()
        {
            return false;
        }
        public bool StandardHeaderSupported()
        {
            return true;
        }

        public bool LockSupported()
        {
            return false;
        }

        public String[] GetUniqueKeys()
        {
            // Single Column Unique Keys
            List<String> keys = new List<String>();
            {
                // The literal matches the name property, so keep both in step if either is
                // renamed.
                keys.Add("name");
            }
            return keys.ToArray();
        }
        /// <summary>
        /// It is created with each instance, so it stays non-null unless something assigns null.
        /// </summary>
        public STHeader record_header { get; set; } = new STHeader();
    }

    public class OmegaReportParamTable
    {
        public Guid uuid { get; set; }

        /// <summary>
        /// mother_uuid and the parent navigation property are separate members, and setting one
        /// does not change the other here. The same holds for each child row class in this file.
        /// </summary>
        public Guid mother_uuid { get; set; }

        public String name { get; set; }

        public String display_name { get; set; }

        public String type { get; set; }

        public String value { get; set; }


        public virtual OmegaReportTable parent { get; set; }

        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
        }

    }

    public class OmegaReportNodeTable
    {
        public Guid uuid { get; set; }

        public Guid mother_uuid { get; set; }

        public String name { get; set; }

        /// <summary>
        /// type here is an int, whereas OmegaReportParamTable.type is a string.
        /// </summary>
        public int type { get; set; }

        public virtual OmegaReportTable parent { get; set; }

        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
        }
    }

    public class OmegaReportPerfTable
    {
        public Guid uuid { get; set; }

        public Guid mother_uuid { get; set; }

        public String perf_object { get; set; }

        public String perf_counter { get; set; }

        public String perf_instance { get; set; }

        public bool use_regex { get; set; }

        public bool excluded { get; set; }

        /// <summary>
        /// scale and threshold are nullable ints, so an unset value can be told apart from 0.
        /// </summary>
        public Nullable<int> scale { get; set; }

        public Nullable<int> threshold { get; set; }

        public Nullable<bool> filter_upper { get; set; }

        public Nullable<int> filter_value { get; set; }

        public virtual OmegaReportTable parent { get; set; }

        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
        }
    }

    public class OmegaReportColumnTable
    {
        public Guid uuid { get; set; }

        public Guid mother_uuid { get; set; }

        public String name { get; set; }

        /// <summary>
        /// rank is stored on the row but plays no part in ordering. Column checksums follow the
        /// collection's enumeration order.
        /// </summary>
        public int rank { get; set; }

        public bool hide { get; set; }
        public bool remove_html_tag { get; set; }
        public String column_header_text { get; set; }

        public Nullable<double> width { get; set; }

        public String column_display_format { get; set; }

        /// <summary>
        /// threshold_less_than is nullable but threshold_value is a plain double, so the value is 0
        /// by default even when no comparison direction is set.
        /// </summary>
        public Nullable<bool> threshold_less_than { get; set; }

        public double threshold_value { get; set; }

        public virtual OmegaReportTable parent { get; set; }

        public string calculateCheckSum()
        {
            return Utilities.calculateCheckSum(this);
        }

    }

}
