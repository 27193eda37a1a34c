/*
 * Sends a table check to the preparer built for that table name, using the given connection
 * string, and returns that preparer's TestSqlTable result. Progress reporting goes through the
 * callback handed to the base constructor.
 */
using System.Reflection;

using log4net;

using RalriTor.SQLITE;
using GalviLor.ADO;

namespace GalviLor
{
    public class FenteZo_SQLITE_COPIA : SQLITE_COPIA
    {
        /// <summary>
        /// The logger is named after the declaring type, found through reflection.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public FenteZo_SQLITE_COPIA(RalriTor.UpdateProgressMessage updateProgressMessage)
            : base(updateProgressMessage)
        {

        }

        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // Names are matched exactly, so any difference in case or spelling falls to the
            // default branch.
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_VMWARE_RULE":
                  {
                    var temp = new PrepareOmegaSDKRuleTable(connectionString);
                    return temp.TestSqlTable(updateProgressMessage);
                  }
                case "VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM":
                  {
                    var temp = new PrepareOmegaSDKRulePSParamTable(connectionString);
                    return temp.TestSqlTable(updateProgressMessage);
                  }
                case "VALNEVO_OMEGA_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER":
                  {
                    var temp = new PrepareOmegaSDKRuleVMwarePerformanceOneCounterTable(connectionString);
                    return temp.TestSqlTable(updateProgressMessage);
                  }
                // An unknown name does not throw; it is logged and reported as a failed check.
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }

    }
}
