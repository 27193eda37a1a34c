/*
 * Supplies the SQL Server script for dbo.DRAREVEL_CONFIGURATION, a key/value table with creation
 * and modification audit columns, and names the CommonConfigTable model type for the schema-update
 * check through the PrepareSqlTables overrides.
 */
using ArgentGSO_DATA.Models;
using ObmeTo.Common;
using System.Collections.Generic;
using System.Linq;

namespace ObmeTo.ADO
{
    /// <summary>
    /// Prepare [DRAREVEL_CONFIGURATION] Table
    /// </summary>
    public class PrepareCommonConfigTable : PrepareSqlTables
    {
        /// <summary>
        /// PrepareCommonConfigTable Constructor
        /// </summary>
        public PrepareCommonConfigTable(string connectionString
        ) : base(connectionString, "dbo", "DRAREVEL_CONFIGURATION") { }

        /// <summary>
        /// Get ObjectName for SchemaUpdate Check
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(CommonConfigTable).Name;
        }

        /// <summary>
        /// Get a script to create CommonConfigTable
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // ROWVERSION uses the timestamp type, which SQL Server fills and changes on every row
            // update, so inserts must not supply it; MD5_CHECKSUM holds 32 characters, the length
            // of a 16-byte MD5 digest written as hex.
            const string t_create = @"
CREATE TABLE [dbo].[DRAREVEL_CONFIGURATION](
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
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [nvarchar](max) NULL,
	[KEY_TYPE] [int] NULL
)
";

            // Unique on KEY_NAME alone, so each configuration key can appear in only one row and a
            // duplicate insert fails.
            const string t_index = @"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[DRAREVEL_CONFIGURATION] ([KEY_NAME] ASC)
";

            // The table must exist before an index on it can be created, so the create script
            // comes first in the array.
            return new List<string>
            {
                t_create,
                t_index
            }.ToArray();
        }
    }
}
