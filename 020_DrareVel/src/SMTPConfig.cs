/*
 * Holds SMTP mail settings that XmlSerializer binds to an SMTP_CONFIGURATION element. It adds
 * computed checks of whether enough is set to test a connection or to send mail, and a
 * field-by-field comparison of two configurations. The check properties are marked XmlIgnore, so
 * they are never written to or read from the XML.
 */
using System.Xml.Serialization;

namespace DrareVel
{
    [XmlRoot("SMTP_CONFIGURATION")]
    public class SMTPConfig
    {
        [XmlElement("HOST")]
        public string Host { get; set; }

        /// <summary>
        /// This property has no XmlElement attribute, so XmlSerializer uses the element name
        /// SmtpSite.
        /// </summary>
        public string SmtpSite { get; set; }

        [XmlElement("PORT")]
        public int? Port { get; set; }

        [XmlElement("PROFILE")]
        public string Profile { get; set; }

        [XmlElement("PASSWORD")]
        public string Password { get; set; }

        [XmlElement("SMTPAUTH")]
        public string SmtpAuth { get; set; }

        [XmlElement("SSL_MODE")]
        public string SSLMode { get; set; }

        [XmlElement("SEND_ADDRESS")]
        public string SendAddress { get; set; }

        [XmlElement("SEND_NAME")]
        public string SendName { get; set; }

        [XmlElement("REPLY_ADDRESS")]
        public string ReplyAddress { get; set; }

        [XmlElement("REPLY_NAME")]
        public string ReplyToName { get; set; }

        [XmlElement("RETURN_PATH")]
        public string ReturnPath { get; set; }

        [XmlElement("MESSAGE_DOMAIN")]
        public string MessageDomain { get; set; }

        [XmlElement("RECIPIENTS")]
        public string Recipients { get; set; }

        /// <summary>
        /// Two invalid configurations count as equal whatever their other fields hold, and an
        /// invalid one never equals a valid one. Otherwise every field must match. Most strings are
        /// compared through IsEqualWithNullOrEmpty, but Port and SSLMode use plain equality, so a
        /// null SSLMode and an empty one differ. config must not be null.
        /// </summary>
        public bool IsEqual(SMTPConfig config)
        {
            if (!config.IsValid)
                return !IsValid;

            if (!IsValid) return false;
            if (!config.Host.IsEqualWithNullOrEmpty(this.Host)) return false;
            if (!config.SmtpSite.IsEqualWithNullOrEmpty(this.SmtpSite)) return false;
            if (config.Port != this.Port) return false;
            if (!config.Profile.IsEqualWithNullOrEmpty(this.Profile)) return false;
            if (!config.Password.IsEqualWithNullOrEmpty(this.Password)) return false;
            if (!config.SmtpAuth.IsEqualWithNullOrEmpty(this.SmtpAuth)) return false;
            if (config.SSLMode != this.SSLMode) return false;
            if (!config.SendAddress.IsEqualWithNullOrEmpty(this.SendAddress)) return false;
            if (!config.SendName.IsEqualWithNullOrEmpty(this.SendName)) return false;
            if (!config.ReplyAddress.IsEqualWithNullOrEmpty(this.ReplyAddress)) return false;
            if (!config.ReplyToName.IsEqualWithNullOrEmpty(this.ReplyToName)) return false;
            if (!config.ReturnPath.IsEqualWithNullOrEmpty(this.ReturnPath)) return false;
            if (!config.MessageDomain.IsEqualWithNullOrEmpty(this.MessageDomain)) return false;
            if (!config.Recipients.IsEqualWithNullOrEmpty(this.Recipients)) return false;
            return true;
        }

        // Is there enough information to format and send an email.
        [XmlIgnore]
        public bool IsValid
        {
            get
            {
                // Valid requires both Host (through IsConfigured) and Recipients to be non-empty.
                // For example, a config with Host set but no Recipients is configured but not
                // valid.
                if (!IsConfigured)
                    return false;

                if (string.IsNullOrEmpty(Recipients))
                    return false;

                return true;
            }
        }
        // Is it configured enough to detect if it is bad (ex, TEST CONNECTION button)
        [XmlIgnore]
        public bool IsConfigured
        {
            get
            {
                if (string.IsNullOrEmpty(Host))
                    return false;

                return true;
            }
        }

        // Basic or Advanced auth
        [XmlIgnore]
        public bool UsePassword
        {
            get
            {
                // True only when both Profile and Password are non-empty; either one alone is not
                // enough.
                if (string.IsNullOrEmpty(Profile))
                    return false;

                if (string.IsNullOrEmpty(Password))
                    return false;

                return true;
            }
        }
    }
}
