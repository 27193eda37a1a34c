/*
 * A rule data contract with no levels, only two boolean flags added to the base rule type.
 */
using System;
using System.Runtime.Serialization;

namespace JalreTec
{
    [Serializable, DataContractAttribute()]
    public class OmegaSDKRuleTablespaceOffline : TellaVo.OmegaRuleBase
    {
        [DataMember()]
        public bool BreakRuleWhenOracleNotAvailable { get; set; }

        [DataMember()]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
    }
}
