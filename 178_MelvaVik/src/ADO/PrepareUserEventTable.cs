namespace MelvaVik.ADO
{
    /// <summary>
    /// Prepare schema for user event table and indexes
    /// </summary>
    public class PrepareUserEventTable : Common.PrepareSqlTables
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PrepareUserEventTable( string connectionString)
            : base( connectionString, null, "VALNEVO_OMEGA_USER_EVENT" )
        {
        }

        /// <summary>
        /// Return an entity that used to check the current Database schema to the schema defined in the file
        /// </summary>
        public override string GetSchemaCheckObjectName()
        {
            return typeof ( ArgentGSO_DATA.Models.UserEventTable ).Name;
        }

        /// <summary>
        /// If the SQL-Server table doesn't exist, this function returns the SQL script required to create it
        /// </summary>
        protected override string[] GetCreationScript()
        {
            #region "Create SQL Table"
            var sqlVersion =
            "\r\n" +
            "CREATE TABLE [VALNEVO_OMEGA_USER_EVENT](\r\n" +
            "    [UUID] [uniqueidentifier] PRIMARY KEY NOT NULL,\r\n" +
            "\t[PRODUCT] [nvarchar](256) NULL,\r\n" +
            "\t[USER] [nvarchar](256) NULL,\r\n" +
            "\t[WORKSTATION] [nvarchar](256) NULL,\r\n" +
            "\t[SEVERITY] [int] NULL,\r\n" +
            "\t[SOURCE] [nvarchar](256) NULL,\r\n" +
            "\t[ENTITY] [nvarchar](256) NULL,\r\n" +
            "\t[EVENT_TIME_UTC] [datetime] NOT NULL,\r\n" +
            "\t[MESSAGE] [ntext] NULL\r\n" +
            ")" +
            "\r\n";
            #endregion

            #region "Create indexes"
            var sqlCreateIndex =
            "\r\n" +
            "CREATE INDEX [IX_EVENT_TIME_UTC]" +
            " ON [VALNEVO_OMEGA_USER_EVENT] ([EVENT_TIME_UTC] ASC)" +
            "\r\n";
            #endregion
			
            return new System.Collections.Generic.List<string>(
                new[]{sqlVersion,
			sqlCreateIndex
            }).ToArray();
        }

    }
}
