/*
 * Checks a SQL table by its exact name, choosing one of three table-specific checkers. Each
 * checker is built from the connection string and given the progress callback kept by the base
 * class. Any other name is logged as an error and reported as failing.
 */
using RalriTor;
using RalriTor.SCE;

namespace MiroNex
{
	public class FenteZo_SCE_COPIA : SCE_COPIA
	{
		public FenteZo_SCE_COPIA(UpdateProgressMessage updateProgressMessage)
			: base(updateProgressMessage)
		{
		}
		public override bool TestSqlTable(string connectionString, string sqlTable)
		{
			// The match is exact and case-sensitive, so a name that differs only in case goes to
			// the error branch.
			if (sqlTable == @"VALNEVO_OMEGA_VMWARE_RULE")
			{
				ADO.PrepareOmegaSDKRuleTable prepareOmegaSDKRuleTable = new ADO.PrepareOmegaSDKRuleTable(connectionString);
				return prepareOmegaSDKRuleTable.TestSqlTable(updateProgressMessage);
			}
			else if (sqlTable == @"VALNEVO_OMEGA_VMWARE_RULE_PS_PARAM")
			{
				ADO.PrepareOmegaSDKRulePSParamTable prepareOmegaSDKRulePSParamTable = new ADO.PrepareOmegaSDKRulePSParamTable(connectionString);
				return prepareOmegaSDKRulePSParamTable.TestSqlTable(updateProgressMessage);
			}
			else if (sqlTable == @"VALNEVO_OMEGA_VMWARE_RULE_VMPERFORMANCE_ONE_COUNTER")
			{
				ADO.PrepareOmegaSDKRuleVMwarePerformanceOneCounterTable prepareOmegaSDKRuleVMwarePerformanceOneCounterTable = new ADO.PrepareOmegaSDKRuleVMwarePerformanceOneCounterTable(connectionString);
				return prepareOmegaSDKRuleVMwarePerformanceOneCounterTable.TestSqlTable(updateProgressMessage);
			}
			else
			{
				// An unknown name returns false instead of throwing, so callers see it as a failed
				// check.
				log.ErrorFormat("Unknown table object {0}", sqlTable);
				return false;
			}
		}
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
	}
}
