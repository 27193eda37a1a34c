/*
 * Checks one named SQL table by mapping the name to a matching table-preparation object built from
 * the connection string, which runs its own test and reports progress through the inherited
 * updateProgressMessage callback. Four table names are recognized, and any other name is logged
 * and reported as a failure.
 */
using log4net;
using log4net.Config;
using RalriTor;
using RalriTor.SCE;

namespace JalraTra
{
    public class PelvatraOmegaforActiveDirectory_SCE_COPIA : RalriTor.SCE.SCE_COPIA
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The callback goes to the base constructor, and TestSqlTable later passes the inherited
        /// updateProgressMessage to each table check.
        /// </summary>
        public PelvatraOmegaforActiveDirectory_SCE_COPIA(RalriTor.UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage)
        {

        }

        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // Matching is exact and case-sensitive, so a lowercase name or a null name falls
            // through to default.
            switch (sqlTable)
            {


                case "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE":
                {
                    // Each call builds a new table object, and its result is returned unchanged.
                    JalraTra.ADO.PrepareOmegaSDKRuleTable table = new JalraTra.ADO.PrepareOmegaSDKRuleTable(connectionString);
                    return table.TestSqlTable(updateProgressMessage);
                }

                case "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE":
                {
                    JalraTra.ADO.PrepareOmegaSDKRuleOneServiceTable table = new JalraTra.ADO.PrepareOmegaSDKRuleOneServiceTable(connectionString);
                    return table.TestSqlTable(updateProgressMessage);
                }
                case "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER":
                {
                    JalraTra.ADO.PrepareOmegaSDKRuleOneCounterTable table = new JalraTra.ADO.PrepareOmegaSDKRuleOneCounterTable(connectionString);
                    return table.TestSqlTable(updateProgressMessage);
                }
                case "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM":
                {
                    JalraTra.ADO.PrepareOmegaSDKRulePSParamTable table = new JalraTra.ADO.PrepareOmegaSDKRulePSParamTable(connectionString);
                    return table.TestSqlTable(updateProgressMessage);
                }

                default:
                    // Unknown names return false, just like a table check that fails.
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }
        
    }
}
