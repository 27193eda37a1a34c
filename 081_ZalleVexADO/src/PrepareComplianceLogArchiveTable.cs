/*
 * Builds the creation DDL for the compliance log archive table for the PrepareSqlTables base. The
 * CREATE TABLE comes before the index because the index refers to the table.
 */
using ZalleVex.Common;
using System.Collections.Generic;

namespace ZalleVex.ADO
{
    public class PrepareComplianceLogArchiveTable : PrepareSqlTables
    {
        public PrepareComplianceLogArchiveTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_COMPLIANCE_LOG_ARCHIVE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(NorveNex.Models.ComplianceLogArchiveTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // Only UUID and MACHINE_VC256 are required. Severity is kept both as an int and as
            // text, in separate columns. The non-unique index on machine, then event time, serves
            // per-machine, time-ranged reads.
            return new List<string> {
@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_LOG_ARCHIVE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[LOG_NAME_VC256] [nvarchar](256) NULL,
	[EVENT_TIME_UTC] [datetime2](7) NULL,
	[EVENT_RECNUM_INT] [int] NULL,
	[EVENT_ID_INT] [int] NULL,
	[LOG_TYPE_VC256] [nvarchar](256) NULL,
	[EVENT_SEVERITY_INT] [int] NULL,
	[EVENT_SEVERITY_VC256] [nvarchar](256) NULL,
	[EVENT_SOURCE_VC256] [nvarchar](256) NULL,
	[EVENT_CATEGORY_VC256] [nvarchar](256) NULL,
	[EVENT_USER_VC256] [nvarchar](256) NULL,
	[USER_DATA_TX1024] [nvarchar](max) NULL,
	[DESCRIPTION_TX1024] [nvarchar](max) NULL
)
",
@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_LOG_ARCHIVE] ([MACHINE_VC256] ASC, [EVENT_TIME_UTC] ASC)
",
            }.ToArray();
        }
    }
}
