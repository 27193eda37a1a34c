/*
 * Adds a query with a bStoredProcedure flag, the server, database, logon and stored password, and
 * the TrustServerCertificate and Encrypt flags to the alert row. The checksum override follows the
 * same pattern as the sibling subclasses.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertSqlTable : AlertTable
    {
        public string Query { get; set; }
        public bool bStoredProcedure { get; set; }
        public string SqlServer { get; set; }
        public string Database { get; set; }
        public string SqlLogon { get; set; }
        public string SqlPassword { get; set; }	// encrypted
        public bool TrustServerCertificate { get; set; }
        public bool Encrypt { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
