/*
 * Reports system and logged-on user details: the engine and cluster members, version, roles,
 * license state and expiry, time zones, vendors, default location and local network settings.
 * calculateCheckSum derives a value from engine, logonUser and expiration_utc, and that value can
 * be compared with the checksum property.
 */
using System;
using System.Collections.Generic;
using DrareVel;
using DrasaRex;
using AAMCommon;
using BrireVia;

namespace AAMWebApiData
{
    public class AAMWebApiSystemInfo
    {
        
        public string engine { get; set; }
        
        public bool UseCluster { get; set; }
        public List<OmegaDbObject> motors { get; set; }


        public string version { get; set; }
        public string logonUser { get; set; }
        public string logonUserOfOtherFormat { get; set; }

        public string logonGroup { get; set; }
        public string[] roles { get; set; }

        public bool isAdmin { get; set; }
        public int system_event_lookback { get; set; }
        public string clientIPAddress { get; set; }

        public DateTime expiration_utc { get; set; }
        public List<string> TZs { get; set; }
        
        public List<string> vendors { get; set; }

        public string default_location { get; set; }
        public double default_latitude { get; set; }
        public double default_longitude { get; set; }
        public string LocalIpAddress  { get; set; }
        
        public string LocalNetMask  { get; set; }
        
        public string LocalGateway  { get; set; }
        public GOOGLE_MAP_LICENSE_STATUS GoogleMapLicenseStatus { get; set; }
        public string GoogleAPIKey { get; set; }

        public string TestPassword { get; set; }
        public LicenseStatus license_status { get; set; }
        
        public string checksum { get; set; }

        /// <summary>
        /// Always passes OmegaUserType.NORMAL whatever isAdmin or roles hold, so only engine,
        /// logonUser and expiration_utc affect the result. It does not write checksum, so the
        /// result must be assigned separately.
        /// </summary>
        public string calculateCheckSum() {
            return CoreHelper.OmegaCheckSumB(engine, logonUser, expiration_utc, OmegaUserType.NORMAL);
        }
    }
}
