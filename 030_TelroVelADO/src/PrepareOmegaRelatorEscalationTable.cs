/*
 * Builds the escalation table, child rows of a VALNEVO_OMEGA_RELATOR row keyed by MOTHER_UUID, and
 * passes the schema, the table name and the ordered DDL to the base class.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareOmegaRelatorEscalationTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorEscalationTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_RELATOR_ESCALATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Yields "OmegaRelatorEscalationTable", the bare type name without its namespace.
            return typeof(OmegaRelatorEscalationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // No column has a default, so each insert must supply FIRE_AFTER_MINUTES and the other
            // NOT NULL values, while REPEAT_EVERY_MINUTES may stay null; the MOTHER_UUID index
            // serves lookups by parent and the cascading delete from the parent.
            return new List<string>()
                {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_RELATOR_ESCALATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,
	[PARAM_1] [nvarchar](256) NULL,
	[PARAM_2] [nvarchar](256) NULL,
	[FIRE_AFTER_MINUTES] [int] NOT NULL,
	[REPEAT_EVERY_MINUTES] [int] NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_RELATOR_ESCALATION] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARELATORESCALATION_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_RELATOR] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_RELATOR_ESCALATION] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGARELATORESCALATION_OMEGARELATOR_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_RELATOR_ESCALATION] ([MOTHER_UUID] ASC)
"
                }.ToArray();
        }
    }
}
