/*
 * Gives the base preparation class the audit table's schema and name, the name used for its schema
 * check, and a two-statement creation script: the table, then a non-unique index on NAME.
 */
using ArgentGSO_DATA.Models;
using ObmeTo.Common;
using System.Collections.Generic;


namespace ObmeTo.ADO
{
    public class PrepareOmegaAuditTable : PrepareSqlTables
    {
        /// <summary>
        /// Only the connection string varies; schema and table name are fixed.
        /// </summary>
        public PrepareOmegaAuditTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_OMEGA_AUDIT")
        {
        }
        /// <summary>
        /// Returns the audit model's type name, so renaming that class changes this value.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaAuditTable).Name;
        }
        /// <summary>
        /// Table creation comes first in the array, so the index statement follows it when the
        /// statements run in order.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
            @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_AUDIT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[OBJECTNAME] [nvarchar](256) NULL,
	[BATCH_UUID] [uniqueidentifier] NOT NULL,
	[USER] [nvarchar](256) NULL,
	[WORKSTATION] [nvarchar](256) NULL,
	[EVENT_TIME_UTC] [datetime2](7) NOT NULL,
	[OPERATION] [nvarchar](256) NOT NULL,
	[PRIMARY_KEY] [uniqueidentifier] NOT NULL,
	[VALUES] [nvarchar](max) NULL
)
",
            @"
CREATE INDEX [IX_AUDIT_NAME] ON [dbo].[VALNEVO_OMEGA_AUDIT] ([NAME] ASC)
"
            }.ToArray();
        }


    }
}
