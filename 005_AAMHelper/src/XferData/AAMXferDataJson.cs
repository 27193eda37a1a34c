/*
 * Supplies the transfer classes with the connection string and database type from AAM_COPIA, and
 * sets the schema to empty for SQLite and SQL Server Compact and to dbo otherwise.
 */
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
            SQLType sqlType = AAM_COPIA.GetDBType().Int2Enum(SQLType.SQLServer);
            if (sqlType == SQLType.SQLite || sqlType == SQLType.SQLServerCompact)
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
