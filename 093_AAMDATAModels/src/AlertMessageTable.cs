/*
 * Adds Account, Server, Message and Timeout to the alert row. Its checksum override makes the same
 * helper call as the other AlertTable subclasses.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertMessageTable : AlertTable
    {
        public string Account { get; set; }
        public string Server { get; set; }
        public string Message { get; set; }
        public int Timeout { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
