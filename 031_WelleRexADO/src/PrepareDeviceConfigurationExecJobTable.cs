/*
 * Supplies the SQL Server DDL for the VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE table to the
 * shared PrepareSqlTables base, which receives the table name through the constructor. Every row
 * must point through MOTHER_UUID at a row of VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelleRex.Common;

namespace WelleRex.ADO
{
    public class PrepareDeviceConfigurationExecJobTable : PrepareSqlTables
    {
        public PrepareDeviceConfigurationExecJobTable(String connectionString)
            : base(connectionString, null, "VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name yields only the simple class name,
            // "DeviceConfigurationExecJobTable", without its namespace.
            return typeof(TorsaTor.Models.DeviceConfigurationExecJobTable).Name;
        }

        protected override String[] GetCreationScript()
        {
            // Each entry is one statement, and the table comes first because the constraint and
            // indexes refer to it. The foreign key also needs
            // VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK to exist already, and ON DELETE CASCADE
            // means deleting a task row removes its instance rows.
            List<String> _creationLines = new List<String>();

            //Create the Table
            _creationLines.Add(@"
CREATE TABLE [VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE](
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
	[CHANGED_3] [bit] NULL
)
");

            //Create the foreign key relations
            _creationLines.Add(@"
ALTER TABLE [VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE] ADD CONSTRAINT [FK_ARGENTOMEGA_DEVICECONFIGURATIONEXECJOB_DEVICECONFIGURATIONTASK_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK] ([UUID])
ON DELETE CASCADE
");
            //Create the indexes
            _creationLines.Add(@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE] ([MOTHER_UUID] ASC)
");
            // EXECUTETIME gets its own index, separate from the MOTHER_UUID index above.
            _creationLines.Add(@"
CREATE INDEX [IX_EXECUTETIME] ON [VALNEVO_DEVICE_CONFIGURATION_BACKUP_INSTANCE] ([EXECUTETIME] ASC)
");

            return _creationLines.ToArray();
        }
    }
}
