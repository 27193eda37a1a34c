/*
 * Sets up the dashboard widget table, whose rows belong to a bookmark through MOTHER_UUID. As in
 * the other Prepare classes, the constructor passes the table name to PrepareSqlTables, and
 * GetSchemaCheckObjectName returns the BookmarkWidgetTable type name. GetCreationScript returns
 * three statements in dependency order: the table, a foreign key to the bookmark table's UUID with
 * cascading delete, and an index on MOTHER_UUID.
 */
using System.Collections.Generic;
using AOF_DATA.Models;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PrepareBookmarkWidgetTable : PrepareSqlTables
    {
        public PrepareBookmarkWidgetTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET") { }

        public override string GetSchemaCheckObjectName() { return typeof(BookmarkWidgetTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // Each widget stores up to ten SQL parameters in fixed NAME/VALUE/TYPE column triples
            // numbered 1 to 10, and an eleventh parameter has no column to go in. Unlike the
            // bookmark table, most bit and int flags here are NOT NULL with no DEFAULT, so an
            // insert must set every one of them, for example INSTANCE_USE_REGEX and RESOLUTION.
            // COL and ROW may be NULL, while RANK, WIDTH and HEIGHT may not.
            list.Add(@"
CREATE TABLE [PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[WIDTH] [int] NOT NULL,
	[HEIGHT] [int] NOT NULL,
	[COL] [int] NULL,
	[ROW] [int] NULL,
	[RANK] [int] NOT NULL,
	[TYPE] [int] NOT NULL,
	[TEXT_COLOR] [nvarchar](256) NULL,
	[BACKGROUND] [nvarchar](256) NULL,
	[TITLE_BACKGROUND] [nvarchar](256) NULL,
	[DRILL_DOWN] [ntext] NULL,
	[USE_SQL] [int] NOT NULL,
	[SQL] [ntext] NULL,
	[IS_SP] [bit] NOT NULL,
	[SQL_PAR_NAME_1] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_1] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_1] [nvarchar](16) NULL,
	[SQL_PAR_NAME_2] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_2] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_2] [nvarchar](16) NULL,
	[SQL_PAR_NAME_3] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_3] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_3] [nvarchar](16) NULL,
	[SQL_PAR_NAME_4] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_4] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_4] [nvarchar](16) NULL,
	[SQL_PAR_NAME_5] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_5] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_5] [nvarchar](16) NULL,
	[SQL_PAR_NAME_6] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_6] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_6] [nvarchar](16) NULL,
	[SQL_PAR_NAME_7] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_7] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_7] [nvarchar](16) NULL,
	[SQL_PAR_NAME_8] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_8] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_8] [nvarchar](16) NULL,
	[SQL_PAR_NAME_9] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_9] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_9] [nvarchar](16) NULL,
	[SQL_PAR_NAME_10] [nvarchar](256) NULL,
	[SQL_PAR_VALUE_10] [nvarchar](256) NULL,
	[SQL_PAR_TYPE_10] [nvarchar](16) NULL,
	[CREDENTIAL] [nvarchar](256) NULL,
	[USE_TRUSTED_CONNECTION] [bit] NOT NULL,
	[VALUE_TYPE] [int] NOT NULL,
	[DB_LOCATION] [int] NOT NULL,
	[DATASTORE] [nvarchar](256) NULL,
	[TAG] [nvarchar](256) NULL,
	[MACHINE] [nvarchar](256) NULL,
	[OBJECT] [nvarchar](256) NULL,
	[COUNTER] [nvarchar](256) NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[INSTANCE_USE_REGEX] [bit] NOT NULL,
	[INSTANCE_EXCLUDE] [bit] NOT NULL,
	[SCALE] [int] NULL,
	[RESOLUTION] [int] NOT NULL,
	[RESOLUTION_UNIT] [int] NOT NULL,
	[COMBINE_SHARDINGS] [bit] NOT NULL,
	[USE_DATA_AVER] [bit] NOT NULL,
	[USE_DATA_MAX] [bit] NOT NULL,
	[USE_DATA_MIN] [bit] NOT NULL,
	[DATA_AUTO_RANGE] [bit] NOT NULL,
	[DATA_RANGE_MAX] [int] NULL,
	[DATA_RANGE_MIN] [int] NULL,
	[SLA_UP_DOWN_TIME] [int] NOT NULL,
	[HIDE_ALL_UP] [bit] NOT NULL,
	[SLA_INSTANCE_ANY] [bit] NOT NULL,
	[SLA_INSTANCE] [nvarchar](256) NULL,
	[SLA_INSTANCE_IF_CONDITION] [int] NULL,
	[SLA_INSTANCE_MATCH_CASE] [bit] NOT NULL,
	[SLA_INSTANCE_MATCH_WHOLE_WORD] [bit] NOT NULL,
	[SLA_METHOD] [nvarchar](256) NULL,
	[GROUP_BY_NODE] [bit] NOT NULL,
	[IGNORE_INTERVAL_LESS_THAN] [int] NOT NULL,
	[SLA_MISSING_DATA] [int] NOT NULL,
	[SERIES_NAME] [int] NOT NULL,
	[TITLE] [nvarchar](256) NULL,
	[SUBTITLE] [ntext] NULL,
	[SPLIT] [nvarchar](16) NULL,
	[VALUE_TITLE] [nvarchar](256) NULL,
	[VALUE_LABEL_ALIGN] [int] NULL,
	[TOP_N] [int] NULL,
	[PERF_ASCENDING] [bit] NOT NULL,
	[INTERPOLATENULLS] [bit] NOT NULL,
	[TZ] [nvarchar](256) NULL,
	[NO_DST] [bit] NOT NULL,
	[DIGITAL_CLOCK] [bit] NOT NULL,
	[DIGITAL_COLOR] [nvarchar](256) NULL,
	[FONT_SIZE] [nvarchar](256) NULL,
	[DIGITAL_FORMAT] [nvarchar](256) NULL,
	[LISTVIEW] [bit] NOT NULL,
	[SUPERCONSOLE] [nvarchar](256) NULL,
	[MAP] [nvarchar](256) NULL,
	[LEGEND] [nvarchar](256) NULL,
	[USE_MARKERS] [bit] NOT NULL,
	[STACKED] [bit] NOT NULL,
	[REGION] [nvarchar](256) NULL,
	[PROVINCE_RESOLUTION] [bit] NOT NULL,
	[ADHOC_TABLE_ID] [nvarchar](256) NULL,
	[ADHOC_DISPLAY_COLUMNS] [ntext] NULL,
	[ADHOC_FILTER] [ntext] NULL,
	[ADHOC_SORT] [ntext] NULL,
	[LAST_X] [int] NULL
)
");

            // Runs after CREATE TABLE and needs PELVATRA_FORECASTER_CONSOLE_BOOKMARK to exist. A
            // widget whose MOTHER_UUID matches no bookmark UUID is rejected, and deleting a
            // bookmark deletes all its widgets.
            list.Add(@"
ALTER TABLE [PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET] ADD CONSTRAINT [FK_AOF_BOOKMARKWIDGET_BOOKMARK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [PELVATRA_FORECASTER_CONSOLE_BOOKMARK] ([UUID])
ON DELETE CASCADE
");

            // SQL Server does not index a foreign key column by itself; this index lets lookups of
            // a bookmark's widgets, including the cascade delete, seek on MOTHER_UUID. Index names
            // are scoped to their table, so reusing MOTHER_UUID as an index name in other tables
            // does not clash.
            list.Add(@"
CREATE INDEX [MOTHER_UUID] ON [PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET] ([MOTHER_UUID] ASC)
");

            // Moving the ALTER TABLE ahead of the CREATE TABLE in this list would make it fail on
            // a missing table.
            return list.ToArray();
        }
    }
}
