using DrareVel;
using RalriTor;
using AAM_DAL;

namespace AAMHelper.XferData
{
    public abstract class AAMXferDataJson : OmegaXferDataJson
    {
        public override SQLType GetSqlType(out string connectionString)
        {
            connectionString = AAM_COPIA.GetConnectionString();
            SQLType sqlType = AAM_COPIA.GetDBType().Int2Enum(SQLType.SQLServerType);
            if (sqlType == SQLType.SQLITEType || sqlType == SQLType.MySQLType)
            {
                this.schema = string.Empty;
            }
            else
            {
                this.schema = "dbo";
            }
            return sqlType;
        }
    }
}
