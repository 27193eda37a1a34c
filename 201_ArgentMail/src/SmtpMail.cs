/*
 * Builds a System.Net.Mail message from recipient lists, body text, inline images and attachments,
 * and delivers it over SMTP. SendMessage builds through BuildMessage, then picks the transport
 * from SslStartMode and Port. Implicit TLS goes through MailKit after conversion to a MimeKit
 * message, and every other mode goes through System.Net.Mail's SmtpClient. Profile serves both as
 * the logon name and as the default From address, and credentials are sent only when
 * SenderPassword is set. Failures, including invalid addresses and unreadable files, come back as
 * false with the text in errorMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;
using MimeKit;

namespace ArgentMail
{
    /// <summary>Sends mail by SMTP (System.Net.Mail; SMTPS with implicit TLS through MailKit).</summary>
    public class SmtpMail
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string Host { get; }
        /// <summary>Logon and default sender address</summary>
        public string Profile { get; }
        public int? Port { get; }

        /// <summary>
        /// In Passive mode EnableSsl stays off, so the connection is unencrypted unless another
        /// mode is chosen.
        /// </summary>
        public ArgentMailSSLStartModes SslStartMode { get; set; } = ArgentMailSSLStartModes.Passive;
        public ArgentMailAuthMechanisms SmtpAuth { get; set; } = ArgentMailAuthMechanisms.luser;
        public string SenderName { get; set; }
        public string SenderAlternativeAddress { get; set; }
        public string SenderPassword { get; set; }
        public string ReplyToName { get; set; }
        public string ReplyToAddress { get; set; }
        public string ReturnPath { get; set; }
        public string MessageDomain { get; set; }
        public bool DoTraceLog { get; set; }
        public string errorMessage { get; private set; } = string.Empty;

        public SmtpMail(string host, string profile, int? port)
        {
            Host = host;
            Profile = profile;
            Port = port;
        }

        // importance: DrareVel.MAIL_IMPORTANCE (1-2 high, 3 normal, 4-5 low); images are embedded as cid:<file name>;
        // attachmentNames maps an attachment path to the name shown.
        public bool SendMessage(string recipients, int importance, string subject, string message, string[] images, string[] attachments,
            string cc, string bcc, Dictionary<string, string> attachmentNames)
        {
            errorMessage = string.Empty;
            try
            {
                using (MailMessage msg = BuildMessage(recipients, importance, subject, message, images, attachments, cc, bcc, attachmentNames))
                {
                    // Implicit mode, or Automatic on port 465, takes the MailKit path. Automatic
                    // on port 587 goes through System.Net.Mail with EnableSsl, and so does
                    // Automatic with no port, on port 25.
                    bool bImplicit = SslStartMode == ArgentMailSSLStartModes.Implicit || (SslStartMode == ArgentMailSSLStartModes.Automatic && Port == 465);
                    if (DoTraceLog)
                    {
                        // The logged sender is the envelope sender (ReturnPath) when one is set,
                        // else From; Bcc recipients are logged as well.
                        log.InfoFormat("SMTP {0}:{1} ({2}) from <{3}> to {4}", Host, Port, SslStartMode, msg.Sender?.Address ?? msg.From.Address,
                            string.Join(", ", msg.To.Concat(msg.CC).Concat(msg.Bcc).Select(m => "<" + m.Address + ">")));
                    }
                    if (bImplicit)
                    {
                        using (var client = new MailKit.Net.Smtp.SmtpClient())
                        {
                            // SslOnConnect starts TLS before any SMTP exchange, and 465 is the
                            // default port when none is given.
                            client.Connect(Host, Port ?? 465, MailKit.Security.SecureSocketOptions.SslOnConnect);
                            if (!string.IsNullOrEmpty(SenderPassword))
                                client.LogOn(SmtpAuth, Profile, SenderPassword);
                            client.Send(MimeMessage.CreateFromMailMessage(msg));
                            // Disconnect(true) ends the session with QUIT before the client is
                            // disposed.
                            client.Disconnect(true);
                        }
                    }
                    else
                    {
                        // Port 25 is the default when none is given.
                        using (var client = new SmtpClient(Host, Port ?? 25))
                        {
                            client.EnableSsl = SslStartMode == ArgentMailSSLStartModes.Explicit || SslStartMode == ArgentMailSSLStartModes.Automatic;
                            if (!string.IsNullOrEmpty(SenderPassword))
                                client.Credentials = new NetworkCredential(Profile, SenderPassword);
                            client.Send(msg);
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // The inner exception carries the underlying cause of a wrapped failure, so both
                // texts are kept, joined by a space.
                errorMessage = ex.InnerException == null ? ex.Message : ex.Message + " " + ex.InnerException.Message;
                return false;
            }
        }

        /// <summary>
        /// Both senders dispose the returned message with using, which also releases its
        /// attachments and linked resources.
        /// </summary>
        internal MailMessage BuildMessage(string recipients, int importance, string subject, string message, string[] images, string[] attachments,
            string cc, string bcc, Dictionary<string, string> attachmentNames)
        {
            MailMessage msg = new MailMessage();
            // SenderAlternativeAddress replaces Profile only as the From address; the SMTP logon
            // still uses Profile.
            string from = string.IsNullOrEmpty(SenderAlternativeAddress) ? Profile : SenderAlternativeAddress;
            // MailAddress throws on a malformed address, and the caller's catch turns that into
            // errorMessage.
            msg.From = string.IsNullOrEmpty(SenderName) ? new MailAddress(from) : new MailAddress(from, SenderName);
            AddAddresses(msg.To, recipients);
            AddAddresses(msg.CC, cc);
            AddAddresses(msg.Bcc, bcc);
            // Recipients may be spread over To, Cc and Bcc, and the build fails only when all
            // three are empty.
            if (msg.To.Count + msg.CC.Count + msg.Bcc.Count == 0)
                throw new ArgumentException("No recipients");
            if (!string.IsNullOrEmpty(ReplyToAddress))
                msg.ReplyToList.Add(string.IsNullOrEmpty(ReplyToName) ? new MailAddress(ReplyToAddress) : new MailAddress(ReplyToAddress, ReplyToName));
            if (!string.IsNullOrEmpty(ReturnPath))
                msg.Sender = new MailAddress(ReturnPath);   // the envelope sender (MAIL FROM)
            if (!string.IsNullOrEmpty(MessageDomain))
                msg.Headers["Message-ID"] = $"<{Guid.NewGuid():N}@{MessageDomain}>";

            msg.Subject = subject ?? string.Empty;
            // 1 and 2 map to High and 4 or more to Low; every other value, including 3, 0 and
            // negatives, maps to Normal.
            msg.Priority = importance == 1 || importance == 2 ? MailPriority.High : (importance >= 4 ? MailPriority.Low : MailPriority.Normal);
            message = message ?? string.Empty;
            // The body counts as HTML when it holds an opening tag of one of these names. The \b
            // rejects longer names, so "<br/>" and "<P>" match, but "<pre>" and "a < b" do not.
            msg.IsBodyHtml = Regex.IsMatch(message, @"<\s*(html|body|br|p|div|table|img)\b", RegexOptions.IgnoreCase);
            if (images?.Length > 0)
            {
                // With images, the body lives only in this alternate view and msg.Body stays
                // empty, so the linked resources travel with the body that refers to them.
                AlternateView view = AlternateView.CreateAlternateViewFromString(message, null, msg.IsBodyHtml ? "text/html" : "text/plain");
                foreach (string image in images.Where(i => !string.IsNullOrEmpty(i)))
                {
                    // The Content-ID is the bare file name, so a path ending in logo.png is
                    // referenced as cid:logo.png; two images with the same file name get the same
                    // id.
                    view.LinkedResources.Add(new LinkedResource(image) { ContentId = Path.GetFileName(image) });
                }
                msg.AlternateViews.Add(view);
            }
            else
            {
                msg.Body = message;
            }

            // A null list means no attachments. Each file is read from its path, so a missing file
            // throws and aborts the whole send.
            foreach (string file in attachments ?? new string[0])
            {
                Attachment attachment = new Attachment(file);
                string name;
                // Names are looked up by the exact path string given in attachments; a missing or
                // empty entry keeps the file's own name.
                if (attachmentNames != null && attachmentNames.TryGetValue(file, out name) && !string.IsNullOrEmpty(name))
                    attachment.Name = name;
                msg.Attachments.Add(attachment);
            }
            return msg;
        }

        private static void AddAddresses(MailAddressCollection list, string addresses)
        {
            if (string.IsNullOrEmpty(addresses))
                return;
            // Commas and semicolons both separate addresses, and blank pieces are dropped, so a
            // trailing or doubled separator adds nothing.
            foreach (string address in addresses.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(a => a.Trim()).Where(a => a.Length > 0))
            {
                list.Add(new MailAddress(address));
            }
        }
    }
}
