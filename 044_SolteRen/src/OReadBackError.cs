/*
 * Declares four serializable rule settings types built on OmegaRuleBase: one for mailbox quota
 * checks and one each for SMTP, POP and IMAP protocol checks. Each class carries nullable low,
 * medium and critical thresholds plus SavePredictorOnly and Fina flags. The quota rule then adds
 * mailbox scope filters. The protocol rules add logon, password, port, authentication mode and SSL
 * mode. The classes hold data only, and every property is a data member, so each class's shape is
 * its data contract.
 */
using System;
using System.Runtime.Serialization;
using TellaVo;

namespace SolteRen
{
    /// <summary>
    /// For a data contract serializer, DataContractAttribute takes precedence over Serializable.
    /// Only properties marked DataMemberAttribute are written, so a new property without that
    /// attribute is left out.
    /// </summary>
    [Serializable, DataContractAttribute]
    public class OmegaSDKRuleMailboxQuota : OmegaRuleBase
    {
        /// <summary>
        /// Data member names default to the property names. Renaming low, medium or critical, even
        /// by changing case, changes the serialized names and stops existing data from reading back
        /// into them.
        /// </summary>
        [DataMemberAttribute]
        public Nullable<Int32> low { get; set; }

        [DataMemberAttribute]
        public Nullable<Int32> medium { get; set; }

        [DataMemberAttribute]
        public Nullable<Int32> critical { get; set; }

        [DataMemberAttribute]
        public Boolean SavePredictorOnly { get; set; }

        [DataMemberAttribute]
        public Boolean Fina { get; set; }

        [DataMemberAttribute]
        public String StorageGroup { get; set; }

        [DataMemberAttribute]
        public String Database { get; set; }

        [DataMemberAttribute]
        public String Mailbox { get; set; }

        [DataMemberAttribute]
        public Boolean Exclude { get; set; }

        [DataMemberAttribute]
        public Boolean UseAsRegExpr { get; set; }

        [DataMemberAttribute]
        public Boolean IssueWarningQuota { get; set; }

        [DataMemberAttribute]
        public Boolean ProhibitSendQuota { get; set; }

        [DataMemberAttribute]
        public Boolean ProhibitSendRecvQuota { get; set; }
    }

    /// <summary>
    /// Repeats the threshold and flag members of the quota rule, then adds connection settings.
    /// Port is nullable, so an unset port stays distinct from zero. Among the four classes, only
    /// this one has Helo and AllowUseExtension.
    /// </summary>
    [Serializable, DataContractAttribute]
    public class OmegaSDKRuleSMTPProtocol : OmegaRuleBase
    {
        [DataMemberAttribute]
        public Nullable<Int32> low { get; set; }

        [DataMemberAttribute]
        public Nullable<Int32> medium { get; set; }

        [DataMemberAttribute]
        public Nullable<Int32> critical { get; set; }

        [DataMemberAttribute]
        public Boolean SavePredictorOnly { get; set; }

        [DataMemberAttribute]
        public Boolean Fina { get; set; }

        [DataMemberAttribute]
        public String Logon { get; set; }

        [DataMemberAttribute]
        public String Password { get; set; }

        [DataMemberAttribute]
        public Nullable<Int32> Port { get; set; }

        [DataMemberAttribute]
        public String AuthMode { get; set; }

        [DataMemberAttribute]
        public String SSLMode { get; set; }

        [DataMemberAttribute]
        public String Helo { get; set; }

        [DataMemberAttribute]
        public Boolean AllowUseExtension { get; set; }
    }

    [Serializable, DataContractAttribute]
    public class OmegaSDKRulePOPProtocol : OmegaRuleBase
    {
        [DataMemberAttribute]
        public Nullable<Int32> low { get; set; }

        [DataMemberAttribute]
        public Nullable<Int32> medium { get; set; }

        [DataMemberAttribute]
        public Nullable<Int32> critical { get; set; }

        [DataMemberAttribute]
        public Boolean SavePredictorOnly { get; set; }

        [DataMemberAttribute]
        public Boolean Fina { get; set; }

        [DataMemberAttribute]
        public String Logon { get; set; }

        [DataMemberAttribute]
        public String Password { get; set; }

        [DataMemberAttribute]
        public Nullable<Int32> Port { get; set; }

        [DataMemberAttribute]
        public String AuthMode { get; set; }

        [DataMemberAttribute]
        public String SSLMode { get; set; }

    }

    /// <summary>
    /// Matches the POP rule member for member and adds Mailbox, a plain string with no format
    /// check.
    /// </summary>
    [Serializable, DataContractAttribute]
    public class OmegaSDKRuleIMAPProtocol : OmegaRuleBase
    {
        [DataMemberAttribute]
        public Nullable<Int32> low { get; set; }

        [DataMemberAttribute]
        public Nullable<Int32> medium { get; set; }

        [DataMemberAttribute]
        public Nullable<Int32> critical { get; set; }

        [DataMemberAttribute]
        public Boolean SavePredictorOnly { get; set; }

        [DataMemberAttribute]
        public Boolean Fina { get; set; }

        [DataMemberAttribute]
        public String Logon { get; set; }

        [DataMemberAttribute]
        public String Password { get; set; }

        [DataMemberAttribute]
        public Nullable<Int32> Port { get; set; }

        [DataMemberAttribute]
        public String AuthMode { get; set; }

        [DataMemberAttribute]
        public String SSLMode { get; set; }

        [DataMemberAttribute]
        public String Mailbox { get; set; }
    }
}
