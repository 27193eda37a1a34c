/*
 * Routes a table check by exact table name to one of three preparation helpers, builds the helper
 * from the connection string and returns its result. Each helper test receives the inherited
 * updateProgressMessage member.
 */
using System.Reflection;
using log4net;
using RalriTor;
using RalriTor.SQLITE;
using SydaLin.ADO;

namespace SydaLin
{
    public class PelvatraComplianceAutomator_SQLITE_COPIA : SQLITE_COPIA
    {
        /// <summary>
        /// The logger is named after the declaring type and is only written to for unrecognised
        /// table names.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public PelvatraComplianceAutomator_SQLITE_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage) 
        {
        }

        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // The switch compares strings case-sensitively, so a lowercase name such as
            // "valnevo_omega_compliance_rule" goes to the default branch.
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_COMPLIANCE_RULE":
                    {
                        PrepareOmegaSDKRuleTable test = new PrepareOmegaSDKRuleTable(connectionString);
                        return test.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT":
                    {
                        PrepareOmegaSDKRuleWindowsEventLogCommentTable test= new PrepareOmegaSDKRuleWindowsEventLogCommentTable(connectionString);
                        return test.TestSqlTable(updateProgressMessage);
                    }
                case "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM":
                    {
                        PrepareOmegaSDKRulePSParamTable test = new PrepareOmegaSDKRulePSParamTable(connectionString);
                        return test.TestSqlTable(updateProgressMessage);
                    }

                // An unknown name is logged and reported as a failed test rather than throwing.
                default:
                    {
                        log.ErrorFormat("Unknown table object {0}", sqlTable);
                        return false;
                    }
            }
        }
    }
}
