using System.ComponentModel;

namespace AAMWebApiData
{
    /// <summary>
    /// The possible types of a link between devices in Map.
    /// </summary>
    public enum ManagedDeviceLinkType
    {
        /// <summary>
        /// Synthetic: Device Connector will attempt to create a link, but if it fails will use a link of type Direct.
        /// </summary>
        [Description("Synthetic")]
        SYNTHETIC = 0,

        /// <summary>
        /// Self: Link to the same device.
        /// </summary>
        [Description("Self")]
        SELF = 1,

        /// <summary>
        /// Direct: Link persists through multiple polling cycles and requires only a single hop between devices.
        /// </summary>
        [Description("Direct")]
        DIRECT = 2,

        /// <summary>
        /// Indirect: Link persists through multiple polling cycles and requires more than one hop between devices.
        /// </summary>
        [Description("Indirect")]
        INDIRECT = 3,

        /// <summary>
        /// Traceroute: Provisional link that may or may not persist.
        /// </summary>
        [Description("Traceroute")]
        TRACEROUTE = 4,

        /// <summary>
        /// Satellite: A link that connects a device created by a connector from another system.
        /// </summary>
        [Description("Satellite")]
        SATELLITE = 5,

        /// <summary>
        /// User Defined: Manually configured link.
        /// </summary>
        [Description("User Defined")]
        USER_DEFINED = 6
    }
}
