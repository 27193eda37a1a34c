/*
 * Moves rule records of one product category between a database and an object that keeps one list
 * per rule type. SyncFromDatabase fills the lists from the database context, SyncToDatabase writes
 * them back under a restore option, and GetDataRecords turns one list into name and modify-time
 * entries for selection. Both sync methods choose which lists to touch from the inherited
 * comma-separated subtype string, parsed by GetSubTypes, and both read the inherited folder value.
 * GetEntityList reuses loaded rows whose modify time still matches the database, and SetEntityList
 * deletes, skips, renames or inserts rows, saving changes in batches.
 */
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using GarroLia;
using GarraTo;
using SynoRa;
using SynoRa.Models;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;

namespace VelroVex
{
    /// <summary>
    /// Each list property holds rows of one rule type, and subtype strings select a list by its
    /// lowercase name with the omegasdkrule prefix.
    /// </summary>
    public class OmegaRuleXferDataJson: OmegaXferDataJson
    {
        /// <summary>
        /// Logger named after this class, found through reflection on the current method.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each list is replaced as a whole by SyncFromDatabase and is null when no rows are in
        /// scope. The ps list also answers to the short subtype "ps" in GetDataRecords and to a
        /// baseline subtype during sync.
        /// </summary>
        public List<OmegaSDKRulePSTable> ps { get; set; }
        public List<OmegaSDKRuleDeviceMagicPortTable> DeviceMagicPort { get; set; }
        public List<OmegaSDKRuleCISCORemoteAccessVPNActivityTable> CISCORemoteAccessVPNActivity { get; set; }
        public List<OmegaSDKRuleCISCORemoteAccessVPNGlobalStatisticsTable> CISCORemoteAccessVPNGlobalStatistics { get; set; }
        public List<OmegaSDKRuleCISCORemoteAccessVPNLogonFailureTable> CISCORemoteAccessVPNLogonFailure { get; set; }
        public List<OmegaSDKRuleCISCOVPNTunnelGlobalStatisticsTable> CISCOVPNTunnelGlobalStatistics { get; set; }
        public List<OmegaSDKRuleCISCOVPNTunnelPeerLostTable> CISCOVPNTunnelPeerLost { get; set; }
        public List<OmegaSDKRuleCISCOVPNTunnelActivityTable> CISCOVPNTunnelActivity { get; set; }      
        public List<OmegaSDKRuleGenericVPNTable> GenericVPN { get; set; }
        public List<OmegaSDKRuleSNMPTable> SNMP { get; set; }
        public List<OmegaSDKRuleSNMPTrapTable> SNMPTrap { get; set; }
        public List<OmegaSDKRuleDeviceConfigurationTable> DeviceConfiguration { get; set; }
        public List<OmegaSDKRuleLINKConnectivityTable> LINKConnectivity { get; set; }

        /// <summary>
        /// Picks one list by comparing the whole subtype string in lowercase, and maps each row to
        /// its name and the modify fields of its record header. A subtype naming several lists,
        /// such as "snmp,snmptrap", or an unprefixed name other than "ps" matches no branch and
        /// gives null. A matching list that is null gives a selection whose objects is null.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            // Only this branch accepts the bare name; every other branch needs the full
            // omegasdkrule-prefixed form.
            if (subtype?.ToLower() == "omegasdkruleps" || subtype?.ToLower() == "ps")
            {
                return new ImportSelection()
                {
                    objects = ps?.Select(m => new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruledevicemagicport")
            {
                return new ImportSelection()
                {
                    objects = DeviceMagicPort?.Select(m => new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleciscoremoteaccessvpnactivity")
            {
                return new ImportSelection()
                {
                    objects = CISCORemoteAccessVPNActivity?.Select(m => new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleciscoremoteaccessvpnglobalstatistics")
            {
                return new ImportSelection()
                {
                    objects = CISCORemoteAccessVPNGlobalStatistics?.Select(m => new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleciscoremoteaccessvpnlogonfailure")
            {
                return new ImportSelection()
                {
                    objects = CISCORemoteAccessVPNLogonFailure?.Select(m => new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleciscovpntunnelglobalstatistics")
            {
                return new ImportSelection()
                {
                    objects = CISCOVPNTunnelGlobalStatistics?.Select(m => new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleciscovpntunnelpeerlost")
            {
                return new ImportSelection()
                {
                    objects = CISCOVPNTunnelPeerLost?.Select(m => new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruleciscovpntunnelactivity")
            {
                return new ImportSelection()
                {
                    objects = CISCOVPNTunnelActivity?.Select(m => new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulegenericvpn")
            {
                return new ImportSelection()
                {
                    objects = GenericVPN?.Select(m => new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulesnmp")
            {
                return new ImportSelection()
                {
                    objects = SNMP?.Select(m => new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulesnmptrap")
            {
                return new ImportSelection()
                {
                    objects = SNMPTrap?.Select(m => new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkruledeviceconfiguration")
            {
                return new ImportSelection()
                {
                    objects = DeviceConfiguration?.Select(m => new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
                };
            }
            else if (subtype?.ToLower() == "omegasdkrulelinkconnectivity")
            {
                return new ImportSelection()
                {
                    objects = LINKConnectivity?.Select(m => new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    }).ToList()
                };
            }
            // Also reached for a null subtype, since the ?. comparisons are then all false.
            return null;
        }

        /// <summary>
        /// Runs only when IsChanged reports a change or the caller forces it; the non-short-circuit
        /// | calls IsChanged even when bForced is true. A list is reloaded when subtypes is null or
        /// empty, when it contains the bare prefix "omegasdkrule", or when it names that list.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) | bForced)
            {
                // A trailing comma in subtype gives an empty entry, which becomes the bare
                // "omegasdkrule" and so selects every list below.
                var subtypes = GetSubTypes();
                // One context serves all the lists and is disposed at the end of the block.
                using (var context = PelvatraOmegaforSNMP_COPIA.GetDbContext())
                {
                    // The third form joins the prefix to a lowercased name that keeps its spaces,
                    // so it matches only a subtype entry written with those spaces.
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleps") ||
                        subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        // Passing the current list lets GetEntityList keep rows whose modify time
                        // still matches the database. The list is then replaced by the result,
                        // which is null when no rows remain.
                        ps = GetEntityList(context, ps);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruledevicemagicport"))
                    {
                        DeviceMagicPort = GetEntityList(context, DeviceMagicPort);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleciscoremoteaccessvpnactivity"))
                    {
                        CISCORemoteAccessVPNActivity = GetEntityList(context, CISCORemoteAccessVPNActivity);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleciscoremoteaccessvpnglobalstatistics"))
                    {
                        CISCORemoteAccessVPNGlobalStatistics = GetEntityList(context, CISCORemoteAccessVPNGlobalStatistics);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleciscoremoteaccessvpnlogonfailure"))
                    {
                        CISCORemoteAccessVPNLogonFailure = GetEntityList(context, CISCORemoteAccessVPNLogonFailure);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleciscovpntunnelglobalstatistics"))
                    {
                        CISCOVPNTunnelGlobalStatistics = GetEntityList(context, CISCOVPNTunnelGlobalStatistics);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleciscovpntunnelpeerlost"))
                    {
                        CISCOVPNTunnelPeerLost = GetEntityList(context, CISCOVPNTunnelPeerLost);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleciscovpntunnelactivity"))
                    {
                        CISCOVPNTunnelActivity = GetEntityList(context, CISCOVPNTunnelActivity);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkrulegenericvpn"))
                    {
                        GenericVPN = GetEntityList(context, GenericVPN);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkrulesnmp"))
                    {
                        SNMP = GetEntityList(context, SNMP);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkrulesnmptrap"))
                    {
                        SNMPTrap = GetEntityList(context, SNMPTrap);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruledeviceconfiguration"))
                    {
                        DeviceConfiguration = GetEntityList(context, DeviceConfiguration);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkrulelinkconnectivity"))
                    {
                        LINKConnectivity = GetEntityList(context, LINKConnectivity);
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same change gate and subtype selection as SyncFromDatabase. Each selected list
        /// goes to SetEntityList together with the restore option, the logger, the task id, the
        /// simulate flag and the name filter. All lists share one context and are written one after
        /// another.
        /// </summary>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) | bForced)
            {
                var subtypes = GetSubTypes();
                using (var context = PelvatraOmegaforSNMP_COPIA.GetDbContext())
                {
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleps") ||
                        subtypes.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        // SetEntityList filters dataList in place and may rename its entries, so
                        // after this call ps can differ from what was loaded.
                        SetEntityList(context, ps, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruledevicemagicport"))
                    {
                        SetEntityList(context, DeviceMagicPort, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleciscoremoteaccessvpnactivity"))
                    {
                        SetEntityList(context, CISCORemoteAccessVPNActivity, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleciscoremoteaccessvpnglobalstatistics"))
                    {
                        SetEntityList(context, CISCORemoteAccessVPNGlobalStatistics, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleciscoremoteaccessvpnlogonfailure"))
                    {
                        SetEntityList(context, CISCORemoteAccessVPNLogonFailure, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleciscovpntunnelglobalstatistics"))
                    {
                        SetEntityList(context, CISCOVPNTunnelGlobalStatistics, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleciscovpntunnelpeerlost"))
                    {
                        SetEntityList(context, CISCOVPNTunnelPeerLost, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruleciscovpntunnelactivity"))
                    {
                        SetEntityList(context, CISCOVPNTunnelActivity, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkrulegenericvpn"))
                    {
                        SetEntityList(context, GenericVPN, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkrulesnmp"))
                    {
                        SetEntityList(context, SNMP, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkrulesnmptrap"))
                    {
                        SetEntityList(context, SNMPTrap, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkruledeviceconfiguration"))
                    {
                        SetEntityList(context, DeviceConfiguration, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (subtypes == null || subtypes.Count <= 0 ||
                        subtypes.Contains("omegasdkrule") ||
                        subtypes.Contains("omegasdkrulelinkconnectivity"))
                    {
                        SetEntityList(context, LINKConnectivity, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the connection string and the stored database type number, with SQLServer given to
        /// Int2Enum as the default. As a side effect it sets the inherited schema: empty for SQL
        /// Server Compact and SQLite, which have no dbo schema, and "dbo" for every other type.
        /// </summary>
        public override SQLType GetSqlType(out string connectionString)
        {
            connectionString = PelvatraOmegaforSNMP_COPIA.GetConnectionString();
            var retval = Int2EnumExtension.Int2Enum(PelvatraOmegaforSNMP_COPIA.GetDBType(), SQLType.SQLServer);
            if (retval == SQLType.SQLServerCompact || retval == SQLType.SQLite)
            {
                schema = string.Empty;
            }
            else
            {
                schema = "dbo";
            }
            return retval;
        }

        /// <summary>
        /// Category label passed to every restore logger call in SetEntityList.
        /// </summary>
        public override string GetCategory()
        {
            return "Pelvatra Omega for SNMP Rule";
        }

        public override List<string> GetSubTypes()
        {
            if (string.IsNullOrEmpty(subtype)) return null;
            var retval = Array.ConvertAll(subtype.Split(','), p => {
                string x = p.Trim().ToLower();
                // The prefix test runs after lowercasing, so "OmegaSDKRuleSNMP" is not prefixed a
                // second time.
                if (!x.StartsWith("@") && !x.StartsWith("omegasdkrule"))
                {
                    x = "omegasdkrule" + x;
                }
                return x;
            }).ToList();

            // Dropped only after the mapping, because the "@" test has to see the unprefixed text.
            retval.RemoveAll(m => m.StartsWith("@"));

            return retval;
        }

        /// <summary>
        /// Builds a SQL condition on DISCRIMINATOR and FOLDER_PATH from the inherited subtype and
        /// folder, doubling single quotes in every value. Subtypes "ps,snmp" with folder "a'b" give
        /// DISCRIMINATOR in ('omegasdkruleps','omegasdkrulesnmp') AND FOLDER_PATH = 'a''b'. An
        /// empty string means no condition.
        /// </summary>
        protected override string GetChangeFilter()
        {
            var retval = string.Empty;
            // An empty subtype and the value "{PRODUCT_NAME}", matched ignoring case, add no
            // discriminator term. A list left empty because every entry starts with "@" adds none
            // either.
            if (!string.IsNullOrEmpty(subtype) && string.Compare(subtype, "{PRODUCT_NAME}", true) != 0)
            {
                var subtypes = GetSubTypes();
                if (subtypes.Count > 1)
                {
                    // The outer quotes plus the "','" separator put each value in its own quotes.
                    retval = String.Format("DISCRIMINATOR in ({0})", "'" + String.Join("','", subtypes.Select(x => x.Replace("'", "''"))) + "'");
                }
                else if (subtypes.Count == 1)
                {
                    retval = String.Format("DISCRIMINATOR = '{0}'", subtypes[0].Replace("'", "''"));
                }
            }
            if (!string.IsNullOrEmpty(folder))
            {
                // AND is added only when a discriminator term exists, so a folder alone gives just
                // the FOLDER_PATH term.
                if (!String.IsNullOrEmpty(retval))
                {
                    retval += " AND ";
                }
                retval += String.Format("FOLDER_PATH = '{0}'", folder.Replace("'", "''"));
            }
            return retval;
        }

        public override string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_SNMP_RULE";
        }

        /// <summary>
        /// Returns the rows of type T in the current folder scope. It reuses entries of dataList
        /// whose modify time equals the database's and reads the rest afresh. With a cached list [A
        /// t1, B t2, C t3] and database rows A t1, B t5, D t4: C is dropped as deleted, A is kept
        /// from the cache, and B and D are queried, giving A, B, D sorted by name ignoring case.
        /// Returns null instead of an empty list.
        /// </summary>
        private List<T> GetEntityList<T>(SynoRaContext context, List<T> dataList) where T:OmegaSDKRuleTable
        {
            List<T> retval;

            if (dataList != null && dataList.Count > 0)
            {
                // Keys are uppercased names, so rows that differ only in case share one entry and
                // the later one wins.
                var dict = new Dictionary<string, DateTime>();
                // Folder scope: a null or empty folder means all folders, an empty-folder path
                // means rows without a folderPath, and anything else means an exact folderPath
                // match.
                if (string.IsNullOrEmpty(folder))
                {
                    context.omegasdkrules.OfType<T>().Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                else if (folder.IsEmptyFolderPath())
                {
                    context.omegasdkrules.OfType<T>().Where(m => string.IsNullOrEmpty(m.folderPath)).Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                else
                {
                    context.omegasdkrules.OfType<T>().Where(m => m.folderPath == folder).Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }

                // Cached entries that have no database row in scope no longer exist there and are
                // dropped.
                dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                var changeList = new List<string>();
                foreach (var m in dataList)
                {
                    // If the times are equal, the cached copy is kept and its name is taken out of
                    // dict so it is not queried again. If they differ, the cached copy is
                    // discarded and the name stays in dict.
                    if (dict[m.name.ToUpper()] == m.record_header.modify_time_utc)
                    {
                        dict.Remove(m.name.ToUpper());
                    }
                    else
                    {
                        changeList.Add(m.name);
                    }
                }
                if (changeList.Count > 0)
                {
                    // Removal here matches exact names, while the dictionary uses uppercase keys.
                    dataList.RemoveAll(m => changeList.Contains(m.name));
                }
                // dict now holds only names that are new or changed in the database, so only those
                // rows are loaded, matched by uppercase name.
                retval = context.omegasdkrules.OfType<T>().Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
            }
            else if (string.IsNullOrEmpty(folder))
            {
                // Without a cache, every row in scope is loaded, ordered by name in the query.
                retval = context.omegasdkrules.OfType<T>().OrderBy(m => m.name).ToList();
            }
            else if (folder.IsEmptyFolderPath())
            {
                retval = context.omegasdkrules.OfType<T>().Where(m => string.IsNullOrEmpty(m.folderPath)).OrderBy(m => m.name).ToList();
            }
            else
            {
                retval = context.omegasdkrules.OfType<T>().Where(m => m.folderPath == folder).OrderBy(m => m.name).ToList();
            }

            // For the three rule types that own child rows, the children are copied into a plain
            // list, each child's parent reference is cleared, and the list is assigned back. The
            // returned graph therefore has no child-to-parent links.
            retval.ForEach(m =>
                {
                    if (m is OmegaSDKRulePSTable)
                    {
                        var omegasdkruleps = m as OmegaSDKRulePSTable;
                        List<OmegaSDKRulePSParamTable> omegasdkrulepsparams = omegasdkruleps.omegasdkrulepsparams.ToList();
                        omegasdkrulepsparams.ForEach(x =>
                        {
                            x.parent = null;

                        });
                        omegasdkruleps.omegasdkrulepsparams = omegasdkrulepsparams;
                    }
                    else if (m is OmegaSDKRuleSNMPTable)
                    {
                        var omegasdkrulesnmp = m as OmegaSDKRuleSNMPTable;
                        List<OmegaSDKRuleOneObjectTable> omegasdkruleoneobjects = omegasdkrulesnmp.omegasdkruleoneobjects.ToList();
                        omegasdkruleoneobjects.ForEach(x =>
                        {
                            x.parent = null;
                        });
                        omegasdkrulesnmp.omegasdkruleoneobjects = omegasdkruleoneobjects;
                    }
                    else if (m is OmegaSDKRuleSNMPTrapTable)
                    {
                        var omegasdkrulesnmptrap = m as OmegaSDKRuleSNMPTrapTable;
                        List<OmegaSDKRuleOneTrapVarTable> omegasdkruleonetrapvars = omegasdkrulesnmptrap.omegasdkruleonetrapvars.ToList();
                        omegasdkruleonetrapvars.ForEach(x =>
                        {
                            x.parent = null;
                        });
                        omegasdkrulesnmptrap.omegasdkruleonetrapvars = omegasdkruleonetrapvars;
                    }
                }
            );

            // Cached rows are joined to the database rows and the whole list is sorted again by
            // name ignoring case, because the two parts were ordered separately.
            if (dataList != null && dataList.Count > 0)
            {
                retval.AddRange(dataList);
                retval.Sort(delegate (T m1, T m2) { return string.Compare(m1.name, m2.name, true); });
            }

            // Callers store the result directly, so an empty scope leaves the list property null.
            if (retval.Count <= 0)
                return null;
            else
                return retval;
        }

        /// <summary>
        /// Writes dataList into the rows of type T, matching names ignoring case against every
        /// existing row of that type in any folder. Deletes and inserts are saved every batchSize
        /// changes and once more for the remainder; with bSimulate set, only the logger runs.
        /// Returns true when any row was deleted or queued for insert, simulated or not, except
        /// deletions logged as type changes.
        /// </summary>
        private bool SetEntityList<T>(SynoRaContext context, List<T> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100) where T : OmegaSDKRuleTable
        {
            var retval = false;

            var existedEntityList = context.omegasdkrules.OfType<T>().ToList();

            dataList?.ForEach(m => m.RowVersion = null);
            // For an empty or null dataList, OVERWRITE deletes every existing row of type T. Other
            // options delete only rows whose name appears in names_to_restore, compared ignoring
            // case and logged as a type change, and these deletions leave the return value false.
            if (dataList == null || dataList.Count <= 0)
            {
                var count = 0;
                foreach (var entity in existedEntityList)
                {
                    if (option != OmegaRestoreOption.OVERWRITE)
                    {
                        if (names_to_restore?.Any(x => string.Compare(x, entity.name, true) == 0) == true)
                        {
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name + " *** TYPE CHANGED ***");
                            if (!bSimulate)
                            {
                                context.omegasdkrules.Remove(entity);
                                count++;
                                // After 100 removals by default, the pending changes are saved and
                                // the counter restarts; any leftover count is saved after the
                                // loop.
                                if (count >= batchSize)
                                {
                                    context.SaveChanges();
                                    count = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                        if (!bSimulate)
                        {
                            context.omegasdkrules.Remove(entity);
                            count++;
                            if (count >= batchSize)
                            {
                                context.SaveChanges();
                                count = 0;
                            }
                        }
                        retval = true;
                    }
                }
                if (count > 0)
                {
                    context.SaveChanges();
                }
            }
            else
            {
                //filter by the restore names
                if (names_to_restore != null)
                {
                    // This name filter is case-sensitive, unlike the matching against existing
                    // rows below.
                    dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                }

                // Uppercase names of every existing row, used to find a free name when renaming.
                var dict = new Dictionary<string, DateTime>();
                existedEntityList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);

                var count = 0;
                var rename_list = new Dictionary<string, string>();
                foreach (var entity in existedEntityList)
                {
                    var needDelete = false;
                    // Each existing row has one of three outcomes: no incoming match, a match with
                    // a different modify time, or a match with the same time. A same-time match is
                    // logged as skipped and removed from dataList, so it is not inserted.
                    var existedData = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                    if (existedData == null)
                    {
                        //not in the restore data, delete it only when overwriting
                        needDelete = option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name));
                    }
                    else if (existedData.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                    {
                        //change rule name to prevent same name conflict, or delete the existed row before restoring it
                        if (option == OmegaRestoreOption.RENAME)
                        {
                            // RENAME keeps the existing row and gives the incoming one the first
                            // free suffix: with "Rule" and "Rule_1" present, "Rule_2" is chosen.
                            // rename_list maps the uppercased new name to the old name, so the
                            // insert is logged as a rename.
                            var i = 1;
                            while (true)
                            {
                                var new_name = string.Format("{0}_{1}", existedData.name, i);
                                if (dict.ContainsKey(new_name.ToUpper()))
                                {
                                    i++;
                                }
                                else
                                {
                                    rename_list[new_name.ToUpper()] = existedData.name;
                                    existedData.name = new_name;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // An empty value marks a replacement. It suppresses the separate
                            // DELETE log entry and makes the later insert log as INSERT.
                            rename_list[existedData.name.ToUpper()] = string.Empty;
                            needDelete = true;
                        }
                    }
                    else
                    {
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, existedData.name);
                        dataList.Remove(existedData);
                    }
                    if (needDelete)
                    {
                        // Rows being replaced are not logged as deleted; only their later INSERT
                        // appears.
                        if (!rename_list.ContainsKey(entity.name.ToUpper()))
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                        if (!bSimulate)
                        {
                            context.omegasdkrules.Remove(entity);
                            count++;
                            if (count >= batchSize)
                            {
                                context.SaveChanges();
                                count = 0;
                            }
                        }
                        retval = true;
                    }
                }
                // Pending deletions are saved before any insert, so a replacement row is added
                // only after the row it replaces is gone.
                if (!bSimulate && count > 0)
                {
                    context.SaveChanges();
                    count = 0;
                }
                foreach (var data in dataList)
                {
                    // Options other than OVERWRITE give the row and each of its child rows new
                    // uuids and point every child's mother_uuid at the parent's new uuid.
                    // OVERWRITE keeps the incoming uuids.
                    if (option != OmegaRestoreOption.OVERWRITE)
                    {
                        data.uuid = Guid.NewGuid();
                        if (data is OmegaSDKRulePSTable)
                        {
                            (data as OmegaSDKRulePSTable).omegasdkrulepsparams?.ToList().ForEach(m =>
                            {
                                m.uuid = Guid.NewGuid();
                                m.mother_uuid = data.uuid;
                            });
                        }
                        else if (data is OmegaSDKRuleSNMPTable)
                        {
                            (data as OmegaSDKRuleSNMPTable).omegasdkruleoneobjects?.ToList().ForEach(m =>
                            {
                                m.uuid = Guid.NewGuid();
                                m.mother_uuid = data.uuid;
                            });
                        }
                        else if (data is OmegaSDKRuleSNMPTrapTable)
                        {
                            (data as OmegaSDKRuleSNMPTrapTable).omegasdkruleonetrapvars?.ToList().ForEach(m =>
                            {
                                m.uuid = Guid.NewGuid();
                                m.mother_uuid = data.uuid;
                            });
                        }
                    }
                    // Computed after the rename and uuid changes above.
                    data.record_header.md5_checksum = data.calculateCheckSum();
                    data.RowVersion = null;
                    if (funcLogger != null)
                    {
                        try
                        {
                            // Looking up rename_list gives the old name for a renamed row. A
                            // replacement or a new row gives an empty value and is logged as
                            // INSERT.
                            var rename = rename_list.ContainsKey(data.name.ToUpper()) ? rename_list[data.name.ToUpper()] : string.Empty;
                            if (string.IsNullOrEmpty(rename))
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name);
                            }
                            else
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, rename);
                            }
                        }
                        catch
                        {
                            // An exception from the first logger call is reported through the same
                            // logger as an ERROR for this row, and the row is still added.
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, data.name);
                        }
                    }
                    if (!bSimulate)
                    {
                        context.omegasdkrules.Add(data);
                        count++;
                        if (count >= batchSize)
                        {
                            context.SaveChanges();
                            count = 0;
                        }
                    }
                    // Set for every remaining row, including simulated runs.
                    retval = true;
                }
                // Saves the last partial batch; under bSimulate count stays zero, so nothing is
                // saved.
                if (count > 0)
                {
                    context.SaveChanges();
                }
            }


            return retval;
        }
    }
}
