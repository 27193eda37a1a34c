using NorviRa;
using DrareVel;
using BrireVia;
using log4net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace BrabeNor.TeamsApi
{
    public class TeamsClientConfig
    {
        /// <summary>
        /// The Azure application configuration.
        /// <see cref="OmegaCredentialAzure"/>
        /// </summary>
        public OmegaCredentialAzure azure { get; set; }

        /// <summary>
        /// The unique identifier of the team.
        /// </summary>
        public string TeamId { get; set; }

        /// <summary>
        /// The unique identifier of the channel.
        /// </summary>
        public string ChannelId { get; set; }

        public string Url { get; set; }

        public string Scope { get; set; }

        public string LogPath { get; set; }

        public int TraceLogSizeLimit { get; set; } = 10;

        public TeamsClientConfig(DrareVel.TeamsConfig config)
        {
            this.LogPath = config.LogPath;
        }

    }
}
