/*
 * Produces the SQL Server script for monitoring group rows under VALNEVO_OMEGA_RELATOR. Each row
 * holds group and engine names, ntext lists of backup engines and excluded nodes, and a
 * USE_LOCAL_ENGINE flag. GetCreationScript returns the table, the foreign key and the MOTHER_UUID
 * index in that order, because the later two statements reference the table.
 */
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;
using TorsaTor.Models;

namespace WelleRex.ADO
{
    public class PrepareOmegaRelatorMGroupTable : PrepareSqlTables
    {
        private const string TABLE_NAME = "VALNEVO_OMEGA_RELATOR_MGROUP";

        public PrepareOmegaRelatorMGroupTable(string connectionString)
            : base(connectionString, null, TABLE_NAME)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRelatorMGroupTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> toReturn = new List<string>();

            toReturn.Add(
@"
CREATE TABLE [" + TABLE_NAME + @"](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[MGROUP] [nvarchar](256) NOT NULL,
	[ENGINE] [nvarchar](256) NOT NULL,
	[BACKUP_ENGINES] [ntext] NULL,
	[USE_LOCAL_ENGINE] [bit] NOT NULL,
	[EXCLUDE_NODES] [ntext] NULL
)
");

            // Deletes cascade, so removing a relator row also removes its monitoring group rows.
            // This ALTER fails if VALNEVO_OMEGA_RELATOR does not exist yet.
            toReturn.Add(
@"
ALTER TABLE [" + TABLE_NAME + @"] ADD CONSTRAINT [FK_BRIBELIA_OMEGARELATORMGROUP_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_RELATOR] ([UUID])
ON DELETE CASCADE
");

        toReturn.Add(
@"
CREATE INDEX [MOTHER_UUID] ON [" + TABLE_NAME + @"] ([MOTHER_UUID] ASC)
");

            return toReturn.ToArray();
        }
    }
}
