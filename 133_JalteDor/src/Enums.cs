using System;

namespace JalteDor
{
    // Summary:
    //     Test status values
    public enum Omega_Test_Status
    {
        #region Test Status
        PENDING = 0,
        PROCESSING = 1,
        COMPLETED = 2,
        FAILED = 3
        #endregion
    }

    // Summary:
    //     Levels of severity
    public enum OmegaErrLevel
    {
        INFORMATIONAL = 0,
        WARNING = 1,
        ERROR = 2,
        CRITICAL = 3
    }

    //
    // Summary:
    //     Db Access Types
    public enum DbAccessStatus
    {
        DENIED,
        RO,
        RW,
        LOCKED
    }

    // Summary:
    //     SNMP version types
    public enum SnmpVersion
    {
        #region SNMP version type
        SNMPv1 = 1,
        SNMPv2c = 2,
        SNMPv3 = 3
        #endregion
    }

    // Summary:
    //     References to Object Types
    public enum VMwareObjectType
    {
        ESX,
        Datacenter,
        Cluster,
        ResourcePool
    }

    public enum EAPOption
    {
        NORMAL,
        ONE_DOWN_ALL_DOWN,
        ONE_UP_ALL_UP
    }

    public enum EAPRuleOption
    {
        SLA,
        NORMAL,
        ONE_DOWN_ALL_DOWN,
        ONE_UP_ALL_UP
    }

    // Summary:
    //     Type of underlying hosting environment for the node.
    public enum HostingEnvironment
    {
        NONE,
        VMWARE,
        XENSERVER
    }
    //
    // Summary:
    //     Suspension types
    public enum Suspension_Mode
    {
        #region Suspension type
        NONE = 0,
        SUSPEND_UTIL = 1,
        SUSPEND_INFINITE = 2
        #endregion
    }

    // Summary:
    //     Windows Cluster object types
    public enum WindowsClusterObjectType
    {
        ClusterNode,
        ClusterGroup,
        ClusterNetwork,
        ClusterNetworkInterface,
        ClusterResource
    }
    //
    // Summary:
    //     Logon options to ESX
    public enum ESXLogonOption
    {
        #region Login Methods
        LOGON_PSWD,
        KB_INTERACTIVE,
        PPK
        #endregion
    }

    //
    // Summary:
    //     Internet object types
    public enum InternetObjectType
    {
        #region Internet Object
        URL,
        Mail,
        FTP
        #endregion
    }

    //
    // Summary:
    //     Logon options to Unix machines
    public enum UnixLogonOption
    {
        LOGON_PSWD,
        KB_INTERACTIVE,
        PPK
    }

    //
    // Summary:
    //     Communication options to nodes
    public enum UnixCommOption
    {
        #region Communication Options
        OPT_TELNET,
        OPT_SSH,
        OPT_SHELL_AGENT,
        OPT_BIN_AGENT,
        OPT_UNIX_RE
        #endregion
    }
}
