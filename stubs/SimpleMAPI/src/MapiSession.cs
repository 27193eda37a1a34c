// Stand-in for the Windows Simple MAPI mail client (MAPI32.DLL and a mail profile such as Outlook's).
// No MAPI client exists on this machine, so every logon is refused with MAPI_E_LOGIN_FAILURE, as MAPI does
// when it cannot open the profile. ArgentMail.MAPIMail reports that refusal as its error.
using System;
using System.Collections.Generic;
using System.Net.Mail;

namespace SimpleMAPI
{
    public class MapiException : Exception
    {
        public int Code { get; }

        public MapiException(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    public sealed class MapiSession : IDisposable
    {
        public const int MAPI_E_LOGIN_FAILURE = 3;

        private MapiSession() { }

        public static MapiSession Logon(string profile, string password)
        {
            throw new MapiException(MAPI_E_LOGIN_FAILURE, $"MAPI logon to profile '{profile}' failed (MAPI_E_LOGIN_FAILURE): no MAPI mail client on this machine");
        }

        public void Send(MailMessage message)
        {
            throw new MapiException(MAPI_E_LOGIN_FAILURE, "No MAPI session");
        }

        // Unread inbox messages; the callback returns true to delete the message.
        public int ReadInbox(Func<MailMessage, bool> onMessage)
        {
            throw new MapiException(MAPI_E_LOGIN_FAILURE, "No MAPI session");
        }

        public void Dispose() { }
    }
}
