/*
 * A log viewer bookmark: the log table, the chart type, and which columns to select, group by and
 * aggregate. It also stores a set of event text filters plus any number of extra filter rows. Each
 * text filter (source, user, category, body) keeps the same four fields: a text value, an int
 * condition code, a match-case flag and a whole-words flag. The BookmarkLogViewerOtherTable rows
 * use the same shape. The checksum covers this row and the checksum of each extra filter row.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    /// <summary>
    /// Log viewer bookmark with the query settings and the event filters used to chart or list a
    /// log table.
    /// </summary>
    public class BookmarkLogViewerTable:BookmarkTable {
        public string log_table_name { get; set; }
        public int graph_type { get; set; }

        /// <summary>
        /// Nullable, so a bookmark can leave the date format unset, unlike graph_type, which always
        /// holds an int.
        /// </summary>
        public int? datetime_format { get; set; }

        public string value_title { get; set; }

        public bool stacked { get; set; }

        public string select_column_names { get; set; }

        public string group_column_names { get; set; }

        public string aggregate_column_name { get; set; }

        /// <summary>
        /// The aggregation method is stored as an int code next to the column name it applies to.
        /// </summary>
        public int aggregate_method { get; set; }
        /// <summary>
        /// Nullable row limit; null means no limit value is stored.
        /// </summary>
        public int? limit { get; set; }
        public string description_column_name { get; set; }

        public string log_type { get; set; }

        public string severity { get; set; }

        public string machines { get; set; }

        public string tag { get; set; }

        public string event_id { get; set; }

        public string event_source { get; set; }

        /// <summary>
        /// Condition code and match flags for event_source. The user, category and body filters
        /// below repeat this same group of three.
        /// </summary>
        public int event_source_condition { get; set; }

        public bool event_source_match_case { get; set; }

        public bool event_source_match_whole_words { get; set; }

        public string event_user { get; set; }

        public int event_user_condition { get; set; }

        public bool event_user_match_case { get; set; }

        public bool event_user_match_whole_words { get; set; }

        public string event_category { get; set; }

        public int event_category_condition { get; set; }

        public bool event_category_match_case { get; set; }

        public bool event_category_match_whole_words { get; set; }

        public string event_body { get; set; }

        public int event_body_condition { get; set; }

        public bool event_body_match_case { get; set; }

        public bool event_body_match_whole_words { get; set; }

        public string other_filter { get; set; }

        public string repository { get; set; }

        /// <summary>
        /// Extra filter rows whose mother_uuid points back at this bookmark; its checksum includes
        /// them.
        /// </summary>
        public virtual ICollection<BookmarkLogViewerOtherTable> bookmarklogviewerothers { get; set; }

        /// <summary>
        /// Adds one checksum per extra filter row, or none when the collection is null, then hashes
        /// this row typed as BookmarkLogViewerTable with the collected list.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums) {
            if(bookmarklogviewerothers!=null)
                foreach(BookmarkLogViewerOtherTable x in bookmarklogviewerothers)
                    childCheckSums.Add(x.calculateCheckSum());

            return Utilities.calculateCheckSum<BookmarkLogViewerTable>(this, childCheckSums);
        }
    }
}
