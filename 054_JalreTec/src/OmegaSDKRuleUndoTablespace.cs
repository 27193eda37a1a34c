/*
 * Holds one rule's three nullable integer levels and two flags as a data contract over the base
 * rule class.
 */
using System;
using System.Runtime.Serialization;

namespace JalreTec
{
    [Serializable, DataContractAttribute()]
    public class OmegaSDKRuleUndoTablespace : TellaVo.OmegaRuleBase
    {
        /// <summary>
        /// Null marks a level as unset.
        /// </summary>
        [DataMember()]
        public Nullable<int> low { get; set; }

        [DataMember()]
        public Nullable<int> medium { get; set; }

        [DataMember()]
        public Nullable<int> critical { get; set; }

        [DataMember()]
        public bool BreakRuleWhenOracleNotAvailable { get; set; }

        [DataMember()]
        public bool BreakRuleWhenAnyErrorOccured { get; set; }
    }
}
