/*
 * Defines the table of backup instances, where each row is one run under a parent task row. A row
 * holds the run time, executor and status, plus up to three backup commands, each paired with a
 * changed flag. GetCreationScript returns the statements that build the table, its foreign key to
 * the task table and two indexes.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareDeviceConfigurationExecJobTable : PrepareSqlTables
    {
        /// <summary>
        /// Schema and table name passed here must match the names hard-coded in the creation script
        /// below.
        /// </summary>
        public PrepareDeviceConfigurationExecJobTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE")
        { 
        }
        /// <summary>
        /// Returns only the simple name of the model class, with no namespace.
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof(DeviceConfigurationExecJobTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            #region Check_Script 
            const string SQLCreateTable = @"
CREATE TABLE [dbo].[VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[EXECUTETIME] [datetime2](7) NOT NULL,
	[EXECUTOR] [nvarchar](256) NULL,
	[STATUS] [bit] NOT NULL,
	[BACKUP_COMMAND_1] [nvarchar](max) NULL,
	[CHANGED_1] [bit] NULL,
	[BACKUP_COMMAND_2] [nvarchar](max) NULL,
	[CHANGED_2] [bit] NULL,
	[BACKUP_COMMAND_3] [nvarchar](max) NULL,
	[CHANGED_3] [bit] NULL
)
";

            // Needs the task table to exist already, so the task table must be prepared before
            // this one. ON DELETE CASCADE removes all instance rows of a task when that task row
            // is deleted.
            const string SQLCreateFkOnMotherUUID = @"
ALTER TABLE [dbo].[VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE] WITH CHECK ADD CONSTRAINT [FK_ARGENTOMEGA_DEVICECONFIGURATIONEXECJOB_DEVICECONFIGURATIONTASK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK] ([UUID])
ON DELETE CASCADE
";

            // Must use the same constraint name as the ADD statement above, or it fails because it
            // cannot find the constraint.
            const string SQLCreateFkOnMotherUUIDCheck = @"
ALTER TABLE [dbo].[VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE] CHECK CONSTRAINT [FK_ARGENTOMEGA_DEVICECONFIGURATIONEXECJOB_DEVICECONFIGURATIONTASK_MOTHER_UUID]
";

            const string SQLCreateIndexMother = @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE] ([MOTHER_UUID] ASC)
";

            const string SQLCreateIndexExecuteTime = @"
CREATE INDEX [IX_EXECUTETIME] ON [dbo].[VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE] ([EXECUTETIME] ASC)
";

            List<string> sql = new List<string>();

            // Order matters if the statements run in sequence: the table must exist before the
            // constraint is added or checked and before either index is built.
            sql.Add(SQLCreateTable);
            sql.Add(SQLCreateFkOnMotherUUID);
            sql.Add(SQLCreateFkOnMotherUUIDCheck);
            sql.Add(SQLCreateIndexMother);
            sql.Add(SQLCreateIndexExecuteTime);

            return sql.ToArray();
            #endregion
        }
    }
}
