using System;
using MailKit.Net.Imap;
using MailKit.Net.Pop3;
using MailKit.Security;

namespace ArgentMail
{
    /// <summary>When a mail connection turns to TLS.</summary>
    public enum ArgentMailSSLStartModes
    {
        /// <summary>Implicit TLS on the standard ports (465, 993, 995), else STARTTLS where the server offers it</summary>
        Automatic,
        /// <summary>TLS from the first byte (SMTPS, IMAPS, POP3S)</summary>
        Implicit,
        /// <summary>STARTTLS, which the server must offer</summary>
        Explicit,
        /// <summary>Plain text only</summary>
        None,
        /// <summary>IMAP/POP3: STARTTLS only where the server offers it, else plain text; SMTP: plain text</summary>
        Passive
    }

    /// <summary>How a mail client logs on.</summary>
    public enum ArgentMailAuthMechanisms
    {
        /// <summary>USER and PASS (POP3), LOGIN (IMAP), AUTH LOGIN (SMTP)</summary>
        luser,
        Plain,
        CramMD5,
        Ntlm,
        /// <summary>The password is an OAuth 2 access token</summary>
        XOAuth2
    }

    /// <summary>Called for each message read from an inbox.</summary>
    public delegate bool ProcessMailCallback(string sender, string subject, string message, string header, object data,
        out bool bSetReadFlag, out bool bShouldDelete, out bool bExitLoop);

    public static class ArgentMailExtensions
    {
        // Parses a configured SSL mode (MAIL.xml SSL_MODE); anything unknown is Passive, the generator's default.
        public static ArgentMailSSLStartModes GetArgentMailSSLStartMode(this string mode)
        {
            switch ((mode ?? string.Empty).Trim().ToLower())
            {
                case "auto":
                case "automatic": return ArgentMailSSLStartModes.Automatic;
                case "ssl":
                case "implicit": return ArgentMailSSLStartModes.Implicit;
                case "tls":
                case "starttls":
                case "explicit": return ArgentMailSSLStartModes.Explicit;
                case "none": return ArgentMailSSLStartModes.None;
                default: return ArgentMailSSLStartModes.Passive;
            }
        }

        // Parses a configured logon mechanism (MAIL.xml AUTH / SMTPAUTH); anything unknown is USER & PASS.
        public static ArgentMailAuthMechanisms GetArgentMailAuthMechanism(this string auth)
        {
            switch ((auth ?? string.Empty).Trim().ToLower().Replace("-", "").Replace("_", "").Replace(" ", ""))
            {
                case "plain":
                case "saslplain": return ArgentMailAuthMechanisms.Plain;
                case "crammd5": return ArgentMailAuthMechanisms.CramMD5;
                case "ntlm": return ArgentMailAuthMechanisms.Ntlm;
                case "oauth2":
                case "xoauth2": return ArgentMailAuthMechanisms.XOAuth2;
                default: return ArgentMailAuthMechanisms.luser;
            }
        }

        internal static SecureSocketOptions ToSocketOptions(this ArgentMailSSLStartModes mode)
        {
            switch (mode)
            {
                case ArgentMailSSLStartModes.Implicit: return SecureSocketOptions.SslOnConnect;
                case ArgentMailSSLStartModes.Explicit: return SecureSocketOptions.StartTls;
                case ArgentMailSSLStartModes.None: return SecureSocketOptions.None;
                case ArgentMailSSLStartModes.Passive: return SecureSocketOptions.StartTlsWhenAvailable;
                default: return SecureSocketOptions.Auto;
            }
        }

        // Logs on with the chosen mechanism; USER & PASS drops the SASL list so that LOGIN / USER+PASS is used.
        internal static void LogOn(this MailKit.MailService client, ArgentMailAuthMechanisms auth, string user, string password)
        {
            switch (auth)
            {
                case ArgentMailAuthMechanisms.Plain: client.Authenticate(new SaslMechanismPlain(user, password)); break;
                case ArgentMailAuthMechanisms.CramMD5: client.Authenticate(new SaslMechanismCramMd5(user, password)); break;
                case ArgentMailAuthMechanisms.Ntlm: client.Authenticate(new SaslMechanismNtlm(user, password)); break;
                case ArgentMailAuthMechanisms.XOAuth2: client.Authenticate(new SaslMechanismOAuth2(user, password)); break;
                default:
                    client.AuthenticationMechanisms.Clear();
                    client.Authenticate(user, password);
                    break;
            }
        }
    }
}
