/*
 * Defines shared contracts for the alert service: an alert plug-in interface with its callback
 * delegates, enums for alert kinds, statuses and options, XML-serializable mail settings, and
 * request objects for reports and correlation. MailConfig nests one section each for EWS, MAPI,
 * SMTP send and POP3/IMAP receive. Each section reports whether it is usable through IsConfigured
 * or IsValid. Each section's IsEqual checks those flags before comparing fields, and
 * MailConfig.IsEqual chains the sections so that two settings objects can be compared as a whole.
 */
using DrareVel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;

namespace AAMCommon
{
    /// <summary>
    /// Contract for an alert action: FireAlert receives delegates for reading variables, checking
    /// for shutdown and logging, plus an untyped data object, and reports success as a bool.
    /// </summary>
    public interface  PelvatraAlert 
	{
		/// <summary> Insert mail into sql WorkQue for mail generator to send mail out</summary>
		/// <param name="fnGetAGVar"> delegate to get Application Generator variable</param>
		/// <param name="fnGetCMDBXVar"> delegate to get CMDBX variable</param>
		/// <param name="fnGetCMDBXExtraVar"> delegate to get CMDBX Extra variable</param>
		/// <param name="param"> list of parameters</param>
		/// <returns> true on success false on failure</returns>
		/// <exception cref="SystemException">Generic Exception</exception>

		bool FireAlert(IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, LogLineCallback logger, object data);

        bool IsLongRunning();
    }

    /// <summary>
    /// Takes the Guid of an event and returns a bool, letting callers query event state without a
    /// direct reference to the store that holds it.
    /// </summary>
    public delegate bool IsEventAnsweredCallback(Guid eventUuid);
	/// <summary>
	/// The AG lookup returns object, while both CMDBX lookups return string; the Extra variant also
	/// takes a vendor name alongside the variable name.
	/// </summary>
	public delegate object GetAGVarCallback	 (String  name);
	public delegate string GetCMDBXVarCallback (String  name);
	public delegate string GetCMDBXExtraVarCallback(String name, String vendor);

    /// <summary>
    /// The Description attributes hold display text, and NORMAL covers both the full-featured
    /// generator and a pooled primary generator.
    /// </summary>
    public enum AAMServiceType
    {
        [Description("Full Featured Generator or Pooled Primary Generator")]
        NORMAL,
        [Description("Standalone Generator")]
        STANDALONE,
        [Description("Pelvatra Mail Generator")]
        MAIL_ENGINE,
        [Description("Pelvatra SMS Generator")]
        SMS_ENGINE
    }

    public enum AAMWebApiEventFilter_Keyword_Search { EXACT, CONTAIN, START_WITH, END_WITH };
    public enum AAMWebApiPurgeEvent_Option { ALL, UUIDS, EVENT_TIME };
    public enum AAM_Alert_Email_Type { AUTO, SMTP, EWS, MAPI };
    public enum AAM_Alert_Service_Operation { Start, Stop, Restart };

    /// <summary>
    /// Members without an explicit value are numbered from DEFAULT = 0 up to TWEET = 17, so
    /// inserting a member in the middle shifts every later number, while appending after TWEET
    /// keeps existing values.
    /// </summary>
    public enum AAM_Alert_Type
    {
        /// <summary> will compare and determined from vendor,type,name combination</summary>
        DEFAULT,
        PAGER,
        EMAIL,
        BEEP,
        COMMANDS,
        REBOOT,
        SNMP,
        MESSAGE,
        SQL,
        WINDOWS_SERVICE,
        SMS,
        UNIX_SCRIPT,
        HELPDESK,
        WINDOWS_EVENT_LOG,
        WMI,
        AS400,
        PS,
        TWEET,

        /// <summary>
        /// Pinned to 999 so it stays apart from the sequential values above, however many members
        /// are appended before it.
        /// </summary>
        MACRO = 999
    };

    //==========================================================
    public enum AAM_Alert_UnixAction_Category
    { LINUX = 1, SUNOS, AIX, HPUX, SCO };

    //==========================================================
    public enum AAM_Alert_Pager_Type { AlphaNumeric, Numeric, Beeper };

    //==========================================================
    public enum AAM_Alert_Time_Range { NONE, INSIDE, OUTSIDE };

    //==========================================================
    public enum AAM_Console_Alert_Status { SUCCESS, FAILURE, DELAYED, PENDING, DISCARDED };

    public enum AAM_Console_Event_ResetOccur { AFTER_POST, AFTER_ANSWERRED, AFTER_CORRECTED };

    public enum AAM_Console_Event_Escalation_Target { EMAIL, SMS };

    public enum AAM_Console_Event_Status { PENDING, ANSWERED, RESOLVED };

    /// <summary>
    /// LOW through CUSTOM take 0 to 3, and CRITICAL is fixed at 100, so numeric comparisons rank it
    /// above every other member.
    /// </summary>
    public enum AAM_Console_Event_Priority { LOW, MEDIUM, HIGH, CUSTOM, CRITICAL = 100 };

    //==========================================================
    public enum AAM_Alert_Severity { SUCCESS, ERROR, WARNING, INFORMATIONAL, AUDIT_SUCCESS, AUDIT_FAILURE, CRITICAL };

    /// <summary>
    /// XML root element for mail settings; each property's XmlElement name, not the C# name, is
    /// what must match the stored XML.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("MAIL_CONFIGURATION")]
    public class MailConfig
    {
        [System.Xml.Serialization.XmlElement("EWS")]
        public EWSMailConfig ews_configuration { get; set; }

        [System.Xml.Serialization.XmlElement("MAPI")]
        public MAPIMailConfig mapi_configuration { get; set; }

        [System.Xml.Serialization.XmlElement("INTERNET_SEND")]
        public SMTPConfig internet_send_configuration { get; set; }

        [System.Xml.Serialization.XmlElement("INTERNET_RECEIVE")]
        public InternetReceiveMailConfig internet_receive_configuration { get; set; }

        [System.Xml.Serialization.XmlElement("SIGNATURE")]
        public string MessageSignature { get; set; }

        [System.Xml.Serialization.XmlElement("SYSTEM_NOTIFIICATION")]
        public string UrgentEmailAddress { get; set; }

        [System.Xml.Serialization.XmlElement("SYSTEM_ESCALATION")]
        public string EscalationEmailAddress { get; set; }

        /// <summary>
        /// A value of zero or less turns escalation off through UseEscalation, even when an
        /// escalation address is set.
        /// </summary>
        [System.Xml.Serialization.XmlElement("SYSTEM_ESCALATION_WAIT")]
        public int EscalationWait { get; set; }

        [System.Xml.Serialization.XmlElement("FORWARDER")]
        public string Forwarder { get; set; }

        /// <summary>
        /// Nullable, so an absent element stays null, and IsEqual treats two nulls as equal.
        /// </summary>
        [System.Xml.Serialization.XmlElement("POLL_INTERVAL")]
        public int? PollInterval { get; set; }

        [System.Xml.Serialization.XmlElement("ALTERNATIVE_PROTOCOLS")]
        public string AlternativeProtocols { get; set; }

        /// <summary>
        /// Compares the sending and receiving sections, Forwarder, PollInterval and
        /// AlternativeProtocols. MessageSignature, the notification and escalation addresses, and
        /// EscalationWait are not compared, so a change to only those leaves the result true.
        /// </summary>
        public bool IsEqual(MailConfig config)
        {
            // A null or unconfigured argument matches only an unconfigured this, so two
            // unconfigured objects are equal whatever their other fields hold.
            if( config?.IsConfigured != true )
                return !IsConfigured;

            // When either side's section is null, the sections match only if both are null;
            // otherwise the section's own IsEqual decides. For example, if this has EWS and the
            // argument has none, the result is false.
            if( ews_configuration == null || config.ews_configuration == null ? ews_configuration != config.ews_configuration : !ews_configuration.IsEqual(config.ews_configuration) )
                return false;

            if( mapi_configuration == null || config.mapi_configuration == null ? mapi_configuration != config.mapi_configuration : !mapi_configuration.IsEqual(config.mapi_configuration) )
                return false;

            if( internet_send_configuration == null || config.internet_send_configuration == null ? internet_send_configuration != config.internet_send_configuration : !internet_send_configuration.IsEqual(config.internet_send_configuration) )
                return false;

            if (internet_receive_configuration == null || config.internet_receive_configuration == null ? internet_receive_configuration != config.internet_receive_configuration : !internet_receive_configuration.IsEqual(config.internet_receive_configuration))
                return false;

            // Forwarder goes through IsEqualWithNullOrEmpty, while AlternativeProtocols below uses
            // the string != operator, so there a null and an empty string count as different.
            if (!Forwarder.IsEqualWithNullOrEmpty(config.Forwarder))
                return false;

            if( PollInterval != config.PollInterval )
                return false;

            if( AlternativeProtocols != config.AlternativeProtocols )
                return false;

            return true;
        }

        /// <summary>
        /// Needs both parts: for example, an address with EscalationWait = 0 gives false, and
        /// EscalationWait = 5 with an empty address also gives false.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool UseEscalation => !string.IsNullOrEmpty(EscalationEmailAddress) && (EscalationWait > 0);

        /// <summary>
        /// True when any one sending path is usable. The receive section plays no part, so a config
        /// with only INTERNET_RECEIVE filled in counts as unconfigured.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsConfigured => 
            (ews_configuration != null && ews_configuration.IsConfigured)
            || 
            (    mapi_configuration != null
              && mapi_configuration.IsConfigured)
            || 
            (    internet_send_configuration != null
              && internet_send_configuration.IsConfigured);
    }

    /// <summary>
    /// Exchange Web Services settings, supporting either password logon or OAuth through an app id,
    /// tenant id, and a client secret or certificate thumbprint.
    /// </summary>
    public class EWSMailConfig
    {
        [System.Xml.Serialization.XmlElement("LOGON")]
        public string ExchangeLogon { get; set; }

        [System.Xml.Serialization.XmlElement("PASSWORD")]
        public string ExchangePassword { get; set; }

        [System.Xml.Serialization.XmlElement("APPID")]
        public string appId { get; set; }

        [System.Xml.Serialization.XmlElement("TENANTID")]
        public string tenantId { get; set; }

        [System.Xml.Serialization.XmlElement("CLIENTSECRET")]
        public string clientSecret { get; set; }

        [System.Xml.Serialization.XmlElement("CERTTHUMBPRINT")]
        public string certificate_thumbprint { get; set; }

        [System.Xml.Serialization.XmlElement("AZURE_CLOUD_INSTANCE")]
        public int AzureCloudInstance { get; set; }

        [System.Xml.Serialization.XmlElement("REPLY_ADDRESS")]
        public string ReplyToAddress { get; set; }

        [System.Xml.Serialization.XmlElement("REPLY_NAME")]
        public string ReplyToName { get; set; }

        [System.Xml.Serialization.XmlElement("MAILBOX")]
        public string Mailbox{ get; set; }

        [System.Xml.Serialization.XmlElement("EXCHANGE_URL")]
        public string ExchangeUrl { get; set; }

        /// <summary>
        /// Mirrors the branch in IsConfigured: an empty password is taken to mean OAuth credentials
        /// are in use.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool UseOAuth => string.IsNullOrEmpty(ExchangePassword);

        /// <summary>
        /// The argument is dereferenced without a null check, so callers pass a non-null section,
        /// as MailConfig.IsEqual does.
        /// </summary>
        public bool IsEqual(EWSMailConfig config)
        {
            // Two unconfigured sections are equal regardless of their fields; one configured and
            // one not are unequal.
            if( !config.IsConfigured )
                return !IsConfigured;

            if( !IsConfigured )
                return false;

            if( !config.ExchangeLogon.IsEqualWithNullOrEmpty(ExchangeLogon) )
                return false;

            if( !config.ExchangePassword.IsEqualWithNullOrEmpty(ExchangePassword) )
                return false;
            
            if( !config.appId.IsEqualWithNullOrEmpty(appId) )
                return false;
            
            if( !config.tenantId.IsEqualWithNullOrEmpty(tenantId) )
                return false;
            
            if( !config.clientSecret.IsEqualWithNullOrEmpty(clientSecret) )
                return false;

            if( !config.certificate_thumbprint.IsEqualWithNullOrEmpty(certificate_thumbprint) )
                return false;

            // Compared as a plain int; an absent element deserializes to 0 on both sides, so the
            // two still match.
            if( config.AzureCloudInstance != AzureCloudInstance )
                return false;

            if( !config.ReplyToAddress.IsEqualWithNullOrEmpty(ReplyToAddress) )
                return false;
            
            if( !config.ReplyToName.IsEqualWithNullOrEmpty(ReplyToName) )
                return false;
            
            if( !config.Mailbox.IsEqualWithNullOrEmpty(Mailbox) )
                return false;

            if( !config.ExchangeUrl.IsEqualWithNullOrEmpty(ExchangeUrl) )
                return false;

            return true;
        }


        /// <summary>
        /// A logon is always required. With a password the section is usable as it stands. Without
        /// one, it needs appId, tenantId and at least one of clientSecret or
        /// certificate_thumbprint. For example, a logon, appId, tenantId and only a thumbprint give
        /// true.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsConfigured
        {
            get
            {
                if( string.IsNullOrEmpty(ExchangeLogon) )
                    return false;

                if( string.IsNullOrEmpty(ExchangePassword) )
                {
                    if( string.IsNullOrEmpty(appId) )
                        return false;

                    if( string.IsNullOrEmpty(tenantId) )
                        return false;

                    // Either credential is enough; only when both are empty does OAuth fail.
                    if( string.IsNullOrEmpty(clientSecret) && string.IsNullOrEmpty(certificate_thumbprint) )
                        return false;

                    // use OAUTH
                    return true;
                }

                return true;
            }
        }
    }

    /// <summary>
    /// MAPI profile settings; ReadProfile is optional for IsConfigured but still compared in
    /// IsEqual.
    /// </summary>
    public class MAPIMailConfig
    {
        [System.Xml.Serialization.XmlElement("PROFILE")]
        public string Profile { get; set; }
        
        [System.Xml.Serialization.XmlElement("PASSWORD")]
        public string Password { get; set; }
        
        [System.Xml.Serialization.XmlElement("READ_PROFILE")]
        public string ReadProfile { get; set; }

        /// <summary>
        /// Follows the same pattern as EWSMailConfig.IsEqual: the argument must be non-null, and
        /// two unconfigured sections are equal.
        /// </summary>
        public bool IsEqual(MAPIMailConfig config)
        {
            if (!config.IsConfigured)
                return !IsConfigured;

            if (!IsConfigured)
                return false;

            if (!config.Profile.IsEqualWithNullOrEmpty(Profile))
                return false;

            if (!config.Password.IsEqualWithNullOrEmpty(Password))
                return false;
            
            if (!config.ReadProfile.IsEqualWithNullOrEmpty(ReadProfile))
                return false;

            return true;
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool IsConfigured
        {
            get
            {
                // Profile and Password are both required; ReadProfile does not affect this check.
                if (string.IsNullOrEmpty(Profile))
                    return false;

                if (string.IsNullOrEmpty(Password))
                    return false;

                return true;
            }
        }
    }

    public class InternetReceiveMailConfig
    {
        public enum InternetReceiveMailType
        {
            POP3,

            IMAP
        }

        /// <summary>
        /// An absent TYPE element leaves the default, the first member POP3.
        /// </summary>
        [System.Xml.Serialization.XmlElement("TYPE")]
        public InternetReceiveMailType Type { get; set; }

        [System.Xml.Serialization.XmlElement("HOST")]
        public string Host { get; set; }

        /// <summary>
        /// Nullable, so a missing port stays null rather than 0, and IsEqual compares it with !=,
        /// where null equals null.
        /// </summary>
        [System.Xml.Serialization.XmlElement("PORT")]
        public int? Port { get; set; }
        
        [System.Xml.Serialization.XmlElement("USER")]
        public string User { get; set; }
        
        [System.Xml.Serialization.XmlElement("PASSWORD")]
        public string Password { get; set; }
        
        [System.Xml.Serialization.XmlElement("MAILBOX")]
        public string Mailbox { get; set; }

        [System.Xml.Serialization.XmlElement("SSL_MODE")]
        public string SSLMode { get; set; }
        
        [System.Xml.Serialization.XmlElement("AUTH")]
        public string Auth { get; set; }
        
        /// <summary>
        /// Gates on IsValid rather than IsConfigured, and otherwise follows the same pattern as the
        /// other sections; the argument must be non-null.
        /// </summary>
        public bool IsEqual(InternetReceiveMailConfig config)
        {
            if( !config.IsValid )
                return !IsValid;

            if( !IsValid )
                return false;

            if( config.Type != Type )
                return false;
            if( !config.Host.IsEqualWithNullOrEmpty(Host) )
                return false;
            if( config.Port != Port )
                return false;
            if( !config.Password.IsEqualWithNullOrEmpty(Password) )
                return false;

            if( !config.User.IsEqualWithNullOrEmpty(User) )
                return false;

            if( !config.Password.IsEqualWithNullOrEmpty(Password) )
                return false;

            if( !config.Mailbox.IsEqualWithNullOrEmpty(Mailbox) )
                return false;

            // Compared with the string != operator, so a null and an empty SSLMode count as
            // different here.
            if( config.SSLMode != SSLMode )
                return false;

            if( !config.Auth.IsEqualWithNullOrEmpty(Auth) )
                return false;

            return true;
        }

        /// <summary>
        /// Host, User and Password are required; Port, Mailbox, SSLMode and Auth may be left empty.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool IsValid
        {
            get
            {
                if (string.IsNullOrEmpty(Host))
                    return false;

                if (string.IsNullOrEmpty(User))
                    return false;

                if (string.IsNullOrEmpty(Password))
                    return false;

                return true;
            }
        }
    }

    /// <summary>
    /// Members take values 0 to 7 in declaration order, and the Description attributes hold the
    /// display names.
    /// </summary>
    public enum ExchangeServerVersion
    {
        [Description("Microsoft Exchange 2007, Service Pack 1")]
        Exchange2007_SP1,
        [Description("Microsoft Exchange 2010")]
        Exchange2010,
        [Description("Microsoft Exchange 2010, Service Pack 1")]
        Exchange2010_SP1,
        [Description("Microsoft Exchange 2010, Service Pack 2")]
        Exchange2010_SP2,
        [Description("Microsoft Exchange 2013")]
        Exchange2013,
        [Description("Microsoft Exchange 2013, Service Pack 1")]
        Exchange2013_SP1,
        [Description("Microsoft Exchange 2016")]
        Exchange2016,
        [Description("Microsoft Exchange 2019")]
        Exchange2019,
    }

    public enum AutoAnswerOpertaion
    {
        RESOLVE,
        ANSWER,
        PENDING,
        MAINTENANCE,
        SUSPEND,
        RELEASE
    }

    /// <summary>
    /// Request for a correlation report on one machine's counters over a lookback window measured
    /// in lookback_unit.
    /// </summary>
    public class CorrelationReq
    {
        public Guid Id { get; set; }

        public string machine { get; set; }
        public List<string> counters { get; set; }
        public int lookback { get; set; }
        public REPORT_PAST_UNIT lookback_unit { get; set; }
        public string data_store { get; set; }

        public string export_path { get; set; }
        /// <summary>
        /// The initializers set these defaults at construction, so a request built without them
        /// exports landscape in Excel format.
        /// </summary>
        public bool landscape { get; set; } = true;
        public ReportExportType export_format { get; set; } = ReportExportType.EXCEL;
    }

    /// <summary>
    /// Unlike CorrelationReq, this takes several machines, and lookback is nullable, so a request
    /// can omit the window.
    /// </summary>
    public class ReportReq
    {
        public Guid Id { get; set; }
        
        public string  report { get; set; }
        public string[] machines { get; set; }
        public int?    lookback { get; set; }
        public REPORT_PAST_UNIT lookback_unit { get; set; }
        public bool    until_past_end { get; set; }

        public string export_path { get; set; }
        /// <summary>
        /// Defaults to EXCEL at construction unless the caller or deserialization assigns another
        /// value.
        /// </summary>
        public ReportExportType export_format { get; set; } = ReportExportType.EXCEL;
    }
}
