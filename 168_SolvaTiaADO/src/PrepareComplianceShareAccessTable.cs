/*
 * Defines the SQL Server table for share-access audit events and the DDL that creates it, for the
 * PrepareSqlTables base. The constructor forwards the connection string, null and the table name.
 * GetCreationScript returns the table statement and then a non-unique index on machine and event
 * time; the index cannot run before the table exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvaTia.Common;

namespace SolvaTia.ADO {
    public class PrepareComplianceShareAccessTable : PrepareSqlTables
    {
        public PrepareComplianceShareAccessTable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS") { }

        public override string GetSchemaCheckObjectName()
        {
            // Yields the simple class name, without its namespace.
            return typeof(NorveNex.Models.ComplianceShareAccessTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // Only UUID and MACHINE_VC256 must be present. SOURCE_PORT_INT is an int rather than
            // text. The composite index supports a machine filter narrowed by a time range, and it
            // allows duplicate pairs.
            return new List<string> {
@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[USER_NAME_VC256] [nvarchar](256) NULL,
	[DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGIN_ID_VC256] [nvarchar](256) NULL,
	[OPERATION_TYPE_VC256] [nvarchar](256) NULL,
	[SOURCE_ADDRESS_VC256] [nvarchar](256) NULL,
	[SOURCE_PORT_INT] [int] NULL,
	[SHARE_NAME_VC256] [nvarchar](256) NULL,
	[SHARE_PATH_TX1024] [ntext] NULL,
	[RELATIVE_TARGET_NAME_VC256] [nvarchar](256) NULL,
	[ACCESSES_TX1024] [ntext] NULL,
	[ACCESS_MASK_VC256] [nvarchar](256) NULL,
	[RESULT_VC256] [nvarchar](256) NULL
)
",
@"
CREATE INDEX [IX_MACHINE_95C99A38-C2B8-4BA9-9810-AC62AB41BEA5] ON [VALNEVO_COMPLIANCE_AUDIT_SHARE_ACCESS] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"
            }.ToArray();
        }
    }

}
