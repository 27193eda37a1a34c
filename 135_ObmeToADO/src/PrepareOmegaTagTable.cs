/*
 * Supplies the SQL Server script for dbo.VALNEVO_OMEGA_TAG, a named tag with audit columns and
 * three usage flags, and names the OmegaTagTable model type for the schema-update check through
 * the PrepareSqlTables overrides.
 */
using ArgentGSO_DATA.Models;
using ObmeTo.Common;
using System.Collections.Generic;
using System.Linq;

namespace ObmeTo.ADO
{
    /// <summary>
    /// Prepare [VALNEVO_OMEGA_TAG] Table
    /// </summary>
    public class PrepareOmegaTagTable : PrepareSqlTables
    {
        /// <summary>
        /// PrepareOmegaTagTable Constructor
        /// </summary>
        public PrepareOmegaTagTable(string connectionString
        ) : base(connectionString, "dbo", "VALNEVO_OMEGA_TAG") { }

        /// <summary>
        /// Get ObjectName for SchemaUpdate Check
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaTagTable).Name;
        }

        /// <summary>
        /// Get a script to create OmegaTagTable
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // USED_IN_NODE, USED_IN_PORT and USED_IN_RULE are bit NOT NULL with no default, so
            // each insert must give all three flags; ROWVERSION is filled by SQL Server and must
            // be left out of inserts.
            const string t_create = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_TAG](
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
	[USED_IN_NODE] [bit] NOT NULL,
	[USED_IN_PORT] [bit] NOT NULL,
	[USED_IN_RULE] [bit] NOT NULL
)
";

            // Unique on NAME, so a tag name can exist once; inserting it again fails.
            const string t_index = @"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_TAG] ([NAME] ASC)
";

            // The create script is listed first because the index needs the table to exist.
            return new List<string>
            {
                t_create,
                t_index
            }.ToArray();
        }
    }
}
