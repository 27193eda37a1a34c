/*
 * Checks a database table by its exact name: it builds the matching preparation class from the
 * connection string and returns that class's result. Each check receives the progress callback
 * held by the base class. Unrecognised names are logged as errors and fail.
 */
using System.Data.SqlClient;
using DraviTra.ADO;
using RalriTor;
using RalriTor.SCE;

namespace DraviTra
{
    public class RenvaVel_SCE_COPIA : SCE_COPIA
    {
        // Obtain the ILog instance
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The callback goes to the base constructor; the updateProgressMessage member used in each
        /// check below is inherited, not declared here.
        /// </summary>
        public RenvaVel_SCE_COPIA(RalriTor.UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage)
        {
        }

        public override bool TestSqlTable(string connectionString, string sqlTable)
        {

            // Matching is exact and case-sensitive, and a null name falls through to the default
            // branch.
            switch (sqlTable)
            {

                case "VALNEVO_OMEGA_EXCHANGE_RULE":
                    PrepareOmegaSDKRuleTable razTable = new PrepareOmegaSDKRuleTable(
                        connectionString);
                    return razTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_EXCHANGE_RULE_ONE_SERVICE":
                    PrepareOmegaSDKRuleOneServiceTable razOneServiceTable = new PrepareOmegaSDKRuleOneServiceTable(
                        connectionString);
                    return razOneServiceTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_EXCHANGE_RULE_ONE_COUNTER":
                    PrepareOmegaSDKRuleOneCounterTable razOneCounterTable = new PrepareOmegaSDKRuleOneCounterTable(
                        connectionString);
                    return razOneCounterTable.TestSqlTable(updateProgressMessage);

                case "VALNEVO_OMEGA_EXCHANGE_RULE_PS_PARAM":
                    PrepareOmegaSDKRulePSParamTable razPSParamTable = new PrepareOmegaSDKRulePSParamTable(
                        connectionString);
                    return razPSParamTable.TestSqlTable(updateProgressMessage);

                // An unknown name is reported only in the log, so the caller sees the same false
                // as for a failed check.
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return (false);
            }
        }

    }
}
