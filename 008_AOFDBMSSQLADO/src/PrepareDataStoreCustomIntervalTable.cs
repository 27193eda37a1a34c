/*
 * Defines the SQL Server table of extra intervals attached to a data store. Each row holds an
 * interval, its unit code and a KEEP_SHARDING count, and points to its parent in
 * PELVATRA_FORECASTER_DATASTORE through MOTHER_UUID. The constructor passes the connection string,
 * schema and table name to PrepareSqlTables. GetCreationScript returns the table, a cascading
 * foreign key, the statement enabling it, and an index on MOTHER_UUID, in that order.
 */
using System.Collections.Generic;
using AOF_DATA.Models;
using AOF_DB_MSSQL.Common;

namespace AOF_DB_MSSQL.ADO
{
    public class PrepareDataStoreCustomIntervalTable : PrepareSqlTables
    {
        public PrepareDataStoreCustomIntervalTable(string connectionString)
            : base(connectionString, "dbo", "PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(DataStoreCustomIntervalTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var scripts = new List<string>();
            scripts.Add(
@"
CREATE TABLE [dbo].[PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INTERVAL] [int] NOT NULL,
	[INTERVAL_UNIT] [int] NOT NULL,
	[KEEP_SHARDING] [int] NOT NULL
)
");
            // PELVATRA_FORECASTER_DATASTORE must be created before this statement runs. Deleting a
            // data store removes its custom intervals through ON DELETE CASCADE.
            scripts.Add(
@"
ALTER TABLE [dbo].[PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL] WITH CHECK ADD CONSTRAINT [FK_AOF_DATASTORECUSTOMINTERVAL_DATASTORE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
REFERENCES [dbo].[PELVATRA_FORECASTER_DATASTORE] ([UUID])
ON DELETE CASCADE
"
);
            scripts.Add(
@"
ALTER TABLE [dbo].[PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL] CHECK CONSTRAINT [FK_AOF_DATASTORECUSTOMINTERVAL_DATASTORE_MOTHER_UUID]
"
);
            scripts.Add(
@"
CREATE INDEX [MOTHER_UUID] ON [dbo].[PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL] ([MOTHER_UUID] ASC)
"
);
            return scripts.ToArray();
        }
    }
}
