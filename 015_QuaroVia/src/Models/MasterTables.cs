/*
 * Defines the credential record base, OmegaCredentialTable, and its typed variants, each adding
 * the fields one kind of credential needs. Checksums follow a template: the public
 * calculateCheckSum creates an empty list and calls the virtual calculateCheckSumHelper, which
 * each variant overrides, so a call on any variant runs that variant's override. Every variant
 * inherits the base's capability answers: no big-int id, standard header and lock supported, and
 * name as the only unique key.
 */
using RalriTor;
using RalriTor.Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace QuaroVia.Models
{
    #region Master Omega Credential

    public class OmegaCredentialTable : COPIA_Object
    {

        /// <summary>
        /// Both properties get a new instance on construction, so a fresh record never starts with
        /// a null lock or header.
        /// </summary>
        public RalriTor.Helper.STLock record_lock { get; set; } = new RalriTor.Helper.STLock();
        public RalriTor.Helper.STHeader record_header { get; set; } = new RalriTor.Helper.STHeader();

        public Guid uuid { get; set; }
        public string name { get; set; }
        public string description { get; set; }

        /// <summary>
        /// [Timestamp] marks this byte array as a row-version concurrency token for data layers
        /// that honor the attribute.
        /// </summary>
        [Timestamp]
        public byte[] RowVersion { get; set; }


        /// <summary>
        /// Always starts from an empty list, and because calculateCheckSumHelper is virtual,
        /// calling this on any subclass runs that subclass's override.
        /// </summary>
        public string calculateCheckSum()
        {
            List<string> childCheckSums = new List<string>();

            return calculateCheckSumHelper(childCheckSums);
        }

        protected virtual string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }

        public bool UseBigIntId()
        {
            return false;
        }

        /// <summary>
        /// Both this and LockSupported return true, in line with the record_header and record_lock
        /// properties every credential carries.
        /// </summary>
        public bool StandardHeaderSupported()
        {
            return true;
        }

        public bool LockSupported()
        {
            return true;
        }

        /// <summary>
        /// Returns a one-element array; every subclass inherits it, so each credential kind reports
        /// name as its only unique key.
        /// </summary>
        public string[] GetUniqueKeys()
        {
            List<string> sKeys = new List<string>();
            sKeys.Add("name");
            return sKeys.ToArray();
        }
    }

    public class OmegaCredentialPasswordTable : OmegaCredentialTable
    {
        public string logon { get; set; }
        public string password { get; set; }

        /// <summary>
        /// Overrides the base helper for this credential kind; since no credential kind adds
        /// children, the list reaches Utilities still empty when called through calculateCheckSum.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    public class OmegaCredentialVMwareTable : OmegaCredentialTable
    {
        public string logon { get; set; }
        public string password { get; set; }
        public int port { get; set; }
        public bool bNoHttps { get; set; }
        public string VCenter { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    public class OmegaCredentialXenTable : OmegaCredentialTable
    {
        #region simple columns
        public string XenServer { get; set; }
        public Nullable<int> Port { get; set; }
        public string Logon { get; set; }
        public string Password { get; set; }
        #endregion

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    public class OmegaCredentialAzureTable : OmegaCredentialTable
    {

        #region simple columns
        public string DisplayName { get; set; }
        public string ApplicationId { get; set; }
        public string DirectoryId { get; set; }
        public string CertificateThumbPrint { get; set; }
        public int AzureCloudInstance { get; set; }
        #endregion

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    public class OmegaCredentialHyperVTable : OmegaCredentialTable
    {
        #region simple columns
        public string HyperVHost { get; set; }
        public bool bPSHttps { get; set; }
        public int PSPort { get; set; }
        public string Logon { get; set; }
        public string Password { get; set; }
        #endregion

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    public class OmegaCredentialSnmpTable : OmegaCredentialTable

    {
        #region simple columns
        public int version { get; set; }
        public string Community { get; set; }
        public string SnmpUser { get; set; }
        public string SnmpAuthPassword { get; set; }
        public string SnmpEncryptPassword { get; set; }
        /// <summary>
        /// AuthenticationProtocol, EncryptionAlgorithm and Port are nullable, so a record can leave
        /// them unset, while version is a plain int.
        /// </summary>
        public Nullable<int> AuthenticationProtocol { get; set; }
        public Nullable<int> EncryptionAlgorithm { get; set; }
        public Nullable<int> Port { get; set; }
        #endregion

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
    #endregion
}
