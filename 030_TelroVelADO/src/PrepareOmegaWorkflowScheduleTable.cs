/*
 * Four classes each describe one SQL Server table to their PrepareSqlTables base. The constructor
 * passes the connection string, the "dbo" schema and the table name. GetSchemaCheckObjectName
 * returns a model type's name, and GetCreationScript returns the T-SQL statements in the order
 * they must run. The two schedule tables have foreign keys to VALNEVO_OMEGA_WORKFLOW, so that
 * table has to exist before their scripts run.
 */
using TelroVel.Common;
using System.Collections.Generic;
using System.Linq;

namespace TelroVel.ADO
{
    public class PrepareOmegaWorkflowScheduleTable : PrepareSqlTables
    {
        public PrepareOmegaWorkflowScheduleTable(string connectionString) :
        base(connectionString, "dbo", "VALNEVO_OMEGA_WORKFLOW_SCHEDULE")
        { }

        /// <summary>
        /// typeof(...).Name yields only the simple class name, without its namespace, e.g.
        /// "OmegaWorkflowScheduleTable".
        /// </summary>
        public override string GetSchemaCheckObjectName()
        { return typeof(TorsaTor.Models.OmegaWorkflowScheduleTable).Name; }

        protected override string[] GetCreationScript()
        {
            // The order matters: the table must exist before the foreign key is added, and that
            // key must exist before CHECK CONSTRAINT can name it. ON DELETE CASCADE means deleting
            // a VALNEVO_OMEGA_WORKFLOW row also deletes every schedule row whose MOTHER_UUID
            // points to it. The index on MOTHER_UUID serves lookups of a workflow's schedules.
            return new List<string>
            { 
                @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_SCHEDULE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,
	[DYNAMIC] [bit] NOT NULL,
	[START_TIME] [nvarchar](8) NULL,
	[REPEAT_EVERY] [int] NULL,
	[REPEAT_EVERY_UNIT] [int] NOT NULL,
	[REPEAT_UNTIL] [nvarchar](8) NULL
)
",
                @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_SCHEDULE] WITH CHECK ADD CONSTRAINT [FK_BRIBELIA_OMEGAWORKFLOWSCHEDULE_OMEGAWORKFLOW_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_WORKFLOW] ([UUID])
ON DELETE CASCADE
",
                @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_SCHEDULE] CHECK CONSTRAINT [FK_BRIBELIA_OMEGAWORKFLOWSCHEDULE_OMEGAWORKFLOW_MOTHER_UUID]
",
                @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_WORKFLOW_SCHEDULE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
    /// <summary>
    /// Same layout and order as the schedule table, but it has an END_TIME column and none of the
    /// DYNAMIC or REPEAT_* columns. It cascades from the same workflow table.
    /// </summary>
    public class PrepareOmegaWorkflowScheduleExcludeTable : PrepareSqlTables
    {
        public PrepareOmegaWorkflowScheduleExcludeTable(string connectionString) :
        base(connectionString, "dbo", "VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE")
        { }

        public override string GetSchemaCheckObjectName()
        { return typeof(TorsaTor.Models.OmegaWorkflowScheduleExcludeTable).Name; }

        protected override string[] GetCreationScript()
        {
            // This index reuses the name MOTHER_UUID. SQL Server scopes index names to their
            // table, so it does not clash with the schedule table's index.
            return new List<string>
            { 
                @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[CALENDAR] [nvarchar](256) NULL,
	[RANK] [int] NOT NULL,
	[START_TIME] [nvarchar](8) NULL,
	[END_TIME] [nvarchar](8) NULL
)
",
                @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE] WITH CHECK ADD CONSTRAINT [FK_BRIBELIA_OMEGAWORKFLOWSCHEDULEEXCLUDE_OMEGAWORKFLOW_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_OMEGA_WORKFLOW] ([UUID])
ON DELETE CASCADE
",
                @"
ALTER TABLE [dbo].[VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE] CHECK CONSTRAINT [FK_BRIBELIA_OMEGAWORKFLOWSCHEDULEEXCLUDE_OMEGAWORKFLOW_MOTHER_UUID]
",
                @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_OMEGA_WORKFLOW_SCHEDULE_EXCLUDE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
    /// <summary>
    /// This table has no foreign key, so its script can run whether or not the workflow tables
    /// exist.
    /// </summary>
    public class PrepareOmegaPerfLastValueTable : PrepareSqlTables
    {
        public PrepareOmegaPerfLastValueTable(string connectionString) :
        base(connectionString, "dbo", "VALNEVO_OMEGA_PERF_LASTVAL")
        { }

        public override string GetSchemaCheckObjectName()
        { return typeof(TorsaTor.Models.OmegaPerfLastValueTable).Name; }

        protected override string[] GetCreationScript()
        {
            // IX_NAME is not unique, so several rows may share the same RULE and MACHINE pair.
            // They are told apart only by UUID.
            return new List<string>
            { 
                @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_PERF_LASTVAL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[RULE] [nvarchar](256) NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[PERF_OBJECT] [nvarchar](256) NULL,
	[PERF_COUNTER] [nvarchar](256) NULL,
	[PERF_INSTANCE] [nvarchar](256) NULL,
	[POLL_TIME_UTC] [datetime2](7) NOT NULL,
	[METRIC] [float] NOT NULL
)
",
                @"
CREATE INDEX [IX_NAME] ON [dbo].[VALNEVO_OMEGA_PERF_LASTVAL] ([RULE] ASC, [MACHINE] ASC)
"
            }.ToArray();
        }
    }
    /// <summary>
    /// Holds audit columns for create and modify, a checksum and a free-text EXTRA column.
    /// nvarchar(32) fits an MD5 digest written as 32 hex characters.
    /// </summary>
    public class PrepareOmegaRuleExtraTable : PrepareSqlTables
    {
        public PrepareOmegaRuleExtraTable(string connectionString) :
        base(connectionString, "dbo", "VALNEVO_OMEGA_RULE_EXTRA")
        { }

        public override string GetSchemaCheckObjectName()
        { return typeof(TorsaTor.Models.OmegaRuleExtraTable).Name; }

        protected override string[] GetCreationScript()
        {
            // Under SQL Server's unique index, NULLs in ASSEMBLY_PREFIX or FOLDER compare as
            // equal. So two rows with the same RULE_TYPE and both NULL in FOLDER are rejected as
            // duplicates.
            return new List<string>
            { 
                @"
CREATE TABLE [dbo].[VALNEVO_OMEGA_RULE_EXTRA](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ASSEMBLY_PREFIX] [nvarchar](256) NULL,
	[RULE_TYPE] [uniqueidentifier] NOT NULL,
	[FOLDER] [nvarchar](256) NULL,
	[EXTRA] [nvarchar](max) NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_RULE] ON [dbo].[VALNEVO_OMEGA_RULE_EXTRA] ([ASSEMBLY_PREFIX] ASC, [RULE_TYPE] ASC, [FOLDER] ASC)
"
            }.ToArray();
        }
    }
}
