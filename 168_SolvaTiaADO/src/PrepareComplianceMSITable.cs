/*
 * Defines the SQL Server table of installed software entries per machine and its creation DDL, for
 * the PrepareSqlTables base. GetCreationScript creates the table and then a non-unique index on
 * MACHINE_VC256.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolvaTia.Common;

namespace SolvaTia.ADO {
    public class PrepareComplianceMSITable : PrepareSqlTables
    {
        public PrepareComplianceMSITable(string connectionString)
            : base(connectionString, null, "VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI") { }

        public override string GetSchemaCheckObjectName()
        {
            // Returns the bare name of the model type.
            return typeof(NorveNex.Models.ComplianceMSITable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // UUID, MACHINE_VC256, DISPLAY_NAME_VC256 and the MSI bit are NOT NULL with no
            // default, so each insert must set MSI explicitly. The non-unique index lets one
            // machine list the same display name more than once.
            return new List<string> {
@"
CREATE TABLE [VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE_VC256] [nvarchar](256) NOT NULL,
	[DISPLAY_NAME_VC256] [nvarchar](256) NOT NULL,
	[DISPLAY_VERSION_VC256] [nvarchar](256) NULL,
	[INSTALL_LOCATION_VC256] [nvarchar](256) NULL,
	[PUBLISHER_VC256] [nvarchar](256) NULL,
	[INSTALLED_ON_UTC] [datetime] NULL,
	[MSI] [bit] NOT NULL
)
",
@"
CREATE INDEX [IX_MACHINE_4C2D52D9-1E97-4024-BF92-882FE53FC04B] ON [VALNEVO_COMPLIANCE_AUDIT_INSTALLED_MSI] ([MACHINE_VC256] ASC)
"
            }.ToArray();
        }
    }

}
