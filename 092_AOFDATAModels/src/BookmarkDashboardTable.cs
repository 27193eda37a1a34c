/*
 * A dashboard bookmark: a design width, a fullscreen flag and a collection of widget rows. Its
 * checksum takes in the checksum of every widget it holds, so a change to any widget changes the
 * dashboard's checksum.
 */
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class BookmarkDashboardTable:BookmarkTable {
        public int? design_width { get; set; }
        public bool fullscreen { get; set;}

        public virtual ICollection<BookmarkWidgetTable> bookmarkwidgets { get; set; }

        /// <summary>
        /// Reached from BookmarkTable.calculateCheckSum with an empty list. It adds one checksum
        /// per widget, skips the step when the collection is null, then hashes this row typed as
        /// BookmarkDashboardTable together with that list.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums) {
            if(bookmarkwidgets!=null)
                foreach(BookmarkWidgetTable x in bookmarkwidgets)
                    childCheckSums.Add(x.calculateCheckSum());

            return Utilities.calculateCheckSum<BookmarkDashboardTable>(this, childCheckSums);
        }
    }
}
