/*
 * Routes a table name to the ADO helper that checks that table, runs the helper's TestSqlTable
 * with this instance's progress callback and returns its result. Unrecognised names are logged as
 * errors and yield false.
 */
using log4net;
using RalriTor;
using RalriTor.MSSQL;

namespace WellaFen
{
    public class ArgentOmegaforActiveDirectory_MSSQL_COPIA : MSSQL_COPIA
    {
        public ArgentOmegaforActiveDirectory_MSSQL_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage)
        { }

        /// <summary>
        /// The logger is named after the declaring type, so its entries are tagged with this class.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // Matching is exact and case-sensitive, so a name differing only in case, or a null
            // name, falls through to the default branch.
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE":
                    // Each call builds a fresh helper from the given connection string.
                    WellaFen.ADO.PrepareOmegaSDKRuleTable o = new ADO.PrepareOmegaSDKRuleTable(connectionString);
                    return o.TestSqlTable(this.updateProgressMessage);

                case "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE":
                    WellaFen.ADO.PrepareOmegaSDKRuleOneServiceTable m = new ADO.PrepareOmegaSDKRuleOneServiceTable(connectionString);
                    return m.TestSqlTable(this.updateProgressMessage);

                case "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER":
                    WellaFen.ADO.PrepareOmegaSDKRuleOneCounterTable s = new ADO.PrepareOmegaSDKRuleOneCounterTable(connectionString);
                    return s.TestSqlTable(this.updateProgressMessage);

                case "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM":
                    WellaFen.ADO.PrepareOmegaSDKRulePSParamTable e = new ADO.PrepareOmegaSDKRulePSParamTable(connectionString);
                    return e.TestSqlTable(this.updateProgressMessage);

                default:
                    // The name is logged before returning false.
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }
    }
}
