/*
 * Plain data holder for a license record: where it applies (domain and server), when it was
 * applied and when it expires, feature switches, capacity limits beside their usage counts, and
 * contact details. It carries no logic, so every check against expiration or limits is done by the
 * code that reads it.
 */
using System;

namespace ATMWebApiData
{
    public class ATMWebApiLicense
    {
        public string license { get; set; }
        public DateTime apply_license_time_utc { get; set; }
        public string licensed_domain { get; set; }
        public string licensed_server { get; set; }
        public DateTime expiration { get; set; }
        public bool is_production_license { get; set; }
        public bool allow_google_map { get; set; }
        /// <summary>
        /// The three limit counts and the three usage counts below are nullable, so null means no
        /// value was supplied rather than zero.
        /// </summary>
        public int? device_count { get; set; } 
        public int? link_count { get; set; }
        public int? interface_count { get; set; }

        public int? device_count_used { get; set; }
        public int? link_count_used { get; set; }
        public int? interface_count_used { get; set; }
        public bool disable_callback { get; set; }
        
        //contact information
        public string company { get; set; }
        public string contact { get; set; }
        public string email { get; set; }
        public string phone { get; set; }
        public string address_1 { get; set; }
        public string address_2 { get; set; }
        public string city { get; set; }
        public string state { get; set; }
        public string zipcode { get; set; }
        public string country { get; set; }
        public string salerep { get; set; }


    }
}
