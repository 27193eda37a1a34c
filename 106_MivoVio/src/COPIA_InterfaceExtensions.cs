using RalriTor;

namespace MivoVio
{
    // ClearObjectDB<T> calls ClearSqlTable(connectionString, table) and passes bUseTruncate only where it is false
    // (tables other tables refer to); RalriTor's COPIA_Interface takes it always: the short form truncates.
    internal static class COPIA_InterfaceExtensions
    {
        public static void ClearSqlTable(this COPIA_Interface copia, string connectionString, string sqlTable)
        {
            copia.ClearSqlTable(connectionString, sqlTable, true);
        }
    }
}
