/*
 * Defines the SQL Server table that holds account-management audit events and the DDL that creates
 * it, for the PrepareSqlTables base. The constructor hands the base the connection string, null
 * and the table name. GetSchemaCheckObjectName reports the model class name. GetCreationScript
 * returns two statements: the table first, then a non-unique index on machine and event time,
 * which fails if it runs before the table exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvaTia.Common;

namespace SolvaTia.ADO {
    public class PrepareComplianceAccountManagementTable : PrepareSqlTables
    {
        public PrepareComplianceAccountManagementTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT") { }

        /// <summary>
        /// Yields the simple class name, for example ComplianceAccountManagementTable, not the
        /// namespace-qualified form.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(NorveNex.Models.ComplianceAccountManagementTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // Only UUID and MACHINE_VC256 are NOT NULL, so a row needs just those two values and
            // every other field may be missing. The index leads with MACHINE_VC256 and then
            // EVENT_TIME_UTC. A query for one machine over a time range can seek on it, but a
            // filter on EVENT_TIME_UTC alone cannot use the leading column. The index is not
            // unique, so repeated events are kept.
            return new List<string> {
@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[ACCOUNT_MGMT_TYPE_VC256] [nvarchar](256) NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[ACCOUNT_SID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_NAME_VC256] [nvarchar](256) NULL,
	[CALLER_USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[CALLER_LOGON_ID_VC256] [nvarchar](256) NULL,
	[CALLER_USER_SID_VC256] [nvarchar](256) NULL,
	[CALLER_MACHINE_NAME_VC256] [nvarchar](256) NULL,
	[SAM_ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[SID_HISTORY_VC256] [nvarchar](256) NULL,
	[OLD_ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[LOGON_HOURS_VC256] [nvarchar](256) NULL,
	[USER_PRINCIPAL_NAME_VC256] [nvarchar](256) NULL,
	[DISPLAY_NAME_VC256] [nvarchar](256) NULL,
	[PRIVILEGES_VC256] [nvarchar](256) NULL,
	[HOME_DIRECTORY_TX1024] [ntext] NULL,
	[HOME_DRIVE_VC256] [nvarchar](256) NULL,
	[SCRIPT_PATH_TX1024] [ntext] NULL,
	[PROFILE_PATH_TX1024] [ntext] NULL,
	[PWD_LAST_SET_VC256] [nvarchar](256) NULL,
	[ACCOUNT_EXPIRY_DATE_VC256] [nvarchar](256) NULL,
	[PRIMARY_GROUP_ID_VC256] [nvarchar](256) NULL,
	[ALLOWED_TO_DELEGATE_TO_VC256] [nvarchar](256) NULL,
	[OLD_UAC_VALUE_VC256] [nvarchar](256) NULL,
	[NEW_UAC_VALUE_VC256] [nvarchar](256) NULL,
	[USER_ACCOUNT_CONTROL_VC256] [nvarchar](256) NULL,
	[LOGON_TO_VC256] [nvarchar](256) NULL,
	[USER_PARAMETERS_VC256] [nvarchar](256) NULL
)
",
@"
CREATE INDEX [IX_MACHINE_448A324E-719B-434C-988A-74738D58A135] ON [VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"
            }.ToArray();
        }
    }

}
