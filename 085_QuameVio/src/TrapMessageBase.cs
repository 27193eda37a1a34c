/*
 * Holds one received SNMP trap and turns it into, or back from, a single tab-separated text line.
 * GetLine writes twelve fixed fields, then the variables as JSON with tab, CR and LF escaped, then
 * a CRC-64 of the trap's identifying fields, fourteen fields in all. ParseLine reverses this,
 * accepting the line with or without the CRC field. The static WriteCrcFile and ReadCrcFile
 * methods store and load arrays of such values as raw 64-bit integers.
 */
using System;
using System.Collections.Generic;
using System.IO;

using log4net;
using Newtonsoft.Json;

using DrareVel;
using System.Reflection;
using System.Text;

namespace QuameVio
{
    public class TrapMessageBase
    {
        /// <summary>
        /// Only ParseLine's failure path writes to this logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public const string SNMPV2_OID_TRAPOID = "1.3.6.1.6.3.1.1.4.1";

        public const string SNMPV2_OID_ENTERPRISE = "1.3.6.1.6.3.1.1.4.3";

        public const string OID_TRAP_COLDSTART = "1.3.6.1.6.3.1.1.5.1";
        public const string OID_TRAP_WARMSTART = "1.3.6.1.6.3.1.1.5.2";
        public const string OID_TRAP_LINKDOWN = "1.3.6.1.6.3.1.1.5.3";
        public const string OID_TRAP_LINKUP = "1.3.6.1.6.3.1.1.5.4";
        public const string OID_TRAP_AUTHENTICATIONFAILURE = "1.3.6.1.6.3.1.1.5.5";
        public const string OID_TRAP_EGPNEIGHBORLOSS = "1.3.6.1.6.3.1.1.5.6";
        public const string OID_TRAP_ENTERPRISESPECIFIC = "1.3.6.1.6.3.1.1.5.7";

        /// <summary>
        /// Each of the seven trap OIDs above is this prefix followed by ".1" through ".7".
        /// </summary>
        public const string OID_TRAP_GENERIC_OID = "1.3.6.1.6.3.1.1.5";

        public DateTime TimeStamp { get; set; }
        public string TrapOID { get; set; }
        public int SNMPVersion { get; set; }
        public string Community { get; set; }
        public string User { get; set; }
        public int SecurityLevel { get; set; }

        public string EnterpriseOid { get; set; }
        public SSNMPGenericTrap GenericTrap { get; set; }
        public int SpecificTrap { get; set; }
        public long OrgTimeStamp { get; set; }
        public string SourceAddress { get; set; }
        public int SourcePort { get; set; }
        public string Hostname { get; set; }

        public List<TrapVariable> variables { get; set; }

        /// <summary>
        /// Any value other than 2 or 3, including 0, is reported as "SNMPv1".
        /// </summary>
        public string GetVersionString()
        {
            switch (SNMPVersion)
            {
                case 1:
                    return "SNMPv1";
                case 2:
                    return "SNMPv2c";
                case 3:
                    return "SNMPv3";
                default:
                    return "SNMPv1";

            }
        }

        /// <summary>
        /// enterpriseSpecific and any value not listed share the "Enterprise Specific" label.
        /// </summary>
        public string GetTrapType()
        {
            switch (this.GenericTrap)
            {
                case SSNMPGenericTrap.coldStart:
                    return "Cold Start";
                case SSNMPGenericTrap.warmStart:
                    return "Warm Start";
                case SSNMPGenericTrap.linkDown:
                    return "Link Down";
                case SSNMPGenericTrap.linkUp:
                    return "Link Up";
                case SSNMPGenericTrap.authenticationFailure:
                    return "Authentication Failure";
                case SSNMPGenericTrap.egpNeighborLoss:
                    return "EGP Neighbor Loss";
                case SSNMPGenericTrap.enterpriseSpecific:
                default:
                    return "Enterprise Specific";
            }

        }

        /// <summary>
        /// Only the trap OID, enterprise OID, generic trap as text and specific trap feed the CRC.
        /// Two traps differing only in time, sender, credentials or variables therefore get the
        /// same value.
        /// </summary>
        public ulong GetLineCrc()
        {
            string sBase = string.Format("{0}\t{1}\t{2}\t{3}", TrapOID, EnterpriseOid, GenericTrap, SpecificTrap);
            return Crc64Iso.Compute(System.Text.Encoding.UTF8.GetBytes(sBase));
        }

        public string GetLine()
        {
            // The timestamp is written without a zone and ParseLine marks it as UTC. GenericTrap
            // is formatted by its enum name, such as "linkDown", or as a number when the value is
            // not a defined member.
            string rsp =
                string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}\t{8}\t{9}\t{10}\t{11}\t",
                    TimeStamp.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture),
                    this.SourceAddress,
                    this.Hostname,
                    this.TrapOID,
                    this.EnterpriseOid,
                    this.GenericTrap,
                    this.SpecificTrap,
                    this.SNMPVersion,
                    this.Community,
                    this.User,
                    this.SecurityLevel,
                    this.OrgTimeStamp
                    );

            string sJson;
            
            // Null or empty variables leave an empty JSON field, and the trailing tab in the
            // format string still separates it.
            if (variables?.Count > 0)
            {
                sJson = JsonConvert.SerializeObject(variables, Formatting.None, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            }
            else
            {
                sJson = string.Empty;
            }

            rsp += sJson.Replace("\t", "[[TAB]]").Replace("\r", "[[CR]]").Replace("\n", "[[LF]]");

            // The CRC is appended in decimal as the fourteenth field.
            rsp += "\t" + GetLineCrc();

            return rsp;
        }

        public bool ParseLine(string Line)
        {
            ulong crc;
            return ParseLine(Line, out crc);
        }

        /// <summary>
        /// Returns false for a field count other than 13 or 14, or for any parse exception, which
        /// is logged. Fields assigned before the failure keep their new values.
        /// </summary>
        public bool ParseLine(string Line, out ulong crc64)
        {
            crc64 = 0;

            string[] items = Line.Split(new char[] { '\t' });

            if (items.Length != 13 && items.Length != 14)
            {
                return false;
            }

            try
            {
                DateTime dt = DateTime.ParseExact(items[0], "yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
                TimeStamp = DateTime.SpecifyKind(dt, DateTimeKind.Utc);

                SourceAddress = items[1];
                Hostname = items[2];
                TrapOID = items[3];
                EnterpriseOid = items[4];
                try
                {
                    // A numeric field goes through Int2Enum. A name such as "linkDown", which
                    // int.Parse rejects, is read by Enum.Parse, matching how GetLine writes it.
                    GenericTrap = int.Parse(items[5]).Int2Enum<SSNMPGenericTrap>(SSNMPGenericTrap.enterpriseSpecific);
                }
                catch
                {
                    GenericTrap = (SSNMPGenericTrap)Enum.Parse(typeof(SSNMPGenericTrap), items[5]);
                }
                SpecificTrap = int.Parse(items[6]);
                SNMPVersion = int.Parse(items[7]);
                Community = items[8];
                User = items[9];
                SecurityLevel = int.Parse(items[10]);
                OrgTimeStamp = long.Parse(items[11]);

                string sJson = items[12];
                if (!string.IsNullOrEmpty(sJson))
                {
                    // The escapes added by GetLine are undone before the JSON is deserialized, and
                    // "$type" entries are not honoured here.
                    sJson = sJson.Replace("[[TAB]]", "\t").Replace("[[CR]]", "\r").Replace("[[LF]]", "\n");

                    variables = JsonConvert.DeserializeObject<List<TrapVariable>>(sJson,
                        new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None });
                }

                if (items.Length == 14)
                {
                    // A 13-field line, or an unparsable CRC, leaves crc64 at 0.
                    ulong.TryParse(items[13], out crc64);
                }

                return true;

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}",
                    System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// FileMode.Create truncates any existing file. Each value is written by BinaryWriter as 8
        /// little-endian bytes.
        /// </summary>
        public static void WriteCrcFile(string path, ulong[] arrValue)
        {
            using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    foreach (ulong v in arrValue)
                    {
                        writer.Write(v);
                    }
                }
            }
        }

        /// <summary>
        /// OpenOrCreate gives an empty array when the file is missing. Values are read until
        /// ReadUInt64 throws at the end of the stream, so a trailing part shorter than 8 bytes is
        /// discarded.
        /// </summary>
        public static void ReadCrcFile(string path, out ulong[] arrValue)
        {
            List<ulong> list = new List<ulong>();
            using (FileStream stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Read))
            {
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    while (true)
                    {
                        try
                        {
                            ulong v = reader.ReadUInt64();
                            list.Add(v);
                        }
                        catch
                        {
                            break;
                        }
                    }
                }
            }

            arrValue = list.ToArray();
        }
    }
}
