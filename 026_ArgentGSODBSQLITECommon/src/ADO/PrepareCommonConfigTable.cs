/*
 * Supplies PrepareSqlTables with the DRAREVEL_CONFIGURATION key/value table: the table name, the
 * CommonConfigTable model name for the schema check, and its creation statements.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareCommonConfigTable : PrepareSqlTables
    {
        public PrepareCommonConfigTable(string connectionString) : base(connectionString, null, "DRAREVEL_CONFIGURATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(CommonConfigTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // KEY_NAME is uniquely indexed, so each key has at most one row, while KEY_VALUE and
            // KEY_TYPE may be null. MD5_CHECKSUM is required and sized for the 32 hex characters
            // of an MD5 digest. The index statement must follow CREATE TABLE.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [DRAREVEL_CONFIGURATION](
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
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL,
	[KEY_TYPE] [int] NULL
)
",
            @"
CREATE UNIQUE INDEX [IX_NAME_D1505F26-E748-586E-AFCD-B1870130AB7A] ON [DRAREVEL_CONFIGURATION] ([KEY_NAME] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
