/*
 * Declares the SQL Server schema for a child table of bookmark rows: the constructor passes the
 * table name to PrepareSqlTables, GetSchemaCheckObjectName returns the BookmarkLogViewerOtherTable
 * type name, and GetCreationScript returns three statements in the order of the Add calls.
 */
using System.Collections.Generic;
using AOF_DATA.Models;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PrepareBookmarkLogViewerOtherTable : PrepareSqlTables
    {
        public PrepareBookmarkLogViewerOtherTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER") { }

        public override string GetSchemaCheckObjectName() { return typeof(BookmarkLogViewerOtherTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            list.Add(@"
CREATE TABLE [PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[VALUE] [nvarchar](256) NULL,
	[CONDITION] [int] NOT NULL,
	[MATCH_CASE] [bit] NOT NULL,
	[MATCH_WHOLE_WORDS] [bit] NOT NULL
)
");

            // Needs PELVATRA_FORECASTER_CONSOLE_BOOKMARK to exist already; ON DELETE CASCADE
            // removes these rows when their parent bookmark is deleted.
            list.Add(@"
ALTER TABLE [PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER] ADD CONSTRAINT [FK_AOF_BOOKMARKLOGVIEWEROTHER_BOOKMARK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [PELVATRA_FORECASTER_CONSOLE_BOOKMARK] ([UUID])
ON DELETE CASCADE
");

            // Indexes the foreign key column, which SQL Server does not do on its own.
            list.Add(@"
CREATE INDEX [MOTHER_UUID] ON [PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER] ([MOTHER_UUID] ASC)
");

            return list.ToArray();
        }
    }
}
