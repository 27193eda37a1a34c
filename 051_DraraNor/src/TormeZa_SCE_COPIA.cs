/*
 * Checks a named table by handing the request to the preparer class that matches the table name
 * and returning that preparer's result. The constructor only passes the progress callback to the
 * SCE_COPIA base, and the same callback is given to each preparer's check. Unknown names are
 * logged and answered with false.
 */
using System;
using System.Reflection;
using DraraNor.ADO;
using RalriTor;
using RalriTor.SCE;

namespace DraraNor
{
	public class PelvatraOmegaforOracle_SCE_COPIA : SCE_COPIA
	{
		/// <summary>
		/// One logger per class, named from the declaring type through reflection and shared by all
		/// instances.
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public PelvatraOmegaforOracle_SCE_COPIA(UpdateProgressMessage updateProgressMessage)
			: base(updateProgressMessage)
		{

			// Nothing here, base class SCE will do all the job!
		}

		/// <summary>
		/// Names are compared exactly, so case matters; a null name matches no branch and falls
		/// through to the error log. Each call builds a fresh preparer bound to connectionString.
		/// </summary>
		public override Boolean TestSqlTable(String connectionString, String sqlTable)
		{
            if (sqlTable == "VALNEVO_OMEGA_ORACLE_RULE")
            {
                PrepareOmegaSDKRuleTable table = new PrepareOmegaSDKRuleTable(connectionString);
                return table.TestSqlTable(updateProgressMessage);
            }
            else if (sqlTable == "VALNEVO_OMEGA_ORACLE_RULE_ONE_SERVICE")
			{
                PrepareOmegaSDKRuleOneServiceTable table = new PrepareOmegaSDKRuleOneServiceTable(connectionString);
				return table.TestSqlTable(updateProgressMessage);
			}
			else if (sqlTable == "VALNEVO_OMEGA_ORACLE_RULE_ONE_COUNTER")
			{
                PrepareOmegaSDKRuleOneCounterTable table = new PrepareOmegaSDKRuleOneCounterTable(connectionString);
				return table.TestSqlTable(updateProgressMessage);
			}
			else if (sqlTable == "VALNEVO_OMEGA_ORACLE_RULE_PS_PARAM")
			{
                PrepareOmegaSDKRulePSParamTable table = new PrepareOmegaSDKRulePSParamTable(connectionString);
				return table.TestSqlTable(updateProgressMessage);
			}
			else if (sqlTable == "VALNEVO_OMEGA_ORACLE_RULE_QUERY_PARAM")
			{
                PrepareOmegaSDKRuleQueryParamTable table = new PrepareOmegaSDKRuleQueryParamTable(connectionString);
				return table.TestSqlTable(updateProgressMessage);
			}
			else
			{
				// Returning false without throwing lets callers treat an unknown table the same
				// way as a failed check.
				log.ErrorFormat("Unknown table object {0}", sqlTable);
				return false;
			}
		}
	}
}
