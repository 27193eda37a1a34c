/*
 * Supplies the SQL Server script for dbo.VALNEVO_OMEGA_LAST_RUN, which records a last run time per
 * name and task, and names the OmegaLastRunTable model type for the schema-update check.
 */
using System.Collections.Generic;
using System.Linq;
using ObmeTo.Common;
using ArgentGSO_DATA.Models;

namespace ObmeTo.ADO
{
    /// <summary>
    /// Prepare [VALNEVO_OMEGA_LAST_RUN] Table
    /// </summary>
    public class PrepareOmegaLastRunTable : PrepareSqlTables
    {
        /// <summary>
        /// PrepareOmegaLastRunTable Constructor
        /// </summary>
        public PrepareOmegaLastRunTable(string connectionString
        ) : base(connectionString, "dbo", "VALNEVO_OMEGA_LAST_RUN") { }

        /// <summary>
        /// Get ObjectName for SchemaUpdate Check
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaLastRunTable).Name;
        }

        /// <summary>
        /// Get a script to create OmegaLastRunTable
        /// </summary>
        protected override string[] GetCreationScript()
        {
            // [USER] needs brackets because USER is a reserved word in T-SQL; LAST_RUNTIME_UTC is
            // NOT NULL with no default, so each insert must set it.
            const string t__create = @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_LAST_RUN](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[TASK] [nvarchar](256) NOT NULL,
	[ENGINE] [nvarchar](max) NULL,
	[USER] [nvarchar](max) NULL,
	[LAST_RUNTIME_UTC] [datetime2](7) NOT NULL,
	[ASSIGN_TO] [nvarchar](256) NULL
)
";

            // One row per NAME and TASK pair: ("A","X") and ("A","Y") can coexist, but a second
            // ("A","X") is rejected.
            const string t__index = @"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_LAST_RUN] ([NAME] ASC, [TASK] ASC)
";

            return new List<string>
            {
                t__create,
                t__index
            }.ToArray();
        }
    }
}
