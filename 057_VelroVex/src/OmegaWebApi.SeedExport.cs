/*
 * Seeds thirteen rule table types and exports the stored rules of the same thirteen types to JSON
 * files, one file per type. SeedDatabase passes each table type, a key string and the fresh flag
 * to SeedOneTable in a fixed order. ExportRules reads each type from the one rule set, sorts it by
 * name and writes it as indented JSON into the given folder, replacing any file of the same name.
 */
using BrireVia;
using RalriTor;
using GarroLia;
using TellaVo;
using GarraTo;
using SynoRa;
using SynoRa.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;

namespace VelroVex
{
    public partial class OmegaWebApi : DrareVel.MyMarshalByRefObject, TellaVo.OmegaWebApiInterface
    {
        #region logger
        /// <summary>
        /// The logger is named after the declaring class, which is found through reflection when
        /// the type is initialized.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        /// <summary>
        /// The thirteen calls run in this order, and nothing here catches errors, so a failure in
        /// one call stops the ones after it. bFresh is passed to every call unchanged.
        /// </summary>
        public void SeedDatabase(bool bFresh)
        {
            // ExportRules writes these same key names in lowercase; for example, key
            // "DeviceMagicPort" appears there as devicemagicport.json.
            SeedOneTable<OmegaSDKRulePSTable>("PS", bFresh);
            SeedOneTable<OmegaSDKRuleDeviceMagicPortTable>("DeviceMagicPort", bFresh);
            SeedOneTable<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>("CISCORemoteAccessVPNActivity", bFresh);
            SeedOneTable<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable>("CISCORemoteAccessVPNGlobalStatistics", bFresh);
            SeedOneTable<OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable>("CISCORemoteAccessVPNLogonFailure", bFresh);
            SeedOneTable<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable>("CISCOVPNTunnelGlobalStatistics", bFresh);
            SeedOneTable<OmegaSDKRuleCISCOVPNTunnelPeerLostTable>("CISCOVPNTunnelPeerLost", bFresh);
            SeedOneTable<OmegaSDKRuleCISCOVPNTunnelActivityTable>("CISCOVPNTunnelActivity", bFresh);
            SeedOneTable<OmegaSDKRuleGenericVPNTable>("GenericVPN", bFresh);
            SeedOneTable<OmegaSDKRuleSNMPTable>("SNMP", bFresh);
            SeedOneTable<OmegaSDKRuleSNMPTrapTable>("SNMPTrap", bFresh);
            SeedOneTable<OmegaSDKRuleDeviceConfigurationTable>("DeviceConfiguration", bFresh);
            SeedOneTable<OmegaSDKRuleLINKConnectivityTable>("LINKConnectivity", bFresh);

        }

        public void ExportRules(string folder)
        {
            // CreateDirectory also creates any missing parent folders, so a nested path works on
            // the first run.
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // This context is opened without an audit user; the method only reads from it.
            using (var db = GarraTo.PelvatraOmegaforSNMP_COPIA.GetDbContext())
            {
                // OfType narrows the single rule set to one rule type, and ordering by name keeps
                // each file's row order the same between exports of unchanged data.
                var psOmega = db.omegasdkrules.OfType<OmegaSDKRulePSTable>().OrderBy(a => a.name).ToList();
                // The path is joined with a backslash, so it forms a Windows path. ToLower makes
                // every file name lowercase, so "GenericVPN.json" becomes genericvpn.json.
                // Ignoring reference loops skips properties that point back to an object already
                // being written instead of throwing. A type with no rules still gets a file
                // holding an empty array.
                System.IO.File.WriteAllText(folder + @"\" + "ps.json".ToLower(), JToken.FromObject(psOmega, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var DeviceMagicPortOmega = db.omegasdkrules.OfType<OmegaSDKRuleDeviceMagicPortTable>().OrderBy(a => a.name).ToList();
                System.IO.File.WriteAllText(folder + @"\" + "DeviceMagicPort.json".ToLower(), JToken.FromObject(DeviceMagicPortOmega, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var CISCORemoteAccessVPNActivityOmega = db.omegasdkrules.OfType<OmegaSDKRuleCISCORemoteAccessVPNActivityTable>().OrderBy(a => a.name).ToList();
                System.IO.File.WriteAllText(folder + @"\" + "CISCORemoteAccessVPNActivity.json".ToLower(), JToken.FromObject(CISCORemoteAccessVPNActivityOmega, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var CISCORemoteAccessVPNGlobalStatisticsOmega = db.omegasdkrules.OfType<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable>().OrderBy(a => a.name).ToList();
                System.IO.File.WriteAllText(folder + @"\" + "CISCORemoteAccessVPNGlobalStatistics.json".ToLower(), JToken.FromObject(CISCORemoteAccessVPNGlobalStatisticsOmega, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var CISCORemoteAccessVPNLogonFailureOmega = db.omegasdkrules.OfType<OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable>().OrderBy(a => a.name).ToList();
                System.IO.File.WriteAllText(folder + @"\" + "CISCORemoteAccessVPNLogonFailure.json".ToLower(), JToken.FromObject(CISCORemoteAccessVPNLogonFailureOmega, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var CISCOVPNTunnelGlobalStatisticsOmega = db.omegasdkrules.OfType<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable>().OrderBy(a => a.name).ToList();
                System.IO.File.WriteAllText(folder + @"\" + "CISCOVPNTunnelGlobalStatistics.json".ToLower(), JToken.FromObject(CISCOVPNTunnelGlobalStatisticsOmega, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var CISCOVPNTunnelPeerLostOmega = db.omegasdkrules.OfType<OmegaSDKRuleCISCOVPNTunnelPeerLostTable>().OrderBy(a => a.name).ToList();
                System.IO.File.WriteAllText(folder + @"\" + "CISCOVPNTunnelPeerLost.json".ToLower(), JToken.FromObject(CISCOVPNTunnelPeerLostOmega, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var CISCOVPNTunnelActivityOmega = db.omegasdkrules.OfType<OmegaSDKRuleCISCOVPNTunnelActivityTable>().OrderBy(a => a.name).ToList();
                System.IO.File.WriteAllText(folder + @"\" + "CISCOVPNTunnelActivity.json".ToLower(), JToken.FromObject(CISCOVPNTunnelActivityOmega, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var GenericVPNOmega = db.omegasdkrules.OfType<OmegaSDKRuleGenericVPNTable>().OrderBy(a => a.name).ToList();
                System.IO.File.WriteAllText(folder + @"\" + "GenericVPN.json".ToLower(), JToken.FromObject(GenericVPNOmega, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var SNMPOmega = db.omegasdkrules.OfType<OmegaSDKRuleSNMPTable>().OrderBy(a => a.name).ToList();
                System.IO.File.WriteAllText(folder + @"\" + "SNMP.json".ToLower(), JToken.FromObject(SNMPOmega, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var SNMPTrapOmega = db.omegasdkrules.OfType<OmegaSDKRuleSNMPTrapTable>().OrderBy(a => a.name).ToList();
                System.IO.File.WriteAllText(folder + @"\" + "SNMPTrap.json".ToLower(), JToken.FromObject(SNMPTrapOmega, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var DeviceConfigurationOmega = db.omegasdkrules.OfType<OmegaSDKRuleDeviceConfigurationTable>().OrderBy(a => a.name).ToList();
                System.IO.File.WriteAllText(folder + @"\" + "DeviceConfiguration.json".ToLower(), JToken.FromObject(DeviceConfigurationOmega, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                var LINKConnectivityOmega = db.omegasdkrules.OfType<OmegaSDKRuleLINKConnectivityTable>().OrderBy(a => a.name).ToList();
                // This is the last of thirteen query-and-write pairs. A new rule type needs its
                // own pair here and a matching SeedOneTable call.
                System.IO.File.WriteAllText(folder + @"\" + "LINKConnectivity.json".ToLower(), JToken.FromObject(LINKConnectivityOmega, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

            }

        }

    }

}
