/*
 * Builds the MGROUP child table of VALNEVO_OMEGA_RELATOR, handing the base class schema "dbo", the
 * table name and four DDL statements to run in array order.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareOmegaRelatorMGroupTable : PrepareSqlTables
    {
        public PrepareOmegaRelatorMGroupTable(string connectionString) : base(connectionString, "dbo", "VALNEVO_OMEGA_RELATOR_MGROUP")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // Returns "OmegaRelatorMGroupTable" as a simple name, with the namespace left out.
            return typeof(OmegaRelatorMGroupTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // BACKUP_ENGINES and EXCLUDE_NODES are nvarchar(max) and nullable, unlike the
            // 256-character ENGINE and MGROUP; the foreign key is added WITH CHECK, so any
            // existing row whose MOTHER_UUID has no parent would make that statement fail.
            return new List<string>()
                {
@"
CREATE TABLE [dbo].[VALNEVO_OMEGA_RELATOR_MGROUP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[MGROUP] [nvarchar](256) NOT NULL,
	[ENGINE] [nvarchar](256) NOT NULL,
	[BACKUP_ENGINES] [nvarchar](max) NULL,
	[USE_LOCAL_ENGINE] [bit] NOT NULL,
	[EXCLUDE_NODES] [nvarchar](max) NULL
)
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_RELATOR_MGROUP] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_OMEGARELATORMGROUP_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_RELATOR] ([UUID])
ON DELETE CASCADE
",
@"
ALTER TABLE [dbo].[VALNEVO_OMEGA_RELATOR_MGROUP] CHECK CONSTRAINT [FK_ARGENTOMEGA_OMEGARELATORMGROUP_OMEGARELATOR_MOTHER_UUID]
",
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_RELATOR_MGROUP] ([MOTHER_UUID] ASC)
"
                }.ToArray();
        }
    }
}
