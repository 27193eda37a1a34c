/*
 * Supplies the DDL for the network group table, the parent that the extended property and
 * preferred engine tables reference through their MOTHER_UUID foreign keys. The constructor binds
 * schema dbo and the table name, and GetSchemaCheckObjectName reports the model type name.
 * GetCreationScript returns the CREATE TABLE statement followed by a unique NAME index.
 */
using System.Collections.Generic;

namespace CalleDex.ADO
{
    using Common;
    using QuaroVia.Models;

    public  class PrepareNetworkGroupTable : PrepareSqlTables
    {
        public PrepareNetworkGroupTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_NETWORK_GROUP")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(NetworkGroupTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // This script has to run before the scripts of both child tables, because their
            // foreign key statements name this table. Deleting a row here cascades to their rows.
            return new List<string>
            {
                // NetworkGroupTable
                @"
CREATE TABLE [dbo].[VALNEVO_NETWORK_GROUP](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime2](7) NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime2](7) NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[LOCK_STATUS] [int] NULL,
	[LOCK_COMPONENT] [int] NULL,
	[LOCK_USER_TYPE] [int] NULL,
	[LOCK_USER] [nvarchar](256) NULL,
	[LOCK_DOMAIN] [nvarchar](256) NULL,
	[LOCK_MACHINE] [nvarchar](256) NULL,
	[LOCK_MODULE] [nvarchar](256) NULL,
	[LOCK_PROCESS_ID] [int] NULL,
	[LOCK_THREAD_ID] [int] NULL,
	[LOCK_TIME_UTC] [datetime2](7) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NOT NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[DESCRIPTION] [nvarchar](max) NULL,
	[LOCATION] [nvarchar](256) NULL,
	[CONTACT] [nvarchar](256) NULL,
	[VMWARE] [nvarchar](256) NULL,
	[AZURE] [nvarchar](256) NULL,
	[XENSERVER] [nvarchar](256) NULL,
	[HYPERV] [nvarchar](256) NULL,
	[SNMP] [nvarchar](256) NULL
)
",
                @"
CREATE UNIQUE INDEX [IX_NAME] ON [dbo].[VALNEVO_NETWORK_GROUP] ([NAME] ASC)
"
            }.ToArray();
        }
    }
}
