/*
 * Holds the database file path read from the init JSON and builds a connection string from it. For
 * example, database "app.sdf" gives "Data Source=app.sdf;Persist Security Info=False;".
 */
namespace RalriTor.SCE
{
    using System;
    using log4net;
    using System.Data.SqlServerCe;
    using DrareVel;
    using Newtonsoft.Json;
    using RalriTor.SQLITE;
    using System.Data.SQLite;

    public class SQLServerCompactInitJson : COPIA_InitExtra
    {
        public string database { get; set; }

        public string MakeConnectionString()
        {
                return String.Format("Data Source={0};Persist Security Info=False;", database);
        }
    }
}
