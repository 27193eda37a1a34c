/*
 * Checks one named database table by handing the connection string to a matching ADO helper and
 * returning that helper's result. The progress callback given to the constructor is passed to the
 * base class and then to each helper's test.
 */
using System.Reflection;
using log4net;
using RalriTor;
using RalriTor.SCE;

namespace IxmeBex
{
    public class PelvatraOmegaWebDefender_SCE_COPIA : SCE_COPIA
    {
        public PelvatraOmegaWebDefender_SCE_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage) { }

        /// <summary>
        /// Names match exactly and case-sensitively. A null or unlisted name reaches the default
        /// branch, which logs and returns false without building any helper.
        /// </summary>
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_WEBDEFENDER_RULE":
                    // A new helper is built on every call, and this class keeps no helper between
                    // tests.
                    ADO.PrepareOmegaSDKRuleTable prepareOmegaSDKRuleTable = new ADO.PrepareOmegaSDKRuleTable(connectionString);
                    return prepareOmegaSDKRuleTable.TestSqlTable(this.updateProgressMessage);
                case "VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_SERVICE":
                    ADO.PrepareOmegaSDKRuleOneServiceTable prepareOmegaSDKRuleOneServiceTable = new ADO.PrepareOmegaSDKRuleOneServiceTable(connectionString);
                    return prepareOmegaSDKRuleOneServiceTable.TestSqlTable(this.updateProgressMessage);
                case "VALNEVO_OMEGA_WEBDEFENDER_RULE_ONE_COUNTER":
                    ADO.PrepareOmegaSDKRuleOneCounterTable prepareOmegaSDKRuleOneCounterTable = new ADO.PrepareOmegaSDKRuleOneCounterTable(connectionString);
                    return prepareOmegaSDKRuleOneCounterTable.TestSqlTable(this.updateProgressMessage);
                case "VALNEVO_OMEGA_WEBDEFENDER_RULE_PS_PARAM":
                    ADO.PrepareOmegaSDKRulePSParamTable prepareOmegaSDKRulePSParamTable = new ADO.PrepareOmegaSDKRulePSParamTable(connectionString);
                    return prepareOmegaSDKRulePSParamTable.TestSqlTable(this.updateProgressMessage);
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }

        /// <summary>
        /// The logger is named after the declaring type, which reflection finds when the class is
        /// first initialized.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
