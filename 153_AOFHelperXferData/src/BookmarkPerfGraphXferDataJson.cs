/*
 * Handles PerfGraph bookmarks, whose parent reset does nothing; the JSON name is the upper-cased
 * bookmark table name followed by _PERFGRAPH.
 */
using AOF_DATA.Models;

namespace AOFHelper.XferData
{
    public class BookmarkPerfGraphXferDataJson : BookmarkXferDataJson<BookmarkPerfGraphTable>
    {
        public override void ResetParentReference(BookmarkTable bookmark)
        {
            return;
        }

        public override string GetJsonName()
        {
            return this.GetSqlTableName().ToUpper() + "_PERFGRAPH";
        }
    }
}
