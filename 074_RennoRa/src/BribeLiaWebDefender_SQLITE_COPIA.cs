/*
 * Checks SQLite tables by name: each known table name gets its own Prepare…Table helper, built
 * from the connection string, whose TestSqlTable result is returned with the inherited progress
 * callback passed through.
 */
using RalriTor;
using ObmeTo;
using RalriTor.SQLITE;
using RennoRa.ADO;

namespace RennoRa
{
    public class BribeLiaWebDefender_SQLITE_COPIA : SQLITE_COPIA
	{
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The progress callback goes to the base class, and TestSqlTable later hands it to every
        /// table helper.
        /// </summary>
        public BribeLiaWebDefender_SQLITE_COPIA(UpdateProgressMessage updateProgressMessage)
            : base(updateProgressMessage)
        {
        }
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // The switch compares names exactly, so a name in different case, or null, falls
            // through to the default branch.
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_WEBDEFENDER_RULE":
                    PrepareOmegaSDKRuleTable psTemp = new PrepareOmegaSDKRuleTable(connectionString);
                    return psTemp.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE":
                    PrepareOmegaSDKRuleOneServiceTable psrs = new PrepareOmegaSDKRuleOneServiceTable(connectionString);
                    return psrs.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_COUNTER":
                    PrepareOmegaSDKRuleOneCounterTable psroc = new PrepareOmegaSDKRuleOneCounterTable(connectionString);
                    return psroc.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM":
                    PrepareOmegaSDKRulePSParamTable psross = new PrepareOmegaSDKRulePSParamTable(connectionString);
                    return psross.TestSqlTable(updateProgressMessage);
                // An unknown name is logged and answered with false rather than an exception, so
                // callers cannot tell it apart from a failed test.
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }

	}
}
