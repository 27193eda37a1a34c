/*
 * Describes the device configuration backup table to the shared preparation base: a fixed table
 * name with a null schema, the model type name used for the schema check, and the statements that
 * build the table. GetCreationScript returns the table definition first and the index second,
 * because the index refers to the table.
 */
using System.Collections.Generic;
using System.Linq;
using QuaroVia;
using QuaroVia.Models;
using RalriTor;
using AlbeLor.Common;

namespace AlbeLor.ADO
{
    public class PrepareDeviceConfigurationTable : Common.PrepareSqlTables
    {
        public PrepareDeviceConfigurationTable(string connectionString)
              : base(connectionString, null, "VALNEVO_DEVICE_CONFIGURATION_BACKUP")
        { }

        public  override string GetSchemaCheckObjectName()
        {
            return typeof(DeviceConfigurationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            #region create VALNEVO_DEVICE_CONFIGURATION_BACKUP table
            List<string> creationScript = new List<string>();
            creationScript.Add
                (@"
CREATE TABLE [VALNEVO_DEVICE_CONFIGURATION_BACKUP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[INDEX] [int] NOT NULL,
	[COMMAND] [nvarchar](256) NULL,
	[BACKUPUTC] [datetime] NOT NULL,
	[BACKUP] [ntext] NULL,
	[CHANGES] [ntext] NULL
)
"
                );
            // The index on MACHINE is not unique, so one machine can have many backup rows.
            creationScript.Add
                (@"
CREATE INDEX [IX_NAME] ON [VALNEVO_DEVICE_CONFIGURATION_BACKUP] ([MACHINE] ASC)
"
                );
            #endregion

            return creationScript.ToArray();
        }
    }
}
