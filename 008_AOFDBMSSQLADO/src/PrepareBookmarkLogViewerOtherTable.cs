/*
 * Defines the SQL Server table of bookmark child rows. Each row holds a name, an optional value, a
 * condition code and two match flags, and is tied to a parent row in
 * PELVATRA_FORECASTER_CONSOLE_BOOKMARK through MOTHER_UUID. The constructor passes the connection
 * string, schema and table name to PrepareSqlTables. GetCreationScript returns four statements in
 * a fixed order: create the table, add the foreign key, enable it, then index it.
 */
using System.Collections.Generic;
using AOF_DATA.Models;
using AOF_DB_MSSQL.Common;

namespace AOF_DB_MSSQL.ADO
{
    public class PrepareBookmarkLogViewerOtherTable : PrepareSqlTables
    {
        public PrepareBookmarkLogViewerOtherTable(string connectionString)
            : base(connectionString, "dbo", "PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(BookmarkLogViewerOtherTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var scripts = new List<string>();
            scripts.Add(
@"
CREATE TABLE [dbo].[PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[VALUE] [nvarchar](256) NULL,
	[CONDITION] [int] NOT NULL,
	[MATCH_CASE] [bit] NOT NULL,
	[MATCH_WHOLE_WORDS] [bit] NOT NULL
)
");
            // The parent bookmark table must already exist when this statement runs. ON DELETE
            // CASCADE removes these rows together with their bookmark.
            scripts.Add(
@"
ALTER TABLE [dbo].[PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER] WITH CHECK ADD CONSTRAINT [FK_AOF_BOOKMARKLOGVIEWEROTHER_BOOKMARK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[PELVATRA_FORECASTER_CONSOLE_BOOKMARK] ([UUID])
ON DELETE CASCADE
"
);
            scripts.Add(
@"
ALTER TABLE [dbo].[PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER] CHECK CONSTRAINT [FK_AOF_BOOKMARKLOGVIEWEROTHER_BOOKMARK_MOTHER_UUID]
"
);
            // SQL Server scopes index names to their table, so [MOTHER_UUID] can also be used on
            // the other child tables.
            scripts.Add(
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER] ([MOTHER_UUID] ASC)
"
);
            return scripts.ToArray();
        }
    }
}
