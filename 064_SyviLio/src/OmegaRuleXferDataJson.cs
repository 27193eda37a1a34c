/*
 * Moves VMware rule rows between the database's rule table and public in-memory lists, one list
 * per rule family. SyncFromDatabase works out from the subtype selection which lists to refresh
 * and fills them through GetEntityList, which keeps unchanged in-memory rows and re-reads only new
 * or changed ones. SyncToDatabase walks the same selection and hands each list to SetEntityList,
 * which deletes, replaces, renames or inserts rows according to the restore option and batches its
 * SaveChanges calls. GetSubTypes turns the comma-separated subtype text into discriminator names,
 * and GetChangeFilter and GetDataRecords use subtype, folder and rule_type to narrow rows. The
 * subtype, folder and schema values are inherited state read or written by several of these
 * methods.
 */
using DrareVel;
using BrireVia;
using RalriTor;
using CyneTec;
using Constants = EvdeNix.Constants;
using FenraBex;
using FenraBex.Models;
using log4net;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Reflection;

namespace SyviLio
{
    public class OmegaRuleXferDataJson : OmegaXferDataJson
    {
        /// <summary>
        /// Per-type log4net logger, created once when the class is first used.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each list below holds the rows of one rule family. SyncFromDatabase fills it and
        /// SyncToDatabase and GetDataRecords read it. It is null when the family was not selected
        /// or GetEntityList found no rows.
        /// </summary>
        public List<OmegaSDKRulePSTable> ps { get; set; }
        /// <summary>
        /// Holds host, VM, resource pool, cluster and datacenter performance rules together;
        /// rule_type tells them apart.
        /// </summary>
        public List<OmegaSDKRuleVMwarePerformanceTable> VMwarePerformance { get; set; }
        /// <summary>
        /// Holds the summary rules of several object kinds, told apart by rule_type.
        /// </summary>
        public List<OmegaSDKRuleVMwareSummaryTable> VMwareSummary { get; set; }
        /// <summary>
        /// Holds VM, resource pool, cluster and datacenter status rules, told apart by rule_type;
        /// host status has its own list below.
        /// </summary>
        public List<OmegaSDKRuleVMwareStatusTable> VMwareStatus { get; set; }
        public List<OmegaSDKRuleHostStatusTable> HostStatus { get; set; }
        public List<OmegaSDKRuleHardwareStatusTable> HardwareStatus { get; set; }
        public List<OmegaSDKRuleSnapshotTable> Snapshot { get; set; }
        public List<OmegaSDKRuleVersionAndPatchTable> VersionAndPatch { get; set; }
        public List<OmegaSDKRulevCenterIdleSessionTable> vCenterIdleSession { get; set; }
        public List<OmegaSDKRuleGuestToolTable> GuestTool { get; set; }
        public List<OmegaSDKRuleDatastoreVolumeTable> DatastoreVolume { get; set; }
        public List<OmegaSDKRuleDatastoreVisibilityTable> DatastoreVisibility { get; set; }

        /// <summary>
        /// Lists the name and modification header of the rows in the family named by subtype,
        /// compared in lower case. A per-object-type name such as omegasdkrulehostsummary picks
        /// rows out of a shared VMware list by rule_type, while the other names take their list
        /// whole. An empty or unmatched subtype returns null. A matched branch whose list is null
        /// returns a selection whose objects is null rather than empty.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            // Both the full name and the short form ps select the ps list; the branches after this
            // one accept only full names.
            if (subtype?.ToLower() == "omegasdkruleps" || subtype?.ToLower() == "ps")
            {
                // Each entry copies the row's name and the four modification fields of
                // record_header into an ImportObject.
                return new ImportSelection() { objects = ps?.Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == "omegasdkrulehostperformance")
            {
                // VMwarePerformance holds every performance kind, so each performance branch keeps
                // only rows whose rule_type equals that kind's constant.
                return new ImportSelection() { objects = VMwarePerformance?.Where(m => m.rule_type == Constants.uuidHostPerformance).Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == "omegasdkrulevmperformance")
            {
                return new ImportSelection() { objects = VMwarePerformance?.Where(m => m.rule_type == Constants.uuidVMPerformance).Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == "omegasdkruleresourcepoolperformance")
            {
                return new ImportSelection() { objects = VMwarePerformance?.Where(m => m.rule_type == Constants.uuidResourcePoolPerformance).Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if(subtype?.ToLower() == ("omegasdkruleclusterperformance"))
            {
                return new ImportSelection() { objects = VMwarePerformance?.Where(m => m.rule_type == Constants.uuidClusterPerformance).Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == ("omegasdkruledatacenterperformance"))
            {
                return new ImportSelection() { objects = VMwarePerformance?.Where(m => m.rule_type == Constants.uuidDatacenterPerformance).Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == ("omegasdkrulehostsummary"))
            {
                // Summary rows are split by rule_type in the same way, one branch per object kind.
                return new ImportSelection() { objects = VMwareSummary?.Where(m => m.rule_type == Constants.uuidHostSummary).Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == ("omegasdkrulevmsummary"))
            {
                return new ImportSelection() { objects = VMwareSummary?.Where(m => m.rule_type == Constants.uuidVMSummary).Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == ("omegasdkruleresourcepoolsummary"))
            {
                return new ImportSelection() { objects = VMwareSummary?.Where(m => m.rule_type == Constants.uuidResourcePoolSummary).Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == ("omegasdkruleclustersummary"))
            {
                return new ImportSelection() { objects = VMwareSummary?.Where(m => m.rule_type == Constants.uuidClusterSummary).Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == "omegasdkrulevmstatus")
            {
                // Status rows are split by rule_type in the same way; host status is handled
                // separately because it has its own list.
                return new ImportSelection() { objects = VMwareStatus?.Where(m => m.rule_type == Constants.uuidVMStatus).Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if(subtype?.ToLower() == "omegasdkruleresourcepoolstatus")
            {
                return new ImportSelection() { objects = VMwareStatus?.Where(m => m.rule_type == Constants.uuidResourcePoolStatus).Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if(subtype?.ToLower() == "omegasdkruleclusterstatus")
            {
                return new ImportSelection() { objects = VMwareStatus?.Where(m => m.rule_type == Constants.uuidClusterStatus).Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == "omegasdkruledatacenterstatus")
            {
                return new ImportSelection() { objects = VMwareStatus?.Where(m => m.rule_type == Constants.uuidDatacenterStatus).Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == "omegasdkrulehoststatus")
            {
                // From here on each family has its own list, so its rows are taken with no
                // rule_type filter.
                return new ImportSelection() { objects = HostStatus?.Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == "omegasdkrulehardwarestatus")
            {
                return new ImportSelection() { objects = HardwareStatus?.Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == "omegasdkrulesnapshot")
            {
                return new ImportSelection() { objects = Snapshot?.Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == "omegasdkruleversionandpatch")
            {
                return new ImportSelection() { objects = VersionAndPatch?.Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == "omegasdkrulevcenteridlesession")
            {
                return new ImportSelection() { objects = vCenterIdleSession?.Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == "omegasdkruleguesttool")
            {
                return new ImportSelection() { objects = GuestTool?.Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == "omegasdkruledatastorevolume")
            {
                return new ImportSelection() { objects = DatastoreVolume?.Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }
            else if (subtype?.ToLower() == "omegasdkruledatastorevisibility")
            {
                return new ImportSelection() { objects = DatastoreVisibility?.Select(m =>
                {
                    return new ImportObject()
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine
                    };
                }).ToList() };
            }

            // Reached when subtype is null, empty or matches no branch.
            return null;
        }

        /// <summary>
        /// Refreshes the selected lists when IsChanged reports a change or bForced is set, and
        /// otherwise leaves them as they are. One context serves the whole refresh, and each list
        /// is replaced by GetEntityList's result, which may be null.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                // GetSubTypes has already folded per-object-type names into family names, so for
                // subtype hostperformance this is [omegasdkrulevmwareperformance] and only the
                // VMwarePerformance block below runs.
                var subtypes = GetSubTypes();

                using (var context = FenteZo_COPIA.GetDbContext())
                {
                    // The ps block is the only one that also tests the raw subtype, compared
                    // case-sensitively. An empty subtype, the full or short ps name, the catch-all
                    // omegasdkrule or the lower-cased baseline name loads it.
                    if (string.IsNullOrEmpty(subtype) || subtype == "omegasdkrule" || subtype == "omegasdkruleps" || subtype == "ps" || subtype == "Argent Omega Baseline".ToLower() || (subtypes != null && (subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleps"))))
                    {
                        ps = GetEntityList(context, ps);
                    }
                    
                    // Each remaining family loads when subtypes is null or empty, when it contains
                    // omegasdkrule, or when it contains the family or one of its per-object-type
                    // names. A subtype made only of @ entries gives an empty list, so every family
                    // except ps is loaded.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulevmwareperformance") || subtypes.Contains("omegasdkrulehostperformance") || subtypes.Contains("omegasdkrulevmperformance") || subtypes.Contains("omegasdkruleresourcepoolperformance") || subtypes.Contains("omegasdkruleclusterperformance") || subtypes.Contains("omegasdkruledatacenterperformance"))
                    {
                        VMwarePerformance = GetEntityList(context, VMwarePerformance);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulevmwaresummary") || subtypes.Contains("omegasdkrulehostsummary") || subtypes.Contains("omegasdkrulevmsummary") || subtypes.Contains("omegasdkruleresourcepoolsummary") || subtypes.Contains("omegasdkruleclustersummary") || subtypes.Contains("omegasdkruledatacentersummary"))
                    {
                        VMwareSummary = GetEntityList(context, VMwareSummary);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulevmwarestatus") || subtypes.Contains("omegasdkrulevmstatus") || subtypes.Contains("omegasdkruleresourcepoolstatus") || subtypes.Contains("omegasdkruleclusterstatus") || subtypes.Contains("omegasdkruledatacenterstatus"))
                    {
                        VMwareStatus = GetEntityList(context, VMwareStatus);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulehoststatus"))
                    {
                        HostStatus = GetEntityList(context, HostStatus);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulehardwarestatus"))
                    {
                        HardwareStatus = GetEntityList(context, HardwareStatus);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesnapshot"))
                    {
                        Snapshot = GetEntityList(context, Snapshot);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleversionandpatch"))
                    {
                        VersionAndPatch = GetEntityList(context, VersionAndPatch);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulevcenteridlesession"))
                    {
                        vCenterIdleSession = GetEntityList(context, vCenterIdleSession);
                    }
                    
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleguesttool"))
                    {
                        GuestTool = GetEntityList(context, GuestTool);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatastorevolume"))
                    {
                        DatastoreVolume = GetEntityList(context, DatastoreVolume);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatastorevisibility"))
                    {
                        DatastoreVisibility = GetEntityList(context, DatastoreVisibility);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the selected lists back under the same change gate and the same selection tests
        /// as SyncFromDatabase, so a list is written only when it would also have been read for
        /// this subtype. All families share one context, and the values SetEntityList returns are
        /// discarded.
        /// </summary>
        public override void SyncToDatabase(bool  bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                var subtypes = GetSubTypes();

                using (var context = FenteZo_COPIA.GetDbContext())
                {
                    // A null list still reaches SetEntityList, which treats it as empty and, under
                    // RESTORE, deletes every stored row of that type.
                    if (string.IsNullOrEmpty(subtype) || subtype == "omegasdkrule" || subtype == "omegasdkruleps" || subtype == "ps" || subtype == "Argent Omega Baseline".ToLower() || (subtypes != null && (subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleps"))))
                    {
                        SetEntityList(context, ps, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    // The performance, summary and status lists are written whole, including rows
                    // of every rule_type they hold.
                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulevmwareperformance") || subtypes.Contains("omegasdkrulehostperformance") || subtypes.Contains("omegasdkrulevmperformance") || subtypes.Contains("omegasdkruleresourcepoolperformance") || subtypes.Contains("omegasdkruleclusterperformance") || subtypes.Contains("omegasdkruledatacenterperformance"))
                    {
                        SetEntityList(context, VMwarePerformance, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulevmwaresummary") || subtypes.Contains("omegasdkrulehostsummary") || subtypes.Contains("omegasdkrulevmsummary") || subtypes.Contains("omegasdkruleresourcepoolsummary") || subtypes.Contains("omegasdkruleclustersummary") || subtypes.Contains("omegasdkruledatacentersummary"))
                    {
                        SetEntityList(context, VMwareSummary, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulevmwarestatus") || subtypes.Contains("omegasdkrulevmstatus") || subtypes.Contains("omegasdkruleresourcepoolstatus") || subtypes.Contains("omegasdkruleclusterstatus") || subtypes.Contains("omegasdkruledatacenterstatus"))
                    {
                        SetEntityList(context, VMwareStatus, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulehoststatus"))
                    {
                        SetEntityList(context, HostStatus, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulehardwarestatus"))
                    {
                        SetEntityList(context, HardwareStatus, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulesnapshot"))
                    {
                        SetEntityList(context, Snapshot, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleversionandpatch"))
                    {
                        SetEntityList(context, VersionAndPatch, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkrulevcenteridlesession"))
                    {
                        SetEntityList(context, vCenterIdleSession, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruleguesttool"))
                    {
                        SetEntityList(context, GuestTool, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatastorevolume"))
                    {
                        SetEntityList(context, DatastoreVolume, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }

                    if (subtypes == null || subtypes.Count <= 0 || subtypes.Contains("omegasdkrule") || subtypes.Contains("omegasdkruledatastorevisibility"))
                    {
                        SetEntityList(context, DatastoreVisibility, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the configured database engine, passing SQLServer as the fallback value to
        /// Int2Enum. It also writes the inherited schema: empty for SQL Server Compact and SQLite,
        /// which have no schemas, and dbo for any other engine.
        /// </summary>
        public override SQLType GetSqlType(out string connectionString)
        {
            // The connection string reaches the caller only through the out parameter.
            connectionString = FenteZo_COPIA.GetConnectionString();

            var sql_type = DrareVel.Int2EnumExtension.Int2Enum(FenteZo_COPIA.GetDBType(), SQLType.SQLServer);
            if (sql_type == SQLType.SQLServerCompact || sql_type == SQLType.SQLite)
            {
                schema = string.Empty;
            }
            else
            {
                schema = "dbo";
            }

            return sql_type;
        }

        /// <summary>
        /// Category label passed with every logger call in SetEntityList.
        /// </summary>
        public override string GetCategory()
        {
            return (@"Argent Omega for VMware Rule");
        }

        /// <summary>
        /// Turns the comma-separated subtype into distinct lower-case family names, the values
        /// GetChangeFilter compares with DISCRIMINATOR. Returns null for a null or empty subtype,
        /// and an empty list when every entry begins with @.
        /// </summary>
        public override List<string> GetSubTypes()
        {
            if (string.IsNullOrEmpty(subtype))
            {
                return null;
            }

            // Each entry is trimmed, lower-cased and given the omegasdkrule prefix unless it
            // already has it or begins with @, so " VMStatus" becomes omegasdkrulevmstatus.
            var list = Array.ConvertAll(subtype.Split(','), new Converter<string, string>((string p) =>
            {
                var st = p.Trim().ToLower();
                if (!st.StartsWith("@") && !st.StartsWith("omegasdkrule"))
                {
                    st = "omegasdkrule" + st;
                }
                return st;
            })).ToList();

            // Entries beginning with @ were spared the prefix above so that they can be recognised
            // and dropped here.
            list.RemoveAll(m=>m.StartsWith("@"));

            // Per-object-type names collapse into the name of the family list that stores them.
            // For example "hostperformance, vmperformance, snapshot" gives
            // omegasdkrulevmwareperformance twice and then omegasdkrulesnapshot, and Distinct
            // leaves two entries.
            var values = new List<string>();
            foreach(var m in list)
            {
                switch(m)
                {
                    case "omegasdkrulehostperformance":
                    case "omegasdkrulevmperformance":
                    case "omegasdkruleresourcepoolperformance":
                    case "omegasdkruleclusterperformance":
                    case "omegasdkruledatacenterperformance":
                        values.Add("omegasdkrulevmwareperformance");
                        break;
                    case "omegasdkrulehostsummary":
                    case "omegasdkrulevmsummary":
                    case "omegasdkruleresourcepoolsummary":
                    case "omegasdkruleclustersummary":
                    case "omegasdkruledatacentersummary":
                        values.Add("omegasdkrulevmwaresummary");
                        break;
                    case "omegasdkrulevmstatus":
                    case "omegasdkruleresourcepoolstatus":
                    case "omegasdkruleclusterstatus":
                    case "omegasdkruledatacenterstatus":
                        values.Add("omegasdkrulevmwarestatus");
                        break;
                    // Family names, ps, the catch-all omegasdkrule and any unknown name pass
                    // through unchanged.
                    default:
                        values.Add(m);
                        break;
                }
            }

            return values.Distinct().ToList();
        }

        /// <summary>
        /// Builds a SQL condition from subtype and folder, joining its clauses with AND. Returns an
        /// empty string when neither value adds a clause.
        /// </summary>
        protected override string GetChangeFilter()
        {
            string filter = string.Empty;

            // A subtype equal to {PRODUCT_NAME}, ignoring case, adds no discriminator or rule-type
            // clause, so only the folder clause can apply.
            if (!string.IsNullOrEmpty(subtype) && (string.Compare(subtype, "{PRODUCT_NAME}", true) != 0))
            {
                var subtypes = GetSubTypes();
                // Several family names produce an IN list and one produces an equality. Single
                // quotes inside each value are doubled so the literal stays closed. An empty list,
                // from a subtype made only of @ entries, adds no discriminator clause.
                if (subtypes.Count > 1)
                {
                    filter = string.Format("DISCRIMINATOR in ({0})", "'" + String.Join("','", subtypes.Select(s => s.Replace("'", "''"))) + "'");
                }
                else if (subtypes.Count == 1)
                {
                    filter = string.Format("DISCRIMINATOR = '{0}'", subtypes[0].Replace("'", "''"));
                }

                if (!string.IsNullOrEmpty(subtype))
                {
                    // The rule-type clause is keyed on the raw subtype and matches only the exact
                    // lower-case short names. Subtype vmstatus gives DISCRIMINATOR =
                    // 'omegasdkrulevmwarestatus' AND RULE_TYPE='…' with the VM status constant,
                    // while VMStatus or omegasdkrulevmstatus gets the discriminator alone. Each of
                    // these short names yields a one-entry list, so the leading AND always follows
                    // a discriminator clause.
                    switch (subtype)
                    {
                        case "hostperformance":
                            filter += string.Format(" AND RULE_TYPE='{0}'", Constants.uuidHostPerformance.ToString());
                            break;
                        case "vmperformance":
                            filter += string.Format(" AND RULE_TYPE='{0}'", Constants.uuidVMPerformance.ToString());
                            break;
                        case "resourcepoolperformance":
                            filter += string.Format(" AND RULE_TYPE='{0}'", Constants.uuidResourcePoolPerformance.ToString());
                            break;
                        case "clusterperformance":
                            filter += string.Format(" AND RULE_TYPE='{0}'", Constants.uuidClusterPerformance.ToString());
                            break;
                        case "datacenterperformance":
                            filter += string.Format(" AND RULE_TYPE='{0}'", Constants.uuidDatacenterPerformance.ToString());
                            break;
                        case "hostsummary":
                            filter += string.Format(" AND RULE_TYPE='{0}'", Constants.uuidHostSummary.ToString());
                            break;
                        case "vmsummary":
                            filter += string.Format(" AND RULE_TYPE='{0}'", Constants.uuidVMSummary.ToString());
                            break;
                        case "resourcepoolsummary":
                            filter += string.Format(" AND RULE_TYPE='{0}'", Constants.uuidResourcePoolSummary.ToString());
                            break;
                        case "clustersummary":
                            filter += string.Format(" AND RULE_TYPE='{0}'", Constants.uuidClusterSummary.ToString());
                            break;
                        case "vmstatus":
                            filter += string.Format(" AND RULE_TYPE='{0}'", Constants.uuidVMStatus.ToString());
                            break;
                        case "resourcepoolstatus":
                            filter += string.Format(" AND RULE_TYPE='{0}'", Constants.uuidResourcePoolStatus.ToString());
                            break;
                        case "clusterstatus":
                            filter += string.Format(" AND RULE_TYPE='{0}'", Constants.uuidClusterStatus.ToString());
                            break;
                        case "datacenterstatus":
                            filter += string.Format(" AND RULE_TYPE='{0}'", Constants.uuidDatacenterStatus.ToString());
                            break;
                        default:
                            break;
                    }
                }
            }

            // The folder clause is joined with AND only when another clause precedes it, and its
            // quotes are doubled like the discriminator values.
            if (!string.IsNullOrEmpty(folder))
            {
                if (!string.IsNullOrEmpty(filter))
                {
                    filter += " AND ";
                }
                filter += string.Format("FOLDER_PATH = '{0}'", folder.Replace("'", "''"));
            }
            return (filter);
        }

        /// <summary>
        /// Single table holding every family; GetChangeFilter narrows it by DISCRIMINATOR,
        /// RULE_TYPE and FOLDER_PATH.
        /// </summary>
        public override string GetSqlTableName()
        {
            return (@"VALNEVO_OMEGA_VMWARE_RULE");
        }

        /// <summary>
        /// Returns the rows of type T for the current folder. It reuses dataList entries whose name
        /// and modify_time_utc still match the database and reads the rest afresh. Names are
        /// compared in upper case. The result is sorted by name, ignoring case, and is null instead
        /// of empty.
        /// </summary>
        private List<T> GetEntityList<T>(FenraBexContext context, List<T> dataList) where T: OmegaSDKRuleTable
        {
            List<T> newListSDK;

            // With an existing list, only new or changed rows are fetched in full. For example,
            // with A(t1), B(t2) and C in memory and A(t1), B(t3) and D stored, C is dropped, A is
            // kept, B and D are re-read, and the result is A, B, D.
            if (dataList != null && dataList.Count > 0)
            {
                // dict maps upper-cased stored names to their modification time. After the loop
                // below it holds only the names that must be fetched.
                var dict = new Dictionary<string, DateTime>();
                List<string> changeList = null;

                // No folder means every row of T. A folder for which IsEmptyFolderPath is true
                // means rows with an empty folderPath. Any other folder must equal folderPath
                // exactly.
                if (string.IsNullOrEmpty(folder))
                {
                    // Only name and modification time are projected, so this check does not load
                    // whole rows.
                    var check = context.omegasdkrules.OfType<T>().Select(m => new
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc
                    }).ToList();
                    // When two stored names differ only in case, the later row's time overwrites
                    // the earlier one.
                    check.ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                else if (folder.IsEmptyFolderPath())
                {
                    var check = context.omegasdkrules.OfType<T>().Where(m => string.IsNullOrEmpty(m.folderPath)).Select(m => new
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc
                    }).ToList();
                    check.ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                else
                {
                    var check = context.omegasdkrules.OfType<T>().Where(m => m.folderPath == this.folder).Select(m => new
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc
                    }).ToList();
                    check.ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }

                // In-memory rows whose name is no longer stored are dropped.
                dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));

                changeList = new List<string>();
                foreach(var m in dataList)
                {
                    // Equal times mean the in-memory copy is current, so its name leaves dict and
                    // it is not fetched again; a different time marks it for replacement.
                    if (dict[m.name.ToUpper()] == m.record_header.modify_time_utc) 
                    {
                        dict.Remove(m.name.ToUpper());
                    }
                    else
                    {
                        changeList.Add(m.name);
                    }
                }

                // Changed rows are removed by exact name so that the fetched database copy takes
                // their place.
                if (changeList.Count > 0)
                {
                    dataList.RemoveAll(m => changeList.Contains(m.name));
                }

                // The names left in dict are the stored rows absent from memory plus the changed
                // ones.
                newListSDK = context.omegasdkrules.OfType<T>().Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m=>m.name).ToList();

            }
            else
            {
                // Without in-memory rows, the whole folder selection is loaded.
                if (string.IsNullOrEmpty(folder))
                {
                    newListSDK = context.omegasdkrules.OfType<T>().OrderBy(m => m.name).ToList();
                }
                else if (folder.IsEmptyFolderPath())
                {
                    newListSDK = context.omegasdkrules.OfType<T>().Where(m => string.IsNullOrEmpty(m.folderPath)).OrderBy(m => m.name).ToList(); ;
                }
                else
                {
                    newListSDK = context.omegasdkrules.OfType<T>().Where(m => m.folderPath == this.folder).OrderBy(m => m.name).ToList();
                }
            }

            // An exact short subtype such as clusterstatus keeps only fetched rows of that
            // rule_type; reused in-memory rows appended below are not filtered here.
            if (!string.IsNullOrEmpty(subtype))
            {
                switch (subtype)
                {
                    case "hostperformance":
                        newListSDK = newListSDK.Where(m => m.rule_type == Constants.uuidHostPerformance).ToList();
                        break;
                    case "vmperformance":
                        newListSDK = newListSDK.Where(m => m.rule_type == Constants.uuidVMPerformance).ToList();
                        break;
                    case "resourcepoolperformance":
                        newListSDK = newListSDK.Where(m => m.rule_type == Constants.uuidResourcePoolPerformance).ToList();
                        break;
                    case "clusterperformance":
                        newListSDK = newListSDK.Where(m => m.rule_type == Constants.uuidClusterPerformance).ToList();
                        break;
                    case "datacenterperformance":
                        newListSDK = newListSDK.Where(m => m.rule_type == Constants.uuidDatacenterPerformance).ToList();
                        break;
                    case "hostsummary":
                        newListSDK = newListSDK.Where(m => m.rule_type == Constants.uuidHostSummary).ToList();
                        break;
                    case "vmsummary":
                        newListSDK = newListSDK.Where(m => m.rule_type == Constants.uuidVMSummary).ToList();
                        break;
                    case "resourcepoolsummary":
                        newListSDK = newListSDK.Where(m => m.rule_type == Constants.uuidResourcePoolSummary).ToList();
                        break;
                    case "clustersummary":
                        newListSDK = newListSDK.Where(m => m.rule_type == Constants.uuidClusterSummary).ToList();
                        break;
                    case "vmstatus":
                        newListSDK = newListSDK.Where(m => m.rule_type == Constants.uuidVMStatus).ToList();
                        break;
                    case "resourcepoolstatus":
                        newListSDK = newListSDK.Where(m => m.rule_type == Constants.uuidResourcePoolStatus).ToList();
                        break;
                    case "clusterstatus":
                        newListSDK = newListSDK.Where(m => m.rule_type == Constants.uuidClusterStatus).ToList();
                        break;
                    case "datacenterstatus":
                        newListSDK = newListSDK.Where(m => m.rule_type == Constants.uuidDatacenterStatus).ToList();
                        break;
                    default:
                        break;
                }
            }

            // The child collections of ps and VMware performance rules are copied to plain lists
            // whose items have parent set to null, so the children no longer point back to their
            // rule.
            newListSDK.ForEach(rule=> { 
                if (rule is OmegaSDKRulePSTable) {
                    var ps = rule as OmegaSDKRulePSTable;
                    var list = ps.omegasdkrulepsparams.ToList();
                    list.ForEach(m => m.parent = null);
                    ps.omegasdkrulepsparams = list;
                } else if (rule is OmegaSDKRuleVMwarePerformanceTable)
                {
                    var perf = rule as OmegaSDKRuleVMwarePerformanceTable;
                    var list = perf.omegasdkrulevmwareperformanceonecounters.ToList();
                    list.ForEach(m=>m.parent = null);
                    perf.omegasdkrulevmwareperformanceonecounters = list;
                }
            });

            newListSDK.Sort((m1, m2)=> { return string.Compare(m1.name, m2.name, true); });

            // Reused in-memory rows are appended and the list is sorted again so that fetched and
            // reused rows interleave by name.
            if (dataList != null && dataList.Count > 0)
            {
                newListSDK.AddRange(dataList);
                newListSDK.Sort((m1, m2) => { return string.Compare(m1.name, m2.name, true); });
            }
            
            // Callers assign this value directly, so a family with no rows becomes null rather
            // than an empty list.
            if (newListSDK.Count <= 0) return (null);
            return (newListSDK);
        }

        /// <summary>
        /// Writes dataList into the stored rows of type T according to option. In simulation only
        /// the logger is called. Otherwise removals and additions are saved in batches of batchSize
        /// (100 by default), with a final save for the remainder. dbList holds every stored row of
        /// T, with no folder or rule_type narrowing.
        /// </summary>
        private bool SetEntityList<T>(FenraBexContext context, List<T> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100) where T : OmegaSDKRuleTable
        {
            bool ok = false;

            var dbList = context.omegasdkrules.OfType<T>().ToList();

            if (dataList != null)
            {
                dataList.ForEach(m => m.RowVersion = null);
            }

            // A null or empty list has nothing to insert. RESTORE deletes every stored row of T,
            // while other options delete only rows named in names_to_restore.
            if (dataList == null || dataList.Count <= 0)
            {
                int num = 0;

                foreach (var entity in dbList)
                {
                    if (option != OmegaRestoreOption.RESTORE)
                    {
                        // Outside RESTORE, names are compared ignoring case and each match is
                        // logged with a type-changed marker; ok stays false in this branch.
                        if (names_to_restore?.Any(x => string.Compare(x, entity.name, true) == 0) == true)
                        {
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name + " *** TYPE CHANGED ***", null);
                            if (!bSimulate)
                            {
                                context.omegasdkrules.Remove(entity);
                                // num counts only real removals, so no batch save happens in
                                // simulation.
                                if (++num >= batchSize)
                                {
                                    context.SaveChanges();
                                    num = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Under RESTORE every stored row is logged and deleted, and ok becomes
                        // true even in simulation.
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                        if (!bSimulate)
                        {
                            context.omegasdkrules.Remove(entity);
                            if (++num >= batchSize)
                            {
                                context.SaveChanges();
                                num = 0;
                            }
                        }
                        ok = true;
                    }
                }

                // Removals still pending after the loop are saved.
                if (num > 0)
                {
                    context.SaveChanges();
                }

                return ok;
            }

            // When a name list is given, only incoming rows whose name appears in it exactly, case
            // included, are written.
            if (names_to_restore != null)
            {
                dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
            }

            // dict holds the upper-cased stored names and is used to find a free name when
            // renaming.
            var dict = new Dictionary<string, DateTime>();
            dbList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);

            int count = 0;
            // renameDict is keyed by upper-cased incoming name. An empty value marks an insert
            // that replaces a stored row, and a non-empty value holds the original name of a
            // renamed copy. Names absent from it are logged as inserts.
            var renameDict = new Dictionary<string, string>();

            foreach (var entity in dbList)
            {
                bool remove = false;

                // Incoming and stored rows are paired by name, ignoring case; the first match
                // wins.
                var data = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                if (data == null)
                {
                    // A stored row with no incoming counterpart is deleted only under RESTORE, and
                    // then only when no name list was given or the list names the row.
                    remove = option == OmegaRestoreOption.RESTORE && (names_to_restore == null || names_to_restore.Contains(entity.name));
                }
                else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                {
                    // A different modification time is a conflict. RENAME keeps the stored row and
                    // inserts the incoming one under the first free suffix: with Rule and Rule_1
                    // stored, the incoming Rule becomes Rule_2 and is later logged as a rename
                    // with Rule_2 and Rule.
                    if (option == OmegaRestoreOption.RENAME)
                    {
                        for (int i = 1; ; ++i)
                        {
                            var newName = string.Format("{0}_{1}", data.name, i);
                            // Only stored names are checked, compared in upper case.
                            if (!dict.ContainsKey(newName.ToUpper()))
                            {
                                renameDict[newName.ToUpper()] = data.name;
                                data.name = newName;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Any other option replaces the stored row: it is deleted here, and the
                        // incoming row is inserted below and logged as an update.
                        renameDict[data.name.ToUpper()] = string.Empty;
                        remove = true;
                    }
                }
                else
                {
                    // Identical times leave nothing to do, so the incoming row is logged as
                    // skipped and leaves dataList before the insert pass.
                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name, null);
                    dataList.Remove(data);
                }

                if (remove)
                {
                    // A replaced row is not logged as deleted, because its insert is logged as an
                    // update.
                    if (!renameDict.ContainsKey(entity.name.ToUpper()))
                    {
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                    }
                    if (!bSimulate)
                    {
                        context.omegasdkrules.Remove(entity);
                        if (++count >= batchSize)
                        {
                            context.SaveChanges();
                            count = 0;
                        }
                    }
                    // ok is set even in simulation, so the result reports what would change.
                    ok = true;
                }
            }

            // Pending deletions are saved before the insert pass starts, and the counter restarts
            // for the inserts.
            if (!bSimulate && count > 0)
            {
                context.SaveChanges();
                count = 0;
            }

            foreach (var data in dataList)
            {
                // Except under RESTORE, each inserted row gets a new uuid. Its ps params also get
                // new uuids, with mother_uuid pointing at the new parent uuid. RESTORE keeps the
                // incoming identifiers.
                if (option != OmegaRestoreOption.RESTORE)
                {
                    data.uuid = Guid.NewGuid();
                    if (data is OmegaSDKRulePSTable)
                    {
                        (data as OmegaSDKRulePSTable).omegasdkrulepsparams?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                    }
                }

                // The checksum is computed from the row as it now stands, after any rename or new
                // uuid. RowVersion is cleared again just before the add.
                data.record_header.md5_checksum = data.calculateCheckSum();
                data.RowVersion = null;

                if (funcLogger!=null)
                {
                    try
                    {
                        // A name missing from renameDict makes the indexer throw
                        // KeyNotFoundException, and the catch logs the row as an insert. An empty
                        // value logs an update, and a non-empty one logs a rename with the new
                        // name and the original name.
                        var renameTo = renameDict[data.name.ToUpper()];
                        if (string.IsNullOrEmpty(renameTo))
                        {
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name, null);
                        }
                        else
                        {
                            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, renameTo);
                        }
                    }catch
                    {
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name, null);
                    }
                }

                // Additions share the deletion counter's batching; in simulation nothing is added
                // to the context.
                if (!bSimulate)
                {
                    context.omegasdkrules.Add(data);
                    if (++count >= batchSize)
                    {
                        context.SaveChanges();
                        count = 0;
                    }
                }

                // ok becomes true for every row that reaches the insert pass, whether or not it
                // was actually added.
                ok = true;
            }

            // count grows only outside simulation, so this final save never runs when simulating.
            if (count > 0)
            {
                context.SaveChanges();
            }

            return ok;
        }
    }
}
