/*
 * An SLA bookmark: machine or tag, which instance to check (any, or a named one with a condition
 * and case and whole-word flags), the SLA method and grouping, a threshold for ignoring short
 * intervals, a code for missing data, and top-N ordering. Its checksum has no child part.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class BookmarkSLATable:BookmarkTable {
        public string machine { get; set; }

        public string tag { get; set; }

        /// <summary>
        /// When sla_instance_any is set, it sits alongside the named sla_instance and its match
        /// fields below.
        /// </summary>
        public bool sla_instance_any { get; set; }

        public string sla_instance { get; set; }

        public int? sla_instance_if_condition { get; set; }
        public bool sla_instance_match_case { get; set; }
        public bool sla_instance_match_whole_word { get; set; }

        public string sla_method { get; set; }

        public bool group_by_node { get; set; }

        public int ignore_interval_less_than { get; set; }
        public int sla_missing_data { get; set; }
        public int? topN { get; set; }
        public bool ascending { get; set; }

        /// <summary>
        /// Passes the empty child list straight through to the typed hash.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums) {
            return Utilities.calculateCheckSum<BookmarkSLATable>(this, childCheckSums);
        }
    }
}
