using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Lifetime;
using log4net;
using RalriTor.Helper;
using RalriTor;
using GarroLia;
using DrareVel;
using BrireVia;
using GarraTo;
using SynoRa;
using SynoRa.Models;
using PelriMex;
using PelriMex.SDK_Helper;
using TellaVo;

namespace VelroVex
{
    public partial class OmegaWebApi
    {
        public bool ImportATRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> usedRuleNames, List<Guid> excludeUuids, List<string> explictObjects, List<string> implicitObjects, string suffix)
        {
            Guid atSnmp = new Guid("4fe58338-e81d-4002-93a5-bd3c2e90198a");
            Guid folderSnmp = new Guid("2BBB6F34-6385-4FAF-B5D8-F5065674E951");
            Guid atTrap = new Guid("f3de33d0-a219-4c99-88f7-5ba56ea2542c");
            Guid folderGeneric = new Guid("EDF41705-5A0A-43FF-9691-57BB1AB00FB1");
            Guid atDeviceConfiguration = new Guid("0dc0685a-104a-422d-9262-ffa1697ef1e7");
            Guid folderDeviceService = new Guid("F233CE2E-A6E7-4003-B525-BA2F9E97A813");
            Guid atMagicPort = new Guid("7f31daef-14ce-422f-8974-124229d4d71b");
            Guid folderMagicPort = new Guid("1FA00FE5-7DA5-4A64-A9EC-91444C3C995A");
            Guid atVpnCheckpoint = new Guid("f4d77da0-c30f-4d3f-8503-96c5d899c54e");
            Guid atVpnFortinet = new Guid("e5aee1de-d225-454f-bac3-5bcc627abda9");
            Guid atVpnJuniper = new Guid("95122417-e976-409d-8a5f-c868a2d43fa5");
            Guid atVpnSonicwall = new Guid("744fb1de-356c-4842-a0c2-8f7a535fc833");
            Guid atVpnZyxel = new Guid("932ddf12-ff43-4cf9-8f56-76594bf1ab18");
            Guid folderVpn = new Guid("BA18525C-9094-4971-AF9F-04A5AB7454B4");
            Guid atRemoteAccessVpnUser = new Guid("ae1db90f-b9c0-43cb-9d38-05ea3719abe2");
            Guid folderRemoteAccessVpnUser = new Guid("5782F325-FA01-481D-B679-9209A2D6A478");
            Guid atRemoteAccessVpnGlobal = new Guid("f537fe60-de2b-4aeb-b71c-3fed201865f4");
            Guid folderRemoteAccessVpnGlobal = new Guid("2799A0F0-AE9A-45B2-B0BB-66848E8A2B93");
            Guid atRemoteAccessLogonFailure = new Guid("91e8c777-3b8f-4b4d-a04d-9980fd9a7d36");
            Guid folderRemoteAccessLogonFailure = new Guid("AF7163BB-FEB8-4DCD-870D-86E7829A07A0");
            Guid atVpnTunnel = new Guid("f0f6b0c5-20aa-464d-9c83-1931309992d1");
            Guid folderVpnTunnel = new Guid("5ACB0FB2-D43B-4657-9CF8-47E143F6F071");
            Guid atVpnTunnelGlobal = new Guid("cbacd1c3-e9af-4010-a5e5-5c2b990dc40a");
            Guid folderVpnTunnelGlobal = new Guid("76CE7FB9-58EA-48EB-BC47-DAAF9DE31679");
            Guid atVpnTunnelPeerLost = new Guid("131848eb-475d-40f7-9287-3fa93e99b35e");
            Guid folderVpnTunnelPeerLost = new Guid("D048E10D-D5DB-40DC-B863-E2783505D16D");
            Guid atDown = new Guid("359f6592-9566-4a47-86cc-6fb2c344587f");
            Guid atSlaCheck = new Guid("61b982d8-6049-4f6f-a983-0855d911597a");
            Guid ignoredType1 = new Guid("a8323e2b-f21a-419f-bd6d-5d434813135d");
            Guid ignoredType2 = new Guid("38cacf05-a98a-4fd8-b039-03e852530f88");
            Guid ignoredType3 = new Guid("0043cf8d-0c82-469a-9dbc-ed4ee19303b2");
            Guid ignoredType4 = new Guid("4bdf83a9-6b18-46bc-b9fd-16920d5688b1");
            Guid ignoredType5 = new Guid("7e4ef555-d75c-4c35-a199-70464ce08623");
            Guid ignoredType6 = new Guid("27787e9b-dbbb-40e4-8037-c0fbc8646fc7");
            Guid atPacketShaper = new Guid("9555e9d5-8deb-480a-80c1-fb44b9bc10b3");
            Guid folderPacketShaper = new Guid("d1aa7366-4fa1-4bd3-b25e-443d9571049a");
            Guid ignoredType7 = new Guid("b6ff55fd-d2a9-4f71-9db3-ef96a2e1b671");

            ImportBKUSummary bku = new ImportBKUSummary();

            try
            {
                log.InfoFormat("Reading Pelvatra for SNMP Rules...");
                int total = 0;

                using (SynoRaContext context = GarraTo.PelvatraOmegaforSNMP_COPIA.GetDbContext(null))
                {
                    context.omegasdkrules.Select(m => m.name).ToList().ForEach(m => { bku.definedRules[m.ToUpper()] = m; });

                    Guid[] ignore_types = {
            atDown,
            atSlaCheck,
            ignoredType1,
            ignoredType2,
            ignoredType3,
            ignoredType4,
            ignoredType3,
            ignoredType4,
            ignoredType5,
            ignoredType6,
            ignoredType7
          };

                    Dictionary<Guid, string> dictOldFolders = new Dictionary<Guid, string>();
                    foreach (var rsc in RSCache.ReadXml(xmlPath, suffix, "NAME", bku.dictOld2NewRules))
                    {
                        string name = rsc.dictCol2Val["NAME"];
                        string orgname = name;

                        bool? doImport = explictObjects?.Any(m => string.Compare(m, name, true) == 0);
                        var listImp = implicitObjects?.Any(m => string.Compare(m, name, true) == 0) ?? false;
                        if (listImp)
                        {
                            doImport = true;
                        }

                        if (doImport == false)
                        {
                            bku.excluded++;
                            log.InfoFormat("IGNORED - {0}", name);
                            continue;
                        }
                        else if ((doImport != true) && (excludeUuids?.IndexOf(rsc.uuid) >= 0 && usedRuleNames != null && !usedRuleNames.Any(m => string.Compare(m, orgname, true) == 0)))
                        {
                            bku.excluded++;
                            log.InfoFormat("EXCLUDED - {0}", name);
                            continue;
                        }

                        Guid? omegaFolderUuid = Guid.Empty;

                        Guid ruleType = Guid.Parse(TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_TYPE"));
                        if (ignore_types.Any(m => m == ruleType))
                        {
                            if (ruleType == atDown)
                            {
                                bku.down.Add(name);
                            }
                            else if (ruleType == atSlaCheck)
                            {
                                bku.sla.Add(name);
                            }
                            else
                            {
                                bku.skipped++;
                                log.WarnFormat("SKIPPED - {0} (Migration Not Supported)", name);
                            }

                            continue;
                        }

                        if ((ruleType == atVpnCheckpoint) ||
                          (ruleType == atVpnFortinet) ||
                          (ruleType == atVpnJuniper) ||
                          (ruleType == atVpnSonicwall) ||
                          (ruleType == atVpnZyxel))
                        {
                            if (name.StartsWith("CHECKPOINT_VPN_"))
                            {
                                name = "VPN_CHECKPOINT_" + name.Substring("CHECKPOINT_VPN_".Length);
                            }
                            else if (name.StartsWith("FORTINET_VPN_"))
                            {
                                name = "VPN_FORTINET_" + name.Substring("FORTINET_VPN_".Length);
                            }
                            else if (name.StartsWith("JUNIPER_VPN_"))
                            {
                                name = "VPN_JUNIPER" + name.Substring("JUNIPER_VPN_".Length);
                            }
                            else if (name.StartsWith("SONICWALL_VPN_"))
                            {
                                name = "VPN_SONICWALL_" + name.Substring("SONICWALL_VPN_".Length);
                            }
                            else if (name.StartsWith("ZYXEL_VPN_"))
                            {
                                name = "VPN_ZYXEL_" + name.Substring("ZYXEL_VPN_".Length);
                            }
                        }

                        OmegaSDKRuleTable existingRule = context.GetRuleByName(name);

                        if ((existingRule != null) && (!bOverwrite || listImp))
                        {
                            bku.skipped++;
                            log.InfoFormat("SKIPPED - {0} (Existing)", name);

                            continue;
                        }

                        bool bNew = existingRule == null;
                        if (bNew)
                        {
                            if (ruleType == atSnmp)
                            {
                                existingRule = new OmegaSDKRuleSNMPTable()
                                {
                                    uuid = Guid.NewGuid(),
                                    name = name
                                };

                                omegaFolderUuid = folderSnmp;
                            }
                            else if (ruleType == atTrap)
                            {
                                existingRule = new OmegaSDKRuleSNMPTrapTable()
                                {
                                    uuid = Guid.NewGuid(),
                                    name = name
                                };

                                omegaFolderUuid = folderGeneric;
                            }
                            else if (ruleType == atDeviceConfiguration)
                            {
                                existingRule = new OmegaSDKRuleDeviceConfigurationTable()
                                {
                                    uuid = Guid.NewGuid(),
                                    name = name
                                };

                                omegaFolderUuid = folderDeviceService;
                            }
                            else if (ruleType == atMagicPort)
                            {
                                existingRule = new OmegaSDKRuleDeviceMagicPortTable()
                                {
                                    uuid = Guid.NewGuid(),
                                    name = name
                                };

                                omegaFolderUuid = folderMagicPort;
                            }
                            else if ((ruleType == atVpnCheckpoint) ||
                                       (ruleType == atVpnFortinet) ||
                                       (ruleType == atVpnJuniper) ||
                                       (ruleType == atVpnSonicwall) ||
                                       (ruleType == atVpnZyxel))
                            {
                                existingRule = new OmegaSDKRuleGenericVPNTable()
                                {
                                    uuid = Guid.NewGuid(),
                                    name = name
                                };

                                omegaFolderUuid = folderVpn;
                            }
                            else if (ruleType == atRemoteAccessVpnUser)
                            {
                                existingRule = new OmegaSDKRuleCISCORemoteAccessVPNActivityTable()
                                {
                                    uuid = Guid.NewGuid(),
                                    name = name
                                };

                                omegaFolderUuid = folderRemoteAccessVpnUser;
                            }
                            else if (ruleType == atRemoteAccessVpnGlobal)
                            {
                                existingRule = new OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable()
                                {
                                    uuid = Guid.NewGuid(),
                                    name = name
                                };

                                omegaFolderUuid = folderRemoteAccessVpnGlobal;
                            }
                            else if (ruleType == atRemoteAccessLogonFailure)
                            {
                                existingRule = new OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable()
                                {
                                    uuid = Guid.NewGuid(),
                                    name = name
                                };

                                omegaFolderUuid = folderRemoteAccessLogonFailure;
                            }
                            else if (ruleType == atVpnTunnel)
                            {
                                existingRule = new OmegaSDKRuleCISCOVPNTunnelActivityTable()
                                {
                                    uuid = Guid.NewGuid(),
                                    name = name
                                };

                                omegaFolderUuid = folderVpnTunnel;
                            }
                            else if (ruleType == atVpnTunnelGlobal)
                            {
                                existingRule = new OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable()
                                {
                                    uuid = Guid.NewGuid(),
                                    name = name
                                };

                                omegaFolderUuid = folderVpnTunnelGlobal;
                            }
                            else if (ruleType == atVpnTunnelPeerLost)
                            {
                                existingRule = new OmegaSDKRuleCISCOVPNTunnelPeerLostTable()
                                {
                                    uuid = Guid.NewGuid(),
                                    name = name
                                };

                                omegaFolderUuid = folderVpnTunnelPeerLost;
                            }
                            else if (ruleType == atPacketShaper)
                            {
                                existingRule = new OmegaSDKRulePSTable()
                                {
                                    uuid = Guid.NewGuid(),
                                    name = name
                                };

                                omegaFolderUuid = folderPacketShaper;
                            }
                            else
                            {
                                log.ErrorFormat("Unknown Pelvatra for SNMP Rule Type ({0})", ruleType);
                                continue;
                            }
                        }
                        else
                        {
                            if (ruleType == atSnmp)
                            {
                                if (!(existingRule is OmegaSDKRuleSNMPTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                    continue;
                                }

                                omegaFolderUuid = folderSnmp;
                            }
                            else if (ruleType == atTrap)
                            {
                                if (!(existingRule is OmegaSDKRuleSNMPTrapTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                    continue;
                                }

                                omegaFolderUuid = folderGeneric;
                            }
                            else if (ruleType == atDeviceConfiguration)
                            {
                                if (!(existingRule is OmegaSDKRuleDeviceConfigurationTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                    continue;
                                }

                                omegaFolderUuid = folderDeviceService;
                            }
                            else if (ruleType == atMagicPort)
                            {
                                if (!(existingRule is OmegaSDKRuleDeviceMagicPortTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                    continue;
                                }

                                omegaFolderUuid = folderMagicPort;
                            }
                            else if ((ruleType == atVpnCheckpoint) ||
                                       (ruleType == atVpnFortinet) ||
                                       (ruleType == atVpnJuniper) ||
                                       (ruleType == atVpnSonicwall) ||
                                       (ruleType == atVpnZyxel))
                            {
                                if (!(existingRule is OmegaSDKRuleGenericVPNTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                    continue;
                                }

                                omegaFolderUuid = folderVpn;
                            }
                            else if (ruleType == atRemoteAccessVpnUser)
                            {
                                if (!(existingRule is OmegaSDKRuleCISCORemoteAccessVPNActivityTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                    continue;
                                }

                                omegaFolderUuid = folderRemoteAccessVpnUser;
                            }
                            else if (ruleType == atRemoteAccessVpnGlobal)
                            {
                                if (!(existingRule is OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                    continue;
                                }

                                omegaFolderUuid = folderRemoteAccessVpnGlobal;
                            }
                            else if (ruleType == atRemoteAccessLogonFailure)
                            {
                                if (!(existingRule is OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                    continue;
                                }

                                omegaFolderUuid = folderRemoteAccessLogonFailure;
                            }
                            else if (ruleType == atVpnTunnel)
                            {
                                if (!(existingRule is OmegaSDKRuleCISCOVPNTunnelActivityTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                    continue;
                                }

                                omegaFolderUuid = folderVpnTunnel;
                            }
                            else if (ruleType == atVpnTunnelGlobal)
                            {
                                if (!(existingRule is OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                    continue;
                                }

                                omegaFolderUuid = folderVpnTunnelGlobal;
                            }
                            else if (ruleType == atVpnTunnelPeerLost)
                            {
                                if (!(existingRule is OmegaSDKRuleCISCOVPNTunnelPeerLostTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                    continue;
                                }

                                omegaFolderUuid = folderVpnTunnelPeerLost;
                            }
                            else if (ruleType == atPacketShaper)
                            {
                                if (!(existingRule is OmegaSDKRulePSTable))
                                {
                                    log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                                    continue;
                                }

                                omegaFolderUuid = folderPacketShaper;
                            }
                            else
                            {
                                log.ErrorFormat("Unknown Pelvatra for SNMP Rule Type ({0})", ruleType);
                                continue;
                            }
                        }

                        rsc.FillRuleBaseInfo(existingRule, (Guid)omegaFolderUuid);

                        try
                        {
                            if (ruleType == atSnmp)
                            {
                                var snmp = existingRule as OmegaSDKRuleSNMPTable;
                                string rule_def_2 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_2");
                                if (!string.IsNullOrEmpty(rule_def_2))
                                {
                                    var parms_1 = System.Array.ConvertAll<string, string>(rule_def_2.Split('\t'), p => p.Trim()).ToArray();
                                    snmp.mib = TellaVo.DictEx.GetStringValue(parms_1, 7);

                                    if (TellaVo.DictEx.GetIntValue(parms_1, 0) == 1)
                                    {
                                        // Walk
                                        List<string> joids = (TellaVo.DictEx.GetStringValue(parms_1, 3) ?? string.Empty).Split('.').ToList();
                                        snmp.oid = "$TableOID$." + joids.Last();
                                        joids.RemoveAt(joids.Count - 1);
                                        snmp.table_oid = string.Join(".", joids);
                                        snmp.continue_checking = (TellaVo.DictEx.GetIntValue(parms_1, 6) ?? 0) > 0;
                                    }
                                }

                                string rule_def_1 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_1")?.TrimEnd('\r', '\n');
                                if (!string.IsNullOrEmpty(rule_def_1))
                                {
                                    string[] lines = rule_def_1.ParseStringByNewLine(true, true);
                                    if (lines.Length > 0)
                                    {
                                        if (lines.Length == 1)
                                        {
                                            snmp.rule_option = (int)OMEGA_SNMP_RULE_OPTION.SIMPLE;
                                            var parms_2 = System.Array.ConvertAll<string, string>(lines[0].Split('\t'), p => p.Trim()).ToArray();

                                            string oid = TellaVo.DictEx.GetStringValue(parms_2, 0);
                                            if (string.IsNullOrEmpty(snmp.table_oid))
                                            {
                                                snmp.oid = oid;
                                            }
                                            else
                                            {
                                                if (oid == "$ENUMERATE")
                                                {
                                                    // Skip to let the global ruleset handle that
                                                }
                                                else
                                                {
                                                    oid = oid.Replace("$INDEX", "$Index$");

                                                    if (oid.StartsWith(snmp.table_oid + "."))
                                                    {
                                                        oid = "$TableOID$" + oid.Substring(snmp.table_oid.Length);
                                                        if (oid.EndsWith(".$Index$"))
                                                        {
                                                            oid = oid.Substring(0, oid.Length - ".$Index$".Length);
                                                        }
                                                    }

                                                    snmp.oid = oid;
                                                }
                                            }

                                            bool isDelta = false;
                                            switch (TellaVo.DictEx.GetIntValue(parms_2, 1))
                                            {
                                                case AT_SNMP_RULE_TYPE.DELTA: snmp.oid_type = (int)OMEGA_SNMP_DATA_TYPE.INT32; isDelta = true; break;
                                                case AT_SNMP_RULE_TYPE.STRING: snmp.oid_type = (int)OMEGA_SNMP_DATA_TYPE.STRING; break;
                                                case AT_SNMP_RULE_TYPE.OBJECT_ID: snmp.oid_type = (int)OMEGA_SNMP_DATA_TYPE.OBJECT_ID; break;
                                                case AT_SNMP_RULE_TYPE.IPADDRESS: snmp.oid_type = (int)OMEGA_SNMP_DATA_TYPE.IP_ADDRESS; break;
                                                case AT_SNMP_RULE_TYPE.DELTA_100: snmp.oid_type = (int)OMEGA_SNMP_DATA_TYPE.INT64; isDelta = true; break;
                                                case AT_SNMP_RULE_TYPE.DELTA_64: snmp.oid_type = (int)OMEGA_SNMP_DATA_TYPE.UINT64; isDelta = true; break;
                                                case AT_SNMP_RULE_TYPE.READ_TIME_TICKS: snmp.oid_type = (int)OMEGA_SNMP_DATA_TYPE.TIMETICKS; isDelta = true; break;
                                                case AT_SNMP_RULE_TYPE.MACADDRESS: snmp.oid_type = (int)OMEGA_SNMP_DATA_TYPE.MAC_ADDRESS; break;
                                                default: snmp.oid_type = (int)OMEGA_SNMP_DATA_TYPE.TEXT; break;
                                            }

                                            snmp.object_name = TellaVo.DictEx.GetStringValue(parms_2, 7);

                                            if (isDelta)
                                            {
                                                snmp.calculation = TellaVo.DictEx.GetIntValue(parms_2, 2) ?? 0;
                                                snmp.delta_interval = TellaVo.DictEx.GetIntValue(parms_2, 3);
                                                snmp.fina = (TellaVo.DictEx.GetIntValue(parms_2, 4) ?? 0) > 0;

                                                // Save cases
                                                if ((TellaVo.DictEx.GetIntValue(parms_2, 18) ?? 0) > 0)
                                                {
                                                    snmp.save_prd_only = true;
                                                }
                                                else if (TellaVo.DictEx.GetIntValue(parms_2, 9) is int logicType)
                                                {
                                                    switch (logicType)
                                                    {
                                                        case 0:
                                                            {
                                                                if ((TellaVo.DictEx.GetIntValue(parms_2, 10) ?? 0) > 0)
                                                                {
                                                                    // Between
                                                                    snmp.compare = (int)OMEGA_RULE_COMPARE.BETWEEN;
                                                                    snmp.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 12);
                                                                }
                                                            }
                                                            break;

                                                        case 1:
                                                        case 2:
                                                            {
                                                                if ((TellaVo.DictEx.GetIntValue(parms_2, 10) ?? 0) > 0)
                                                                {
                                                                    // Parse Range
                                                                    snmp.compare = (int)OMEGA_RULE_COMPARE.RANGE;
                                                                    snmp.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 11);
                                                                    snmp.value_2 = TellaVo.DictEx.GetIntValue(parms_2, 12);
                                                                }
                                                                else
                                                                {
                                                                    // Fluctuation
                                                                    snmp.compare = (int)OMEGA_RULE_COMPARE.FLUCTUATION;
                                                                    snmp.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 11);
                                                                }
                                                            }
                                                            break;

                                                        case 5:     // Equal
                                                            snmp.compare = (int)OMEGA_RULE_COMPARE.EQUAL;
                                                            snmp.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 11);
                                                            break;

                                                        case 6:     // NotEqual
                                                            snmp.compare = (int)OMEGA_RULE_COMPARE.NOT_EQUAL;
                                                            snmp.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 11);
                                                            break;
                                                    };
                                                }
                                            }
                                            else
                                            {
                                                // Text
                                                snmp.text_compare = (TellaVo.DictEx.GetIntValue(parms_2, 13) ?? 0) == 1 ? 1 : 0;
                                                snmp.text_value = TellaVo.DictEx.GetStringValue(parms_2, 14);
                                            }
                                        }
                                        else
                                        {
                                            snmp.rule_option = (int)OMEGA_SNMP_RULE_OPTION.COMBINED;

                                            if (snmp.omegasdkruleoneobjects == null)
                                            {
                                                snmp.omegasdkruleoneobjects = new List<OmegaSDKRuleOneObjectTable>();
                                            }
                                            else
                                            {
                                                foreach (OmegaSDKRuleOneObjectTable r in snmp.omegasdkruleoneobjects.ToList())
                                                {
                                                    context.Entry(r).State = System.Data.Entity.EntityState.Deleted;
                                                }
                                            }

                                            snmp.subrule_logic = (int)OMEGA_SNMP_RULE_SUB_LOGIC.AND;
                                            int rank = 1;
                                            foreach (var l in lines)
                                            {
                                                if (l.ToUpper() == "OR")
                                                {
                                                    snmp.subrule_logic = (int)OMEGA_SNMP_RULE_SUB_LOGIC.OR;
                                                    continue;
                                                }

                                                var parms_2 = System.Array.ConvertAll<string, string>(l.Split('\t'), p => p.Trim()).ToArray();

                                                if (parms_2.Length >= 20)
                                                {
                                                    OmegaSDKRuleOneObjectTable one_obj = new OmegaSDKRuleOneObjectTable()
                                                    {
                                                        uuid = Guid.NewGuid(),
                                                        mother_uuid = snmp.uuid,
                                                        rank = rank++
                                                    };

                                                    snmp.omegasdkruleoneobjects.Add(one_obj);
                                                    bool isDelta = false;

                                                    if ((TellaVo.DictEx.GetIntValue(parms_2, 5) ?? 0) > 0)
                                                    {
                                                        // Calculation Mode
                                                        one_obj.subrule_type = 1;
                                                        one_obj.formula = TellaVo.DictEx.GetStringValue(parms_2, 6)?.Replace("$VAR_", "");
                                                        one_obj.var_name = TellaVo.DictEx.GetStringValue(parms_2, 7);
                                                        one_obj.object_name = TellaVo.DictEx.GetStringValue(parms_2, 8);
                                                        isDelta = true;
                                                    }
                                                    else
                                                    {
                                                        string oid = TellaVo.DictEx.GetStringValue(parms_2, 0);
                                                        if (string.IsNullOrEmpty(oid))
                                                        {
                                                            one_obj.oid = oid;
                                                        }
                                                        else if (string.IsNullOrEmpty(snmp.table_oid))
                                                        {
                                                            one_obj.oid = oid;
                                                        }
                                                        else
                                                        {
                                                            if (oid == "$ENUMERATE")
                                                            {
                                                                one_obj.oid = snmp.oid;
                                                            }
                                                            else
                                                            {
                                                                oid = oid.Replace("$INDEX", "$Index$");

                                                                if (oid.StartsWith(snmp.table_oid + "."))
                                                                {
                                                                    oid = "$TableOID$" + oid.Substring(snmp.table_oid.Length);
                                                                    if (oid.EndsWith(".$Index$"))
                                                                    {
                                                                        oid = oid.Substring(0, oid.Length - ".$Index$".Length);
                                                                    }
                                                                }

                                                                one_obj.oid = oid;
                                                            }
                                                        }

                                                        switch (TellaVo.DictEx.GetIntValue(parms_2, 1))
                                                        {
                                                            case AT_SNMP_RULE_TYPE.DELTA: one_obj.oid_type = (int)OMEGA_SNMP_DATA_TYPE.INT32; isDelta = true; break;
                                                            case AT_SNMP_RULE_TYPE.STRING: one_obj.oid_type = (int)OMEGA_SNMP_DATA_TYPE.STRING; break;
                                                            case AT_SNMP_RULE_TYPE.OBJECT_ID: one_obj.oid_type = (int)OMEGA_SNMP_DATA_TYPE.OBJECT_ID; break;
                                                            case AT_SNMP_RULE_TYPE.IPADDRESS: one_obj.oid_type = (int)OMEGA_SNMP_DATA_TYPE.IP_ADDRESS; break;
                                                            case AT_SNMP_RULE_TYPE.DELTA_100: one_obj.oid_type = (int)OMEGA_SNMP_DATA_TYPE.INT64; isDelta = true; break;
                                                            case AT_SNMP_RULE_TYPE.DELTA_64: one_obj.oid_type = (int)OMEGA_SNMP_DATA_TYPE.UINT64; isDelta = true; break;
                                                            case AT_SNMP_RULE_TYPE.READ_TIME_TICKS: one_obj.oid_type = (int)OMEGA_SNMP_DATA_TYPE.TIMETICKS; isDelta = true; break;
                                                            case AT_SNMP_RULE_TYPE.MACADDRESS: one_obj.oid_type = (int)OMEGA_SNMP_DATA_TYPE.MAC_ADDRESS; break;
                                                            default: one_obj.oid_type = (int)OMEGA_SNMP_DATA_TYPE.TEXT; break;
                                                        }
                                                    }

                                                    one_obj.object_name = TellaVo.DictEx.GetStringValue(parms_2, 7);
                                                    string var_name = TellaVo.DictEx.GetStringValue(parms_2, 8);
                                                    if (var_name?.StartsWith("$VAR_") == true)
                                                    {
                                                        one_obj.object_name += "@" + var_name.Substring("$VAR_".Length);
                                                    }

                                                    if ((TellaVo.DictEx.GetIntValue(parms_2, 17) ?? 0) > 0)
                                                    {
                                                        // Hide
                                                        one_obj.var_name = TellaVo.DictEx.GetStringValue(parms_2, 7);
                                                    }
                                                    else
                                                    {
                                                        if (isDelta)
                                                        {
                                                            // Save Cases
                                                            if ((TellaVo.DictEx.GetIntValue(parms_2, 18) ?? 0) > 0)
                                                            {
                                                                snmp.save_prd_only = true;
                                                            }

                                                            one_obj.calculation = TellaVo.DictEx.GetIntValue(parms_2, 2) ?? 0;
                                                            one_obj.delta_interval = TellaVo.DictEx.GetIntValue(parms_2, 3);
                                                            snmp.fina = (TellaVo.DictEx.GetIntValue(parms_2, 4) ?? 0) > 0;

                                                            if (TellaVo.DictEx.GetIntValue(parms_2, 9) is int logicType)
                                                            {
                                                                switch (logicType)
                                                                {
                                                                    case 0:
                                                                        {
                                                                            if ((TellaVo.DictEx.GetIntValue(parms_2, 10) ?? 0) > 0)
                                                                            {
                                                                                // Between
                                                                                one_obj.compare = (int)OMEGA_RULE_COMPARE.BETWEEN;
                                                                                one_obj.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 12);
                                                                            }
                                                                        }
                                                                        break;

                                                                    case 1:
                                                                    case 2:
                                                                        {
                                                                            if ((TellaVo.DictEx.GetIntValue(parms_2, 10) ?? 0) > 0)
                                                                            {
                                                                                // Parse Range
                                                                                one_obj.compare = (int)OMEGA_RULE_COMPARE.RANGE;
                                                                                one_obj.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 11);
                                                                                one_obj.value_2 = TellaVo.DictEx.GetIntValue(parms_2, 12);
                                                                            }
                                                                            else
                                                                            {
                                                                                // Fluctuation
                                                                                one_obj.compare = (int)OMEGA_RULE_COMPARE.FLUCTUATION;
                                                                                one_obj.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 11);
                                                                            }
                                                                        }
                                                                        break;

                                                                    case 5:     // Equal
                                                                        one_obj.compare = (int)OMEGA_RULE_COMPARE.EQUAL;
                                                                        one_obj.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 11);
                                                                        break;

                                                                    case 6:     // NotEqual
                                                                        one_obj.compare = (int)OMEGA_RULE_COMPARE.NOT_EQUAL;
                                                                        one_obj.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 11);
                                                                        break;
                                                                };
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Text
                                                            one_obj.text_compare = (TellaVo.DictEx.GetIntValue(parms_2, 13) ?? 0) == 1 ? 1 : 0;
                                                            one_obj.text_value = TellaVo.DictEx.GetStringValue(parms_2, 14);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            else if (ruleType == atTrap)
                            {
                                var trap = existingRule as OmegaSDKRuleSNMPTrapTable;
                                string rule_def_1 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_1");
                                if (!string.IsNullOrEmpty(rule_def_1))
                                {
                                    var parms_1 = System.Array.ConvertAll<string, string>(rule_def_1.Split('\t'), p => p.Trim()).ToArray();
                                    trap.trap_name = TellaVo.DictEx.GetStringValue(parms_1, 0);
                                    trap.enterprise_oid = TellaVo.DictEx.GetStringValue(parms_1, 1);
                                    trap.mib = TellaVo.DictEx.GetStringValue(parms_1, 2);
                                    trap.generic_type = TellaVo.DictEx.GetIntValue(parms_1, 3) ?? 0;
                                    trap.specific_type = TellaVo.DictEx.GetIntValue(parms_1, 4);
                                }

                                string rule_def_2 = (TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_2") ?? string.Empty).TrimEnd('\r', '\n');
                                if (!string.IsNullOrEmpty(rule_def_2))
                                {
                                    trap.subrule_logic = (int)OMEGA_SNMP_RULE_SUB_LOGIC.AND;

                                    if (trap.omegasdkruleonetrapvars == null)
                                    {
                                        trap.omegasdkruleonetrapvars = new List<OmegaSDKRuleOneTrapVarTable>();
                                    }
                                    else
                                    {
                                        foreach (OmegaSDKRuleOneTrapVarTable r in trap.omegasdkruleonetrapvars.ToList())
                                        {
                                            context.Entry(r).State = System.Data.Entity.EntityState.Deleted;
                                        }
                                    }

                                    var lines = (rule_def_2).ParseStringByNewLine(true, true);

                                    int rank = 1;
                                    foreach (string l in lines)
                                    {
                                        if (l.ToUpper() == "OR")
                                        {
                                            trap.subrule_logic = (int)OMEGA_SNMP_RULE_SUB_LOGIC.OR;
                                            continue;
                                        }

                                        var parms_2 = System.Array.ConvertAll<string, string>(l.Split('\t'), p => p.Trim()).ToArray();
                                        if (parms_2.Length >= 11)
                                        {
                                            OmegaSDKRuleOneTrapVarTable var = new OmegaSDKRuleOneTrapVarTable()
                                            {
                                                uuid = Guid.NewGuid(),
                                                mother_uuid = existingRule.uuid,
                                                rank = rank++
                                            };

                                            trap.omegasdkruleonetrapvars.Add(var);

                                            var.oid = TellaVo.DictEx.GetStringValue(parms_2, 0);

                                            bool isVarTypeCompared = false;
                                            switch (TellaVo.DictEx.GetIntValue(parms_2, 1))
                                            {
                                                case AT_SNMP_RULE_TYPE.DELTA: var.oid_type = (int)OMEGA_SNMP_DATA_TYPE.INT32; isVarTypeCompared = true; break;
                                                case AT_SNMP_RULE_TYPE.STRING: var.oid_type = (int)OMEGA_SNMP_DATA_TYPE.STRING; break;
                                                case AT_SNMP_RULE_TYPE.OBJECT_ID: var.oid_type = (int)OMEGA_SNMP_DATA_TYPE.OBJECT_ID; break;
                                                case AT_SNMP_RULE_TYPE.IPADDRESS: var.oid_type = (int)OMEGA_SNMP_DATA_TYPE.IP_ADDRESS; break;
                                                case AT_SNMP_RULE_TYPE.DELTA_100: var.oid_type = (int)OMEGA_SNMP_DATA_TYPE.INT64; isVarTypeCompared = true; break;
                                                case AT_SNMP_RULE_TYPE.DELTA_64: var.oid_type = (int)OMEGA_SNMP_DATA_TYPE.UINT64; isVarTypeCompared = true; break;
                                                case AT_SNMP_RULE_TYPE.READ_TIME_TICKS: var.oid_type = (int)OMEGA_SNMP_DATA_TYPE.TIMETICKS; isVarTypeCompared = true; break;
                                                case AT_SNMP_RULE_TYPE.MACADDRESS: var.oid_type = (int)OMEGA_SNMP_DATA_TYPE.MAC_ADDRESS; break;
                                                default: var.oid_type = (int)OMEGA_SNMP_DATA_TYPE.TEXT; break;
                                            }

                                            var.object_name = TellaVo.DictEx.GetStringValue(parms_2, 2);

                                            if (isVarTypeCompared)
                                            {
                                                switch (TellaVo.DictEx.GetIntValue(parms_2, 3))
                                                {
                                                    case 0:
                                                        {
                                                            if ((TellaVo.DictEx.GetIntValue(parms_2, 4) ?? 0) > 0)
                                                            {
                                                                // Between
                                                                var.compare = (int)OMEGA_RULE_COMPARE.BETWEEN;
                                                                var.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 6);
                                                            }
                                                        }
                                                        break;

                                                    case 1:
                                                    case 2:
                                                        {
                                                            if ((TellaVo.DictEx.GetIntValue(parms_2, 4) ?? 0) > 0)
                                                            {
                                                                // Parse Range
                                                                var.compare = (int)OMEGA_RULE_COMPARE.RANGE;
                                                                var.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 5);
                                                                var.value_2 = TellaVo.DictEx.GetIntValue(parms_2, 6);
                                                            }
                                                            else
                                                            {
                                                                // Fluctuation
                                                                var.compare = (int)OMEGA_RULE_COMPARE.FLUCTUATION;
                                                                var.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 5);
                                                            }
                                                        }
                                                        break;

                                                    case 5:     // Equal
                                                        var.compare = (int)OMEGA_RULE_COMPARE.EQUAL;
                                                        var.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 5);
                                                        break;

                                                    case 6:     // NotEqual
                                                        var.compare = (int)OMEGA_RULE_COMPARE.NOT_EQUAL;
                                                        var.value_1 = TellaVo.DictEx.GetIntValue(parms_2, 5);
                                                        break;
                                                };
                                            }
                                            else
                                            {
                                                var.text_compare = (TellaVo.DictEx.GetIntValue(parms_2, 7) ?? 0) == 1 ? 1 : 0;
                                                var.text_value = TellaVo.DictEx.GetStringValue(parms_2, 8);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (ruleType == atDeviceConfiguration)
                            {
                                var cfg = existingRule as OmegaSDKRuleDeviceConfigurationTable;
                                string rule_def_1 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_1");
                                if (!string.IsNullOrEmpty(rule_def_1))
                                {
                                    var parms_1 = System.Array.ConvertAll<string, string>(rule_def_1.Split('\t'), p => p.Trim()).ToArray();
                                    if (parms_1.Length < 2)
                                    {
                                        RalriTor.Helper.Utilities.ResetContext(context);
                                        continue;
                                    }

                                    cfg.backup_only = TellaVo.DictEx.GetIntValue(parms_1, 0) == 0;
                                    cfg.fina = (TellaVo.DictEx.GetIntValue(parms_1, 1) ?? 0) > 0;
                                }
                            }
                            else if (ruleType == atMagicPort)
                            {
                                var cfg = existingRule as OmegaSDKRuleDeviceMagicPortTable;
                                string rule_def_2 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_2");
                                if (!string.IsNullOrEmpty(rule_def_2))
                                {
                                    var parms_2 = System.Array.ConvertAll<string, string>(rule_def_2.Split('\t'), p => p.Trim()).ToArray();
                                    cfg.ping_blast_count = TellaVo.DictEx.GetIntValue(parms_2, 0) ?? 0;
                                    cfg.ping_blast_buffer_size = TellaVo.DictEx.GetIntValue(parms_2, 1) ?? 0;
                                    cfg.ping_blast_ttl = TellaVo.DictEx.GetIntValue(parms_2, 2) ?? 0;
                                    cfg.ping_host = (TellaVo.DictEx.GetIntValue(parms_2, 4) ?? 0) > 0;
                                    cfg.ping_neighbors = (TellaVo.DictEx.GetIntValue(parms_2, 5) ?? 0) > 0;
                                }

                                string rule_def_3 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_3");
                                if (!string.IsNullOrEmpty(rule_def_3))
                                {
                                    var parms_3 = System.Array.ConvertAll<string, string>(rule_def_3.Split('\t'), p => p.Trim()).ToArray();
                                    if ((parms_3.Length == 6) &&
                                        (TellaVo.DictEx.GetIntValue(parms_3, 0) == 1) &&
                                        (TellaVo.DictEx.GetStringValue(parms_3, 1) == "1.3.6.1.2.1.2.2.1.2"))
                                    {
                                        cfg.filter_option = (int)OMEGA_SNMP_FILTER_OPTION.INTERFACE_DESCRIPTION;

                                        if (TellaVo.DictEx.GetIntValue(parms_3, 4) == 0)
                                        {
                                            // Value
                                            cfg.filter_compare = (int)OMEGA_SNMP_FILTER_COMPARE.EQUAL;
                                        }
                                        else
                                        {
                                            // Regex
                                            cfg.filter_compare = (int)OMEGA_SNMP_FILTER_COMPARE.REGEXP;
                                        }

                                        cfg.filter_value = TellaVo.DictEx.GetStringValue(parms_3, 3);
                                    }
                                }

                                string rule_def_1 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_1");

                                if (!string.IsNullOrEmpty(rule_def_1))
                                {
                                    var lines = rule_def_1.ParseStringByNewLine(true, true);
                                    for (int i = 0; i < lines.Length; i++)
                                    {
                                        var parms_1 = System.Array.ConvertAll<string, string>(lines[i].Split('\t'), p => p.Trim()).ToArray();

                                        switch (TellaVo.DictEx.GetIntValue(parms_1, 0))
                                        {
                                            case AT_MAGICPORT_SYNC_TYPE.PORT_LATENCY:
                                                {
                                                    if ((TellaVo.DictEx.GetIntValue(parms_1, 5) ?? 0) > 0)
                                                    {
                                                        cfg.ping_blast_latency_save_prd_only = true;
                                                    }
                                                    else
                                                    {
                                                        cfg.ping_blast_latency_at_limit = (int?)(TellaVo.DictEx.GetDoubleValue(parms_1, 3) ?? 0d);
                                                    }
                                                }; break;

                                            case AT_MAGICPORT_SYNC_TYPE.PORT_LOSS:
                                                {
                                                    if ((TellaVo.DictEx.GetIntValue(parms_1, 5) ?? 0) > 0)
                                                    {
                                                        cfg.ping_blast_loss_save_prd_only = true;
                                                    }
                                                    else
                                                    {
                                                        cfg.ping_blast_loss_at_limit = (int?)(TellaVo.DictEx.GetDoubleValue(parms_1, 3) ?? 0d);
                                                    }
                                                }; break;

                                            case AT_MAGICPORT_SYNC_TYPE.PORT_THROUGHPUT_IN:
                                                {
                                                    if ((TellaVo.DictEx.GetIntValue(parms_1, 5) ?? 0) > 0)
                                                    {
                                                        cfg.in_mbps_save_prd_only = true;
                                                    }
                                                    else
                                                    {
                                                        cfg.in_mbps_at_limit = TellaVo.DictEx.GetIntValue(parms_1, 3);
                                                    }
                                                }; break;

                                            case AT_MAGICPORT_SYNC_TYPE.PORT_THROUGHPUT_OUT:
                                                {
                                                    if ((TellaVo.DictEx.GetIntValue(parms_1, 5) ?? 0) > 0)
                                                    {
                                                        cfg.out_mbps_save_prd_only = true;
                                                    }
                                                    else
                                                    {
                                                        cfg.out_mbps_at_limit = (int?)(TellaVo.DictEx.GetDoubleValue(parms_1, 3) ?? 0);
                                                    }
                                                }; break;

                                            case AT_MAGICPORT_SYNC_TYPE.PORT_THROUGHPUT_INOUT:
                                                {
                                                    if ((TellaVo.DictEx.GetIntValue(parms_1, 5) ?? 0) > 0)
                                                    {
                                                        cfg.inout_mbps_save_prd_only = true;
                                                    }
                                                    else
                                                    {
                                                        cfg.inout_mbps_at_limit = (int?)(TellaVo.DictEx.GetDoubleValue(parms_1, 3) ?? 0);
                                                    }
                                                }; break;

                                            case AT_MAGICPORT_SYNC_TYPE.PORT_STATUS_CHANGED:
                                                {
                                                    cfg.port_status_changed = true;
                                                }; break;

                                            default:
                                                {
                                                    cfg.port_down = true;
                                                }; break;
                                        }
                                    }
                                }
                            }
                            else if ((ruleType == atVpnCheckpoint) ||
                                    (ruleType == atVpnFortinet) ||
                                    (ruleType == atVpnJuniper) ||
                                    (ruleType == atVpnSonicwall) ||
                                    (ruleType == atVpnZyxel))
                            {
                                var vpn = existingRule as OmegaSDKRuleGenericVPNTable;
                                if (existingRule.name.StartsWith("VPN_CHECKPOINT_"))
                                {
                                    vpn.folderPath = "CheckPoint";
                                    vpn.vendor = "CheckPoint";
                                }
                                else if (existingRule.name.StartsWith("VPN_FORTINET_"))
                                {
                                    vpn.folderPath = "Fortinet";
                                    vpn.vendor = "Fortinet";
                                }
                                else if (existingRule.name.StartsWith("VPN_JUNIPER"))
                                {
                                    vpn.folderPath = "Juniper";
                                    vpn.vendor = "Juniper";
                                }
                                else if (existingRule.name.StartsWith("VPN_SONICWALL_"))
                                {
                                    vpn.folderPath = "SonicWall";
                                    vpn.vendor = "SonicWall";
                                }
                                else if (existingRule.name.StartsWith("VPN_ZYXEL_"))
                                {
                                    vpn.folderPath = "Zyxel";
                                    vpn.vendor = "Zyxel";
                                }

                                string rule_def_1 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_1");
                                string rule_def_2 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_2");
                                if (!string.IsNullOrEmpty(rule_def_1))
                                {
                                    var parms_1 = System.Array.ConvertAll<string, string>(rule_def_1.Split('\t'), p => p.Trim()).ToArray();
                                    if (parms_1.Length < 8)
                                    {
                                        RalriTor.Helper.Utilities.ResetContext(context);
                                        continue;
                                    }

                                    vpn.session_total = TellaVo.DictEx.GetIntValue(parms_1, 0, 0);
                                    if ((TellaVo.DictEx.GetIntValue(parms_1, 1) ?? 0) > 0 && !string.IsNullOrEmpty(rule_def_2))
                                    {
                                        var locs = System.Array.ConvertAll<string, string>(rule_def_2.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries), p =>
                                        {
                                            string res = p.Trim().ToUpper();
                                            int pos = res.IndexOf(',');
                                            if (pos > 0)
                                            {
                                                res = res.Substring(0, pos);
                                            }

                                            return res;
                                        }).ToArray();
                                        vpn.check_location = string.Join(",", locs);
                                    }

                                    vpn.check_multiple = (TellaVo.DictEx.GetIntValue(parms_1, 2) ?? 0) > 0;
                                    vpn.alert_create_tunnel = (TellaVo.DictEx.GetIntValue(parms_1, 3) ?? 0) > 0;
                                    vpn.alert_terminate_tunnel = (TellaVo.DictEx.GetIntValue(parms_1, 4) ?? 0) > 0;
                                    vpn.in_mbps_limit = TellaVo.DictEx.GetIntValue(parms_1, 5, 0);
                                    vpn.out_mbps_limit = TellaVo.DictEx.GetIntValue(parms_1, 6, 0);
                                    vpn.inout_mbps_limit = TellaVo.DictEx.GetIntValue(parms_1, 7, 0);
                                }
                            }
                            else if (ruleType == atRemoteAccessVpnUser)
                            {
                                var cisco = existingRule as OmegaSDKRuleCISCORemoteAccessVPNActivityTable;
                                string rule_def_1 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_1");
                                string rule_def_2 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_2");
                                if (!string.IsNullOrEmpty(rule_def_1))
                                {
                                    var parms_1 = System.Array.ConvertAll<string, string>(rule_def_1.Split('\t'), p => p.Trim()).ToArray();
                                    cisco.in_mbps_limit = TellaVo.DictEx.GetIntValue(parms_1, 0, 0);
                                    cisco.out_mbps_limit = TellaVo.DictEx.GetIntValue(parms_1, 1, 0);
                                    cisco.inout_mbps_limit = TellaVo.DictEx.GetIntValue(parms_1, 10, 0);

                                    if (TellaVo.DictEx.GetIntValue(parms_1, 2) is int duration && duration > 0)
                                    {
                                        cisco.duration_limit = duration * 60;
                                    }
                                    else
                                    {
                                        cisco.duration_limit = null;
                                    }

                                    if (string.IsNullOrEmpty(TellaVo.DictEx.GetStringValue(parms_1, 4)))
                                    {
                                        cisco.user_compare = null;
                                        cisco.user_value = "*";
                                    }
                                    else
                                    {
                                        cisco.user_compare = (TellaVo.DictEx.GetIntValue(parms_1, 3) ?? 0) > 0 ? 1 : 0;
                                        cisco.user_value = TellaVo.DictEx.GetStringValue(parms_1, 4);
                                    }

                                    cisco.save_prd_only = (TellaVo.DictEx.GetIntValue(parms_1, 6) ?? 0) > 0;

                                    if (string.IsNullOrEmpty(TellaVo.DictEx.GetStringValue(parms_1, 7)))
                                    {
                                        cisco.client_compare = null;
                                        cisco.client_value = "*";
                                    }
                                    else
                                    {
                                        cisco.client_compare = 0;
                                        cisco.client_value = TellaVo.DictEx.GetStringValue(parms_1, 7);
                                    }

                                    if ((TellaVo.DictEx.GetIntValue(parms_1, 8) ?? 0) > 0 &&
                                            !string.IsNullOrEmpty(rule_def_2))
                                    {
                                        var locs = System.Array.ConvertAll<string, string>(rule_def_2.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries), p =>
                                        {
                                            string res = p.Trim().ToUpper();
                                            int pos = res.IndexOf(',');
                                            if (pos > 0)
                                            {
                                                res = res.Substring(0, pos);
                                            }

                                            return res;
                                        }).ToArray();
                                        cisco.check_location = string.Join(",", locs);
                                    }

                                    cisco.check_multiple = (TellaVo.DictEx.GetIntValue(parms_1, 9) ?? 0) > 0;
                                }
                            }
                            else if ((ruleType == atRemoteAccessVpnGlobal))
                            {
                                var cisco = existingRule as OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable;
                                string rule_def_1 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_1");
                                if (!string.IsNullOrEmpty(rule_def_1))
                                {
                                    var parms_1 = System.Array.ConvertAll<string, string>(rule_def_1.Split('\t'), p => p.Trim()).ToArray();
                                    if (parms_1.Length < 7)
                                    {
                                        RalriTor.Helper.Utilities.ResetContext(context);
                                        continue;
                                    }

                                    cisco.session_total = TellaVo.DictEx.GetIntValue(parms_1, 0, 0);
                                    cisco.in_mbps_limit = TellaVo.DictEx.GetIntValue(parms_1, 1, 0);
                                    cisco.out_mbps_limit = TellaVo.DictEx.GetIntValue(parms_1, 2, 0);
                                    cisco.inout_mbps_limit = TellaVo.DictEx.GetIntValue(parms_1, 6, 0);
                                    cisco.in_drop_packet_limit = TellaVo.DictEx.GetIntValue(parms_1, 3, 0);
                                    cisco.out_drop_packet_limit = TellaVo.DictEx.GetIntValue(parms_1, 4, 0);
                                    cisco.save_prd_only = (TellaVo.DictEx.GetIntValue(parms_1, 5) ?? 0) > 0;
                                }
                            }
                            else if (ruleType == atRemoteAccessLogonFailure)
                            {
                                var cisco = existingRule as OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable;
                                string rule_def_1 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_1");
                                if (!string.IsNullOrEmpty(rule_def_1))
                                {
                                    var parms_1 = System.Array.ConvertAll<string, string>(rule_def_1.Split('\t'), p => p.Trim()).ToArray();
                                    cisco.limit_value = TellaVo.DictEx.GetIntValue(parms_1, 0) ?? 0;
                                    cisco.past_minutes = TellaVo.DictEx.GetIntValue(parms_1, 1) ?? 0;
                                }
                            }
                            else if (ruleType == atVpnTunnel)
                            {
                                var cisco = existingRule as OmegaSDKRuleCISCOVPNTunnelActivityTable;
                                string rule_def_1 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_1");
                                string rule_def_2 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_2");
                                if (!string.IsNullOrEmpty(rule_def_1))
                                {
                                    var parms_1 = System.Array.ConvertAll<string, string>(rule_def_1.Split('\t'), p => p.Trim()).ToArray();
                                    cisco.session_total = TellaVo.DictEx.GetIntValue(parms_1, 0, 0);
                                    if ((TellaVo.DictEx.GetIntValue(parms_1, 1) ?? 0) > 0 && !string.IsNullOrEmpty(rule_def_2))
                                    {
                                        var locs = System.Array.ConvertAll<string, string>(rule_def_2.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries), p =>
                                        {
                                            string res = p.Trim().ToUpper();
                                            int pos = res.IndexOf(',');
                                            if (pos > 0)
                                            {
                                                res = res.Substring(0, pos);
                                            }

                                            return res;
                                        }).ToArray();
                                        cisco.check_location = string.Join(",", locs);
                                    }

                                    cisco.check_multiple = (TellaVo.DictEx.GetIntValue(parms_1, 2) ?? 0) > 0;
                                    cisco.alert_create_tunnel = (TellaVo.DictEx.GetIntValue(parms_1, 3) ?? 0) > 0;
                                    cisco.alert_terminate_tunnel = (TellaVo.DictEx.GetIntValue(parms_1, 4) ?? 0) > 0;
                                    cisco.save_prd_only = (TellaVo.DictEx.GetIntValue(parms_1, 6) ?? 0) > 0;
                                }
                            }
                            else if (ruleType == atVpnTunnelGlobal)
                            {
                                var cisco = existingRule as OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable;
                                string rule_def_1 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_1");
                                if (!string.IsNullOrEmpty(rule_def_1))
                                {
                                    var parms_1 = System.Array.ConvertAll<string, string>(rule_def_1.Split('\t'), p => p.Trim()).ToArray();
                                    cisco.session_total = TellaVo.DictEx.GetIntValue(parms_1, 0, 0);
                                    cisco.in_mbps_limit = TellaVo.DictEx.GetIntValue(parms_1, 1, 0);
                                    cisco.out_mbps_limit = TellaVo.DictEx.GetIntValue(parms_1, 2, 0);
                                    cisco.inout_mbps_limit = TellaVo.DictEx.GetIntValue(parms_1, 6, 0);
                                    cisco.in_drop_packet_limit = TellaVo.DictEx.GetIntValue(parms_1, 3, 0);
                                    cisco.out_drop_packet_limit = TellaVo.DictEx.GetIntValue(parms_1, 4, 0);
                                }
                            }
                            else if (ruleType == atVpnTunnelPeerLost)
                            {
                                var cisco = existingRule as OmegaSDKRuleCISCOVPNTunnelPeerLostTable;
                                string rule_def_1 = TellaVo.DictEx.GetStringValue(rsc.dictCol2Val, "RULE_DEF_1");
                                if (!string.IsNullOrEmpty(rule_def_1))
                                {
                                    var parms_1 = System.Array.ConvertAll<string, string>(rule_def_1.Split('\t'), p => p.Trim()).ToArray();
                                    cisco.limit_value = TellaVo.DictEx.GetIntValue(parms_1, 0) ?? 0;
                                    cisco.past_minutes = TellaVo.DictEx.GetIntValue(parms_1, 1) ?? 0;
                                }
                            }
                            else if (ruleType == atPacketShaper)
                            {
                                if (!ImportATEx.ImportPS(rsc, existingRule, context, null))
                                {
                                    throw new MyUserException("Bad Definition");
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            bku.failed++;
                            ++total;

                            log.ErrorFormat(" *** FAILED *** - {0} ({1})", name, exc.ExceptionSimpleToString());
                            RalriTor.Helper.Utilities.ResetContext(context);

                            continue;
                        }

                        existingRule.record_header.Initialize(bNew, null, false);
                        existingRule.record_header.md5_checksum = existingRule.calculateCheckSum();
                        if (bNew)
                        {
                            // Update Obsoleted Rule List
                            bku.definedRules[orgname.ToUpper()] = name;

                            context.omegasdkrules.Add(existingRule);
                        }

                        string top_folderName = GetATFolderName(ruleType, ref dictOldFolders);
                        bku.gso.Add(new ImportBKUGSO()
                        {
                            name = name,

                            AT_object_uuid = rsc.uuid,
                            AT_object_folderPath = existingRule.folderPath,
                            AT_top_folderPath = top_folderName,

                            Omega_object_uuid = existingRule.uuid,
                            Omega_folder_uuid = (Guid)omegaFolderUuid
                        });

                        try
                        {
                            if (bSimulate)
                            {
                                if (bNew)
                                {
                                    bku.added++;
                                    log.InfoFormat("(Simulation) ADDED - {0}", name);
                                }
                                else
                                {
                                    bku.updated++;
                                    log.InfoFormat("(Simulation) UPDATED - {0}", name);
                                }
                            }
                            else
                            {
                                context.SaveChanges();

                                if (bNew)
                                {
                                    bku.added++;
                                    log.InfoFormat("ADDED - {0}", name);
                                }
                                else
                                {
                                    bku.updated++;
                                    log.InfoFormat("UPDATED - {0}", name);
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            bku.failed++;
                            log.ErrorFormat(" *** FAILED *** - {0} ({1})", name, exc.ExceptionSimpleToString());

                            RalriTor.Helper.Utilities.ResetContext(context);
                        }

                        ++total;
                    }
                }

                if (total >= 0)
                {
                    if (total == 0)
                    {
                        log.Info("No records are imported");
                    }
                    else if (total == 1)
                    {
                        log.Info("One record are imported");
                    }
                    else
                    {
                        log.InfoFormat("Total of {0:n0} records are imported", total);
                    }
                }

                return true;
            }
            catch (Exception exc)
            {
                log.ErrorFormat("*** FAILED *** Importing Pelvatra for SNMP Rules ({0})", exc.ExceptionSimpleToString());
            }
            finally
            {
                _host.bku = new ImportBKUSummary(bku);
            }

            return false;
        }
    }
}
