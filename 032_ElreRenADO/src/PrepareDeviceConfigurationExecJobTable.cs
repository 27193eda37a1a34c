/*
 * Describes the table of execution records for a device configuration backup task: a name
 * constant, the model type name used for schema checks, and an ordered creation script holding the
 * table followed by two indexes. Each row must point at an existing task row, and deleting that
 * task removes its rows.
 */
using TorsaTor.Models;
using ElreRen.Common;
using System.Collections.Generic;

namespace ElreRen.ADO
{
    /// <summary>
    /// Create the table that 'holds' the DATA for the 'table'
    /// </summary>
    public class PrepareDeviceConfigurationExecJobTable : PrepareSqlTables
    {
        private const string SqlTable = "VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE";

        public PrepareDeviceConfigurationExecJobTable(string connectionString) : base(connectionString, null, SqlTable)
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(DeviceConfigurationExecJobTable).Name;
        }

        /// <summary>
        /// The task table named in the foreign key must already exist when this script runs; the
        /// CREATE TABLE entry comes before the indexes because both index statements name the
        /// table.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            return new List<string>
            {
                @"
CREATE TABLE [" + SqlTable + @"](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[EXECUTETIME] [datetime] NOT NULL,
	[EXECUTOR] [nvarchar](256) NULL,
	[STATUS] [bit] NOT NULL,
	[BACKUP_COMMAND_1] [ntext] NULL,
	[CHANGED_1] [bit] NULL,
	[BACKUP_COMMAND_2] [ntext] NULL,
	[CHANGED_2] [bit] NULL,
	[BACKUP_COMMAND_3] [ntext] NULL,
	[CHANGED_3] [bit] NULL,

	CONSTRAINT [FK_BRIBELIA_DEVICECONFIGURATIONEXECJOB_DEVICECONFIGURATIONTASK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_90A4FA14-3F32-4B4D-B85D-BBEC8CD4CC69] ON [" + SqlTable + @"] ([MOTHER_UUID] ASC)
",
                @"
CREATE INDEX [IX_EXECUTETIME_3532C8AF-5702-44D7-BF4D-53D972A7AD68] ON [" + SqlTable + @"] ([EXECUTETIME] ASC)
",
            }.ToArray();
        }
    }
}
