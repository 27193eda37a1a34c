/*
 * Holds connection settings for one host plus an unmanaged handle; the constructor only stores the
 * settings and leaves the handle null, and Disconnect passes a non-null handle to Module1.
 */
using System;

using System.Data.OleDb;

using log4net;


namespace PrineTor
{
    public partial class iSeries
    {
        private static readonly ILog log = LogManager.GetLogger("Helper");

        public string host;
        public string alternative_ipaddress;
        public Int32 port;
        public Int32 timeout;
        public unsafe void* pAS400Handle;

        public unsafe iSeries(string host, Int32 port, Int32 timeout, string alternative_ipaddress)
        {
            this.host = host;
            this.port = port;
            this.timeout = timeout;
            this.alternative_ipaddress = alternative_ipaddress;
            pAS400Handle = null;
        }

        public unsafe void Disconnect()
        {
            // Skips the call while no handle has been set.
            if (pAS400Handle != null)
                Module1.DisconnectToAS400(pAS400Handle);
        }
    }
};
