/*
 * Reads the connection string and database type from CAL_COPIA, converts the type to SQLType, and
 * sets the inherited schema field to dbo for SQL Server and to empty otherwise.
 */
using CAL_DAL;
using DrareVel;
using RalriTor;
using System;

namespace ValdaBex.DataSync
{
    public abstract class PelvatraCalendarXferDataJson : OmegaXferDataJson
    {
        public override SQLType GetSqlType(out String connectionString)
        {
            connectionString = CAL_COPIA.GetConnectionString();
            SQLType sqlType = CAL_COPIA.GetDBType().Int2Enum<SQLType>(SQLType.SQLServer);
            if (sqlType == SQLType.SQLServer)
                schema = "dbo";
            else
                schema = String.Empty;
            return sqlType;
        }
    }
}
