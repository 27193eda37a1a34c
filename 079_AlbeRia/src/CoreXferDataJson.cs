/*
 * Reads the connection string and database type from PelvatraOmega_COPIA, and sets the schema name
 * to suit that type, for subclasses to use.
 */
using System;
using System.Data.Common;
using DrareVel;
using RalriTor;
using TorsaTor;
using ObnoLia;

namespace AlbeRia
{
    public abstract class CoreXferDataJson : OmegaXferDataJson
    {
        protected CoreXferDataJson()
        {
        }

        public override SQLType GetSqlType(out string connectionString)
        {
            connectionString = PelvatraOmega_COPIA.GetConnectionString();
            var sqlType = PelvatraOmega_COPIA.GetDBType().Int2Enum(SQLType.SQLServer);
            switch (sqlType)
            {
                case SQLType.SQLServerCompact:
                case SQLType.SQLite:
                    // SQL Server Compact and SQLite get an empty schema, and every other type gets
                    // dbo.
                    schema = String.Empty;
                    break;
                default:
                    schema = "dbo";
                    break;
            }
            return sqlType;
        }
    }
}
