namespace PelriMex.SDK_Helper
{
    // Codes of the SNMP rule fields (rule_option, oid_type, compare, subrule_logic, filter_*) as the WebApi's
    // AT rule import writes them, and the legacy AT rule-definition codes it reads. Written from their callers:
    // only the members that they name, numbered in that order.

    /// <summary>SNMP rule: one object (SIMPLE) or several objects joined by a sub-rule logic (COMBINED).</summary>
    public enum OMEGA_SNMP_RULE_OPTION
    {
        SIMPLE = 0,
        COMBINED = 1,
    }

    /// <summary>Data type of an SNMP object.</summary>
    public enum OMEGA_SNMP_DATA_TYPE
    {
        TEXT = 0,
        STRING = 1,
        INT32 = 2,
        INT64 = 3,
        UINT64 = 4,
        TIMETICKS = 5,
        OBJECT_ID = 6,
        IP_ADDRESS = 7,
        MAC_ADDRESS = 8,
    }

    /// <summary>Numeric comparison of a rule or sub-rule.</summary>
    public enum OMEGA_RULE_COMPARE
    {
        BETWEEN = 0,
        RANGE = 1,
        FLUCTUATION = 2,
        EQUAL = 3,
        NOT_EQUAL = 4,
    }

    /// <summary>How the sub-rules of a combined SNMP or trap rule are joined.</summary>
    public enum OMEGA_SNMP_RULE_SUB_LOGIC
    {
        AND = 0,
        OR = 1,
    }

    /// <summary>Which port field a device rule filters on.</summary>
    public enum OMEGA_SNMP_FILTER_OPTION
    {
        INTERFACE_DESCRIPTION = 0,
    }

    /// <summary>How a device rule's port filter compares.</summary>
    public enum OMEGA_SNMP_FILTER_COMPARE
    {
        EQUAL = 0,
        REGEXP = 1,
    }

    /// <summary>Object type code of a legacy AT SNMP rule definition line.</summary>
    public static class AT_SNMP_RULE_TYPE
    {
        public const int STRING = 0;
        public const int DELTA = 1;
        public const int DELTA_100 = 2;
        public const int DELTA_64 = 3;
        public const int OBJECT_ID = 4;
        public const int IPADDRESS = 5;
        public const int READ_TIME_TICKS = 6;
        public const int MACADDRESS = 7;
    }

    /// <summary>Check code of a legacy AT magic-port rule definition line.</summary>
    public static class AT_MAGICPORT_SYNC_TYPE
    {
        public const int PORT_LATENCY = 0;
        public const int PORT_LOSS = 1;
        public const int PORT_THROUGHPUT_IN = 2;
        public const int PORT_THROUGHPUT_OUT = 3;
        public const int PORT_THROUGHPUT_INOUT = 4;
        public const int PORT_STATUS_CHANGED = 5;
    }
}
