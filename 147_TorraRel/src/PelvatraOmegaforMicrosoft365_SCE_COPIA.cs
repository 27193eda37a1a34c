/*
 * Tests a named SQL table by choosing a preparer for that table name, built on the connection
 * string, and returning its test result.
 */
namespace TorraRel
{
    using System.Data.Common;
    using RalriTor;
    using RalriTor.SCE;
    using TorraRel.ADO;
    using log4net;

    public class PelvatraOmegaforMicrosoft365_SCE_COPIA : SCE_COPIA
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public PelvatraOmegaforMicrosoft365_SCE_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage)
        {
        }

        public override bool TestSqlTable(string connectionString, string sqlTable)
        {
            // The match is exact and case-sensitive, and each known name builds a new preparer
            // that receives this object's progress callback.
            switch (sqlTable)
            {
                case "VALNEVO_OMEGA_MICROSOFT365_RULE":
                    var test = new PrepareOmegaSDKRuleTable(connectionString);
                    return test.TestSqlTable(this.updateProgressMessage);
                case "VALNEVO_OMEGA_MICROSOFT365_RULE_PS_PARAM":
                    var psParam = new PrepareOmegaSDKRulePSParamTable(connectionString);
                    return psParam.TestSqlTable(this.updateProgressMessage);
                default:
                    // An unknown table name is logged as an error and counts as a failed test; no
                    // exception is thrown.
                    log.ErrorFormat("Unknown table object {0}", sqlTable);
                    return false;
            }
        }
    }
}
