/*
 * Defines a serializable rule for requests per second, carrying an error-break flag and low,
 * medium and critical thresholds.
 */
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace FenvoTor
{
    [DataContract()]
    [Serializable()]
    public class OmegaSDKRuleRequestPerSecond : OmegaRuleBase
    {
        [DataMember()]
        public bool BreakRuleWhenAnyErroroccurred { get; set; }

        /// <summary>
        /// Nullable thresholds mean a level can be left unset.
        /// </summary>
        [DataMember()]
        public Nullable<int> low { get; set; }

        [DataMember()]
        public Nullable<int> medium { get; set; }

        [DataMember()]
        public Nullable<int> critical { get; set; }
    }
}
