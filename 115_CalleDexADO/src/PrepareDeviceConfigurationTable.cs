/*
 * Defines the backup table for device configurations by giving the base preparer its creation
 * statements and the model type name that its overrides ask for.
 */
using System.Collections.Generic;
using System.Linq;

namespace CalleDex.ADO
{
    public class PrepareDeviceConfigurationTable : Common.PrepareSqlTables
    {
        public PrepareDeviceConfigurationTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_DEVICE_CONFIGURATION_BACKUP")
        {
        }
        public override string GetSchemaCheckObjectName()
        {
            // typeof(...).Name gives the bare class name with no namespace, so renaming the model
            // class changes this value.
            return typeof(QuaroVia.Models.DeviceConfigurationTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var returnValue = new List<string>();
            returnValue.Add(@"
CREATE TABLE [dbo].[VALNEVO_DEVICE_CONFIGURATION_BACKUP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MACHINE] [nvarchar](256) NOT NULL,
	[INDEX] [int] NOT NULL,
	[COMMAND] [nvarchar](256) NULL,
	[BACKUPUTC] [datetime2](7) NOT NULL,
	[BACKUP] [nvarchar](max) NULL,
	[CHANGES] [nvarchar](max) NULL
)
");
            // This must run after CREATE TABLE because it needs the table. MACHINE is not unique,
            // so the index allows several backups per machine.
            returnValue.Add(@"
CREATE INDEX [IX_NAME] ON [dbo].[VALNEVO_DEVICE_CONFIGURATION_BACKUP] ([MACHINE] ASC)
");
            return returnValue.ToArray();
        }
    }
}
