/*
 * Maps a table name to the matching preparer class in TelleFen.ADO, builds it from the given
 * connection string, and returns that preparer's own TestSqlTable result. The inherited
 * updateProgressMessage member is handed to the preparer so it can report progress. A name that
 * matches no case is logged as an error and reported as false.
 */
using System.Reflection;

namespace TelleFen
{
    public class FenteZo_MSSQL_COPIA : RalriTor.MSSQL.MSSQL_COPIA
    {
        /// <summary>
        /// Logger named after the declaring type; here it is only used for unrecognised table
        /// names.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region Constructors

        /// <summary>
        /// constructor
        /// </summary>
        public FenteZo_MSSQL_COPIA(RalriTor.UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage)
        {
        }
        #endregion

        /// <summary>
        /// Matching is exact and case-sensitive, and every call builds a fresh preparer, so no
        /// state is carried from one call to the next.
        /// </summary>
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_VMWARE_RULE":
                    {
                        TelleFen.ADO.PrepareOmegaSDKRuleTable prepareOmegaSDKRuleTable = new ADO.PrepareOmegaSDKRuleTable(connectionString);
                        return prepareOmegaSDKRuleTable.TestSqlTable(updateProgressMessage);
                    }


                case "VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM":
                    {
                        TelleFen.ADO.PrepareOmegaSDKRulePSParamTable prepareOmegaSDKRulePSParamTable = new ADO.PrepareOmegaSDKRulePSParamTable(connectionString);
                        return prepareOmegaSDKRulePSParamTable.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER":
                    {
                        TelleFen.ADO.PrepareOmegaSDKRuleVMwarePerformanceOneCounterTable prepareOmegaSDKRuleVMwarePerformanceOneCounterTable = new ADO.PrepareOmegaSDKRuleVMwarePerformanceOneCounterTable(connectionString);
                        return prepareOmegaSDKRuleVMwarePerformanceOneCounterTable.TestSqlTable(updateProgressMessage);
                    }
                // A null name also lands here, since a null string matches no case label.
                default:
                    {
                        log.ErrorFormat("Unknown table object {0}", sqlTable);
                        return false;
                    }
            }
        }
    }
}
