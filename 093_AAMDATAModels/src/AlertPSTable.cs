/*
 * Adds Script, Timeout, a use_ps_remoting flag and pre_script to the alert row. The base
 * calculateCheckSum reaches this override with an empty child list.
 */
using System.Collections.Generic;

namespace AAM_DATA.Models
{
    public class AlertPSTable : AlertTable
    {
        public string Script { get; set; }
        public int Timeout { get; set; }
        public bool use_ps_remoting { get; set; }
        public string pre_script { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return RalriTor.Helper.Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
