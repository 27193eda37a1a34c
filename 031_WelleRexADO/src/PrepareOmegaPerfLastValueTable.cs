/*
 * Produces the SQL Server script for a table that stores a float metric and its UTC poll time per
 * rule and machine, plus optional perf object, counter and instance names. GetCreationScript
 * returns the CREATE TABLE first and the index second, because the index needs the table to exist.
 */
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;
using TorsaTor.Models;

namespace WelleRex.ADO
{
    public class PrepareOmegaPerfLastValueTable : PrepareSqlTables
    {
        private const string TABLE_NAME = "VALNEVO_OMEGA_PERF_LASTVAL";

        public PrepareOmegaPerfLastValueTable(string connectionString)
            : base(connectionString, null, TABLE_NAME)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaPerfLastValueTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            List<string> toReturn = new List<string>();

            toReturn.Add(
@"
CREATE TABLE [" + TABLE_NAME + @"](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[PERF_OBJECT] [nvarchar](256) NULL,
	[PERF_COUNTER] [nvarchar](256) NULL,
	[PERF_INSTANCE] [nvarchar](256) NULL,
	[POLL_TIME_UTC] [datetime] NOT NULL,
	[METRIC] [float] NOT NULL
)
");
            // The index is not unique, so several rows may share one RULE and MACHINE pair. RULE
            // is the leading column, so filters on RULE alone can still use it.
            toReturn.Add(
@"
CREATE INDEX [IX_NAME] ON [" + TABLE_NAME + @"] ([RULE] ASC, [MACHINE] ASC)
");
            return toReturn.ToArray();
        }
    }
}
