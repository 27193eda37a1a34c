/*
 * Supplies the schema for a table of counted audit failure events per machine. It passes the table
 * name to the base class, names the model type for the schema check, and returns the CREATE TABLE
 * and then its index. This table has no create/modify audit columns and no ROWVERSION.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaExcessiveAuditFailureTable : PrepareSqlTables
    {
        public PrepareOmegaExcessiveAuditFailureTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaExcessiveAuditFailureTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // TOTAL, FIRST_EVENT_TIME_UTC and LAST_EVENT_TIME_UTC are NOT NULL, so every row
            // carries a count and both time bounds.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[EVENT_ID] [int] NOT NULL,
	[EVENT_DATE_UTC] [datetime] NOT NULL,
	[EVENT_SOURCE] [nvarchar](256) NULL,
	[EVENT_CATEGORY] [nvarchar](256) NULL,
	[MESSAGE] [ntext] NULL,
	[COMPARE] [ntext] NULL,
	[TOTAL] [int] NOT NULL,
	[FIRST_EVENT_TIME_UTC] [datetime] NOT NULL,
	[LAST_EVENT_TIME_UTC] [datetime] NOT NULL
)
",

            @"
CREATE INDEX [IX_NAME_DB4053AD-14F2-41E5-B0B1-8F243B82B25B] ON [VALNEVO_OMEGA_EXCESSIVE_AUDIT_FAILURE] ([MACHINE] ASC, [EVENT_ID] ASC, [EVENT_DATE_UTC] ASC)
"
            }.ToArray();
            // The index is not unique, so several rows may share machine, event id and date. It
            // helps queries that filter on MACHINE, or on MACHINE and then EVENT_ID.
            return scripts;
        }
    }
}
