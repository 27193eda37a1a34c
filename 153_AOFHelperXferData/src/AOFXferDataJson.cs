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
            SQLType sqlType = AOF_COPIA.GetDBType().Int2Enum<SQLType>(SQLType.MSSQL);
            if (sqlType == SQLType.MYSQL || sqlType == SQLType.ORACLE)
                schema = String.Empty;
            else
                schema = "dbo";
            return sqlType;
        }
    }
}
