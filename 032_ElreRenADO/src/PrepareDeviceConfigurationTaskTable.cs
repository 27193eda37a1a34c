/*
 * Tells the PrepareSqlTables base how to build the device configuration backup task table: the
 * table name through the constructor, the model class name for the schema check, and the SQL
 * statements to run.
 */
using System.Collections.Generic;
using TorsaTor.Models;
using ElreRen.Common;

namespace ElreRen.ADO
{
	public class PrepareDeviceConfigurationTaskTable : PrepareSqlTables
	{
		public PrepareDeviceConfigurationTaskTable(string connectionString) : base(connectionString, null, "VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK") { }

		public override string GetSchemaCheckObjectName()
		{
			return typeof(DeviceConfigurationTaskTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// Creates the table first, then a non-unique index on MACHINE, so one machine may own
			// several task rows. The index has to come second because it names the table.
			return new List<string>
			{		
				@"
CREATE TABLE [VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[LASTRUNTIME] [datetime] NULL,
	[RELATOR] [nvarchar](256) NULL,
	[STATUS] [bit] NULL,
	[BACKUP_COMMAND_1] [ntext] NULL,
	[CONFIG_SIZE_1] [int] NULL,
	[BACKUP_COMMAND_2] [ntext] NULL,
	[CONFIG_SIZE_2] [int] NULL,
	[BACKUP_COMMAND_3] [ntext] NULL,
	[CONFIG_SIZE_3] [int] NULL
)
",
				@"
CREATE INDEX [IX_NAME_78F26FDF-9B5E-46FA-AEF4-0BFD22340909] ON [VALNEVO_DEVICE_CONFIGURATION_BACKUP_TASK] ([MACHINE] ASC)
"
			}.ToArray();
		}
	}
}
