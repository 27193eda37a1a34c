/*
 * Describes the report group table to PrepareSqlTables: the table name through the constructor,
 * the model class name for the schema check, and the creation SQL. VALNEVO_OMEGA_REPORT_GROUP_ITEM
 * references this table with ON DELETE CASCADE. That means this table must exist before the item
 * table, and deleting a group also deletes its items.
 */
using System.Collections.Generic;
using TorsaTor.Models;
using ElreRen.Common;

namespace ElreRen.ADO
{
	public class PrepareOmegaReportGroupTable : PrepareSqlTables
	{
		public PrepareOmegaReportGroupTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_REPORT_GROUP") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(OmegaReportGroupTable).Name;
		}
		
		protected override string[] GetCreationScript()
		{
			// NAME has a unique index, and the server fills ROWVERSION on each insert and update.
			// The cover, logo and USE_TABLE_CONTENT bit flags are NOT NULL with no default, so
			// inserts must set them. EASY_AUTOMATOR is plain text with no foreign key.
			return new List<string>
			{		
				@"
CREATE TABLE [VALNEVO_OMEGA_REPORT_GROUP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[USE_COVER_PAGE] [bit] NOT NULL,
	[COVER_RDL] [ntext] NULL,
	[COVER_CONTENT_TYPE] [int] NOT NULL,
	[COVER_TITLE_1] [ntext] NULL,
	[COVER_TITLE_2] [ntext] NULL,
	[COVER_TITLE_3] [ntext] NULL,
	[COVER_LANDSCAPE] [bit] NOT NULL,
	[COVER_HEADER] [ntext] NULL,
	[COVER_FOOTER] [ntext] NULL,
	[USE_TABLE_CONTENT] [bit] NOT NULL,
	[HEADER] [ntext] NULL,
	[FOOTER] [ntext] NULL,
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
CREATE UNIQUE INDEX [IX_NAME_BC6833AC-460E-472A-8241-1180B6516E86] ON [VALNEVO_OMEGA_REPORT_GROUP] ([NAME] ASC)
"
			}.ToArray();
		}
	}
}
