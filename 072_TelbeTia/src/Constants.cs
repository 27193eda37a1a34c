/*
 * Holds string codes that name rule types and network scan types, kept as compile-time constants
 * so code can compare or store a kind as text. Rule codes are bare upper-case words, some with an
 * AS400_ prefix, while every scan code starts with "SCAN.".
 */
using System;
using System.Runtime.Serialization.Json;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TelbeTia
{
    /// <summary>
    /// Being const, these values are copied into calling assemblies at build time, so changing one
    /// needs those assemblies rebuilt.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Each rule code differs from the others and from every scan code; PRINTER and
        /// SCAN.PRINTER stay distinct only through the prefix.
        /// </summary>
        public const String RuleAS400StatusTypeString = "AS400_STATUS";
        public const String RuleAS400PerfTypeString = "AS400_PERF";
        public const String RuleAS400TextTypeString = "AS400_TEXT";
        public const String RuleAS400MsgQTypeString = "AS400_MSGQ";
        public const String RuleWUSTypeString = "WUS";
        public const String RulePrinterTypeString = "PRINTER";
        public const String RuleRegTypeString = "REGISTRY";
        public const String RuleConnectTypeString = "CONNECT";
        public const String RuleCommandTypeString = "COMMAND";
        public const String RuleFileTypeString = "FILE";
        public const String RuleSSLCertTypeString = "SSLCERT";
        public const String RuleSLATypeString = "SLA";
        public const String RuleDownTypeString = "DOWN";
        public const String RuleProcTypeString = "PROC";
        public const String RuleWMITypeString = "WMI";
        public const String RuleLinuxTypeString = "LINUX";
        public const String RuleAIXTypeString = "AIX";
        public const String RuleHPUXTypeString = "HPUX";
        public const String RuleSCOTypeString = "SCO";
        public const String RuleSUNOSTypeString = "SUNOS";

        public const String ScanNetworkADTypeString = "SCAN.AD";
        public const String ScanNetworkClusterTypeString = "SCAN.CLUSTER";
        public const String ScanNetworkIPTypeString = "SCAN.IP";
        public const String ScanNetworkSnmpTypeString = "SCAN.SNMP";
        public const String ScanNetworkVimTypeString = "SCAN.VIM";
        public const String ScanNetworkAzureTypeString = "SCAN.AZURE";
        public const String ScanNetworkPrinterTypeString = "SCAN.PRINTER";

    }
}
