/*
 * Supplies the DDL for VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY, a child table of vendor/key/value
 * rows whose MOTHER_UUID points at a row of VALNEVO_NETWORK_GROUP. GetCreationScript returns the
 * CREATE TABLE followed by a non-unique index on MOTHER_UUID.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using FenleRo.Common;

namespace FenleRo.ADO
{
    public class PrepareNetworkGroupExtendedPropertyTable : PrepareSqlTables
    {
        public PrepareNetworkGroupExtendedPropertyTable(string connectionString)
            : base(connectionString, null, "VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return nameof(NetworkGroupExtendedPropertyTable);
        }

        protected override string[] GetCreationScript()
        {
            // The foreign key needs VALNEVO_NETWORK_GROUP to exist when this runs. ON DELETE
            // CASCADE removes a group's property rows when the group row is deleted. No constraint
            // stops one group from holding the same KEY twice.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[VENDOR] [nvarchar](256) NULL,
	[KEY] [nvarchar](256) NULL,
	[VALUE] [ntext] NULL,

	CONSTRAINT [FK_ARGENTATLAS_NETWORKGROUPEXTENDEDPROPERTY_NETWORKGROUP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_NETWORK_GROUP] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_7C9A3BE6-4D0A-4E6C-8B08-3459F68D7E5B] ON [VALNEVO_NETWORK_GROUP_EXTENDED_PROPERTY] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
