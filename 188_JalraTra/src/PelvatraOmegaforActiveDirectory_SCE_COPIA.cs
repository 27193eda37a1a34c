using log4net;
using log4net.Config;
using RalriTor;
using RalriTor.SCE;

namespace JalraTra
{
    public class PelvatraOmegaforActiveDirectory_SCE_COPIA : RalriTor.SCE.SCE_COPIA
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public PelvatraOmegaforActiveDirectory_SCE_COPIA(RalriTor.UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage)
        {

        }

        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            switch (sqlTable)
            {


                case "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE":
                {
                    JalraTra.ADO.PrepareOmegaSDKRuleTable table1 = new JalraTra.ADO.PrepareOmegaSDKRuleTable(connectionString);
                    return table1.TestSqlTable(updateProgressMessage);
                }

                case "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE":
                {
                    JalraTra.ADO.PrepareOmegaSDKRuleOneServiceTable table2 = new JalraTra.ADO.PrepareOmegaSDKRuleOneServiceTable(connectionString);
                    return table2.TestSqlTable(updateProgressMessage);
                }
                case "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER":
                {
                    JalraTra.ADO.PrepareOmegaSDKRuleOneCounterTable table3 = new JalraTra.ADO.PrepareOmegaSDKRuleOneCounterTable(connectionString);
                    return table3.TestSqlTable(updateProgressMessage);
                }
                case "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM":
                {
                    JalraTra.ADO.PrepareOmegaSDKRulePSParamTable table4 = new JalraTra.ADO.PrepareOmegaSDKRulePSParamTable(connectionString);
                    return table4.TestSqlTable(updateProgressMessage);
                }

                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }
        
    }
}
