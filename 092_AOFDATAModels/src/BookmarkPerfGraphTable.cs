/*
 * A performance graph bookmark: which machine or tag, perf object, counter and instance to plot,
 * and how to draw them. It covers resolution, which of average, max and min to show, a fixed or
 * automatic value range, top-N ordering, null interpolation, and extrapolation and regression
 * codes. It has no child rows.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class BookmarkPerfGraphTable:BookmarkTable {
        public string machine { get; set; }
        public string tag { get; set; }

        public string perf_object { get; set; }

        public string perf_counter { get; set; }

        public string perf_instance { get; set; }

        /// <summary>
        /// The two instance flags change how perf_instance is matched: by regex, or as an
        /// exclusion.
        /// </summary>
        public bool perf_instance_use_regex { get; set; }

        public bool perf_instance_exclude { get; set; }

        /// <summary>
        /// Nullable scale. The resolution value and its unit code below are plain ints and always
        /// hold a value.
        /// </summary>
        public int? scale { get; set; }
        public int resolution { get; set; }
        public int resolution_unit { get; set; }
        public bool combine_shardings { get; set; }
        public bool use_average { get; set; }
        public bool use_max { get; set; }
        public bool use_min { get; set; }
        /// <summary>
        /// Both range bounds are nullable and are kept separately from the auto_range flag.
        /// </summary>
        public bool auto_range { get; set; }
        public int? data_range_max { get; set; }

        public int? data_range_min { get; set; }

        public string value_title { get; set; }
        /// <summary>
        /// Nullable top-N count, with ascending giving the sort direction of that selection.
        /// </summary>
        public int? topN { get; set; }
        public bool ascending { get; set; }
        public bool interpolateNulls { get; set; }
        public int extrapolate { get; set; }
        public int regression { get; set; }

        /// <summary>
        /// No children, so the empty list from BookmarkTable.calculateCheckSum is passed on
        /// unchanged.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums) {
            return Utilities.calculateCheckSum<BookmarkPerfGraphTable>(this, childCheckSums);
        }
    }
}
