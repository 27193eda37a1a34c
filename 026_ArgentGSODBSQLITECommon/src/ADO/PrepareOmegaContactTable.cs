/*
 * Supplies PrepareSqlTables with the VALNEVO_OMEGA_CONTACT table: the table name, the
 * OmegaContactTable model name for the schema check, and the statements that create the table and
 * its name index.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareOmegaContactTable : PrepareSqlTables
    {
        public PrepareOmegaContactTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_CONTACT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaContactTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Only UUID, the two UTC times, MD5_CHECKSUM, NAME and BUNDLED are NOT NULL. None of
            // these has a default, so an insert must supply them all. Every LOCK_ column is
            // nullable, so a row can exist with no lock recorded. FOLDER_PATH allows 512
            // characters where the other text columns allow 256. The unique index allows one
            // contact per NAME and must be created after the table.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_CONTACT](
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
	[NAME] [nvarchar](256) NOT NULL,
	[POINT_OF_CONTACT] [nvarchar](256) NULL,
	[SECURITY_OFFICER] [nvarchar](256) NULL,
	[SYSTEM_OWNER] [nvarchar](256) NULL,
	[EMAIL] [nvarchar](256) NULL,
	[PHONE] [nvarchar](256) NULL,
	[RDP] [nvarchar](256) NULL,
	[SUPPORT_URL] [nvarchar](256) NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL
)
",
            @"
CREATE UNIQUE INDEX [IX_NAME_381E3379-CB05-5298-B662-E26F9494FD7F] ON [VALNEVO_OMEGA_CONTACT] ([NAME] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
