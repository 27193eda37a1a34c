/*
 * Builds the creation DDL for the installed MSI table for the PrepareSqlTables base, as a CREATE
 * TABLE and then an index that needs it.
 */
using ZalleVex.Common;
using System.Collections.Generic;

namespace ZalleVex.ADO
{
    public class PrepareComplianceMSITable : PrepareSqlTables
    {
        public PrepareComplianceMSITable(string connectionString) : base(connectionString, "dbo", "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(NorveNex.Models.ComplianceMSITable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // DISPLAY_NAME_VC256 and the MSI bit are NOT NULL with no default, so every insert
            // must supply them. The index on machine alone is not unique.
            return new List<string> {
@"
CREATE TABLE [dbo].[VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[DISPLAY_NAME_VC256] [nvarchar](256) NOT NULL,
	[DISPLAY_VERSION_VC256] [nvarchar](256) NULL,
	[INSTALL_LOCATION_VC256] [nvarchar](256) NULL,
	[PUBLISHER_VC256] [nvarchar](256) NULL,
	[INSTALLED_ON_UTC] [datetime2](7) NULL,
	[MSI] [bit] NOT NULL
)
",
@"
CREATE INDEX [IX_MACHINE] ON [dbo].[VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI] ([MACHINE_VC256] ASC)
",
            }.ToArray();
        }
    }
}
