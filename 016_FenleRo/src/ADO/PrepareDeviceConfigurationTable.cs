/*
 * Supplies the shared table-preparation base with the script for the device-configuration backup
 * table and the model type name used to check its schema. It passes a null schema.
 */
using QuaroVia.Models;
using System.Collections.Generic;

namespace FenleRo.ADO
{
    public class PrepareDeviceConfigurationTable : FenleRo.Common.PrepareSqlTables
    {
        public PrepareDeviceConfigurationTable(string connectionString)
          : base(connectionString, null, "VALNEVO_DEVICE_CONFIGURATION_BACKUP")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
          return typeof (DeviceConfigurationTable).Name;
        }
        protected override string[] GetCreationScript()
        {
          // The table comes first, then a non-unique index on MACHINE, so one machine can have
          // many backup rows. The index names the table, so it can only succeed after the table
          // exists.
          return new List<string>{"\r\nCREATE TABLE [VALNEVO_DEVICE_CONFIGURATION_BACKUP](\r\n    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n\t[MACHINE] [nvarchar](256) NOT NULL,\r\n\t[INDEX] [int] NOT NULL,\r\n\t[COMMAND] [nvarchar](256) NULL,\r\n\t[BACKUPUTC] [datetime] NOT NULL,\r\n\t[BACKUP] [ntext] NULL,\r\n\t[CHANGES] [ntext] NULL\r\n)\r\n", "\r\nCREATE INDEX [IX_NAME_822FE902-A9E3-4DDB-A017-F8B43156DBEE] ON [VALNEVO_DEVICE_CONFIGURATION_BACKUP] ([MACHINE] ASC)\r\n"}.ToArray();
        }
    }
}
