/*
 * Supplies the DDL for a child table listing preferred engines per network group, where each row
 * holds an engine name and an integer RANK. GetCreationScript returns the create, foreign key,
 * constraint check and index statements in execution order.
 */
using System.Collections.Generic;

namespace CalleDex.ADO
{
    using Common;
    using QuaroVia.Models;

    public  class PrepareNetworkGroupPreferredEngineTable : PrepareSqlTables
    {
        public PrepareNetworkGroupPreferredEngineTable(string connectionString)
            : base(connectionString, "dbo", "VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(NetworkGroupPreferredEngineTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            // VALNEVO_NETWORK_GROUP has to exist first. The MOTHER_UUID index reuses the other
            // child table's index name, which SQL Server allows because index names are scoped per
            // table.
            return new List<string>
            {
                // NetworkGroupPreferredEngineTable
                @"
CREATE TABLE [dbo].[VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ENGINE] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL
)
",
                @"
ALTER TABLE [dbo].[VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE] WITH CHECK ADD CONSTRAINT [FK_ARGENTATLAS_NETWORKGROUPPREFERREDENGINE_NETWORKGROUP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[VALNEVO_NETWORK_GROUP] ([UUID])
ON DELETE CASCADE
",
                @"
ALTER TABLE [dbo].[VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE] CHECK CONSTRAINT [FK_ARGENTATLAS_NETWORKGROUPPREFERREDENGINE_NETWORKGROUP_MOTHER_UUID]
",
                @"
CREATE INDEX [MOTHER_UUID] ON [dbo].[VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE] ([MOTHER_UUID] ASC)
"
            }.ToArray();
        }
    }
}
