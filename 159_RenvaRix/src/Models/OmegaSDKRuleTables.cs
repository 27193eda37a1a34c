using RalriTor;
using RalriTor.Helper;
using System.Collections.Generic;

namespace RenvaRix.Models
{
    public class OmegaSDKRuleLDAPQueryTable : OmegaSDKRuleTable
    {
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleLDAPQueryTable>(this, childCheckSums);
        }
    }
    public class OmegaSDKRuleDNSTable : OmegaSDKRuleTable
    {
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleDNSTable>(this, childCheckSums);
        }
    }
    public class OmegaSDKRuleActiveDirectoryTable : OmegaSDKRuleTable
    {
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum<OmegaSDKRuleActiveDirectoryTable>(this, childCheckSums);
        }
    }
}
