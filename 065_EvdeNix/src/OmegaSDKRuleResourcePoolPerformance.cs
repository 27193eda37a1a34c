/*
 * Empty subclass of OmegaBaselineRulePerf; its class alone selects the RESOURCEPOOLPERFORMANCE tag
 * when OmegaRuleConvert wraps it.
 */
using System;
using TellaVo;

namespace EvdeNix
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public class OmegaSDKRuleResourcePoolPerformance : OmegaBaselineRulePerf
    {
        public OmegaSDKRuleResourcePoolPerformance()
            : base()
        {

        }

    }
}
