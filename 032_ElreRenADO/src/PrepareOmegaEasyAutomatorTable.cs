/*
 * Describes the easy automator table to PrepareSqlTables: the table name through the base
 * constructor, the model class name for the schema check, and two SQL statements that create the
 * table and its index. Besides its scheduling, e-mail and export columns, each row carries create
 * and modify audit columns, a checksum and a server row version.
 */
using System.Collections.Generic;
using TorsaTor.Models;
using ElreRen.Common;

namespace ElreRen.ADO
{
	public class PrepareOmegaEasyAutomatorTable : PrepareSqlTables
	{
		public PrepareOmegaEasyAutomatorTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_EASY_AUTOMATOR") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(OmegaEasyAutomatorTable).Name;
		}
		
		/// <summary>
		/// Returns a new array on each call. The unique index on NAME makes SQL Server reject a
		/// second automator that reuses an existing name.
		/// </summary>
		protected override string[] GetCreationScript()
		{
			// ROWVERSION is a timestamp that the server sets on every insert and update, so
			// inserts leave it out. MD5_CHECKSUM holds 32 characters, which is the hex length of a
			// 16-byte digest.
			return new List<string>
			{		
				@"
CREATE TABLE [VALNEVO_OMEGA_EASY_AUTOMATOR](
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
	[DESCRIPTION] [ntext] NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[ASSIGN_TO] [nvarchar](256) NULL,
	[EXECUTE_TIME] [nvarchar](8) NULL,
	[REPEAT_EVERY] [int] NULL,
	[REPEAT_EVERY_UNIT] [int] NOT NULL,
	[REPEAT_UNTIL] [nvarchar](8) NULL,
	[CALENDAR] [ntext] NULL,
	[EMAIL_TYPE] [int] NOT NULL,
	[IMPORTANCE] [int] NOT NULL,
	[EMAIL_REPORT_TO] [ntext] NULL,
	[EMAIL_REPORT_CC] [ntext] NULL,
	[EMAIL_REPORT_BCC] [ntext] NULL,
	[SUBJECT] [ntext] NULL,
	[MESSAGE] [ntext] NULL,
	[INCLUDE_RUNTIME_MESSAGES] [bit] NOT NULL,
	[SEND_AS_ATTACHMENT] [bit] NOT NULL,
	[UNC_PATH] [nvarchar](512) NULL,
	[EXPORT_FORMAT] [int] NOT NULL,
	[SEND_SINGLE_MESSAGE] [bit] NOT NULL,
	[APPEND_TIMESTAMP] [bit] NOT NULL,
	[USE_PLAIN_TEXT] [bit] NOT NULL,
	[DISABLED] [bit] NOT NULL
)
",
				@"
CREATE UNIQUE INDEX [IX_NAME_586A6C27-A54E-40CC-901A-598810C7E811] ON [VALNEVO_OMEGA_EASY_AUTOMATOR] ([NAME] ASC)
"
			}.ToArray();
		}
	}
}
