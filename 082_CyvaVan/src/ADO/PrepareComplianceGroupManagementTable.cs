#region using ...
using System.Collections.Generic;
using System.Linq;

using CyvaVan.Common;
using NorveNex.Models;
#endregion // using ...

namespace CyvaVan.ADO
{
    /// <summary> Class to work with SQL database tables </summary>
    public class PrepareComplianceGroupManagementTable : PrepareSqlTables
    {
        ///<summary>Constructor</summary>
        public PrepareComplianceGroupManagementTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT") { }

        /// <summary> Returns name of table (or view) to check its existance </summary>
        public override string GetSchemaCheckObjectName() { return typeof(ComplianceGroupManagementTable).Name; }

        /// <summary> Returns array of strings to execute script to generate empty table </summary>
        protected override string[] GetCreationScript() { return new List<string>() {
    @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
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
	[ATTRIBUTES_TEXT_TX1024] [ntext] NULL,
	[ATTRIBUTES_NEW_VALUE_TX1024] [ntext] NULL,
	[ATTRIBUTES_OLD_VALUE_TX1024] [ntext] NULL
)
" ,    @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"}.ToArray();}

    } // public class PrepareComplianceGroupManagementTable : PrepareSqlTables
} // namespace CyvaVan.ADO
