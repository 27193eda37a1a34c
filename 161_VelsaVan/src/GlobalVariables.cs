/*
 * Keeps the process-wide mail settings in static fields. These are the path of the mail XML beside
 * the executable, its parsed contents, and Exchange Web Services options whose defaults
 * ReadAAMMailConfig may overwrite from a mapped .config file. ReadMailConfigXml caches the parsed
 * MailConfig, so callers can call it freely and pass true only to re-read the file.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using AAMCommon;

namespace VelsaVan
{
    // Mail settings of the alert manager as the mail generator (AAMMailGenerator.exe) keeps them: MAIL.xml and the EWS keys of
    // AAMMailGenerator.exe.config, both beside the programs.
    public static class GlobalVariables
    {
        public static string MailConfigXml = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Constants.MailConfigXml);
        public static MailConfig MailConfig = null;

        public static ExchangeServerVersion ExchangeServerVersion = ExchangeServerVersion.Exchange2007_SP1;
        public static bool ExchangeAcceptExpiredCertificate = true;

        public static string g_EWSAccessToken = string.Empty;
        public static DateTime? g_EWSAccessToken_Acquired_Time = null;
        public static int g_EWSAccessToken_Keep_Minutes = 5;

        // Reads MAIL.xml once, or again when bReload; false when there is none
        public static bool ReadMailConfigXml(bool bReload)
        {
            // A cached config returns at once unless a reload is asked for. A missing file resets
            // MailConfig to null, so a later call without reload checks the disk again instead of
            // returning true.
            if (MailConfig != null && !bReload)
                return true;
            if (!File.Exists(MailConfigXml))
            {
                MailConfig = null;
                return false;
            }
            // FileShare.ReadWrite allows opening while another process writes the file. Malformed
            // XML throws inside Deserialize before the assignment, so the previous MailConfig
            // stays.
            using (FileStream fs = new FileStream(MailConfigXml, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                MailConfig = (MailConfig)new XmlSerializer(typeof(MailConfig)).Deserialize(fs);
            }
            return true;
        }

        // The EWS settings of the mail generator: exchange_version, exchange_accept_expired_certificate, ews_token_retire_minutes
        public static bool ReadAAMMailConfig()
        {
            string file = Path.Combine(Path.GetDirectoryName(MailConfigXml), Constants.AAMMailProcess + ".config");
            if (!File.Exists(file))
                return false;
            // A setting changes only when its key exists and parses, because ?. turns a missing
            // key into null and TryParse rejects it. The method returns true whenever the file
            // exists, even if no key parsed. Enum parsing ignores case, so "exchange2007_sp1"
            // gives Exchange2007_SP1.
            Configuration config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
            ExchangeServerVersion version;
            if (Enum.TryParse(config.AppSettings.Settings["exchange_version"]?.Value, true, out version))
                ExchangeServerVersion = version;
            bool bAccept;
            if (bool.TryParse(config.AppSettings.Settings["exchange_accept_expired_certificate"]?.Value, out bAccept))
                ExchangeAcceptExpiredCertificate = bAccept;
            int minutes;
            if (int.TryParse(config.AppSettings.Settings["ews_token_retire_minutes"]?.Value, out minutes))
                g_EWSAccessToken_Keep_Minutes = minutes;
            return true;
        }
    }

    public static class MailExtensions
    {
        // The addresses of a list once each (MAPI "mailbox" expansions repeat them)
        public static string DistinctRepcipients(this string recipients, string separator)
        {
            // With separator ";", the input "a@x; A@X;;b@x" splits to "a@x", " A@X" and "b@x",
            // dropping the empty entry. After trimming, the case-insensitive Distinct keeps the
            // first spelling and yields "a@x;b@x".
            return string.Join(separator, recipients.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(r => r.Trim()).Where(r => r.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase));
        }
    }
}
