/*
 * Supplies the schema for executed-job rows that hang off the job watermark table. It passes the
 * table name to the base class, names the model type for the schema check, and returns the CREATE
 * TABLE and then three indexes. The CREATE TABLE carries a foreign key, so
 * VALNEVO_OMEGA_JOBWATERMARK must already exist when it runs.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaExecJobTable : PrepareSqlTables
    {
        public PrepareOmegaExecJobTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_EXECJOBS")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaExecJobTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // A MOTHER_UUID with no matching watermark UUID is rejected. Deleting a watermark row
            // also deletes every exec job row that points to it.
            string[] scripts = new List<string>()
            {
                @"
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
	[WATERFALL] [bit] NULL,

	CONSTRAINT [FK_ARGENTOMEGA_OMEGAEXECJOB_OMEGAJOBWATERMARK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_OMEGA_JOBWATERMARK] ([UUID])
	ON DELETE CASCADE
)
",
            @"
CREATE INDEX [MOTHER_UUID_BC5A8179-74F6-4820-950A-A3DC9194A1F1] ON [VALNEVO_OMEGA_EXECJOBS] ([MOTHER_UUID] ASC)
",

            @"
CREATE INDEX [IX_EXECUTETIME_1C5CED18-AE82-4D36-93AE-B3FC87A996D0] ON [VALNEVO_OMEGA_EXECJOBS] ([EXECUTETIME] ASC)
",

            @"
CREATE INDEX [IX_TASKSTATUS_3A831354-91F8-4CBE-87D5-40C27FE12206] ON [VALNEVO_OMEGA_EXECJOBS] ([TASKSTATUS] ASC)
"
            }.ToArray();
            // All three indexes are non-unique. The MOTHER_UUID index serves lookups by parent and
            // the cascade delete, and the other two serve filtering by EXECUTETIME and TASKSTATUS.
            return scripts;
        }
    }
}
