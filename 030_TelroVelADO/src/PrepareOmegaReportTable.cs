/*
 * Creates the main report table, parent of the column, node, parameter and performance-counter
 * tables, whose foreign keys point at its UUID. It must therefore be created before them, and
 * deleting a report cascades to all four. Each row holds audit and access columns, data source and
 * SQL connection settings, time range and resolution, chart and SLA options, grouping, sorting and
 * cross-reference filters. The only index is a unique one on NAME.
 */
namespace TelroVel.ADO {

    /// <summary>
    /// RDL, EASY_AUTOMATOR, REPORT_TYPE and COMPLIANCE_REPORT_TYPE have no foreign key, so the
    /// database checks them against no other table. RANGE_TIME_START and RANGE_TIME_END are both
    /// nullable, with no check that start precedes end.
    /// </summary>
    public class PrepareOmegaReportTable : Common.PrepareSqlTables {

	    /// <summary>
	    /// The schema and table name passed here are the ones written into the script, so renaming
	    /// the table means changing both.
	    /// </summary>
	    public PrepareOmegaReportTable(string connectionString)
                : base(connectionString, "dbo", "VALNEVO_OMEGA_REPORT") {

        }

        public override string GetSchemaCheckObjectName() {
            // typeof(...).Name yields just "OmegaReportTable", without its namespace.
            return typeof(TorsaTor.Models.OmegaReportTable).Name;
        }

		/// <summary>
		/// The table has no foreign key of its own, so this script does not need any other table to
		/// exist first.
		/// </summary>
		protected override string[] GetCreationScript() {

			// There are no DEFAULT clauses, so every NOT NULL column but ROWVERSION must be
			// supplied on insert. ROWVERSION is a timestamp that SQL Server generates and updates
			// on each write. [DATABASE] is bracketed because DATABASE is a reserved word, and any
			// query naming that column must bracket it as well.
			return new System.Collections.Generic.List<string>() {

				@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_REPORT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[CREDENTIAL] [nvarchar](256) NULL,
	[IS_SQL_ACCOUNT] [bit] NOT NULL,
	[CUSTOM_FILE_NAME] [nvarchar](256) NULL,
	[REPORT_TYPE] [uniqueidentifier] NOT NULL,
	[RDL] [nvarchar](256) NULL,
	[LANDSCAPE] [bit] NOT NULL,
	[LOGO_NAME] [nvarchar](256) NULL,
	[LOGO_POSITION] [int] NULL,
	[LOGO_KEEP_RATIO] [bit] NOT NULL,
	[LOGO_WIDTH_PER] [int] NULL,
	[LOGO_HEIGHT_PER] [int] NULL,
	[PAST] [int] NOT NULL,
	[PAST_UNIT] [int] NOT NULL,
	[UNTIL_PAST_END] [bit] NOT NULL,
	[RANGE_TIME_START] [datetime2](7) NULL,
	[RANGE_TIME_END] [datetime2](7) NULL,
	[USE_UTC] [bit] NOT NULL,
	[DATABASE] [int] NOT NULL,
	[SQL_SERVER] [nvarchar](256) NULL,
	[SQL_DATABASE] [nvarchar](256) NULL,
	[SQL_LOGON_USER] [nvarchar](256) NULL,
	[SQL_LOGON_PASSWORD] [nvarchar](256) NULL,
	[TRUSTSERVERCERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL,
	[RESOLUTION] [int] NOT NULL,
	[RESOLUTION_UNIT] [int] NOT NULL,
	[DISPLAY_LAST_VALUE] [bit] NOT NULL,
	[COMBINE_SHARDINGS] [bit] NOT NULL,
	[USE_DATA_AVER] [bit] NOT NULL,
	[USE_DATA_MAX] [bit] NOT NULL,
	[USE_DATA_MIN] [bit] NOT NULL,
	[USE_DATA_LAST] [bit] NOT NULL,
	[DATA_AUTO_RANGE] [bit] NOT NULL,
	[DATA_RANGE_MAX] [int] NULL,
	[DATA_RANGE_MIN] [int] NULL,
	[VALUE_TITLE] [nvarchar](256) NULL,
	[CUSTOM_DATE_FORMAT] [nvarchar](256) NULL,
	[CUSTOM_NUMERIC_FORMAT] [nvarchar](256) NULL,
	[SHOW_ONLY_LAST] [bit] NOT NULL,
	[LIST_STYLE] [bit] NOT NULL,
	[QUERY_TIMEOUT] [int] NULL,
	[PERF_TOP_N] [int] NULL,
	[PERF_ASCENDING] [bit] NULL,
	[PERF_TOP_N_METRIC] [int] NULL,
	[MISSING_USE_PREV_VALUE] [bit] NOT NULL,
	[CHARTS_PER_PAGE] [int] NULL,
	[COUNTERS_PER_CHART] [int] NULL,
	[SERIES_NAME] [int] NULL,
	[COMPLIANCE_REPORT_TYPE] [uniqueidentifier] NULL,
	[CUSTOM_SQL_QUERY] [nvarchar](max) NULL,
	[BUILT_IN_SQL] [nvarchar](256) NULL,
	[SLA_INSTANCE_ANY] [bit] NOT NULL,
	[SLA_INSTANCE] [nvarchar](256) NULL,
	[SLA_INSTANCE_IF_CONDITION] [int] NULL,
	[SLA_INSTANCE_MATCH_CASE] [bit] NOT NULL,
	[SLA_INSTANCE_MATCH_WHOLE_WORD] [bit] NOT NULL,
	[SLA_METHOD] [nvarchar](256) NULL,
	[SLA_EXCLUDE_DETAIL] [bit] NOT NULL,
	[SLA_DETAIL_FIRST] [bit] NOT NULL,
	[SLA_IGNORE_INTERVAL] [int] NULL,
	[SLA_MISSING_DATA] [int] NOT NULL,
	[PERF_TAG] [nvarchar](256) NULL,
	[DATA_STORE] [nvarchar](256) NULL,
	[SQL_QUERY_TYPE] [int] NOT NULL,
	[REPOSITORY] [nvarchar](max) NULL,
	[PS] [nvarchar](max) NULL,
	[RS_FILTER_TYPE] [int] NULL,
	[RS_FILTER] [nvarchar](max) NULL,
	[XREF_TYPE] [int] NOT NULL,
	[TOOLSETS] [nvarchar](max) NULL,
	[EASY_AUTOMATOR] [nvarchar](256) NULL,
	[TITLE] [nvarchar](max) NULL,
	[HEADER] [nvarchar](max) NULL,
	[FOOTER] [nvarchar](max) NULL,
	[TIMEOUT] [int] NULL,
	[MAX_RECORD_COUNT] [int] NULL,
	[EXTRAPOLATION] [int] NULL,
	[REGRESSION] [int] NULL,
	[USE_ALIAS] [bit] NOT NULL,
	[GROUP_COLUMN] [nvarchar](256) NULL,
	[GROUP_COLUMN_DESCENDING] [bit] NOT NULL,
	[GROUP_PAGE_BREAK] [bit] NOT NULL,
	[SORT_COLUMN] [nvarchar](256) NULL,
	[SORT_COLUMN_DESCENDING] [bit] NOT NULL,
	[SHOW_ONLY_ROWS] [int] NULL,
	[XREF_COLUMN] [int] NULL,
	[XREF_CONDITION] [int] NULL,
	[XREF_VALUE] [nvarchar](256) NULL,
	[XREF_MATCH_CASE] [bit] NOT NULL,
	[XREF_MATCH_WHOLE_WORD] [bit] NOT NULL,
	[SPARKLINE] [bit] NOT NULL,
	[SPARKLINE_TIME_LABEL] [bit] NOT NULL,
	[MG_AGGREGATE] [bit] NOT NULL,
	[MG_AGGREGATE_TIME] [int] NULL,
	[MG_AGGREGATE_DETAIL] [bit] NOT NULL,
	[MG_AGGREGATE_GROUP_NODE] [bit] NOT NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_REPORT] ([NAME] ASC)
"
			}.ToArray();

		}

	}

}
