/*
 * Holds seventeen public string constants, each an upper-case identifier for one kind of
 * monitoring rule. The kinds cover mail flow, Outlook MAPI connectivity, Exchange web service,
 * baseline service health, transport queues and connectors, mailbox and public folder databases,
 * mailbox limits and activity, and the SMTP, POP and IMAP protocols. The class is static and holds
 * no state or behaviour.
 */
using System;

namespace SolteRen
{
    /// <summary>
    /// These are const fields, so the C# compiler copies each value into every assembly that
    /// references it. Changing a string therefore means rebuilding those callers too.
    /// </summary>
    public static class Constants
    {
        public const String RuleMailFlowTestTypeString = "MAILFLOWTEST";
        public const String RuleOutlookMAPIConnectivityTypeString = "OUTLOOKMAPICONNECTIVITY";
        public const String RuleExchangeWebServiceTypeString = "EXCHANGEWEBSERVICE";
        public const String RuleExchangeBaselineServiceHealthTypeString = "EXCHANGEBASELINESERVICEHEALTH";
        public const String RuleExchangeTransportQueueTypeString = "EXCHANGETRANSPORTQUEUE";
        public const String RuleExchangeTransportConnectorTypeString = "EXCHANGETRANSPORTCONNECTOR";
        public const String RuleInformationStorageMailboxDatabaseTypeString = "INFORMATIONSTORAGEMAILBOXDATABASE";
        public const String RuleInformationStorageMailboxDatabaseStatusTypeString = "INFORMATIONSTORAGEMAILBOXDATABASESTATUS";
        public const String RuleInformationStoragePublicFolderDatabaseTypeString = "INFORMATIONSTORAGEPUBLICFOLDERDATABASE";
        public const String RuleMailboxSizeLimitTypeString = "MAILBOXSIZELIMIT";
        public const String RuleMailboxMessageCountTypeString = "MAILBOXMESSAGECOUNT";
        public const String RuleMailboxInactiveMailboxTypeString = "MAILBOXINACTIVEMAILBOX";
        public const String RuleMailboxInactiveMailboxUserTypeString = "MAILBOXINACTIVEMAILBOXUSER";
        public const String RuleMailboxQuotaTypeString = "MAILBOXQUOTA";
        public const String RuleSMTPProtocolTypeString = "SMTPPROTOCOL";
        public const String RulePOPProtocolTypeString = "POPPROTOCOL";
        public const String RuleIMAPProtocolTypeString = "IMAPPROTOCOL";
    }
}
