namespace AAMWebApiData
{
    /// <summary>
    /// The format to be used for the text shown under device icons with Device and Monitoring Group map styles.
    /// </summary>
    public enum MapNameFormat
    {
        /// <summary>
        /// The instance-configured format.
        /// </summary>
        DEFAULT = 0,

        /// <summary>
        /// The device IP address.
        /// </summary>
        IPADDRESS = 1,

        /// <summary>
        /// The device fully-qualified name.
        /// </summary>
        FQDN = 2,

        /// <summary>
        /// The device alias.
        /// </summary>
        ALIAS = 3,

        /// <summary>
        /// The device system name, if available.
        /// </summary>
        SYSNAME = 4
    }
}
