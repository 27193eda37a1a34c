using System;
using System.Collections.Generic;
using RalriTor;
using RalriTor.Helper;

namespace WeltaRo.Models
{
    public class OmegaSDKRuleMailboxMessageCountTable : OmegaSDKRuleTable
    {
        protected override String calculateCheckSumHelper(List<String> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleMailboxMessageCountTable>(this, childCheckSums);
        }

    }

}
