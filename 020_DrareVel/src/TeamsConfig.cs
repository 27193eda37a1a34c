/*
 * Holds settings for posting to a team channel, which XmlSerializer reads from and writes to a
 * TEAMS_CONFIGURATION element.
 */
using System.Xml.Serialization;

namespace DrareVel
{
    [XmlRoot("TEAMS_CONFIGURATION")]
    public class TeamsConfig
    {
        [XmlElement("ENABLED")]
        public bool Enabled { get; set; }

        [XmlElement("AZURE_CREDENTIAL")]
        public string AzureCredential { get; set; }

        [XmlElement("TEAM_ID")]
        public string TeamId { get; set; }

        [XmlElement("CHANNEL_ID")]
        public string ChannelId { get; set; }

        [XmlElement("POWER_AUTOMATE_URL")]
        public string PowerAutomateUrl { get; set; }

        [XmlElement("SCOPE")]
        public string Scope { get; set; }

        [XmlElement("LOG_PATH")]
        public string LogPath { get; set; }

        [XmlElement("TRACE_LOG_MAX_MB")]
        public int TraceLogSizeLimit { get; set; } = 10;

        [XmlElement("TRACE_LOG_KEEP_DAYS")]
        public int TraceLogKeepDays { get; set; } = 30;
    }
}
