/*
 * Defines the SQL Server table for file-system audit events and hands it to the PrepareSqlTables
 * base. The constructor fixes the schema and table name. GetSchemaCheckObjectName supplies the
 * model type's name. GetCreationScript returns the DDL as separate statements, the table first and
 * then its index.
 */
using ZalleVex.Common;
using NorveNex.Models;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace ZalleVex.ADO
{
    public class PrepareComplianceFileSystemTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name passed here must match the name written into both statements of
        /// GetCreationScript; renaming one place without the others makes the scripts act on a
        /// different table.
        /// </summary>
        public PrepareComplianceFileSystemTable(String connectionString)
             : base(connectionString, $"dbo", "VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM")
        {
        }

        public override String GetSchemaCheckObjectName()
        {
            // typeof(...).Name yields the bare class name without its namespace, here
            // "ComplianceFileSystemTable".
            return typeof(ComplianceFileSystemTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var list = new List<String>();
            list.Add($@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime2](7) NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [nvarchar](max) NULL,
	[OBJECT_SERVER_VC256] [nvarchar](256) NULL,
	[OPERATION_TYPE_VC256] [nvarchar](256) NULL,
	[OBJECT_TYPE_VC256] [nvarchar](256) NULL,
	[OBJECT_NAME_VC256] [nvarchar](256) NULL,
	[HANDLE_ID_VC256] [nvarchar](256) NULL,
	[OPERATION_ID_VC256] [nvarchar](256) NULL,
	[PRIMARY_USER_NAME_VC256] [nvarchar](256) NULL,
	[PRIMARY_DOMAIN_VC256] [nvarchar](256) NULL,
	[PRIMARY_LOGIN_ID_VC256] [nvarchar](256) NULL,
	[CLIENT_USER_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_DOMAIN_VC256] [nvarchar](256) NULL,
	[CLIENT_LOGIN_ID_VC256] [nvarchar](256) NULL,
	[RESTRICTED_SID_COUNT_VC256] [nvarchar](256) NULL,
	[ACCESSES_TX1024] [nvarchar](max) NULL,
	[PROCESS_ID_VC256] [nvarchar](256) NULL,
	[PROCESS_NAME_VC256] [nvarchar](256) NULL,
	[PRIVILEGES_VC256] [nvarchar](256) NULL,
	[TRANSACTION_ID_VC256] [nvarchar](256) NULL,
	[CLIENT_MC_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_HOST_NAME_VC256] [nvarchar](256) NULL,
	[ACCESS_MASK_VC256] [nvarchar](256) NULL
)
");

            // This must follow CREATE TABLE because SQL Server cannot index a table that does not
            // exist yet. Keying on machine and then time serves range scans over one machine's
            // events in time order.
            list.Add($@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
");

            return list.ToArray();
        }
    }
}
