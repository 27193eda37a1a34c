using System.Xml.Serialization;

namespace DrareVel
{
    // SMS.xml of the SMS generator (and the GSM_CONFIG row of the AAM configuration table): a GSM modem on a serial port
    // and/or the Twilio REST API.
    [XmlRoot("GSM_CONFIGURATION")]
    public class GSMConfig
    {
        [XmlElement("PORT")]
        public string Port { get; set; }

        [XmlElement("BAUD_RATE")]
        public int? BaudRate { get; set; }

        [XmlElement("TWILIO_SID")]
        public string Twilio_Sid { get; set; }

        [XmlElement("TWILIO_TOKEN")]
        public string Twilio_Token { get; set; }

        [XmlElement("TWILIO_PHONE_NUMBER")]
        public string Twilio_PhoneNumber { get; set; }

        // Send by Twilio first and by the modem only if that fails
        [XmlElement("TWILIO_PREFER")]
        public bool Twilio_Prefer { get; set; }

        // Base address of the Twilio REST API; empty for https://api.twilio.com
        [XmlElement("TWILIO_URL")]
        public string Twilio_Url { get; set; }

        // Minutes between reads of the modem inbox; empty: never read
        [XmlElement("POLL_INTERVAL")]
        public int? PollInterval { get; set; }

        [XmlElement("FORWARDER")]
        public string Forwarder { get; set; }

        public bool IsComPortConfigured()
        {
            return !string.IsNullOrEmpty(Port);
        }

        public bool IsTwilioConfigured()
        {
            return !string.IsNullOrEmpty(Twilio_Sid) && !string.IsNullOrEmpty(Twilio_Token) && !string.IsNullOrEmpty(Twilio_PhoneNumber);
        }

        [XmlIgnore]
        public bool IsValid => IsComPortConfigured() || IsTwilioConfigured();
    }
}
