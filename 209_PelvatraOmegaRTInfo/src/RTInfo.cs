// The Omega licence (RTInfo with its account, licence terms and licensed products), written from its callers in
// 069_CalneNia and 068_SETUP: a licence is an encrypted JSON document. Only the 14-day Lite licence that the setup writes
// itself (RTSeed + "@Lite") reads; a vendor licence file is always refused (its key is not in the tree), as is one that
// is missing, does not decrypt, whose checksum does not match or that has expired.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace PelvatraOmegaRTInfo
{
    public class RTInfo
    {
        public const string RTSeed = "PelvatraOmegaRTInfo";
        public const int ExpirationWarningDays = 30;

        public DateTime create_time_utc { get; set; }
        public string keymaker { get; set; }
        public string workstation { get; set; }
        public string version { get; set; }
        public RTAccount account { get; set; }
        public RTLicense license { get; set; }
        public string checksum { get; set; }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Auto, NullValueHandling = NullValueHandling.Ignore };

        public string CalcCheckSum()
        {
            string saved = checksum;
            checksum = null;
            try { return DrasaRex.CoreHelper.CalculateStringSHA256(JsonConvert.SerializeObject(this, Formatting.None, settings)); }
            finally { checksum = saved; }
        }

        /// <summary>
        /// Reads a licence file; rt_value is the encrypted text as stored in the database
        /// </summary>
        public static RTInfo ReadJson(string path, out string rt_value)
        {
            rt_value = File.ReadAllText(path).Trim();
            return ParseJson(rt_value, false);
        }

        public static RTInfo ParseJson(string value, bool bLite)
        {
            // The vendor's key for its licence files is not in the tree: only the Lite licence that setup writes itself reads.
            if (!bLite)
                throw new InvalidDataException("The license cannot be read: this build holds no vendor license key");
            string json;
            try { json = DrasaRex.CoreHelper.EncryptOrDecryptPassword(null, value, false, RTSeed + "@Lite", true); }
            catch (Exception ex) { throw new InvalidDataException("The license cannot be read: " + ex.Message, ex); }
            RTInfo rt = JsonConvert.DeserializeObject<RTInfo>(json, settings);
            if (rt == null || rt.license == null || rt.account == null) throw new InvalidDataException("The license is incomplete");
            return rt;
        }

        public bool TestLicenseBasic(out string error)
        {
            error = null;
            if (license == null || account == null) error = "The license has no license or account section";
            else if (string.IsNullOrEmpty(checksum) || checksum != CalcCheckSum()) error = "The license checksum does not match";
            else if (license.products.Count == 0) error = "The license holds no product";
            return error == null;
        }

        public bool TestLicenseExpiration(ref string error, ref bool bWarning)
        {
            bWarning = false;
            if (license.expiration_utc <= DateTime.UtcNow)
            {
                error = string.Format("The license expired on {0:yyyy-MM-dd}", license.expiration_utc);
                return false;
            }
            if (license.expiration_utc <= DateTime.UtcNow.AddDays(ExpirationWarningDays))
            {
                error = string.Format("The license expires on {0:yyyy-MM-dd}", license.expiration_utc);
                bWarning = true;
            }
            return true;
        }
    }

    public class RTAccount
    {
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

    public class RTLicense
    {
        public string domain { get; set; }
        public string server { get; set; }
        public string licensePackage { get; set; }
        public string licenseTier { get; set; }
        public DateTime expiration_utc { get; set; }
        public bool bProductKey { get; set; }
        public bool bPelvatraReporterLicensed { get; set; }
        public bool bPelvatraSIEMCompleteLicensed { get; set; }
        public bool bTotalApplicationAssuranceLicensed { get; set; }
        public string CloudSubscriptionSize { get; set; }
        public bool bDisableCallback { get; set; }
        public List<RTProduct> products { get; set; } = new List<RTProduct>();
    }

    public class RTProduct
    {
        public string name { get; set; }
        public int? windows { get; set; }
        public int? workstation { get; set; }
        public int? unix { get; set; }
        public int? ip { get; set; }
        public int? as400 { get; set; }
        public int? cluster { get; set; }
        public int? printer { get; set; }
        public int? xenhost { get; set; }
        public int? vmware_object { get; set; }
        public int? internet_object { get; set; }
        public int? office365 { get; set; }
        public int? link { get; set; }
        public int? eap { get; set; }
        public int? generic { get; set; }
    }

    /// <summary>
    /// The prerequisite test result of one licensed product
    /// </summary>
    public class LicensedProductStatus
    {
        public string name { get; set; }
        public bool passed { get; set; }
        public string detail { get; set; }
        public string short_detail { get; set; }
    }
}
