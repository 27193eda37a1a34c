/*
 * Creates the custom interval table, whose rows belong to a data store row through MOTHER_UUID.
 * GetCreationScript returns the table, its foreign key and an index, in that order, and
 * GetSchemaCheckObjectName returns the DataStoreCustomIntervalTable type name.
 */
using System.Collections.Generic;
using AOF_DATA.Models;
using AOF_DB_SCE.Common;

namespace AOF_DB_SCE.ADO
{
    public class PrepareDataStoreCustomIntervalTable : PrepareSqlTables
    {
        public PrepareDataStoreCustomIntervalTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL") { }

        public override string GetSchemaCheckObjectName() { return typeof(DataStoreCustomIntervalTable).Name; }

        protected override string[] GetCreationScript()
        {
            var list = new List<string>();

            list.Add(@"
CREATE TABLE [PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INTERVAL] [int] NOT NULL,
	[INTERVAL_UNIT] [int] NOT NULL,
	[KEEP_SHARDING] [int] NOT NULL
)
");

            // Requires PELVATRA_FORECASTER_DATASTORE to exist first, and deleting a data store
            // cascades to delete its intervals.
            list.Add(@"
ALTER TABLE [PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL] ADD CONSTRAINT [FK_AOF_DATASTORECUSTOMINTERVAL_DATASTORE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [PELVATRA_FORECASTER_DATASTORE] ([UUID])
ON DELETE CASCADE
");

            // Serves the cascade delete and lookups by parent, since the foreign key alone adds no
            // index.
            list.Add(@"
CREATE INDEX [MOTHER_UUID] ON [PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL] ([MOTHER_UUID] ASC)
");

            return list.ToArray();
        }
    }
}
