/*
 * Builds the schema for the one backup settings row an entity may have, keyed by the entity's UUID
 * and deleted by cascade with it. The row holds a communication option, source and destination
 * paths, and three fixed slots of command settings as columns rather than child rows. A fourth
 * command would therefore need new columns.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
	public class PrepareIpDeviceBackupTable : PrepareSqlTables
	{
		public PrepareIpDeviceBackupTable(string connectionString)
			: base(connectionString, null, "VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP")
		{
		}

		public override string GetSchemaCheckObjectName()
		{
			return typeof(IpDeviceBackupTable).Name;
		}

		protected override string[] GetCreationScript()
		{
			// Each numbered slot repeats the same six columns. The ignore-lines count and the skip
			// flag are NOT NULL in every slot, so an insert must fill them even for unused slots,
			// while the command itself may be NULL.
			return new List<string>() { @"
CREATE TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[IP_BACKUP_COMM_OPTION] [int] NOT NULL,
	[IP_BACKUP_SCP_SOURCE_PATH] [ntext] NULL,
	[IP_BACKUP_SCP_DESTINATION_PATH] [ntext] NULL,
	[IP_BACKUP_SCP_APPEND_DATETIME_SUFIX] [bit] NOT NULL,
	[IP_BACKUP_SCP_TEST_CHANGE] [bit] NOT NULL,
	[IP_BACKUP_KEEP_LAST_VERSIONS] [int] NULL,
	[IP_BACKUP_COMMAND_1] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_TIMEOUT_1] [int] NULL,
	[IP_BACKUP_IGNORE_LINES_1] [int] NOT NULL,
	[IP_BACKUP_VALIDATOR_1] [nvarchar](256) NULL,
	[IP_BACKUP_SKIP_BEFORE_VALIDATOR_1] [bit] NOT NULL,
	[IP_BACKUP_IGNORE_LINE_PATTERN_1] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_2] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_TIMEOUT_2] [int] NULL,
	[IP_BACKUP_IGNORE_LINES_2] [int] NOT NULL,
	[IP_BACKUP_VALIDATOR_2] [nvarchar](256) NULL,
	[IP_BACKUP_SKIP_BEFORE_VALIDATOR_2] [bit] NOT NULL,
	[IP_BACKUP_IGNORE_LINE_PATTERN_2] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_3] [nvarchar](256) NULL,
	[IP_BACKUP_COMMAND_TIMEOUT_3] [int] NULL,
	[IP_BACKUP_IGNORE_LINES_3] [int] NOT NULL,
	[IP_BACKUP_VALIDATOR_3] [nvarchar](256) NULL,
	[IP_BACKUP_SKIP_BEFORE_VALIDATOR_3] [bit] NOT NULL,
	[IP_BACKUP_IGNORE_LINE_PATTERN_3] [nvarchar](256) NULL
)
",@"
ALTER TABLE [VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP] ADD CONSTRAINT [FK_ARGENTATLAS_IPDEVICEBACKUP_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
REFERENCES [VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
"
}.ToArray();
		}
	}
}
