/*
 * Defines the main bookmark table that other tables point to by UUID: the constructor hands its
 * name to PrepareSqlTables, GetSchemaCheckObjectName returns the BookmarkTable type name, and
 * GetCreationScript yields a CREATE TABLE followed by a unique index on NAME. The widget and log
 * viewer other tables add foreign keys to this table's UUID with cascading delete, so their
 * scripts can only succeed once this table exists.
 */
using System.Collections.Generic;
using AOF_DATA.Models;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PrepareBookmarkTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name here repeats the literal in the CREATE TABLE and CREATE INDEX scripts
        /// below, so renaming the table means changing all three places.
        /// </summary>
        public PrepareBookmarkTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_CONSOLE_BOOKMARK") { }

        /// <summary>
        /// Returns the simple class name, "BookmarkTable", without its namespace.
        /// </summary>
        public override string GetSchemaCheckObjectName() { return typeof(BookmarkTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            // No column has a DEFAULT, so each NOT NULL column other than ROWVERSION must be
            // supplied on insert or the insert fails. ROWVERSION is a timestamp column that SQL
            // Server fills and changes on every insert and update, and explicit values for it are
            // rejected. MD5_CHECKSUM is sized to 32 characters, the length of an MD5 digest
            // written in hex. Strings longer than their nvarchar length, such as a NAME of 257
            // characters, raise a truncation error rather than being stored.
            list.Add(@"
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
	[ROWVERSION] [timestamp] NOT NULL,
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
");

            // NAME must be unique across bookmarks, so a second insert with an existing NAME
            // fails. Because NAME is NOT NULL, the single NULL that a SQL Server unique index
            // allows never comes into play.
            list.Add(@"
CREATE UNIQUE INDEX [IX_NAME] ON [PELVATRA_FORECASTER_CONSOLE_BOOKMARK] ([NAME] ASC)
");

            // The array keeps the Add order, so the table statement comes before the index that
            // refers to it.
            return list.ToArray();
        }
    }
}
