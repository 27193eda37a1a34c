#region using ...
using System.Collections.Generic;
using System.Linq;

using CyvaVan.Common;
using NorveNex.Models;
#endregion // using ...

namespace CyvaVan.ADO
{
    /// <summary> Class to work with SQL database tables </summary>
    public class PrepareComplianceFileSystemTable : PrepareSqlTables
    {
        ///<summary>Constructor</summary>
        public PrepareComplianceFileSystemTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM") { }

        /// <summary> Returns name of table (or view) to check its existance </summary>
        public override string GetSchemaCheckObjectName() { return typeof(ComplianceFileSystemTable).Name; }

        /// <summary> Returns array of strings to execute script to generate empty table </summary>
        protected override string[] GetCreationScript() { return new List<string>() {
    @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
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
	[ACCESSES_TX1024] [ntext] NULL,
	[PROCESS_ID_VC256] [nvarchar](256) NULL,
	[PROCESS_NAME_VC256] [nvarchar](256) NULL,
	[PRIVILEGES_VC256] [nvarchar](256) NULL,
	[TRANSACTION_ID_VC256] [nvarchar](256) NULL,
	[CLIENT_MC_NAME_VC256] [nvarchar](256) NULL,
	[CLIENT_HOST_NAME_VC256] [nvarchar](256) NULL,
	[ACCESS_MASK_VC256] [nvarchar](256) NULL
)
" ,    @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"}.ToArray();}

    } // public class PrepareComplianceFileSystemTable : PrepareSqlTables
} // namespace CyvaVan.ADO
