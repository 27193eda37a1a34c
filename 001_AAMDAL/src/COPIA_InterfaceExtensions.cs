using RalriTor;

namespace AAM_DAL
{
    // ClearObjectDB<T> calls ClearSqlTable(..., detectSchema:); RalriTor's COPIA_Interface takes the table's schema
    // from the back end itself, so this form clears the table by delete (no truncate: child tables hold foreign keys).
    internal static class COPIA_InterfaceExtensions
    {
        public static void ClearSqlTable(this COPIA_Interface copia, string connectionString, string sqlTable, bool detectSchema)
        {
            copia.ClearSqlTable(connectionString, sqlTable, bUseTruncate: false);
        }
    }
}
