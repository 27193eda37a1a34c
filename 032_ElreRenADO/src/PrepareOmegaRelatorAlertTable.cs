/*
 * Provides the DDL for alert entries owned by a relator row, via the same PrepareSqlTables
 * overrides as the other Prepare classes.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRelatorAlertTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorAlertTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_ALERT")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRelatorAlertTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // VALNEVO_OMEGA_RELATOR must exist before this runs, because MOTHER_UUID references
            // its UUID, and deleting a relator removes its alerts by cascade. RANK is required,
            // and the MOTHER_UUID index is not unique, so one relator can hold many alerts.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_ALERT](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,
	[MONITORING_GROUP] [nvarchar](256) NULL,
	[PARAM_1] [nvarchar](256) NULL,
	[PARAM_2] [nvarchar](256) NULL,
	CONSTRAINT [FK_BRIBELIA_OMEGARELATORALERT_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_DE9F73EE-86D0-5B29-9C2B-FB1CE2B10F13] ON [VALNEVO_OMEGA_RELATOR_ALERT] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
