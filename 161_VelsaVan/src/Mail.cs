/*
 * Sends alert mail through one of three transports (SMTP, EWS/Microsoft Graph or MAPI) and checks
 * that the configured POP3/IMAP inbox can be read. Every public call first loads the mail
 * configuration into GlobalVariables, and all later steps read their hosts, credentials and modes
 * from there. The public SendMessage dedupes the recipient lists, picks a transport from the
 * MailType argument (or, for AUTO, from which configuration sections are set up) and hands off to
 * one private sender per transport. Each sender reports failure through the reason out parameter
 * and logs the outcome. The EWS OAuth path also shares a cached access token and its acquisition
 * time in GlobalVariables across calls.
 */
using AAMCommon;
using DrareVel;
using ArgentMail;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelsaVan
{
    public class Mail
    {
        /// <summary>
        /// Short form for callers that need no failure text: the reason is discarded, and it sends
        /// with no attachments, Cc, Bcc or renamed attachments and with SMTP tracing off.
        /// </summary>
        public bool SendMessage(string recipients,
            int importance,
            string subject,
            string message,
            MailType mailType = MailType.AUTO
            )
        {
            string reason;
            return this.SendMessage(recipients, importance, subject, message, out reason, null, null, null, null, mailType);
        }

        /// <summary>
        /// Returns true only when the chosen transport reports the message as sent. On every false
        /// return, reason holds the explanation: a configuration message, the transport's
        /// errorMessage or an exception message. The one exception is a sender's own not-configured
        /// guard, which leaves reason empty.
        /// </summary>
        public bool SendMessage(string recipients,
            int importance,
            string subject,
            string message,
            out string reason,
            string[] attachments = null,
            string Cc = null,
            string Bcc = null,
            Dictionary<string, string> attachmentNames = null,
            MailType mailType = MailType.AUTO,
            bool bDoTrace = false
            )
        {
            reason = string.Empty;

            // Loading the mail configuration must come first, because every branch below reads
            // GlobalVariables.MailConfig; a failed load ends the call before any transport is
            // touched.
            if (!GlobalVariables.ReadMailConfigXml(true))
            {
                reason = "Found no Mail configuration file";
                return false;
            }

            // Duplicates may have resulted from MAPI "mailbox" expansions
            if (!string.IsNullOrEmpty(recipients))
            {
                // Each list is reduced on its own, so this step cannot see an address that appears
                // in more than one of To, Cc and Bcc.
                recipients = recipients.DistinctRepcipients(",");
            }

            if (!string.IsNullOrEmpty(Cc))
            {
                Cc = Cc.DistinctRepcipients(",");
            }

            if (!string.IsNullOrEmpty(Bcc))
            {
                Bcc = Bcc.DistinctRepcipients(",");
            }

            // An explicit MailType goes straight to that one transport with no fallback; AUTO, and
            // any value not listed, uses the priority order under AAMNormal.
            switch (mailType)
            {
                case MailType.SMTP:
                    goto SMTPOnly;
                case MailType.EWS:
                    goto EWSOnly;
                case MailType.MAPI:
                    goto MAPIOnly;
                case MailType.AUTO:
                default:
                    goto AAMNormal;
            }

        // AUTO checks the overall IsConfigured flag first and then prefers SMTP, then EWS, then
        // MAPI. For example, with both internet_send_configuration and ews_configuration
        // configured, the mail goes out over SMTP and EWS is never tried.
        AAMNormal:
            if (!GlobalVariables.MailConfig.IsConfigured)
            {
                reason = "Mail is not configured in Pelvatra Alert Mechanism";
                return false;
            }
            else if (GlobalVariables.MailConfig.internet_send_configuration?.IsConfigured == true)
            { // EWS, MAPI or SMTP
                // Only the SMTP sender receives bDoTrace; the EWS and MAPI senders take no trace
                // flag.
                return SendSmtpMail(recipients, importance, subject, message, out reason, attachments, Cc, Bcc, attachmentNames, bDoTrace);
            }
            else if (GlobalVariables.MailConfig.ews_configuration?.IsConfigured == true)
            { // EWS, MAPI
                // Fill in ACS email client credentials and AAM Application URL
                if (!GlobalVariables.ReadAAMMailConfig()) {
                    // A failed read of the AAM settings is only a warning; the EWS send still runs
                    // with whatever settings are already in place.
                    log.Warn("Failed to read AAM EWS Mail setting. Default settings are used"); 
                 }
                return SendEWSMail(recipients, importance, subject, message, out reason, attachments, Cc, Bcc, attachmentNames);
            }
            else if (GlobalVariables.MailConfig.mapi_configuration?.IsConfigured == true)
            { // EWS, MAPI
                return SendMAPIMail(recipients, importance, subject, message, out reason, attachments, Cc, Bcc, attachmentNames);
            }
            else
            {
                // Reached when the overall configuration is marked configured but none of the
                // three send sections is.
                reason = "Send Mail is not configured in Pelvatra Alert Mechanism";
                return false;
            }
        // Unlike AAMNormal, the three forced-transport labels do not check
        // MailConfig.IsConfigured; only their own section has to be configured.
        EWSOnly:
            if (GlobalVariables.MailConfig.ews_configuration?.IsConfigured == true)
            {
                if (!GlobalVariables.ReadAAMMailConfig()) {
                    log.Warn("Failed to read AAM EWS Mail setting. Default settings are used");
                }
                return SendEWSMail(recipients, importance, subject, message, out reason, attachments, Cc, Bcc, attachmentNames);
            }
            else
            {
                reason = "EWS Mail is not configured in Pelvatra Alert Mechanism";
                return false;
            }
        // MAPI needs no extra settings load, unlike the EWS paths.
        MAPIOnly:
            if (GlobalVariables.MailConfig.mapi_configuration?.IsConfigured == true)
            {
                return SendMAPIMail(recipients, importance, subject, message, out reason, attachments, Cc, Bcc, attachmentNames);
            }
            else
            {
                reason = "MAPI Mail is not configured in Pelvatra Alert Mechanism";
                return false;
            }
        SMTPOnly:
            if (GlobalVariables.MailConfig.internet_send_configuration?.IsConfigured == true)
            {
                return SendSmtpMail(recipients, importance, subject, message, out reason, attachments, Cc, Bcc, attachmentNames, bDoTrace);
            }
            else
            {
                reason = "SMTP is not configured in Pelvatra Alert Mechanism";
                return false;
            }
        }

        /// <summary>
        /// Checks the receive configuration by listing the inbox once over IMAP or POP3, and
        /// reports the number of unseen messages or the failure text in result. Returns the
        /// listing's own success flag.
        /// </summary>
        public bool TestReadInternetMail(out string result)
        {
            result = string.Empty;

            // The stored password is decoded with the receive User as the first argument, the same
            // pattern the senders use with their own logon or profile names.
            string password = Utilities.EncryptOrDecryptPassword(GlobalVariables.MailConfig.internet_receive_configuration.User, GlobalVariables.MailConfig.internet_receive_configuration.Password, false);

            int total;
            int unseen;
            bool bRet;
            ArgentMailSSLStartModes sslType;

            // An empty SSL mode means a plain connection with no TLS negotiation.
            if (string.IsNullOrEmpty(GlobalVariables.MailConfig.internet_receive_configuration.SSLMode))
            {
                sslType = ArgentMailSSLStartModes.None;
            }
            else
            {
                sslType = GlobalVariables.MailConfig.internet_receive_configuration.SSLMode.GetArgentMailSSLStartMode();
            }
            ArgentMailAuthMechanisms authType;
            // An empty Auth setting falls back to the luser mechanism.
            if (string.IsNullOrEmpty(GlobalVariables.MailConfig.internet_receive_configuration.Auth))
            {
                authType = ArgentMailAuthMechanisms.luser;
            }
            else
            {
                authType = GlobalVariables.MailConfig.internet_receive_configuration.Auth.GetArgentMailAuthMechanism();
            }
            
            // Only the IMAP type picks IMAP; any other Type value is handled as POP3.
            if (GlobalVariables.MailConfig.internet_receive_configuration.Type == InternetReceiveMailConfig.InternetReceiveMailType.IMAP)
            {
                ImapMail imapMail = new ImapMail(
                    GlobalVariables.MailConfig.internet_receive_configuration.Host,
                    GlobalVariables.MailConfig.internet_receive_configuration.User,
                    password,
                    GlobalVariables.MailConfig.internet_receive_configuration.Port
                    )
                {
                    SslStartMode = sslType,
                    ImapAuth = authType,
                    DoTraceLog = true
                };
                // The two nulls are passed as they stand; only the unseen count is used below to
                // build the message.
                bRet = imapMail.ListMessage(null, null, out total, out unseen);
                if (!bRet) { result = string.Format("Failed to read IMAP messages. Error: {0}", imapMail.errorMessage); }
            }
            else
            {
                PopMail popMail = new PopMail(
                    GlobalVariables.MailConfig.internet_receive_configuration.Host,
                    GlobalVariables.MailConfig.internet_receive_configuration.User,
                    password,
                    GlobalVariables.MailConfig.internet_receive_configuration.Port
                    )
                {
                    SslStartMode = sslType,
                    PopAuth = authType,
                    DoTraceLog = true
                };
                bRet = popMail.ListMessage(null, null, out total, out unseen);
                if (!bRet) { result = string.Format("Failed to read POP3 messages. Error: {0}", popMail.errorMessage); }
            }

            // On success the message depends on unseen alone. For example, unseen = 1 gives "Found
            // 1 new message in internet mail inbox", unseen = 3 gives "...3 new messages..." and
            // unseen = 0 gives the no-new-messages text.
            if (bRet)
            {
                if (unseen > 0)
                {
                    result = string.Format("Found {0} new message{1} in internet mail inbox", unseen, unseen > 1 ? "s" : "");
                }
                else
                {
                    result = "No new messages found in inbox";
                }
            }

            return bRet;
        }


        /// <summary>
        /// Builds an EWSMail client for one of three logon modes and sends through it. The modes
        /// are Microsoft Graph app credentials when ExchangeUrl is "msgraph", a cached OAuth token
        /// when UseOAuth is set, and otherwise the decoded Exchange password.
        /// </summary>
        private bool SendEWSMail(string recipients,
            int importance,
            string subject,
            string message,
            out string reason,
            string[] attachments,
            string Cc,
            string Bcc,
            Dictionary<string, string> attachmentNames
            )
        {
            reason = string.Empty;

            // Send the message
            try
            {
                // The null-conditional chain also sends a missing MailConfig or ews_configuration
                // to this branch, and the call then returns false with reason still empty.
                if (GlobalVariables.MailConfig?.ews_configuration?.IsConfigured != true)
                {
                    log.Fatal("Exchange mail (send) is not configured");
                    // 6.0.2304.1 Bugfix - incomplete configuration with 'IsConfigured' returns 'False' instead of 'null' 
                    goto ErrorNotConfigured;
                }
                // Extended in 2.0.2105.1 to use Exchange version
                EWSMail s = new EWSMail(
                    GlobalVariables.ExchangeServerVersion,
                    GlobalVariables.MailConfig.ews_configuration.ExchangeLogon
                    );

                // Initialize MSAL client if this field is present
                if (GlobalVariables.MailConfig.ews_configuration.ExchangeUrl?.ToLower() == "msgraph")
                {
                    s.appId = GlobalVariables.MailConfig.ews_configuration.appId;
                    s.tenantId = GlobalVariables.MailConfig.ews_configuration.tenantId;
                    if (!string.IsNullOrEmpty(GlobalVariables.MailConfig.ews_configuration.certificate_thumbprint))
                    {
                        s.certificate_thumbprint = Utilities.EncryptOrDecryptPassword(GlobalVariables.MailConfig.ews_configuration.ExchangeLogon, GlobalVariables.MailConfig.ews_configuration.certificate_thumbprint, false);
                    }
                    else
                    {
                        s.clientSecret = Utilities.EncryptOrDecryptPassword(GlobalVariables.MailConfig.ews_configuration.ExchangeLogon, GlobalVariables.MailConfig.ews_configuration.clientSecret, false);
                    }
                    // An AzureCloudInstance value that does not map to the enum falls back to the
                    // public cloud.
                    s.instance = GlobalVariables.MailConfig.ews_configuration.AzureCloudInstance.Int2Enum<AzureCloudInstanceType>(AzureCloudInstanceType.PUBLIC);
                }
                else if (GlobalVariables.MailConfig.ews_configuration.UseOAuth)
                {
                    // On failure, reason already holds the token error text from GetEWSToken, and
                    // the method returns false without trying to send.
                    if (!GetEWSToken(ref reason))
                    {
                        log.ErrorFormat("Failed to read EWS messages. Error: Could not get EWS access Token {0}", reason);
                        goto ErrorReturn;
                    }
                    // The token comes from the shared cache that GetEWSToken fills, so every Mail
                    // instance uses the same token until it expires.
                    s.EWSAccessToken = GlobalVariables.g_EWSAccessToken;
                }
                else
                {
                    s.ExchangePassword = Utilities.EncryptOrDecryptPassword(GlobalVariables.MailConfig.ews_configuration.ExchangeLogon, GlobalVariables.MailConfig.ews_configuration.ExchangePassword, false);
                }
                // The URL is set in all three modes, including the Graph mode, where the stored
                // value is the "msgraph" marker itself.
                s.SetExchangeUrl(GlobalVariables.MailConfig.ews_configuration.ExchangeUrl);
                s.IgnoreExpiredCertificate = GlobalVariables.ExchangeAcceptExpiredCertificate;
                bool bSent = s.SendMessage(
                    recipients,
                    importance,
                    subject,
                    message,
                    null,
                    attachments,
                    Cc,
                    Bcc,
                    attachmentNames
                    );
                if (bSent)
                {
                    log.InfoFormat("Successfully sent messages to {0}: {1}", recipients, subject);
                    return true;
                }
                else
                {
                    // The client's errorMessage becomes the caller's reason, so the caller sees
                    // the transport's own error text.
                    reason = s.errorMessage;
                    log.ErrorFormat("Failed to send messages to {0}. Error: {1}", recipients, s.errorMessage);
                    return bSent;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // After the exception is logged, control falls through to the labels below and the
                // method returns false with the exception message as reason.
                reason = ex.Message;
            }
        // Both labels share one exit. Reason stays whatever was set before the jump: empty for the
        // not-configured guard, or the token error for ErrorReturn.
        ErrorReturn:
        ErrorNotConfigured:
            return false;
        }

        /// <summary>
        /// One static logger per class, named after Mail, shared by all instances and by the static
        /// senders.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Makes sure GlobalVariables.g_EWSAccessToken holds a usable token. A cached one is reused
        /// while still fresh; otherwise it tries the certificate thumbprint, then the client
        /// secret. The result and its time are stored in shared state.
        /// </summary>
        private static bool GetEWSToken(ref string reason)
        {
            if (GlobalVariables.g_EWSAccessToken_Acquired_Time != null)
            {
                // Check whether token needs renewal
                if (GlobalVariables.g_EWSAccessToken_Acquired_Time.Value.AddMinutes(GlobalVariables.g_EWSAccessToken_Keep_Minutes) > DateTime.Now)
                {
                    return true;
                }
            }
            bool bRet = false;
            string Token = string.Empty;
            // The thumbprint is tried first when one is stored; if that attempt fails, the client
            // secret below is still tried.
            if (!string.IsNullOrEmpty(GlobalVariables.MailConfig.ews_configuration.certificate_thumbprint))
            {
                string certificate_thumbprint = Utilities.EncryptOrDecryptPassword(GlobalVariables.MailConfig.ews_configuration.ExchangeLogon, GlobalVariables.MailConfig.ews_configuration.certificate_thumbprint, false);
                bRet = EWSMail.GetEWSTokenWithThumbprintPS(
                    GlobalVariables.MailConfig.ews_configuration.appId,
                    GlobalVariables.MailConfig.ews_configuration.tenantId,
                    certificate_thumbprint,
                    GlobalVariables.MailConfig.ews_configuration.AzureCloudInstance.Int2Enum<AzureCloudInstanceType>(AzureCloudInstanceType.PUBLIC),
                    ref Token,
                    ref reason);
                if (!bRet) { log.ErrorFormat("Failed to acquire EWS token by Certificate Thumbprint ({0})", reason); }
            }
            // If both the thumbprint and the secret are tried and fail, reason ends up holding the
            // secret attempt's error.
            if (!bRet)
            {
                string clientSecret = Utilities.EncryptOrDecryptPassword(GlobalVariables.MailConfig.ews_configuration.ExchangeLogon, GlobalVariables.MailConfig.ews_configuration.clientSecret, false);
                // With no usable secret, bRet stays false and the cache is cleared below.
                if (!string.IsNullOrEmpty(clientSecret))
                {
                    bRet = EWSMail.GetEWSTokenWithClientSecretPS(
                       GlobalVariables.MailConfig.ews_configuration.appId,
                       GlobalVariables.MailConfig.ews_configuration.tenantId,
                       clientSecret,
                       GlobalVariables.MailConfig.ews_configuration.AzureCloudInstance.Int2Enum<AzureCloudInstanceType>(AzureCloudInstanceType.PUBLIC),
                       ref Token,
                       ref reason);
                  if (!bRet) { log.ErrorFormat("Failed to acquire EWS token by Client Secret ({0})", reason); }
                }
            }
            if (bRet)
            {
                GlobalVariables.g_EWSAccessToken = Token;
                // Stamping the time here starts the keep window that the check at the top of this
                // method relies on.
                GlobalVariables.g_EWSAccessToken_Acquired_Time = DateTime.Now;
            }
            else
            {
                // Clearing both the token and its time makes the next call acquire again instead
                // of reusing a stale token.
                GlobalVariables.g_EWSAccessToken = string.Empty;
                GlobalVariables.g_EWSAccessToken_Acquired_Time = null;
            }

            return bRet;
        }

        /// <summary>
        /// Sends through a MAPI profile using the profile name and its decoded password. It has the
        /// same success, failure and exception reporting as the EWS sender.
        /// </summary>
        private static bool SendMAPIMail(string recipients,
            int importance,
            string subject,
            string message,
            out string reason,
            string[] attachments,
            string Cc,
            string Bcc,
            Dictionary<string, string> attachmentNames
            )
        {
            reason = string.Empty;

            // Send the message
            try
            {
                // A missing MailConfig or mapi_configuration also lands here, returning false with
                // an empty reason.
                if (GlobalVariables.MailConfig?.mapi_configuration?.IsConfigured != true)
                {
                    log.Fatal("MAPI mail is not configured");
                    goto ErrorNotConfigured;
                }

                // The stored password is decoded with the profile name as the first argument.
                string password = Utilities.EncryptOrDecryptPassword(
                    GlobalVariables.MailConfig.mapi_configuration.Profile,
                    GlobalVariables.MailConfig.mapi_configuration.Password,
                    false
                    );
                MAPIMail s = new MAPIMail(
                    GlobalVariables.MailConfig.mapi_configuration.Profile,
                    password
                    );
                bool bSent = s.SendMessage(
                    recipients,
                    importance,
                    subject,
                    message,
                    null,
                    attachments,
                    Cc,
                    Bcc,
                    attachmentNames
                    );
                if (bSent)
                {
                    log.InfoFormat("Successfully sent messages to {0}: {1}", recipients, subject);
                    return true;
                }
                else
                {
                    reason = s.errorMessage;
                    log.ErrorFormat("Failed to send messages to {0}. Error: {1}", recipients, s.errorMessage);
                    return bSent;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                reason = ex.Message;
            }
        ErrorNotConfigured:
            return false;
        }

        /// <summary>
        /// Builds an SmtpMail client from internet_send_configuration (host, profile, port, TLS
        /// mode, sender and reply-to identity, optional password, return path, message domain) and
        /// sends once.
        /// </summary>
        private static bool SendSmtpMail(string recipients,
            int importance,
            string subject,
            string message,
            out string reason,
            string[] attachments,
            string Cc,
            string Bcc,
            Dictionary<string, string> attachmentNames,
            bool bDoTrace
            )
        {
            reason = string.Empty;

            // Send the message
            try
            {
                // This guard tests only for a non-empty Host, not the IsConfigured flag that
                // SendMessage checked before routing here.
                if (string.IsNullOrEmpty(GlobalVariables.MailConfig?.internet_send_configuration?.Host))
                {
                    log.Fatal("SMTP mail (send) is not configured");
                    goto ErrorNotConfigured;
                }
                SmtpMail s = new SmtpMail(
                    GlobalVariables.MailConfig.internet_send_configuration.Host,
                    GlobalVariables.MailConfig.internet_send_configuration.Profile,
                    GlobalVariables.MailConfig.internet_send_configuration.Port
                    );
                // Protocol tracing follows the caller's bDoTrace flag; it is off unless the full
                // SendMessage overload asks for it.
                s.DoTraceLog = bDoTrace;
                if (string.IsNullOrEmpty(GlobalVariables.MailConfig.internet_send_configuration.SSLMode))
                {
                   s.SslStartMode = ArgentMailSSLStartModes.None;
                }
                else
                {
                    // The mode text is matched case-insensitively, so "Implicit" selects Implicit,
                    // while an unrecognised value such as "tls" falls to None.
                    switch (GlobalVariables.MailConfig.internet_send_configuration.SSLMode.ToLower())
                    {
                        case "explicit":
                            s.SslStartMode = ArgentMailSSLStartModes.Explicit; break;
                        case "implicit":
                            s.SslStartMode = ArgentMailSSLStartModes.Implicit; break;
                        case "automatic":
                            s.SslStartMode = ArgentMailSSLStartModes.Automatic; break;
                        case "none":
                        default:
                            s.SslStartMode = ArgentMailSSLStartModes.None; break;
                    }
                }
                s.SenderName = GlobalVariables.MailConfig.internet_send_configuration.SendName;
                s.SenderAlternativeAddress = GlobalVariables.MailConfig.internet_send_configuration.SendAddress;
                s.ReplyToName = GlobalVariables.MailConfig.internet_send_configuration.ReplyToName;
                s.ReplyToAddress = GlobalVariables.MailConfig.internet_send_configuration.ReplyAddress;
                // Without UsePassword no SenderPassword is set on the client, whatever Password
                // holds.
                if (GlobalVariables.MailConfig.internet_send_configuration.UsePassword)
                {
                    s.SenderPassword = Utilities.EncryptOrDecryptPassword(
                        GlobalVariables.MailConfig.internet_send_configuration.Profile,
                        GlobalVariables.MailConfig.internet_send_configuration.Password,
                        false
                        );
                }
                s.ReturnPath = GlobalVariables.MailConfig.internet_send_configuration.ReturnPath;
                s.MessageDomain = GlobalVariables.MailConfig.internet_send_configuration.MessageDomain;
                if (s.SendMessage(
                   recipients,
                   importance,
                   subject,
                   message,
                   null,
                   attachments,
                   Cc,
                   Bcc,
                   attachmentNames
                ))
                {
                    log.InfoFormat("Successfully sent messages to {0}: {1}", recipients, subject);
                    return true;
                }
                else
                {
                    // A failed send does not return here; it falls through the catch to the shared
                    // return false, keeping this errorMessage as reason.
                    reason = s.errorMessage;
                    log.ErrorFormat("Failed to send messages to {0} ({1})", recipients, s.errorMessage);
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                reason = ex.Message;
            }
        ErrorNotConfigured:
            return false;
        }
    }
}
