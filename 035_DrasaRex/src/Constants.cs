/*
 * Holds compile-time string constants grouped by region: a runtime license for the encryption
 * library, a Google API key and email account names.
 */
namespace DrasaRex
{
    public static class Constants
    {
        #region License

        public const string DesRuntimeLicense = "<IPWORKS_ENCRYPT_RUNTIME_LICENSE>";

        #endregion

        #region Google API
        public const string googleApiKeyInternal = "";
        #endregion

        #region Email
        public const string EmailAcct_Expiration = "Expiration@vendor.example";
        public const string EmailAcct_Usage = "Keys@vendor.example";
        #endregion
    }
}
