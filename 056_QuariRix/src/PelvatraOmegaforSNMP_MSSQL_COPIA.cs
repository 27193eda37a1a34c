/*
 * Tests whether one of four named SQL Server tables is reachable: the exact table name picks a
 * preparer built from the connection string, which runs its own test and reports through the
 * progress callback held by the base class; other names are logged and yield false.
 */
using RalriTor;

using RalriTor.MSSQL;
using QuariRix;

namespace QuariRix
{
    public class PelvatraOmegaforSNMP_MSSQL_COPIA : MSSQL_COPIA
    {
        /// <summary>
        /// Logger is named after the declaring type, resolved once when the class is first used.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The base class stores the callback, and every table test below reuses it.
        /// </summary>
        public PelvatraOmegaforSNMP_MSSQL_COPIA(UpdateProgressMessage updateProgressMessage)
            : base(updateProgressMessage)
        {
        }
        /// <summary>
        /// Test connection to table
        /// </summary>
        /// <param name="connectionString"></param>
        /// <param name="sqlTable"></param>
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // Matching is ordinal and case-sensitive, so "valnevo_omega_snmp_rule" falls to the
            // default branch; a null name also lands there.
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_SNMP_RULE":
                    {
                        ADO.PrepareOmegaSDKRuleTable prepare = new ADO.PrepareOmegaSDKRuleTable(connectionString);
                        return prepare.TestSqlTable(base.updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_SNMP_RULE_PS_PARAM":
                    {
                        ADO.PrepareOmegaSDKRulePSParamTable prepare = new ADO.PrepareOmegaSDKRulePSParamTable(connectionString);
                        return prepare.TestSqlTable(base.updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_SNMP_RULE_ONE_OBJECT":
                    {
                        ADO.PrepareOmegaSDKRuleOneObjectTable prepare = new ADO.PrepareOmegaSDKRuleOneObjectTable(connectionString);
                        return prepare.TestSqlTable(base.updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_SNMP_RULE_TRAP_ONE_VARIABLE":
                    {
                        ADO.PrepareOmegaSDKRuleOneTrapVarTable prepare = new ADO.PrepareOmegaSDKRuleOneTrapVarTable(connectionString);
                        return prepare.TestSqlTable(base.updateProgressMessage);
                    }
                default:
                    // No exception is thrown for an unknown name; callers only see false.
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }
    }
}
