/*
 * Checks SQLite tables by name. The overridden TestSqlTable maps each of four known table names to
 * a matching preparation object built from the connection string and returns that object's own
 * TestSqlTable result, passing it the progress callback read from the base class. Any other name
 * is logged as an error and yields false.
 */
using Collections = System.Collections;
using System.Reflection;
using log4net;
using RalriTor;
using RalriTor.SQLITE;
using WeltaRo;
using TorvoRia.ADO;


namespace TorvoRia
{
    public class RenvaVel_SQLITE_COPIA : SQLITE_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The callback is only handed to the base constructor; the checks later read it back
        /// through base.updateProgressMessage.
        /// </summary>
        public RenvaVel_SQLITE_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage)
        {
        }

        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // Names must match exactly, including case, and a null sqlTable reaches the default
            // branch.
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_EXCHANGE_RULE":
                    // A fresh preparation object is built on every call.
                    TorvoRia.ADO.PrepareOmegaSDKRuleTable prepareTableOmegaSDKRule = new TorvoRia.ADO.PrepareOmegaSDKRuleTable(connectionString);
                    return prepareTableOmegaSDKRule.TestSqlTable(base.updateProgressMessage);
                case "VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE":
                    TorvoRia.ADO.PrepareOmegaSDKRuleOneServiceTable prepareTableOmegaSDKRuleOneService = new TorvoRia.ADO.PrepareOmegaSDKRuleOneServiceTable(connectionString);
                    return prepareTableOmegaSDKRuleOneService.TestSqlTable(base.updateProgressMessage);
                case "VALNEVO_OMEGA_EXCHANGE_RULE_ONE_COUNTER":
                    TorvoRia.ADO.PrepareOmegaSDKRuleOneCounterTable prepareTableOmegaSDKRuleOneCounter = new TorvoRia.ADO.PrepareOmegaSDKRuleOneCounterTable(connectionString);
                    return prepareTableOmegaSDKRuleOneCounter.TestSqlTable(base.updateProgressMessage);
                case "VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM":
                    TorvoRia.ADO.PrepareOmegaSDKRulePSParamTable prepareTableOmegaSDKRulePSParam = new TorvoRia.ADO.PrepareOmegaSDKRulePSParamTable(connectionString);
                    return prepareTableOmegaSDKRulePSParam.TestSqlTable(base.updateProgressMessage);
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    // An unrecognised name returns false rather than throwing.
                    return false;
            }

        }
    }
}
