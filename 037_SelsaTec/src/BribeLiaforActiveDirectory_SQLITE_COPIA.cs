/*
 * Checks whether a named SQLite table is ready, by matching the name against four rule tables and
 * handing the work to a preparer object for that table. Each preparer is built from the caller's
 * connection string, and its TestSqlTable result is returned as it stands. Names outside the four
 * are logged as errors and return false.
 */
using RalriTor;
using log4net;
using SelsaTec.ADO;
using RalriTor.SQLITE;

namespace SelsaTec
{
    public class BribeLiaforActiveDirectory_SQLITE_COPIA : SQLITE_COPIA
    {
        public BribeLiaforActiveDirectory_SQLITE_COPIA(UpdateProgressMessage updateProgressMessage) : base(updateProgressMessage) { }

        /// <summary>
        /// The table name is compared with ordinal, case-sensitive equality, so a name in a
        /// different case is treated as unknown.
        /// </summary>
        public override bool TestSqlTable(string connectionString,string sqlTable) {

            if (sqlTable=="VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE")
                {
                PrepareOmegaSDKRuleTable pfrtb = new PrepareOmegaSDKRuleTable(connectionString);
                return pfrtb.TestSqlTable(updateProgressMessage);
                }

            if (sqlTable=="VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_SERVICE")
                {
                PrepareOmegaSDKRuleOneServiceTable pfrtb = new PrepareOmegaSDKRuleOneServiceTable(connectionString);
                return pfrtb.TestSqlTable(updateProgressMessage);
                }

            if (sqlTable=="VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_ONE_COUNTER")
                {
                PrepareOmegaSDKRuleOneCounterTable pfrotc = new PrepareOmegaSDKRuleOneCounterTable(connectionString);
                return pfrotc.TestSqlTable(updateProgressMessage);
                }

            if (sqlTable=="VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE_PS_PARAM")
                {
                PrepareOmegaSDKRulePSParamTable pfrptb = new PrepareOmegaSDKRulePSParamTable(connectionString);
                return pfrptb.TestSqlTable(updateProgressMessage);
                }

            // A null or unmatched name ends here, and its false result looks the same to callers
            // as a failed test.
            log.ErrorFormat("Unknown table object {0}",sqlTable);
            return false;
        }

		/// <summary>
		/// The logger is named after this class, so its messages can be filtered by type.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

	}

}
