/*
 * Supplies the group-management audit table to the PrepareSqlTables base. The constructor passes
 * the dbo schema and the table name. The two overrides return the model class name and a
 * two-statement creation script that builds the table and then indexes it.
 */
using ZalleVex.Common;
using NorveNex.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ZalleVex.ADO
{
    public class PrepareComplianceGroupManagementTable : PrepareSqlTables
    {
        public PrepareComplianceGroupManagementTable(String connectionString)
             : base(connectionString, $"dbo", "VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(ComplianceGroupManagementTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var list = new List<String>();
            // UUID and MACHINE_VC256 are the only NOT NULL columns, so every insert must supply
            // both. The three ATTRIBUTES columns are nvarchar(max) and unbounded. Under default
            // SQL Server settings, each _VC256 column rejects text longer than 256 characters with
            // a truncation error.
            list.Add($@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime2](7) NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [nvarchar](max) NULL,
	[GROUP_MGMT_TYPE_VC256] [nvarchar](256) NULL,
	[GROUP_TYPE_VC256] [nvarchar](256) NULL,
	[GROUP_SCOPE_VC256] [nvarchar](256) NULL,
	[PRIVILEGES_VC256] [nvarchar](256) NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[ACCOUNT_SID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[CALLER_LOGON_ID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[SAM_ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[SID_HISTORY_VC256] [nvarchar](256) NULL,
	[LOGON_HOURS_VC256] [nvarchar](256) NULL,
	[MEMBER_NAME_VC256] [nvarchar](256) NULL,
	[MEMBER_SID_VC256] [nvarchar](256) NULL,
	[ATTRIBUTES_TEXT_TX1024] [nvarchar](max) NULL,
	[ATTRIBUTES_NEW_VALUE_TX1024] [nvarchar](max) NULL,
	[ATTRIBUTES_OLD_VALUE_TX1024] [nvarchar](max) NULL
)
");

            // The name IX_MACHINE recurs on the other audit tables without clashing, because SQL
            // Server scopes index names to their own table.
            list.Add($@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return list.ToArray();
        }
    }
}
