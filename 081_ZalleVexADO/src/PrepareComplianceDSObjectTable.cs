/*
 * Builds the creation DDL for the DS object audit table for the PrepareSqlTables base.
 * GetCreationScript returns the CREATE TABLE before the index, which refers to it.
 */
using ZalleVex.Common;
using System.Collections.Generic;

namespace ZalleVex.ADO
{
    public class PrepareComplianceDSObjectTable : PrepareSqlTables
    {
        /// <summary>
        /// The schema and table name must match the literals in the script.
        /// </summary>
        public PrepareComplianceDSObjectTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "ComplianceDSObjectTable", the class name without its namespace.
            return typeof(NorveNex.Models.ComplianceDSObjectTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Besides UUID, only MACHINE_VC256 is NOT NULL. The composite index on machine, then
            // event time, supports filtering by machine and by a time range within one machine. It
            // does not help queries on event time alone. It is not unique, so repeated events are
            // allowed.
            return new List<string> {
@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime2](7) NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [nvarchar](max) NULL,
	[DS_MGMT_TYPE_VC256] [nvarchar](256) NULL,
	[USER_SID_VC256] [nvarchar](256) NULL,
	[USER_NAME_VC256] [nvarchar](256) NULL,
	[USER_DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGON_ID_VC256] [nvarchar](256) NULL,
	[DS_NAME_VC256] [nvarchar](256) NULL,
	[DS_TYPE_VC256] [nvarchar](256) NULL,
	[OBJECT_DN_VC256] [nvarchar](256) NULL,
	[OBJECT_OLD_DN_VC256] [nvarchar](256) NULL,
	[OBJECT_GUID_VC256] [nvarchar](256) NULL,
	[OBJECT_CLASS_VC256] [nvarchar](256) NULL,
	[ATTRIB_LDAP_DISPLAY_VC256] [nvarchar](256) NULL,
	[ATTRIB_SYNTAX_OID_VC256] [nvarchar](256) NULL,
	[ATTRIB_VALUE_VC256] [nvarchar](256) NULL,
	[OPERATION_TYPE_VC256] [nvarchar](256) NULL,
	[CORRELATION_ID_VC256] [nvarchar](256) NULL,
	[APP_CORRELATION_ID_VC256] [nvarchar](256) NULL,
	[TREE_DELETE_VC256] [nvarchar](256) NULL
)
",
@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
",
            }.ToArray();
        }
    }
}
