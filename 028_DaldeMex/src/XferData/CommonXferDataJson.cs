using DrareVel;
using RalriTor;
using ZalriLix;

namespace DaldeMex.XferData
{
    // Base of the backup/restore classes of the global settings (GSO) tables: the database is the one the GSO data layer was initialized with.
    public abstract class CommonXferDataJson : OmegaXferDataJson
    {
        public override SQLType GetSqlType(out string connectionString)
        {
            connectionString = PelvatraGSO_COPIA.GetConnectionString();
            SQLType sqlType = (SQLType)PelvatraGSO_COPIA.GetDBType();
            schema = sqlType == SQLType.SQLServer ? "dbo" : string.Empty;
            return sqlType;
        }
    }
}
