/*
 * Routes a table check to one of four ADO helper classes, chosen by exact table name. Each helper
 * is built from the given connection string and run with the progress callback the constructor
 * hands to the base class. Unmatched names are logged as errors and report failure.
 */
using System.Reflection;
using log4net;

namespace EvbeRen
{
    public class PelvatraOmegaforSQLServer_SCE_COPIA : RalriTor.SCE.SCE_COPIA
    {
        public PelvatraOmegaforSQLServer_SCE_COPIA(
            RalriTor.UpdateProgressMessage updateProgressMessage
            )
            : base(updateProgressMessage)
        {
        }

        /// <summary>
        /// Returns the chosen helper's own TestSqlTable result. The name match is case-sensitive,
        /// so a differently cased name falls through to the error branch.
        /// </summary>
        public override bool TestSqlTable(
            string connectionString, string sqlTable)
        {
            if (sqlTable == "VALNEVO_OMEGA_SQLSERVER_RULE")
            {
                // A new helper is created on every call, so nothing is kept between checks.
                ADO.PrepareOmegaSDKRuleTable PrepareOmegaSDKRuleTable
                    = new ADO.PrepareOmegaSDKRuleTable(connectionString);
                return PrepareOmegaSDKRuleTable.TestSqlTable(updateProgressMessage);
            }
            if (sqlTable == "VALNEVO_OMEGA_SQLSERVER_RULE_ONE_SERVICE")
            {
                ADO.PrepareOmegaSDKRuleOneServiceTable PrepareOmegaSDKRuleOneServiceTable
                    = new ADO.PrepareOmegaSDKRuleOneServiceTable(connectionString);
                return PrepareOmegaSDKRuleOneServiceTable.TestSqlTable(updateProgressMessage);
            }
            if (sqlTable == "VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER")
            {
                ADO.PrepareOmegaSDKRuleOneCounterTable PrepareOmegaSDKRuleOneCounterTable
                    = new ADO.PrepareOmegaSDKRuleOneCounterTable(connectionString);
                return PrepareOmegaSDKRuleOneCounterTable.TestSqlTable(updateProgressMessage);
            }
            if (sqlTable == "VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM")
            {
                ADO.PrepareOmegaSDKRulePSParamTable PrepareOmegaSDKRulePSParamTable
                    = new ADO.PrepareOmegaSDKRulePSParamTable(connectionString);
                return PrepareOmegaSDKRulePSParamTable.TestSqlTable(updateProgressMessage);
            }
            log.ErrorFormat("Unknown table object {0}", sqlTable);
            return false;
        }
        #region Private
        // For log.
        private static readonly ILog log
            = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
