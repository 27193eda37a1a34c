/*
 * One extra name/value filter under a log viewer bookmark, tied to its parent through mother_uuid.
 * It has a match condition and case and whole-word flags, and its checksum covers only its own row
 * because it has no children.
 */
using System;
using RalriTor;
using RalriTor.Helper;

namespace AOF_DATA.Models {
    public class BookmarkLogViewerOtherTable {
        public Guid uuid { get; set; }
        public Guid mother_uuid { get; set; }

        public string name { get; set; }

        public string value { get; set; }

        public int condition { get; set; }

        public bool match_case { get; set; }

        public bool match_whole_words { get; set; }

        public virtual BookmarkLogViewerTable parent { get; set; }

        public string calculateCheckSum() {
            return Utilities.calculateCheckSum<BookmarkLogViewerOtherTable>(this);
        }
    }
}
