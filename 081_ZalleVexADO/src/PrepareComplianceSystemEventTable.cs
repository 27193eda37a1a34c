/*
 * Builds the smallest audit table: the eight columns shared with the other audit tables plus a
 * single SYSTEM_EVENT_TYPE_VC256 column. The constructor passes the table name to
 * PrepareSqlTables, and the overrides give the model name and ordered DDL.
 */
using ZalleVex.Common;
using NorveNex.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ZalleVex.ADO
{
    public class PrepareComplianceSystemEventTable : PrepareSqlTables
    {
        public PrepareComplianceSystemEventTable(String connectionString)
             : base(connectionString, $"dbo", "VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(ComplianceSystemEventTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var list = new List<String>();
            // As in every table here, only UUID and MACHINE_VC256 are NOT NULL;
            // SYSTEM_EVENT_TYPE_VC256 may be left empty.
            list.Add($@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime2](7) NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [nvarchar](max) NULL,
	[SYSTEM_EVENT_TYPE_VC256] [nvarchar](256) NULL
)
");

            // Runs second, after the table exists.
            list.Add($@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return list.ToArray();
        }
    }
}
