/*
 * One SNMP trap variable binding: an OID, its IPWorks SNMP object type, and a value.
 */
namespace BrabeNor
{
    using System;
    using nsoftware.IPWorksSNMP;

    public class TrapVarBind
    {
        public string OID { get; set; }

        public SNMPObjectTypes Type { get; set; }

        public string Value { get; set; }
    }
}
