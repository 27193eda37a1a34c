/*
 * Checks one named SQL Server table by routing the name to a matching table-preparer class, which
 * runs its own check and reports progress through the shared updateProgressMessage callback. Only
 * the five listed table names are recognised; any other name is logged and yields false.
 */
using RalriTor;
using RalriTor.MSSQL;
using FenroTro.ADO;
using log4net;

namespace FenroTro {
  public class PelvatraOmegaforOracle_MSSQL_COPIA : MSSQL_COPIA {

    #region Public constructors ------------------------------------------------
    public PelvatraOmegaforOracle_MSSQL_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage) {
    }
    #endregion
    #region Public methods -----------------------------------------------------

    public override bool TestSqlTable(string connectionString, string sqlTable) {
      // String switch matching is exact and case-sensitive, so "valnevo_omega_oracle_rule" does
      // not match and falls to default.
      switch (sqlTable) {
        case "VALNEVO_OMEGA_ORACLE_RULE": {
            // A new preparer is built for each call and nothing is cached, so repeated tests
            // reopen work against the connection string.
            PrepareOmegaSDKRuleTable prepareTable = new PrepareOmegaSDKRuleTable(connectionString);
            return prepareTable.TestSqlTable(updateProgressMessage);
          }
        case "VALNEVO_OMEGA_ORACLE_RULE_ONE_COUNTER": {
            PrepareOmegaSDKRuleOneCounterTable prepareTable = new PrepareOmegaSDKRuleOneCounterTable(connectionString);
            return prepareTable.TestSqlTable(updateProgressMessage);
          }
        case "VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE": {
            PrepareOmegaSDKRuleOneServiceTable prepareTable = new PrepareOmegaSDKRuleOneServiceTable(connectionString);
            return prepareTable.TestSqlTable(updateProgressMessage);
          }
        case "VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM": {
            PrepareOmegaSDKRulePSParamTable prepareTable = new PrepareOmegaSDKRulePSParamTable(connectionString);
            return prepareTable.TestSqlTable(updateProgressMessage);
          }
        case "VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM": {
            PrepareOmegaSDKRuleQueryParamTable prepareTable = new PrepareOmegaSDKRuleQueryParamTable(connectionString);
            return prepareTable.TestSqlTable(updateProgressMessage);
          }
        // Unknown names break out and reach the final false, so a caller cannot tell an
        // unrecognised table from a failed check.
        default: {
            log.ErrorFormat("Unknown table object {0}", sqlTable);
            break;
          }
      }
      return false;
    }
    #endregion
    #region Private attributes -------------------------------------------------
    /// <summary>
    /// Logger is named after the declaring type, found by reflection.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    #endregion
  }
}
