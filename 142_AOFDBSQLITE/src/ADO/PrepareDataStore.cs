/*
 * Supplies creation SQL for three tables: the datastore table, a custom interval table whose rows
 * point to a datastore through MOTHER_UUID, and a key/value configuration table. Each class gives
 * the PrepareSqlTables base its connection string and table name, and reports a model type name
 * for the schema check. Each returns CREATE TABLE followed by CREATE INDEX on the same table, in
 * that order. The custom interval table references the datastore table by name, with ON DELETE
 * CASCADE.
 */
using System.Linq;
using System.Security.Principal;
using System.Collections.Generic;

using AOF_DB_SQLITE.Common;
using AOF_DATA;
using AOF_DATA.Models;

namespace AOF_DB_SQLITE.ADO
{
    /// <summary>
    /// Create datastore, and custom interval tables.
    /// </summary>
    public class PrepareDataStoreTable : PrepareSqlTables
    {
        /// <summary>
        /// The table name given here must match the one written in both SQL strings below.
        /// </summary>
        public PrepareDataStoreTable(string connectionString) : base(connectionString,null, "PELVATRA_FORECASTER_DATASTORE")
        {
        }

         public override string GetSchemaCheckObjectName()
        {
            // Yields the simple name "DataStoreTable".
            return typeof(DataStoreTable).Name;
        }

        /// <summary>
        /// Table first, then the unique NAME index that depends on it.
        /// </summary>
        protected override string[] GetCreationScript()
        {
            var result = new List<string>
            {
                SqlCreatePart1,
                SqlCreatePart2
            };

            return result.ToArray();
        }

        #region Create Datastore Table
        /// <summary>
        /// Connection settings such as SQL_SERVER, SQL_DATABASE, the logon columns and SQL_SCHEMA
        /// sit beside retention settings. SHARDING, SHARDING_UNIT, SAVE_RAW_DATA,
        /// KEEP_RAW_SHARDING, KEEP_SLA_INTERVAL, TRUSTSERVERCERTIFICATE and ENCRYPT are NOT NULL,
        /// while LAST_USED_UTC may stay NULL.
        /// </summary>
        string SqlCreatePart1 =
            @"
CREATE TABLE [PELVATRA_FORECASTER_DATASTORE](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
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
	[LOCK_TIME_UTC] [datetime] NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL,
	[NAME] [nvarchar](256) NOT NULL,
	[GROUP_ACCESS] [int] NULL,
	[OTHER_ACCESS] [int] NULL,
	[BUNDLED] [bit] NOT NULL,
	[DESCRIPTION] [ntext] NULL,
	[FOLDER_PATH] [nvarchar](512) NULL,
	[SQL_SERVER] [nvarchar](256) NULL,
	[SQL_DATABASE] [nvarchar](256) NULL,
	[SQL_LOGON_USER] [nvarchar](256) NULL,
	[SQL_LOGON_PASSWORD] [nvarchar](256) NULL,
	[TRUSTSERVERCERTIFICATE] [bit] NOT NULL,
	[ENCRYPT] [bit] NOT NULL,
	[SQL_SCHEMA] [nvarchar](256) NULL,
	[SHARDING] [int] NOT NULL,
	[SHARDING_UNIT] [int] NOT NULL,
	[SAVE_RAW_DATA] [int] NOT NULL,
	[KEEP_RAW_SHARDING] [int] NOT NULL,
	[KEEP_SLA_INTERVAL] [int] NOT NULL,
	[LAST_USED_UTC] [datetime] NULL
)
";

        /// <summary>
        /// Datastore names are unique, so inserting a row with an existing NAME fails.
        /// </summary>
        string SqlCreatePart2 =
            @"
CREATE UNIQUE INDEX [IX_NAME_2BB59E85-88E6-40B1-8BB5-BF71D8BA7B1F] ON [PELVATRA_FORECASTER_DATASTORE] ([NAME] ASC)
";
        #endregion
    }
};

namespace AOF_DB_SQLITE.ADO
{
    /// <summary>
    /// Create datastore, and custom interval tables.
    /// </summary>
    public class PrepareDataStoreCustomIntervalTable : PrepareSqlTables
    {
        /// <summary>
        /// This table name must match the SQL below.
        /// </summary>
        public PrepareDataStoreCustomIntervalTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(DataStoreCustomIntervalTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var result = new List<string>
            {
                SqlCreatePart1,
                SqlCreatePart2
            };

            return result.ToArray();
        }

        #region Create Datastore Custom Interval Table
        /// <summary>
        /// Each row adds one INTERVAL with its INTERVAL_UNIT and KEEP_SHARDING value to one
        /// datastore, and every column is NOT NULL. Deleting the datastore cascades to these rows
        /// when foreign keys are enforced.
        /// </summary>
        string SqlCreatePart1 =
            @"
CREATE TABLE [PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[MOTHER_UUID] [uniqueidentifier] NOT NULL,
	[INTERVAL] [int] NOT NULL,
	[INTERVAL_UNIT] [int] NOT NULL,
	[KEEP_SHARDING] [int] NOT NULL,

	CONSTRAINT [FK_AOF_DATASTORECUSTOMINTERVAL_DATASTORE_MOTHER_UUID] FOREIGN KEY([MOTHER_UUID])
	REFERENCES [PELVATRA_FORECASTER_DATASTORE] ([UUID])
	ON DELETE CASCADE
)
";

        /// <summary>
        /// Not unique, so one datastore may own several custom intervals.
        /// </summary>
        string SqlCreatePart2 =
            @"
CREATE INDEX [MOTHER_UUID_1A115D20-5869-4A5D-ABFC-7DDFD7F7A79D] ON [PELVATRA_FORECASTER_DATASTORE_CUSTOM_INTERVAL] ([MOTHER_UUID] ASC)
";
        #endregion
    }
};

namespace AOF_DB_SQLITE.ADO
{
    public class PrepareConfigTable : PrepareSqlTables
    {
        public PrepareConfigTable(string connectionString) : base(connectionString, null, "PELVATRA_FORECASTER_CONFIGURATION")
        {
        }

        public override string GetSchemaCheckObjectName()
        {
            return typeof(ConfigTable).Name;
        }

        protected override string[] GetCreationScript()
        {
            var result = new List<string>
            {
                SqlCreatePart1,
                SqlCreatePart2
            };

            return result.ToArray();
        }

        #region Create Configuration Table
        /// <summary>
        /// This table has no lock columns, unlike the datastore and bookmark tables. KEY_NAME is
        /// required, while KEY_VALUE and KEY_TYPE may be NULL.
        /// </summary>
        string SqlCreatePart1 =
            @"
CREATE TABLE [PELVATRA_FORECASTER_CONFIGURATION](
    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,
	[CREATE_TIME_UTC] [datetime] NOT NULL,
	[CREATE_USER] [nvarchar](256) NULL,
	[CREATE_MACHINE] [nvarchar](256) NULL,
	[CREATE_DOMAIN] [nvarchar](256) NULL,
	[MODIFY_TIME_UTC] [datetime] NOT NULL,
	[MODIFY_USER] [nvarchar](256) NULL,
	[MODIFY_MACHINE] [nvarchar](256) NULL,
	[MODIFY_DOMAIN] [nvarchar](256) NULL,
	[MD5_CHECKSUM] [nvarchar](32) NOT NULL,
	[ROWVERSION] [timestamp] NULL,
	[KEY_NAME] [nvarchar](256) NOT NULL,
	[KEY_VALUE] [ntext] NULL,
	[KEY_TYPE] [int] NULL
)
";

        /// <summary>
        /// The unique index on KEY_NAME stores each configuration key at most once, so an insert
        /// with an existing KEY_NAME fails.
        /// </summary>
        string SqlCreatePart2 =
            @"
CREATE UNIQUE INDEX [IX_NAME_A40103A0-30A1-4B59-BA29-ADAC60309231] ON [PELVATRA_FORECASTER_CONFIGURATION] ([KEY_NAME] ASC)
";
        #endregion
    }
};
