/*
 * Supplies the DDL for the VALNEVO_OMEGA_JOBWATERMARK table, which VALNEVO_OMEGA_EXECJOBS
 * references by foreign key. The script creates the table, a unique index on the relator/machine
 * pair and a non-unique index on TASKSTATUS. For that reason this table has to be prepared before
 * the exec-job table.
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
    public class PrepareOmegaJobWatermarkTable : PrepareSqlTables
	{
		public PrepareOmegaJobWatermarkTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_JOBWATERMARK")
		{
		}

		public override String GetSchemaCheckObjectName()
		{
			// Returns "OmegaJobWatermarkTable".
			return typeof(OmegaJobWatermarkTable).Name;
		}

		protected override String[] GetCreationScript()
        {
            String send_sql = @"
CREATE TABLE [VALNEVO_OMEGA_JOBWATERMARK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RELATOR] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[SUBMITTER] [nvarchar](256) NULL,
	[TE] [nvarchar](256) NULL,
	[EXECUTOR] [nvarchar](256) NULL,
	[TASKSTATUS] [int] NULL,
	[LASTRUNTIME] [datetime] NULL,
	[NEXTRUNTIME] [datetime] NULL,
	[TASKSTATE] [int] NOT NULL,
	[MACHINES_OF_WORKFLOW] [ntext] NULL
)
";

            // The index is unique on the pair. For example, relator R may have rows for machines A
            // and B, but a second (R, A) row is rejected.
            String send_index_0 = @"
CREATE UNIQUE INDEX [IX_NAME] ON [VALNEVO_OMEGA_JOBWATERMARK] ([RELATOR] ASC, [MACHINE] ASC)
";

            // Non-unique, because many rows share a status value.
            String send_index_1 = @"
CREATE INDEX [IX_TASKSTATUS] ON [VALNEVO_OMEGA_JOBWATERMARK] ([TASKSTATUS] ASC)
";

            return (new List<String>(new String[]{send_sql, send_index_0, send_index_1})).ToArray();
        }
	}
}
