/*
 * Produces the SQL Server script for a child table of VALNEVO_OMEGA_RELATOR that holds ranked
 * alert entries, each with an optional monitoring group and two free parameters. GetCreationScript
 * returns three statements in order: the table, a foreign key from MOTHER_UUID to the parent UUID,
 * and an index on MOTHER_UUID. The parent table must already exist when the foreign key statement
 * runs.
 */
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;
using TorsaTor.Models;

namespace WelleRex.ADO
{
    public class PrepareOmegaRelatorAlertTable : PrepareSqlTables
    {
        private const string TABLE_NAME = "VALNEVO_OMEGA_RELATOR_ALERT";

        public PrepareOmegaRelatorAlertTable(string connectionString)
            : base(connectionString, null, TABLE_NAME)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaRelatorAlertTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> toReturn = new List<string>();

            toReturn.Add(
@"
CREATE TABLE [" + TABLE_NAME + @"](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ALERT] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,
	[MONITORING_GROUP] [nvarchar](256) NULL,
	[PARAM_1] [nvarchar](256) NULL,
	[PARAM_2] [nvarchar](256) NULL
)
");

            // With ON DELETE CASCADE, deleting a relator row also removes every alert row that
            // points at it.
            toReturn.Add(
@"
ALTER TABLE [" + TABLE_NAME + @"] ADD CONSTRAINT [FK_BRIBELIA_OMEGARELATORALERT_OMEGARELATOR_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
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
