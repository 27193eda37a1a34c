/*
 * Settings for the FTPSITE tag, kept as flags and nullable numbers that OmegaRuleConvert
 * round-trips through JSON.
 */
using BrireVia;
using TellaVo;
using System;
using System.Runtime.Serialization;

namespace FenvoTor
{
    [Serializable, DataContract]
    public class OmegaSDKRuleFTPSite : OmegaRuleBase
    {
        [DataMember] public bool BreakRuleWhenAnyErrorOccurred { get; set; }
        [DataMember] public string FilesList { get; set; }
        [DataMember] public bool CheckFileSize { get; set; }
        [DataMember] public bool CheckFileExistence { get; set; }
        [DataMember] public bool TraverseSubDirectories { get; set; }
        [DataMember] public bool CheckFileTime { get; set; }
        /// <summary>
        /// The size option, value and unit are stored as plain int? codes that this class gives no
        /// meaning to, and each stays null when absent.
        /// </summary>
        [DataMember] public int? CheckFileSizeOption { get; set; }
        [DataMember] public int? CheckFileSizeValue { get; set; }
        [DataMember] public int? CheckFileSizeUnit { get; set; }
        [DataMember] public int? CheckFileTimeOption { get; set; }
        /// <summary>
        /// Days, Hours and Minutes are three separate nullable parts rather than one combined span,
        /// so each one is read on its own.
        /// </summary>
        [DataMember] public int? Days { get; set; }
        [DataMember] public int? Hours { get; set; }
        [DataMember] public int? Minutes { get; set; }
    }
}
