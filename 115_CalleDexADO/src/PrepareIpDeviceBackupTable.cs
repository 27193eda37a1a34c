/*
 * Defines backup settings stored one-to-one with entities. The foreign key sits on the primary key
 * UUID itself, so a row can exist only for an entity with the same UUID, and each entity has at
 * most one.
 */
using System.Collections.Generic;
using System.Linq;

namespace CalleDex.ADO
{
    public class PrepareIpDeviceBackupTable : Common.PrepareSqlTables
    {
        public PrepareIpDeviceBackupTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
            return typeof(QuaroVia.Models.IpDeviceBackupTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var returnValue = new List<string>();
            // The command settings repeat in three numbered slots, each with the same six columns.
            // The NOT NULL columns have no defaults, so every insert must supply the option, the
            // two bit flags and each slot's ignore-lines count and skip flag, even for a slot that
            // is unused.
            returnValue.Add(@"
CREATE TABLE [dbo].[VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[IP_BACKUP_COMM_OPTION] [int] NOT NULL,
	[IP_BACKUP_SCP_SOURCE_PATH] [nvarchar](max) NULL,
	[IP_BACKUP_SCP_DESTINATION_PATH] [nvarchar](max) NULL,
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
");
            // UUID doubles as the key to the entity, and ON DELETE CASCADE drops the backup row
            // when its entity is deleted. No extra index is added because the primary key already
            // covers this column.
            returnValue.Add(@"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_IPDEVICEBACKUP_ENTITY_MOTHER_UUID] FOREIGN KEY([UUID])
REFERENCES [dbo].[VALNEVO_CMDBX_ENTITY] ([UUID])
ON DELETE CASCADE
");
            returnValue.Add(@"
ALTER TABLE [dbo].[VALNEVO_CMDBX_ENTITY_DEVICE_BACKUP] CHECK CONSTRAINT [FK_ARGENTATLAS_IPDEVICEBACKUP_ENTITY_MOTHER_UUID]
");
            return returnValue.ToArray();
        }
    }
}
