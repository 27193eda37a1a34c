/*
 * Two integer-backed enums for device links: ManagedDeviceLinkType names the kind of link, each
 * member carrying a display label through DescriptionAttribute, and DeviceLinkStatus gives a
 * link's connection state.
 */
using System.ComponentModel;

namespace ATMWebApiData
{
public enum ManagedDeviceLinkType
{
    [Description("Synthetic")]
    SYNTHETIC = 0,
    [Description("Self")]
    SELF = 1,
    [Description("Direct")]
    DIRECT = 2,
    [Description("Indirect")]
    INDIRECT = 3,
    [Description("Traceroute")]
    TRACEROUTE = 4,
    [Description("Satellite")]
    SATELLITE = 5,
    [Description("Endhost")]
    ENDHOST = 6
};

public enum DeviceLinkStatus
{
    UNDETERMINED = 0,
    DISCONNECTED = 1,
    CONNECTED = 2,
    PARTIALLY = 3,
    IGNORED = 4
};
}
