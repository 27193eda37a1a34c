/*
 * Picks the database type and connection string for JSON data transfer and sets the schema to
 * match before the data is moved.
 */
namespace PelreVel.XferData
{
    using PelvatraAtlas_COPIA = JalroRio.PelvatraAtlas_COPIA;
    using DrareVel;
    using RalriTor;

    public abstract class PelvatraAtlasXferDataJson : RalriTor.OmegaXferDataJson
    {
        /// <inheritdoc/>
        public override DrareVel.SQLType GetSqlType(out string connectionString)
        {
            connectionString = PelvatraAtlas_COPIA.GetConnectionString();
            DrareVel.SQLType sqlType = DrareVel.Int2EnumExtension.Int2Enum(PelvatraAtlas_COPIA.GetDBType(), DrareVel.SQLType.SQLServer);
            // MySQL and SQLite get an empty schema. Every other type, including the SQLServer
            // value passed to Int2Enum, gets "dbo", so the schema field changes on each call.
            if (sqlType == DrareVel.SQLType.MYSQL || sqlType == DrareVel.SQLType.SQLite)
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
