/*
 * Defines the scheduled-task audit table: account and logon id, task name and content, file and
 * command, trigger, date, time, flags and target user. The constructor passes schema and table
 * name to PrepareSqlTables, and the overrides yield the model class name and the table-then-index
 * script.
 */
using ZalleVex.Common;
using NorveNex.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ZalleVex.ADO
{
    public class PrepareComplianceTaskEventTable : PrepareSqlTables
    {
        public PrepareComplianceTaskEventTable(String connectionString)
             : base(connectionString, $"dbo", "VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(ComplianceTaskEventTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var list = new List<String>();
            // DATE_VC256 and TIME_VC256 are free text, separate from the typed EVENT_TIME_UTC, and
            // only EVENT_TIME_UTC is indexed. FILE_NAME_VC1024 and COMMAND_VC1024 are capped at
            // 1024 characters, while TASK_CONTENT_TX1024 is unbounded nvarchar(max).
            list.Add($@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime2](7) NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [nvarchar](max) NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGON_ID_VC256] [nvarchar](256) NULL,
	[TASK_NAME_VC256] [nvarchar](256) NULL,
	[TASK_CONTENT_TX1024] [nvarchar](max) NULL,
	[FILE_NAME_VC1024] [nvarchar](1024) NULL,
	[COMMAND_VC1024] [nvarchar](1024) NULL,
	[TRIGGER_VC256] [nvarchar](256) NULL,
	[DATE_VC256] [nvarchar](256) NULL,
	[TIME_VC256] [nvarchar](256) NULL,
	[FLAGS_VC256] [nvarchar](256) NULL,
	[TARGET_USER_VC256] [nvarchar](256) NULL
)
");

            // Creating this index before the table would fail, which is why it is added to the
            // list second.
            list.Add($@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return list.ToArray();
        }
    }
}
