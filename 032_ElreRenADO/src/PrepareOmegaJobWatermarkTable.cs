/*
 * Supplies the schema for the job watermark table, which is the parent of the exec job rows. It
 * passes the table name to the base class, names the model type for the schema check, and returns
 * the CREATE TABLE and then two indexes. Because the exec job table's foreign key points here,
 * this table has to be created before that one.
 */
using ElreRen.Common;
using TorsaTor.Models;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    public class PrepareOmegaJobWatermarkTable : PrepareSqlTables
    {
        public PrepareOmegaJobWatermarkTable(string connectionString) : base(connectionString, null, "VALNEVO_OMEGA_JOBWATERMARK")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(OmegaJobWatermarkTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The unique index on (RELATOR, MACHINE) allows one watermark per relator per machine.
            // Rows ("r1", "m1") and ("r1", "m2") can coexist, but a second ("r1", "m1") fails.
            string[] scripts = new List<string>()
            {
                @"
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
",

            @"
CREATE UNIQUE INDEX [IX_NAME_C396DA1A-6B09-438E-8F17-BBDDD31DB196] ON [VALNEVO_OMEGA_JOBWATERMARK] ([RELATOR] ASC, [MACHINE] ASC)
",

            @"
CREATE INDEX [IX_TASKSTATUS_2D0728FD-4E1F-4457-820D-548AAF57B29A] ON [VALNEVO_OMEGA_JOBWATERMARK] ([TASKSTATUS] ASC)
"
            }.ToArray();
            // The TASKSTATUS index is not unique and only speeds filtering by status.
            return scripts;
        }
    }
}
