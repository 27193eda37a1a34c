/*
 * SPSITEHEALTH rule data carried as JSON by OmegaRuleConvert. Site URLs are kept in a list.
 * GetSiteUrl reads an entry without throwing on a bad index, and SetSiteUrl grows the list as
 * needed.
 */
using System;
using System.Collections.Generic;
using TellaVo;
using System.Runtime.Serialization;

namespace WelriNia
{
    [Serializable]
    [DataContract]
    public class OmegaSDKRuleSPSiteHealth : OmegaRuleBase
    {
        [DataMember]
        public int? acceptable_operation { get; set; }
        [DataMember]
        public int? approaching_limit { get; set; }
        [DataMember]
        public int? at_limit { get; set; }
        [DataMember]
        public int? exceed_limit { get; set; }
        [DataMember]
        public int? major_overload { get; set; }
        [DataMember]
        public string web_logon { get; set; }
        [DataMember]
        public string web_password { get; set; }
        [DataMember]
        public bool include_personal_sites { get; set; }
        [DataMember]
        public bool site_include { get; set; }
        /// <summary>
        /// A new instance always starts with an empty list, so both helpers work without any setup.
        /// </summary>
        [DataMember]
        public List<string> site_urls { get; set; } = new List<string>();
        [DataMember]
        public bool site_url_use_regexp { get; set; }

        // Getter method to get a URL from the list
        public String GetSiteUrl(int index)
        {
            if (index >= 0 && index < site_urls.Count)
            {
                return site_urls[index];
            }

            return null;
        }

        // Setter method to set a value into the list
        public void SetSiteUrl(int index, String url)
        {
            // Pads with empty strings up to the index. For example, with Count 1 and index 3 it
            // adds three entries (slots 1 to 3) and then sets slot 3. A negative index skips the
            // loop, and the indexer then throws ArgumentOutOfRangeException.
            for (int i = site_urls.Count; i <= index; i += 1)
            {
                site_urls.Add(String.Empty);
            }

            site_urls[index] = url;
        }

        public OmegaSDKRuleSPSiteHealth() { }
    }
}
