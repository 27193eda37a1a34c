/*
 * Supplies the schema for a key/value configuration table. It passes the table name to the base
 * class, names the OmegaConfigTable model for the schema check, and returns the CREATE TABLE
 * followed by its index. KEY_VALUE is ntext, so values are not held to the 256-character width of
 * the other text columns.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaConfigTable : PrepareSqlTables
    {
        public PrepareOmegaConfigTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_CONFIGURATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "OmegaConfigTable", the type's name without its namespace.
            return typeof(OmegaConfigTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_CONFIGURATION](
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
CREATE UNIQUE INDEX [IX_NAME_276E51AE-8542-4DE2-B7FE-4F426BA09FC5] ON [VALNEVO_OMEGA_CONFIGURATION] ([KEY_NAME] ASC)
"
            }.ToArray();
            // The unique index on KEY_NAME keeps one row per key name, and a second insert of the
            // same name is rejected.
            return scripts;
        }
    }
}
