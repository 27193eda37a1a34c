/*
 * Defines the SQL Server table for directory-service object audit events and the DDL that creates
 * it, for the PrepareSqlTables base. The constructor forwards the connection string, null and the
 * table name. GetCreationScript returns the CREATE TABLE statement and then a non-unique index on
 * machine and event time, in that required order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvaTia.Common;

namespace SolvaTia.ADO {
    public class PrepareComplianceDSObjectTable : PrepareSqlTables
    {
        public PrepareComplianceDSObjectTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT") { }

        public override string GetSchemaCheckObjectName()
        {
            // Simple name of the model type, with no namespace prefix.
            return typeof(NorveNex.Models.ComplianceDSObjectTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // Apart from UUID and MACHINE_VC256, every column is nullable. The index serves
            // queries that pin MACHINE_VC256 and range over EVENT_TIME_UTC, but not ones that
            // filter on time alone.
            return new List<string> {
@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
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
CREATE INDEX [IX_MACHINE_CA39D699-F34E-4BF0-A6B9-1C0C7CA0A34D] ON [VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"
            }.ToArray();
        }
    }

}
