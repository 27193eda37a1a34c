/*
 * Supplies PrepareSqlTables with the VALNEVO_OMEGA_GSO table: the table name, the OmegaGSOTable
 * model name for the schema check, and its creation statements.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareOmegaGSOTable : PrepareSqlTables
    {
        public PrepareOmegaGSOTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_GSO")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaGSOTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // DENIED, READ_ONLY and READ_WRITE are unbounded ntext and nullable, so an entry can
            // leave any of them unset. NAME is required and uniquely indexed, giving one row per
            // name. MD5_CHECKSUM must be filled on every insert. The index statement comes second
            // because it names the table.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_GSO](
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
	[DENIED] [ntext] NULL,
	[READ_ONLY] [ntext] NULL,
	[READ_WRITE] [ntext] NULL
)
",
            @"
CREATE UNIQUE INDEX [IX_NAME_121679F6-73D8-50DC-9ED2-C73209DAB11A] ON [VALNEVO_OMEGA_GSO] ([NAME] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
