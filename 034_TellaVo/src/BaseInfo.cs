/*
 * Declares serializable data records for a monitoring system: macros, device port and VPN session
 * polls, rule execution outcomes, SLA status, pop-up details, email requests, device configuration
 * backups, host hardware/software facts and certificate details. Each type is marked both
 * [Serializable] and [DataContract], so it can travel through binary serialization and through
 * DataContractSerializer, which writes only the [DataMember] properties. Apart from
 * RuleExecutionComparer and SuccessRuleExecution.GetFullName, the types are plain property bags
 * with no validation. The comparer and GetFullName work together, so rule executions can be
 * deduplicated by prefix and rule name in hashed collections.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ATMWebApiData;
using DrareVel;
using NorviRa;

namespace TellaVo
{
    /// <summary>
    /// Pairs a macro name with its definition text; neither string is checked or normalized here.
    /// </summary>
    [Serializable]
    [DataContract]
    public class MacroInfo
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public string definition { get; set; }
    }
    /// <summary>
    /// Snapshot of one port from a poll: status is always present, while the nullable state,
    /// disabled flag and traffic figures can be left out when they were not read. pollTimeUtc is a
    /// non-nullable DateTime, so an unset value becomes DateTime.MinValue.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DeviceMagicPortStatus
    {
        [DataMember]
        public string port { get; set; }
        [DataMember]
        public int status { get; set; }
        [DataMember]
        public Nullable<int> stp_state { get; set; }
        [DataMember]
        public Nullable<bool> disabled { get; set; }
        [DataMember]
        public Nullable<double> in_mbytes { get; set; }
        [DataMember]
        public Nullable<double> out_mbytes { get; set; }
        [DataMember]
        public DateTime pollTimeUtc { get; set; }
    }
    /// <summary>
    /// One VPN session record. Byte and drop counters are long so large totals don't overflow int,
    /// rates are double, and endTimeUtc is the only nullable timestamp, unlike startTimeUtc and
    /// pollTimeUtc.
    /// </summary>
    [Serializable]
    [DataContract]
    public class VPNUserInfo
    {
        [DataMember]
        public string csOidIndex { get; set; }
        [DataMember]
        public string crasClientVendorString { get; set; }
        [DataMember]
        public string crasUser { get; set; }
        [DataMember]
        public string crasGroup { get; set; }
        [DataMember]
        public string crasLocalAddress { get; set; }
        [DataMember]
        public string crasISPAddress { get; set; }
        [DataMember]
        public Nullable<int> duration { get; set; }
        [DataMember]
        public Nullable<long> crasSessionInOctets { get; set; }
        [DataMember]
        public Nullable<long> crasSessionOutOctets{ get; set; }
        [DataMember]
        public Nullable<long> crasSessionTotalOctets { get; set; }
        [DataMember]
        public Nullable<long> crasInDropPackets{ get; set; }
        [DataMember]
        public Nullable<long> crasOutDropPackets { get; set; }
        [DataMember]
        public Nullable<double> dvSessionInMBPS { get; set; }
        [DataMember]
        public Nullable<double> dvSessionOutMBPS { get; set; }
        [DataMember]
        public Nullable<double> dvSessionTotalMBPS { get; set; }
        [DataMember]
        public DateTime pollTimeUtc { get; set; }
        [DataMember]
        public DateTime startTimeUtc { get; set; }
        [DataMember]
        public Nullable<DateTime> endTimeUtc { get; set; }
        [DataMember]
        public string city { get; set; }
        [DataMember]
        public string region { get; set; }
        [DataMember]
        public string country { get; set; }
    }
    /// <summary>
    /// Lets rule executions be deduplicated, for example with Distinct or a HashSet. Because
    /// IEqualityComparer is contravariant, it also accepts FailedRuleExecution items, which compare
    /// on the inherited prefix and rule only.
    /// </summary>
    public class RuleExecutionComparer : IEqualityComparer<SuccessRuleExecution>
    {
        /// <summary>
        /// Returns false whenever either argument is null, so a null never matches anything.
        /// Otherwise both assemblyPrefix and rule must be equal by ordinal string comparison.
        /// </summary>
        public bool Equals(SuccessRuleExecution x, SuccessRuleExecution y)
        {
            return (x != null && y != null && x.assemblyPrefix== y.assemblyPrefix && x.rule == y.rule);
        }

        /// <summary>
        /// Hashes the combined name from GetFullName, so two executions that Equals treats as
        /// equal, with the same prefix and rule, always hash alike.
        /// </summary>
        public int GetHashCode(SuccessRuleExecution obj)
        {
            return obj.GetFullName().GetHashCode();
        }
    }
    /// <summary>
    /// Names one rule that ran successfully, by the prefix of its assembly plus the rule name.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SuccessRuleExecution
    {
        [DataMember]
        public string assemblyPrefix { get; set; }
        [DataMember]
        public string rule { get; set; }
        
        /// <summary>
        /// Builds the dotted full name. For example, prefix "Net" with rule "Ping" gives
        /// "Net.Ping", while a null or empty prefix gives just "Ping".
        /// </summary>
        public string GetFullName()
        {
            if (string.IsNullOrEmpty(assemblyPrefix))
                return rule;
            else
                return assemblyPrefix + "." + rule;
        }
    }
    /// <summary>
    /// Adds a failure reason to the prefix and rule it inherits. The reason plays no part in
    /// comparer equality.
    /// </summary>
    [Serializable]
    [DataContract]
    public class FailedRuleExecution : SuccessRuleExecution
    {
        [DataMember]
        public string fina_reason { get; set; }
    }
    /// <summary>
    /// Daily tally for one vendor and rule: success and failure are counts for that date, and the
    /// nullable last-success and last-failure times remain null if that outcome never happened.
    /// </summary>
    [Serializable]
    [DataContract]
    public class RuleExecution
    {
        [DataMember]
        public string vendor { get; set; }
        [DataMember]
        public string rule { get; set; }
        [DataMember]
        public DateTime date { get; set; }
        [DataMember]
        public int success { get; set; }
        [DataMember]
        public int failure { get; set; }
        [DataMember]
        public Nullable<DateTime> last_successful_execution_time_utc { get; set; }
        [DataMember]
        public Nullable<DateTime> last_failed_execution_time_utc { get; set; }
        [DataMember]
        public string fina_reason { get; set; }
        [DataMember]
        public string fina_engine { get; set; }
    }

    /// <summary>
    /// Per-port SLA state. OmegaOneMachineResWO.SetSLAStatus fills and overwrites these records,
    /// keyed by port, where a null port is itself a valid key.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaSLAStatus
    {
        [DataMember]
        public string port { get; set; }
        [DataMember]
        public string relator { get; set; }
        [DataMember]
        public bool status { get; set; }
        [DataMember]
        public string description { get; set; }
        [DataMember]
        public int? port_status { get; set; }
        [DataMember]
        public int? port_stpstate { get; set; }
        [DataMember]
        public bool? port_disabled { get; set; }
        [DataMember]
        public double? in_mbytes { get; set; }
        [DataMember]
        public double? out_mbytes { get; set; }

        /// <summary>
        /// Spelled save_mpbs; SetSLAStatus copies its save_mbps argument into this property.
        /// </summary>
        [DataMember]
        public bool save_mpbs { get; set; }

        [DataMember]
        public string DataStore { get; set; }//for database maintainance purpose

        [DataMember]
        public string product { get; set; }
        [DataMember]
        public int? wifi_clients { get; set; }
        [DataMember]
        public int? wifi_guests { get; set; }
    }
    [Serializable]
    [DataContract]

    //This is additional info for pop-up window. This is pop-up window detail. Keyword is mandatory to identify the rule OK info.
    public class OmegaOKDetail
    {
        [DataMember]
        public string keyword { get; set; }       
        [DataMember]
        public string OKDetail { get; set; }
        [DataMember]
        public int? reset_after { get; set; }
    }
    /// <summary>
    /// One outgoing email request. arrFileContent can carry raw file bytes along with FilePath, so
    /// an attachment can travel inside the serialized object.
    /// </summary>
    [Serializable]
    [DataContract]
    public class OmegaResultEmailInfo
    {
        [DataMember]
        public string EmailAddress { get; set; }
        [DataMember]
        public string Summary { get; set; }
        [DataMember]
        public string Message { get; set; }
        [DataMember]
        public string FilePath { get; set; }
        [DataMember]
        public int iEmailType { get; set; }
        [DataMember]
        public string ComputerName { get; set; }
        [DataMember]
        public byte[] arrFileContent { get; set; }

    }
    /// <summary>
    /// One configuration backup run: who ran it, when and which command. bChanged is nullable, so
    /// "not determined" stays distinct from true and false.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DeviceBackup
    {
        [DataMember]
        public int rank { get; set; }
        [DataMember]
        public string executor { get; set; }
        [DataMember]
        public DateTime executeTimeUtc { get; set; }
        [DataMember]
        public string command { get; set; }
        [DataMember]
        public Nullable<bool> bChanged { get; set; }   //weather changed or not

        /// <summary>
        /// The backed-up configuration is held as a list of strings, while the changes are a single
        /// string.
        /// </summary>
        [DataMember]
        public List<string> device_configuration_backup { get; set; }
        [DataMember]
        public string device_configuration_changes { get; set; }

    }
    /// <summary>
    /// Host facts for one machine. Most flags and counts are nullable, so a value that was not
    /// collected serializes as null rather than false or zero.
    /// </summary>
    [Serializable]
    [DataContract]
    public class HardwareSofwareInfo
    {
        [DataMember]
        public Nullable<bool> bWS { get; set; }               //workstation or server
        [DataMember]
        public Nullable<bool> UseWMI {  get; set; }           //if device_info collected by WMI
        [DataMember]
        public Nullable<bool> b64Bit { get; set; }            //64-bit or 32-bit
        [DataMember]
        public string OS { get; set; }                        //operating system
        [DataMember]
        public string ServicePack { get; set; }               //service pack version
        [DataMember]
        public string TZ { get; set; }                        //time zone bias
        [DataMember]
        public Nullable<bool> bDST { get; set; }              //daylight saveing on or off
        [DataMember]
        public Nullable<bool> bKB5003635OrLaterInstalled { get; set; }              //if kb5003635 or later is installed
        [DataMember]
        public string CPU { get; set; }//cpu string
        [DataMember]
        public Nullable<int> Processor { get; set; }
        [DataMember]
        public Nullable<int> Core { get; set; }
        [DataMember]
        public Nullable<int> Memory { get; set; }//memory
        [DataMember]
        public Nullable<DateTime> HardwareUtc { get; set; }

    }
    /// <summary>
    /// Flattened view of one certificate, with dates, trust flags, algorithms, key data and usages
    /// stored as strings or nullable dates so it serializes without certificate library types.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PsCertificate
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Reference { get; set; }
        [DataMember]
        public string Store { get; set; }
        [DataMember]
        public string Subject { get; set; }
        [DataMember]
        public string Issuer { get; set; }
        [DataMember]
        public string Thumbprint { get; set; }
        [DataMember]
        public Nullable<DateTime> NotBefore { get; set; }
        [DataMember]
        public Nullable<DateTime> NotAfter { get; set; }
        [DataMember]
        public bool SelfSigned { get; set; }
        [DataMember]
        public bool Trusted { get; set; }
        [DataMember]
        public string Chain { get; set; }
        [DataMember]
        public string SubjectAlt { get; set; }
        [DataMember]
        public string PublicKeyAlgorithm { get; set; }
        [DataMember]
        public string SignatureAlgorithm { get; set; }
        [DataMember]
        public string Version { get; set; }
        [DataMember]
        public string SerialNumber { get; set; }
        [DataMember]
        public string PublicKey { get; set; }
        [DataMember]
        public string PrivateKey { get; set; }
        [DataMember]
        public bool PrivateKeyAvailable { get; set; }
        [DataMember]
        public string PrivateKeyContainer { get; set; }
        [DataMember]
        public string KeyUsage { get; set; }
        [DataMember]
        public string ExtendedKeyUsage { get; set; }
        [DataMember]
        public string Encoded { get; set; } //base-64 encoded X.509: MII... format
    }
}
