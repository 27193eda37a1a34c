// Stand-in for the nsoftware IPWorks Ipport component (library not served here), continued: the property form of
// connecting that 018_AldeZo's test connect uses (RemoteHost, RemotePort, then Connected = true), handed on to
// Connect/Disconnect in Ipport.cs (System.Net.Sockets.TcpClient).
namespace nsoftware.IPWorks
{
    public partial class Ipport
    {
        public string RemoteHost { get; set; }
        public int RemotePort { get; set; }

        // true opens the TCP connection to RemoteHost:RemotePort (throws when it is refused), false closes it
        public bool Connected
        {
            get { return client != null && client.Connected; }
            set
            {
                if (value && !Connected) Connect(RemoteHost, RemotePort);
                else if (!value && client != null) Disconnect();
            }
        }
    }
}
