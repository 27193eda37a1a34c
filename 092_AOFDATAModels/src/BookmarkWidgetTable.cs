/*
 * One widget placed on a dashboard bookmark and linked to it by mother_uuid. A single row holds
 * the settings for every widget kind: grid size and position, colours, a drill-down target, and a
 * SQL or stored-procedure source with up to ten parameter triples and a credential. It also holds
 * a performance-counter block like BookmarkPerfGraphTable's, an SLA block like BookmarkSLATable's,
 * clock and time zone options, map and legend options, ad hoc table options and a last-x count.
 * Fields for other kinds simply sit unused in a given row. The checksum covers this row alone, and
 * the parent dashboard collects it.
 */
using System;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class BookmarkWidgetTable {
        public Guid uuid { get; set; }
        /// <summary>
        /// Holds the uuid of the BookmarkDashboardTable that owns this widget.
        /// </summary>
        public Guid mother_uuid { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        /// <summary>
        /// Column and row are nullable, so a widget may have no fixed grid cell, while rank and the
        /// width/height pair always hold ints.
        /// </summary>
        public int? col { get; set; }
        public int? row { get; set; }
        public int rank { get; set; }
        /// <summary>
        /// Widget kind as an int code; fields for other kinds stay on the same row.
        /// </summary>
        public int type { get; set; }
        public string text_color { get; set; }
        public string background { get; set; }
        public string title_background { get; set; }

        public string drill_down { get; set; }

        /// <summary>
        /// use_sql is an int code, not a bool. The query text sits in sql, and is_sp marks it as a
        /// stored procedure name.
        /// </summary>
        public int use_sql { get; set; }
        public string sql { get; set; }
        public bool is_sp { get; set; }
        /// <summary>
        /// Parameters use ten fixed slots of name, value and type, all stored as strings. A query
        /// needing more than ten would need new columns here and in the mapped table.
        /// </summary>
        public string sql_par_name_1 { get; set; }
        public string sql_par_value_1 { get; set; }
        public string sql_par_type_1 { get; set; }
        public string sql_par_name_2 { get; set; }
        public string sql_par_value_2 { get; set; }
        public string sql_par_type_2 { get; set; }
        public string sql_par_name_3 { get; set; }
        public string sql_par_value_3 { get; set; }
        public string sql_par_type_3 { get; set; }
        public string sql_par_name_4 { get; set; }
        public string sql_par_value_4 { get; set; }
        public string sql_par_type_4 { get; set; }
        public string sql_par_name_5 { get; set; }
        public string sql_par_value_5 { get; set; }
        public string sql_par_type_5 { get; set; }
        public string sql_par_name_6 { get; set; }
        public string sql_par_value_6 { get; set; }
        public string sql_par_type_6 { get; set; }
        public string sql_par_name_7 { get; set; }
        public string sql_par_value_7 { get; set; }
        public string sql_par_type_7 { get; set; }
        public string sql_par_name_8 { get; set; }
        public string sql_par_value_8 { get; set; }
        public string sql_par_type_8 { get; set; }
        public string sql_par_name_9 { get; set; }
        public string sql_par_value_9 { get; set; }
        public string sql_par_type_9 { get; set; }
        public string sql_par_name_10 { get; set; }
        public string sql_par_value_10 { get; set; }
        public string sql_par_type_10 { get; set; }

        /// <summary>
        /// Credential name and a trusted-connection flag for the widget's own SQL connection.
        /// </summary>
        public string credential { get; set; }
        public bool use_trusted_connection { get; set; }
        public int value_type { get; set; }
        public int db_location { get; set; }

        public string datastore { get; set; }
        public string tag { get; set; }


        /// <summary>
        /// Performance-counter source, with the same fields and meanings as in
        /// BookmarkPerfGraphTable.
        /// </summary>
        public string machine { get; set; }

        public string perf_object { get; set; }

        public string perf_counter { get; set; }

        public string perf_instance { get; set; }

        public bool perf_instance_use_regex { get; set; }

        public bool perf_instance_exclude { get; set; }

        public int? scale { get; set; }

        public int resolution { get; set; }

        public int resolution_unit { get; set; }

        public bool combine_shardings { get; set; }

        public bool use_average { get; set; }

        public bool use_max { get; set; }

        public bool use_min { get; set; }

        public bool auto_range { get; set; }

        public int? data_range_max { get; set; }

        public int? data_range_min { get; set; }

        /// <summary>
        /// SLA source, with the same fields as BookmarkSLATable plus an up/down-time code and a
        /// flag to hide the widget when all instances are up.
        /// </summary>
        public int sla_up_down_time { get; set; }

        public bool hide_all_up { get; set; }

        public bool sla_instance_any { get; set; }

        public string sla_instance { get; set; }

        public int? sla_instance_if_condition { get; set; }

        public bool sla_instance_match_case { get; set; }

        public bool sla_instance_match_whole_word { get; set; }

        public string sla_method { get; set; }

        public bool group_by_node { get; set; }

        public int ignore_interval_less_than { get; set; }

        public int sla_missing_data { get; set; }

        /// <summary>
        /// Title and labels for the widget; value_label_align is nullable, so it can be left unset.
        /// </summary>
        public int series_name { get; set; }
        public string title { get; set; }
        public string subtitle { get; set; }
        public string split { get; set; }
        public string value_title { get; set; }
        public int? value_label_align { get; set; }

        public int? topN { get; set; }
        public bool ascending { get; set; }
        public bool interpolateNulls { get; set; }

        /// <summary>
        /// Clock widget settings: a time zone as text, a flag to turn off daylight saving, and the
        /// digital display's colour, font size and format.
        /// </summary>
        public string TZ { get; set; }
        public bool bNoDST { get; set; }
        public bool digital_clock { get; set; }
        public string digital_color { get; set; }
        public string font_size { get; set; }
        public string digital_format { get; set; }

        public bool listview { get; set; }
        public string superconsole { get; set; }

        /// <summary>
        /// Map widget settings: the map and region as text, a legend, markers, stacking and a
        /// province-level flag.
        /// </summary>
        public string map { get; set; }
        public string legend { get; set; }
        public bool use_markers { get; set; }
        public bool stacked { get; set; }
        public string region { get; set;}
        public bool province_resolution { get; set; }

        /// <summary>
        /// Ad hoc table widget settings; the table id, the displayed columns, the filter and the
        /// sort are all stored as text.
        /// </summary>
        public string adhoc_table_id { get; set; }
        public string adhoc_display_columns { get; set; }
        public string adhoc_filter { get; set; }
        public string adhoc_sort { get; set; }

        public int? last_x { get; set; }

        /// <summary>
        /// Navigation to the owning dashboard, matched through mother_uuid.
        /// </summary>
        public virtual BookmarkDashboardTable parent { get; set; }

        public string calculateCheckSum() {
            return Utilities.calculateCheckSum<BookmarkWidgetTable>(this);
        }
    }
}
