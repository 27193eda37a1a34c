/*
 * Checks a named SQLite table by handing it to a preparer object built from the connection string,
 * which reports through the inherited progress callback. Names with no matching case are logged
 * and yield false.
 */
using RalriTor;
using RalriTor.SQLITE;
using SyviZa.ADO;
using log4net;
using System;
using System.Reflection;


namespace SyviZa
{
    public class PelvatraOmegaforMicrosoft365_SQLITE_COPIA : SQLITE_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The callback goes to the base class, which exposes it as updateProgressMessage for
        /// TestSqlTable.
        /// </summary>
        public PelvatraOmegaforMicrosoft365_SQLITE_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage)
        {
        }

        public override Boolean TestSqlTable(String connectionString, String sqlTable)
        {
            // Matching is exact and case-sensitive, so a lowercase name goes to default.
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_MICROSOFT365_RULE":
                    PrepareOmegaSDKRuleTable _prepareOmegaSDKRuleTable = new PrepareOmegaSDKRuleTable(connectionString);
                    return _prepareOmegaSDKRuleTable.TestSqlTable(this.updateProgressMessage);
                case "VALNEVO_OMEGA_MICROSOFT365_RULE_PS_PARAM":
                    PrepareOmegaSDKRulePSParamTable _prepareOmegaSDKRulePSParamTable = new PrepareOmegaSDKRulePSParamTable(connectionString);
                    return _prepareOmegaSDKRulePSParamTable.TestSqlTable(this.updateProgressMessage);
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }

    }
}
