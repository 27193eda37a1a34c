namespace PelreVel
{
    // What the name filter of a dynamic monitoring group (NODE_NAME_TYPE) tests. 0, the default, filters on no name;
    // any value not listed (the "9. Node(Hostname)" choice) tests the host name.
    public enum FilterNode4
    {
        NameFqdnIp = 0,     // Name, FQDN or IP Address: no name filter
        Name = 1,
        Alias = 2,
        FQDN = 3,
        IPAddress = 4,
        NetworkGroup = 5,
        OS = 6,
    }
}
