/*
 * Provides the DDL for escalation steps owned by a relator row, each naming an ALERT with a RANK,
 * a required FIRE_AFTER_MINUTES and an optional REPEAT_EVERY_MINUTES.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaRelatorEscalationTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorEscalationTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_RELATOR_ESCALATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRelatorEscalationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key needs VALNEVO_OMEGA_RELATOR to exist first and cascades deletes from
            // a relator to its escalations. The index on MOTHER_UUID is created after the table it
            // names and speeds fetching one relator's steps.
            string[] scripts = new List<string>()
            {
                @"
CREATE TABLE [VALNEVO_OMEGA_RELATOR_ESCALATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,
	[PARAM_1] [nvarchar](256) NULL,
	[PARAM_2] [nvarchar](256) NULL,
	[FIRE_AFTER_MINUTES] [int] NOT NULL,
	[REPEAT_EVERY_MINUTES] [int] NULL,
	CONSTRAINT [FK_BRIBELIA_OMEGARELATORESCALATION_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_8F62BD17-3E4B-5F04-8222-258207334E2C] ON [VALNEVO_OMEGA_RELATOR_ESCALATION] ([MOTHER_UUID] ASC)
"
            }.ToArray();
            return scripts;
        }
    }
}
