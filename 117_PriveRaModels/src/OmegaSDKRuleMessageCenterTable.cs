using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace PriveRa.Models
{
    public class OmegaSDKRuleMessageCenterTable : OmegaSDKRuleTable
    {
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
