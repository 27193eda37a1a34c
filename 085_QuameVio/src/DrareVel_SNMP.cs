/*
 * Declares data containers for SNMP work: a subclass of the IPWorks SNMP Mibbrowser that carries
 * load settings and collected node and trap lists, records for MIB nodes and traps, vendor and
 * device records keyed by sysObjectId, the SNMPv1 generic trap codes, and a trap variable record
 * typed with the library's SNMP object types. The types have no methods and only hold state. The
 * lists on MyMibbrowser and ProductMib start empty, so callers can add to them without a null
 * check. TrapNodeInfo.TrapVariables and VendorMib.devices start as null.
 */
using System.Collections.Generic;
using nsoftware.IPWorksSNMP;
using System.IO.Compression;
using System.Data.Metadata.Edm;
using log4net;
using nsoftware.IPWorksZip;


namespace QuameVio
{
    /// <summary>
    /// Inherits every Mibbrowser member and adds only auto-properties; both lists are created per
    /// instance, so two browsers never share collected nodes or traps.
    /// </summary>
    class MyMibbrowser : nsoftware.IPWorksSNMP.Mibbrowser
    {
        public string FileName { get; set; }
        public string LoadPath { get; set; }
        public List<MibNodeInfo> mibnodes { get; set; } = new List<MibNodeInfo>();
        public string tableOid { get; set; }
        public List<TrapNodeInfo> trapnodes { get; set; } = new List<TrapNodeInfo>();
        public bool bTrap { get; set; }
    }

    /// <summary>
    /// NodeAccess and NodeSyntax are plain ints with no checking, so any value can be stored in
    /// them; the private constants below name access and syntax codes but are not tied to those
    /// properties by any shown code.
    /// </summary>
    public class MibNodeInfo
    {
        #region constants
        private const int ACC_UNKNOWN = 0;
        private const int ACC_NO_ACCESS = 1;
        private const int ACC_READ_ONLY = 2;
        private const int ACC_READ_CREATE = 3;
        private const int ACC_READ_WRITE = 4;
        private const int ACC_WRITE_ONLY = 5;
        private const int ACC_FOR_NOTIFY = 6;

        private const int STX_BOOLEAN = 1;
        private const int STX_INTEGER = 2;
        private const int STX_BIT_STRING = 3;
        private const int STX_OCTET_STRING = 4;
        private const int STX_NULL = 5;
        private const int STX_OBJECT_ID = 6;
        private const int STX_ENUMERATED = 10;
        private const int STX_SEQUENCE_OF = 15;
        private const int STX_SEQUENCE = 16;
        private const int STX_SET = 17;
        private const int STX_CHOICE = 18;
        private const int STX_NETWORK_ADDRESS = 21;
        private const int STX_IP_ADDRESS = 64;
        private const int STX_COUNTER = 65;
        private const int STX_GAUGE = 66;
        private const int STX_TIME_TICKS = 67;
        private const int STX_OPAQUE = 68;
        private const int STX_NSAP = 69;
        private const int STX_COUNTER_64 = 70;
        private const int STX_UINTEGER = 71;

        private const int STX_UNKNOWN = 59;
        #endregion

        public string NodeLabel { get; set; }
        public string NodeOid { get; set; }
        public int NodeType { get; set; }
        public string NodeTypeString { get; set; }
        public int NodeSyntax  { get; set; }
        public string NodeSyntaxString { get; set; }
        public int NodeAccess { get; set; }
        public string NodeDescription { get; set; }
    }

    public class TrapNodeInfo
    {
        public string TrapName { get; set; }
        public int SpecificTrap { get; set; }
        public string TrapEnterprise { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until assigned, unlike the list properties of
        /// MyMibbrowser.
        /// </summary>
        public List<MibNodeInfo> TrapVariables { get; set; }
        public string TrapVariablesString { get; set; }
        public string TrapDescription { get; set; }
        public string TrapEnterpriseOid { get; set; }

    }



    public class VPNVendor
    {
        public string name { get; set; }
        public string root { get; set; }
        /// <summary>
        /// These int fields are nullable, so an unset field stays null and can be told apart from a
        /// stored 0.
        /// </summary>
        public int? user { get; set; }
        public int? reomote_ip { get; set; }
        public int? in_bytes { get; set; }
        public int? out_bytes { get; set; }
        public int? in_out_bytes { get; set; }
        public string status_oid { get; set; }
        public string status_value { get; set; }
    }


    public class ProductMib
    {
        public List<VendorMib> vendors { get; set; } = new List<VendorMib>();
        public List<DetectMib> detection { get; set; } = new List<DetectMib>();
    }

    public class DetectMib
    {
        public string oid { get; set; }
        public string type { get; set; }
    }
    public class VendorMib
    {
        public string name { get; set; }
        public string sysObjectId { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until assigned and must be checked before it is
        /// enumerated.
        /// </summary>
        public List<DeviceMib> devices { get; set; }
    }
    public class DeviceMib
    {
        public string sysObjectId { get; set; }
        public string make { get; set; }
        public string model { get; set; }

    }
   
    /// <summary>
    /// Values 0 through 6 follow the SNMPv1 generic-trap field; enterpriseSpecific means the
    /// specific-trap number carries the meaning.
    /// </summary>
    public enum SSNMPGenericTrap
    {
        coldStart = 0,
        warmStart = 1,
        linkDown = 2,
        linkUp = 3,
        authenticationFailure = 4,
        egpNeighborLoss = 5,
        enterpriseSpecific = 6
    }

    public class TrapVariable
    {
        public string Oid { get; set; }
        public nsoftware.IPWorksSNMP.SNMPObjectTypes ObjectType { get; set; }
        /// <summary>
        /// Value is held as text whatever ObjectType says, so any conversion to the type that
        /// ObjectType names is left to the code that reads it.
        /// </summary>
        public string Value { get; set; }
    }

}
