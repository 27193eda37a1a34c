/*
 * Adds a Command string to the alert row, and overrides the checksum hook so the helper receives
 * this subclass instance.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertAS400Table : AlertTable
    {
        public string Command {get;set;}

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
