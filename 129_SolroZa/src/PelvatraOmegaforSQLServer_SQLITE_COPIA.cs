/*
 * Checks whether one named SQL table is ready, for a SQLITE_COPIA subclass. It maps the table name
 * to a matching prepare-table helper built from the connection string, and returns that helper's
 * own test result. The progress callback given to the constructor reaches each helper's test
 * through the inherited updateProgressMessage. Unknown names are logged and yield false.
 */
using log4net;
using RalriTor;
using RalriTor.SQLITE;
using System.Security.Cryptography;
using System.Reflection;
using SolroZa.ADO;

namespace SolroZa
{
    public class PelvatraOmegaforSQLServer_SQLITE_COPIA: SQLITE_COPIA
    {
        public PelvatraOmegaforSQLServer_SQLITE_COPIA(UpdateProgressMessage updateProgressMessage)
            : base(updateProgressMessage)
        {
        }

        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // Matching is exact and case-sensitive, so a name differing only in case or spacing
            // falls to the default branch.
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_SQLSERVER_RULE":
                    {
                        // A fresh helper is created on every call, so no helper state carries over
                        // between tests.
                        var prepareOmegaSdkRuleTable = new PrepareOmegaSDKRuleTable(connectionString);
                        return prepareOmegaSdkRuleTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_SQLSERVER_RULE_ONE_SERVICE":
                    {
                        var prepareOmegaSdkRuleOneServiceTable = new PrepareOmegaSDKRuleOneServiceTable(connectionString);
                        return prepareOmegaSdkRuleOneServiceTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER":
                    {
                        var prepareOmegaSdkRuleOneCounterTable = new PrepareOmegaSDKRuleOneCounterTable(connectionString);
                        return prepareOmegaSdkRuleOneCounterTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM":
                    {
                        var prepareOmegaSdkRulePsParamTable = new PrepareOmegaSDKRulePSParamTable(connectionString);
                        return prepareOmegaSdkRulePsParamTable.TestSqlTable(updateProgressMessage);
                    }
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }

        /// <summary>
        /// Static logger named after this class and shared by all instances.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
