/*
 * Converts stored credential rows into credential objects and reads per-machine tags and summary
 * data from the database. GetCredential copies the shared header fields and then fills one
 * type-specific section, decrypting passwords unless asked not to. GetMachineTags finds an entity
 * by name and prefers the tags of a matching port on IP devices, falling back to the entity's own
 * tags. Each tag is passed through TranslateTag, which resolves %key% placeholders from the
 * entity's extended properties. GetMachineExtraInfo loads all the named entities in one query and
 * returns a summary per machine. Both database methods open their own context and dispose it
 * before returning.
 */
using QuaroVia;
using QuaroVia.Models;
using JalroRio;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using NorviRa;
using LinqKit;
using ValroVan;
using DrareVel;
using ATMCommon;

namespace PelreVel
{
    public static partial class PelvatraAtlasExtensions
    {
        /// <summary>
        /// The runtime subtype of the row picks exactly one branch, and that branch sets type and
        /// one matching sub-object. A row matching none of the branches comes back with only the
        /// common fields, and type stays unset. With bDecrypt false, stored password values are
        /// copied unchanged. With bDecrypt true, each password is passed to
        /// EncryptOrDecryptPassword along with its logon and false.
        /// </summary>
        public static OmegaCredential GetCredential(this OmegaCredentialTable cred, bool bDecrypt = true)
        {
            OmegaCredential account = new OmegaCredential
            {
                uuid = cred.uuid,
                create_domain = cred.record_header.create_domain,
                create_user = cred.record_header.create_user,
                create_time_utc = cred.record_header.create_time_utc,
                modify_time_utc = cred.record_header.modify_time_utc,
                name = cred.name,
                description = cred.description
            };
            if (cred is OmegaCredentialPasswordTable)
            {
                OmegaCredentialPasswordTable pwd = cred as OmegaCredentialPasswordTable;
                account.type = "pass";
                account.userpass = new OmegaCredentialUserPass
                {
                    logon = pwd.logon,
                    password = bDecrypt ? Utilities.EncryptOrDecryptPassword(pwd.logon, pwd.password, false) : pwd.password
                };
            }
            else if (cred is OmegaCredentialVMwareTable)
            {
                OmegaCredentialVMwareTable pwd = cred as OmegaCredentialVMwareTable;
                account.type = "vmware";
                account.vmware = new OmegaCredentialVMware
                {
                    vm_logon = pwd.logon,
                    vm_password = bDecrypt ? Utilities.EncryptOrDecryptPassword(pwd.logon, pwd.password, false) : pwd.password,
                    VMPort = pwd.port,
                    bNoHttps = pwd.bNoHttps,
                    VCenter = pwd.VCenter
                };
            }
            else if (cred is OmegaCredentialXenTable)
            {
                OmegaCredentialXenTable pwd = cred as OmegaCredentialXenTable;
                account.type = "xen";
                account.xen = new OmegaCredentialXen
                {
                    Logon = pwd.Logon,
                    Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(pwd.Logon, pwd.Password, false) : pwd.Password,
                    XenServer = pwd.XenServer,
                    Port = pwd.Port
                };
            }
            else if (cred is OmegaCredentialAzureTable)
            {
                // Azure holds no password, so bDecrypt has no effect on this branch.
                OmegaCredentialAzureTable azure = cred as OmegaCredentialAzureTable;
                account.type = "azure";
                account.azure = new OmegaCredentialAzure
                {
                    ApplicationId = azure.ApplicationId,
                    DirectoryId = azure.DirectoryId,
                    CertificateThumbPrint = azure.CertificateThumbPrint,
                    AzureCloudInstance = azure.AzureCloudInstance
                };
            }
            else if (cred is OmegaCredentialHyperVTable)
            {
                OmegaCredentialHyperVTable pwd = cred as OmegaCredentialHyperVTable;
                account.type = "hyperv";
                account.hyperv = new OmegaCredentialHyperV
                {
                    Logon = pwd.Logon,
                    Password = bDecrypt ? Utilities.EncryptOrDecryptPassword(pwd.Logon, pwd.Password, false) : pwd.Password,
                    HyperVHost = pwd.HyperVHost,
                    bPSHttps = pwd.bPSHttps,
                    PSPort = pwd.PSPort
                };
            }
            else if (cred is OmegaCredentialSnmpTable)
            {
                OmegaCredentialSnmpTable snmp = cred as OmegaCredentialSnmpTable;
                account.type = "snmp";
                account.snmp = new OmegaCredentialSnmp
                {
                    version = snmp.version,
                    Community = snmp.Community,
                    SnmpUser = snmp.SnmpUser,
                    SnmpAuthPassword = bDecrypt ? Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpAuthPassword, false) : snmp.SnmpAuthPassword,
                    SnmpEncryptPassword = bDecrypt ? Utilities.EncryptOrDecryptPassword(snmp.SnmpUser, snmp.SnmpEncryptPassword, false) : snmp.SnmpEncryptPassword,
                    AuthenticationProtocol = snmp.AuthenticationProtocol,
                    EncryptionAlgorithm = snmp.EncryptionAlgorithm,
                    Port = snmp.Port
                };
            }
            return account;
        }


        /// <summary>
        /// The vendor-specific property is tried before the generic one, with case-insensitive
        /// matches. For example, "%Site%" with product "abc" takes a property with Vendor "ABC" and
        /// Key "site" ahead of one with Vendor "*". Text with no match comes back trimmed.
        /// </summary>
        private static string TranslateTag(this string tag, string product, EntityTable node)
        {
            if (string.IsNullOrEmpty(tag))
                return tag;


            // This return and the one above hand back the tag untrimmed, while later returns give
            // the trimmed text.
            if (node.entityextendedpropertys == null)
                return tag;

            tag = tag.Trim();
            if (!tag.StartsWith("%") || !tag.EndsWith("%"))
                return tag;

            // Removes the surrounding percent signs: "%Site%" has length 6, so Substring(1, 4)
            // gives "Site". "%%" gives an empty key and returns unchanged.
            string key = tag.Substring(1, tag.Length - 2);
            if (string.IsNullOrEmpty(key))
                return tag;

            var value = node.entityextendedpropertys
                    .Where(e => string.Compare(e.Vendor, product, true) == 0 && string.Compare(e.Key, key, true) == 0).FirstOrDefault();
            if (value != null)
                return value.Value;

            // The fallback only takes properties whose Vendor is empty, null or "*".
            value = node.entityextendedpropertys
                .Where(e => (string.IsNullOrEmpty(e.Vendor) || e.Vendor == "*") && string.Compare(e.Key, key, true) == 0).FirstOrDefault();
            if (value != null)
                return value.Value;

            return tag;
        }

        /// <summary>
        /// Returns null when no entity has this name or when neither a matching port nor the entity
        /// carries any tag.
        /// </summary>
        public static MachineTags GetMachineTags(this string machine, string port, string vendor)
        {
            using (var atlesContext = JalroRio.PelvatraAtlas_COPIA.GetDbContext(null))
            {
                var node = atlesContext.entitys.Where(m => m.name == machine).FirstOrDefault();
                if (node == null)
                    return null;


                // Port-level tags are checked only for IP devices and only when a port is given.
                // Other entities go straight to their own tags.
                if (!string.IsNullOrEmpty(port) && node is IpDeviceTable)
                {

                    IpDeviceTable snmpNode = node as IpDeviceTable;
                    if (snmpNode.ipdeviceports != null)
                        foreach (IpDevicePortTable p in snmpNode.ipdeviceports)
                        {
                            // The candidate name comes from ifindex, ifname and port and is
                            // compared to the requested port case-insensitively.
                            string portName = ATMCommon.Constants.GetPortName(p.ifindex, p.ifname, p.port);
                            if (string.Compare(port, portName, true) == 0)
                            {
                                // Stops at the first port whose name matches, even if its tags are
                                // all empty. Later ports are not checked, and control falls
                                // through to the entity's tags.
                                if (string.IsNullOrEmpty(p.tag_1) && string.IsNullOrEmpty(p.tag_2) && string.IsNullOrEmpty(p.tag_3))
                                    break; // keep going to see if there is a default tag on the node
                                return new MachineTags
                                {
                                    tag_1 = TranslateTag(p.tag_1, vendor, node),
                                    tag_2 = TranslateTag(p.tag_2, vendor, node),
                                    tag_3 = TranslateTag(p.tag_3, vendor, node)
                                };
                            }
                        }
                }

                // Tags are returned if any one of the three is set. Empty ones pass through
                // TranslateTag unchanged.
                if (!string.IsNullOrEmpty(node.tag_1) || !string.IsNullOrEmpty(node.tag_2) || !string.IsNullOrEmpty(node.tag_3))
                    return new MachineTags
                    {
                        tag_1 = TranslateTag(node.tag_1, vendor, node),
                        tag_2 = TranslateTag(node.tag_2, vendor, node),
                        tag_3 = TranslateTag(node.tag_3, vendor, node)
                    };
                return null;
            }
        }

        /// <summary>
        /// Machines that are not found are absent from the result, not mapped to null.
        /// </summary>
        public static Dictionary<string, OmegaCMDBXSelectNode2> GetMachineExtraInfo(this string[] machines)
        {
            Dictionary<string, OmegaCMDBXSelectNode2> results = new Dictionary<string, OmegaCMDBXSelectNode2>();
            using (QuaroViaContext CMDBContext = PelvatraAtlas_COPIA.GetDbContext(null))
            {
                // The Contains call on the array acts as a set filter inside the query, so all the
                // names are fetched in one round trip.
                var nodes = from n in CMDBContext.entitys
                            where machines.Contains(n.name)
                            select n;              
                // The results are materialized before the loop, so GetEntityType runs on loaded
                // rows while the context is still open.
                foreach(var node in nodes.ToArray())
                {
                    string type, subType;
                    node.GetEntityType(out type, out subType);
                    OmegaCMDBXSelectNode2 upload = new OmegaCMDBXSelectNode2 {
                        name = node.name,
                        alternative_ipaddress = node.alternative_ipaddress,
                        alias = node.alias,
                        type = type,
                        subtype = subType,
                        location = node.location,
                        contact = node.contact,
                        OS = node.OS
                    };
                    // The key is upper-cased, so callers must look up with upper-case names.
                    // Entities whose names differ only in case share one key, and the last one
                    // read wins.
                    results[upload.name.ToUpper()] = upload;
                }

            }
            return results;
        }
    }
}
