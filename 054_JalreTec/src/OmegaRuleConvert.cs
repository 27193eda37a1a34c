/*
 * Converts monitoring rule objects to and from a transport form. Wrap builds an OmegaRuleMarshal
 * that holds the rule's name and description, a fixed assembly prefix, an upper-case type tag
 * chosen from the rule's exact class, and the whole rule serialized to JSON with Newtonsoft.
 * Unwrap reverses this: it matches the tag without regard to case and deserializes the JSON into
 * the matching concrete class, using the same type-name settings. Convertwrap does the same lookup
 * from a bare tag and JSON string, using JsonConvert's default settings. The three methods each
 * keep their own copy of the tag-to-class table, so a rule class added to one must be added to the
 * others, or the unknown-type exception is thrown on the side that lacks it. No state is shared
 * between calls.
 */
using System;
using System.Data;
using BrireVia;
using TellaVo;
using Newtonsoft.Json;

namespace JalreTec
{
    /// <summary>
    /// Holds no fields, so every call works only on its arguments and locals. The upper-case tag
    /// strings are the only link between a marshalled rule and its concrete class. Changing a tag
    /// in Wrap alone makes Unwrap and Convertwrap reject every marshal that carries the new tag.
    /// </summary>
    public static class OmegaRuleConvert
    {
        /// <summary>
        /// Builds a marshal from a rule. A null rule fails with NullReferenceException, because its
        /// name is read first. The class is matched by exact runtime type with ==, not by
        /// inheritance, so a subclass of any listed rule falls to the final else and throws.
        /// Example: an OmegaSDKRuleSessionCount gives ruleType SESSIONCOUNT, bUseTaskState false,
        /// and json holding that object as Json.NET serializes it.
        /// </summary>
        static public OmegaRuleMarshal Wrap(OmegaRuleBase rule)
        {
            // A new marshal is created on each call, so the caller owns it and no two wraps share
            // an instance.
            OmegaRuleMarshal marshal_rule = new OmegaRuleMarshal();

            // Name and description are copied onto the marshal as separate fields beside json, so
            // they can be read without deserializing the rule.
            marshal_rule.name = rule.name;
            marshal_rule.description = rule.description;
            // Every wrapped rule gets this same fixed prefix, whatever its type.
            marshal_rule.assemblyPrefix = "PelvatraOmegaforOracle";
            // Starts false. Only the PS branch below can turn it on, so every other rule type
            // leaves Wrap with false.
            marshal_rule.bUseTaskState = false;

            // Builtin routines
            System.Type TypeObj = rule.GetType();

            // Each test compares against one exact class, so at most one branch can match. The
            // order of the branches therefore never changes which tag is chosen; it only decides
            // how many comparisons run first.
            if (TypeObj == typeof(OmegaBaselineRuleService))
            {
                // This tag is read back by the SERVICE branch in both Unwrap and Convertwrap.
                marshal_rule.ruleType = "SERVICE";
            }
            else if (TypeObj == typeof(OmegaBaselineRulePS))
            {
                // PS is the only type whose contents are inspected while the marshal is built.
                // Every other branch looks at the class alone.
                marshal_rule.ruleType = "PS";

                // The as-cast cannot give null here, because the exact type was matched on the
                // line above.
                OmegaBaselineRulePS ps_rule = rule as OmegaBaselineRulePS;
                // A null script leaves bUseTaskState false instead of throwing inside IndexOf.
                if (ps_rule.script != null)
                {
                    // IndexOf(string) is case-sensitive, and a match anywhere in the text counts,
                    // even inside a longer word or a script comment. Example: a script containing
                    // "SetTaskState -Name x" gives an index of 0 or more, which sets true. A
                    // script that contains only "settaskstate" gives -1 and leaves false.
                    if (ps_rule.script.IndexOf("SetTaskState") >= 0 || ps_rule.script.IndexOf("DiscoverSFTPChanges") >= 0)
                    {
                        // Once set, nothing later in Wrap clears it, so either marker alone is
                        // enough.
                        marshal_rule.bUseTaskState = true;
                    }
                }
            }

            // Omega routines
            else if (TypeObj == typeof(OmegaSDKRuleDataFile))
            {
                // The SDK branches from here on each set one tag and read no field of the rule. In
                // every one, the tag is the class name upper-cased with the OmegaSDKRule part
                // dropped; for example, OmegaSDKRuleDataFile gives DATAFILE. The readers rely only
                // on the strings, not on that pattern.
                marshal_rule.ruleType = "DATAFILE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleDataFileSizeByFileName))
            {
                // DATAFILE is a prefix of this tag, but the readers compare whole strings. A
                // marshal tagged DATAFILE therefore never deserializes as this class, and this tag
                // never deserializes as OmegaSDKRuleDataFile.
                marshal_rule.ruleType = "DATAFILESIZEBYFILENAME";
            }
            else if (TypeObj == typeof(OmegaSDKRuleDataFileSizeByTablespace))
            {
                marshal_rule.ruleType = "DATAFILESIZEBYTABLESPACE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleTemporaryTablespaceSizeByTablespace))
            {
                // TEMPORARYTABLESPACE, set further down, is a prefix of this tag. Whole-string
                // matching in the readers keeps the two apart.
                marshal_rule.ruleType = "TEMPORARYTABLESPACESIZEBYTABLESPACE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleDataFileFreeSpace))
            {
                marshal_rule.ruleType = "DATAFILEFREESPACE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpace))
            {
                // The class spells TableSpace with a capital S, unlike its neighbours. The tag is
                // fully upper case, so that spelling has no effect on matching in the readers.
                marshal_rule.ruleType = "TEMPORARYTABLESPACEFREEPCTBYTABLESPACE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleTablespaceExtentsPercentage))
            {
                marshal_rule.ruleType = "TABLESPACEEXTENTSPERCENTAGE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleTemporaryTablespace))
            {
                // The readers match this tag only when it is given exactly (ignoring case), never
                // as the start of the longer temporary-tablespace tags.
                marshal_rule.ruleType = "TEMPORARYTABLESPACE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleTemporaryTablespaceFreeSpacePCT))
            {
                marshal_rule.ruleType = "TEMPORARYTABLESPACEFREESPACEPCT";
            }

            else if (TypeObj == typeof(OmegaSDKRuleUndoTablespace))
            {
                // The undo group has four classes with four tags. UNDOTABLESPACEFREEPCT and
                // UNDOTABLESPACEFREEPCTBYTABLESPACE differ only by a suffix, which is harmless
                // because every comparison covers the entire string.
                marshal_rule.ruleType = "UNDOTABLESPACE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleUndoTablespaceSizeByTablespace))
            {
                marshal_rule.ruleType = "UNDOTABLESPACESIZEBYTABLESPACE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleUndoTablespaceFreePCT))
            {
                marshal_rule.ruleType = "UNDOTABLESPACEFREEPCT";
            }
            else if (TypeObj == typeof(OmegaSDKRuleUndoTablespaceFreePCTByTablespace))
            {
                marshal_rule.ruleType = "UNDOTABLESPACEFREEPCTBYTABLESPACE";
            }

            else if (TypeObj == typeof(OmegaSDKRuleTablespaceOffline))
            {
                // Offline checks come as two separate classes, this one and
                // OmegaSDKRuleDatafileOffline further down, each with its own tag.
                marshal_rule.ruleType = "TABLESPACEOFFLINE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleTableLogFileSize))
            {
                marshal_rule.ruleType = "TABLELOGFILESIZE";
            }
            else if (TypeObj == typeof(OmegaSDKRulePartitionTableFreeSpace))
            {
                marshal_rule.ruleType = "PARTITIONTABLEFREESPACE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleOracleQuery))
            {
                // Only the tag is chosen here. Whatever the rule object holds reaches the marshal
                // solely through the json serialized at the end.
                marshal_rule.ruleType = "ORACLEQUERY";
            }
            else if (TypeObj == typeof(OmegaSDKRuleParseCPUUsage))
            {
                // The three CPU tags share the CPUUSAGE ending and differ in their first word.
                // Each is a separate class and has its own branch in every reader.
                marshal_rule.ruleType = "PARSECPUUSAGE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleExcessiveCPUUsage))
            {
                marshal_rule.ruleType = "EXCESSIVECPUUSAGE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleRecursiveCPUUsage))
            {
                marshal_rule.ruleType = "RECURSIVECPUUSAGE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleMemoryUsage))
            {
                marshal_rule.ruleType = "MEMORYUSAGE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleBufferNowaitRatio))
            {
                // BUFFERNOWAITRATIO and REDONOWAITRATIO differ only in their first word. Swapping
                // them in one table but not in the others would make a reader build the other
                // class from that JSON.
                marshal_rule.ruleType = "BUFFERNOWAITRATIO";
            }
            else if (TypeObj == typeof(OmegaSDKRuleRedoNowaitRatio))
            {
                marshal_rule.ruleType = "REDONOWAITRATIO";
            }
            else if (TypeObj == typeof(OmegaSDKRuleSoftParseRatio))
            {
                marshal_rule.ruleType = "SOFTPARSERATIO";
            }
            else if (TypeObj == typeof(OmegaSDKRulePhysicalReads))
            {
                marshal_rule.ruleType = "PHYSICALREADS";
            }
            else if (TypeObj == typeof(OmegaSDKRuleBusyServer))
            {
                marshal_rule.ruleType = "BUSYSERVER";
            }
            else if (TypeObj == typeof(OmegaSDKRuleAvailableProcessPercentage))
            {
                marshal_rule.ruleType = "AVAILABLEPROCESSPERCENTAGE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleExcessiveExecutionTime))
            {
                marshal_rule.ruleType = "EXCESSIVEEXECUTIONTIME";
            }
            else if (TypeObj == typeof(OmegaSDKRuleExcessiveQueryParseTime))
            {
                marshal_rule.ruleType = "EXCESSIVEQUERYPARSETIME";
            }
            else if (TypeObj == typeof(OmegaSDKRuleBufferCacheUsage))
            {
                // The three cache tags follow the same pattern and must be spelled the same way in
                // all three tables.
                marshal_rule.ruleType = "BUFFERCACHEUSAGE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleLibraryCacheUsage))
            {
                marshal_rule.ruleType = "LIBRARYCACHEUSAGE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleDictionaryCacheUsage))
            {
                marshal_rule.ruleType = "DICTIONARYCACHEUSAGE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleLongSessionUsage))
            {
                marshal_rule.ruleType = "LONGSESSIONUSAGE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleSessionCount))
            {
                marshal_rule.ruleType = "SESSIONCOUNT";
            }
            else if (TypeObj == typeof(OmegaSDKRuleSystemGlobalAreaDBBuffer))
            {
                // The three SYSTEMGLOBALAREA tags differ only in their last word, so a typo in
                // that word sends a rule to the unknown-type exception on the reading side.
                marshal_rule.ruleType = "SYSTEMGLOBALAREADBBUFFER";
            }
            else if (TypeObj == typeof(OmegaSDKRuleSystemGlobalAreaRedoBuffer))
            {
                marshal_rule.ruleType = "SYSTEMGLOBALAREAREDOBUFFER";
            }
            else if (TypeObj == typeof(OmegaSDKRuleSystemGlobalAreaVariable))
            {
                marshal_rule.ruleType = "SYSTEMGLOBALAREAVARIABLE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleParallelProcessing))
            {
                marshal_rule.ruleType = "PARALLELPROCESSING";
            }
            else if (TypeObj == typeof(OmegaSDKRuleBadFileCount))
            {
                // The count-style tags here and below each belong to exactly one class. None
                // shares its tag with another class, which the readers depend on to pick a single
                // branch.
                marshal_rule.ruleType = "BADFILECOUNT";
            }
            else if (TypeObj == typeof(OmegaSDKRuleDatabaseMode))
            {
                marshal_rule.ruleType = "DATABASEMODE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleLogonTriggerStatus))
            {
                marshal_rule.ruleType = "LOGONTRIGGERSTATUS";
            }
            else if (TypeObj == typeof(OmegaSDKRuleObjectName))
            {
                marshal_rule.ruleType = "OBJECTNAME";
            }
            else if (TypeObj == typeof(OmegaSDKRuleBackupCrashed))
            {
                // BACKUPCRASHED and BACKUPPENDING are separate classes. Neither tag is a prefix of
                // the other, and matching is by whole string in any case.
                marshal_rule.ruleType = "BACKUPCRASHED";
            }
            else if (TypeObj == typeof(OmegaSDKRuleOwnerCount))
            {
                marshal_rule.ruleType = "OWNERCOUNT";
            }
            else if (TypeObj == typeof(OmegaSDKRuleBackupPending))
            {
                marshal_rule.ruleType = "BACKUPPENDING";
            }
            else if (TypeObj == typeof(OmegaSDKRuleTableCount))
            {
                marshal_rule.ruleType = "TABLECOUNT";
            }
            else if (TypeObj == typeof(OmegaSDKRuleProcessCount))
            {
                marshal_rule.ruleType = "PROCESSCOUNT";
            }
            else if (TypeObj == typeof(OmegaSDKRuleDatafileOffline))
            {
                marshal_rule.ruleType = "DATAFILEOFFLINE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleSortToDiskRatio))
            {
                marshal_rule.ruleType = "SORTTODISKRATIO";
            }
            else if (TypeObj == typeof(OmegaSDKRuleControlFileCount))
            {
                marshal_rule.ruleType = "CONTROLFILECOUNT";
            }
            else if (TypeObj == typeof(OmegaSDKRuleActivity))
            {
                marshal_rule.ruleType = "ACTIVITY";
            }
            else if (TypeObj == typeof(OmegaSDKRuleBlockedSession))
            {
                // BLOCKEDSESSION is contained in LONGESTBLOCKEDSESSION, the next tag. Whole-string
                // comparison in the readers keeps them apart.
                marshal_rule.ruleType = "BLOCKEDSESSION";
            }
            else if (TypeObj == typeof(OmegaSDKRuleLongestBlockedSession))
            {
                marshal_rule.ruleType = "LONGESTBLOCKEDSESSION";
            }
            else if (TypeObj == typeof(OmegaSDKRuleSequence))
            {
                marshal_rule.ruleType = "SEQUENCE";
            }
            else if (TypeObj == typeof(OmegaSDKRuleOracleLogon))
            {
                // This is the last listed class. Any rule class missing from this chain, however
                // close in name, reaches the throw below.
                marshal_rule.ruleType = "ORACLELOGON";
            }
            else
            {
                // This branch is reached for any class that is not listed, including subclasses of
                // listed classes. It throws before json is set, so the caller never receives a
                // half-filled marshal. The message carries the full type name from Type.ToString.
                throw new Exception("Unknown Rule type: " + rule.GetType().ToString());
            }

            // TypeNameHandling.Auto writes a $type entry for any member whose runtime type differs
            // from its declared type, so polymorphic members can be rebuilt as the same
            // subclasses. Unwrap builds identical settings to read them back.
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto
            };

            // Serialization runs only after a tag has been chosen, so an unknown class throws
            // before any JSON work is done. The rule object itself is passed in, so json reflects
            // the concrete subclass's members as Json.NET sees them.
            marshal_rule.json = JsonConvert.SerializeObject(rule, settings);

            // Only reached once a branch has assigned a tag, so ruleType is never left unset on a
            // returned marshal.
            return marshal_rule;
        }

        /// <summary>
        /// Inverse of Wrap: it picks the concrete class from ruleType and deserializes json into
        /// it. Only ruleType and json are read; name, description, assemblyPrefix and bUseTaskState
        /// on the marshal are not used. A null marshal fails with NullReferenceException. A null
        /// ruleType never compares equal to a non-null tag, so it ends in the unknown-type
        /// exception.
        /// </summary>
        static public OmegaRuleBase Unwrap(OmegaRuleMarshal rule)
        {
            // These must match the settings Wrap used, so that the $type entries it wrote for
            // nested members are honoured on the way back.
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Auto
            };

            // Passing true makes the comparison case-insensitive, and 0 means equal. For example,
            // "service", "Service" and "SERVICE" all take this branch.
            if (string.Compare(rule.ruleType, "SERVICE", true) == 0)
            {
                // The tag decides the class through the generic argument. The object is then
                // returned typed as OmegaRuleBase, so callers must cast to reach type-specific
                // members.
                return JsonConvert.DeserializeObject<OmegaBaselineRuleService>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "PS", true) == 0)
            {
                // bUseTaskState from the marshal plays no part here. It is not copied back onto
                // the returned PS rule.
                return JsonConvert.DeserializeObject<OmegaBaselineRulePS>(rule.json, settings);
            }

            // Omega Rules
            else if (string.Compare(rule.ruleType, "DATAFILE", true) == 0)
            {
                // Branches are tested top to bottom, so a tag near the end is compared against
                // every earlier tag first. Since each tag is unique, the order affects only cost,
                // never the result.
                return JsonConvert.DeserializeObject<OmegaSDKRuleDataFile>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "DATAFILESIZEBYFILENAME", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDataFileSizeByFileName>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "DATAFILESIZEBYTABLESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDataFileSizeByTablespace>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "TEMPORARYTABLESPACESIZEBYTABLESPACE", true) == 0)
            {
                // The longer temporary-tablespace tags are matched by their full text. Their
                // position relative to TEMPORARYTABLESPACE below does not matter.
                return JsonConvert.DeserializeObject<OmegaSDKRuleTemporaryTablespaceSizeByTablespace>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "DATAFILEFREESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDataFileFreeSpace>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "TEMPORARYTABLESPACEFREEPCTBYTABLESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpace>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "TABLESPACEEXTENTSPERCENTAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTablespaceExtentsPercentage>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "TEMPORARYTABLESPACE", true) == 0)
            {
                // Reached only for the exact tag TEMPORARYTABLESPACE, in any casing, and never for
                // the longer tags that start with it.
                return JsonConvert.DeserializeObject<OmegaSDKRuleTemporaryTablespace>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "TEMPORARYTABLESPACEFREESPACEPCT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTemporaryTablespaceFreeSpacePCT>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "UNDOTABLESPACE", true) == 0)
            {
                // The undo tags below map one-to-one to the four undo classes that Wrap tags.
                return JsonConvert.DeserializeObject<OmegaSDKRuleUndoTablespace>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "UNDOTABLESPACESIZEBYTABLESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleUndoTablespaceSizeByTablespace>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "UNDOTABLESPACEFREEPCT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleUndoTablespaceFreePCT>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "UNDOTABLESPACEFREEPCTBYTABLESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleUndoTablespaceFreePCTByTablespace>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "TABLESPACEOFFLINE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTablespaceOffline>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "TABLELOGFILESIZE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTableLogFileSize>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "PARTITIONTABLEFREESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRulePartitionTableFreeSpace>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "ORACLEQUERY", true) == 0)
            {
                // The JSON is handed to Json.NET unchanged. Any field the class does not declare
                // is handled by the serializer according to the settings above, not by this
                // method.
                return JsonConvert.DeserializeObject<OmegaSDKRuleOracleQuery>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "PARSECPUUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleParseCPUUsage>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "EXCESSIVECPUUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExcessiveCPUUsage>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "RECURSIVECPUUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleRecursiveCPUUsage>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "MEMORYUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMemoryUsage>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "BUFFERNOWAITRATIO", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBufferNowaitRatio>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "REDONOWAITRATIO", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleRedoNowaitRatio>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "SOFTPARSERATIO", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSoftParseRatio>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "PHYSICALREADS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRulePhysicalReads>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "BUSYSERVER", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBusyServer>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "AVAILABLEPROCESSPERCENTAGE", true) == 0)
            {
                // The percentage and time tags in this stretch must stay spelled exactly as in
                // Wrap. A mismatch is reported only when a marshal is read, not when it is
                // written.
                return JsonConvert.DeserializeObject<OmegaSDKRuleAvailableProcessPercentage>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "EXCESSIVEEXECUTIONTIME", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExcessiveExecutionTime>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "EXCESSIVEQUERYPARSETIME", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExcessiveQueryParseTime>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "BUFFERCACHEUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBufferCacheUsage>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "LIBRARYCACHEUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleLibraryCacheUsage>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "DICTIONARYCACHEUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDictionaryCacheUsage>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "LONGSESSIONUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleLongSessionUsage>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "SESSIONCOUNT", true) == 0)
            {
                // SESSIONCOUNT is compared as a whole string, so LONGSESSIONUSAGE just above can
                // never match it.
                return JsonConvert.DeserializeObject<OmegaSDKRuleSessionCount>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "SYSTEMGLOBALAREADBBUFFER", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSystemGlobalAreaDBBuffer>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "SYSTEMGLOBALAREAREDOBUFFER", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSystemGlobalAreaRedoBuffer>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "SYSTEMGLOBALAREAVARIABLE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSystemGlobalAreaVariable>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "PARALLELPROCESSING", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleParallelProcessing>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "BADFILECOUNT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBadFileCount>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "DATABASEMODE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDatabaseMode>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "LOGONTRIGGERSTATUS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleLogonTriggerStatus>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "OBJECTNAME", true) == 0)
            {
                // Each branch returns directly, so no later comparison runs once a tag has
                // matched.
                return JsonConvert.DeserializeObject<OmegaSDKRuleObjectName>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "BACKUPCRASHED", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBackupCrashed>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "OWNERCOUNT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleOwnerCount>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "BACKUPPENDING", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBackupPending>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "TABLECOUNT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTableCount>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "PROCESSCOUNT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleProcessCount>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "DATAFILEOFFLINE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDatafileOffline>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "SORTTODISKRATIO", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSortToDiskRatio>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "CONTROLFILECOUNT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleControlFileCount>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "ACTIVITY", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleActivity>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "BLOCKEDSESSION", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBlockedSession>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "LONGESTBLOCKEDSESSION", true) == 0)
            {
                // Checked after BLOCKEDSESSION, but only an exact match of this longer tag reaches
                // it.
                return JsonConvert.DeserializeObject<OmegaSDKRuleLongestBlockedSession>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "SEQUENCE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSequence>(rule.json, settings);
            }
            else if (string.Compare(rule.ruleType, "ORACLELOGON", true) == 0)
            {
                // This is the last known tag. Any other value, including tags Wrap never produces,
                // falls through to the throw.
                return JsonConvert.DeserializeObject<OmegaSDKRuleOracleLogon>(rule.json, settings);
            }
            // The message holds the tag exactly as received, with its original casing, and the
            // exception is a plain System.Exception.
            throw new Exception(string.Format("Unknown type: {0}", rule.ruleType));
        }
        /// <summary>
        /// Same tag-to-class lookup as Unwrap, but it takes a separate tag and JSON string instead
        /// of a marshal. It passes no settings, so JsonConvert's default settings apply rather than
        /// the Auto type-name handling that Wrap and Unwrap share. Example: ("ps", json) returns an
        /// OmegaBaselineRulePS built from that json.
        /// </summary>
        static public OmegaRuleBase Convertwrap(string type, string json)
        {
            // Case-insensitive as in Unwrap. A null type matches no branch and reaches the throw
            // at the end.
            if (string.Compare(type, "SERVICE", true) == 0)
            {
                // Unlike the matching line in Unwrap, no settings argument is passed. How $type
                // entries written by Wrap are treated therefore depends on the global defaults.
                return JsonConvert.DeserializeObject<OmegaBaselineRuleService>(json);
            }
            else if (string.Compare(type, "PS", true) == 0)
            {
                // bUseTaskState is not involved here either. Only the type string and the JSON
                // shape the result.
                return JsonConvert.DeserializeObject<OmegaBaselineRulePS>(json);
            }

            // Omega Rules
            else if (string.Compare(type, "DATAFILE", true) == 0)
            {
                // From here on, the order and spelling of the tags mirror Unwrap. A tag added to
                // Unwrap alone is rejected by this method.
                return JsonConvert.DeserializeObject<OmegaSDKRuleDataFile>(json);
            }
            else if (string.Compare(type, "DATAFILESIZEBYFILENAME", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDataFileSizeByFileName>(json);
            }
            else if (string.Compare(type, "DATAFILESIZEBYTABLESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDataFileSizeByTablespace>(json);
            }
            else if (string.Compare(type, "TEMPORARYTABLESPACESIZEBYTABLESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTemporaryTablespaceSizeByTablespace>(json);
            }
            else if (string.Compare(type, "DATAFILEFREESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDataFileFreeSpace>(json);
            }
            else if (string.Compare(type, "TEMPORARYTABLESPACEFREEPCTBYTABLESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpace>(json);
            }
            else if (string.Compare(type, "TABLESPACEEXTENTSPERCENTAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTablespaceExtentsPercentage>(json);
            }
            else if (string.Compare(type, "TEMPORARYTABLESPACE", true) == 0)
            {
                // As in Unwrap, this matches only the exact tag, never the longer
                // temporary-tablespace tags that begin with it.
                return JsonConvert.DeserializeObject<OmegaSDKRuleTemporaryTablespace>(json);
            }
            else if (string.Compare(type, "TEMPORARYTABLESPACEFREESPACEPCT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTemporaryTablespaceFreeSpacePCT>(json);
            }
            else if (string.Compare(type, "UNDOTABLESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleUndoTablespace>(json);
            }
            else if (string.Compare(type, "UNDOTABLESPACESIZEBYTABLESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleUndoTablespaceSizeByTablespace>(json);
            }
            else if (string.Compare(type, "UNDOTABLESPACEFREEPCT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleUndoTablespaceFreePCT>(json);
            }
            else if (string.Compare(type, "UNDOTABLESPACEFREEPCTBYTABLESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleUndoTablespaceFreePCTByTablespace>(json);
            }
            else if (string.Compare(type, "TABLESPACEOFFLINE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTablespaceOffline>(json);
            }
            else if (string.Compare(type, "TABLELOGFILESIZE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTableLogFileSize>(json);
            }
            else if (string.Compare(type, "PARTITIONTABLEFREESPACE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRulePartitionTableFreeSpace>(json);
            }
            else if (string.Compare(type, "ORACLEQUERY", true) == 0)
            {
                // The JSON goes to the deserializer untouched. Checks of the resulting object, if
                // any, are left to the caller.
                return JsonConvert.DeserializeObject<OmegaSDKRuleOracleQuery>(json);
            }
            else if (string.Compare(type, "PARSECPUUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleParseCPUUsage>(json);
            }
            else if (string.Compare(type, "EXCESSIVECPUUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExcessiveCPUUsage>(json);
            }
            else if (string.Compare(type, "RECURSIVECPUUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleRecursiveCPUUsage>(json);
            }
            else if (string.Compare(type, "MEMORYUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleMemoryUsage>(json);
            }
            else if (string.Compare(type, "BUFFERNOWAITRATIO", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBufferNowaitRatio>(json);
            }
            else if (string.Compare(type, "REDONOWAITRATIO", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleRedoNowaitRatio>(json);
            }
            else if (string.Compare(type, "SOFTPARSERATIO", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSoftParseRatio>(json);
            }
            else if (string.Compare(type, "PHYSICALREADS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRulePhysicalReads>(json);
            }
            else if (string.Compare(type, "BUSYSERVER", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBusyServer>(json);
            }
            else if (string.Compare(type, "AVAILABLEPROCESSPERCENTAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleAvailableProcessPercentage>(json);
            }
            else if (string.Compare(type, "EXCESSIVEEXECUTIONTIME", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExcessiveExecutionTime>(json);
            }
            else if (string.Compare(type, "EXCESSIVEQUERYPARSETIME", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleExcessiveQueryParseTime>(json);
            }
            else if (string.Compare(type, "BUFFERCACHEUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBufferCacheUsage>(json);
            }
            else if (string.Compare(type, "LIBRARYCACHEUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleLibraryCacheUsage>(json);
            }
            else if (string.Compare(type, "DICTIONARYCACHEUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDictionaryCacheUsage>(json);
            }
            else if (string.Compare(type, "LONGSESSIONUSAGE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleLongSessionUsage>(json);
            }
            else if (string.Compare(type, "SESSIONCOUNT", true) == 0)
            {
                // As elsewhere in this chain, a matching branch returns immediately, so the tags
                // after it are never compared.
                return JsonConvert.DeserializeObject<OmegaSDKRuleSessionCount>(json);
            }
            else if (string.Compare(type, "SYSTEMGLOBALAREADBBUFFER", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSystemGlobalAreaDBBuffer>(json);
            }
            else if (string.Compare(type, "SYSTEMGLOBALAREAREDOBUFFER", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSystemGlobalAreaRedoBuffer>(json);
            }
            else if (string.Compare(type, "SYSTEMGLOBALAREAVARIABLE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSystemGlobalAreaVariable>(json);
            }
            else if (string.Compare(type, "PARALLELPROCESSING", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleParallelProcessing>(json);
            }
            else if (string.Compare(type, "BADFILECOUNT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBadFileCount>(json);
            }
            else if (string.Compare(type, "DATABASEMODE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDatabaseMode>(json);
            }
            else if (string.Compare(type, "LOGONTRIGGERSTATUS", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleLogonTriggerStatus>(json);
            }
            else if (string.Compare(type, "OBJECTNAME", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleObjectName>(json);
            }
            else if (string.Compare(type, "BACKUPCRASHED", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBackupCrashed>(json);
            }
            else if (string.Compare(type, "OWNERCOUNT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleOwnerCount>(json);
            }
            else if (string.Compare(type, "BACKUPPENDING", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBackupPending>(json);
            }
            else if (string.Compare(type, "TABLECOUNT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleTableCount>(json);
            }
            else if (string.Compare(type, "PROCESSCOUNT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleProcessCount>(json);
            }
            else if (string.Compare(type, "DATAFILEOFFLINE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleDatafileOffline>(json);
            }
            else if (string.Compare(type, "SORTTODISKRATIO", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSortToDiskRatio>(json);
            }
            else if (string.Compare(type, "CONTROLFILECOUNT", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleControlFileCount>(json);
            }
            else if (string.Compare(type, "ACTIVITY", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleActivity>(json);
            }
            else if (string.Compare(type, "BLOCKEDSESSION", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleBlockedSession>(json);
            }
            else if (string.Compare(type, "LONGESTBLOCKEDSESSION", true) == 0)
            {
                // LONGESTBLOCKEDSESSION and BLOCKEDSESSION resolve to different classes, even
                // though one tag contains the other.
                return JsonConvert.DeserializeObject<OmegaSDKRuleLongestBlockedSession>(json);
            }
            else if (string.Compare(type, "SEQUENCE", true) == 0)
            {
                return JsonConvert.DeserializeObject<OmegaSDKRuleSequence>(json);
            }
            else if (string.Compare(type, "ORACLELOGON", true) == 0)
            {
                // This is the last known tag. Anything else reaches the throw below.
                return JsonConvert.DeserializeObject<OmegaSDKRuleOracleLogon>(json);
            }
            // Same message format as Unwrap, so the text alone does not show which of the two
            // methods rejected the tag.
            throw new Exception(string.Format("Unknown type: {0}", type));
        }
    }
}
