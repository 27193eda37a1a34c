/*
 * Lists four map dot kinds with explicit values; an unset value is zero, which is DEVICE.
 */
namespace AAMWebApiData
{
    public enum MapDotType
    {
        DEVICE = 0,
        MONITORING_GROUP = 1,
        CITY = 2,
        EAP = 3
    }
}
