/*
 * Checks whether one named SQL table is usable. It matches the table name against a fixed set of
 * names, builds the matching ADO helper from the connection string, and returns that helper's
 * result. The constructor hands the progress callback to the base class, and each helper receives
 * that callback through the inherited updateProgressMessage member.
 */
using RalriTor;
using RalriTor.SCE;

namespace IxbeNia
{
    public class ArgentOmegaforSNMP_SCE_COPIA : SCE_COPIA
    {
        public ArgentOmegaforSNMP_SCE_COPIA(UpdateProgressMessage updateProgressMessage)
            : base(updateProgressMessage)
        {
        }

        /// <summary>
        /// Matching is exact and case-sensitive. A null or unlisted name reaches the default
        /// branch. Each call builds a new helper, so nothing is kept between calls.
        /// </summary>
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_SNMP_RULE":
                    {
                        ADO.PrepareOmegaSDKRuleTable OmegaSDKRuleTable = new ADO.PrepareOmegaSDKRuleTable(connectionString);
                        return OmegaSDKRuleTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_SNMP_RULE_PS_PARAM":
                    {
                        ADO.PrepareOmegaSDKRulePSParamTable OmegaSDKRulePSParamTable = new ADO.PrepareOmegaSDKRulePSParamTable(connectionString);
                        return OmegaSDKRulePSParamTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_SNMP_RULE_ONE_OBJECT":
                    {
                        ADO.PrepareOmegaSDKRuleOneObjectTable OmegaSDKRuleOneObjectTable = new ADO.PrepareOmegaSDKRuleOneObjectTable(connectionString);
                        return OmegaSDKRuleOneObjectTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_SNMP_RULE_TRAP_ONE_VARIABLE":
                    {
                        ADO.PrepareOmegaSDKRuleOneTrapVarTable OmegaSDKRuleOneTrapVarTable = new ADO.PrepareOmegaSDKRuleOneTrapVarTable(connectionString);
                        return OmegaSDKRuleOneTrapVarTable.TestSqlTable(updateProgressMessage);
                    }
                // Any unknown table is logged and reported as not usable rather than throwing.
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }

        #region Data members
        /// <summary>
        /// The logger is named after this class, found through reflection when the type
        /// initializes.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
    }
}
