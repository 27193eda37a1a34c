/*
 * Supplies the DDL for VALNEVO_OMEGA_EXECJOBS, a child table of VALNEVO_OMEGA_JOBWATERMARK.
 * GetCreationScript returns five statements: the table, a foreign key to the watermark table, and
 * three lookup indexes. The foreign key means the watermark table must already exist when this
 * script runs.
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
    public class PrepareOmegaExecJobTable : PrepareSqlTables
	{
		public PrepareOmegaExecJobTable(String connectionString)
            : base(connectionString, null, "VALNEVO_OMEGA_EXECJOBS")
		{
		}

		public override String GetSchemaCheckObjectName()
		{
			// Returns "OmegaExecJobTable".
			return typeof(OmegaExecJobTable).Name;
		}

		protected override String[] GetCreationScript()
        {
            String send_sql = @"
CREATE TABLE [VALNEVO_OMEGA_EXECJOBS](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[SUBMITTER] [nvarchar](256) NULL,
	[TE] [nvarchar](256) NULL,
	[EXECUTOR] [nvarchar](256) NULL,
	[POOL_ID] [int] NULL,
	[EXECUTETIME] [datetime] NULL,
	[TASKSTATUS] [int] NULL,
	[ADHOC] [int] NOT NULL,
	[JOB_NUMBER] [int] NULL,
	[WATERFALL] [bit] NULL
)
";

            // ON DELETE CASCADE: deleting a watermark row deletes every exec-job row whose
            // MOTHER_UUID points to it. An insert whose MOTHER_UUID has no matching watermark UUID
            // fails.
            String send_foreign_key_0 = @"
ALTER TABLE [VALNEVO_OMEGA_EXECJOBS] ADD CONSTRAINT [FK_BRIBELIA_OMEGAEXECJOB_OMEGAJOBWATERMARK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_OMEGA_JOBWATERMARK] ([UUID])
ON DELETE CASCADE
";

            // The index takes the same name as the column. The foreign key alone does not create
            // an index, so this one speeds up child lookups and the cascade deletes.
            String send_index_0 = @"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_OMEGA_EXECJOBS] ([MOTHER_UUID] ASC)
";

            String send_index_1 = @"
CREATE INDEX [IX_EXECUTETIME] ON [VALNEVO_OMEGA_EXECJOBS] ([EXECUTETIME] ASC)
";

            String send_index_2 = @"
CREATE INDEX [IX_TASKSTATUS] ON [VALNEVO_OMEGA_EXECJOBS] ([TASKSTATUS] ASC)
";

            // The order matters: the table must exist before the constraint and the indexes that
            // refer to it are added.
            return (new List<String>(new String[]{send_sql, send_foreign_key_0, send_index_0, send_index_1, send_index_2})).ToArray();
        }
	}
}
