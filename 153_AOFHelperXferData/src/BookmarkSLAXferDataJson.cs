/*
 * Handles SLA bookmarks, whose parent reset does nothing; the JSON name is the upper-cased
 * bookmark table name followed by _SLA.
 */
using AOF_DATA.Models;

namespace AOFHelper.XferData
{
    public class BookmarkSLAXferDataJson : BookmarkXferDataJson<BookmarkSLATable>
    {
        public override void ResetParentReference(BookmarkTable bookmark)
        {
            return;
        }

        public override string GetJsonName()
        {
            return this.GetSqlTableName().ToUpper() + "_SLA";
        }
    }
}
