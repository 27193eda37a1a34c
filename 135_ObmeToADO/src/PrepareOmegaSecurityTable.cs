/*
 * Supplies the SQL Server script for dbo.VALNEVO_OMEGA_SECURITY, whose rows attach folder, access
 * and GSO values to an object GUID, and names the OmegaSecurityTable model type for the
 * schema-update check.
 */
using ArgentGSO_DATA.Models;
using ObmeTo.Common;
using System.Collections.Generic;
using System.Linq;

namespace ObmeTo.ADO
{
    /// <summary>
    /// Prepare [VALNEVO_OMEGA_SECURITY] Table
    /// </summary>
    public class PrepareOmegaSecurityTable : PrepareSqlTables
    {
        /// <summary>
        /// PrepareOmegaSecurityTable Constructor
        /// </summary>
        public PrepareOmegaSecurityTable(string connectionString
        ) : base(connectionString, "dbo", "VALNEVO_OMEGA_SECURITY") { }

        /// <summary>
        /// Get ObjectName for SchemaUpdate Check
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaSecurityTable).Name;
        }

        /// <summary>
        /// Get a script to create OmegaSecurityTable
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // Only UUID and OBJECT_GUID are required; every other column accepts NULL.
            const string t_create = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_SECURITY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[OBJECT_GUID] [uniqueidentifier] NOT NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[GSO] [nvarchar](256) NULL
)
";

            // Not unique, so one OBJECT_GUID can have several security rows; the index serves
            // lookups by that value.
            const string t_index = @"
CREATE INDEX [IX_OBJECT_GUID] ON [dbo].[VALNEVO_OMEGA_SECURITY] ([OBJECT_GUID] ASC)
";

            return new List<string>
            {
                t_create,
                t_index
            }.ToArray();
        }
    }
}
