/*
 * Routes a table check by table name to a preparer built for that table from the connection
 * string; the preparer runs the check and reports progress through the callback given to the
 * constructor.
 */
using RalriTor;
using RalriTor.SCE;
using ObreFen.ADO;
using log4net;

namespace ObreFen
{
    public class ArgentComplianceAutomator_SCE_COPIA : SCE_COPIA
    {
        public ArgentComplianceAutomator_SCE_COPIA(UpdateProgressMessage updateProgressMessage)
            : base(updateProgressMessage)
        {
        }

        /// <summary>
        /// Names match exactly and case-sensitively, as a C# string switch does; any other name,
        /// null included, is logged as an error and returns false rather than throwing.
        /// </summary>
        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_COMPLIANCE_RULE":
                    // Each call builds a new preparer, so nothing carries over between checks.
                    PrepareOmegaSDKRuleTable rule = new PrepareOmegaSDKRuleTable(connectionString);
                    return rule.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_COMMENT":
                    PrepareOmegaSDKRuleWindowsEventLogCommentTable winComment = new PrepareOmegaSDKRuleWindowsEventLogCommentTable(connectionString);
                    return winComment.TestSqlTable(updateProgressMessage);
                case "VALNEVO_OMEGA_ARGENTCOMPLIANCEAUTOMATOR_RULE_PS_PARAM":
                    PrepareOmegaSDKRulePSParamTable param = new PrepareOmegaSDKRulePSParamTable(connectionString);
                    return param.TestSqlTable(updateProgressMessage);
                default:
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }

        /// <summary>
        /// Static logger named after this class, shared by every instance.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
