/*
 * Reads an IMAP or POP3 inbox with MailKit. ListMessage in the base class connects, logs on, lets
 * the subclass's ReadInbox count and fetch messages, and then disconnects; CreateClient chooses
 * the protocol client and Auth the logon mechanism. Each fetched message passes through Process,
 * which extracts sender, subject, body and headers for the callback and cancels deletion when the
 * callback reports failure. Exceptions become a false result with errorMessage, and an optional
 * protocol trace is logged whatever the outcome.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using log4net;
using MailKit;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Search;
using MimeKit;

namespace ArgentMail
{
    /// <summary>Reads an Internet mail inbox (IMAP or POP3) and hands each message to a callback.</summary>
    public abstract class InternetMail
    {
        /// <summary>
        /// The declaring type is InternetMail, so both subclasses log through this one logger.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string Host { get; }
        public string User { get; }
        public string Password { get; }
        /// <summary>
        /// A null port becomes 0 at connect time, which lets MailKit choose the default port for
        /// the chosen TLS mode.
        /// </summary>
        public int? Port { get; }
        /// <summary>
        /// Passive maps to STARTTLS when the server offers it, and plain text otherwise.
        /// </summary>
        public ArgentMailSSLStartModes SslStartMode { get; set; } = ArgentMailSSLStartModes.Passive;
        public bool DoTraceLog { get; set; }
        public string errorMessage { get; protected set; } = string.Empty;

        protected InternetMail(string host, string user, string password, int? port)
        {
            Host = host;
            User = user;
            Password = password;
            Port = port;
        }

        protected abstract ArgentMailAuthMechanisms Auth { get; }

        // Lists the inbox: available = messages not yet read (IMAP) or waiting (POP3); downloaded = messages handed to the callback.
        // Without a callback the inbox is only counted.
        public bool ListMessage(ProcessMailCallback callback, object data, out int downloaded, out int available)
        {
            downloaded = 0;
            available = 0;
            errorMessage = string.Empty;
            // The trace buffer exists only when DoTraceLog is set; the protocol logger is told to
            // leave it open so it can still be read after the client is disposed.
            MemoryStream trace = DoTraceLog ? new MemoryStream() : null;
            try
            {
                using (MailService client = CreateClient(trace == null ? (IProtocolLogger)new NullProtocolLogger() : new ProtocolLogger(trace, true)))
                {
                    // Allows 60 seconds per network operation.
                    client.Timeout = 60000;
                    client.Connect(Host, Port ?? 0, SslStartMode.ToSocketOptions());
                    client.LogOn(Auth, User, Password);
                    ReadInbox(client, callback, data, ref downloaded, ref available);
                    // Disconnect(true) sends the protocol's logout command; for POP3 this is when
                    // marked deletions take effect, so an exception before it leaves the maildrop
                    // unchanged.
                    client.Disconnect(true);
                }
                return true;
            }
            catch (Exception ex)
            {
                // Only the outer exception's message is kept; the counts keep whatever was reached
                // before the failure.
                errorMessage = ex.Message;
                return false;
            }
            finally
            {
                // Runs on both success and failure, so the dialogue of a failed session is still
                // logged.
                if (trace != null)
                {
                    log.InfoFormat("{0} session with {1}:\r\n{2}", GetType().Name, Host, Encoding.UTF8.GetString(trace.ToArray()));
                }
            }
        }

        protected abstract MailService CreateClient(IProtocolLogger logger);

        protected abstract void ReadInbox(MailService client, ProcessMailCallback callback, object data, ref int downloaded, ref int available);

        // Passes one message to the callback
        protected static bool Process(MimeMessage msg, ProcessMailCallback callback, object data, out bool bSetReadFlag, out bool bShouldDelete, out bool bExitLoop)
        {
            // Falls back to the whole From header text when it holds no mailbox address.
            string sender = msg.From.Mailboxes.FirstOrDefault()?.Address ?? msg.From.ToString();
            // The plain-text body is preferred; an HTML-only message passes its HTML.
            string body = msg.TextBody ?? msg.HtmlBody ?? string.Empty;
            // When the callback returns false, the message is logged and kept, but its read and
            // exit requests still apply.
            if (!callback(sender, msg.Subject ?? string.Empty, body, msg.Headers.ToString(), data, out bSetReadFlag, out bShouldDelete, out bExitLoop))
            {
                log.WarnFormat("Message from {0} was not processed: {1}", sender, msg.Subject);
                bShouldDelete = false;
                return false;
            }
            return true;
        }
    }

    public class ImapMail : InternetMail
    {
        public ArgentMailAuthMechanisms ImapAuth { get; set; } = ArgentMailAuthMechanisms.luser;

        public ImapMail(string host, string user, string password, int? port) : base(host, user, password, port) { }

        protected override ArgentMailAuthMechanisms Auth => ImapAuth;

        protected override MailService CreateClient(IProtocolLogger logger) => new ImapClient(logger);

        protected override void ReadInbox(MailService service, ProcessMailCallback callback, object data, ref int downloaded, ref int available)
        {
            ImapClient client = (ImapClient)service;
            IMailFolder inbox = client.Inbox;
            // Opened read-only when only counting, so no flags change; read-write is needed for
            // flag changes and expunge.
            inbox.Open(callback == null ? FolderAccess.ReadOnly : FolderAccess.ReadWrite);
            // UIDs of messages without the Seen flag; their count becomes available.
            var unseen = inbox.Search(SearchQuery.NotSeen);
            available = unseen.Count;
            if (callback == null)
                return;

            bool bExpunge = false;
            foreach (UniqueId uid in unseen)
            {
                MimeMessage msg = inbox.GetMessage(uid);
                downloaded++;
                bool bSetReadFlag, bShouldDelete, bExitLoop;
                Process(msg, callback, data, out bSetReadFlag, out bShouldDelete, out bExitLoop);
                if (bShouldDelete)
                {
                    // Deleted messages are also marked seen, and silent mode skips the server's
                    // flag echo; they are all removed by one expunge after the loop.
                    inbox.AddFlags(uid, MessageFlags.Deleted | MessageFlags.Seen, true);
                    bExpunge = true;
                }
                else if (bSetReadFlag)
                {
                    inbox.AddFlags(uid, MessageFlags.Seen, true);
                }
                if (bExitLoop)
                    break;
            }
            // Expunge removes every message in the folder that carries Deleted, including any
            // flagged outside this loop.
            if (bExpunge)
                inbox.Expunge();
        }
    }

    public class PopMail : InternetMail
    {
        public ArgentMailAuthMechanisms PopAuth { get; set; } = ArgentMailAuthMechanisms.luser;

        public PopMail(string host, string user, string password, int? port) : base(host, user, password, port) { }

        protected override ArgentMailAuthMechanisms Auth => PopAuth;

        protected override MailService CreateClient(IProtocolLogger logger) => new Pop3Client(logger);

        // POP3 has no read flag: every message in the maildrop is new; deleted ones go at QUIT.
        protected override void ReadInbox(MailService service, ProcessMailCallback callback, object data, ref int downloaded, ref int available)
        {
            Pop3Client client = (Pop3Client)service;
            // Number of messages in the maildrop at logon; each one is treated as unread.
            available = client.Count;
            if (callback == null)
                return;

            // Indexes stay valid after DeleteMessage because POP3 only marks messages and removes
            // them at QUIT.
            for (int i = 0; i < available; i++)
            {
                MimeMessage msg = client.GetMessage(i);
                downloaded++;
                bool bSetReadFlag, bShouldDelete, bExitLoop;
                Process(msg, callback, data, out bSetReadFlag, out bShouldDelete, out bExitLoop);
                // A mark-as-read request has no POP3 counterpart, so only deletion acts here.
                if (bShouldDelete)
                    client.DeleteMessage(i);
                if (bExitLoop)
                    break;
            }
        }
    }
}
