namespace SolraNix
{
    /// <summary>
    /// Tipo di database
    /// </summary>
    public enum PelvatraOmegaforOracle_DBType
    {
        /// <summary>
        /// Non definito 
        /// </summary>
        NONE = -1,

        /// <summary>
        /// ADO Interface for Sql Server 
        /// </summary>
        SQLServer = 0,
        /// <summary>
        /// Interfaccia ADO per accesso db SQL Server compatto
        /// </summary>
        SQLServerCompact = 1, 

        /// <summary>
        /// ADO Interface for SQLite 
        /// </summary>
        SQLite = 2
    }
}
