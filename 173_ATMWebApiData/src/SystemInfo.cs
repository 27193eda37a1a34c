/*
 * Extends OmegaSystemInfoBase with iSnmpTimeout, iSnmpRetry, a nullable over_usage_days and a
 * grace_period_expired flag.
 */
using DrareVel;

namespace ATMWebApiData
{
public class SystemInfo : OmegaSystemInfoBase
{
    public int iSnmpTimeout { get; set; }
    public int iSnmpRetry { get; set; }
    public int? over_usage_days { get; set; }
    public bool grace_period_expired { get; set; }
}

}
