/*
 * Defines a child table of VALNEVO_NETWORK_GROUP in which each row names an engine and a rank for
 * one group. Like the other preparers, it gives the base class a table name, a schema-check name
 * and its creation statements.
 */
#region Header

using QuaroVia.Models;

using System.Collections.Generic;
using System.Linq;

using AlbeLor.Common;


#endregion // Using

namespace AlbeLor.ADO
{
    public class PrepareNetworkGroupPreferredEngineTable : PrepareSqlTables
    {
        public PrepareNetworkGroupPreferredEngineTable(string connectionString) 
            : base(connectionString, null, "VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(NetworkGroupPreferredEngineTable).Name;
        }

        #region Table Structure

        protected override string[] GetCreationScript()
        {
            // ENGINE and RANK are both required, but no constraint here keeps ranks distinct
            // within one group. The index name MOTHER_UUID is reused on other tables; SQL Server
            // scopes index names to their table, so these do not clash.
            return new List<string>()
            {
            @"
CREATE TABLE [VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[ENGINE] [nvarchar](256) NOT NULL,
	[RANK] [int] NOT NULL
)
",

@"
ALTER TABLE [VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE] ADD CONSTRAINT [FK_WELVOTO_NETWORKGROUPPREFERREDENGINE_NETWORKGROUP_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [VALNEVO_NETWORK_GROUP] ([UUID])
ON DELETE CASCADE
",

@"
CREATE INDEX [MOTHER_UUID] ON [VALNEVO_NETWORK_GROUP_PREFERRED_ENGINE] ([MOTHER_UUID] ASC)
",
            }.ToArray();
        }
        #endregion // Table Structure
    }
}
