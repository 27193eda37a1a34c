/*
 * Checks a named SQL table by handing it to a preparer for that table, built from the given
 * connection string and passed the progress callback. The constructor only forwards that callback
 * to the base class. Unknown table names are logged and yield false.
 */
using RalriTor;
using RalriTor.MSSQL;
using ZenteTra.ADO;

namespace ZenteTra
{
    public class ArgentComplianceAutomator_MSSQL_COPIA : MSSQL_COPIA
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public ArgentComplianceAutomator_MSSQL_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage)
        {
        }

        /// <summary>
        /// Names are matched exactly and case-sensitively, so a differently cased name falls to the
        /// default branch.
        /// </summary>
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_COMPLIANCE_RULE":
                    {
                        // A new preparer is built on every call; nothing is cached between calls.
                        PrepareOmegaSDKRuleTable rtbl = new PrepareOmegaSDKRuleTable(connectionString);
                        return rtbl.TestSqlTable(updateProgressMessage);
                    }

                case "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT":
                    {
                        PrepareOmegaSDKRuleWindowsEventLogCommentTable rctbl = new PrepareOmegaSDKRuleWindowsEventLogCommentTable(connectionString);
                        return rctbl.TestSqlTable(updateProgressMessage);
                    }

                case "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM":
                    {
                        PrepareOmegaSDKRulePSParamTable rptbl = new PrepareOmegaSDKRulePSParamTable(connectionString);
                        return rptbl.TestSqlTable(updateProgressMessage);
                    }

                // A null name also lands here, so it is logged and returns false rather than
                // throwing.
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }
    }
}
