/*
 * Supplies the SQL Server script for dbo.VALNEVO_OMEGA_GSO, a named record with audit columns and
 * three access-list columns, and names the OmegaGSOTable model type for the schema-update check
 * through the PrepareSqlTables overrides.
 */
using ArgentGSO_DATA.Models;
using ObmeTo.Common;
using System.Collections.Generic;
using System.Linq;

namespace ObmeTo.ADO
{
    /// <summary>
    /// Prepare [VALNEVO_OMEGA_GSO] Table
    /// </summary>
    public class PrepareOmegaGSOTable : PrepareSqlTables
    {
        /// <summary>
        /// PrepareOmegaGSOTable Constructor
        /// </summary>
        public PrepareOmegaGSOTable(string connectionString
        ) : base(connectionString, "dbo", "VALNEVO_OMEGA_GSO") { }

        /// <summary>
        /// Get ObjectName for SchemaUpdate Check
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            // Returns the model class name, not the SQL table name, so the two can differ without
            // affecting each other.
            return typeof(OmegaGSOTable).Name;
        }

        /// <summary>
        /// Get a script to create OmegaGSOTable
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // DENIED, READ_ONLY and READ_WRITE are nvarchar(max), so their text has no
            // 256-character cap, but columns of that type cannot be key columns of an index.
            const string t_create = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_GSO](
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
	[DESCRIPTION] [nvarchar](max) NULL,
	[DENIED] [nvarchar](max) NULL,
	[READ_ONLY] [nvarchar](max) NULL,
	[READ_WRITE] [nvarchar](max) NULL
)
";

            // Unique on NAME, so inserting a second row with an existing name fails.
            const string t_index = @"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_GSO] ([NAME] ASC)
";

            return new List<string>
            {
                t_create,
                t_index
            }.ToArray();
        }
    }
}
