/*
 * Supplies the DDL for VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE, a child of VALNEVO_NETWORK_GROUP
 * holding ENGINE names with an integer RANK per group. GetCreationScript returns the CREATE TABLE
 * and then an index on MOTHER_UUID.
 */
using System.Collections.Generic;
using QuaroVia.Models;
using FenleRo.Common;

namespace FenleRo.ADO
{
    public class PrepareNetworkGroupPreferredEngineTable : PrepareSqlTables
    {
        public PrepareNetworkGroupPreferredEngineTable(string connectionString)
            : base(connectionString, null, "VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return nameof(NetworkGroupPreferredEngineTable);
        }

        protected override string[] GetCreationScript()
        {
            // Creating this table fails unless VALNEVO_NETWORK_GROUP already exists, because of
            // the foreign key, and deleting a group cascades to its engine rows. No constraint
            // makes RANK or ENGINE unique within a group.
            return new List<string>
            {
                @"
CREATE TABLE [VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ENGINE] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL,

	CONSTRAINT [FK_ARGENTATLAS_NETWORKGROUPPREFERREDENGINE_NETWORKGROUP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [VALNEVO_NETWORK_GROUP] ([UUID])
	ON DELETE CASCADE
)
",
                @"
CREATE INDEX [MOTHER_UUID_9F72B2AC-8D3F-469C-9C6E-16B784904D4A] ON [VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
