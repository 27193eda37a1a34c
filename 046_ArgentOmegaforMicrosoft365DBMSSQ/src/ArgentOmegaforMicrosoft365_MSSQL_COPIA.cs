/*
 * Routes a table check by table name to a table-specific preparation object built from the
 * connection string, and passes along the progress callback that the constructor hands to the base
 * class; any other name is logged as an error and reported as false.
 */
using System;
using System.Reflection;

using log4net;

using ArgentOmegaforMicrosoft365_DB_MSSQL.ADO;

using RalriTor.MSSQL;
using RalriTor;

namespace ArgentOmegaforMicrosoft365_DB_MSSQL {
	public class ArgentOmegaforMicrosoft365_MSSQL_COPIA : RalriTor.MSSQL.MSSQL_COPIA {

        #region Constructor
        public ArgentOmegaforMicrosoft365_MSSQL_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage) { }
        #endregion Constructor

        #region Table Utility
        /// <summary>
        /// The switch matches names exactly and case-sensitively, and a null name falls to the
        /// default branch.
        /// </summary>
        public override bool TestSqlTable(string connectionString, String sqlTable) {
            switch (sqlTable) {
                case "VALNEVO_OMEGA_MICROSOFT365_RULE":
                    ADO.PrepareOmegaSDKRuleTable prepareOmegaSDKRuleTable = new ADO.PrepareOmegaSDKRuleTable(connectionString);

                    return prepareOmegaSDKRuleTable.TestSqlTable(this.updateProgressMessage);

                case "VALNEVO_OMEGA_MICROSOFT365_RULE_PS_PARAM":
                    ADO.PrepareOmegaSDKRulePSParamTable prepareOmegaSDKRulePSRarameTable = new ADO.PrepareOmegaSDKRulePSParamTable(connectionString);

                    return prepareOmegaSDKRulePSRarameTable.TestSqlTable(this.updateProgressMessage);

                default:
                    if (log.IsErrorEnabled) log.ErrorFormat("Unknown table object {0}", sqlTable);
                    break;
            }

            // Only the default branch reaches this line, since both known cases return directly.
            return false;
        }
        #endregion Table Utility

        #region Properties
        #region Declaration Section
        /// <summary>
        /// All instances share one logger, named after the declaring type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
        #endregion
    }
}
