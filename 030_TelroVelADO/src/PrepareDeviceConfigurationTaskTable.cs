/*
 * Defines the backup task table that instance rows point to through MOTHER_UUID. Each row holds a
 * machine, last run time, relator, status and up to three backup commands, each paired with a
 * config size. GetCreationScript returns the table creation followed by a single index on MACHINE.
 */
using TorsaTor.Models;
using TelroVel.Common;
using System.Collections.Generic;

namespace TelroVel.ADO
{
    public class PrepareDeviceConfigurationTaskTable : PrepareSqlTables
    {
        public PrepareDeviceConfigurationTaskTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK")
        { 
        }
        public override string GetSchemaCheckObjectName()
        {
            return typeof(DeviceConfigurationTaskTable).Name;
        }
        protected override string[] GetCreationScript()
        {
            #region Check_Script 
            const string SQLCreateTable = @"
CREATE TABLE [dbo].[VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[LASTRUNTIME] [datetime2](7) NULL,
	[RELATOR] [nvarchar](256) NULL,
	[STATUS] [bit] NULL,
	[BACKUP_COMMAND_1] [nvarchar](max) NULL,
	[CONFIG_SIZE_1] [int] NULL,
	[BACKUP_COMMAND_2] [nvarchar](max) NULL,
	[CONFIG_SIZE_2] [int] NULL,
	[BACKUP_COMMAND_3] [nvarchar](max) NULL,
	[CONFIG_SIZE_3] [int] NULL
)
";

            // A plain index is not unique, so several task rows may name the same machine.
            const string SQLCreateIndexOnMachine = @"
CREATE INDEX [IX_NAME] ON [dbo].[VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK] ([MACHINE] ASC)
";

            List<string> sql = new List<string>();

            sql.Add(SQLCreateTable);
            sql.Add(SQLCreateIndexOnMachine);

            return sql.ToArray();
            #endregion
        }
    }
}
