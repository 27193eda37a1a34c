/*
 * Checks whether a named SQL table is ready by sending the table name to a matching preparer built
 * from the connection string, which reports through the progress callback given at construction.
 * Names with no match are logged as errors and give false.
 */
using System.Reflection;
using RalriTor;
using RalriTor.MSSQL;
using log4net;
using SolviVex.ADO;

namespace SolviVex
{
    public class RenvaVel_MSSQL_COPIA : MSSQL_COPIA
    {
        /// <summary>
        /// One logger per declaring type, found through reflection and shared by every instance.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public RenvaVel_MSSQL_COPIA(UpdateProgressMessage updateProgressMessage)
            : base(updateProgressMessage)
        {

        }

        /// <summary>
        /// Names must match a case exactly, case-sensitively; any other spelling, or null, falls to
        /// default.
        /// </summary>
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_EXCHANGE_RULE":
                    {
                        // Each call builds a fresh preparer, so nothing is kept between calls;
                        // updateProgressMessage is the inherited member, not a local.
                        PrepareOmegaSDKRuleTable prepareOmegaSDKRuleTable = new PrepareOmegaSDKRuleTable(connectionString);
                        return prepareOmegaSDKRuleTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE":
                    {
                        PrepareOmegaSDKRuleOneServiceTable prepareOmegaSDKRuleOneServiceTable = new PrepareOmegaSDKRuleOneServiceTable(connectionString);
                        return prepareOmegaSDKRuleOneServiceTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_EXCHANGE_RULE_ONE_COUNTER":
                    {
                        PrepareOmegaSDKRuleOneCounterTable prepareOmegaSDKRuleOneCounterTable = new PrepareOmegaSDKRuleOneCounterTable(connectionString);
                        return prepareOmegaSDKRuleOneCounterTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM":
                    {
                        PrepareOmegaSDKRulePSParamTable prepareOmegaSDKRulePSParamTable = new PrepareOmegaSDKRulePSParamTable(connectionString);
                        return prepareOmegaSDKRulePSParamTable.TestSqlTable(updateProgressMessage);
                    }
                default:
                    // Unknown names return false rather than throwing.
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }

        }
    }
}
