// Stand-in for the nsoftware IPWorks Ping component (library not served here): only the members that
// 197_OmegaSnmpHelper's ping blast calls. PingHost sends one ICMP echo through System.Net.NetworkInformation.Ping;
// no reply throws IPWorksException with the ICMP status as Code.
using System.Net.NetworkInformation;

namespace nsoftware.IPWorks
{
    public class Ping
    {
        private const int TimeoutSeconds = 60;

        public string RuntimeLicense { get; set; }
        public int TimeToLive { get; set; } = 128;
        public int PacketSize { get; set; } = 32;
        // round-trip time of the last reply, in milliseconds
        public int ResponseTime { get; private set; }

        public void PingHost(string host)
        {
            using (var ping = new System.Net.NetworkInformation.Ping())
            {
                PingReply reply = ping.Send(host, TimeoutSeconds * 1000, new byte[PacketSize], new PingOptions(TimeToLive, true));
                if (reply.Status != IPStatus.Success)
                    throw new IPWorksException((int)reply.Status, "No reply from " + host + ": " + reply.Status);
                ResponseTime = (int)reply.RoundtripTime;
            }
        }
    }
}
