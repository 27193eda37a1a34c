/*
 * Supplies the DDL for a child table of vendor, key and value properties attached to network
 * groups through MOTHER_UUID. GetCreationScript returns four statements that must run in order:
 * create the table, add the foreign key, enable it, then index MOTHER_UUID.
 */
using System.Collections.Generic;

namespace CalleDex.ADO
{
    using Common;
    using QuaroVia.Models;

    public  class PrepareNetworkGroupExtendedPropertyTable : PrepareSqlTables
    {
        public PrepareNetworkGroupExtendedPropertyTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(NetworkGroupExtendedPropertyTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key references VALNEVO_NETWORK_GROUP, so that table must already exist.
            // With ON DELETE CASCADE, deleting a network group also deletes its property rows.
            return new List<string>
            {
                // NetworkGroupExtendedPropertyTable
                @"
CREATE TABLE [dbo].[VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,
	[KEY] [nvarchar](256) NULL,
	[VALUE] [nvarchar](max) NULL
)
",
                @"
ALTER TABLE [dbo].[VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_NETWORKGROUPEXTENDEDPROPERTY_NETWORKGROUP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_NETWORK_GROUP] ([UUID])
ON DELETE CASCADE
",
                @"
ALTER TABLE [dbo].[VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY] CHECK CONSTRAINT [FK_ARGENTATLAS_NETWORKGROUPEXTENDEDPROPERTY_NETWORKGROUP_MOTHER_UUID]
",
                @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
