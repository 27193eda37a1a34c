/*
 * Handles dashboard bookmarks. Widgets loaded with a dashboard lose their parent link, and an
 * empty or null widget collection becomes null. The JSON name is the upper-cased bookmark table
 * name plus _DASHBOARD.
 */
using System;
using System.Linq;
using AOF_DATA.Models;

namespace AOFHelper.XferData
{
    public class BookmarkDashboardXferDataJson : BookmarkXferDataJson<BookmarkDashboardTable>
    {
        public override void ResetParentReference(BookmarkTable bookmark)
        {
            // Precondition: bookmark must be a BookmarkDashboardTable; any other type makes the
            // cast yield null.
            var dashboard = bookmark as BookmarkDashboardTable;
            if (dashboard.bookmarkwidgets?.Count() > 0)
            {
                var list = dashboard.bookmarkwidgets.ToList();
                list.ForEach(m => m.parent = null);
                dashboard.bookmarkwidgets = list;
            }
            else
            {
                dashboard.bookmarkwidgets = null;
            }
        }

        public override string GetJsonName()
        {
            return this.GetSqlTableName().ToUpper() + "_DASHBOARD";
        }
    }
}
