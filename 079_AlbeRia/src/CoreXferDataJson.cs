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
            var sqlType = PelvatraOmega_COPIA.GetDBType().Int2Enum(SQLType.UnName);
            switch (sqlType)
            {
                case SQLType.MSSQL:
                case SQLType.SQLITE:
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
