/*
 * Converts rule rows read from an XML export into typed rule records in the destination database,
 * producing one record for each resulting rule name. ImportATRules first loads an optional sibling
 * file that maps names to event ID lists, then takes a snapshot of the rule names already stored.
 * It then walks every XML row: it filters the row against the explicit, implicit and excluded
 * lists, may split one event-log row into several names, creates or reuses a table object of the
 * matching subclass, fills its fields from the tab-separated RULE_DEF_n columns, and saves it
 * unless simulating. Counters, name mappings, repository entries and link records all collect in
 * one ImportBKUSummary, which is handed to _host.bku on every exit path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;

using DrareVel;
using BrireVia;

using TellaVo;

using GarteTra;
using GarteTra.Models;
using BelraVio;

using LorriLix;

using RalriTor;
using DorroRen;
using RalriTor.Helper;

namespace GardeRex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region Rules

        #region Rule Import

        /// <summary>
        /// Returns true once every row has been walked, and false only when an exception escapes
        /// the per-name handlers. A parse or save failure for a single name only raises bku.failed,
        /// and the loop moves on to the next name. bOverwrite lets an existing rule of the same
        /// subclass be refilled, but never for a name that arrived through implicitObjects.
        /// bSimulate builds, counts and logs every record without calling SaveChanges. suffix and
        /// bku.dictOld2NewRules are passed to RSCache.ReadXml together with the NAME column.
        /// </summary>
        public bool ImportATRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> usedRuleNames, List<Guid> excludeUuids, List<string> explictObjects, List<string> implicitObjects, string suffix)
        {
            // Fixed type identifiers that are compared with the RULE_TYPE column of each row. The
            // four share identifiers map to one table subclass and one folder. They differ only in
            // the share_test_type they set and in how RULE_DEF_1 and RULE_DEF_2 are split.
            Guid ruleType_WMINetworkShareSecurity = new Guid("7CE4BBCC-50C8-49AE-B831-4ECCE3EFB36C");
            Guid ruleType_WMINetworkShareSecurityESX = new Guid("FF2BEF48-F03E-4E99-B660-4ED42A7D29A4");
            Guid ruleType_WMINetworkShareSecurityCluster = new Guid("3E5E9649-8015-4616-9497-BF5A4BE173BA");
            Guid ruleType_WMINetworkShareSecurityClusterESX = new Guid("82CCBD1C-0469-4F4E-A0EF-DDFDBC3D1E71");
            Guid folder_WMIWindowsNetworkShareSecurity = new Guid("C91FF614-B837-41D7-BEEA-E80B0D657D6B");

            // Each ruleType_ identifier below is paired with a folder_ identifier. That folder
            // identifier becomes folder_uuid for rules of that type, is passed to FillRuleBaseInfo
            // and is stored in the link record added to bku.gso.
            Guid ruleType_WMIWindowsEventLogMonitorV2 = new Guid("A848A0E9-CD0A-4CE9-9B8F-CF42E112B2E0");
            Guid folder_WMIWindowsEventLogMonitorV2 = new Guid("416AB192-0EFF-437D-9333-2EFDB65BF563");

            // A V2 row that IsComplianceRule rejects is re-typed to this identifier. It then goes
            // through the V3 splitting and ImportWindowsEventLogRule path instead of the V2 field
            // parsing.
            Guid ruleType_WMIWindowsEventLogMonitorV3 = new Guid("A848A0E9-CD0A-4CE9-9B8F-CF42E112B2E9");
            Guid folder_WMIWindowsEventLogMonitorV3 = new Guid("369D3A9B-B7BA-45A7-9CD0-9EAC1D2A169F");

            Guid ruleType_WMIWindowsFileLog = new Guid("9C49EEF0-2F3D-4170-B658-0107E5313B57");
            Guid folder_WMIWindowsFileLog = new Guid("BF1CA064-3ED6-4AE8-A1A9-FC99F5B47CC0");

            Guid ruleType_WMILINUXUnixFileLog = new Guid("fb8c8f2c-01f5-481e-bea2-7f127d6b3e38");
            Guid folder_WMILINUXUnixFileLog = new Guid("039597D3-0BBE-4881-A1BA-BB18B8EC0711");

            Guid ruleType_WMISyslog = new Guid("3bef50ed-36bb-46a1-8523-e347af73d084");
            Guid folder_WMISyslog = new Guid("3944F2C5-4B55-4686-A371-BD398C8EF849");

            Guid ruleType_WMIVMwareEventMonitor = new Guid("F07E1B02-9C4D-4486-9B6B-94EE86C500AE");
            Guid folder_WMIVMwareEvent = new Guid("C924B697-E9E2-4D75-8006-B9552FEA7263");

            Guid ruleType_WMIVMwareLogMonitor = new Guid("495BFD56-CF16-426C-9F71-8A56E826084A");
            Guid folder_WMIVMwareLog = new Guid("535E06E2-5925-4B37-872A-EDEFDF1FDD24");

            // A PowerShell row has no field parsing of its own here; its whole definition is
            // handed to ImportATEx.ImportPS.
            Guid ruleType_AgentPowerShell = new Guid("8dc2d83c-db52-4a4d-8aab-fa6a5e2e7582");
            Guid folder_ScriptMonitorPowerShell = new Guid("da78d177-29b2-45c0-beba-27b669c61914");

            // The three AgentDLL pairs and ruleType_WMIMigrated are never turned into records
            // here. They are collected into auto_rule_types and filtered out before any table
            // object is built.
            Guid ruleType_AgentDLL_WindowsNetworkShareSecurity = new Guid("8E5DA903-9C0F-46C2-AC93-4968F9C94284");
            Guid folder_AgentDLL_WindowsNetworkShareSecurity = new Guid("FF91B683-2F6A-48EF-A679-4440B5D687A9");

            Guid ruleType_AgentDLL_WindowsEventLogV2 = new Guid("73EBD739-C3B2-4363-B72B-DBDD2591E354");
            Guid folder_AgentDLL_WindowsEventLogV2 = new Guid("5D71585A-D092-47C4-847F-E3AEDD419FD9");

            Guid ruleType_AgentDLL_WindowsEventLogV3 = new Guid("C9655C60-25CE-422E-A47F-55F03BAE9CAC");
            Guid folder_AgentDLL_WindowsEventLogV3 = new Guid("74C10E4E-BF00-4F95-9A6E-348C07D27F08");

            // A row of this type is dropped without being counted or logged.
            Guid ruleType_WMIMigrated = new Guid("B048A0E9-CD0A-4CE9-9B8F-CF42E112B200");

            // Shared by every step of the import. It holds the excluded, skipped, failed, added
            // and updated counters, the definedRules name map, repository entries, the wmi name
            // list and the gso link records. The finally block publishes a new summary built from
            // it.
            ImportBKUSummary bku = new ImportBKUSummary();

            try
            {
                log.InfoFormat("Reading Pelvatra for Compliance Rules...");

                // read legacy event log
                Dictionary<string, string[]> dictLegacyEventLogSourced = new Dictionary<string, string[]>();
                // The legacy file is looked for in the same directory as the main XML. When it is
                // absent, the dictionary stays empty, and IsComplianceRule and
                // ImportWindowsEventLogRule both receive an empty map.
                string xmlLegacy = Path.Combine(Path.GetDirectoryName(xmlPath), "VALNEVO_COMPLIANCE_EVTIDS.xml");
                if (File.Exists(xmlLegacy))
                {
                    // Each row maps its NAME to a list of event IDs. A later row with the same
                    // NAME replaces the earlier entry, because the indexer assigns rather than
                    // adds.
                    foreach (var cacheLE in RSCache.ReadXml(xmlLegacy))
                    {
                        string name = cacheLE.dictCol2Val["NAME"];
                        string sourced_eventids = cacheLE.dictCol2Val["DEFINITION"];
                        List<string> listIDs = new List<string>();
                        if (!string.IsNullOrEmpty(sourced_eventids))
                        {
                            foreach (string pass in sourced_eventids.ParseStringByNewLine())
                            {
                                // Each line of DEFINITION may hold several IDs separated by commas
                                // or semicolons. Every piece is trimmed. An empty piece left by a
                                // trailing separator is kept as an empty string.
                                string[] ids = Array.ConvertAll(pass.Split(new char[] { ',', ';' }), p => p.Trim()).ToArray();
                                listIDs.AddRange(ids);
                            }
                        }
                        // Duplicates are dropped and the IDs are sorted as strings, not as
                        // numbers. For example, DEFINITION "10, 20" on one line and "10;30;100" on
                        // the next yields 10, 100, 20, 30.
                        listIDs = listIDs.Distinct().ToList();
                        listIDs.Sort();
                        dictLegacyEventLogSourced[name] = listIDs.ToArray();
                    }
                }

                // Counts names that reached the save step plus names whose field parsing threw.
                // Excluded, skipped and unknown-type names are not counted. The value only chooses
                // the closing log line.
                int nRules = 0;

                // One context serves the whole import. After any per-name failure, ResetContext is
                // called on it before the next name is handled.
                using (var context_dst = PelvatraComplianceAutomator_COPIA.GetDbContext())
                {
                    // Snapshot of the names already in the database, keyed in upper case so later
                    // lookups ignore case. Names split or added during this run are written into
                    // the same map further down.
                    context_dst.omegasdkrules.Select(m => m.name).ToList().ForEach(m =>
                    {
                        bku.definedRules[m.ToUpper()] = m;
                    }
                    );

                    // Both the type and the folder identifiers of the three AgentDLL pairs are
                    // listed, so a row whose RULE_TYPE carries either one is caught.
                    Guid[] auto_rule_types = new Guid[] { ruleType_AgentDLL_WindowsNetworkShareSecurity, folder_AgentDLL_WindowsNetworkShareSecurity, ruleType_AgentDLL_WindowsEventLogV2, folder_AgentDLL_WindowsEventLogV2, ruleType_AgentDLL_WindowsEventLogV3, folder_AgentDLL_WindowsEventLogV3, ruleType_WMIMigrated };
                    // ruleuuid -> foldername
                    Dictionary<Guid, string> dictAT_folders = new Dictionary<Guid, string>();

                    // rule definitions
                    foreach (var cache in RSCache.ReadXml(xmlPath, suffix, "NAME", bku.dictOld2NewRules))
                    {
                        // orgname keeps the row name from before any V2 renaming or per-log
                        // splitting. It is the key for bku.definedRules and the value checked
                        // against usedRuleNames. name becomes the base of the imported rule names.
                        string name = cache.dictCol2Val["NAME"];
                        string orgname = name;

                        // import has three states. It is null when no explicit list was given,
                        // true when the list contains the name, and false when a list exists but
                        // lacks the name. All name comparisons here ignore case.
                        bool? import = explictObjects?.Any(m => string.Compare(m, name, true) == 0);
                        bool isImplicit = implicitObjects != null && implicitObjects.Any(m => string.Compare(m, name, true) == 0);
                        // An implicit name is forced in even if the explicit list lacks it. Later,
                        // an existing rule with that name is never overwritten, even with
                        // bOverwrite set.
                        if (isImplicit)
                        {
                            import = true;
                        }
                        // Only a definite false excludes at this point. A null result (no explicit
                        // list) falls through to the uuid-based exclusion below.
                        if (import == false)
                        {
                            bku.excluded++;
                            log.InfoFormat("IGNORED - {0}", name);
                            continue;
                        }
                        // A row that was not explicitly selected is excluded when all three hold:
                        // its uuid is in excludeUuids, usedRuleNames is given, and usedRuleNames
                        // does not contain its original name. If excludeUuids is null, the lifted
                        // comparison null >= 0 is false. A null usedRuleNames also fails its test.
                        // Either way the row is kept.
                        if (import != true &&
                            excludeUuids?.IndexOf(cache.uuid) >= 0 &&
                            usedRuleNames != null && !usedRuleNames.Any(m => string.Compare(m, orgname, true) == 0)
                            )
                        {
                            // explictly exclude some rules
                            bku.excluded++;
                            log.InfoFormat("EXCLUDED - {0}", name);
                            continue;
                        }

                        // Set in the per-name loop from the matched type. It feeds
                        // FillRuleBaseInfo and the gso link record.
                        Guid folder_uuid = Guid.Empty;

                        // Guid.Parse throws when RULE_TYPE is not a valid GUID. This call sits
                        // outside the per-name try, so the outer catch ends the whole import and
                        // the method returns false.
                        Guid ruleType = Guid.Parse(cache.dictCol2Val.GetStringValue("RULE_TYPE"));

                        // Automatic rule types never produce table records. V3 AgentDLL names are
                        // only listed in bku.wmi for the caller. The migrated type is dropped
                        // silently. The remaining AgentDLL types are counted as skipped with a
                        // warning.
                        if (auto_rule_types.Any(m => m == ruleType))
                        {
                            // The V3 AgentDLL row is matched by either its type or its folder
                            // identifier, because both were placed in auto_rule_types.
                            if (ruleType_AgentDLL_WindowsEventLogV3 == ruleType || folder_AgentDLL_WindowsEventLogV3 == ruleType)
                            {
                                bku.wmi.Add(name);
                            }
                            else if (ruleType_WMIMigrated != ruleType)
                            {
                                bku.skipped++;
                                log.WarnFormat("SKIPPED - {0} (Migration Not Supported)", name);
                            }
                            continue;
                        }

                        // Parallel lists indexed by idx_rule below: rule_names[i] is imported with
                        // event_logs[i] and as_alldb[i]. Only the V3 branch fills the last two,
                        // and only the V3 branch reads them.
                        var rule_names = new List<string>();
                        var event_logs = new List<string>();
                        var as_alldb = new List<bool>();

                        if (ruleType == ruleType_WMIWindowsEventLogMonitorV2)
                        {
                            // A V2 row stays V2 only when IsComplianceRule accepts it against the
                            // legacy ID map. Otherwise it is re-typed to V3 and keeps its name
                            // unchanged.
                            if (!IsComplianceRule(cache, dictLegacyEventLogSourced))
                            {
                                ruleType = ruleType_WMIWindowsEventLogMonitorV3;
                            }
                            else
                            {
                                // The first four characters of the name are replaced by WCP_; for
                                // example, ABC_LOGON becomes WCP_LOGON. A name shorter than four
                                // characters makes Substring throw outside the per-name try, which
                                // ends the whole import.
                                name = "WCP_" + name.Substring(4);
                            }
                        }

                        // After the possible re-typing above, this test sees the final type, so a
                        // re-typed row takes the V3 branch.
                        if (ruleType == ruleType_WMIWindowsEventLogMonitorV2)
                        {
                            rule_names.Add(name);
                        }
                        else if (ruleType == ruleType_WMIWindowsEventLogMonitorV3)
                        {
                            // The V3 row is split by the event logs it references and by the kind
                            // that TestWindowsEventLogRuleType reports. A kind other than 0, 1 or
                            // 2 matches no case and leaves rule_names empty, so the row imports
                            // nothing and counts nowhere.
                            List<string> used_eventlogs = GetUsedWindowsEventLogs(cache);
                            switch (TestWindowsEventLogRuleType(cache))
                            {
                                case 0: // exact
                                    // With several logs, each log gets its own rule named
                                    // base_LOG, with spaces turned into underscores and the log
                                    // upper-cased. For example, name R with logs System and
                                    // Windows PowerShell yields R_SYSTEM and R_WINDOWS_POWERSHELL,
                                    // both with true in as_alldb.
                                    if (used_eventlogs.Count > 1)
                                    {
                                        foreach (string used_eventlog in used_eventlogs)
                                        {
                                            rule_names.Add(name + "_" + used_eventlog.Replace(' ', '_').ToUpper());
                                            event_logs.Add(used_eventlog);
                                            as_alldb.Add(true);
                                        }
                                        // record mapping
                                        bku.definedRules[orgname.ToUpper()] = string.Join(",", rule_names);
                                    }
                                    else
                                    {
                                        rule_names.Add(name);
                                        // A single log keeps the plain name. When no log is found
                                        // at all, the rule falls back to the System log.
                                        event_logs.Add(used_eventlogs.FirstOrDefault() ?? "System");
                                        as_alldb.Add(true);
                                    }
                                    break;

                                case 1: // key word
                                    // Same splitting and naming as case 0, except every produced
                                    // rule carries false in as_alldb.
                                    if (used_eventlogs.Count > 1)
                                    {
                                        foreach (string used_eventlog in used_eventlogs)
                                        {
                                            rule_names.Add(name + "_" + used_eventlog.Replace(' ', '_').ToUpper());
                                            event_logs.Add(used_eventlog);
                                            as_alldb.Add(false);
                                        }
                                        // record mapping
                                        bku.definedRules[orgname.ToUpper()] = string.Join(",", rule_names);
                                    }
                                    else
                                    {
                                        rule_names.Add(name);
                                        event_logs.Add(used_eventlogs.FirstOrDefault() ?? "System");
                                        as_alldb.Add(false);
                                    }
                                    break;

                                case 2: // monitor and archive
                                    // Each log yields two rules: _MONITOR with as_alldb true and
                                    // _ARCHIVE with false. Two logs give four names in the order
                                    // LOG1_MONITOR, LOG1_ARCHIVE, LOG2_MONITOR, LOG2_ARCHIVE.
                                    if (used_eventlogs.Count > 1)
                                    {
                                        foreach (string used_eventlog in used_eventlogs)
                                        {
                                            rule_names.Add(name + "_" + used_eventlog.Replace(' ', '_').ToUpper() + "_MONITOR");
                                            event_logs.Add(used_eventlog);
                                            as_alldb.Add(true);
                                            rule_names.Add(name + "_" + used_eventlog.Replace(' ', '_').ToUpper() + "_ARCHIVE");
                                            event_logs.Add(used_eventlog);
                                            as_alldb.Add(false);
                                        }
                                    }
                                    else
                                    {
                                        // Even a single log splits into name_MONITOR and
                                        // name_ARCHIVE. That is why this case always records the
                                        // orgname mapping, while cases 0 and 1 record it only when
                                        // several logs exist.
                                        rule_names.Add(name + "_MONITOR");
                                        event_logs.Add(used_eventlogs.FirstOrDefault() ?? "System");
                                        as_alldb.Add(true);
                                        rule_names.Add(name + "_ARCHIVE");
                                        event_logs.Add(used_eventlogs.FirstOrDefault() ?? "System");
                                        as_alldb.Add(false);
                                    }
                                    // record mapping
                                    bku.definedRules[orgname.ToUpper()] = string.Join(",", rule_names);
                                    break;
                            }
                        }
                        else
                        {
                            // Every other type imports under exactly one name, which may carry the
                            // WCP_ prefix for V2.
                            rule_names.Add(name);
                        }

                        // Each produced name is handled on its own. Any continue below skips only
                        // that name, and the sibling names from the same row still run.
                        for (int idx_rule = 0; idx_rule < rule_names.Count; idx_rule++)
                        {
                            string rname = rule_names[idx_rule];
                            // The lookup uses the produced name, so a split V3 rule is matched
                            // against existing records one part at a time.
                            var ruleTable = context_dst.GetRuleByName(rname);
                            // An existing record is refilled only when bOverwrite is set and the
                            // row did not come through implicitObjects. Otherwise the name is
                            // counted as skipped.
                            if (ruleTable != null && (!bOverwrite || isImplicit))
                            {
                                bku.skipped++;
                                log.InfoFormat("SKIPPED - {0} (Existing)", rname);
                                continue;
                            }

                            // IsNewGuy decides several things: whether a fresh object with a new
                            // uuid is created and added to the context, what
                            // record_header.Initialize receives, and whether the name counts as
                            // added or updated.
                            var IsNewGuy = (ruleTable == null);
                            if (IsNewGuy)
                            {
                                // For a new name, the subclass is chosen from the type and given a
                                // fresh random uuid and the produced name. The four share
                                // identifiers all share one subclass and one folder.
                                if (ruleType == ruleType_WMINetworkShareSecurity || ruleType == ruleType_WMINetworkShareSecurityESX || ruleType == ruleType_WMINetworkShareSecurityCluster || ruleType == ruleType_WMINetworkShareSecurityClusterESX)
                                {
                                    var t_ruleTable = new OmegaSDKRuleWindowsNetworkShareTable();
                                    t_ruleTable.uuid = System.Guid.NewGuid();
                                    t_ruleTable.name = rname;

                                    ruleTable = t_ruleTable;
                                    // Every new-record branch sets folder_uuid next to the object,
                                    // so the folder always matches the chosen subclass.
                                    folder_uuid = folder_WMIWindowsNetworkShareSecurity;
                                }
                                else if (ruleType == ruleType_WMIWindowsEventLogMonitorV3)
                                {
                                    var t_ruleTable = new OmegaSDKRuleWindowsEventLogTable();
                                    t_ruleTable.uuid = System.Guid.NewGuid();
                                    t_ruleTable.name = rname;

                                    ruleTable = t_ruleTable;
                                    folder_uuid = folder_WMIWindowsEventLogMonitorV3;
                                }
                                else if (ruleType == ruleType_WMIWindowsEventLogMonitorV2)
                                {
                                    var t_ruleTable = new OmegaSDKRuleWindowsComplianceTable();
                                    t_ruleTable.uuid = System.Guid.NewGuid();
                                    t_ruleTable.name = rname;

                                    ruleTable = t_ruleTable;
                                    folder_uuid = folder_WMIWindowsEventLogMonitorV2;
                                }
                                else if (ruleType == ruleType_WMIWindowsFileLog)
                                {
                                    var t_ruleTable = new OmegaSDKRuleWindowsFileLogTable();
                                    t_ruleTable.uuid = System.Guid.NewGuid();
                                    t_ruleTable.name = rname;

                                    ruleTable = t_ruleTable;
                                    folder_uuid = folder_WMIWindowsFileLog;
                                }
                                else if (ruleType == ruleType_WMILINUXUnixFileLog)
                                {
                                    var t_ruleTable = new OmegaSDKRuleLINUXUnixFileLogTable();
                                    t_ruleTable.uuid = System.Guid.NewGuid();
                                    t_ruleTable.name = rname;

                                    ruleTable = t_ruleTable;
                                    folder_uuid = folder_WMILINUXUnixFileLog;
                                }
                                else if (ruleType == ruleType_WMISyslog)
                                {
                                    var t_ruleTable = new OmegaSDKRuleSYSLOGTable();
                                    t_ruleTable.uuid = System.Guid.NewGuid();
                                    t_ruleTable.name = rname;

                                    ruleTable = t_ruleTable;
                                    folder_uuid = folder_WMISyslog;
                                }
                                else if (ruleType == ruleType_WMIVMwareEventMonitor)
                                {
                                    var t_ruleTable = new OmegaSDKRuleVMwareEventTable();
                                    t_ruleTable.uuid = System.Guid.NewGuid();
                                    t_ruleTable.name = rname;

                                    ruleTable = t_ruleTable;
                                    folder_uuid = folder_WMIVMwareEvent;
                                }
                                else if (ruleType == ruleType_WMIVMwareLogMonitor)
                                {
                                    var t_ruleTable = new OmegaSDKRuleVMwareLogTable();
                                    t_ruleTable.uuid = System.Guid.NewGuid();
                                    t_ruleTable.name = rname;

                                    ruleTable = t_ruleTable;
                                    folder_uuid = folder_WMIVMwareLog;
                                }
                                else if (ruleType == ruleType_AgentPowerShell)
                                {
                                    var t_ruleTable = new OmegaSDKRulePSTable();
                                    t_ruleTable.uuid = System.Guid.NewGuid();
                                    t_ruleTable.name = rname;

                                    ruleTable = t_ruleTable;
                                    folder_uuid = folder_ScriptMonitorPowerShell;
                                }
                                else
                                {
                                    // An unrecognized type is logged as an error and the name is
                                    // dropped. No counter and no nRules change.
                                    log.ErrorFormat("Unknown Pelvatra for Compliance Rule Type ({0})", ruleType);
                                    continue;
                                }
                            }
                            else
                            {
                                // For an existing name, the stored record must already be the
                                // subclass this row type needs. A mismatch is logged as skipped,
                                // but unlike the existing-name skip above, it does not raise
                                // bku.skipped.
                                if (ruleType == ruleType_WMINetworkShareSecurity || ruleType == ruleType_WMINetworkShareSecurityESX || ruleType == ruleType_WMINetworkShareSecurityCluster || ruleType == ruleType_WMINetworkShareSecurityClusterESX)
                                {
                                    if (!(ruleTable is OmegaSDKRuleWindowsNetworkShareTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", rname);
                                        continue;
                                    }
                                    folder_uuid = folder_WMIWindowsNetworkShareSecurity;
                                }
                                else if (ruleType == ruleType_WMIWindowsEventLogMonitorV3)
                                {
                                    if (!(ruleTable is OmegaSDKRuleWindowsEventLogTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", rname);
                                        continue;
                                    }
                                    folder_uuid = folder_WMIWindowsEventLogMonitorV3;
                                }
                                else if (ruleType == ruleType_WMIWindowsEventLogMonitorV2)
                                {
                                    if (!(ruleTable is OmegaSDKRuleWindowsComplianceTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", rname);
                                        continue;
                                    }
                                    folder_uuid = folder_WMIWindowsEventLogMonitorV2;
                                }
                                else if (ruleType == ruleType_WMIWindowsFileLog)
                                {
                                    if (!(ruleTable is OmegaSDKRuleWindowsFileLogTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", rname);
                                        continue;
                                    }
                                    folder_uuid = folder_WMIWindowsFileLog;
                                }
                                else if (ruleType == ruleType_WMILINUXUnixFileLog)
                                {
                                    if (!(ruleTable is OmegaSDKRuleLINUXUnixFileLogTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", rname);
                                        continue;
                                    }
                                    folder_uuid = folder_WMILINUXUnixFileLog;
                                }
                                else if (ruleType == ruleType_WMISyslog)
                                {
                                    if (!(ruleTable is OmegaSDKRuleSYSLOGTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", rname);
                                        continue;
                                    }
                                    folder_uuid = folder_WMISyslog;
                                }
                                else if (ruleType == ruleType_WMIVMwareEventMonitor)
                                {
                                    if (!(ruleTable is OmegaSDKRuleVMwareEventTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", rname);
                                        continue;
                                    }
                                    folder_uuid = folder_WMIVMwareEvent;
                                }
                                else if (ruleType == ruleType_WMIVMwareLogMonitor)
                                {
                                    if (!(ruleTable is OmegaSDKRuleVMwareLogTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", rname);
                                        continue;
                                    }
                                    folder_uuid = folder_WMIVMwareLog;
                                }
                                else if (ruleType == ruleType_AgentPowerShell)
                                {
                                    if (!(ruleTable is OmegaSDKRulePSTable))
                                    {
                                        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", rname);
                                        continue;
                                    }
                                    folder_uuid = folder_ScriptMonitorPowerShell;
                                }
                                else
                                {
                                    // Same unknown-type handling as for new names: an error line
                                    // and no counter change.
                                    log.ErrorFormat("Unknown Pelvatra for Compliance Rule Type ({0})", ruleType);
                                    continue;
                                }
                            }

                            // dictAT_folders is passed by reference and lives for the whole
                            // import, so folder names resolved for one rule remain in it for later
                            // rules. The returned name goes into the gso link record.
                            string topFolder = GetATFolderName(ruleType, ref dictAT_folders);

                            // Common fields are filled before the type-specific parsing below,
                            // which then writes into the same object.
                            cache.FillRuleBaseInfo(ruleTable, folder_uuid);

                            // Raised by any parsing path that meets an OR line or an advanced
                            // filter expression. Its only effect is a warning after the rule is
                            // built.
                            bool testNeedDoubleCheck = false;

                            // Any exception while filling type-specific fields marks only this
                            // name as failed, including the Bad Definition thrown for PowerShell.
                            // The record is then neither added nor saved.
                            try
                            {
                                if (ruleType == ruleType_WMINetworkShareSecurity)
                                {
                                    var t_ruleTable = ruleTable as OmegaSDKRuleWindowsNetworkShareTable;

                                    // share_test_type 0 marks the plain share type. The ESX,
                                    // cluster and cluster ESX identifiers set 1, 2 and 3 below.
                                    t_ruleTable.share_test_type = 0;

                                    string def = cache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                    if (!string.IsNullOrEmpty(def))
                                    {
                                        // RULE_DEF_1 is tab-separated and must have exactly seven
                                        // fields: share name, regex flag, substring flag, then
                                        // four change-test flags. Any other field count leaves all
                                        // of these fields untouched.
                                        string[] tokens = Array.ConvertAll(def.Split(new char[] { '\t' }), p => p.Trim()).ToArray();
                                        if (tokens.Length == 7)
                                        {
                                            t_ruleTable.share_name = tokens.GetStringValue(0);

                                            int? flag = tokens.GetIntValue(2);
                                            // share_compare combines two flags. Token 1 chooses
                                            // regular expression (4 or 5) over plain text (0 or
                                            // 1), and token 2 adds one for substring matching. For
                                            // example, regex 1 with substring 0 gives 4, and regex
                                            // 0 with substring 1 gives 1. A null flag counts as 0.
                                            bool bSubString = (flag ?? 0) > 0 ? true : false;

                                            flag = tokens.GetIntValue(1);
                                            if ((flag ?? 0) > 0)
                                            {
                                                // regular expression
                                                t_ruleTable.share_compare = bSubString ? 5 : 4;
                                            }
                                            else
                                            {
                                                t_ruleTable.share_compare = bSubString ? 1 : 0;
                                            }

                                            // Each test flag is true only for a positive integer;
                                            // null and zero both give false.
                                            t_ruleTable.test_new_share = (tokens.GetIntValue(3) ?? 0) > 0 ? true : false;
                                            t_ruleTable.test_delete_share = (tokens.GetIntValue(4) ?? 0) > 0 ? true : false;

                                            t_ruleTable.test_share_perm_changes = (tokens.GetIntValue(5) ?? 0) > 0 ? true : false;
                                            t_ruleTable.test_share_other_changes = (tokens.GetIntValue(6) ?? 0) > 0 ? true : false;
                                        }
                                    }
                                }
                                else if (ruleType == ruleType_WMINetworkShareSecurityESX ||
                                    ruleType == ruleType_WMINetworkShareSecurityCluster ||
                                    ruleType == ruleType_WMINetworkShareSecurityClusterESX)
                                {
                                    // The three extended share types share this branch. Each sets
                                    // its own share_test_type, then parses RULE_DEF_1 with a field
                                    // count specific to its type.
                                    var t_ruleTable = ruleTable as OmegaSDKRuleWindowsNetworkShareTable;

                                    if (ruleType == ruleType_WMINetworkShareSecurityESX)
                                    {
                                        t_ruleTable.share_test_type = 1;
                                    }
                                    else if (ruleType == ruleType_WMINetworkShareSecurityCluster)
                                    {
                                        t_ruleTable.share_test_type = 2;
                                    }
                                    else if (ruleType == ruleType_WMINetworkShareSecurityClusterESX)
                                    {
                                        t_ruleTable.share_test_type = 3;
                                    }

                                    if (ruleType == ruleType_WMINetworkShareSecurityESX)
                                    {
                                        string def = cache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            string[] tokens = Array.ConvertAll(def.Split(new char[] { '\t' }), p => p.Trim()).ToArray();
                                            // The ESX layout has six fields. The first three match
                                            // the basic layout (name, regex, substring). Tokens 3
                                            // and 4 are ignore_admin_shares and fire_individual.
                                            // Token 5 is copied as the integer check_perm_objects,
                                            // or 0 when absent.
                                            if (tokens.Length == 6)
                                            { // version 1
                                                t_ruleTable.share_name = tokens.GetStringValue(0);

                                                int? flag = tokens.GetIntValue(2);
                                                bool bSubString = (flag ?? 0) > 0 ? true : false;

                                                flag = tokens.GetIntValue(1);
                                                if ((flag ?? 0) > 0)
                                                {
                                                    // regular expression
                                                    t_ruleTable.share_compare = bSubString ? 5 : 4;
                                                }
                                                else
                                                {
                                                    t_ruleTable.share_compare = bSubString ? 1 : 0;
                                                }

                                                t_ruleTable.ignore_admin_shares = (tokens.GetIntValue(3) ?? 0) > 0 ? true : false;
                                                t_ruleTable.fire_individual = (tokens.GetIntValue(4) ?? 0) > 0 ? true : false;

                                                t_ruleTable.check_perm_objects = (tokens.GetIntValue(5) ?? 0);
                                            }
                                        }
                                    }


                                    if (ruleType == ruleType_WMINetworkShareSecurityESX)
                                    {
                                        // permissions
                                        string def = cache.dictCol2Val.GetStringValue("RULE_DEF_2");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            // Permission names are gathered per access kind and
                                            // then stored as three separate comma lists.
                                            var readperms = new List<string>();
                                            var writeperms = new List<string>();
                                            var executeperms = new List<string>();

                                            // RULE_DEF_2 holds one tab-separated entry per
                                            // permission name. Each entry is split on the \x1
                                            // character into a name and read, write and execute
                                            // flags. An entry without exactly four parts is
                                            // ignored. For example, an entry with parts Users, 1,
                                            // 0, 1 adds Users to the read and execute lists.
                                            foreach (var rd in Array.ConvertAll(def.Split(new char[] { '\t' }), p => p.Trim()).ToArray())
                                            {
                                                string[] tokens = Array.ConvertAll(rd.Split(new char[] { '\x1' }), p => p.Trim()).ToArray();
                                                if (tokens.Length == 4)
                                                {
                                                    string permName = tokens.GetStringValue(0);
                                                    if (((tokens.GetIntValue(1) ?? 0) > 0)) readperms.Add(permName);
                                                    if (((tokens.GetIntValue(2) ?? 0) > 0)) writeperms.Add(permName);
                                                    if (((tokens.GetIntValue(3) ?? 0) > 0)) executeperms.Add(permName);
                                                }
                                            }

                                            // Each list is deduplicated, sorted and comma-joined.
                                            // An empty list leaves its field untouched rather than
                                            // clearing it.
                                            if (readperms.Count > 0)
                                            {
                                                readperms = readperms.Distinct().ToList();
                                                readperms.Sort();
                                                t_ruleTable.test_read_perm = string.Join(",", readperms);
                                            }
                                            if (writeperms.Count > 0)
                                            {
                                                writeperms = writeperms.Distinct().ToList();
                                                writeperms.Sort();
                                                t_ruleTable.test_write_perm = string.Join(",", writeperms);
                                            }
                                            if (executeperms.Count > 0)
                                            {
                                                executeperms = executeperms.Distinct().ToList();
                                                executeperms.Sort();
                                                t_ruleTable.test_execute_perm = string.Join(",", executeperms);
                                            }
                                        }
                                    }
                                    else if (ruleType == ruleType_WMINetworkShareSecurityCluster)
                                    {
                                        string def = cache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            string[] tokens = Array.ConvertAll(def.Split(new char[] { '\t' }), p => p.Trim()).ToArray();
                                            // The cluster layout has five fields and no
                                            // check_perm_objects.
                                            if (tokens.Length == 5)
                                            { // version 1
                                                t_ruleTable.share_name = tokens.GetStringValue(0);

                                                int? flag = tokens.GetIntValue(2);
                                                bool bSubString = (flag ?? 0) > 0 ? true : false;

                                                flag = tokens.GetIntValue(1);
                                                if ((flag ?? 0) > 0)
                                                {
                                                    // regular expression
                                                    t_ruleTable.share_compare = bSubString ? 5 : 4;
                                                }
                                                else
                                                {
                                                    t_ruleTable.share_compare = bSubString ? 1 : 0;
                                                }

                                                t_ruleTable.ignore_admin_shares = (tokens.GetIntValue(3) ?? 0) > 0 ? true : false;
                                                t_ruleTable.fire_individual = (tokens.GetIntValue(4) ?? 0) > 0 ? true : false;
                                            }
                                        }

                                    }
                                    else if (ruleType == ruleType_WMINetworkShareSecurityClusterESX)
                                    {
                                        string def = cache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            string[] tokens = Array.ConvertAll(def.Split(new char[] { '\t' }), p => p.Trim()).ToArray();
                                            // The cluster ESX layout has six fields. Its sixth
                                            // field is the fina flag instead of the ESX permission
                                            // count.
                                            if (tokens.Length == 6)
                                            { // version 1
                                                t_ruleTable.share_name = tokens.GetStringValue(0);

                                                int? flag = tokens.GetIntValue(2);
                                                bool bSubString = (flag ?? 0) > 0 ? true : false;

                                                flag = tokens.GetIntValue(1);
                                                if ((flag ?? 0) > 0)
                                                {
                                                    // regular expression
                                                    t_ruleTable.share_compare = bSubString ? 5 : 4;
                                                }
                                                else
                                                {
                                                    t_ruleTable.share_compare = bSubString ? 1 : 0;
                                                }

                                                t_ruleTable.ignore_admin_shares = (tokens.GetIntValue(3) ?? 0) > 0 ? true : false;
                                                t_ruleTable.fire_individual = (tokens.GetIntValue(4) ?? 0) > 0 ? true : false;
                                                t_ruleTable.fina = (tokens.GetIntValue(5) ?? 0) > 0 ? true : false;
                                            }
                                        }

                                        {
                                            // status
                                            string status_def = cache.dictCol2Val.GetStringValue("RULE_DEF_2");
                                            if (!string.IsNullOrEmpty(status_def))
                                            {
                                                // For cluster ESX, RULE_DEF_2 is a tab-separated
                                                // status list stored deduplicated, sorted and
                                                // comma-joined. Consecutive or trailing tabs yield
                                                // an empty entry, which is kept.
                                                var shareStatus = status_def.Split(new char[] { '\t' }).Select(p => p.Trim()).ToList();
                                                shareStatus = shareStatus.Distinct().ToList();
                                                shareStatus.Sort();
                                                t_ruleTable.test_share_status = String.Join(",", shareStatus);
                                            }
                                        }
                                    }
                                }
                                else if (ruleType == ruleType_WMIWindowsEventLogMonitorV2)
                                {
                                    // The V2 compliance table is filled from three columns:
                                    // RULE_DEF_1 for event-type flags, the ignore-past window and
                                    // fina; RULE_DEF_4 for field conditions; and RULE_DEF_3 for
                                    // repository, method and XPath.
                                    var t_ruleTable = ruleTable as OmegaSDKRuleWindowsComplianceTable;

                                    string def;
                                    var types = new List<string>();
                                    int? flags;

                                    {
                                        // filter
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            string[] tokens = Array.ConvertAll(def.Split(new char[] { '\t' }), p => p.Trim()).ToArray();

                                            {
                                                // event type

                                                // flags
                                                flags = tokens.GetIntValue(0);
                                                if ((flags ?? 0) > 0) types.Add("Audit Success");

                                                flags = tokens.GetIntValue(1);
                                                if ((flags ?? 0) > 0) types.Add("Audit Failure");
                                                // archive_audit_failure is set only when token 1 is
                                                // positive. It is never cleared here, so an
                                                // overwritten rule that had it set keeps it.
                                                if (types.IndexOf("Audit Failure") >= 0)
                                                {
                                                    t_ruleTable.archive_audit_failure = true;
                                                }

                                                flags = tokens.GetIntValue(2);
                                                if ((flags ?? 0) > 0) types.Add("Informational");

                                                flags = tokens.GetIntValue(3);
                                                if ((flags ?? 0) > 0) types.Add("Warning");

                                                flags = tokens.GetIntValue(4) ?? 0;
                                                if ((flags & 1) != 0) types.Add("Error");
                                                if ((flags & 2) != 0) types.Add("Critical");
                                            }

                                            {
                                                // ignore past
                                                int minutes, seconds, hours;
                                                // Ignore-past window: token 11 times 60, plus token
                                                // 12, plus token 13 times 1440, gives one total.
                                                // That total is stored in the largest unit that
                                                // divides it evenly. Tokens 0, 0, 1 give 1440,
                                                // stored as 1 with past_unit 2. Tokens 2, 0, 0 give
                                                // 120, stored as 2 with past_unit 1. Tokens 1, 30, 0
                                                // give 90, stored as 90 with past_unit 0. All zeros
                                                // give 0 with past_unit 2.
                                                minutes = (tokens.GetIntValue(11) ?? 0) * 60;
                                                seconds = minutes + (tokens.GetIntValue(12) ?? 0);
                                                hours = tokens.GetIntValue(13) ?? 0;
                                                minutes = seconds + hours * 60 * 24;

                                                // Order matters here: the 1440 test comes first,
                                                // because every multiple of 1440 is also a multiple
                                                // of 60.
                                                if (minutes % (24 * 60) == 0)
                                                {
                                                    t_ruleTable.ignore_past = minutes / (24 * 60);
                                                    t_ruleTable.past_unit = 2;
                                                }
                                                else if (minutes % 60 == 0)
                                                {
                                                    t_ruleTable.ignore_past = minutes / 60;
                                                    t_ruleTable.past_unit = 1;
                                                }
                                                else
                                                {
                                                    t_ruleTable.ignore_past = minutes;
                                                    t_ruleTable.past_unit = 0;
                                                }
                                            }

                                            // fina comes from token 20 of the same RULE_DEF_1
                                            // line.
                                            t_ruleTable.fina = (tokens.GetIntValue(20) ?? 0) > 0 ? true : false;
                                        }
                                    }


                                    {
                                        // filter exact match
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_4");

                                        {
                                            // The four value fields are cleared before parsing
                                            // because the segment handling below appends to them.
                                            // Without this, overwriting an existing rule would
                                            // extend its old values.
                                            t_ruleTable.archive_event_id = string.Empty;
                                            t_ruleTable.archive_event_category = string.Empty;
                                            t_ruleTable.archive_event_source = string.Empty;
                                            t_ruleTable.archive_event_user = string.Empty;
                                            t_ruleTable.archive_event_message = string.Empty;
                                        }
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            // RULE_DEF_4 is read one line at a time. A line that
                                            // is exactly OR, in any case, raises the double-check
                                            // flag and is then handed to the parser like any other
                                            // line.
                                            var stringTokens = def.ParseStringByNewLine();
                                            foreach (string tk in stringTokens)
                                            {
                                                if (string.Compare(tk, "OR", true) == 0)
                                                {
                                                    testNeedDoubleCheck = true;
                                                }

                                                var parser = new ATStringTokens(tk);
                                                ATTokenCompare condition;
                                                // A condition line reads: Event, a comparison, then
                                                // String and a value for non-empty tests, then From
                                                // Event Fields: followed by one or more field names
                                                // and trailing text options. A line whose comparison
                                                // is NONE, or that lacks a value where one is
                                                // needed, is skipped.
                                                if (parser.IsNextToken("Event", false) && parser.GetNextToken(out condition) && condition != ATTokenCompare.NONE)
                                                {
                                                    string val;
                                                    string v;
                                                    if (condition == ATTokenCompare.EMPTY || condition == ATTokenCompare.NOT_EMPTY)
                                                    {
                                                        // EMPTY and NOT_EMPTY tests carry no value, so an
                                                        // empty string is appended to the named fields
                                                        // instead.
                                                        val = string.Empty;
                                                    }
                                                    else
                                                    {
                                                        if (!parser.IsNextToken("String", false) || !parser.GetNextToken(out v))
                                                        {
                                                            continue;
                                                        }
                                                        val = v;
                                                    }

                                                    // Options default to false and are only overwritten
                                                    // when the field list is present.
                                                    bool matchcase = false, matchwholeword = false, needInvert = false;

                                                    // Without the From Event Fields: prefix the line
                                                    // sets nothing, even though its comparison and value
                                                    // parsed.
                                                    if (parser.IsNextToken("From", false) && parser.IsNextToken("Event", false) && parser.IsNextToken("Fields:", false))
                                                    {
                                                        var segtypes = new List<EventSegmentType>();
                                                        while (true)
                                                        {
                                                            // The parser position is saved before each read.
                                                            // That way the first token that is not a field name
                                                            // can be put back for ParseOtherTextOptions.
                                                            int index = parser.index;
                                                            if (!parser.GetNextToken(out v))
                                                            {
                                                                break;
                                                            }
                                                            EventSegmentType segtype = EventSegmentType.NoEventSegment;
                                                            if (string.Compare(v, "Source", true) == 0)
                                                            {
                                                                segtype = EventSegmentType.EventSegmentSource;
                                                            }
                                                            else if (string.Compare(v, "Category", true) == 0)
                                                            {
                                                                segtype = EventSegmentType.EventSegmentCategory;
                                                            }
                                                            else if (string.Compare(v, "Text", true) == 0)
                                                            {
                                                                segtype = EventSegmentType.EventSegmentText;
                                                            }
                                                            else if (string.Compare(v, "User", true) == 0)
                                                            {
                                                                segtype = EventSegmentType.EventSegmentUser;
                                                            }
                                                            else if (v.StartsWith("UserData(") && v.EndsWith(")"))
                                                            {
                                                                segtype = EventSegmentType.EventSegmentUserData;
                                                                int.Parse(v.Substring("UserData(".Length, v.Length - "UserData(".Length - 1));
                                                            }
                                                            else
                                                            {
                                                                // Rewinding hands the unrecognized token, usually
                                                                // the first option word, back to the parser.
                                                                parser.index = index;
                                                                break;
                                                            }
                                                            segtypes.Add(segtype);
                                                        }

                                                        // Case, whole-word and inversion options apply to
                                                        // every field named on this line.
                                                        ParseOtherTextOptions(parser, out matchcase, out matchwholeword, out needInvert);

                                                        // All four condition codes are reset on every line
                                                        // that reaches this point. A field therefore keeps a
                                                        // condition only if the latest such line names it,
                                                        // while its values from earlier lines stay in the
                                                        // comma list.
                                                        t_ruleTable.archive_event_category_if_condition = null;
                                                        t_ruleTable.archive_event_source_if_condition = null;
                                                        t_ruleTable.archive_event_user_if_condition = null;
                                                        t_ruleTable.archive_event_message_if_condition = null;

                                                        // internal table is different from Pelvatra for Compliance UI due to "multiple event selection" 
                                                        foreach (var seg in segtypes)
                                                        {
                                                            // IN UI, ONLY a condition is allowed for ONE event segment
                                                            switch (seg)
                                                            {
                                                                // The same value may be appended to several fields.
                                                                // Repeated lines for one field build a
                                                                // comma-separated list such as a,b. Case, whole-word
                                                                // and condition are overwritten by the latest line.
                                                                case EventSegmentType.EventSegmentCategory:
                                                                    if (string.IsNullOrEmpty(t_ruleTable.archive_event_category))
                                                                    {
                                                                        t_ruleTable.archive_event_category = val;
                                                                    }
                                                                    else
                                                                    {
                                                                        t_ruleTable.archive_event_category = t_ruleTable.archive_event_category + "," + val;
                                                                    }

                                                                    t_ruleTable.archive_event_category_match_case = matchcase;
                                                                    t_ruleTable.archive_event_category_match_whole_word = matchwholeword;
                                                                    // Condition codes used for every text field here:
                                                                    // CONTAIN 0, MATCH 1, STARTING_WITH 2, ENDING_WITH
                                                                    // 3, EMPTY 6, NOT_EMPTY 7. With inversion, CONTAIN
                                                                    // and STARTING_WITH both become 4, and MATCH and
                                                                    // ENDING_WITH both become 5. Any other comparison
                                                                    // leaves the code null after the reset above.
                                                                    switch (condition)
                                                                    {
                                                                        case ATTokenCompare.STARTING_WITH:
                                                                            t_ruleTable.archive_event_category_if_condition = needInvert ? 4 : 2;
                                                                            break;
                                                                        case ATTokenCompare.ENDING_WITH:
                                                                            t_ruleTable.archive_event_category_if_condition = needInvert ? 5 : 3;
                                                                            break;
                                                                        case ATTokenCompare.CONTAIN:
                                                                            t_ruleTable.archive_event_category_if_condition = needInvert ? 4 : 0;
                                                                            break;
                                                                        case ATTokenCompare.MATCH:
                                                                            t_ruleTable.archive_event_category_if_condition = needInvert ? 5 : 1;
                                                                            break;
                                                                        case ATTokenCompare.EMPTY:
                                                                            t_ruleTable.archive_event_category_if_condition = 6;
                                                                            break;
                                                                        case ATTokenCompare.NOT_EMPTY:
                                                                            t_ruleTable.archive_event_category_if_condition = 7;
                                                                            break;
                                                                    }
                                                                    break;
                                                                // Source follows the same append, option and code
                                                                // rules as Category.
                                                                case EventSegmentType.EventSegmentSource:
                                                                    if (string.IsNullOrEmpty(t_ruleTable.archive_event_source))
                                                                    {
                                                                        t_ruleTable.archive_event_source = val;
                                                                    }
                                                                    else
                                                                    {
                                                                        t_ruleTable.archive_event_source = t_ruleTable.archive_event_source + "," + val;
                                                                    }

                                                                    t_ruleTable.archive_event_source_match_case = matchcase;
                                                                    t_ruleTable.archive_event_source_match_whole_word = matchwholeword;
                                                                    switch (condition)
                                                                    {
                                                                        case ATTokenCompare.STARTING_WITH:
                                                                            t_ruleTable.archive_event_source_if_condition = needInvert ? 4 : 2;
                                                                            break;
                                                                        case ATTokenCompare.ENDING_WITH:
                                                                            t_ruleTable.archive_event_source_if_condition = needInvert ? 5 : 3;
                                                                            break;
                                                                        case ATTokenCompare.CONTAIN:
                                                                            t_ruleTable.archive_event_source_if_condition = needInvert ? 4 : 0;
                                                                            break;
                                                                        case ATTokenCompare.MATCH:
                                                                            t_ruleTable.archive_event_source_if_condition = needInvert ? 5 : 1;
                                                                            break;
                                                                        case ATTokenCompare.EMPTY:
                                                                            t_ruleTable.archive_event_source_if_condition = 6;
                                                                            break;
                                                                        case ATTokenCompare.NOT_EMPTY:
                                                                            t_ruleTable.archive_event_source_if_condition = 7;
                                                                            break;
                                                                    }
                                                                    break;
                                                                // User follows the same append, option and code
                                                                // rules as Category.
                                                                case EventSegmentType.EventSegmentUser:
                                                                    if (string.IsNullOrEmpty(t_ruleTable.archive_event_user))
                                                                    {
                                                                        t_ruleTable.archive_event_user = val;
                                                                    }
                                                                    else
                                                                    {
                                                                        t_ruleTable.archive_event_user = t_ruleTable.archive_event_user + "," + val;
                                                                    }

                                                                    t_ruleTable.archive_event_user_match_case = matchcase;
                                                                    t_ruleTable.archive_event_user_match_whole_word = matchwholeword;
                                                                    switch (condition)
                                                                    {
                                                                        case ATTokenCompare.STARTING_WITH:
                                                                            t_ruleTable.archive_event_user_if_condition = needInvert ? 4 : 2;
                                                                            break;
                                                                        case ATTokenCompare.ENDING_WITH:
                                                                            t_ruleTable.archive_event_user_if_condition = needInvert ? 5 : 3;
                                                                            break;
                                                                        case ATTokenCompare.CONTAIN:
                                                                            t_ruleTable.archive_event_user_if_condition = needInvert ? 4 : 0;
                                                                            break;
                                                                        case ATTokenCompare.MATCH:
                                                                            t_ruleTable.archive_event_user_if_condition = needInvert ? 5 : 1;
                                                                            break;
                                                                        case ATTokenCompare.EMPTY:
                                                                            t_ruleTable.archive_event_user_if_condition = 6;
                                                                            break;
                                                                        case ATTokenCompare.NOT_EMPTY:
                                                                            t_ruleTable.archive_event_user_if_condition = 7;
                                                                            break;
                                                                    }
                                                                    break;
                                                                // Text fills the archive_event_message fields under
                                                                // the same rules as Category.
                                                                case EventSegmentType.EventSegmentText:
                                                                    if (string.IsNullOrEmpty(t_ruleTable.archive_event_message))
                                                                    {
                                                                        t_ruleTable.archive_event_message = val;
                                                                    }
                                                                    else
                                                                    {
                                                                        t_ruleTable.archive_event_message = t_ruleTable.archive_event_message + "," + val;
                                                                    }

                                                                    t_ruleTable.archive_event_message_match_case = matchcase;
                                                                    t_ruleTable.archive_event_message_match_whole_word = matchwholeword;
                                                                    switch (condition)
                                                                    {
                                                                        case ATTokenCompare.STARTING_WITH:
                                                                            t_ruleTable.archive_event_message_if_condition = needInvert ? 4 : 2;
                                                                            break;
                                                                        case ATTokenCompare.ENDING_WITH:
                                                                            t_ruleTable.archive_event_message_if_condition = needInvert ? 5 : 3;
                                                                            break;
                                                                        case ATTokenCompare.CONTAIN:
                                                                            t_ruleTable.archive_event_message_if_condition = needInvert ? 4 : 0;
                                                                            break;
                                                                        case ATTokenCompare.MATCH:
                                                                            t_ruleTable.archive_event_message_if_condition = needInvert ? 5 : 1;
                                                                            break;
                                                                        case ATTokenCompare.EMPTY:
                                                                            t_ruleTable.archive_event_message_if_condition = 6;
                                                                            break;
                                                                        case ATTokenCompare.NOT_EMPTY:
                                                                            t_ruleTable.archive_event_message_if_condition = 7;
                                                                            break;
                                                                    }
                                                                    break;
                                                                case EventSegmentType.EventSegmentUserData:
                                                                    break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    {
                                        // Token 0 of RULE_DEF_3 switches the repository on. Token
                                        // 1 is the host and token 2 the login. The literal
                                        // {default} in either is turned into null before
                                        // GetRepositoryName builds the name.
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_3");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            string[] tokens = Array.ConvertAll(def.Split(new char[] { '\t' }), p => p.Trim()).ToArray();

                                            if ((tokens.GetIntValue(0) ?? 0) > 0)
                                            {
                                                string hostname;
                                                string loginid;
                                                hostname = tokens.GetStringValue(1);
                                                loginid = tokens.GetStringValue(2);

                                                if (hostname == "{default}") hostname = null;
                                                if (loginid == "{default}") loginid = null;

                                                t_ruleTable.repository = GetRepositoryName(hostname, loginid);
                                                // Only a non-default repository name gets an entry
                                                // in bku.repository. The entry holds host and login
                                                // joined by a tab, with null written as empty, so a
                                                // {default} login gives the host followed by a bare
                                                // tab. A later rule with the same repository name
                                                // replaces the entry.
                                                if (t_ruleTable.repository == "{default}")
                                                {
                                                    // no need to add dummy entry into repository
                                                }
                                                else
                                                {
                                                    // required
                                                    bku.repository[t_ruleTable.repository] = string.Format("{0}\t{1}", hostname ?? string.Empty, loginid ?? string.Empty);
                                                }
                                            }
                                            else
                                            {
                                                // With the flag off, the repository is cleared,
                                                // including on an existing rule being overwritten.
                                                t_ruleTable.repository = string.Empty;
                                            }

                                            // Token 6 maps to method as follows: 2 becomes 3, 3
                                            // becomes 1, and any other value or a missing token
                                            // becomes 0.
                                            var include = tokens.GetIntValue(6);
                                            if (include != null)
                                            {
                                                switch (include ?? 0)
                                                {
                                                    case 2:
                                                        t_ruleTable.method = 3;
                                                        break;
                                                    case 3:
                                                        t_ruleTable.method = 1;
                                                        break;
                                                    default:
                                                        t_ruleTable.method = 0;
                                                        break;
                                                }
                                            }
                                            else
                                            {
                                                t_ruleTable.method = 0;
                                            }
                                            // Token 10 is copied as the XPath setting without
                                            // further checks.
                                            t_ruleTable.use_data_xpath = tokens.GetStringValue(10);
                                        }
                                    }
                                }
                                else if (ruleType == ruleType_WMIWindowsEventLogMonitorV3)
                                {
                                    // A V3 rule takes its log and all-database flag from the lists
                                    // built during splitting, using the same idx_rule.
                                    // ImportWindowsEventLogRule does all field filling and may
                                    // also raise testNeedDoubleCheck and write into bku.
                                    string event_log = event_logs[idx_rule];
                                    bool alldb = as_alldb[idx_rule];
                                    ImportWindowsEventLogRule(ruleTable, cache, event_log, alldb, dictLegacyEventLogSourced, bku, ref testNeedDoubleCheck);
                                }
                                else if (ruleType == ruleType_WMIWindowsFileLog)
                                {
                                    // The Windows and Linux file log branches read the same
                                    // RULE_DEF_1 layout. Only the Windows branch also copies
                                    // read_last_mb from token 22.
                                    var t_ruleTable = ruleTable as OmegaSDKRuleWindowsFileLogTable;

                                    string def;
                                    int? flags;

                                    {
                                        // filter
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            string[] tokens = Array.ConvertAll(def.Split(new char[] { '\t' }), p => p.Trim()).ToArray();

                                            {
                                                // advanced option
                                                t_ruleTable.log_path_is_regex = (tokens.GetIntValue(0) ?? 0) > 0 ? true : false;
                                                t_ruleTable.is_utc = (tokens.GetIntValue(1) ?? 0) > 0 ? true : false;
                                                t_ruleTable.scan_option = tokens.GetIntValue(2) ?? 0;
                                                // When token 3 is set, token 4 is stored negated;
                                                // for example, 3 becomes -3. A missing token 4 stays
                                                // null either way, because nullable arithmetic keeps
                                                // null.
                                                if ((tokens.GetIntValue(3) ?? 0) > 0)
                                                {
                                                    t_ruleTable.dt_variable_hour_bias = (tokens.GetIntValue(4) * -1);
                                                }
                                                else
                                                {
                                                    t_ruleTable.dt_variable_hour_bias = tokens.GetIntValue(4);
                                                }
                                                {
                                                    // ignore past
                                                    int minutes, seconds, hours;
                                                    // Same ignore-past arithmetic as the V2 branch,
                                                    // using tokens 5, 6 and 7. Tokens 0, 45, 0 give 45
                                                    // with past_unit 0. Tokens 0, 0, 2 give 2880, stored
                                                    // as 2 with past_unit 2.
                                                    minutes = (tokens.GetIntValue(5) ?? 0) * 60;
                                                    seconds = minutes + (tokens.GetIntValue(6) ?? 0);
                                                    hours = tokens.GetIntValue(7) ?? 0;
                                                    minutes = seconds + hours * 60 * 24;

                                                    if (minutes % (24 * 60) == 0)
                                                    {
                                                        t_ruleTable.ignore_past = minutes / (24 * 60);
                                                        t_ruleTable.past_unit = 2;
                                                    }
                                                    else if (minutes % 60 == 0)
                                                    {
                                                        t_ruleTable.ignore_past = minutes / 60;
                                                        t_ruleTable.past_unit = 1;
                                                    }
                                                    else
                                                    {
                                                        t_ruleTable.ignore_past = minutes;
                                                        t_ruleTable.past_unit = 0;
                                                    }
                                                }
                                                // Token 8 is the time format and token 9 the log
                                                // path. Whether the path is a regular expression was
                                                // set from token 0 above.
                                                t_ruleTable.time_format = tokens.GetStringValue(8);
                                                t_ruleTable.log_path = tokens.GetStringValue(9);

                                                t_ruleTable.alert_if_no_event = (tokens.GetIntValue(10) ?? 0) > 0 ? true : false;
                                                // alert_if_more_than stays nullable: a missing token
                                                // 11 stores null rather than 0.
                                                t_ruleTable.alert_if_more_than = tokens.GetIntValue(11);

                                                // Token 12 only selects the default repository or
                                                // none. The archive section further down depends on
                                                // this value being non-empty.
                                                t_ruleTable.repository = ((tokens.GetIntValue(12) ?? 0) > 0) ? "{default}" : string.Empty;
                                                t_ruleTable.save_archive_only = (tokens.GetIntValue(15) ?? 0) > 0 ? true : false;
                                                t_ruleTable.dt_variable_use_yesterday = (tokens.GetIntValue(21) ?? 0) > 0 ? true : false;
                                                t_ruleTable.read_last_mb = tokens.GetIntValue(22);

                                                // Token 23 codes 1, 2 and 3 become event_format 0, 1
                                                // and 2. Any other value, or a missing token, leaves
                                                // event_format untouched.
                                                flags = tokens.GetIntValue(23);
                                                if (flags != null)
                                                {
                                                    switch (flags ?? 0)
                                                    {
                                                        case 1:
                                                            t_ruleTable.event_format = 0;
                                                            break;
                                                        case 2:
                                                            t_ruleTable.event_format = 1;
                                                            break;
                                                        case 3:
                                                            t_ruleTable.event_format = 2;
                                                            break;
                                                    }
                                                }

                                                // Tokens 24 and 25 are stored as nullable counts of
                                                // surrounding lines.
                                                t_ruleTable.include_lines_before = tokens.GetIntValue(24);
                                                t_ruleTable.include_lines_after = tokens.GetIntValue(25);
                                            }
                                        }
                                    }

                                    {
                                        // filter
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_2");
                                        // RULE_DEF_2 holds the alert filter and the correction
                                        // filter, separated by the character with code 1. Without
                                        // a separator, the whole text is the alert filter. For A,
                                        // separator, B, the alert filter is A and the correction
                                        // filter is B. A null definition gives index -1, which
                                        // leaves both filters empty.
                                        int idx = def?.IndexOf((char)1) ?? -1;
                                        string def_alert_filter;
                                        string def_correct_filter;
                                        if (idx >= 0)
                                        {
                                            def_alert_filter = def.Substring(0, idx);
                                            def_correct_filter = def.Substring(idx + 1);
                                        }
                                        else
                                        {
                                            def_alert_filter = def;
                                            def_correct_filter = string.Empty;
                                        }

                                        if (!string.IsNullOrEmpty(def_alert_filter))
                                        {
                                            int if_condition;
                                            string contain_value;
                                            bool contain_value_match_case, contain_value_match_whole_word;
                                            string advanced_filter, start_time, end_time;

                                            // ParseFileLogFilter returns null when it yields no
                                            // usable filter, true for an advanced expression, and
                                            // false for a simple condition. The three outcomes
                                            // respectively clear both fields, keep only
                                            // advanced_filter, or keep only the simple value with
                                            // its condition and options.
                                            var result_filter = ParseFileLogFilter(def_alert_filter, out if_condition, out contain_value, out contain_value_match_case, out contain_value_match_whole_word, out advanced_filter, out start_time, out end_time);
                                            if (!result_filter.HasValue)
                                            {
                                                t_ruleTable.advanced_filter = null;
                                                t_ruleTable.alert_contain_value = null;
                                            }
                                            else if (result_filter == true)
                                            {
                                                t_ruleTable.advanced_filter = advanced_filter;
                                                t_ruleTable.alert_contain_value = null;
                                                testNeedDoubleCheck = true;
                                            }
                                            else
                                            {
                                                t_ruleTable.advanced_filter = null;
                                                t_ruleTable.alert_contain_value = contain_value;
                                                t_ruleTable.alert_if_condition = if_condition;
                                                t_ruleTable.alert_contain_value_match_case = contain_value_match_case;
                                                t_ruleTable.alert_contain_value_match_whole_word = contain_value_match_whole_word;
                                            }

                                            // StartTime and EndTime are taken from the alert
                                            // filter only.
                                            t_ruleTable.StartTime = start_time;
                                            t_ruleTable.EndTime = end_time;
                                        }
                                        else
                                        {
                                            // An empty alert part clears both alert fields, so an
                                            // overwritten rule does not keep an older filter.
                                            t_ruleTable.advanced_filter = null;
                                            t_ruleTable.alert_contain_value = null;
                                        }

                                        if (!string.IsNullOrEmpty(def_correct_filter))
                                        {
                                            int if_condition;
                                            string contain_value;
                                            bool contain_value_match_case, contain_value_match_whole_word;
                                            string advanced_filter, start_time, end_time;

                                            // The correction filter goes through the same three
                                            // outcomes, writing into the correct_ fields.
                                            var result_filter = ParseFileLogFilter(def_correct_filter, out if_condition, out contain_value, out contain_value_match_case, out contain_value_match_whole_word, out advanced_filter, out start_time, out end_time);
                                            if (!result_filter.HasValue)
                                            {
                                                t_ruleTable.correct_advanced_filter = null;
                                                t_ruleTable.correct_contain_value = null;
                                            }
                                            else if (result_filter == true)
                                            {
                                                t_ruleTable.correct_advanced_filter = advanced_filter;
                                                t_ruleTable.correct_contain_value = null;
                                                testNeedDoubleCheck = true;
                                            }
                                            else
                                            {
                                                t_ruleTable.correct_advanced_filter = null;
                                                t_ruleTable.correct_contain_value = contain_value;
                                                t_ruleTable.correct_if_condition = if_condition;
                                                t_ruleTable.correct_contain_value_match_case = contain_value_match_case;
                                                t_ruleTable.correct_contain_value_match_whole_word = contain_value_match_whole_word;
                                            }
                                        }
                                        else
                                        {
                                            t_ruleTable.correct_advanced_filter = null;
                                            t_ruleTable.correct_contain_value = null;
                                        }
                                    }

                                    // Archiving applies only when a repository is set. RULE_DEF_4
                                    // then chooses between archiving everything (filter absent or
                                    // unusable) and archiving through an evaluated filter, which
                                    // sets save_archive_all to false. With no repository, nothing
                                    // is archived and both archive filters are cleared.
                                    if (!string.IsNullOrEmpty(t_ruleTable.repository))
                                    {
                                        t_ruleTable.save_archive_all = true;

                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_4");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            int if_condition;
                                            string contain_value;
                                            bool contain_value_match_case, contain_value_match_whole_word;
                                            string advanced_filter, start_time, end_time;

                                            // An advanced or simple archive filter turns
                                            // save_archive_all off so the filter decides; a null
                                            // result keeps archiving everything.
                                            var result_filter = ParseFileLogFilter(def, out if_condition, out contain_value, out contain_value_match_case, out contain_value_match_whole_word, out advanced_filter, out start_time, out end_time);
                                            if (!result_filter.HasValue)
                                            {
                                                t_ruleTable.save_archive_all = true;  // archive all
                                                t_ruleTable.archive_advanced_filter = null;
                                                t_ruleTable.archive_contain_value = null;
                                            }
                                            else if (result_filter == true)
                                            {
                                                t_ruleTable.archive_advanced_filter = advanced_filter;
                                                t_ruleTable.archive_contain_value = null;
                                                t_ruleTable.save_archive_all = false;   // use eval
                                                testNeedDoubleCheck = true;
                                            }
                                            else
                                            {
                                                t_ruleTable.archive_advanced_filter = null;
                                                t_ruleTable.archive_contain_value = contain_value;
                                                t_ruleTable.archive_if_condition = if_condition;
                                                t_ruleTable.archive_contain_value_match_case = contain_value_match_case;
                                                t_ruleTable.archive_contain_value_match_whole_word = contain_value_match_whole_word;
                                                t_ruleTable.save_archive_all = false;   // use eval
                                            }
                                        }
                                        else
                                        {
                                            t_ruleTable.save_archive_all = true;  // archive all
                                            t_ruleTable.archive_advanced_filter = null;
                                            t_ruleTable.archive_contain_value = null;
                                        }
                                    }
                                    else
                                    {
                                        // Clearing both archive filters here keeps an overwritten
                                        // rule from carrying an old archive filter once its
                                        // repository is gone.
                                        t_ruleTable.save_archive_all = false;   // not archive nothing
                                        t_ruleTable.archive_advanced_filter = null;
                                        t_ruleTable.archive_contain_value = null;
                                    }
                                }
                                else if (ruleType == ruleType_WMILINUXUnixFileLog)
                                {
                                    // Linux file logs reuse the Windows file log layout token for
                                    // token, except read_last_mb, which is not read.
                                    var t_ruleTable = ruleTable as OmegaSDKRuleLINUXUnixFileLogTable;

                                    string def;
                                    int? flags;

                                    {
                                        // filter
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            string[] tokens = Array.ConvertAll(def.Split(new char[] { '\t' }), p => p.Trim()).ToArray();

                                            {
                                                // advanced option
                                                t_ruleTable.log_path_is_regex = (tokens.GetIntValue(0) ?? 0) > 0 ? true : false;
                                                t_ruleTable.is_utc = (tokens.GetIntValue(1) ?? 0) > 0 ? true : false;
                                                t_ruleTable.scan_option = tokens.GetIntValue(2) ?? 0;
                                                // Token 3 negates token 4 exactly as in the Windows
                                                // file log branch.
                                                if ((tokens.GetIntValue(3) ?? 0) > 0)
                                                {
                                                    t_ruleTable.dt_variable_hour_bias = (tokens.GetIntValue(4) * -1);
                                                }
                                                else
                                                {
                                                    t_ruleTable.dt_variable_hour_bias = tokens.GetIntValue(4);
                                                }
                                                {
                                                    // ignore past
                                                    int minutes, seconds, hours;
                                                    // Ignore-past from tokens 5, 6 and 7, with the same
                                                    // total-and-unit rule.
                                                    minutes = (tokens.GetIntValue(5) ?? 0) * 60;
                                                    seconds = minutes + (tokens.GetIntValue(6) ?? 0);
                                                    hours = tokens.GetIntValue(7) ?? 0;
                                                    minutes = seconds + hours * 60 * 24;

                                                    if (minutes % (24 * 60) == 0)
                                                    {
                                                        t_ruleTable.ignore_past = minutes / (24 * 60);
                                                        t_ruleTable.past_unit = 2;
                                                    }
                                                    else if (minutes % 60 == 0)
                                                    {
                                                        t_ruleTable.ignore_past = minutes / 60;
                                                        t_ruleTable.past_unit = 1;
                                                    }
                                                    else
                                                    {
                                                        t_ruleTable.ignore_past = minutes;
                                                        t_ruleTable.past_unit = 0;
                                                    }
                                                }
                                                t_ruleTable.time_format = tokens.GetStringValue(8);
                                                t_ruleTable.log_path = tokens.GetStringValue(9);

                                                t_ruleTable.alert_if_no_event = (tokens.GetIntValue(10) ?? 0) > 0 ? true : false;
                                                t_ruleTable.alert_if_more_than = tokens.GetIntValue(11);

                                                // Repository choice and save_archive_only come from
                                                // tokens 12 and 15, as for Windows file logs.
                                                t_ruleTable.repository = ((tokens.GetIntValue(12) ?? 0) > 0) ? "{default}" : string.Empty;
                                                t_ruleTable.save_archive_only = (tokens.GetIntValue(15) ?? 0) > 0 ? true : false;
                                                t_ruleTable.dt_variable_use_yesterday = (tokens.GetIntValue(21) ?? 0) > 0 ? true : false;

                                                flags = tokens.GetIntValue(23);
                                                if (flags != null)
                                                {
                                                    switch (flags ?? 0)
                                                    {
                                                        case 1:
                                                            t_ruleTable.event_format = 0;
                                                            break;
                                                        case 2:
                                                            t_ruleTable.event_format = 1;
                                                            break;
                                                        case 3:
                                                            t_ruleTable.event_format = 2;
                                                            break;
                                                    }
                                                }

                                                t_ruleTable.include_lines_before = tokens.GetIntValue(24);
                                                t_ruleTable.include_lines_after = tokens.GetIntValue(25);
                                            }
                                        }
                                    }

                                    {
                                        // filter
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_2");
                                        // RULE_DEF_2 splits into alert and correction filters at
                                        // the code-1 character, exactly as in the Windows file log
                                        // branch.
                                        int idx = def?.IndexOf((char)1) ?? -1;
                                        string def_alert_filter;
                                        string def_correct_filter;
                                        if (idx >= 0)
                                        {
                                            def_alert_filter = def.Substring(0, idx);
                                            def_correct_filter = def.Substring(idx + 1);
                                        }
                                        else
                                        {
                                            def_alert_filter = def;
                                            def_correct_filter = string.Empty;
                                        }

                                        if (!string.IsNullOrEmpty(def_alert_filter))
                                        {
                                            int if_condition;
                                            string contain_value;
                                            bool contain_value_match_case, contain_value_match_whole_word;
                                            string advanced_filter, start_time, end_time;

                                            // Same three-outcome handling of the alert filter; an
                                            // advanced expression raises the double-check flag.
                                            var result_filter = ParseFileLogFilter(def_alert_filter, out if_condition, out contain_value, out contain_value_match_case, out contain_value_match_whole_word, out advanced_filter, out start_time, out end_time);
                                            if (!result_filter.HasValue)
                                            {
                                                t_ruleTable.advanced_filter = null;
                                                t_ruleTable.alert_contain_value = null;
                                            }
                                            else if (result_filter == true)
                                            {
                                                t_ruleTable.advanced_filter = advanced_filter;
                                                t_ruleTable.alert_contain_value = null;
                                                testNeedDoubleCheck = true;
                                            }
                                            else
                                            {
                                                t_ruleTable.advanced_filter = null;
                                                t_ruleTable.alert_contain_value = contain_value;
                                                t_ruleTable.alert_if_condition = if_condition;
                                                t_ruleTable.alert_contain_value_match_case = contain_value_match_case;
                                                t_ruleTable.alert_contain_value_match_whole_word = contain_value_match_whole_word;
                                            }

                                            t_ruleTable.StartTime = start_time;
                                            t_ruleTable.EndTime = end_time;
                                        }
                                        else
                                        {
                                            t_ruleTable.advanced_filter = null;
                                            t_ruleTable.alert_contain_value = null;
                                        }

                                        if (!string.IsNullOrEmpty(def_correct_filter))
                                        {
                                            int if_condition;
                                            string contain_value;
                                            bool contain_value_match_case, contain_value_match_whole_word;
                                            string advanced_filter, start_time, end_time;

                                            var result_filter = ParseFileLogFilter(def_correct_filter, out if_condition, out contain_value, out contain_value_match_case, out contain_value_match_whole_word, out advanced_filter, out start_time, out end_time);
                                            if (!result_filter.HasValue)
                                            {
                                                t_ruleTable.correct_advanced_filter = null;
                                                t_ruleTable.correct_contain_value = null;
                                            }
                                            else if (result_filter == true)
                                            {
                                                t_ruleTable.correct_advanced_filter = advanced_filter;
                                                t_ruleTable.correct_contain_value = null;
                                                testNeedDoubleCheck = true;
                                            }
                                            else
                                            {
                                                t_ruleTable.correct_advanced_filter = null;
                                                t_ruleTable.correct_contain_value = contain_value;
                                                t_ruleTable.correct_if_condition = if_condition;
                                                t_ruleTable.correct_contain_value_match_case = contain_value_match_case;
                                                t_ruleTable.correct_contain_value_match_whole_word = contain_value_match_whole_word;
                                            }
                                        }
                                        else
                                        {
                                            t_ruleTable.correct_advanced_filter = null;
                                            t_ruleTable.correct_contain_value = null;
                                        }
                                    }

                                    // The archive filter follows the same repository-dependent
                                    // rules as for Windows file logs, again from RULE_DEF_4.
                                    if (!string.IsNullOrEmpty(t_ruleTable.repository))
                                    {
                                        t_ruleTable.save_archive_all = true;

                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_4");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            int if_condition;
                                            string contain_value;
                                            bool contain_value_match_case, contain_value_match_whole_word;
                                            string advanced_filter, start_time, end_time;

                                            var result_filter = ParseFileLogFilter(def, out if_condition, out contain_value, out contain_value_match_case, out contain_value_match_whole_word, out advanced_filter, out start_time, out end_time);
                                            if (!result_filter.HasValue)
                                            {
                                                t_ruleTable.save_archive_all = true;  // archive all
                                                t_ruleTable.archive_advanced_filter = null;
                                                t_ruleTable.archive_contain_value = null;
                                            }
                                            else if (result_filter == true)
                                            {
                                                t_ruleTable.archive_advanced_filter = advanced_filter;
                                                t_ruleTable.archive_contain_value = null;
                                                t_ruleTable.save_archive_all = false;   // use eval
                                                testNeedDoubleCheck = true;
                                            }
                                            else
                                            {
                                                t_ruleTable.archive_advanced_filter = null;
                                                t_ruleTable.archive_contain_value = contain_value;
                                                t_ruleTable.archive_if_condition = if_condition;
                                                t_ruleTable.archive_contain_value_match_case = contain_value_match_case;
                                                t_ruleTable.archive_contain_value_match_whole_word = contain_value_match_whole_word;
                                                t_ruleTable.save_archive_all = false;   // use eval
                                            }
                                        }
                                        else
                                        {
                                            t_ruleTable.save_archive_all = true;  // archive all
                                            t_ruleTable.archive_advanced_filter = null;
                                            t_ruleTable.archive_contain_value = null;
                                        }
                                    }
                                    else
                                    {
                                        t_ruleTable.save_archive_all = false;   // not archive nothing
                                        t_ruleTable.archive_advanced_filter = null;
                                        t_ruleTable.archive_contain_value = null;
                                    }
                                }
                                else if (ruleType == ruleType_WMISyslog)
                                {
                                    // Syslog rules decode two bit masks from RULE_DEF_1 into
                                    // comma-separated name lists. They then reuse the alert,
                                    // correction and archive filter handling of the file log
                                    // branches.
                                    var t_ruleTable = ruleTable as OmegaSDKRuleSYSLOGTable;

                                    string def;

                                    {
                                        // filter
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            string[] tokens = Array.ConvertAll(def.Split(new char[] { '\t' }), p => p.Trim()).ToArray();
                                            {
                                                // facility
                                                string[] facilities = new string[] { "Security/Authorization", "Cron", "Daemon", "FTP", "Kernel", "Local-0", "Local-1", "Local-2", "Local-3", "Local-4", "Local-5", "Local-6", "Local-7", "Line Printer", "Mail Subsystem", "USENET News Subsystem", "Generic User-Level Message", "UUCP Subsystem", "NTP", "Internal" };
                                                var facs = new List<string>();
                                                int? pri = tokens.GetIntValue(0) ?? 0;
                                                // Bits are tested from bit 19 down, subtracting each
                                                // power of two that fits, and the list is then
                                                // reversed into ascending bit order. For example,
                                                // token 0 equal to 5 (bits 0 and 2) gives
                                                // Security/Authorization,Daemon. A missing token
                                                // gives 0 and an empty list.
                                                for (int x = 19, flag = 1 << 19; x >= 0; x--)
                                                {
                                                    if (pri >= flag)
                                                    {
                                                        facs.Add(facilities[x]);
                                                        pri -= flag;
                                                    }
                                                    flag >>= 1;
                                                }
                                                facs.Reverse();
                                                t_ruleTable.message_facility = string.Join(",", facs);
                                            }

                                            {
                                                // priority
                                                string[] priorities = new string[] { "System Unusable", "Take Action Immediately", "Critical Condition", "Error", "Warning", "Normal Yet Significant", "Informational", "Debug Information" };
                                                var pris = new List<string>();
                                                // The priority mask in token 1 is decoded the same
                                                // way over eight names. For example, 129 (bits 0 and
                                                // 7) gives System Unusable,Debug Information.
                                                int? pri = tokens.GetIntValue(1) ?? 0;
                                                for (int x = 7, flag = 1 << 7; x >= 0; x--)
                                                {
                                                    if (pri >= flag)
                                                    {
                                                        pris.Add(priorities[x]);
                                                        pri -= flag;
                                                    }
                                                    flag >>= 1;
                                                }
                                                pris.Reverse();
                                                t_ruleTable.message_priority = string.Join(",", pris);
                                            }

                                            // Syslog rows carry no ignore-past fields, so a fixed
                                            // 30 is stored with past_unit 0, the unit that
                                            // elsewhere holds the raw total.
                                            t_ruleTable.ignore_past = 30;
                                            t_ruleTable.past_unit = 0;

                                            // In this layout, the repository flag is token 3 and
                                            // save_archive_only is token 6.
                                            t_ruleTable.repository = ((tokens.GetIntValue(3) ?? 0) > 0) ? "{default}" : string.Empty;
                                            t_ruleTable.save_archive_only = (tokens.GetIntValue(6) ?? 0) > 0 ? true : false;
                                        }
                                    }

                                    {
                                        // filter
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_2");
                                        // Same alert and correction split and parsing as in the
                                        // file log branches, here on RULE_DEF_2.
                                        int idx = def?.IndexOf((char)1) ?? -1;
                                        string def_alert_filter;
                                        string def_correct_filter;
                                        if (idx >= 0)
                                        {
                                            def_alert_filter = def.Substring(0, idx);
                                            def_correct_filter = def.Substring(idx + 1);
                                        }
                                        else
                                        {
                                            def_alert_filter = def;
                                            def_correct_filter = string.Empty;
                                        }

                                        if (!string.IsNullOrEmpty(def_alert_filter))
                                        {
                                            int if_condition;
                                            string contain_value;
                                            bool contain_value_match_case, contain_value_match_whole_word;
                                            string advanced_filter, start_time, end_time;

                                            // The alert filter outcome sets either advanced_filter
                                            // or the simple contain value, never both.
                                            var result_filter = ParseFileLogFilter(def_alert_filter, out if_condition, out contain_value, out contain_value_match_case, out contain_value_match_whole_word, out advanced_filter, out start_time, out end_time);
                                            if (!result_filter.HasValue)
                                            {
                                                t_ruleTable.advanced_filter = null;
                                                t_ruleTable.alert_contain_value = null;
                                            }
                                            else if (result_filter == true)
                                            {
                                                t_ruleTable.advanced_filter = advanced_filter;
                                                t_ruleTable.alert_contain_value = null;
                                                testNeedDoubleCheck = true;
                                            }
                                            else
                                            {
                                                t_ruleTable.advanced_filter = null;
                                                t_ruleTable.alert_contain_value = contain_value;
                                                t_ruleTable.alert_if_condition = if_condition;
                                                t_ruleTable.alert_contain_value_match_case = contain_value_match_case;
                                                t_ruleTable.alert_contain_value_match_whole_word = contain_value_match_whole_word;
                                            }

                                            t_ruleTable.StartTime = start_time;
                                            t_ruleTable.EndTime = end_time;
                                        }
                                        else
                                        {
                                            t_ruleTable.advanced_filter = null;
                                            t_ruleTable.alert_contain_value = null;
                                        }

                                        if (!string.IsNullOrEmpty(def_correct_filter))
                                        {
                                            int if_condition;
                                            string contain_value;
                                            bool contain_value_match_case, contain_value_match_whole_word;
                                            string advanced_filter, start_time, end_time;

                                            var result_filter = ParseFileLogFilter(def_correct_filter, out if_condition, out contain_value, out contain_value_match_case, out contain_value_match_whole_word, out advanced_filter, out start_time, out end_time);
                                            if (!result_filter.HasValue)
                                            {
                                                t_ruleTable.correct_advanced_filter = null;
                                                t_ruleTable.correct_contain_value = null;
                                            }
                                            else if (result_filter == true)
                                            {
                                                t_ruleTable.correct_advanced_filter = advanced_filter;
                                                t_ruleTable.correct_contain_value = null;
                                                testNeedDoubleCheck = true;
                                            }
                                            else
                                            {
                                                t_ruleTable.correct_advanced_filter = null;
                                                t_ruleTable.correct_contain_value = contain_value;
                                                t_ruleTable.correct_if_condition = if_condition;
                                                t_ruleTable.correct_contain_value_match_case = contain_value_match_case;
                                                t_ruleTable.correct_contain_value_match_whole_word = contain_value_match_whole_word;
                                            }
                                        }
                                        else
                                        {
                                            t_ruleTable.correct_advanced_filter = null;
                                            t_ruleTable.correct_contain_value = null;
                                        }
                                    }

                                    // The syslog archive filter also comes from RULE_DEF_4 and is
                                    // used only when token 3 enabled the repository.
                                    if (!string.IsNullOrEmpty(t_ruleTable.repository))
                                    {
                                        t_ruleTable.save_archive_all = true;

                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_4");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            int if_condition;
                                            string contain_value;
                                            bool contain_value_match_case, contain_value_match_whole_word;
                                            string advanced_filter, start_time, end_time;

                                            var result_filter = ParseFileLogFilter(def, out if_condition, out contain_value, out contain_value_match_case, out contain_value_match_whole_word, out advanced_filter, out start_time, out end_time);
                                            if (!result_filter.HasValue)
                                            {
                                                t_ruleTable.save_archive_all = true;  // archive all
                                                t_ruleTable.archive_advanced_filter = null;
                                                t_ruleTable.archive_contain_value = null;
                                            }
                                            else if (result_filter == true)
                                            {
                                                t_ruleTable.archive_advanced_filter = advanced_filter;
                                                t_ruleTable.archive_contain_value = null;
                                                t_ruleTable.save_archive_all = false;   // use eval
                                                testNeedDoubleCheck = true;
                                            }
                                            else
                                            {
                                                t_ruleTable.archive_advanced_filter = null;
                                                t_ruleTable.archive_contain_value = contain_value;
                                                t_ruleTable.archive_if_condition = if_condition;
                                                t_ruleTable.archive_contain_value_match_case = contain_value_match_case;
                                                t_ruleTable.archive_contain_value_match_whole_word = contain_value_match_whole_word;
                                                t_ruleTable.save_archive_all = false;   // use eval
                                            }
                                        }
                                        else
                                        {
                                            t_ruleTable.save_archive_all = true;  // archive all
                                            t_ruleTable.archive_advanced_filter = null;
                                            t_ruleTable.archive_contain_value = null;
                                        }
                                    }
                                    else
                                    {
                                        t_ruleTable.save_archive_all = false;   // not archive nothing
                                        t_ruleTable.archive_advanced_filter = null;
                                        t_ruleTable.archive_contain_value = null;
                                    }
                                }
                                else if (ruleType == ruleType_WMIVMwareEventMonitor)
                                {
                                    // VMware event rules take severity, event name, ignore-past
                                    // and alert options from RULE_DEF_1, and per-field text
                                    // conditions from RULE_DEF_3.
                                    var t_ruleTable = ruleTable as OmegaSDKRuleVMwareEventTable;

                                    string def;
                                    int? flags;

                                    {
                                        // filter
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            string[] tokens = Array.ConvertAll(def.Split(new char[] { '\t' }), p => p.Trim()).ToArray();
                                            {
                                                // select event
                                                var types = new List<string>();

                                                // flags
                                                flags = tokens.GetIntValue(2) ?? 0;
                                                if (flags > 0) types.Add("Error");
                                                flags = tokens.GetIntValue(1);
                                                if (flags > 0) types.Add("Warning");
                                                flags = tokens.GetIntValue(0);
                                                if (flags > 0) types.Add("Informational");

                                                t_ruleTable.severity = String.Join(",", types);
                                            }

                                            // event_name is always stored with condition code 0,
                                            // whatever the token holds.
                                            t_ruleTable.event_name_if_condition = 0;
                                            t_ruleTable.event_name = tokens.GetStringValue(3);

                                            {
                                                // ignore past
                                                int minutes, hours, days;
                                                // Ignore-past uses tokens 4, 5 and 6 with the same
                                                // total-and-unit rule: token 4 times 60, plus token
                                                // 5, plus token 6 times 1440.
                                                minutes = (tokens.GetIntValue(4) ?? 0) * 60;
                                                hours = minutes + (tokens.GetIntValue(5) ?? 0);
                                                days = tokens.GetIntValue(6) ?? 0;
                                                minutes = hours + days * 60 * 24;

                                                if (minutes % (24 * 60) == 0)
                                                {
                                                    t_ruleTable.ignore_past = minutes / (24 * 60);
                                                    t_ruleTable.past_unit = 2;
                                                }
                                                else if (minutes % 60 == 0)
                                                {
                                                    t_ruleTable.ignore_past = minutes / 60;
                                                    t_ruleTable.past_unit = 1;
                                                }
                                                else
                                                {
                                                    t_ruleTable.ignore_past = minutes;
                                                    t_ruleTable.past_unit = 0;
                                                }
                                            }

                                            t_ruleTable.alert_if_no_event = ((tokens.GetIntValue(7) ?? 0) > 0) ? true : false;

                                            // If reading token 8 throws, alert_if_more_than is
                                            // cleared instead of failing the rule.
                                            try
                                            {
                                                t_ruleTable.alert_if_more_than = tokens.GetIntValue(8);
                                            }
                                            catch
                                            {
                                                t_ruleTable.alert_if_more_than = null;
                                            }

                                            // In this layout, tokens 9, 12 and 13 give the
                                            // repository, save_archive_only and event_format.
                                            // event_format maps 1, 2 and 3 to 0, 1 and 2.
                                            t_ruleTable.repository = ((tokens.GetIntValue(9) ?? 0) > 0) ? "{default}" : string.Empty;
                                            t_ruleTable.save_archive_only = (tokens.GetIntValue(12) ?? 0) > 0 ? true : false;

                                            flags = tokens.GetIntValue(13);
                                            if (flags != null)
                                            {
                                                switch (flags ?? 0)
                                                {
                                                    case 1:
                                                        t_ruleTable.event_format = 0;
                                                        break;
                                                    case 2:
                                                        t_ruleTable.event_format = 1;
                                                        break;

                                                    case 3:
                                                        t_ruleTable.event_format = 2;
                                                        break;
                                                }
                                            }
                                        }
                                    }

                                    {
                                        // evaluation string
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_3");
                                        // Only the text before the first code-1 character of
                                        // RULE_DEF_3 is used as the evaluation string.
                                        int idx = def?.IndexOf((char)1) ?? -1;
                                        string def_filter;
                                        if (idx >= 0)
                                        {
                                            def_filter = def.Substring(0, idx);
                                        }
                                        else
                                        {
                                            def_filter = def;
                                        }

                                        if (!string.IsNullOrEmpty(def_filter))
                                        {
                                            var stringTokens = def_filter.ParseStringByNewLine();
                                            foreach (string tk in stringTokens)
                                            {
                                                // An OR line only raises the double-check flag, as
                                                // in the V2 parser.
                                                if (string.Compare(tk, "OR", true) == 0)
                                                {
                                                    testNeedDoubleCheck = true;
                                                }

                                                var parser = new ATStringTokens(tk);
                                                ATTokenCompare condition;
                                                string val;
                                                // Each line names exactly one field after From Event
                                                // Fields:. Unlike the V2 parser, EMPTY and NOT_EMPTY
                                                // lines still need a String value here, and a later
                                                // line for the same field replaces the earlier value
                                                // instead of appending.
                                                if (parser.IsNextToken("Event", false) && parser.GetNextToken(out condition) && condition != ATTokenCompare.NONE)
                                                {
                                                    if (parser.IsNextToken("String", false) && parser.GetNextToken(out val))
                                                    {
                                                        string content = val;
                                                        VMEventSegmentType selseg = VMEventSegmentType.NoEventSegment;

                                                        bool matchcase = false, matchwholeword = false, needInvert = false;
                                                        if (parser.IsNextToken("From", false) && parser.IsNextToken("Event", false) && parser.IsNextToken("Fields:", false) && parser.GetNextToken(out val))
                                                        {
                                                            if (string.Compare(val, "Datacenter", true) == 0)
                                                            {
                                                                selseg = VMEventSegmentType.EventSegmentDatacenter;
                                                            }
                                                            else if (string.Compare(val, "ComputeResource", true) == 0)
                                                            {
                                                                selseg = VMEventSegmentType.EventSegmentComputeResource;
                                                            }
                                                            else if (string.Compare(val, "Host", true) == 0)
                                                            {
                                                                selseg = VMEventSegmentType.EventSegmentHost;
                                                            }
                                                            else if (string.Compare(val, "VM", true) == 0)
                                                            {
                                                                selseg = VMEventSegmentType.EventSegmentVM;
                                                            }
                                                            else if (string.Compare(val, "Text", true) == 0)
                                                            {
                                                                selseg = VMEventSegmentType.EventSegmentText;
                                                            }
                                                            else if (string.Compare(val, "User", true) == 0)
                                                            {
                                                                selseg = VMEventSegmentType.EventSegmentUserName;
                                                            }
                                                            else
                                                            {
                                                                // An unknown field name skips to the next line of
                                                                // the evaluation string without reading options.
                                                                continue;
                                                            }

                                                            ParseOtherTextOptions(parser, out matchcase, out matchwholeword, out needInvert);

                                                            // Each field gets its value, case and whole-word
                                                            // options, and a condition code using the same
                                                            // mapping as the V2 fields.
                                                            switch (selseg)
                                                            {
                                                                case VMEventSegmentType.EventSegmentDatacenter:
                                                                    t_ruleTable.datacenter = content;
                                                                    t_ruleTable.datacenter_match_case = matchcase;
                                                                    t_ruleTable.datacenter_match_whole_word = matchwholeword;
                                                                    switch (condition)
                                                                    {
                                                                        case ATTokenCompare.STARTING_WITH:
                                                                            t_ruleTable.datacenter_if_condition = needInvert ? 4 : 2;
                                                                            break;
                                                                        case ATTokenCompare.ENDING_WITH:
                                                                            t_ruleTable.datacenter_if_condition = needInvert ? 5 : 3;
                                                                            break;
                                                                        case ATTokenCompare.CONTAIN:
                                                                            t_ruleTable.datacenter_if_condition = needInvert ? 4 : 0;
                                                                            break;
                                                                        case ATTokenCompare.MATCH:
                                                                            t_ruleTable.datacenter_if_condition = needInvert ? 5 : 1;
                                                                            break;

                                                                        case ATTokenCompare.EMPTY:
                                                                            t_ruleTable.datacenter_if_condition = 6;
                                                                            break;
                                                                        case ATTokenCompare.NOT_EMPTY:
                                                                            t_ruleTable.datacenter_if_condition = 7;
                                                                            break;
                                                                    }
                                                                    break;

                                                                case VMEventSegmentType.EventSegmentComputeResource:
                                                                    t_ruleTable.computeresource = content;
                                                                    t_ruleTable.computeresource_match_case = matchcase;
                                                                    t_ruleTable.computeresource_match_whole_word = matchwholeword;
                                                                    switch (condition)
                                                                    {
                                                                        case ATTokenCompare.STARTING_WITH:
                                                                            t_ruleTable.computeresource_if_condition = needInvert ? 4 : 2;
                                                                            break;
                                                                        case ATTokenCompare.ENDING_WITH:
                                                                            t_ruleTable.computeresource_if_condition = needInvert ? 5 : 3;
                                                                            break;
                                                                        case ATTokenCompare.CONTAIN:
                                                                            t_ruleTable.computeresource_if_condition = needInvert ? 4 : 0;
                                                                            break;
                                                                        case ATTokenCompare.MATCH:
                                                                            t_ruleTable.computeresource_if_condition = needInvert ? 5 : 1;
                                                                            break;

                                                                        case ATTokenCompare.EMPTY:
                                                                            t_ruleTable.computeresource_if_condition = 6;
                                                                            break;
                                                                        case ATTokenCompare.NOT_EMPTY:
                                                                            t_ruleTable.computeresource_if_condition = 7;
                                                                            break;
                                                                    }
                                                                    break;

                                                                case VMEventSegmentType.EventSegmentHost:
                                                                    t_ruleTable.host = content;
                                                                    t_ruleTable.host_match_case = matchcase;
                                                                    t_ruleTable.host_match_whole_word = matchwholeword;
                                                                    switch (condition)
                                                                    {
                                                                        case ATTokenCompare.STARTING_WITH:
                                                                            t_ruleTable.host_if_condition = needInvert ? 4 : 2;
                                                                            break;
                                                                        case ATTokenCompare.ENDING_WITH:
                                                                            t_ruleTable.host_if_condition = needInvert ? 5 : 3;
                                                                            break;
                                                                        case ATTokenCompare.CONTAIN:
                                                                            t_ruleTable.host_if_condition = needInvert ? 4 : 0;
                                                                            break;
                                                                        case ATTokenCompare.MATCH:
                                                                            t_ruleTable.host_if_condition = needInvert ? 5 : 1;
                                                                            break;

                                                                        case ATTokenCompare.EMPTY:
                                                                            t_ruleTable.host_if_condition = 6;
                                                                            break;
                                                                        case ATTokenCompare.NOT_EMPTY:
                                                                            t_ruleTable.host_if_condition = 7;
                                                                            break;
                                                                    }
                                                                    break;

                                                                case VMEventSegmentType.EventSegmentVM:
                                                                    t_ruleTable.vm = content;
                                                                    t_ruleTable.vm_match_case = matchcase;
                                                                    t_ruleTable.vm_match_whole_word = matchwholeword;
                                                                    switch (condition)
                                                                    {
                                                                        case ATTokenCompare.STARTING_WITH:
                                                                            t_ruleTable.vm_if_condition = needInvert ? 4 : 2;
                                                                            break;
                                                                        case ATTokenCompare.ENDING_WITH:
                                                                            t_ruleTable.vm_if_condition = needInvert ? 5 : 3;
                                                                            break;
                                                                        case ATTokenCompare.CONTAIN:
                                                                            t_ruleTable.vm_if_condition = needInvert ? 4 : 0;
                                                                            break;
                                                                        case ATTokenCompare.MATCH:
                                                                            t_ruleTable.vm_if_condition = needInvert ? 5 : 1;
                                                                            break;

                                                                        case ATTokenCompare.EMPTY:
                                                                            t_ruleTable.vm_if_condition = 6;
                                                                            break;
                                                                        case ATTokenCompare.NOT_EMPTY:
                                                                            t_ruleTable.vm_if_condition = 7;
                                                                            break;
                                                                    }
                                                                    break;


                                                                case VMEventSegmentType.EventSegmentUserName:
                                                                    t_ruleTable.user_name = content;
                                                                    t_ruleTable.user_name_match_case = matchcase;
                                                                    t_ruleTable.user_name_match_whole_word = matchwholeword;
                                                                    switch (condition)
                                                                    {
                                                                        case ATTokenCompare.STARTING_WITH:
                                                                            t_ruleTable.user_name_if_condition = needInvert ? 4 : 2;
                                                                            break;
                                                                        case ATTokenCompare.ENDING_WITH:
                                                                            t_ruleTable.user_name_if_condition = needInvert ? 5 : 3;
                                                                            break;
                                                                        case ATTokenCompare.CONTAIN:
                                                                            t_ruleTable.user_name_if_condition = needInvert ? 4 : 0;
                                                                            break;
                                                                        case ATTokenCompare.MATCH:
                                                                            t_ruleTable.user_name_if_condition = needInvert ? 5 : 1;
                                                                            break;

                                                                        case ATTokenCompare.EMPTY:
                                                                            t_ruleTable.user_name_if_condition = 6;
                                                                            break;
                                                                        case ATTokenCompare.NOT_EMPTY:
                                                                            t_ruleTable.user_name_if_condition = 7;
                                                                            break;
                                                                    }
                                                                    break;

                                                                case VMEventSegmentType.EventSegmentText:
                                                                    // The Text field writes into the alert_ fields
                                                                    // shared with the other rule kinds.
                                                                    t_ruleTable.alert_contain_value = content;
                                                                    t_ruleTable.alert_contain_value_match_case = matchcase;
                                                                    t_ruleTable.alert_contain_value_match_whole_word = matchwholeword;
                                                                    switch (condition)
                                                                    {
                                                                        case ATTokenCompare.STARTING_WITH:
                                                                            t_ruleTable.alert_if_condition = needInvert ? 4 : 2;
                                                                            break;
                                                                        case ATTokenCompare.ENDING_WITH:
                                                                            t_ruleTable.alert_if_condition = needInvert ? 5 : 3;
                                                                            break;
                                                                        case ATTokenCompare.CONTAIN:
                                                                            t_ruleTable.alert_if_condition = needInvert ? 4 : 0;
                                                                            break;
                                                                        case ATTokenCompare.MATCH:
                                                                            t_ruleTable.alert_if_condition = needInvert ? 5 : 1;
                                                                            break;

                                                                        case ATTokenCompare.EMPTY:
                                                                            t_ruleTable.alert_if_condition = 6;
                                                                            break;
                                                                        case ATTokenCompare.NOT_EMPTY:
                                                                            t_ruleTable.alert_if_condition = 7;
                                                                            break;
                                                                    }
                                                                    break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }

                                            {
                                                // time range
                                                if (GetRuleTimeRange(stringTokens, out string start_time, out string end_time))
                                                {
                                                    t_ruleTable.StartTime = start_time;
                                                    t_ruleTable.EndTime = end_time;
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (ruleType == ruleType_WMIVMwareLogMonitor)
                                {
                                    // VMware log rules use RULE_DEF_1 for options, RULE_DEF_2 for
                                    // the alert and correction filters, and RULE_DEF_3 (not
                                    // RULE_DEF_4) for the archive filter.
                                    var t_ruleTable = ruleTable as OmegaSDKRuleVMwareLogTable;

                                    string def;
                                    int? flags;

                                    {
                                        // filter
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_1");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            string[] tokens = Array.ConvertAll(def.Split(new char[] { '\t' }), p => p.Trim()).ToArray();
                                            {
                                                // Token 0 is the key and token 1 the time format.
                                                // The rest of this layout is shifted by one position
                                                // compared with the VMware event layout.
                                                t_ruleTable.key = tokens.GetStringValue(0);
                                                t_ruleTable.time_format = tokens.GetStringValue(1);
                                                // is_utc is true only when token 2 is exactly 0. A
                                                // missing token gives false, because a null never
                                                // equals 0.
                                                t_ruleTable.is_utc = tokens.GetIntValue(2) == 0 ? true : false;
                                                {
                                                    // ignore past
                                                    int minutes, hours, days;
                                                    // Ignore-past uses tokens 3, 4 and 5 with the same
                                                    // total-and-unit rule as the other branches.
                                                    minutes = (tokens.GetIntValue(3) ?? 0) * 60;
                                                    hours = minutes + (tokens.GetIntValue(4) ?? 0);
                                                    days = tokens.GetIntValue(5) ?? 0;
                                                    minutes = hours + days * 60 * 24;

                                                    if (minutes % (24 * 60) == 0)
                                                    {
                                                        t_ruleTable.ignore_past = minutes / (24 * 60);
                                                        t_ruleTable.past_unit = 2;
                                                    }
                                                    else if (minutes % 60 == 0)
                                                    {
                                                        t_ruleTable.ignore_past = minutes / 60;
                                                        t_ruleTable.past_unit = 1;
                                                    }
                                                    else
                                                    {
                                                        t_ruleTable.ignore_past = minutes;
                                                        t_ruleTable.past_unit = 0;
                                                    }
                                                }

                                                t_ruleTable.alert_if_no_event = ((tokens.GetIntValue(6) ?? 0) > 0) ? true : false;

                                                try
                                                {
                                                    t_ruleTable.alert_if_more_than = tokens.GetIntValue(7);
                                                }
                                                catch
                                                {
                                                    t_ruleTable.alert_if_more_than = null;
                                                }

                                                // Repository, save_archive_only and event_format
                                                // come from tokens 8, 11 and 12.
                                                t_ruleTable.repository = ((tokens.GetIntValue(8) ?? 0) > 0) ? "{default}" : string.Empty;
                                                t_ruleTable.save_archive_only = (tokens.GetIntValue(11) ?? 0) > 0 ? true : false;

                                                flags = tokens.GetIntValue(12);
                                                if (flags != null)
                                                {
                                                    switch (flags ?? 0)
                                                    {
                                                        case 1:
                                                            t_ruleTable.event_format = 0;
                                                            break;
                                                        case 2:
                                                            t_ruleTable.event_format = 1;
                                                            break;

                                                        case 3:
                                                            t_ruleTable.event_format = 2;
                                                            break;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    {
                                        // evaluation string
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_2");
                                        // The alert and correction filters split at the code-1
                                        // character, as in the file log branches.
                                        int idx = def?.IndexOf((char)1) ?? -1;
                                        string def_alert_filter;
                                        string def_correct_filter;
                                        if (idx >= 0)
                                        {
                                            def_alert_filter = def.Substring(0, idx);
                                            def_correct_filter = def.Substring(idx + 1);
                                        }
                                        else
                                        {
                                            def_alert_filter = def;
                                            def_correct_filter = string.Empty;
                                        }

                                        if (!string.IsNullOrEmpty(def_alert_filter))
                                        {
                                            int if_condition;
                                            string contain_value;
                                            bool contain_value_match_case, contain_value_match_whole_word;
                                            string advanced_filter, start_time, end_time;

                                            var result_filter = ParseFileLogFilter(def_alert_filter, out if_condition, out contain_value, out contain_value_match_case, out contain_value_match_whole_word, out advanced_filter, out start_time, out end_time);
                                            if (!result_filter.HasValue)
                                            {
                                                t_ruleTable.advanced_filter = null;
                                                t_ruleTable.alert_contain_value = null;
                                            }
                                            else if (result_filter == true)
                                            {
                                                t_ruleTable.advanced_filter = advanced_filter;
                                                t_ruleTable.alert_contain_value = null;
                                                testNeedDoubleCheck = true;
                                            }
                                            else
                                            {
                                                t_ruleTable.advanced_filter = null;
                                                t_ruleTable.alert_contain_value = contain_value;
                                                t_ruleTable.alert_if_condition = if_condition;
                                                t_ruleTable.alert_contain_value_match_case = contain_value_match_case;
                                                t_ruleTable.alert_contain_value_match_whole_word = contain_value_match_whole_word;
                                            }

                                            t_ruleTable.StartTime = start_time;
                                            t_ruleTable.EndTime = end_time;
                                        }
                                        else
                                        {
                                            t_ruleTable.advanced_filter = null;
                                            t_ruleTable.alert_contain_value = null;
                                        }

                                        if (!string.IsNullOrEmpty(def_correct_filter))
                                        {
                                            int if_condition;
                                            string contain_value;
                                            bool contain_value_match_case, contain_value_match_whole_word;
                                            string advanced_filter, start_time, end_time;

                                            var result_filter = ParseFileLogFilter(def_correct_filter, out if_condition, out contain_value, out contain_value_match_case, out contain_value_match_whole_word, out advanced_filter, out start_time, out end_time);
                                            if (!result_filter.HasValue)
                                            {
                                                t_ruleTable.correct_advanced_filter = null;
                                                t_ruleTable.correct_contain_value = null;
                                            }
                                            else if (result_filter == true)
                                            {
                                                t_ruleTable.correct_advanced_filter = advanced_filter;
                                                t_ruleTable.correct_contain_value = null;
                                                testNeedDoubleCheck = true;
                                            }
                                            else
                                            {
                                                t_ruleTable.correct_advanced_filter = null;
                                                t_ruleTable.correct_contain_value = contain_value;
                                                t_ruleTable.correct_if_condition = if_condition;
                                                t_ruleTable.correct_contain_value_match_case = contain_value_match_case;
                                                t_ruleTable.correct_contain_value_match_whole_word = contain_value_match_whole_word;
                                            }
                                        }
                                        else
                                        {
                                            t_ruleTable.correct_advanced_filter = null;
                                            t_ruleTable.correct_contain_value = null;
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(t_ruleTable.repository))
                                    {
                                        t_ruleTable.save_archive_all = true;

                                        // The archive filter for VMware logs is read from
                                        // RULE_DEF_3 and is used only when token 8 enabled the
                                        // repository.
                                        def = cache.dictCol2Val.GetStringValue("RULE_DEF_3");
                                        if (!string.IsNullOrEmpty(def))
                                        {
                                            int if_condition;
                                            string contain_value;
                                            bool contain_value_match_case, contain_value_match_whole_word;
                                            string advanced_filter, start_time, end_time;

                                            var result_filter = ParseFileLogFilter(def, out if_condition, out contain_value, out contain_value_match_case, out contain_value_match_whole_word, out advanced_filter, out start_time, out end_time);
                                            if (!result_filter.HasValue)
                                            {
                                                t_ruleTable.save_archive_all = true;  // archive all
                                                t_ruleTable.archive_advanced_filter = null;
                                                t_ruleTable.archive_contain_value = null;
                                            }
                                            else if (result_filter == true)
                                            {
                                                t_ruleTable.archive_advanced_filter = advanced_filter;
                                                t_ruleTable.archive_contain_value = null;
                                                t_ruleTable.save_archive_all = false;   // use eval
                                                testNeedDoubleCheck = true;
                                            }
                                            else
                                            {
                                                t_ruleTable.archive_advanced_filter = null;
                                                t_ruleTable.archive_contain_value = contain_value;
                                                t_ruleTable.archive_if_condition = if_condition;
                                                t_ruleTable.archive_contain_value_match_case = contain_value_match_case;
                                                t_ruleTable.archive_contain_value_match_whole_word = contain_value_match_whole_word;
                                                t_ruleTable.save_archive_all = false;   // use eval
                                            }
                                        }
                                        else
                                        {
                                            t_ruleTable.save_archive_all = true;  // archive all
                                            t_ruleTable.archive_advanced_filter = null;
                                            t_ruleTable.archive_contain_value = null;
                                        }
                                    }
                                    else
                                    {
                                        t_ruleTable.save_archive_all = false;   // not archive nothing
                                        t_ruleTable.archive_advanced_filter = null;
                                        t_ruleTable.archive_contain_value = null;
                                    }
                                }
                                else if (ruleType == ruleType_AgentPowerShell)
                                {
                                    // PowerShell rows are filled by ImportATEx.ImportPS against
                                    // the same context. A false result is turned into an exception
                                    // so that it goes through the failure handling below.
                                    if (!ImportATEx.ImportPS(cache, ruleTable, context_dst))
                                    {
                                        throw new MyUserException("Bad Definition");
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure here still raises nRules, so the closing total counts
                                // failed names along with saved ones. ResetContext is called on
                                // the shared context before moving on.
                                bku.failed++;
                                nRules++;
                                log.ErrorFormat(" *** FAILED *** - {0} ({1})", rname, ex.ExceptionSimpleToString());
                                context_dst.ResetContext();
                                continue;
                            }

                            // The header is initialized and the checksum computed only after every
                            // field is set, so the checksum covers the final values. A field
                            // assigned after this point would not be reflected in md5_checksum.
                            ruleTable.record_header.Initialize(IsNewGuy);
                            ruleTable.record_header.md5_checksum = ruleTable.calculateCheckSum();

                            if (IsNewGuy)
                            {
                                // A name already in the map keeps its entry, whether it existed in
                                // the database or was written by the V3 split. Otherwise the
                                // original upper-cased name maps to the imported name, which may
                                // carry the WCP_ prefix.
                                if (!bku.definedRules.ContainsKey(orgname.ToUpper()))
                                {
                                    bku.definedRules[orgname.ToUpper()] = rname;
                                }
                                // Only new records are added to the context; an existing record is
                                // changed in place.
                                context_dst.omegasdkrules.Add(ruleTable);
                            }

                            // The warning is written once per name, however many lines or filters
                            // raised the flag.
                            if (testNeedDoubleCheck)
                            {
                                log.WarnFormat("*** Double check filter logic. Reason: Advanced logic is used in Rule: {0}", rname);
                            }

                            // Every name that gets this far gets a link record, whether new or
                            // updated, simulated or not. The record ties the source uuid and
                            // folder paths to the new record's uuid and folder. It is added before
                            // saving, so it remains even if SaveChanges then fails.
                            bku.gso.Add(new ImportBKUGSO
                            {
                                name = rname,
                                AT_object_uuid = cache.uuid,
                                AT_object_folderPath = ruleTable.folderPath,
                                AT_top_folderPath = topFolder,
                                Omega_object_uuid = ruleTable.uuid,
                                Omega_folder_uuid = folder_uuid
                            });

                            try
                            {
                                // In simulation, the counters and log lines match a real run, but
                                // SaveChanges is never called.
                                if (bSimulate)
                                {
                                    if (IsNewGuy)
                                    {
                                        bku.added++;
                                        log.InfoFormat("(Simulation) ADDED - {0}", rname);
                                    }
                                    else
                                    {
                                        bku.updated++;
                                        log.InfoFormat("(Simulation) UPDATED - {0}", rname);
                                    }
                                }
                                else
                                {
                                    // Each name is saved on its own, so a save failure affects
                                    // only this name.
                                    context_dst.SaveChanges();

                                    if (IsNewGuy)
                                    {
                                        bku.added++;
                                        log.InfoFormat("ADDED - {0}", rname);
                                    }
                                    else
                                    {
                                        bku.updated++;
                                        log.InfoFormat("UPDATED - {0}", rname);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A save failure counts as failed and resets the shared context.
                                // nRules is still incremented after this catch.
                                bku.failed++;
                                log.ErrorFormat(" *** FAILED *** - {0} ({1})", rname, ex.ExceptionSimpleToString());
                                context_dst.ResetContext();
                            }

                            // Reached for saved, simulated and save-failed names alike.
                            nRules++;
                        }
                    }
                }

                if (nRules >= 0)
                {
                    // The closing log line is chosen by count: none, one, or a total formatted
                    // with group separators, such as 1,234.
                    switch (nRules)
                    {
                        case 0: log.Info("*** No records are imported"); break;
                        case 1: log.Info("*** One record are imported"); break;
                        default: log.InfoFormat("*** Total of {0:n0} records are imported", nRules); break;
                    }
                }

                // true only means the loop completed. Individual failures are visible only through
                // bku and the log.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception outside the per-name handlers ends the import here and the method
                // returns false. Examples are an unreadable XML, a bad RULE_TYPE, or a short V2
                // name.
                log.ErrorFormat("*** FAILED *** Importing Pelvatra for Compliance Rules ({0})", ex.ExceptionSimpleToString());
            }
            finally
            {
                // Runs on every exit path, so the caller sees the counters collected up to the
                // point of success or failure. A new ImportBKUSummary built from bku is handed
                // over, not the local object itself.
                _host.bku = new ImportBKUSummary(bku);
            }

            return false;
        }

        #endregion

        #endregion
    }
}
