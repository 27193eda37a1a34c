/*
 * Dispatches table checks by name: each of four known table names gets its own ADO preparer, built
 * from the connection string, which runs the check and reports through the inherited
 * progress-message object. A fresh preparer is made per call, so no state is kept between checks.
 */
using System.Reflection;

using log4net;

using RalriTor.SQLITE;
using RalriTor;

namespace SolriRex
{
  public class PelvatraOmegaforSNMP_SQLITE_COPIA : SQLITE_COPIA
  {
    /// <summary>
    /// Logger named after the declaring type, found by reflection rather than a hard-coded type.
    /// </summary>
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Constructor with an UpdateProgressMessage object that will receive progress messages.
    /// </summary>
    public PelvatraOmegaforSNMP_SQLITE_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage) { }

    #region Test and Update Tables

    public override bool TestSqlTable(string connectionString, string sqlTable)
    {
      // Matching is exact and case-sensitive, so a name differing only in case falls to the
      // default branch.
      switch (sqlTable)
      {
        case "VALNEVO_OMEGA_SNMP_RULE":
          ADO.PrepareOmegaSDKRuleTable pot = new ADO.PrepareOmegaSDKRuleTable(connectionString);
          return pot.TestSqlTable(base.updateProgressMessage);
        case "VALNEVO_OMEGA_SNMP_RULE_PS_PARAM":
          ADO.PrepareOmegaSDKRulePSParamTable potRP = new ADO.PrepareOmegaSDKRulePSParamTable(connectionString);
          return potRP.TestSqlTable(base.updateProgressMessage);
        case "VALNEVO_OMEGA_SNMP_RULE_ONE_OBJECT":
          ADO.PrepareOmegaSDKRuleOneObjectTable potOO = new ADO.PrepareOmegaSDKRuleOneObjectTable(connectionString);
          return potOO.TestSqlTable(base.updateProgressMessage);
        case "VALNEVO_OMEGA_SNMP_RULE_TRAP_ONE_VARIABLE":
          ADO.PrepareOmegaSDKRuleOneTrapVarTable potTV = new ADO.PrepareOmegaSDKRuleOneTrapVarTable(connectionString);
          return potTV.TestSqlTable(base.updateProgressMessage);
        // An unknown name is logged and counted as a failed test instead of throwing.
        default:
          log.ErrorFormat("Unknown table object {0}", sqlTable);
          return false;
      }
    }
    #endregion

  }
}
