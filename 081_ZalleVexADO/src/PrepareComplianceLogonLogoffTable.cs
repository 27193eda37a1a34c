/*
 * Defines the logon/logoff audit table for the PrepareSqlTables base. Each row can carry both the
 * event time and a separate logoff time, along with caller, logon type, authentication package and
 * error details. The overrides return the model name and a table-then-index script.
 */
using ZalleVex.Common;
using NorveNex.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ZalleVex.ADO
{
    public class PrepareComplianceLogonLogoffTable : PrepareSqlTables
    {
        public PrepareComplianceLogonLogoffTable(String connectionString)
             : base(connectionString, $"dbo", "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(ComplianceLogonLogoffTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var list = new List<String>();
            // Of the two datetime2(7) columns, only EVENT_TIME_UTC is covered by IX_MACHINE, so
            // filters on LOGOFF_EVENT_TIME_UTC get no help from it. datetime2(7) stores
            // 100-nanosecond units, the same resolution as .NET DateTime ticks. LOGON_STATUS_INT
            // is a number, while the error code columns are text.
            list.Add($@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime2](7) NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [nvarchar](max) NULL,
	[USERNAME_VC256] [nvarchar](256) NULL,
	[CLIENT_MC_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_HOST_NAME_VC256] [nvarchar](256) NULL,
	[USER_SID_VC256] [nvarchar](256) NULL,
	[LOGON_ID_VC256] [nvarchar](256) NULL,
	[DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGON_TYPE_VC256] [nvarchar](256) NULL,
	[LOGON_PROCESS_VC256] [nvarchar](256) NULL,
	[AUTHENTICATION_PACKAGE_VC256] [nvarchar](256) NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[CALLER_LOGON_ID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[SOURCE_PORT_VC256] [nvarchar](256) NULL,
	[ERROR_CODE_VC256] [nvarchar](256) NULL,
	[ERROR_CODE_TEXT_VC256] [nvarchar](256) NULL,
	[LOGON_STATUS_INT] [int] NULL,
	[LOGOFF_EVENT_TIME_UTC] [datetime2](7) NULL
)
");

            // The composite key puts machine before time, so a query by time alone, without a
            // machine, cannot seek on this index.
            list.Add($@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return list.ToArray();
        }
    }
}
