/*
 * Supplies the SQLite creation script for VALNEVO_OMEGA_SECURITY, the table of OmegaSecurityTable
 * rows; the base receives the connection string and table name.
 */
using ArgentGSO_DB_SQLITE.Common;
using ArgentGSO_DATA.Models;
using System.Collections.Generic;

namespace ArgentGSO_DB_SQLITE.ADO
{
    public class PrepareOmegaSecurityTable : PrepareSqlTables
    {
        public PrepareOmegaSecurityTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_SECURITY")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSecurityTable).Name;
        }

        /// <summary>
        /// Table first, then a non-unique index on OBJECT_GUID, so one object guid may have several
        /// rows and lookups by it use the index.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_SECURITY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[OBJECT_GUID] [uniqueidentifier] NOT NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[GSO] [nvarchar](256) NULL
)
",
            @"
CREATE INDEX [IX_OBJECT_GUID_F749F587-AC29-5254-80E4-0B63DC70CAAB] ON [VALNEVO_OMEGA_SECURITY] ([OBJECT_GUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
