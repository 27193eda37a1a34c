/*
 * Saves one rule record through an Entity Framework context in a single call. The Add extension
 * method picks a branch from the generic type argument. Each branch gives the record a new Guid
 * key, initializes its record header with the audit user and stores a checksum computed from the
 * prepared object. It then adds the record to the shared omegasdkrules set and commits at once.
 * All 58 branches run those steps in the same order, and a type argument outside the list ends in
 * MyUserException.
 */
using System;
using System.Data.Entity.Migrations;

using System.Data.SqlServerCe;
using System.Data.Entity;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.SQLite;


using RalriTor;
using GarroLia;
using WellaFen;
using WellaFenContext = WellaFen.WellaFenContext;
using WellaFen.Models;
using FenroTro;
using DraraNor;
using DraleBex;
using DrareVel;
using Newtonsoft.Json;



namespace SolraNix
{
    public static partial class PelvatraOmegaforOracle_COPIA
    {
        /// <summary>
        /// Chooses a branch by testing typeof(T) against each of the 58 rule types in turn. T is
        /// the type argument given or inferred at the call site, not the runtime type of data. The
        /// first match prepares the record, saves it and returns the result of SaveChanges. For
        /// example, an OmegaSDKRuleSessionCountTable held in a variable declared as object makes T
        /// object, so no branch matches and the call throws.
        /// </summary>
        public static int Add<T>(
            this WellaFenContext context,
            T data,
            DbAuditUser auditUser = null)
        {
            
            // First of 58 exact-type checks. Type equality lets at most one condition hold, so the
            // order of branches affects only how many comparisons run before a match.
            if (typeof(T) == typeof(OmegaSDKRuleServiceTable))
            {
                // T is exactly this type here, so the as cast yields null only when data itself is
                // null. In that case the next line throws NullReferenceException, so callers must
                // pass an instance.
                OmegaSDKRuleServiceTable saveData = data as OmegaSDKRuleServiceTable;
                // Any uuid the caller already set is replaced. Adding the same object twice would
                // give it two different keys.
                saveData.uuid = System.Guid.NewGuid();
                // The header is initialized before the checksum is taken. auditUser is passed
                // through as given, including the default null, and what a null user means is
                // decided inside Initialize.
                saveData.record_header.Initialize(true, auditUser);
                // The checksum is computed only after the uuid and header are set, so if
                // calculateCheckSum reads those fields it sees their final values. Moving this
                // line earlier would store a checksum of the older values.
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                // Every branch adds to this one set, which compiles only because each rule type
                // can be assigned to the set's element type. Any new rule type has to meet that
                // same condition.
                context.omegasdkrules.Add(saveData);

                // SaveChanges writes every change this context is tracking, not only this record,
                // and returns the number of state entries written. That number can be above 1 if
                // other changes were pending. If it throws, the exception reaches the caller and
                // the entity stays in the Added state in the context.
                return context.SaveChanges();
            }
            
            
            // Second check. A subclass of this type, with T inferred as the subclass, does not
            // match here and falls through to the throw unless the subclass is itself listed
            // below.
            if (typeof(T) == typeof(OmegaSDKRulePerfTable))
            {
                OmegaSDKRulePerfTable saveData = data as OmegaSDKRulePerfTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Third branch. A call for this type runs two failed comparisons before the match,
            // then returns without evaluating the 55 conditions that follow.
            if (typeof(T) == typeof(OmegaSDKRulePSTable))
            {
                OmegaSDKRulePSTable saveData = data as OmegaSDKRulePSTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // OmegaSDKRuleDataFileTable and the OmegaSDKRuleDatafileOfflineTable at branch 51 are
            // separate types despite the similar names. Each matches only its own exact T.
            if (typeof(T) == typeof(OmegaSDKRuleDataFileTable))
            {
                OmegaSDKRuleDataFileTable saveData = data as OmegaSDKRuleDataFileTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Fifth branch. Once SaveChanges returns, control leaves the method, so no later
            // branch can also handle the same call.
            if (typeof(T) == typeof(OmegaSDKRuleDataFileSizeByFileNameTable))
            {
                OmegaSDKRuleDataFileSizeByFileNameTable saveData = data as OmegaSDKRuleDataFileSizeByFileNameTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Sixth branch, with the same sequence of key, header, checksum, add and save. A
            // change to that sequence has to be repeated in all 58 branches to keep the records
            // consistent.
            if (typeof(T) == typeof(OmegaSDKRuleDataFileSizeByTablespaceTable))
            {
                OmegaSDKRuleDataFileSizeByTablespaceTable saveData = data as OmegaSDKRuleDataFileSizeByTablespaceTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Seventh check. Temporary-tablespace types sit at positions 7, 9, 11 and 12, and each
            // is compared on its own rather than as a group.
            if (typeof(T) == typeof(OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable))
            {
                OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable saveData = data as OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Eighth branch. Adding this type costs seven failed typeof comparisons before the
            // match.
            if (typeof(T) == typeof(OmegaSDKRuleDataFileFreeSpaceTable))
            {
                OmegaSDKRuleDataFileFreeSpaceTable saveData = data as OmegaSDKRuleDataFileFreeSpaceTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Ninth check. Its name uses "TableSpace" and differs from the twelfth branch's
            // FreeSpacePCT type, and the two are distinct Type objects.
            if (typeof(T) == typeof(OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable))
            {
                OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable saveData = data as OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Tenth branch. The record goes into the same omegasdkrules set as every other type,
            // so how rows are told apart depends on that set's mapping, not on this method.
            if (typeof(T) == typeof(OmegaSDKRuleTablespaceExtentsPercentageTable))
            {
                OmegaSDKRuleTablespaceExtentsPercentageTable saveData = data as OmegaSDKRuleTablespaceExtentsPercentageTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Eleventh check. It is reached only after ten earlier conditions are false, which
            // also covers its longer-named temporary-tablespace relatives at positions 7 and 9.
            if (typeof(T) == typeof(OmegaSDKRuleTemporaryTablespaceTable))
            {
                OmegaSDKRuleTemporaryTablespaceTable saveData = data as OmegaSDKRuleTemporaryTablespaceTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Twelfth branch, for the temporary-tablespace free-space-percent type whose name
            // differs from branch 9 in both wording and casing.
            if (typeof(T) == typeof(OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable))
            {
                OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable saveData = data as OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Thirteenth check, the first of four undo-tablespace types in a row, at positions 13
            // to 16.
            if (typeof(T) == typeof(OmegaSDKRuleUndoTablespaceTable))
            {
                OmegaSDKRuleUndoTablespaceTable saveData = data as OmegaSDKRuleUndoTablespaceTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Fourteenth branch. A fresh uuid is assigned here just as in every other branch, so
            // no record reaches SaveChanges with a key supplied by the caller.
            if (typeof(T) == typeof(OmegaSDKRuleUndoTablespaceSizeByTablespaceTable))
            {
                OmegaSDKRuleUndoTablespaceSizeByTablespaceTable saveData = data as OmegaSDKRuleUndoTablespaceSizeByTablespaceTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Fifteenth check. It differs from the next branch only by the ByTablespace suffix,
            // and each type needs its own exact T.
            if (typeof(T) == typeof(OmegaSDKRuleUndoTablespaceFreePCTTable))
            {
                OmegaSDKRuleUndoTablespaceFreePCTTable saveData = data as OmegaSDKRuleUndoTablespaceFreePCTTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Sixteenth branch, the last of the undo-tablespace group. Sixteen comparisons in
            // total run before this record is saved.
            if (typeof(T) == typeof(OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable))
            {
                OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable saveData = data as OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Seventeenth check. Its checksum is calculated on the same object that is then added,
            // so the stored value belongs to this exact instance.
            if (typeof(T) == typeof(OmegaSDKRuleTablespaceOfflineTable))
            {
                OmegaSDKRuleTablespaceOfflineTable saveData = data as OmegaSDKRuleTablespaceOfflineTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Eighteenth branch. Header initialization again receives true together with
            // auditUser, the same first argument used throughout the method.
            if (typeof(T) == typeof(OmegaSDKRuleTableLogFileSizeTable))
            {
                OmegaSDKRuleTableLogFileSizeTable saveData = data as OmegaSDKRuleTableLogFileSizeTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Nineteenth check. A null auditUser from the default parameter reaches this branch's
            // header unchanged.
            if (typeof(T) == typeof(OmegaSDKRulePartitionTableFreeSpaceTable))
            {
                OmegaSDKRulePartitionTableFreeSpaceTable saveData = data as OmegaSDKRulePartitionTableFreeSpaceTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Twentieth branch. A call for this type passes nineteen unequal comparisons first,
            // then commits in a single SaveChanges.
            if (typeof(T) == typeof(OmegaSDKRuleOracleQueryTable))
            {
                OmegaSDKRuleOracleQueryTable saveData = data as OmegaSDKRuleOracleQueryTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Twenty-first check, the first of three CPU-usage rule types at positions 21 to 23.
            if (typeof(T) == typeof(OmegaSDKRuleParseCPUUsageTable))
            {
                OmegaSDKRuleParseCPUUsageTable saveData = data as OmegaSDKRuleParseCPUUsageTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Twenty-second branch. As in the first branch, a failure in SaveChanges leaves this
            // entity tracked as Added in the context.
            if (typeof(T) == typeof(OmegaSDKRuleExcessiveCPUUsageTable))
            {
                OmegaSDKRuleExcessiveCPUUsageTable saveData = data as OmegaSDKRuleExcessiveCPUUsageTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Twenty-third check, the last CPU-usage type. The next check only runs if T is none
            // of the three.
            if (typeof(T) == typeof(OmegaSDKRuleRecursiveCPUUsageTable))
            {
                OmegaSDKRuleRecursiveCPUUsageTable saveData = data as OmegaSDKRuleRecursiveCPUUsageTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Twenty-fourth branch. The method's int result here is whatever SaveChanges reports,
            // not a fixed 1.
            if (typeof(T) == typeof(OmegaSDKRuleMemoryUsageTable))
            {
                OmegaSDKRuleMemoryUsageTable saveData = data as OmegaSDKRuleMemoryUsageTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Twenty-fifth check, the first of two nowait-ratio types, with the redo variant
            // following at position 26.
            if (typeof(T) == typeof(OmegaSDKRuleBufferNowaitRatioTable))
            {
                OmegaSDKRuleBufferNowaitRatioTable saveData = data as OmegaSDKRuleBufferNowaitRatioTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Twenty-sixth branch. Reaching it means typeof(T) differed from all 25 types above.
            if (typeof(T) == typeof(OmegaSDKRuleRedoNowaitRatioTable))
            {
                OmegaSDKRuleRedoNowaitRatioTable saveData = data as OmegaSDKRuleRedoNowaitRatioTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Twenty-seventh check. It keeps the same order as the first branch: the uuid is set
            // before the header, and both before the checksum.
            if (typeof(T) == typeof(OmegaSDKRuleSoftParseRatioTable))
            {
                OmegaSDKRuleSoftParseRatioTable saveData = data as OmegaSDKRuleSoftParseRatioTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Twenty-eighth branch. Data passed as this exact type is cast without loss, because
            // the as cast only reinterprets the same reference.
            if (typeof(T) == typeof(OmegaSDKRulePhysicalReadsTable))
            {
                OmegaSDKRulePhysicalReadsTable saveData = data as OmegaSDKRulePhysicalReadsTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Twenty-ninth check. One database commit happens per call, so adding many records
            // this way means one SaveChanges per record.
            if (typeof(T) == typeof(OmegaSDKRuleBusyServerTable))
            {
                OmegaSDKRuleBusyServerTable saveData = data as OmegaSDKRuleBusyServerTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Thirtieth branch. Its position means thirty comparisons at most before control
            // enters this block.
            if (typeof(T) == typeof(OmegaSDKRuleAvailableProcessPercentageTable))
            {
                OmegaSDKRuleAvailableProcessPercentageTable saveData = data as OmegaSDKRuleAvailableProcessPercentageTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Thirty-first check, the first of two excessive-time types. The query-parse variant
            // follows at position 32.
            if (typeof(T) == typeof(OmegaSDKRuleExcessiveExecutionTimeTable))
            {
                OmegaSDKRuleExcessiveExecutionTimeTable saveData = data as OmegaSDKRuleExcessiveExecutionTimeTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Thirty-second branch. Only a T equal to this type enters it, never one merely
            // derived from it.
            if (typeof(T) == typeof(OmegaSDKRuleExcessiveQueryParseTimeTable))
            {
                OmegaSDKRuleExcessiveQueryParseTimeTable saveData = data as OmegaSDKRuleExcessiveQueryParseTimeTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Thirty-third check, the first of three cache-usage types at positions 33 to 35.
            if (typeof(T) == typeof(OmegaSDKRuleBufferCacheUsageTable))
            {
                OmegaSDKRuleBufferCacheUsageTable saveData = data as OmegaSDKRuleBufferCacheUsageTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Thirty-fourth branch. Its record shares the omegasdkrules set with the buffer and
            // dictionary cache types on either side.
            if (typeof(T) == typeof(OmegaSDKRuleLibraryCacheUsageTable))
            {
                OmegaSDKRuleLibraryCacheUsageTable saveData = data as OmegaSDKRuleLibraryCacheUsageTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Thirty-fifth check, the last cache-usage type, handled with the same five steps as
            // all the others.
            if (typeof(T) == typeof(OmegaSDKRuleDictionaryCacheUsageTable))
            {
                OmegaSDKRuleDictionaryCacheUsageTable saveData = data as OmegaSDKRuleDictionaryCacheUsageTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Thirty-sixth branch. Together with position 37, it covers the two session-related
            // rule types that sit next to each other.
            if (typeof(T) == typeof(OmegaSDKRuleLongSessionUsageTable))
            {
                OmegaSDKRuleLongSessionUsageTable saveData = data as OmegaSDKRuleLongSessionUsageTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Thirty-seventh check. The session-count type named in the method's example matches
            // here only when the caller's T is this type, not object.
            if (typeof(T) == typeof(OmegaSDKRuleSessionCountTable))
            {
                OmegaSDKRuleSessionCountTable saveData = data as OmegaSDKRuleSessionCountTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Thirty-eighth branch, the first of three system-global-area types at positions 38 to
            // 40.
            if (typeof(T) == typeof(OmegaSDKRuleSystemGlobalAreaDBBufferTable))
            {
                OmegaSDKRuleSystemGlobalAreaDBBufferTable saveData = data as OmegaSDKRuleSystemGlobalAreaDBBufferTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Thirty-ninth check. Its checksum, like every other, is calculated after the audit
            // header so that the header values are final.
            if (typeof(T) == typeof(OmegaSDKRuleSystemGlobalAreaRedoBufferTable))
            {
                OmegaSDKRuleSystemGlobalAreaRedoBufferTable saveData = data as OmegaSDKRuleSystemGlobalAreaRedoBufferTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Fortieth branch, the last of the system-global-area group.
            if (typeof(T) == typeof(OmegaSDKRuleSystemGlobalAreaVariableTable))
            {
                OmegaSDKRuleSystemGlobalAreaVariableTable saveData = data as OmegaSDKRuleSystemGlobalAreaVariableTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Forty-first check. Forty failed comparisons come before this one for a call that
            // targets it.
            if (typeof(T) == typeof(OmegaSDKRuleParallelProcessingTable))
            {
                OmegaSDKRuleParallelProcessingTable saveData = data as OmegaSDKRuleParallelProcessingTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Forty-second branch. The count in its type name plays no part in the logic here,
            // which treats the object like every other rule record.
            if (typeof(T) == typeof(OmegaSDKRuleBadFileCountTable))
            {
                OmegaSDKRuleBadFileCountTable saveData = data as OmegaSDKRuleBadFileCountTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Forty-third check. Data of this type that is null throws at the uuid assignment,
            // before anything is added to the context.
            if (typeof(T) == typeof(OmegaSDKRuleDatabaseModeTable))
            {
                OmegaSDKRuleDatabaseModeTable saveData = data as OmegaSDKRuleDatabaseModeTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Forty-fourth branch. It replaces the caller's uuid and initializes the header in the
            // same way as the forty-three branches above.
            if (typeof(T) == typeof(OmegaSDKRuleLogonTriggerStatusTable))
            {
                OmegaSDKRuleLogonTriggerStatusTable saveData = data as OmegaSDKRuleLogonTriggerStatusTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Forty-fifth check. At most one save happens per call, because each branch returns
            // right after SaveChanges.
            if (typeof(T) == typeof(OmegaSDKRuleObjectNameTable))
            {
                OmegaSDKRuleObjectNameTable saveData = data as OmegaSDKRuleObjectNameTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Forty-sixth branch, the first of two backup-related types, which sit at positions 46
            // and 48 with the owner-count type between them.
            if (typeof(T) == typeof(OmegaSDKRuleBackupCrashedTable))
            {
                OmegaSDKRuleBackupCrashedTable saveData = data as OmegaSDKRuleBackupCrashedTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Forty-seventh check. Its position between the two backup types has no effect, since
            // only exact equality is tested.
            if (typeof(T) == typeof(OmegaSDKRuleOwnerCountTable))
            {
                OmegaSDKRuleOwnerCountTable saveData = data as OmegaSDKRuleOwnerCountTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Forty-eighth branch, the second backup-related type.
            if (typeof(T) == typeof(OmegaSDKRuleBackupPendingTable))
            {
                OmegaSDKRuleBackupPendingTable saveData = data as OmegaSDKRuleBackupPendingTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Forty-ninth check. A SaveChanges failure here reaches the caller without being
            // caught, like every branch above.
            if (typeof(T) == typeof(OmegaSDKRuleTableCountTable))
            {
                OmegaSDKRuleTableCountTable saveData = data as OmegaSDKRuleTableCountTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Fiftieth branch. Fifty comparisons at most lead here, and eight more conditions
            // follow.
            if (typeof(T) == typeof(OmegaSDKRuleProcessCountTable))
            {
                OmegaSDKRuleProcessCountTable saveData = data as OmegaSDKRuleProcessCountTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Fifty-first check, the datafile-offline type that differs from branch 4 only by
            // casing and suffix.
            if (typeof(T) == typeof(OmegaSDKRuleDatafileOfflineTable))
            {
                OmegaSDKRuleDatafileOfflineTable saveData = data as OmegaSDKRuleDatafileOfflineTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Fifty-second branch. Its returned count includes any other changes that were pending
            // in the shared context.
            if (typeof(T) == typeof(OmegaSDKRuleSortToDiskRatioTable))
            {
                OmegaSDKRuleSortToDiskRatioTable saveData = data as OmegaSDKRuleSortToDiskRatioTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Fifty-third check. It applies the same audit-header initialization with true and the
            // caller's auditUser.
            if (typeof(T) == typeof(OmegaSDKRuleControlFileCountTable))
            {
                OmegaSDKRuleControlFileCountTable saveData = data as OmegaSDKRuleControlFileCountTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Fifty-fourth branch. Fifty-three earlier types have to be ruled out before this one
            // matches.
            if (typeof(T) == typeof(OmegaSDKRuleActivityTable))
            {
                OmegaSDKRuleActivityTable saveData = data as OmegaSDKRuleActivityTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Fifty-fifth check, the first of two blocked-session types. The longest-blocked
            // variant follows at position 56.
            if (typeof(T) == typeof(OmegaSDKRuleBlockedSessionTable))
            {
                OmegaSDKRuleBlockedSessionTable saveData = data as OmegaSDKRuleBlockedSessionTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Fifty-sixth branch. It is a distinct type from the one above, so the two names
            // cannot stand in for each other as T.
            if (typeof(T) == typeof(OmegaSDKRuleLongestBlockedSessionTable))
            {
                OmegaSDKRuleLongestBlockedSessionTable saveData = data as OmegaSDKRuleLongestBlockedSessionTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Fifty-seventh check, the second to last. Only the logon type below remains before
            // the throw.
            if (typeof(T) == typeof(OmegaSDKRuleSequenceTable))
            {
                OmegaSDKRuleSequenceTable saveData = data as OmegaSDKRuleSequenceTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            
            
            // Fifty-eighth and last branch. Adding this type runs 57 failed comparisons before the
            // match, the most of any type.
            if (typeof(T) == typeof(OmegaSDKRuleOracleLogonTable))
            {
                OmegaSDKRuleOracleLogonTable saveData = data as OmegaSDKRuleOracleLogonTable;
                saveData.uuid = System.Guid.NewGuid();
                saveData.record_header.Initialize(true, auditUser);
                saveData.record_header.md5_checksum = saveData.calculateCheckSum();
                context.omegasdkrules.Add(saveData);

                return context.SaveChanges();
            }
            

            // Reached when T equals none of the 58 types, which includes a base type or object
            // used as T. Nothing has been added to the context and no save has happened.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }
    }
}
