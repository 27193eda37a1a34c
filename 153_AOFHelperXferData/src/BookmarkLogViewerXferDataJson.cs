/*
 * Handles log-viewer bookmarks. Each item in bookmarklogviewerothers loses its parent link, and an
 * empty or null collection is set to null. The JSON name is the upper-cased bookmark table name
 * plus _LOGVIEWER.
 */
using System;
using System.Linq;
using AOF_DATA.Models;

namespace AOFHelper.XferData
{
    public class BookmarkLogViewerXferDataJson : BookmarkXferDataJson<BookmarkLogViewerTable>
    {
        public override void ResetParentReference(BookmarkTable bookmark)
        {
            // Precondition: bookmark must be a BookmarkLogViewerTable; any other type makes the
            // cast yield null.
            var logViewer = bookmark as BookmarkLogViewerTable;
            if (logViewer.bookmarklogviewerothers?.Count() > 0)
            {
                var list = logViewer.bookmarklogviewerothers.ToList();
                list.ForEach(m => m.parent = null);
                logViewer.bookmarklogviewerothers = list;
            }
            else
            {
                logViewer.bookmarklogviewerothers = null;
            }
        }

        public override string GetJsonName()
        {
            return this.GetSqlTableName().ToUpper() + "_LOGVIEWER";
        }
    }
}
