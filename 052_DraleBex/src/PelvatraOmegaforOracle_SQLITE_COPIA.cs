/*
 * Routes a table check for a fixed set of rule table names to the matching preparer object from
 * the ADO namespace, built on the given connection string, and returns that preparer's result. It
 * extends a base copy class, handing the progress callback to the base constructor and then
 * passing the base's updateProgressMessage member to every check. Names outside the set are logged
 * as errors and yield false.
 */
using System;
using System.Reflection;

namespace DraleBex
{
    public class PelvatraOmegaforOracle_SQLITE_COPIA : RalriTor.SQLITE.SQLITE_COPIA
    {
        public PelvatraOmegaforOracle_SQLITE_COPIA(RalriTor.UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage) { }

        public override bool TestSqlTable(string connectionString, String sqlTable)
        {
            // Matching is exact and case-sensitive, because a string switch compares ordinally, so
            // a null or differently cased name reaches the default branch.
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_ORACLE_RULE":
                    // Each call builds a new preparer, so nothing is cached between checks.
                    ADO.PrepareOmegaSDKRuleTable prepareOmegaSDKRuleTable = new ADO.PrepareOmegaSDKRuleTable(connectionString);
                    return prepareOmegaSDKRuleTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE":
                    ADO.PrepareOmegaSDKRuleOneServiceTable prepareOmegaSDKRuleOneServiceTable = new ADO.PrepareOmegaSDKRuleOneServiceTable(connectionString);
                    return prepareOmegaSDKRuleOneServiceTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_ORACLE_RULE_ONE_COUNTER":
                    ADO.PrepareOmegaSDKRuleOneCounterTable prepareOmegaSDKRuleOneCounterTable = new ADO.PrepareOmegaSDKRuleOneCounterTable(connectionString);
                    return prepareOmegaSDKRuleOneCounterTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM":
                    ADO.PrepareOmegaSDKRulePSParamTable prepareOmegaSDKRulePSParamTable = new ADO.PrepareOmegaSDKRulePSParamTable(connectionString);
                    return prepareOmegaSDKRulePSParamTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM":
                    ADO.PrepareOmegaSDKRuleQueryParamTable prepareOmegaSDKRuleQueryParamTable = new ADO.PrepareOmegaSDKRuleQueryParamTable(connectionString);
                    return prepareOmegaSDKRuleQueryParamTable.TestSqlTable(updateProgressMessage);
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }
        /// <summary>
        /// The logger is named after the declaring type and is created once per class.
        /// </summary>
        private static readonly log4net.ILog log = 
      log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
