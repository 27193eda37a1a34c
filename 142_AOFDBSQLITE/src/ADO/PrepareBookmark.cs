/*
 * Supplies the SQL that creates the bookmark table and two child tables linked to it through
 * MOTHER_UUID. Each class passes its connection string and table name to the PrepareSqlTables
 * base, and reports a model type name for the schema check. Each also returns two statements in
 * run order: CREATE TABLE, then an index on that table. Both child tables declare a foreign key to
 * the bookmark table's UUID with ON DELETE CASCADE. When foreign keys are enforced, a child row
 * needs an existing bookmark and goes away with it.
 */
using System.Linq;
using System.Security.Principal;
using System.Collections.Generic;

using AOF_DB_SQLITE.Common;
using AOF_DATA;
using AOF_DATA.Models;

namespace AOF_DB_SQLITE.ADO
{
    /// <summary>
    /// Describes one wide bookmark row: creation and modification audit columns, lock columns, a
    /// checksum and row version, then settings columns grouped by prefix such as PERF_, SLA_ and
    /// EVENT_.
    /// </summary>
    public class PrepareBookmarkTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name handed to the base must match the name written in both SQL strings below,
        /// so a rename has to change all three places together.
        /// </summary>
        public PrepareBookmarkTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_CONSOLE_BOOKMARK")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the simple type name "BookmarkTable" without its namespace,
            // so renaming the model type changes this value.
            return typeof(BookmarkTable).Name;
        }

        /// <summary>
        /// The table statement comes first because the index statement that follows cannot be built
        /// on a table that does not exist yet.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            var result = new List<string>
            {
                SqlCreatePart1,
                SqlCreatePart2
            };

            return result.ToArray();
        }

        #region Create Bookmark Table
        /// <summary>
        /// The only NOT NULL columns are UUID, the create and modify times, MD5_CHECKSUM,
        /// DISCRIMINATOR, NAME, BUNDLED, USE_AS_DEFAULT, USE_DATE_RANGE, PAST, PAST_UNIT,
        /// USE_DATE_UTC and SERIES_NAME. An insert must supply all of them, and every other column
        /// accepts NULL.
        /// </summary>
        string SqlCreatePart1 =
            @"
CREATE TABLE [PELVATRA_FORECASTER_CONSOLE_BOOKMARK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[LOCK_STATUS] [int] NULL,
	[LOCK_COMPONENT] [int] NULL,
	[LOCK_USER_TYPE] [int] NULL,
	[LOCK_USER] [nvarchar](256) NULL,
	[LOCK_DOMAIN] [nvarchar](256) NULL,
	[LOCK_MACHINE] [nvarchar](256) NULL,
	[LOCK_MODULE] [nvarchar](256) NULL,
	[LOCK_PROCESS_ID] [int] NULL,
	[LOCK_THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime] NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL,
	[DISCRIMINATOR] [nvarchar](128) NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[USE_AS_DEFAULT] [bit] NOT NULL,
	[GROUP] [nvarchar](256) NULL,
	[DATASTORE] [nvarchar](256) NULL,
	[USE_DATE_RANGE] [bit] NOT NULL,
	[PAST] [int] NOT NULL,
	[PAST_UNIT] [int] NOT NULL,
	[START_DATETIME] [datetime] NULL,
	[END_DATETIME] [datetime] NULL,
	[USE_DATE_UTC] [bit] NOT NULL,
	[DISPLAY_DATETIME_FORMAT] [nvarchar](256) NULL,
	[SERIES_NAME] [int] NOT NULL,
	[TITLE] [nvarchar](256) NULL,
	[SUBTITLE] [ntext] NULL,
	[COLOR_SCHEME] [nvarchar](256) NULL,
	[REFRESH_INTERVAL] [int] NULL,
	[MACHINE] [nvarchar](256) NULL,
	[PERF_TAG] [nvarchar](256) NULL,
	[OBJECT] [nvarchar](256) NULL,
	[COUNTER] [nvarchar](256) NULL,
	[INSTANCE] [nvarchar](256) NULL,
	[INSTANCE_USE_REGEX] [bit] NULL,
	[INSTANCE_EXCLUDE] [bit] NULL,
	[SCALE] [int] NULL,
	[RESOLUTION] [int] NULL,
	[RESOLUTION_UNIT] [int] NULL,
	[COMBINE_SHARDINGS] [bit] NULL,
	[USE_DATA_AVER] [bit] NULL,
	[USE_DATA_MAX] [bit] NULL,
	[USE_DATA_MIN] [bit] NULL,
	[DATA_AUTO_RANGE] [bit] NULL,
	[DATA_RANGE_MAX] [int] NULL,
	[DATA_RANGE_MIN] [int] NULL,
	[VALUE_TITLE] [nvarchar](256) NULL,
	[PERF_TOP_N] [int] NULL,
	[PERF_ASCENDING] [bit] NULL,
	[INTERPOLATENULLS] [bit] NULL,
	[PERF_EXTRAPOLATE] [int] NULL,
	[PERF_REGRESSION] [int] NULL,
	[SLA_MACHINE] [nvarchar](256) NULL,
	[SLA_TAG] [nvarchar](256) NULL,
	[SLA_INSTANCE_ANY] [bit] NULL,
	[SLA_INSTANCE] [nvarchar](256) NULL,
	[SLA_INSTANCE_IF_CONDITION] [int] NULL,
	[SLA_INSTANCE_MATCH_CASE] [bit] NULL,
	[SLA_INSTANCE_MATCH_WHOLE_WORD] [bit] NULL,
	[SLA_METHOD] [nvarchar](256) NULL,
	[GROUP_BY_NODE] [bit] NULL,
	[IGNORE_INTERVAL_LESS_THAN] [int] NULL,
	[SLA_MISSING_DATA] [int] NULL,
	[SLA_TOP_N] [int] NULL,
	[SLA_ASCENDING] [bit] NULL,
	[DESIGN_WIDTH] [int] NULL,
	[FULLSCREEN] [bit] NULL,
	[LOG_TABLE_NAME] [nvarchar](256) NULL,
	[GRAPH_TYPE] [int] NULL,
	[DATETIME_FORMAT] [int] NULL,
	[LOGVIEW_VALUE_TITLE] [nvarchar](256) NULL,
	[STACKED] [bit] NULL,
	[SELECT_COLUMN_NAMES] [ntext] NULL,
	[GROUP_COLUMN_NAMES] [ntext] NULL,
	[AGGREGATE_COLUMN_NAME] [nvarchar](256) NULL,
	[AGGREGATE_METHOD] [int] NULL,
	[RESULT_LIMIT] [int] NULL,
	[DESCRIPTION_COLUMN_NAME] [nvarchar](256) NULL,
	[LOG_TYPE] [nvarchar](256) NULL,
	[SEVERITY] [ntext] NULL,
	[MACHINES] [ntext] NULL,
	[LOGVIEW_TAG] [nvarchar](256) NULL,
	[EVENT_ID] [ntext] NULL,
	[EVENT_SOURCE] [ntext] NULL,
	[EVENT_SOURCE_CONDITION] [int] NULL,
	[EVENT_SOURCE_MATCH_CASE] [bit] NULL,
	[EVENT_SOURCE_MATCH_WHOLE_WORDS] [bit] NULL,
	[EVENT_USER] [ntext] NULL,
	[EVENT_USER_CONDITION] [int] NULL,
	[EVENT_USER_MATCH_CASE] [bit] NULL,
	[EVENT_USER_MATCH_WHOLE_WORDS] [bit] NULL,
	[EVENT_CATEGORY] [ntext] NULL,
	[EVENT_CATEGORY_CONDITION] [int] NULL,
	[EVENT_CATEGORY_MATCH_CASE] [bit] NULL,
	[EVENT_CATEGORY_MATCH_WHOLE_WORDS] [bit] NULL,
	[EVENT_BODY] [ntext] NULL,
	[EVENT_BODY_CONDITION] [int] NULL,
	[EVENT_BODY_MATCH_CASE] [bit] NULL,
	[EVENT_BODY_MATCH_WHOLE_WORDS] [bit] NULL,
	[OTHER_FILTER] [ntext] NULL,
	[REPOSITORY] [ntext] NULL
)
";

        /// <summary>
        /// The index is unique on NAME, so two bookmarks cannot share a name and the second insert
        /// of an existing name fails.
        /// </summary>
        string SqlCreatePart2 =
            @"
CREATE UNIQUE INDEX [IX_NAME_9E4D4413-CE3F-4092-971C-1F275E85B3A1] ON [PELVATRA_FORECASTER_CONSOLE_BOOKMARK] ([NAME] ASC)
";
        #endregion
    }
};

namespace AOF_DB_SQLITE.ADO
{
    /// <summary>
    /// Holds widget rows, each belonging to one bookmark whose UUID is stored in MOTHER_UUID.
    /// </summary>
    public class PrepareBookmarkWidgetTable : PrepareSqlTables
    {
        /// <summary>
        /// This table name must match the CREATE TABLE and CREATE INDEX text below.
        /// </summary>
        public PrepareBookmarkWidgetTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields the simple name "BookmarkWidgetTable".
            return typeof(BookmarkWidgetTable).Name;
        }

        /// <summary>
        /// Same order rule as the bookmark table: create the table, then index its MOTHER_UUID
        /// column.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            var result = new List<string>
            {
                SqlCreatePart1,
                SqlCreatePart2
            };

            return result.ToArray();
        }

        #region Create Dashboard Bookmark Widget Table
        /// <summary>
        /// SQL_PAR_NAME, SQL_PAR_VALUE and SQL_PAR_TYPE come in ten numbered triples, so one row
        /// holds at most ten SQL parameters. Unlike the bookmark table, many flag columns here are
        /// NOT NULL and need a value on insert. With foreign keys enforced, MOTHER_UUID must match
        /// a bookmark UUID, and deleting that bookmark cascades to its widgets.
        /// </summary>
        string SqlCreatePart1 =
            @"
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
	[LAST_X] [int] NULL,

	CONSTRAINT [FK_AOF_BOOKMARKWIDGET_BOOKMARK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [PELVATRA_FORECASTER_CONSOLE_BOOKMARK] ([UUID])
	ON DELETE CASCADE
)
";

        /// <summary>
        /// The index on MOTHER_UUID is not unique, so many widgets can share one bookmark, and
        /// lookups by owner can use it.
        /// </summary>
        string SqlCreatePart2 =
            @"
CREATE INDEX [MOTHER_UUID_5A223161-2CCE-46BD-AF7F-3D46EC04209C] ON [PELVATRA_FORECASTER_DASHBOARD_BOOKMARK_WIDGET] ([MOTHER_UUID] ASC)
";
        #endregion
    }
};

namespace AOF_DB_SQLITE.ADO
{
    /// <summary>
    /// Rows of name, value, condition and match flags, each attached to one bookmark through
    /// MOTHER_UUID.
    /// </summary>
    public class PrepareBookmarkLogViewerOtherTable : PrepareSqlTables
    {
        public PrepareBookmarkLogViewerOtherTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(BookmarkLogViewerOtherTable).Name;
        }

        /// <summary>
        /// The trailing comma after the second element is allowed by C# and adds no extra entry, so
        /// the array still holds two statements.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            var result = new List<string>
            {
                SqlCreatePart1,
                SqlCreatePart2,
            };

            return result.ToArray();
        }

        #region Create Log Viewer (Other) Table
        /// <summary>
        /// NAME, CONDITION and both match flags are NOT NULL, while VALUE may be NULL. As with
        /// widgets, these rows are removed along with their bookmark via ON DELETE CASCADE when
        /// foreign keys are enforced.
        /// </summary>
        string SqlCreatePart1 =
            @"
CREATE TABLE [PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[VALUE] [nvarchar](256) NULL,
	[CONDITION] [int] NOT NULL,
	[MATCH_CASE] [bit] NOT NULL,
	[MATCH_WHOLE_WORDS] [bit] NOT NULL,

	CONSTRAINT [FK_AOF_BOOKMARKLOGVIEWEROTHER_BOOKMARK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [PELVATRA_FORECASTER_CONSOLE_BOOKMARK] ([UUID])
	ON DELETE CASCADE
)
";

        /// <summary>
        /// A non-unique index on MOTHER_UUID, so several rows may belong to the same bookmark.
        /// </summary>
        string SqlCreatePart2 =
            @"
CREATE INDEX [MOTHER_UUID_0B57F975-48F7-40A4-8408-C373DC4601A7] ON [PELVATRA_FORECASTER_LOG_VIEWER_BOOKMARK_OTHER] ([MOTHER_UUID] ASC)
";
        #endregion
    }
};
