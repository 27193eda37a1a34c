namespace MelvaVik.ADO
{
    /// <summary>
    /// Prepare schema for system event table and indexes
    /// </summary>
    public class PrepareSystemEventTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareSystemEventTable( string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_SYSTEM_EVENT" )
        {
        }

        /// <summary>
        /// Return an entity that used to check the current Database schema to the schema defined in the file
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof ( ArgentGSO_DATA.Models.SystemEventTable ).Name;
        }

        /// <summary>
        /// If the SQL-Server table doesn't exist, this function returns the SQL script required to create it
        /// </summary>
        protected override string[] GetCreationScript()
        {
            #region "Create SQL Table"
            var sqlVersion =
            "\r\n" +
            "CREATE TABLE [VALNEVO_OMEGA_SYSTEM_EVENT](\r\n" +
            "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
            "\t[CREATE_TIME_UTC] [datetime] NOT NULL,\r\n" +
            "\t[CREATE_USER] [nvarchar](256) NULL,\r\n" +
            "\t[CREATE_MACHINE] [nvarchar](256) NULL,\r\n" +
            "\t[CREATE_DOMAIN] [nvarchar](256) NULL,\r\n" +
            "\t[MODIFY_TIME_UTC] [datetime] NOT NULL,\r\n" +
            "\t[MODIFY_USER] [nvarchar](256) NULL,\r\n" +
            "\t[MODIFY_MACHINE] [nvarchar](256) NULL,\r\n" +
            "\t[MODIFY_DOMAIN] [nvarchar](256) NULL,\r\n" +
            "\t[MD5_CHECKSUM] [nvarchar](32) NOT NULL,\r\n" +
            "\t[ROWVERSION] [timestamp] NOT NULL,\r\n" +
            "\t[PRODUCT] [nvarchar](256) NOT NULL,\r\n" +
            "\t[MACHINE] [nvarchar](256) NOT NULL,\r\n" +
            "\t[EVENT_TIME_UTC] [datetime] NOT NULL,\r\n" +
            "\t[EVENT_TYPE] [nvarchar](256) NULL,\r\n" +
            "\t[SEVERITY] [int] NULL,\r\n" +
            "\t[FIRST_EVENT_TIME_UTC] [datetime] NOT NULL,\r\n" +
            "\t[RESOLUTION_TIME_UTC] [datetime] NULL,\r\n" +
            "\t[DETAIL] [ntext] NULL\r\n" +
            ")" +
            "\r\n";
            #endregion

            #region "Create indexes"
            var sqlCreateIndex =
            "\r\n" +
            "CREATE INDEX [IX_EVENT_TIME_UTC]" +
            " ON [VALNEVO_OMEGA_SYSTEM_EVENT] ([EVENT_TIME_UTC] ASC)" +
            "\r\n";
            #endregion
			
            return new System.Collections.Generic.List<string>(
                new[]{sqlVersion,
			sqlCreateIndex
            }).ToArray();
        }

    }
}
