namespace DalvoTia
{
    // The values of a performance rule's int `calculation` that ApiExtra compares with.
    // 0 takes the polled value as it is; 1.. are the deltas that TellaVo's GetDeltaString names.
    public static class OMEGA_RULE_CALCULATION
    {
        public const int LAST_VALUE = 0;
    }
}
