/*
 * Lists five device link states; an unset value is zero, which is UNDETERMINED.
 */
namespace AAMWebApiData
{
    public enum DeviceLinkStatus
    {
        UNDETERMINED = 0,
        DISCONNECTED = 1,
        CONNECTED = 2,
        PARTIALLY = 3,
        IGNORED = 4,
    }
}
