/*
 * Sends mail through a Simple MAPI logon of the stored profile and password, and hands unread
 * inbox messages to a caller's callback. Sending borrows SmtpMail only to build the MailMessage,
 * so the address, recipient and attachment rules are those of SmtpMail.BuildMessage. Each call
 * logs on afresh and clears errorMessage first. On failure it returns false and leaves the
 * exception text there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using SimpleMAPI;

namespace ArgentMail
{
    /// <summary>Sends and reads mail through the Windows Simple MAPI client of a mail profile.</summary>
    public class MAPIMail
    {
        public string Profile { get; }
        public string Password { get; }
        public string errorMessage { get; private set; } = string.Empty;

        public MAPIMail(string profile, string password)
        {
            Profile = profile;
            Password = password;
        }

        public bool SendMessage(string recipients, int importance, string subject, string message, string[] images, string[] attachments,
            string cc, string bcc, Dictionary<string, string> attachmentNames)
        {
            errorMessage = string.Empty;
            try
            {
                // MAPI sends from the profile's own account: the message is built as for SMTP, without a sender
                SmtpMail builder = new SmtpMail(null, "mapi@localhost", null);
                // The session opens before the message is built, so a build failure such as "No
                // recipients" still disposes the session on its way to the catch.
                using (MapiSession session = MapiSession.Logon(Profile, Password))
                using (MailMessage msg = builder.BuildMessage(recipients, importance, subject, message, images, attachments, cc, bcc, attachmentNames))
                {
                    session.Send(msg);
                }
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }

        // Reads the unread inbox messages of the profile into the callback.
        public bool ListMessage(ProcessMailCallback callback, object data, out int downloaded, out int available)
        {
            downloaded = 0;
            available = 0;
            errorMessage = string.Empty;
            try
            {
                int count = 0;
                using (MapiSession session = MapiSession.Logon(Profile, Password))
                {
                    // available is whatever ReadInbox returns, while downloaded counts each
                    // message the lambda was called for.
                    available = session.ReadInbox(msg =>
                    {
                        count++;
                        bool bSetReadFlag, bShouldDelete, bExitLoop;
                        string body = msg.Body ?? string.Empty;
                        // Headers are joined as one "Name: value" line each, separated by CRLF.
                        // The lambda returns true only when the callback succeeds and also asks
                        // for deletion.
                        return callback(msg.From?.Address, msg.Subject, body, string.Join("\r\n", msg.Headers.AllKeys.Select(k => k + ": " + msg.Headers[k])),
                            data, out bSetReadFlag, out bShouldDelete, out bExitLoop) && bShouldDelete;
                    });
                }
                downloaded = count;
                return true;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }
        }
    }
}
