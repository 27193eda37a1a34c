/*
 * Carries a web API's system and logon details as settable properties: engine, cluster and SQLite
 * flags, motors, user identity, roles, client address, expiry and time zones. calculateCheckSum
 * computes a checksum but does not store it in checksum.
 */
using System;
using System.Collections.Generic;
using BrireVia;
using DrasaRex;

namespace AOFWebApiData
{
    public class AOFWebApiSystemInfo
    {
        public string engine { get; set; }
        public bool UseCluster { get; set; }
        public bool UseSqlite { get; set; }
        public List<OmegaDbObject> motors { get; set; }
        public bool isAdmin { get; set; }
        public string version { get; set; }
        public string logonUser { get; set; }
        public string logonUserOfOtherFormat { get; set; }
        public string logonGroup { get; set; }
        public string[] roles { get; set; }
        public string clientIPAddress { get; set; }
        public DateTime expiration_utc { get; set; }
        public List<String> TZs { get; set; }
        public string checksum { get; set; }

        public int system_event_lookback { get; set; }

        public string calculateCheckSum()
        {
            // Only engine, logonUser and expiration_utc feed the result, with the user type fixed
            // at NORMAL whatever isAdmin holds.
            return CoreHelper.OmegaCheckSumB(this.engine, this.logonUser, this.expiration_utc, OmegaUserType.NORMAL);
        }
    }
}
