/*
 * Exports the stored rules as JSON, one file per rule type, into a caller-given folder.
 * ExportRules first makes sure the folder exists, then opens one database context for the whole
 * run. For each rule type in turn it filters the shared omegasdkrules set to that type, sorts by
 * name, loads the result into a list and writes it as indented JSON under a lower-cased file name.
 * The steps share only the context and the folder path, so each file depends on its own query
 * alone, and the order of the steps decides only which files are already on disk if a query or
 * write throws part-way.
 */
using DrareVel;
using RalriTor;
using GarroLia;
using TellaVo;
using PelvatraOmegaforOracleMarshal;
using SolraNix;
using WellaFen;
using WellaFen.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DrateVo
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Writes 57 JSON files, one per rule type queried below, each holding that type's rules
        /// sorted by name. Files that already exist under the same names are replaced, and files
        /// with other names in the folder are left alone. Rows of a type not queried here reach no
        /// file. Nothing is returned, and a failure surfaces only as the exception thrown by the
        /// failing database or file call.
        /// </summary>
        public void ExportRules(string folder)
        {
            // CreateDirectory also creates any missing parent directories, so a nested path such
            // as "exports\rules" works on a fresh disk. The Exists check only skips that call when
            // the folder is already there; CreateDirectory on an existing directory does not throw
            // either.
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            // One context serves all 57 queries and is disposed when the block ends, on success or
            // on an exception thrown by any step inside. What passing null to GetDbContext selects
            // is decided in that method and is not shown here.
            using (WellaFenContext dbContext = PelvatraOmegaforOracle_COPIA.GetDbContext(null))
            {
                // OfType keeps only entities that are of this type or derive from it, so if one
                // rule type here derived from another, its rows would land in both files. OrderBy
                // on name gives the same row order on each run over the same data, though rows
                // with equal names have no set order among themselves. ToList runs the query and
                // loads every matching row into memory before any JSON is built.
                List<OmegaSDKRuleServiceTable> service = dbContext.omegasdkrules.OfType<OmegaSDKRuleServiceTable>().OrderBy(a => a.name).ToList();
                // ToLower binds tighter than the plus sign, so only the literal is lowered and the
                // folder keeps its case: folder "Exports" gives "Exports\service.json".
                // ReferenceLoopHandling.Ignore makes the serializer skip a property that points
                // back to an object already being written further up, instead of throwing.
                // JToken.ToString uses indented formatting, and WriteAllText replaces any earlier
                // file with this content. An empty list is still written, as the text "[]".
                File.WriteAllText(folder + @"\service.json".ToLower(), JToken.FromObject(service, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // Same pattern as the block above, with the same new JsonSerializer built per
                // call; each block is independent and can be removed or reordered without
                // affecting the others.
                List<OmegaSDKRulePSTable> ps = dbContext.omegasdkrules.OfType<OmegaSDKRulePSTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\ps.json".ToLower(), JToken.FromObject(ps, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // The variable name keeps its mixed case only in code; the written name comes from
                // the literal, which ToLower turns into "datafile.json".
                List<OmegaSDKRuleDataFileTable> DataFile = dbContext.omegasdkrules.OfType<OmegaSDKRuleDataFileTable>().OrderBy(a => a.name).ToList();
                // Worked path: with folder "exports", the literal "\DataFile.json" lowers to
                // "\datafile.json" and the concatenation gives "exports\datafile.json". The
                // backslash is joined in by hand rather than through Path.Combine, so a folder
                // that already ends in a backslash yields two in a row.
                File.WriteAllText(folder + @"\DataFile.json".ToLower(), JToken.FromObject(DataFile, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // File names mirror the type names without the OmegaSDKRule prefix and Table
                // suffix, then lowered, so this one becomes "datafilesizebyfilename.json".
                List<OmegaSDKRuleDataFileSizeByFileNameTable> DataFileSizeByFileName = dbContext.omegasdkrules.OfType<OmegaSDKRuleDataFileSizeByFileNameTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\DataFileSizeByFileName.json".ToLower(), JToken.FromObject(DataFileSizeByFileName, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleDataFileSizeByTablespaceTable> DataFileSizeByTablespace = dbContext.omegasdkrules.OfType<OmegaSDKRuleDataFileSizeByTablespaceTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\DataFileSizeByTablespace.json".ToLower(), JToken.FromObject(DataFileSizeByTablespace, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // Each list is handed whole to JToken.FromObject, so peak memory for a step is the
                // loaded rows plus their JSON tree plus the output string. The list goes out of
                // use once its file is written, before the next query runs.
                List<OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable> TemporaryTablespaceSizeByTablespace = dbContext.omegasdkrules.OfType<OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\TemporaryTablespaceSizeByTablespace.json".ToLower(), JToken.FromObject(TemporaryTablespaceSizeByTablespace, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleDataFileFreeSpaceTable> DataFileFreeSpace = dbContext.omegasdkrules.OfType<OmegaSDKRuleDataFileFreeSpaceTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\DataFileFreeSpace.json".ToLower(), JToken.FromObject(DataFileFreeSpace, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // The literal spells "TableSpace" with a capital S while some neighbours use
                // "Tablespace"; after ToLower the file names no longer show that difference, only
                // the type names do.
                List<OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable> TemporaryTablespaceFreePCTByTableSpace = dbContext.omegasdkrules.OfType<OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\TemporaryTablespaceFreePCTByTableSpace.json".ToLower(), JToken.FromObject(TemporaryTablespaceFreePCTByTableSpace, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleTablespaceExtentsPercentageTable> TablespaceExtentsPercentage = dbContext.omegasdkrules.OfType<OmegaSDKRuleTablespaceExtentsPercentageTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\TablespaceExtentsPercentage.json".ToLower(), JToken.FromObject(TablespaceExtentsPercentage, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // If this query or write throws, the files written by the earlier blocks stay on
                // disk with new content while the later ones keep whatever they held before, so
                // the folder can mix exports from different runs.
                List<OmegaSDKRuleTemporaryTablespaceTable> TemporaryTablespace = dbContext.omegasdkrules.OfType<OmegaSDKRuleTemporaryTablespaceTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\TemporaryTablespace.json".ToLower(), JToken.FromObject(TemporaryTablespace, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable> TemporaryTablespaceFreeSpacePCT = dbContext.omegasdkrules.OfType<OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\TemporaryTablespaceFreeSpacePCT.json".ToLower(), JToken.FromObject(TemporaryTablespaceFreeSpacePCT, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // The undo-tablespace types follow in a run of four blocks; like every other
                // block, each queries its own type and shares no state with its neighbours beyond
                // the context.
                List<OmegaSDKRuleUndoTablespaceTable> UndoTablespace = dbContext.omegasdkrules.OfType<OmegaSDKRuleUndoTablespaceTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\UndoTablespace.json".ToLower(), JToken.FromObject(UndoTablespace, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleUndoTablespaceSizeByTablespaceTable> UndoTablespaceSizeByTablespace = dbContext.omegasdkrules.OfType<OmegaSDKRuleUndoTablespaceSizeByTablespaceTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\UndoTablespaceSizeByTablespace.json".ToLower(), JToken.FromObject(UndoTablespaceSizeByTablespace, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleUndoTablespaceFreePCTTable> UndoTablespaceFreePCT = dbContext.omegasdkrules.OfType<OmegaSDKRuleUndoTablespaceFreePCTTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\UndoTablespaceFreePCT.json".ToLower(), JToken.FromObject(UndoTablespaceFreePCT, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable> UndoTablespaceFreePCTByTablespace = dbContext.omegasdkrules.OfType<OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\UndoTablespaceFreePCTByTablespace.json".ToLower(), JToken.FromObject(UndoTablespaceFreePCTByTablespace, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // ReferenceLoopHandling.Ignore covers only a property that leads back to an object
                // on the current serialization path; objects reached along two separate paths are
                // written out in full each time.
                List<OmegaSDKRuleTablespaceOfflineTable> TablespaceOffline = dbContext.omegasdkrules.OfType<OmegaSDKRuleTablespaceOfflineTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\TablespaceOffline.json".ToLower(), JToken.FromObject(TablespaceOffline, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleTableLogFileSizeTable> TableLogFileSize = dbContext.omegasdkrules.OfType<OmegaSDKRuleTableLogFileSizeTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\TableLogFileSize.json".ToLower(), JToken.FromObject(TableLogFileSize, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRulePartitionTableFreeSpaceTable> PartitionTableFreeSpace = dbContext.omegasdkrules.OfType<OmegaSDKRulePartitionTableFreeSpaceTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\PartitionTableFreeSpace.json".ToLower(), JToken.FromObject(PartitionTableFreeSpace, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // Every step uses the same filter-by-type, sort-by-name and write-to-file pattern;
                // adding a rule type to the export means adding one more query and write pair with
                // its own literal file name, and nothing else in the method refers to the list.
                List<OmegaSDKRuleOracleQueryTable> OracleQuery = dbContext.omegasdkrules.OfType<OmegaSDKRuleOracleQueryTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\OracleQuery.json".ToLower(), JToken.FromObject(OracleQuery, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleParseCPUUsageTable> ParseCPUUsage = dbContext.omegasdkrules.OfType<OmegaSDKRuleParseCPUUsageTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\ParseCPUUsage.json".ToLower(), JToken.FromObject(ParseCPUUsage, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleExcessiveCPUUsageTable> ExcessiveCPUUsage = dbContext.omegasdkrules.OfType<OmegaSDKRuleExcessiveCPUUsageTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\ExcessiveCPUUsage.json".ToLower(), JToken.FromObject(ExcessiveCPUUsage, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleRecursiveCPUUsageTable> RecursiveCPUUsage = dbContext.omegasdkrules.OfType<OmegaSDKRuleRecursiveCPUUsageTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\RecursiveCPUUsage.json".ToLower(), JToken.FromObject(RecursiveCPUUsage, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleMemoryUsageTable> MemoryUsage = dbContext.omegasdkrules.OfType<OmegaSDKRuleMemoryUsageTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\MemoryUsage.json".ToLower(), JToken.FromObject(MemoryUsage, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // Rule rows are read through the one context opened above, so all blocks see the
                // data that context returns at the moment each query runs; changes saved elsewhere
                // between two blocks can show up in later files only.
                List<OmegaSDKRuleBufferNowaitRatioTable> BufferNowaitRatio = dbContext.omegasdkrules.OfType<OmegaSDKRuleBufferNowaitRatioTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\BufferNowaitRatio.json".ToLower(), JToken.FromObject(BufferNowaitRatio, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleRedoNowaitRatioTable> RedoNowaitRatio = dbContext.omegasdkrules.OfType<OmegaSDKRuleRedoNowaitRatioTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\RedoNowaitRatio.json".ToLower(), JToken.FromObject(RedoNowaitRatio, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleSoftParseRatioTable> SoftParseRatio = dbContext.omegasdkrules.OfType<OmegaSDKRuleSoftParseRatioTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SoftParseRatio.json".ToLower(), JToken.FromObject(SoftParseRatio, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRulePhysicalReadsTable> PhysicalReads = dbContext.omegasdkrules.OfType<OmegaSDKRulePhysicalReadsTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\PhysicalReads.json".ToLower(), JToken.FromObject(PhysicalReads, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleBusyServerTable> BusyServer = dbContext.omegasdkrules.OfType<OmegaSDKRuleBusyServerTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\BusyServer.json".ToLower(), JToken.FromObject(BusyServer, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleAvailableProcessPercentageTable> AvailableProcessPercentage = dbContext.omegasdkrules.OfType<OmegaSDKRuleAvailableProcessPercentageTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\AvailableProcessPercentage.json".ToLower(), JToken.FromObject(AvailableProcessPercentage, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // The sort key is the name property alone; two rules of this type with the same
                // name can come out in either order from run to run.
                List<OmegaSDKRuleExcessiveExecutionTimeTable> ExcessiveExecutionTime = dbContext.omegasdkrules.OfType<OmegaSDKRuleExcessiveExecutionTimeTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\ExcessiveExecutionTime.json".ToLower(), JToken.FromObject(ExcessiveExecutionTime, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleExcessiveQueryParseTimeTable> ExcessiveQueryParseTime = dbContext.omegasdkrules.OfType<OmegaSDKRuleExcessiveQueryParseTimeTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\ExcessiveQueryParseTime.json".ToLower(), JToken.FromObject(ExcessiveQueryParseTime, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleBufferCacheUsageTable> BufferCacheUsage = dbContext.omegasdkrules.OfType<OmegaSDKRuleBufferCacheUsageTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\BufferCacheUsage.json".ToLower(), JToken.FromObject(BufferCacheUsage, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleLibraryCacheUsageTable> LibraryCacheUsage = dbContext.omegasdkrules.OfType<OmegaSDKRuleLibraryCacheUsageTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\LibraryCacheUsage.json".ToLower(), JToken.FromObject(LibraryCacheUsage, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleDictionaryCacheUsageTable> DictionaryCacheUsage = dbContext.omegasdkrules.OfType<OmegaSDKRuleDictionaryCacheUsageTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\DictionaryCacheUsage.json".ToLower(), JToken.FromObject(DictionaryCacheUsage, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // As with the other blocks, WriteAllText creates the file if absent and truncates
                // it if present, so a rule type with no rows clears an earlier export down to
                // "[]".
                List<OmegaSDKRuleLongSessionUsageTable> LongSessionUsage = dbContext.omegasdkrules.OfType<OmegaSDKRuleLongSessionUsageTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\LongSessionUsage.json".ToLower(), JToken.FromObject(LongSessionUsage, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleSessionCountTable> SessionCount = dbContext.omegasdkrules.OfType<OmegaSDKRuleSessionCountTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SessionCount.json".ToLower(), JToken.FromObject(SessionCount, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleSystemGlobalAreaDBBufferTable> SystemGlobalAreaDBBuffer = dbContext.omegasdkrules.OfType<OmegaSDKRuleSystemGlobalAreaDBBufferTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SystemGlobalAreaDBBuffer.json".ToLower(), JToken.FromObject(SystemGlobalAreaDBBuffer, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleSystemGlobalAreaRedoBufferTable> SystemGlobalAreaRedoBuffer = dbContext.omegasdkrules.OfType<OmegaSDKRuleSystemGlobalAreaRedoBufferTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SystemGlobalAreaRedoBuffer.json".ToLower(), JToken.FromObject(SystemGlobalAreaRedoBuffer, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // The three SystemGlobalArea types are exported to three separate files, one each,
                // following the same lower-casing of the literal name.
                List<OmegaSDKRuleSystemGlobalAreaVariableTable> SystemGlobalAreaVariable = dbContext.omegasdkrules.OfType<OmegaSDKRuleSystemGlobalAreaVariableTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SystemGlobalAreaVariable.json".ToLower(), JToken.FromObject(SystemGlobalAreaVariable, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleParallelProcessingTable> ParallelProcessing = dbContext.omegasdkrules.OfType<OmegaSDKRuleParallelProcessingTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\ParallelProcessing.json".ToLower(), JToken.FromObject(ParallelProcessing, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleBadFileCountTable> BadFileCount = dbContext.omegasdkrules.OfType<OmegaSDKRuleBadFileCountTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\BadFileCount.json".ToLower(), JToken.FromObject(BadFileCount, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleDatabaseModeTable> DatabaseMode = dbContext.omegasdkrules.OfType<OmegaSDKRuleDatabaseModeTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\DatabaseMode.json".ToLower(), JToken.FromObject(DatabaseMode, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleLogonTriggerStatusTable> LogonTriggerStatus = dbContext.omegasdkrules.OfType<OmegaSDKRuleLogonTriggerStatusTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\LogonTriggerStatus.json".ToLower(), JToken.FromObject(LogonTriggerStatus, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // Each JsonSerializer is built fresh with only ReferenceLoopHandling set; all
                // other settings are the library defaults, so property names and values appear as
                // the serializer derives them from the rule types.
                List<OmegaSDKRuleObjectNameTable> ObjectName = dbContext.omegasdkrules.OfType<OmegaSDKRuleObjectNameTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\ObjectName.json".ToLower(), JToken.FromObject(ObjectName, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleBackupCrashedTable> BackupCrashed = dbContext.omegasdkrules.OfType<OmegaSDKRuleBackupCrashedTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\BackupCrashed.json".ToLower(), JToken.FromObject(BackupCrashed, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleOwnerCountTable> OwnerCount = dbContext.omegasdkrules.OfType<OmegaSDKRuleOwnerCountTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\OwnerCount.json".ToLower(), JToken.FromObject(OwnerCount, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleBackupPendingTable> BackupPending = dbContext.omegasdkrules.OfType<OmegaSDKRuleBackupPendingTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\BackupPending.json".ToLower(), JToken.FromObject(BackupPending, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // The remaining blocks keep the same shape; none of them reads a file written
                // earlier, so their content does not depend on the order in which they run.
                List<OmegaSDKRuleTableCountTable> TableCount = dbContext.omegasdkrules.OfType<OmegaSDKRuleTableCountTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\TableCount.json".ToLower(), JToken.FromObject(TableCount, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleProcessCountTable> ProcessCount = dbContext.omegasdkrules.OfType<OmegaSDKRuleProcessCountTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\ProcessCount.json".ToLower(), JToken.FromObject(ProcessCount, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleDatafileOfflineTable> DatafileOffline = dbContext.omegasdkrules.OfType<OmegaSDKRuleDatafileOfflineTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\DatafileOffline.json".ToLower(), JToken.FromObject(DatafileOffline, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleSortToDiskRatioTable> SortToDiskRatio = dbContext.omegasdkrules.OfType<OmegaSDKRuleSortToDiskRatioTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\SortToDiskRatio.json".ToLower(), JToken.FromObject(SortToDiskRatio, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleControlFileCountTable> ControlFileCount = dbContext.omegasdkrules.OfType<OmegaSDKRuleControlFileCountTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\ControlFileCount.json".ToLower(), JToken.FromObject(ControlFileCount, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // This step writes "activity.json"; the lowering applies to the literal only, so
                // the folder part of the path is passed through unchanged as in every other block.
                List<OmegaSDKRuleActivityTable> Activity = dbContext.omegasdkrules.OfType<OmegaSDKRuleActivityTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\Activity.json".ToLower(), JToken.FromObject(Activity, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleBlockedSessionTable> BlockedSession = dbContext.omegasdkrules.OfType<OmegaSDKRuleBlockedSessionTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\BlockedSession.json".ToLower(), JToken.FromObject(BlockedSession, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleLongestBlockedSessionTable> LongestBlockedSession = dbContext.omegasdkrules.OfType<OmegaSDKRuleLongestBlockedSessionTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\LongestBlockedSession.json".ToLower(), JToken.FromObject(LongestBlockedSession, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                List<OmegaSDKRuleSequenceTable> Sequence = dbContext.omegasdkrules.OfType<OmegaSDKRuleSequenceTable>().OrderBy(a => a.name).ToList();
                File.WriteAllText(folder + @"\Sequence.json".ToLower(), JToken.FromObject(Sequence, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());

                // Last of the 57 steps; once its file is written, the using block ends and the
                // context is disposed before the method returns.
                List<OmegaSDKRuleOracleLogonTable> OracleLogon = dbContext.omegasdkrules.OfType<OmegaSDKRuleOracleLogonTable>().OrderBy(a => a.name).ToList();
                // Reaching this write means all preceding files were written in this run, so a
                // present and fresh "oraclelogon.json" shows the export got through every block.
                File.WriteAllText(folder + @"\OracleLogon.json".ToLower(), JToken.FromObject(OracleLogon, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
            }

        }
    }
}
