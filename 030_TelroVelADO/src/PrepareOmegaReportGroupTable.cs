/*
 * Creates the report group table: a named set with audit and access columns, cover page options, a
 * table-of-contents flag, header, footer, logo layout, file name and timeout. Its UUID is the
 * parent key for the group item table, so this script has to run before that one. A unique index
 * keeps NAME distinct.
 */
namespace TelroVel.ADO {

    public class PrepareOmegaReportGroupTable : Common.PrepareSqlTables {

	    public PrepareOmegaReportGroupTable(string connectionString)
                : base(connectionString, "dbo", "VALNEVO_OMEGA_REPORT_GROUP") {

        }

        public override string GetSchemaCheckObjectName() {
            return typeof(TorsaTor.Models.OmegaReportGroupTable).Name;
        }

		protected override string[] GetCreationScript() {

			// EASY_AUTOMATOR is text of the same length as the automator table's NAME but has no
			// foreign key, so the database does not check it against that table. LOGO_WIDTH_PER
			// and LOGO_HEIGHT_PER are nullable ints with no range check.
			return new System.Collections.Generic.List<string>() {

				@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_REPORT_GROUP](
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
	[USE_COVER_PAGE] [bit] NOT NULL,
	[COVER_RDL] [nvarchar](max) NULL,
	[COVER_CONTENT_TYPE] [int] NOT NULL,
	[COVER_TITLE_1] [nvarchar](max) NULL,
	[COVER_TITLE_2] [nvarchar](max) NULL,
	[COVER_TITLE_3] [nvarchar](max) NULL,
	[COVER_LANDSCAPE] [bit] NOT NULL,
	[COVER_HEADER] [nvarchar](max) NULL,
	[COVER_FOOTER] [nvarchar](max) NULL,
	[USE_TABLE_CONTENT] [bit] NOT NULL,
	[HEADER] [nvarchar](max) NULL,
	[FOOTER] [nvarchar](max) NULL,
	[LOGO_NAME] [nvarchar](256) NULL,
	[LOGO_POSITION] [int] NULL,
	[LOGO_KEEP_RATIO] [bit] NOT NULL,
	[LOGO_WIDTH_PER] [int] NULL,
	[LOGO_HEIGHT_PER] [int] NULL,
	[CUSTOM_FILE_NAME] [nvarchar](256) NULL,
	[TIMEOUT] [int] NULL,
	[EASY_AUTOMATOR] [nvarchar](256) NULL
)
",
@"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_REPORT_GROUP] ([NAME] ASC)
"
			}.ToArray();

		}

	}

}
