// The native half of the AS400 connector (Module1 and iSeries.TestConnect) is not in the tree, nor is the
// protocol of the agent it talks to on the iSeries host. This replacement opens and closes the TCP connection
// to host:port only, so a test reports whether the AS400 host can be reached, or the socket error.
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace PrineTor
{
    internal static unsafe class Module1
    {
        // connect to the AS400 host within timeout seconds; the handle is freed by DisconnectToAS400
        public static void* ConnectToAS400(string host, Int32 port, Int32 timeout, out string error)
        {
            error = string.Empty;
            TcpClient client = new TcpClient();
            try
            {
                IAsyncResult ar = client.BeginConnect(host, port, null, null);
                if (!ar.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(timeout > 0 ? timeout : 30)))
                {
                    client.Close();
                    error = string.Format("Timed out connecting to {0}:{1}", host, port);
                    return null;
                }
                client.EndConnect(ar);
                return (void*)GCHandle.ToIntPtr(GCHandle.Alloc(client));
            }
            catch (Exception e)
            {
                client.Close();
                error = string.Format("Cannot connect to {0}:{1} ({2})", host, port, e.Message);
                return null;
            }
        }

        public static void DisconnectToAS400(void* pAS400Handle)
        {
            GCHandle handle = GCHandle.FromIntPtr((IntPtr)pAS400Handle);
            ((TcpClient)handle.Target).Close();
            handle.Free();
        }
    }

    public partial class iSeries
    {
        // connect to the host (or its alternative address); hostname gets the host's DNS name
        public unsafe bool TestConnect(ref string hostname, ref string errorMessage)
        {
            string target = string.IsNullOrEmpty(alternative_ipaddress) ? host : alternative_ipaddress;
            Disconnect();
            pAS400Handle = Module1.ConnectToAS400(target, port, timeout, out errorMessage);
            if (pAS400Handle == null)
            {
                log.ErrorFormat("iSeries '{0}': {1}", host, errorMessage);
                return false;
            }
            try
            {
                hostname = Dns.GetHostEntry(target).HostName;
            }
            catch (Exception)
            {
                hostname = host;
            }
            Disconnect();
            pAS400Handle = null;
            return true;
        }
    }
}
