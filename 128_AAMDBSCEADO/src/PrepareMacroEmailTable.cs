/*
 * Provides the base PrepareSqlTables with the macro e-mail table's name, schema-check name and
 * DDL. Beyond the create, modify and lock columns it shares with the other macro tables, it stores
 * a SQL target (server, database, logon and connection flags) plus script and query text.
 * VALNEVO_AAM_MACRO_EMAIL_ITEM refers to its UUID, so this table must be created before that
 * table's foreign key.
 */
using System.Collections.Generic;
using System.Linq;

using System.Data.SqlClient;
using System.Data.SqlTypes;

using AAM_DB_SCE.Common;

using AAM_DATA.Models;

namespace AAM_DB_SCE.ADO
{
    public class PrepareMacroEmailTable : Common.PrepareSqlTables
    {
        public PrepareMacroEmailTable(string connectionString)
            : base(connectionString, null, "VALNEVO_AAM_MACRO_EMAIL")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "MacroEmailTable" rather than the SQL table name.
            return typeof(MacroEmailTable).Name;
        }

        protected override string[] GetCreationScript()
        {

            // USE_AS_STORED_PROCEDURE, TRUSTSERVERCERTIFICATE and ENCRYPT are NOT NULL bits, so
            // every insert must set them. ROWVERSION is server-generated, and IX_NAME rejects a
            // duplicate NAME.
            return new List<string>{@"
CREATE TABLE [VALNEVO_AAM_MACRO_EMAIL](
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
	[NAME] [nvarchar](256) NOT NULL,
	[OPTION] [int] NOT NULL,
	[PS] [ntext] NULL,
	[SQL_QUERY] [ntext] NULL,
	[USE_AS_STORED_PROCEDURE] [bit] NOT NULL,
	[SQL_SERVER] [nvarchar](256) NULL,
	[SQL_DATABASE] [nvarchar](256) NULL,
	[SQL_LOGON] [nvarchar](256) NULL,
	[SQL_PASSWORD] [nvarchar](256) NULL,
	[TRUSTSERVERCERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
",@"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_AAM_MACRO_EMAIL] ([NAME] ASC)
"}.ToArray();
        }
    }
}
