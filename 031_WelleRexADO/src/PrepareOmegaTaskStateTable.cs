/*
 * Supplies the DDL for the VALNEVO_OMEGA_TASK_STATE table, which holds per rule/machine state in a
 * JSON text column. The script creates the table and then a unique index on the pair.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using WelleRex.Common;
using log4net;
using TorsaTor.Models;

namespace WelleRex.ADO
{
	/// <summary>
	/// Persistence support for PrepareTable
    /// </summary>
    public class PrepareOmegaTaskStateTable : PrepareSqlTables
	{
		public PrepareOmegaTaskStateTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_TASK_STATE")
		{
		}

		public override String GetSchemaCheckObjectName()
		{
			// Returns "OmegaTaskStateTable".
			return typeof(OmegaTaskStateTable).Name;
		}

		protected override String[] GetCreationScript()
        {
            // TASK_STATE_JSON is ntext, so the stored state is not limited in length the way the
            // nvarchar(256) columns are.
            String send_sql = @"
CREATE TABLE [VALNEVO_OMEGA_TASK_STATE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[LASTRUNTIME] [datetime] NULL,
	[TASK_STATE_JSON] [ntext] NULL
)
";

            // Only one row exists per (RULE, MACHINE) pair. Inserting the same pair again is
            // rejected.
            String send_index_0 = @"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_OMEGA_TASK_STATE] ([RULE] ASC, [MACHINE] ASC)
";

            return (new List<String>(new String[]{send_sql, send_index_0})).ToArray();
        }
	}
}
