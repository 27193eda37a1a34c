/*
 * Turns the rule collections held on an OmegaRuleXferDataJson instance into ImportSelection lists.
 * GetDataRecords lowercases the instance's subtype string and compares it against a fixed set of
 * keys. The first equal key hands control to one private helper, and a null or unmatched subtype
 * yields null. Each helper reads one collection on the same instance and projects every element to
 * an ImportObject. That object carries the element's name and the four modify fields from its
 * record_header, built eagerly with ToList. This code only reads subtype and the collections and
 * writes none of them, so calls can repeat in any order.
 */
using RalriTor;
using WellaFen.Models;
using System.Linq;

namespace DrateVo
{
    public partial class OmegaRuleXferDataJson : OmegaXferDataJson
    {
        #region ui methods
        /// <summary>
        /// Overrides the base-class hook and returns the selection for the one rule kind named by
        /// subtype. Each test is exact equality after ToLower, which uses the current culture, so
        /// case is ignored but spacing is not: "OmegaSDKRuleDataFile" matches, "
        /// omegasdkruledatafile" does not. When subtype is null, every subtype?.ToLower() is null,
        /// no test passes and the method returns null. The same null comes back for any
        /// unrecognised key, so callers must check the result before reading objects.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            // Two keys reach the service helper: the full name and the short alias "service". Each
            // side of the || lowercases subtype again, so a value such as "SERVICE" becomes
            // "service" and passes the second test.
            if (subtype?.ToLower() == "omegasdkruleservice" || subtype?.ToLower() == "service")
            {
                return GetOmegaSDKRuleService();
            }
            // Like the service branch, this accepts a short alias: "PS", "ps" and "OmegaSDKRulePS"
            // all land in GetOmegaSDKRulePS.
            if (subtype?.ToLower() == "omegasdkruleps" || subtype?.ToLower() == "ps")
            {
                return GetOmegaSDKRulePS();
            }
            // From here on each branch has a single key with no alias. Because the tests use
            // equality and not prefix checks, "omegasdkruledatafile" does not also catch the
            // longer datafilesize or datafilefreespace keys further down.
            if (subtype?.ToLower() == "omegasdkruledatafile")
            {
                return GetOmegaSDKRuleDataFile();
            }
            // Size by file name and size by tablespace are separate keys feeding separate
            // collections, so a rule stored under one never appears when the other is requested.
            if (subtype?.ToLower() == "omegasdkruledatafilesizebyfilename")
            {
                return GetOmegaSDKRuleDataFileSizeByFileName();
            }
            if (subtype?.ToLower() == "omegasdkruledatafilesizebytablespace")
            {
                return GetOmegaSDKRuleDataFileSizeByTablespace();
            }
            // Temporary tablespace has several keys: size by tablespace here, then free percent by
            // tablespace, the plain key and free space percent below. Each key is tested whole, so
            // reordering these branches would not change which one wins.
            if( subtype?.ToLower() == "omegasdkruletemporarytablespacesizebytablespace")
            {
                return GetOmegaSDKRuleTemporaryTablespaceSizeByTablespace();
            }
            if (subtype?.ToLower() == "omegasdkruledatafilefreespace")
            {
                return GetOmegaSDKRuleDataFileFreeSpace();
            }
            if (subtype?.ToLower() == "omegasdkruletemporarytablespacefreepctbytablespace")
            {
                return GetOmegaSDKRuleTemporaryTablespaceFreePCTByTableSpace();
            }
            if (subtype?.ToLower() == "omegasdkruletablespaceextentspercentage")
            {
                return GetOmegaSDKRuleTablespaceExtentsPercentage();
            }
            if (subtype?.ToLower() == "omegasdkruletemporarytablespace")
            { 
                return GetOmegaSDKRuleTemporaryTablespace();
            }
            if (subtype?.ToLower() == "omegasdkruletemporarytablespacefreespacepct")
            {
                return GetOmegaSDKRuleTemporaryTablespaceFreeSpacePCT();
            }
            // The undo tablespace keys mirror the temporary ones: the plain key, size by
            // tablespace, free percent and free percent by tablespace each select their own
            // collection.
            if (subtype?.ToLower() == "omegasdkruleundotablespace")
            {
                return GetOmegaSDKRuleUndoTablespace();
            }
            if (subtype?.ToLower() == "omegasdkruleundotablespacesizebytablespace")
            {
                return GetOmegaSDKRuleUndoTablespaceSizeByTablespace();
            }
            if (subtype?.ToLower() == "omegasdkruleundotablespacefreepct")
            {
                return GetOmegaSDKRuleUndoTablespaceFreePCT();
            }
            if (subtype?.ToLower() == "omegasdkruleundotablespacefreepctbytablespace")
            {
                return GetOmegaSDKRuleUndoTablespaceFreePCTByTableSpace();
            }
            if (subtype?.ToLower() == "omegasdkruletablespaceoffline")
            {
                return GetOmegaSDKRuleTablespaceOffline();
            }
            if (subtype?.ToLower() == "omegasdkruletablelogfilesize")
            {
                return GetOmegaSDKRuleTableLogFileSize();
            }
            if (subtype?.ToLower() == "omegasdkrulepartitiontablefreespace")
            {
                return GetOmegaSDKRulePartitionTableFreeSpace();
            }
            // Query rules are looked up under "omegasdkruleoraclequery"; the logon rules use the
            // separate key "omegasdkruleoraclelogon", which is tested last.
            if (subtype?.ToLower() == "omegasdkruleoraclequery")
            {
                return GetOmegaSDKRuleOracleQuery();
            }
            // The three CPU keys (parse, excessive and recursive) each map to a collection of
            // their own.
            if (subtype?.ToLower() == "omegasdkruleparsecpuusage")
            {
                return GetOmegaSDKRuleParseCPUUsage();
            }
            if (subtype?.ToLower() == "omegasdkruleexcessivecpuusage")
            {
                return GetOmegaSDKRuleExcessiveCPUUsage();
            }
            if (subtype?.ToLower() == "omegasdkrulerecursivecpuusage")
            {
                return GetOmegaSDKRuleRecursiveCPUUsage();
            }
            if (subtype?.ToLower() == "omegasdkrulememoryusage")
            {
                return GetOmegaSDKRuleMemoryUsage();
            }
            if (subtype?.ToLower() == "omegasdkrulebuffernowaitratio")
            {
                return GetOmegaSDKRuleBufferNowaitRatio();
            }
            if (subtype?.ToLower() == "omegasdkruleredonowaitratio")
            {
                return GetOmegaSDKRuleRedoNowaitRatio();
            }
            if (subtype?.ToLower() == "omegasdkrulesoftparseratio")
            {
                return GetOmegaSDKRuleSoftParseRatio();
            }
            if (subtype?.ToLower() == "omegasdkrulephysicalreads")
            {
                return GetOmegaSDKRulePhysicalReads();
            }
            if (subtype?.ToLower() == "omegasdkrulebusyserver")
            {
                return GetOmegaSDKRuleBusyServer();
            }
            if (subtype?.ToLower() == "omegasdkruleavailableprocesspercentage")
            {
                return GetOmegaSDKRuleAvailableProcessPercentage();
            }
            if (subtype?.ToLower() == "omegasdkruleexcessiveexecutiontime")
            {
                return GetOmegaSDKRuleExcessiveExecutionTime();
            }
            if (subtype?.ToLower() == "omegasdkruleexcessivequeryparsetime")
            {
                return GetOmegaSDKRuleExcessiveQueryParseTime();
            }
            if (subtype?.ToLower() == "omegasdkrulebuffercacheusage")
            {
                return GetOmegaSDKRuleBufferCacheUsage();
            }
            if (subtype?.ToLower() == "omegasdkrulelibrarycacheusage")
            {
                return GetOmegaSDKRuleLibraryCacheUsage();
            }
            if (subtype?.ToLower() == "omegasdkruledictionarycacheusage")
            {
                return GetOmegaSDKRuleDictionaryCacheUsage();
            }
            if (subtype?.ToLower() == "omegasdkrulelongsessionusage")
            {
                return GetOmegaSDKRuleLongSessionUsage();
            }
            if (subtype?.ToLower() == "omegasdkrulesessioncount")
            {
                return GetOmegaSDKRuleSessionCount();
            }
            // Three system global area keys follow, for the DB buffer, the redo buffer and the
            // variable area, each compared as a whole string.
            if (subtype?.ToLower() == "omegasdkrulesystemglobalareadbbuffer")
            {
                return GetOmegaSDKRuleSystemGlobalAreaDBBuffer();
            }
            if (subtype?.ToLower() == "omegasdkrulesystemglobalarearedobuffer")
            {
                return GetOmegaSDKRuleSystemGlobalAreaRedoBuffer();
            }
            if (subtype?.ToLower() == "omegasdkrulesystemglobalareavariable")
            {
                return GetOmegaSDKRuleSystemGlobalAreaVariable();
            }
            if (subtype?.ToLower() == "omegasdkruleparallelprocessing")
            {
                return GetOmegaSDKRuleParallelProcessing();
            }
            if (subtype?.ToLower() == "omegasdkrulebadfilecount")
            {
                return GetOmegaSDKRuleBadFileCount();
            }
            if (subtype?.ToLower() == "omegasdkruledatabasemode")
            {
                return GetOmegaSDKRuleDatabaseMode();
            }
            if (subtype?.ToLower() == "omegasdkrulelogontriggerstatus")
            {
                return GetOmegaSDKRuleLogonTriggerStatus();
            }
            if (subtype?.ToLower() == "omegasdkruleobjectname")
            {
                return GetOmegaSDKRuleObjectName();
            }
            if (subtype?.ToLower() == "omegasdkrulebackupcrashed")
            {
                return GetOmegaSDKRuleBackupCrashed();
            }
            if (subtype?.ToLower() == "omegasdkruleownercount")
            {
                return GetOmegaSDKRuleOwnerCount();
            }
            if (subtype?.ToLower() == "omegasdkrulebackuppending")
            {
                return GetOmegaSDKRuleBackupPending();
            }
            if (subtype?.ToLower() == "omegasdkruletablecount")
            {
                return GetOmegaSDKRuleTableCount();
            }
            if (subtype?.ToLower() == "omegasdkruleprocesscount")
            {
                return GetOmegaSDKRuleProcessCount();
            }
            // The lowercase key "omegasdkruledatafileoffline" feeds
            // GetOmegaSDKRuleDatafileOffline, whose name and collection spell Datafile with a
            // lower f; only the key's spelling matters for matching.
            if (subtype?.ToLower() == "omegasdkruledatafileoffline")
            {
                return GetOmegaSDKRuleDatafileOffline();
            }
            if (subtype?.ToLower() == "omegasdkrulesorttodiskratio")
            {
                return GetOmegaSDKRuleSortToDiskRatio();
            }
            if (subtype?.ToLower() == "omegasdkrulecontrolfilecount")
            {
                return GetOmegaSDKRuleControlFileCount();
            }
            if (subtype?.ToLower() == "omegasdkruleactivity")
            {
                return GetOmegaSDKRuleActivity();
            }
            if (subtype?.ToLower() == "omegasdkruleblockedsession")
            {
                return GetOmegaSDKRuleBlockedSession();
            }
            // The blocked session and longest blocked session keys differ only by the word
            // longest, and equality keeps them apart regardless of order.
            if (subtype?.ToLower() == "omegasdkrulelongestblockedsession")
            {
                return GetOmegaSDKRuleLongestBlockedSession();
            }
            if (subtype?.ToLower() == "omegasdkrulesequence")
            {
                return GetOmegaSDKRuleSequence();
            }
            // subtype?.ToLower() is recomputed in every test, so reaching this last key lowercases
            // subtype once for each earlier test as well.
            if (subtype?.ToLower() == "omegasdkruleoraclelogon")
            {
                return GetOmegaSDKRuleOracleLogon();
            }
            // Reached only when subtype is null or matches none of the keys above; it returns null
            // rather than an empty ImportSelection.
            return null;
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Projects the service collection, reached through the "omegasdkruleservice" or "service"
        /// key. When service is null the ?. short-circuits and objects is null inside a non-null
        /// ImportSelection; an empty collection gives an empty list instead.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleService()
        {
            return new ImportSelection()
            {
                objects = service?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Reached through "omegasdkruleps" or "ps". Elements are projected in source order with no
        /// filtering or de-duplication, so two elements with the same name give two ImportObject
        /// entries.
        /// </summary>
        private ImportSelection GetOmegaSDKRulePS()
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
        /// <summary>
        /// Builds the list for the "omegasdkruledatafile" key from DataFile. ToList runs the
        /// projection immediately, so the returned list is a snapshot and later adds or removes on
        /// DataFile do not show up in it.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleDataFile()
        {
            return new ImportSelection()
            {
                objects = DataFile?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruledatafilesizebyfilename". Every element of DataFileSizeByFileName
        /// must be non-null, because the lambda reads m.name and m.record_header directly; a null
        /// element would make ToList throw.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleDataFileSizeByFileName()
        {
            return new ImportSelection()
            {
                objects = DataFileSizeByFileName?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruledatafilesizebytablespace". Only name and the four modify fields are
        /// copied from each element; any other data on the element is left out of the ImportObject.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleDataFileSizeByTablespace()
        {
            return new ImportSelection()
            {
                objects = DataFileSizeByTablespace?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruletemporarytablespacesizebytablespace". The modify time, user, domain
        /// and machine come from each element's record_header rather than the element itself, so
        /// record_header has to be present on every entry read here.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleTemporaryTablespaceSizeByTablespace()
        {
            return new ImportSelection()
            {
                objects = TemporaryTablespaceSizeByTablespace?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruledatafilefreespace". For a DataFileFreeSpace collection of three
        /// elements, objects becomes a three-item list in the same order, one ImportObject per
        /// element.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleDataFileFreeSpace()
        {
            return new ImportSelection()
            {
                objects = DataFileFreeSpace?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruletemporarytablespacefreepctbytablespace" and reads
        /// TemporaryTablespaceFreePCTByTableSpace. A null collection leaves objects null, which
        /// differs from the null whole result returned for an unknown subtype.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleTemporaryTablespaceFreePCTByTableSpace()
        {
            return new ImportSelection()
            {
                objects = TemporaryTablespaceFreePCTByTableSpace?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruletablespaceextentspercentage". Each call creates new ImportObject
        /// instances, so setting fields on the returned objects does not touch the
        /// TablespaceExtentsPercentage elements.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleTablespaceExtentsPercentage()
        {
            return new ImportSelection()
            {
                objects = TablespaceExtentsPercentage?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves the plain "omegasdkruletemporarytablespace" key, which is distinct from the
        /// longer temporary tablespace keys that share its prefix; it reads TemporaryTablespace
        /// only.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleTemporaryTablespace()
        {
            return new ImportSelection()
            {
                objects = TemporaryTablespace?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruletemporarytablespacefreespacepct". Calling it twice builds two
        /// separate lists, since nothing is cached between calls.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleTemporaryTablespaceFreeSpacePCT()
        {
            return new ImportSelection()
            {
                objects = TemporaryTablespaceFreeSpacePCT?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleundotablespace" from UndoTablespace, using the same name-plus-header
        /// projection as the other helpers.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleUndoTablespace()
        {
            return new ImportSelection()
            {
                objects = UndoTablespace?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleundotablespacesizebytablespace". An empty
        /// UndoTablespaceSizeByTablespace yields a selection whose objects list has zero entries,
        /// not null.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleUndoTablespaceSizeByTablespace()
        {
            return new ImportSelection()
            {
                objects = UndoTablespaceSizeByTablespace?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleundotablespacefreepct". Each name is copied as it stands, with no
        /// check, trimming or change of case.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleUndoTablespaceFreePCT()
        {
            return new ImportSelection()
            {
                objects = UndoTablespaceFreePCT?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleundotablespacefreepctbytablespace" and reads
        /// UndoTablespaceFreePCTByTablespace, whose casing of Tablespace differs from this method's
        /// name.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleUndoTablespaceFreePCTByTableSpace()
        {
            return new ImportSelection()
            {
                objects = UndoTablespaceFreePCTByTablespace?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruletablespaceoffline". The returned selection sets only objects, so any
        /// other ImportSelection members keep whatever the parameterless constructor gives them.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleTablespaceOffline()
        {
            return new ImportSelection()
            {
                objects = TablespaceOffline?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruletablelogfilesize" from TableLogFileSize; the elements are only read
        /// and are left unchanged.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleTableLogFileSize()
        {
            return new ImportSelection()
            {
                objects = TableLogFileSize?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulepartitiontablefreespace". If PartitionTableFreeSpace is replaced
        /// after this call, the earlier result still holds the old entries, because ToList copied
        /// the projection at call time.
        /// </summary>
        private ImportSelection GetOmegaSDKRulePartitionTableFreeSpace()
        {
            return new ImportSelection()
            {
                objects = PartitionTableFreeSpace?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleoraclequery" from OracleQuery. Like each helper here, it is private
        /// and reachable only through GetDataRecords.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleOracleQuery()
        {
            return new ImportSelection()
            {
                objects = OracleQuery?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleparsecpuusage". The order of ParseCPUUsage is kept, so its first
        /// element becomes objects[0].
        /// </summary>
        private ImportSelection GetOmegaSDKRuleParseCPUUsage()
        {
            return new ImportSelection()
            {
                objects = ParseCPUUsage?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleexcessivecpuusage". A null ExcessiveCPUUsage gives an
        /// ImportSelection with a null objects list, so readers of objects need their own null
        /// check.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleExcessiveCPUUsage()
        {
            return new ImportSelection()
            {
                objects = ExcessiveCPUUsage?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulerecursivecpuusage". An exception from a bad element surfaces from
        /// ToList here and propagates out of GetDataRecords, as neither method catches it.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleRecursiveCPUUsage()
        {
            return new ImportSelection()
            {
                objects = RecursiveCPUUsage?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulememoryusage". With two MemoryUsage elements named A and B, objects
        /// holds two entries named A then B.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleMemoryUsage()
        {
            return new ImportSelection()
            {
                objects = MemoryUsage?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulebuffernowaitratio" from BufferNowaitRatio. A subtype written as
        /// "OmegaSDKRuleBufferNowaitRatio" still reaches it because GetDataRecords lowercases
        /// subtype before comparing.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleBufferNowaitRatio()
        {
            return new ImportSelection()
            {
                objects = BufferNowaitRatio?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleredonowaitratio", the redo counterpart of the buffer no-wait helper,
        /// reading RedoNowaitRatio.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleRedoNowaitRatio()
        {
            return new ImportSelection()
            {
                objects = RedoNowaitRatio?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulesoftparseratio". The selection is new on each call, so a caller may
        /// keep or change it without affecting later calls.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleSoftParseRatio()
        {
            return new ImportSelection()
            {
                objects = SoftParseRatio?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulephysicalreads". Only records in PhysicalReads appear, never those of
        /// other collections.
        /// </summary>
        private ImportSelection GetOmegaSDKRulePhysicalReads()
        {
            return new ImportSelection()
            {
                objects = PhysicalReads?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulebusyserver" from BusyServer, copying each element's modify_user,
        /// modify_domain and modify_machine alongside its modify_time_utc.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleBusyServer()
        {
            return new ImportSelection()
            {
                objects = BusyServer?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleavailableprocesspercentage". When the collection is not null, the
        /// number of objects equals the number of AvailableProcessPercentage elements.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleAvailableProcessPercentage()
        {
            return new ImportSelection()
            {
                objects = AvailableProcessPercentage?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleexcessiveexecutiontime" from ExcessiveExecutionTime, which is
        /// enumerated once per call.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleExcessiveExecutionTime()
        {
            return new ImportSelection()
            {
                objects = ExcessiveExecutionTime?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleexcessivequeryparsetime" from ExcessiveQueryParseTime, with the same
        /// null and empty handling as the execution time helper above.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleExcessiveQueryParseTime()
        {
            return new ImportSelection()
            {
                objects = ExcessiveQueryParseTime?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulebuffercacheusage". Removing an element from BufferCacheUsage later
        /// leaves its ImportObject in any list already returned.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleBufferCacheUsage()
        {
            return new ImportSelection()
            {
                objects = BufferCacheUsage?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulelibrarycacheusage" from LibraryCacheUsage. No sorting is applied, so
        /// the list follows the collection's own order.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleLibraryCacheUsage()
        {
            return new ImportSelection()
            {
                objects = LibraryCacheUsage?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruledictionarycacheusage", the third of the cache usage helpers, reading
        /// DictionaryCacheUsage.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleDictionaryCacheUsage()
        {
            return new ImportSelection()
            {
                objects = DictionaryCacheUsage?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulelongsessionusage". No element is skipped on error, so one element
        /// that cannot be read stops the whole list.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleLongSessionUsage()
        {
            return new ImportSelection()
            {
                objects = LongSessionUsage?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulesessioncount" from SessionCount and returns one ImportObject per
        /// stored element, whatever its name.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleSessionCount()
        {
            return new ImportSelection()
            {
                objects = SessionCount?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulesystemglobalareadbbuffer", the first of three system global area
        /// keys; the redo buffer and variable keys use the two helpers that follow.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleSystemGlobalAreaDBBuffer()
        {
            return new ImportSelection()
            {
                objects = SystemGlobalAreaDBBuffer?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulesystemglobalarearedobuffer" from SystemGlobalAreaRedoBuffer, using
        /// the same projection as the DB buffer helper.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleSystemGlobalAreaRedoBuffer()
        {
            return new ImportSelection()
            {
                objects = SystemGlobalAreaRedoBuffer?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulesystemglobalareavariable". A null SystemGlobalAreaVariable yields a
        /// null objects list.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleSystemGlobalAreaVariable()
        {
            return new ImportSelection()
            {
                objects = SystemGlobalAreaVariable?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleparallelprocessing" from ParallelProcessing, copying only the name
        /// and the header modify fields.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleParallelProcessing()
        {
            return new ImportSelection()
            {
                objects = ParallelProcessing?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulebadfilecount". Repeated names in BadFileCount each produce their own
        /// ImportObject.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleBadFileCount()
        {
            return new ImportSelection()
            {
                objects = BadFileCount?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruledatabasemode" from DatabaseMode, materialising the list before
        /// returning.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleDatabaseMode()
        {
            return new ImportSelection()
            {
                objects = DatabaseMode?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulelogontriggerstatus" from LogonTriggerStatus. It returns a non-null
        /// ImportSelection even when that collection is null.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleLogonTriggerStatus()
        {
            return new ImportSelection()
            {
                objects = LogonTriggerStatus?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleobjectname". Each ImportObject's name comes from its element's name
        /// field, independent of this helper's ObjectName label.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleObjectName()
        {
            return new ImportSelection()
            {
                objects = ObjectName?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulebackupcrashed" from BackupCrashed. It and the backup pending helper
        /// below each read only their own collection.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleBackupCrashed()
        {
            return new ImportSelection()
            {
                objects = BackupCrashed?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleownercount" from OwnerCount; an empty input gives an empty objects
        /// list.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleOwnerCount()
        {
            return new ImportSelection()
            {
                objects = OwnerCount?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulebackuppending" from BackupPending, kept apart from the crashed
        /// backup records.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleBackupPending()
        {
            return new ImportSelection()
            {
                objects = BackupPending?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruletablecount" from TableCount, with one entry per element in source
        /// order.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleTableCount()
        {
            return new ImportSelection()
            {
                objects = TableCount?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleprocesscount". ProcessCount is enumerated once, when ToList runs.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleProcessCount()
        {
            return new ImportSelection()
            {
                objects = ProcessCount?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Reached through "omegasdkruledatafileoffline" and reads DatafileOffline, spelled with a
        /// lower-case f unlike the DataFile helpers above.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleDatafileOffline()
        {
            return new ImportSelection()
            {
                objects = DatafileOffline?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulesorttodiskratio" from SortToDiskRatio; a null source leaves objects
        /// null.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleSortToDiskRatio()
        {
            return new ImportSelection()
            {
                objects = SortToDiskRatio?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulecontrolfilecount" from ControlFileCount, one ImportObject per
        /// element.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleControlFileCount()
        {
            return new ImportSelection()
            {
                objects = ControlFileCount?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleactivity" from Activity, copying the name and the four header modify
        /// fields.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleActivity()
        {
            return new ImportSelection()
            {
                objects = Activity?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleblockedsession" from BlockedSession. The longest blocked session key
        /// has its own collection and the next helper.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleBlockedSession()
        {
            return new ImportSelection()
            {
                objects = BlockedSession?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulelongestblockedsession" from LongestBlockedSession, which is kept
        /// separate from BlockedSession.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleLongestBlockedSession()
        {
            return new ImportSelection()
            {
                objects = LongestBlockedSession?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkrulesequence" from Sequence, building the list eagerly like the other
        /// helpers.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleSequence()
        {
            return new ImportSelection()
            {
                objects = Sequence?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        /// <summary>
        /// Serves "omegasdkruleoraclelogon", the last key GetDataRecords tests before it falls
        /// through to null.
        /// </summary>
        private ImportSelection GetOmegaSDKRuleOracleLogon()
        {
            return new ImportSelection()
            {
                objects = OracleLogon?.Select(m => new ImportObject()
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine
                }).ToList()
            };
        }
        #endregion
    }
}
