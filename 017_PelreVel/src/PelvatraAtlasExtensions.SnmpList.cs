/*
 * Extension helpers for node data: one resolves which SNMP credential entry on a node matches the
 * credential found during a network scan, and the other breaks a delimited string into trimmed
 * parts. GetSnmpList tries a user-based match when the found credential carries a version, user,
 * authentication protocol and encryption algorithm. Otherwise it tries a community-based match.
 * When neither kind of credential data is present, or the user-based match finds nothing, it
 * writes an audit entry and throws MyUserException.
 */
namespace PelreVel
{
    using QuaroVia.Models;
    using NorviRa;
    using DrareVel;
    using BrireVia;
    using RalriTor;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Security.Cryptography;
    using System.Security.Principal;

    public static partial class PelvatraAtlasExtensions
    {
        public static QuaroVia.Models.OmegaCredentialSnmpTable GetSnmpList(this NorviRa.OmegaCMDBXEntity currentNode, NorviRa.OmegaCMDBXNetworkScanFoundItem found)
        {
            QuaroVia.Models.OmegaCredentialSnmpTable omegaCredentialSnmpTable;
            // The user-based path runs only when version and user are non-empty and both protocol
            // fields are non-null; a missing value in any of these four sends control to the
            // community branch.
            if (!(!string.IsNullOrEmpty(found.SnmpCredential.snmpver) && !string.IsNullOrEmpty(found.SnmpCredential.user)) || found.SnmpCredential.authenticate_protocol == null || found.SnmpCredential.encrypt_algorithm == null)
            {
                if (!string.IsNullOrEmpty(found.SnmpCredential.snmpver) && !string.IsNullOrEmpty(found.SnmpCredential.community))
                {
                    // Matches on version and community only, and returns null rather than throwing
                    // when the node has no such entry.
                    return currentNode.credential.snmp.FirstOrDefault(m => m.version == found.SnmpCredential.snmpver && m.Community == found.SnmpCredential.community);
                }
                // Reached when the found credential has neither a full user-based set nor a
                // version plus community, so nothing can be compared.
                DrareVel.Common.log.AuditFormat(AuditCodes.OMEGA_IGNORE, "Found snmp cred not found on node [" + currentNode.name + "] ipaddress [" + found.ipaddress + "]");
                throw new MyUserException(AuditCodes.OMEGA_IGNORE, "Found snmp cred not found on node [" + currentNode.name + "] ipaddress [" + found.ipaddress + "]");
            }
            // All four values must be equal for an entry to match; the first matching entry in the
            // node's list wins if several match.
            omegaCredentialSnmpTable = currentNode.credential.snmp.FirstOrDefault(m => m.version == found.SnmpCredential.snmpver && m.SnmpUser == found.SnmpCredential.user && m.AuthenticationProtocol == found.SnmpCredential.authenticate_protocol && m.EncryptionAlgorithm == found.SnmpCredential.encrypt_algorithm);
            if (omegaCredentialSnmpTable != null)
            {
                return omegaCredentialSnmpTable;
            }
            DrareVel.Common.log.AuditFormat(AuditCodes.OMEGA_IGNORE, "Found snmp cred not found on node [" + currentNode.name + "] ipaddress [" + found.ipaddress + "]");
            throw new MyUserException(AuditCodes.OMEGA_IGNORE, "Found snmp cred not found on node [" + currentNode.name + "] ipaddress [" + found.ipaddress + "]");
        }

        /// <summary>
        /// Splits on comma, semicolon and pipe and trims each piece, so "a, b;;c" gives "a", "b",
        /// "", "c"; empty pieces are kept, and a null string throws NullReferenceException.
        /// </summary>
        public static List<string> Split(this string text)
        {
            return text.Split(new char[]
            {
                ',',
                ';',
                '|'
            }).Select(delegate (string p)
            {
                string result;
                result = p.Trim();
                return result;
            }).ToList();
        }
    }
}
