/*
 * Checks a SQL Server table by its name: each of four known names maps to its own preparer class,
 * built on the given connection string, which does the check and reports progress through the
 * callback handed to the base class; any other name is logged and reported as false.
 */
using DorbeTia.ADO;
using RalriTor.MSSQL;

namespace DorbeTia
{
    public class BraleLor_MSSQL_COPIA : MSSQL_COPIA
    {

        /// <summary>
        /// The callback goes to the base class, and TestSqlTable later reads it back as
        /// this.updateProgressMessage.
        /// </summary>
        public BraleLor_MSSQL_COPIA(RalriTor.UpdateProgressMessage updateProgressMessage)
            : base(updateProgressMessage)
        { }

        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // Names match exactly and case-sensitively, and a new preparer is built on every call.
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_SQLSERVER_RULE":
                    PrepareOmegaSDKRuleTable o = new PrepareOmegaSDKRuleTable(connectionString);
                    return o.TestSqlTable(this.updateProgressMessage);
                case "VALNEVO_OMEGA_SQLSERVER_RULE_ONE_SERVICE":
                    PrepareOmegaSDKRuleOneServiceTable ps = new PrepareOmegaSDKRuleOneServiceTable(connectionString);
                    return ps.TestSqlTable(this.updateProgressMessage);
                case "VALNEVO_OMEGA_SQLSERVER_RULE_ONE_COUNTER":
                    PrepareOmegaSDKRuleOneCounterTable pc = new PrepareOmegaSDKRuleOneCounterTable(connectionString);
                    return pc.TestSqlTable(this.updateProgressMessage);
                case "VALNEVO_OMEGA_SQLSERVER_RULE_PS_PARAM":
                    PrepareOmegaSDKRulePSParamTable pp = new PrepareOmegaSDKRulePSParamTable(connectionString);
                    return pp.TestSqlTable(this.updateProgressMessage);
                // A null name also lands here, so it is logged and returns false instead of
                // throwing.
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }

        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
