/*
 * Shared base for AOF transfer types that reports the database type and connection string from
 * AOF_COPIA and sets the inherited schema to match.
 */
using System;

using DrareVel;
using RalriTor;
using AOF_DAL;

namespace AOFHelper.XferData
{
    public abstract class AOFXferDataJson : OmegaXferDataJson
    {
        public override SQLType GetSqlType(out String connectionString)
        {
            connectionString = AOF_COPIA.GetConnectionString();
            SQLType sqlType = AOF_COPIA.GetDBType().Int2Enum<SQLType>(SQLType.SQLServer);
            // SQL Server Compact and SQLite get an empty schema, and other types get dbo; schema
            // is set as a side effect of this call.
            if (sqlType == SQLType.SQLServerCompact || sqlType == SQLType.SQLite)
                schema = String.Empty;
            else
                schema = "dbo";
            return sqlType;
        }
    }
}
