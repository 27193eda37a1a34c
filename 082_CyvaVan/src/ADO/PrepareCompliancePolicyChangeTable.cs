#region using ...
using System.Collections.Generic;
using System.Linq;

using CyvaVan.Common;
using NorveNex.Models;
#endregion // using ...

namespace CyvaVan.ADO
{
    /// <summary> Class to work with SQL database tables </summary>
    public class PrepareCompliancePolicyChangeTable : PrepareSqlTables
    {
        ///<summary>Constructor</summary>
        public PrepareCompliancePolicyChangeTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE") { }

        /// <summary> Returns name of table (or view) to check its existance </summary>
        public override string GetSchemaCheckObjectName() { return typeof(CompliancePolicyChangeTable).Name; }

        /// <summary> Returns array of strings to execute script to generate empty table </summary>
        protected override string[] GetCreationScript() { return new List<string>() {
    @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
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
	[MODIFIED_PROPS_TX1024] [ntext] NULL
)
" ,    @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"}.ToArray();}

    } // public class PrepareCompliancePolicyChangeTable : PrepareSqlTables
} // namespace CyvaVan.ADO
