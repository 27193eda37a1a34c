#region using ...
using System.Collections.Generic;
using System.Linq;

using CyvaVan.Common;
using NorveNex.Models;
#endregion // using ...

namespace CyvaVan.ADO
{
    /// <summary> Class to work with SQL database tables </summary>
    public class PrepareComplianceTaskEventTable : PrepareSqlTables
    {
        ///<summary>Constructor</summary>
        public PrepareComplianceTaskEventTable(string connectionString) : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT") { }

        /// <summary> Returns name of table (or view) to check its existance </summary>
        public override string GetSchemaCheckObjectName() { return typeof(ComplianceTaskEventTable).Name; }

        /// <summary> Returns array of strings to execute script to generate empty table </summary>
        protected override string[] GetCreationScript() { return new List<string>() {
    @"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CORE_UUID] [uniqueidentifier] NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[EVENT_TIME_UTC] [datetime] NULL,
	[EVENT_ID_INT] [int] NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[SOURCE_VC256] [nvarchar](256) NULL,
	[REMARKS_TX1024] [ntext] NULL,
	[ACCOUNT_NAME_VC256] [nvarchar](256) NULL,
	[ACCOUNT_DOMAIN_VC256] [nvarchar](256) NULL,
	[LOGON_ID_VC256] [nvarchar](256) NULL,
	[TASK_NAME_VC256] [nvarchar](256) NULL,
	[TASK_CONTENT_TX1024] [ntext] NULL,
	[FILE_NAME_VC1024] [nvarchar](1024) NULL,
	[COMMAND_VC1024] [nvarchar](1024) NULL,
	[TRIGGER_VC256] [nvarchar](256) NULL,
	[DATE_VC256] [nvarchar](256) NULL,
	[TIME_VC256] [nvarchar](256) NULL,
	[FLAGS_VC256] [nvarchar](256) NULL,
	[TARGET_USER_VC256] [nvarchar](256) NULL
)
" ,    @"
CREATE INDEX [IX_MACHINE] ON [VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
"}.ToArray();}

    } // public class PrepareComplianceTaskEventTable : PrepareSqlTables
} // namespace CyvaVan.ADO
