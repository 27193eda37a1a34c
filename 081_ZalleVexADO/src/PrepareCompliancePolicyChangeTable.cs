/*
 * Defines the policy-change audit table, which records the caller plus domain password and lockout
 * policy values and a free-text list of modified properties. Schema and table name go to
 * PrepareSqlTables through the constructor, and the overrides supply the model class name and the
 * creation statements.
 */
using ZalleVex.Common;
using NorveNex.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ZalleVex.ADO
{
    public class PrepareCompliancePolicyChangeTable : PrepareSqlTables
    {
        public PrepareCompliancePolicyChangeTable(String connectionString)
             : base(connectionString, $"dbo", "VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            return typeof(CompliancePolicyChangeTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var list = new List<String>();
            // Policy figures such as LOCKOUT_THRESHOLD and MIN_PASSWORD_LENGTH are stored as
            // nvarchar(256), not int. Numeric comparisons therefore need a cast, and plain
            // ordering is lexical, so "12" sorts before "8". MODIFIED_PROPS_TX1024 is unbounded
            // nvarchar(max).
            list.Add($@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime2](7) NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [nvarchar](max) NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[CALLER_LOGON_ID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[PRIVILEGES_VC256] [nvarchar](256) NULL,
	[MIN_PASSWORD_AGE_VC256] [nvarchar](256) NULL,
	[MAX_PASSWORD_AGE_VC256] [nvarchar](256) NULL,
	[FORCE_LOGOFF_VC256] [nvarchar](256) NULL,
	[LOCKOUT_THRESHOLD_VC256] [nvarchar](256) NULL,
	[LOCKOUT_OBSERV_WINDOW_VC256] [nvarchar](256) NULL,
	[LOCKOUT_DURATION_VC256] [nvarchar](256) NULL,
	[PASSWORD_PROP_VC256] [nvarchar](256) NULL,
	[MIN_PASSWORD_LENGTH_VC256] [nvarchar](256) NULL,
	[PASSWORD_HIST_LENGTH_VC256] [nvarchar](256) NULL,
	[MACH_ACCOUNT_QUOTA_VC256] [nvarchar](256) NULL,
	[MIXED_DOMAIN_MODE_VC256] [nvarchar](256) NULL,
	[DOMAIN_BEHAV_VERSION_VC256] [nvarchar](256) NULL,
	[OEM_INFO_VC256] [nvarchar](256) NULL,
	[MODIFIED_PROPS_TX1024] [nvarchar](max) NULL
)
");

            // Indexed on machine then event time, so listing one machine's policy changes over a
            // time range can seek rather than scan.
            list.Add($@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return list.ToArray();
        }
    }
}
