/*
 * Checks whether a named SQL table is ready by matching its name against four known rule tables
 * and handing the check to that table's preparer class. Each preparer is built from the connection
 * string and gets the inherited progress callback; unmatched names are logged and yield false.
 */
using RalriTor.MSSQL;
using log4net;
using RalriTor;
using System.Reflection;
using NorlaNia.ADO;

namespace NorlaNia
{
    public class PelvatraOmegaWebDefender_MSSQL_COPIA : MSSQL_COPIA
    {
        /// <summary>
        /// Logger named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public PelvatraOmegaWebDefender_MSSQL_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage) { }

        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // Matching is exact and case-sensitive, so a name differing only in case falls through
            // to the default branch.
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_WEBDEFENDER_RULE":
                    // A new preparer is created on every call; nothing is cached between checks.
                    var prepareOmegaSDKRuleTable = new PrepareOmegaSDKRuleTable(connectionString);
                    return prepareOmegaSDKRuleTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE":
                    var prepareOneServiceRuleTable = new PrepareOmegaSDKRuleOneServiceTable(connectionString);
                    return prepareOneServiceRuleTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_COUNTER":
                    var prepareOneCounterRuleTable = new PrepareOmegaSDKRuleOneCounterTable(connectionString);
                    return prepareOneCounterRuleTable.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM":
                    var psParamRuleTable = new PrepareOmegaSDKRulePSParamTable(connectionString);
                    return psParamRuleTable.TestSqlTable(updateProgressMessage);

                // A null sqlTable also lands here, because switching on a null string selects the
                // default case.
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }
    }
}
