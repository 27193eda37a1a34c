/*
 * Builds the creation DDL for the computer management audit table for the PrepareSqlTables base.
 * It shares most columns with the account management table and adds DNS_HOST_NAME_VC256 and
 * SERVICE_PRINCIPAL_NAME_VC256. GetCreationScript returns the CREATE TABLE first and the index
 * second, since the index needs the table.
 */
using ZalleVex.Common;
using System.Collections.Generic;

namespace ZalleVex.ADO
{
    public class PrepareComplianceComputerManagementTable : PrepareSqlTables
    {
        /// <summary>
        /// The name given here and the literal name in the script must stay identical.
        /// </summary>
        public PrepareComplianceComputerManagementTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "ComplianceComputerManagementTable"; renaming the model class changes this
            // value.
            return typeof(NorveNex.Models.ComplianceComputerManagementTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Only UUID and MACHINE_VC256 are required on insert. The index is not unique, so a
            // machine may have many events. Because it is keyed on machine, then event time, it
            // serves queries filtered by machine, optionally narrowed by time. Rows with a NULL
            // EVENT_TIME_UTC are still indexed and sort first within their machine.
            return new List<string> {
@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime2](7) NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [nvarchar](max) NULL,
	[COMP_MGMT_TYPE_VC256] [nvarchar](256) NULL,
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
	[HOME_DIRECTORY_TX1024] [nvarchar](max) NULL,
	[HOME_DRIVE_VC256] [nvarchar](256) NULL,
	[SCRIPT_PATH_TX1024] [nvarchar](max) NULL,
	[PROFILE_PATH_TX1024] [nvarchar](max) NULL,
	[PWD_LAST_SET_VC256] [nvarchar](256) NULL,
	[ACCOUNT_EXPIRY_DATE_VC256] [nvarchar](256) NULL,
	[PRIMARY_GROUP_ID_VC256] [nvarchar](256) NULL,
	[ALLOWED_TO_DELEGATE_TO_VC256] [nvarchar](256) NULL,
	[OLD_UAC_VALUE_VC256] [nvarchar](256) NULL,
	[NEW_UAC_VALUE_VC256] [nvarchar](256) NULL,
	[USER_ACCOUNT_CONTROL_VC256] [nvarchar](256) NULL,
	[LOGON_TO_VC256] [nvarchar](256) NULL,
	[USER_PARAMETERS_VC256] [nvarchar](256) NULL,
	[DNS_HOST_NAME_VC256] [nvarchar](256) NULL,
	[SERVICE_PRINCIPAL_NAME_VC256] [nvarchar](256) NULL
)
",
@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
",
            }.ToArray();
        }
    }
}
