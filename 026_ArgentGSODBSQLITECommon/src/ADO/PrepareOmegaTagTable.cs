/*
 * Supplies the SQLite creation script for the tag table VALNEVO_OMEGA_TAG. The connection string
 * and table name go to PrepareSqlTables, and GetCreationScript returns the create statements.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareOmegaTagTable : PrepareSqlTables
    {
        public PrepareOmegaTagTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_TAG")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaTagTable).Name;
        }

        /// <summary>
        /// The table comes before its index, which needs it. NAME is unique, so a second tag with
        /// an existing name fails on insert. The three USED_IN_ bits are NOT NULL with no default,
        /// so every insert must supply them.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_TAG](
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
	[USED_IN_NODE] [bit] NOT NULL,
	[USED_IN_PORT] [bit] NOT NULL,
	[USED_IN_RULE] [bit] NOT NULL
)
",
            @"
CREATE UNIQUE INDEX [IX_NAME_A4AF2CF2-DA24-5D5F-9DB5-CEE1AD4E17E9] ON [VALNEVO_OMEGA_TAG] ([NAME] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
