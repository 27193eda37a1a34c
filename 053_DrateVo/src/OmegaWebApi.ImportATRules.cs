/*
 * Imports rule definitions read from an XML file into the Omega rule tables, using one database
 * context for the whole run. ImportATRules walks each rule row and filters it by the explicit,
 * implicit and exclusion lists. It then uses the row's RULE_TYPE to pick a concrete rule table
 * type, a target folder and a type-specific Fill method, either building a new entity or reusing
 * an existing rule of the same name and type. Each accepted rule is saved with its own SaveChanges
 * call unless simulating. Every outcome is tallied in an ImportBKUSummary, which is copied to
 * _host.bku when the method ends, whether the import succeeded or not.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using TellaVo;
using SolraNix;
using WellaFen.Models;
using PelvatraOmegaforOracleMarshal;

namespace DrateVo
{
  public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
  {
    #region "Import AT Rules"

    /// <summary>
    /// Returns true once every row has been handled, even if single rules failed. Returns false
    /// only when an exception escapes the per-rule handling, for example from opening the context,
    /// reading the XML, parsing RULE_TYPE or looking up a rule by name. bOverwrite lets existing
    /// rules be updated. bSimulate runs the whole conversion but this method then never calls
    /// SaveChanges. The name and uuid lists decide which rows are taken, as traced at the filter
    /// steps below.
    /// </summary>
    public bool ImportATRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> usedRuleNames, List<Guid> excludeUuids, List<string> explictObjects, List<string> implicitObjects, string suffix)
    {
      // Target folder ids for the converted rule types. Each switch case assigns one of them to
      // folderGuid, which is passed to FillRuleBaseInfo and recorded as Omega_folder_uuid in the
      // summary entry.
      var datafile = new Guid("684ee8e5-68b0-4bd6-859d-0689a8dec208");
      var datafileSizeByTablespace = new Guid("cba41562-b19e-499e-959a-06f3684660d7");
      var datafileSizeByFileName = new Guid("7c3477a0-98c9-457e-83c5-73d6b33ed29a");
      var dfFSPCTFolder = new Guid("7c3477a0-98c9-457e-83c5-73d6b33ed29a");
      var dfExtentSPCTFolder = new Guid("33acf902-75f4-4f4d-9bb8-7fa27e70996c");
      var tempTablespaceFolder = new Guid("0958f24e-5616-43c1-ad08-3e816e18c587");
      var tempTablespaceSizeByTablespaceFolder = new Guid("15d62db1-8a7e-4b94-b1c3-b1051a673743");
      var tempTablespaceFreeSpacePCTFolder = new Guid("16ec846c-f590-4e35-81c3-e6f10ca39595");
      var tempTablespaceFreePCTByTablespaceFolder = new Guid("2f8a2712-a16d-44e3-8d6c-e19e4334e140");
      var undoTablespaceFolder = new Guid("4607b713-e8af-4c82-91d2-aea20fcd5ddb");
      var undoTablespaceSizeByTablespaceFolder = new Guid("c5ef5f54-cb97-4412-a5bc-8e34f1f8f43e");
      var undoTablespaceFreePCTFolder = new Guid("2cac2db3-24a1-492d-95cc-9a353927762a");
      var undoTablespaceFreePCTByTablespaceFolder = new Guid("ef1c2480-f184-4ea1-bd5c-2472e8760772");
      var offlineTablespaceFolder = new Guid("ced47c11-2a82-46a7-a228-ebb242a494ae");
      var tableCountFolder = new Guid("cd9cad10-b37f-4f61-8437-a5ad52a27895");
      var tableLogFileSizeFolder = new Guid("5643bd8c-5c1e-4ec0-bc8d-fb3680df3fa3");
      var parseCpuUsageFolder = new Guid("1265c322-967e-42a7-a4b9-9f2c7e627c1d");
      var recursiveCpuUsageFolder = new Guid("dccec089-bd27-4ead-9e67-8a5fd3518c5d");
      var memoryUsageFolder = new Guid("13fffa45-accc-44f1-bb90-cbe15274fe86");
      var bufferNowaitRatioFolder = new Guid("c99c6c79-b7af-43f5-8db5-7dd89b45f81a");
      var redoNowaitRatioFolder = new Guid("51a4297c-3bee-433f-b674-ec3a564385c2");
      var softParseRatioFolder = new Guid("f91a5acb-ddf8-4acb-b658-a817e86cfa20");
      var physicalReadsFolder = new Guid("c140558b-e9e1-4822-a356-52ee2b8e755f");
      var busyServerFolder = new Guid("43a89cc2-3b5e-4330-8223-4e235e943c36");
      var availableProcessPercentageFolder = new Guid("19724e58-0a2c-4bef-a8e4-a67de3d7f712");
      var execessiveExecutionTimeFolder = new Guid("dcb57770-5a7e-43d3-bcd8-20d1b2e19c7f");
      var bufferCacheUsageFolder = new Guid("d299d2f4-4c7a-43da-b01c-78e53ee02899");
      var libraryCacheUsageFolder = new Guid("b10b783d-8592-4514-9bd7-1ff4d67d5143");
      var dictionaryCacheUsageFolder = new Guid("4fd3c165-1fdf-469d-8a48-aeff21079bd2");
      var longSessionUsageFolder = new Guid("5fe40380-49af-4ac1-854e-c7f75abba329");
      var sessionCountFolder = new Guid("30058edd-e598-44dc-b8af-7b7e5e2f462f");
      var systemGlobalAreaDatabaseBufferFolder = new Guid("93ac03e4-34a3-4bbc-a2f3-abb0b20c8643");
      var systemGlobalAreaRedoBufferFolder = new Guid("9d5b268a-a69f-4bb7-b5c0-4cd686be98cf");
      var systemGlobalAreaVariableFolder = new Guid("2fbffc60-589a-4ff2-8b39-6d676855537d");
      var excessiveCpuUsageFolder = new Guid("3ebed756-199c-4327-9b68-4bda0b0497b4");
      var parallelProcessingFolder = new Guid("f9c6e568-2bc4-4c7f-87ca-0820da999921");
      var badFileCountFolder = new Guid("49a13d02-e0b4-4632-b96b-1d84de0b8c6b");
      var databaseModeFolder = new Guid("37279517-6f85-487c-9c07-f106056fc46a");
      var logonTriggerStatusFolder = new Guid("5f55c090-1827-4d3b-a433-89c4ba2717c2");
      var objectNameFolder = new Guid("c418deed-ed5f-45de-a8c9-531717935311");
      var backupCrashedFolder = new Guid("10e7f208-0279-4734-9b22-977c7896cdb2");
      var ownerCountFolder = new Guid("ebaf9274-3fe4-4f23-a114-a98d8e96db94");
      var backupPendingFolder = new Guid("d6411d63-ae75-4a1d-af68-81fac3ca1538");
      var tableCountFolder2 = new Guid("e8222078-6f60-475d-9f60-769ad53a5919");
      var processCountFolder = new Guid("8b7a22e2-01cc-46fc-ae8d-11badba0afa3");
      var datafileOfflineFolder = new Guid("88af95a7-31be-4037-9e24-f34b674d6014");
      var sortToDiskRatioFolder = new Guid("64a6d04d-4ac9-4da1-a9d5-46834120d471");
      var controlFileCountFolder = new Guid("98255444-4f72-4175-9111-7084e049ad49");
      var blockedSessionFolder = new Guid("09dbef48-beaa-430d-9d82-18d30002ac39");
      var longestBlockedSessionFolder = new Guid("2098fc7a-a4e5-4d5d-a982-e9a56398f20c");
      var orcaleLogonFolder = new Guid("7fdb4c7f-1c4f-47de-b6c0-7790c0b23e25");
      var oracleQueryFolder = new Guid("798313e7-f7a4-4f90-b1f1-8b1e19bcbd17");
      var psFolder = new Guid("c11a2de5-504f-4386-81f9-f4640bfc2164");
      var serviceFolder = new Guid("bce5bcf0-7fc8-4b31-9c3c-372b85044708");
      // Stays false unless the loop and the using block finish without an escaping exception.
      var result = false;
      // Holds the counters, the name lists, the gso mapping and the definedRules map for the whole
      // run. It is copied to _host.bku in the finally block, so partial results survive an aborted
      // import.
      var bku = new ImportBKUSummary();
      try
      {
        // Marks the start of the run in the log before the context is opened.
        log.InfoFormat("Reading Pelvatra for Oracle Rules...");
        // Counts rows that reached conversion. It gets one for each row that throws inside the
        // switch and one for each row that goes on to the save step, whether that save succeeded,
        // failed or was simulated. Rows that leave earlier through continue are not counted.
        int nCount = 0;

        // One context serves every row, so entities loaded by GetRuleByName stay in it across
        // iterations. For this reason the failure paths call ResetContext before another row's
        // SaveChanges can run.
        using (var ctx = PelvatraOmegaforOracle_COPIA.GetDbContext())
        {
          // Seeds definedRules with every stored rule name, keyed by its upper-case form so that
          // lookups ignore case. If two stored names differ only in case, the later one in query
          // order overwrites the earlier entry. New rules are added to this map after each
          // successful conversion.
          ctx.omegasdkrules.Select(m => m.name).ToList().ForEach(m => { bku.definedRules[m.ToUpper()] = m; });

          // Rule types listed here are skipped as unsupported before any lookup. The array is
          // empty, so this check matches no type, and unsupported types are handled inside the
          // switch instead.
          var lsIgnoreRuleTypes = new Guid[0];

          // Lives for the whole loop and is passed by ref to every GetATFolderName call, so
          // whatever that method stores in it carries over from one rule to the next.
          var dictTopLevel = new Dictionary<Guid, string>();

          // get atrules
          var queryResult = RSCache.ReadXml(xmlPath, suffix, "NAME", bku.dictOld2NewRules);
          // Rows are handled one at a time. An exception thrown outside the two inner try blocks
          // ends the loop and the whole import.
          foreach (var rule in queryResult)
          {
            // The name is used both to find an existing rule and as the name of a new one.
            var name = rule.dictCol2Val["NAME"];
            // orgname keeps the name as read. It is used for the usedRuleNames test and as the
            // definedRules key.
            var orgname = name;
            // bExplicit is null when no explicit list is given. It is true when the name matches
            // an entry, ignoring case, and false when a list is given but has no match.
            bool? bExplicit = explictObjects?.Any(m => String.Compare(m, name, true) == 0);
            // A null implicit list counts as no match.
            bool bImplicit = implicitObjects?.Any(m => String.Compare(m, name, true) == 0) ?? false;
            // An implicit match forces the row to be taken even if the explicit list would reject
            // it. Such rows are later never allowed to overwrite an existing rule.
            if (bImplicit) bExplicit = true;
            // Example: explictObjects = ["CPU"] and implicitObjects = null. Row "cpu" gives true
            // and bypasses the uuid exclusion. Row "Disk" gives false and is counted as excluded
            // here. With both lists null, bExplicit is null and the row goes on to the exclusion
            // test.
            if (bExplicit == false)
            {
              ++bku.excluded;
              log.InfoFormat("IGNORED - {0}", name);
              continue;
            }
            // Only rows with no explicit decision reach the uuid exclusion.
            if (bExplicit != true)
            {
              // A row is excluded when its uuid is in excludeUuids and usedRuleNames is given but
              // does not hold the name, ignoring case. A null excludeUuids makes the IndexOf
              // result null, which compares false, so nothing is excluded. A null usedRuleNames
              // also excludes nothing. Example: uuid listed and usedRuleNames = ["A"]: name "b" is
              // excluded, name "a" is kept.
              if (excludeUuids?.IndexOf(rule.uuid) >= 0 && usedRuleNames != null && !usedRuleNames.Any(m => String.Compare(m, orgname, true) == 0))
              {
                ++bku.excluded;
                log.InfoFormat("EXCLUDED - {0}", name);
                continue;
              }
            }

            // Stays empty until a case picks the target folder. Every case that leaves the switch
            // through break sets it, and the summary entry records it.
            var folderGuid = Guid.Empty;
            // Parsed outside the per-rule try, so a RULE_TYPE that is not a GUID makes Guid.Parse
            // throw to the outer catch. That ends the import with result false.
            Guid ruleType = Guid.Parse(rule.dictCol2Val.GetStringValue("RULE_TYPE"));
            if (lsIgnoreRuleTypes.Any(m => m == ruleType))
            {
              ++bku.skipped;
              log.WarnFormat("SKIPPED - {0} (Migration Not Supported)", name);
              continue;
            }
            // Looks up a same-named rule through ctx. A hit is changed in place by the fill steps
            // below and written by the later SaveChanges, as Rename does with its result. This
            // call is outside the inner try, so it can also end the run if it throws.
            var atRule = ctx.GetRuleByName(name);
            // An existing rule is kept as it is unless bOverwrite is set. An implicitly selected
            // row never replaces an existing rule, even when bOverwrite is set.
            if (atRule != null && (bOverwrite == false || bImplicit))
            {
              ++bku.skipped;
              log.InfoFormat("SKIPPED - {0} (Existing)", name);
              continue;
            }
            // bNew decides whether a fresh entity is built and added to ctx, and whether the row
            // is counted as added or updated.
            bool bNew = (atRule == null);
            // Any exception from here to the end of the switch, including the Bad Definition
            // errors below, is counted as a failure for this row only, and the loop goes on.
            try
            {
              // Guid.ToString() yields the lower-case hyphenated form, which is the form of every
              // case label, so matching is exact on that text. Each converted type follows the
              // same steps: build or check the entity, set folderGuid, fill the shared fields,
              // then fill the type-specific ones.
              switch (ruleType.ToString())
              {
                case "79c235ef-93c5-4505-a0be-f1e41aa535d9": //datafile
                  // A new entity gets a fresh uuid, not the one from the XML. The source uuid is
                  // kept only in the summary as AT_object_uuid. The entity is not attached to ctx
                  // until after the switch.
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleDataFileTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = datafile;
                  }
                  else
                  {
                    // A same-named rule whose table type differs is left alone. Nothing has been
                    // written to it yet, so no context reset is needed. This path changes no bku
                    // counter and does not count toward nCount.
                    if (!(atRule is OmegaSDKRuleDataFileTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = datafile;
                  }
                  // Copies the shared rule fields and the folder into atRule. It runs before the
                  // type-specific fill, so a rejected fill below leaves these changes in atRule.
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  // Both branches above guarantee the type, so this as-cast does not yield null.
                  var data_file = atRule as OmegaSDKRuleDataFileTable;
                  // A false result means the row's condition is not converted into this table, and
                  // the row is dropped.
                  if (!FillDataFileRuleInfo(rule, ref data_file))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    // Resets ctx because FillRuleBaseInfo has already changed atRule. For an
                    // existing rule, those pending changes would otherwise be written by a later
                    // row's SaveChanges. The row is logged as skipped but bku.skipped and nCount
                    // are not changed.
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  // Leaving through break sends the row on to registration, the summary entry and
                  // the save step below.
                  break;
                // Same steps as the datafile case. An existing rule must already be an
                // OmegaSDKRuleDataFileSizeByTablespaceTable, and a false fill result resets ctx
                // before the row is dropped.
                case "e4d792c8-577f-4ec5-8620-ebf1d9a058ff": //datafile size by tablespace
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleDataFileSizeByTablespaceTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = datafileSizeByTablespace;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleDataFileSizeByTablespaceTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = datafileSizeByTablespace;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var datafile_size_by_tablespace = atRule as OmegaSDKRuleDataFileSizeByTablespaceTable;
                  if (!FillDataFile_Size_By_TablespaceRuleInfo(rule, ref datafile_size_by_tablespace))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Follows the datafile pattern for the by-file-name table.
                // FillDataFile_Size_By_FilenameRuleInfo may reject the condition, in which case
                // ctx is reset and the row is dropped.
                case "dc0eb087-1f38-4550-8292-2e9c6c9333a3": //datafile size by file name
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleDataFileSizeByFileNameTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = datafileSizeByFileName;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleDataFileSizeByFileNameTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = datafileSizeByFileName;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var datafile_size_by_filename = atRule as OmegaSDKRuleDataFileSizeByFileNameTable;
                  if (!FillDataFile_Size_By_FilenameRuleInfo(rule, ref datafile_size_by_filename))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // The free-space percentage type is stored in OmegaSDKRuleDataFileFreeSpaceTable.
                // An existing rule of any other table type is left untouched.
                case "d9417fa8-97dc-4c37-94d1-c62c33d23602": //datafile free space pct
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleDataFileFreeSpaceTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = dfFSPCTFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleDataFileFreeSpaceTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = dfFSPCTFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var datafile_freespacePCT = atRule as OmegaSDKRuleDataFileFreeSpaceTable;
                  if (!FillDataFileFreeSpacePCTRuleInfo(rule, ref datafile_freespacePCT))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // This type maps to OmegaSDKRuleTablespaceExtentsPercentageTable and is filled by
                // FillDataFileExtentsPCTRuleInfo. The fill may reject the row like the other
                // checked cases.
                case "1b85c9a5-479b-455f-b965-17a181f41b96": //datafile extent pct
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleTablespaceExtentsPercentageTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = dfExtentSPCTFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleTablespaceExtentsPercentageTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = dfExtentSPCTFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var tablespace_extentspctused = atRule as OmegaSDKRuleTablespaceExtentsPercentageTable;
                  if (!FillDataFileExtentsPCTRuleInfo(rule, ref tablespace_extentspctused))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleTemporaryTablespaceTable. A rejected condition goes
                // through the same reset-and-skip path as the datafile case.
                case "e2f16fff-9a56-43f6-a8e7-813a4bdf2768": //temporarytablespace
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleTemporaryTablespaceTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = tempTablespaceFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleTemporaryTablespaceTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = tempTablespaceFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var temptablespace = atRule as OmegaSDKRuleTemporaryTablespaceTable;
                  if (!FillTemporaryTablespaceRuleInfo(rule, ref temptablespace))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable, with the
                // usual type check for an existing rule and the checked fill.
                case "a2e14734-4602-405b-ac84-8b6981b8422d": //temporarytablespace size by tablespace
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = tempTablespaceSizeByTablespaceFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = tempTablespaceSizeByTablespaceFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var temptablespace_sizebytablespace = atRule as OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable;
                  if (!FillTemporaryTablespaceSizeByTablespaceRuleInfo(rule, ref temptablespace_sizebytablespace))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable. Rejection by
                // FillTemporaryTablespaceFreeSpacePCTRuleInfo resets ctx and drops the row.
                case "48ef9e23-12bc-4fa6-9990-488924a2f6be": //temporarytablespace free space PCT
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = tempTablespaceFreeSpacePCTFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = tempTablespaceFreeSpacePCTFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var temptablespace_freespacepct = atRule as OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable;
                  if (!FillTemporaryTablespaceFreeSpacePCTRuleInfo(rule, ref temptablespace_freespacepct))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable, with the
                // same checks as the other tablespace cases.
                case "aa530ad2-f439-4a31-bb08-6ee24530f1de": //temporarytablespacefreeSpacePCTByTablespace
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = tempTablespaceFreePCTByTablespaceFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = tempTablespaceFreePCTByTablespaceFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var temptablespace_freespacebytablespace = atRule as OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable;
                  if (!FillTemporaryTablespaceFreePCTByTableSpaceRuleInfo(rule, ref temptablespace_freespacebytablespace))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleUndoTablespaceTable. An existing rule must already be
                // that type, and the fill result decides whether the row continues.
                case "3836a277-da4c-4585-b121-6fd8c3bd1de3": //undotablespace
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleUndoTablespaceTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = undoTablespaceFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleUndoTablespaceTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = undoTablespaceFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var undotablespace = atRule as OmegaSDKRuleUndoTablespaceTable;
                  if (!FillUndoTablespaceRuleInfo(rule, ref undotablespace))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleUndoTablespaceSizeByTablespaceTable, with the same
                // build-or-check and checked fill as the datafile case.
                case "7916f4b3-7a1f-4081-9da9-b17feded72f8": //undotablespace size by tablespace
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleUndoTablespaceSizeByTablespaceTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = undoTablespaceSizeByTablespaceFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleUndoTablespaceSizeByTablespaceTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = undoTablespaceSizeByTablespaceFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var undotablespace_sizebytablespace = atRule as OmegaSDKRuleUndoTablespaceSizeByTablespaceTable;
                  if (!FillUndoTablespaceSizeByTablespaceRuleInfo(rule, ref undotablespace_sizebytablespace))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleUndoTablespaceFreePCTTable. A rejected condition
                // resets ctx and drops the row.
                case "f5bb74e5-e6fd-43d2-8897-9f0d1d72f8c7": //undotablespace free space pct
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleUndoTablespaceFreePCTTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = undoTablespaceFreePCTFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleUndoTablespaceFreePCTTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = undoTablespaceFreePCTFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var undotablespace_freepct = atRule as OmegaSDKRuleUndoTablespaceFreePCTTable;
                  if (!FillUndoTablespaceFreePCTRuleInfo(rule, ref undotablespace_freepct))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable, with the usual
                // type check and checked fill.
                case "f717bf19-dedf-40d0-8854-416c7dba5560": //undotablespace freespace pct by tablespace 
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = undoTablespaceFreePCTByTablespaceFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = undoTablespaceFreePCTByTablespaceFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var undotablespace_freepct_by_tablespace = atRule as OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable;
                  if (!FillUndoTablespaceFreePCTByTablespaceRuleInfo(rule, ref undotablespace_freepct_by_tablespace))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Unlike most cases, the fill result is not tested here. A row of this type is
                // never dropped for an invalid condition: once the type matches, it goes on to the
                // save step unless an exception is thrown.
                case "c8b28849-6d85-4225-8771-725964cb55fe": //offline tablespaces
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleTablespaceOfflineTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = offlineTablespaceFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleTablespaceOfflineTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = offlineTablespaceFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var offline_tablespace = atRule as OmegaSDKRuleTablespaceOfflineTable;
                  FillUndoTablespaceOfflineRuleInfo(rule, ref offline_tablespace);
                  break;
                // Converts into OmegaSDKRulePartitionTableFreeSpaceTable, with the checked fill
                // and reset-and-skip on rejection.
                case "25e50fb4-e44f-40cf-adad-2a66bfa66bd0": //partition table free space
                  if (bNew)
                  {
                    var ar = new OmegaSDKRulePartitionTableFreeSpaceTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = tableCountFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRulePartitionTableFreeSpaceTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = tableCountFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var partitiontable_freespace = atRule as OmegaSDKRulePartitionTableFreeSpaceTable;
                  if (!FillPartitionTableFreeSpaceRuleInfo(rule, ref partitiontable_freespace))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleTableLogFileSizeTable. FillTableLogFileSizeRuleInfo
                // may reject the row, which then resets ctx.
                case "a710612a-0563-43fb-8c42-703a65330678": //table Log File Size
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleTableLogFileSizeTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = tableLogFileSizeFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleTableLogFileSizeTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = tableLogFileSizeFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var tablecount = atRule as OmegaSDKRuleTableLogFileSizeTable;
                  if (!FillTableLogFileSizeRuleInfo(rule, ref tablecount))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleParseCPUUsageTable using the same build-or-check steps
                // and checked fill.
                case "c84b0b6b-7452-4206-b03f-5ef90b7e5ad2": //ParseCpu Usage
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleParseCPUUsageTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = parseCpuUsageFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleParseCPUUsageTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = parseCpuUsageFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var ParseCpuUsage = atRule as OmegaSDKRuleParseCPUUsageTable;
                  if (!FillParseCPUUsageRuleInfo(rule, ref ParseCpuUsage))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleRecursiveCPUUsageTable. An existing rule of any other
                // type is skipped without changes.
                case "6460a9d5-8d21-4158-9828-8f57305db755": //Recursive Cpu Usage
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleRecursiveCPUUsageTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = recursiveCpuUsageFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleRecursiveCPUUsageTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = recursiveCpuUsageFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var RecursiveCpuUsage = atRule as OmegaSDKRuleRecursiveCPUUsageTable;
                  if (!FillRecursiveCPUUsageRuleInfo(rule, ref RecursiveCpuUsage))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleMemoryUsageTable. A false result from
                // FillMemoryUsageRuleInfo resets ctx and drops the row.
                case "5dff8848-53b9-4505-b434-7cfa465ff620": //Memory Usage
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleMemoryUsageTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = memoryUsageFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleMemoryUsageTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = memoryUsageFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var MemoryUsage = atRule as OmegaSDKRuleMemoryUsageTable;
                  if (!FillMemoryUsageRuleInfo(rule, ref MemoryUsage))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleBufferNowaitRatioTable, with the usual type check and
                // checked fill.
                case "b8ea7997-00ef-4c11-be14-ac7e399b44dd": //BufferNowaitRatio
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleBufferNowaitRatioTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = bufferNowaitRatioFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleBufferNowaitRatioTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = bufferNowaitRatioFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var BufferNowaitRatio = atRule as OmegaSDKRuleBufferNowaitRatioTable;
                  if (!FillBufferNowaitRatioRuleInfo(rule, ref BufferNowaitRatio))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleRedoNowaitRatioTable, with the same steps as the
                // buffer ratio case above.
                case "2a8e063d-37f0-4af4-b7eb-1a6206e7469c": //RedoNowaitRatio
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleRedoNowaitRatioTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = redoNowaitRatioFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleRedoNowaitRatioTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = redoNowaitRatioFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var RedoNowaitRatio = atRule as OmegaSDKRuleRedoNowaitRatioTable;
                  if (!FillRedoNowaitRatioRuleInfo(rule, ref RedoNowaitRatio))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleSoftParseRatioTable. Rejection by its fill goes
                // through the reset-and-skip path.
                case "086d4adf-0d89-4868-9a06-5ca803ab3d04": //SoftParseRatio
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleSoftParseRatioTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = softParseRatioFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleSoftParseRatioTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = softParseRatioFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var SoftParseRatio = atRule as OmegaSDKRuleSoftParseRatioTable;
                  if (!FillSoftParseRatioRuleInfo(rule, ref SoftParseRatio))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRulePhysicalReadsTable, with the usual type check and
                // checked fill.
                case "a9ffbbe2-62b7-442e-b19c-006779b41c3f": //PhysicalReads
                  if (bNew)
                  {
                    var ar = new OmegaSDKRulePhysicalReadsTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = physicalReadsFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRulePhysicalReadsTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = physicalReadsFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var PhysicalReads = atRule as OmegaSDKRulePhysicalReadsTable;
                  if (!FillPhysicalReadsRuleInfo(rule, ref PhysicalReads))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleBusyServerTable. An existing rule must already be that
                // type.
                case "cb0d58fc-7135-4a9c-af21-097cf57881ca": //BusyServer
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleBusyServerTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = busyServerFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleBusyServerTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = busyServerFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var BusyServer = atRule as OmegaSDKRuleBusyServerTable;
                  if (!FillBusyServerRuleInfo(rule, ref BusyServer))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleAvailableProcessPercentageTable. A false fill result
                // resets ctx and drops the row.
                case "e64f1718-e860-4d5e-8ec7-a88c5761b016": //AvailableProcessPercentage
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleAvailableProcessPercentageTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = availableProcessPercentageFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleAvailableProcessPercentageTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = availableProcessPercentageFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var AvailableProcessPercentage = atRule as OmegaSDKRuleAvailableProcessPercentageTable;
                  if (!FillAvailableProcessPercentageRuleInfo(rule, ref AvailableProcessPercentage))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleExcessiveExecutionTimeTable, with the same
                // build-or-check and checked fill.
                case "acca336a-33e6-4c68-ac5e-1a3f4265f73f": //ExcessiveExecutionTime
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleExcessiveExecutionTimeTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = execessiveExecutionTimeFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleExcessiveExecutionTimeTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = execessiveExecutionTimeFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var ExcessiveExecutionTime = atRule as OmegaSDKRuleExcessiveExecutionTimeTable;
                  if (!FillExcessiveExecutionTimeRuleInfo(rule, ref ExcessiveExecutionTime))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleBufferCacheUsageTable. Rejection resets ctx before the
                // row is dropped.
                case "c579d5cd-cfe3-4a5a-91d2-432d87fbc542": //BufferCacheUsage
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleBufferCacheUsageTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = bufferCacheUsageFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleBufferCacheUsageTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = bufferCacheUsageFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var BufferCacheUsage = atRule as OmegaSDKRuleBufferCacheUsageTable;
                  if (!FillBufferCacheUsageRuleInfo(rule, ref BufferCacheUsage))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleLibraryCacheUsageTable, with the usual type check and
                // checked fill.
                case "e380d130-63dd-46b4-a82c-1fd59a128c3a": //LibraryCacheUsage
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleLibraryCacheUsageTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = libraryCacheUsageFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleLibraryCacheUsageTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = libraryCacheUsageFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var LibraryCacheUsage = atRule as OmegaSDKRuleLibraryCacheUsageTable;
                  if (!FillLibraryCacheUsageRuleInfo(rule, ref LibraryCacheUsage))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleDictionaryCacheUsageTable, with the same steps as the
                // other cache usage cases.
                case "3df22eaa-96bb-4140-a1a8-f929d3332a7a": //DictionaryCacheUsage
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleDictionaryCacheUsageTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = dictionaryCacheUsageFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleDictionaryCacheUsageTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = dictionaryCacheUsageFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var DictionaryCacheUsage = atRule as OmegaSDKRuleDictionaryCacheUsageTable;
                  if (!FillDictionaryCacheUsageRuleInfo(rule, ref DictionaryCacheUsage))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleLongSessionUsageTable. A false fill result resets ctx
                // and drops the row.
                case "70110028-5fdd-4203-aab9-9c2076ec0e45": //LongSessionUsage
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleLongSessionUsageTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = longSessionUsageFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleLongSessionUsageTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = longSessionUsageFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var LongSessionUsage = atRule as OmegaSDKRuleLongSessionUsageTable;
                  if (!FillLongSessionUsageRuleInfo(rule, ref LongSessionUsage))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleSessionCountTable, with the usual type check and
                // checked fill.
                case "f502cf0a-9882-40f2-8f13-0a4314dad071": //SessionCount
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleSessionCountTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = sessionCountFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleSessionCountTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = sessionCountFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var SessionCount = atRule as OmegaSDKRuleSessionCountTable;
                  if (!FillSessionCountRuleInfo(rule, ref SessionCount))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleSystemGlobalAreaDBBufferTable. An existing rule of
                // another type is skipped unchanged.
                case "36075bca-c2c7-41d2-91ac-24b3900b6e8b": //SystemGlobalAreaDBBuffer
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleSystemGlobalAreaDBBufferTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = systemGlobalAreaDatabaseBufferFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleSystemGlobalAreaDBBufferTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = systemGlobalAreaDatabaseBufferFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var SystemGlobalAreaDBBuffer = atRule as OmegaSDKRuleSystemGlobalAreaDBBufferTable;
                  if (!FillSystemGlobalAreaDBBufferRuleInfo(rule, ref SystemGlobalAreaDBBuffer))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleSystemGlobalAreaRedoBufferTable, with the checked fill
                // and reset-and-skip on rejection.
                case "ee5185cf-0103-4129-9ffd-c5339a619e8c": //SystemGlobalAreaRedoBuffer
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleSystemGlobalAreaRedoBufferTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = systemGlobalAreaRedoBufferFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleSystemGlobalAreaRedoBufferTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = systemGlobalAreaRedoBufferFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var SystemGlobalAreaRedoBuffer = atRule as OmegaSDKRuleSystemGlobalAreaRedoBufferTable;
                  if (!FillSystemGlobalAreaRedoBufferRuleInfo(rule, ref SystemGlobalAreaRedoBuffer))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleSystemGlobalAreaVariableTable, with the same steps as
                // the other global area cases.
                case "0751578a-0767-412f-a89d-eeb956fec808": //SystemGlobalAreaVariable
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleSystemGlobalAreaVariableTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = systemGlobalAreaVariableFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleSystemGlobalAreaVariableTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = systemGlobalAreaVariableFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var SystemGlobalAreaVariable = atRule as OmegaSDKRuleSystemGlobalAreaVariableTable;
                  if (!FillSystemGlobalAreaVariableRuleInfo(rule, ref SystemGlobalAreaVariable))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleExcessiveCPUUsageTable. A false result from its fill
                // resets ctx and drops the row.
                case "78aadc24-791a-4b71-ae48-3b1c4d580064": //ExcessiveCPUUsage
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleExcessiveCPUUsageTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = excessiveCpuUsageFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleExcessiveCPUUsageTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = excessiveCpuUsageFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var ExcessiveCPUUsage = atRule as OmegaSDKRuleExcessiveCPUUsageTable;
                  if (!FillExcessiveCPUUsageRuleInfo(rule, ref ExcessiveCPUUsage))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // The fill result is not tested for this type. After the type check and the shared
                // fields, the row always goes on to the save step unless something throws.
                case "7e229694-4b1f-4fad-8f8e-fcd794fd2708": //ParallelProcessing
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleParallelProcessingTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = parallelProcessingFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleParallelProcessingTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = parallelProcessingFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var ParallelProcessing = atRule as OmegaSDKRuleParallelProcessingTable;
                  FillParallelProcessingRuleInfo(rule, ref ParallelProcessing);
                  break;
                // Like the parallel processing case, this fill is not tested, so no row of this
                // type is dropped for its condition.
                case "87ea4572-5d1b-4e8e-bbb8-26e9a2e7be2a": //BadFileCount
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleBadFileCountTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = badFileCountFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleBadFileCountTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = badFileCountFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var BadFileCount = atRule as OmegaSDKRuleBadFileCountTable;
                  FillBadFileCountRuleInfo(rule, ref BadFileCount);
                  break;
                // Untested fill again: a matching row is always carried to the save step.
                case "8db3f824-0028-4a78-80a1-23564c5bc214": //DatabaseMode
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleDatabaseModeTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = databaseModeFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleDatabaseModeTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = databaseModeFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var DatabaseMode = atRule as OmegaSDKRuleDatabaseModeTable;
                  FillDatabaseModeRuleInfo(rule, ref DatabaseMode);
                  break;
                // The fill result is ignored here as well, so only an exception or a type mismatch
                // stops the row.
                case "b88b722e-c06d-44e6-9b41-4420d3f3a118": //LogonTriggerStatus
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleLogonTriggerStatusTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = logonTriggerStatusFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleLogonTriggerStatusTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = logonTriggerStatusFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var LogonTriggerStatus = atRule as OmegaSDKRuleLogonTriggerStatusTable;
                  FillLogonTriggerStatusRuleInfo(rule, ref LogonTriggerStatus);
                  break;
                // Untested fill: the row continues to the save step after the fill.
                case "94cf9e7c-360d-46ba-8fa5-e826f1328d86": //ObjectName
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleObjectNameTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = objectNameFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleObjectNameTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = objectNameFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var ObjectName = atRule as OmegaSDKRuleObjectNameTable;
                  FillObjectNameRuleInfo(rule, ref ObjectName);
                  break;
                // Untested fill, as in the neighbouring cases.
                case "7a8de791-1c05-4c68-897c-d2b720ef6e42": //BackupCrashed
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleBackupCrashedTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = backupCrashedFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleBackupCrashedTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = backupCrashedFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var BackupCrashed = atRule as OmegaSDKRuleBackupCrashedTable;
                  FillBackupCrashedRuleInfo(rule, ref BackupCrashed);
                  break;
                // This type tests its fill result again. A false result from
                // FillOwnerCountRuleInfo resets ctx and drops the row.
                case "129baf49-441d-4730-af60-6437d0e7c958": //OwnerCount
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleOwnerCountTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = ownerCountFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleOwnerCountTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = ownerCountFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var OwnerCount = atRule as OmegaSDKRuleOwnerCountTable;
                  if (!FillOwnerCountRuleInfo(rule, ref OwnerCount))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleBackupPendingTable, with the checked fill and
                // reset-and-skip on rejection.
                case "6ea09362-d7e5-4a5c-805f-5a3a73e014e4": //BackupPending
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleBackupPendingTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = backupPendingFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleBackupPendingTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = backupPendingFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var BackupPending = atRule as OmegaSDKRuleBackupPendingTable;
                  if (!FillBackupPendingRuleInfo(rule, ref BackupPending))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleTableCountTable. Its folder variable is distinct from
                // the one used by the partition table case.
                case "4cc5a765-80dd-4964-8af0-62273e21f126": //TableCount
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleTableCountTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = tableCountFolder2;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleTableCountTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = tableCountFolder2;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var TableCount = atRule as OmegaSDKRuleTableCountTable;
                  if (!FillTableCountRuleInfo(rule, ref TableCount))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Converts into OmegaSDKRuleProcessCountTable, with the usual type check and
                // checked fill.
                case "ad50d576-d6df-45de-81fb-cf6c90165a3d": //ProcessCount
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleProcessCountTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = processCountFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleProcessCountTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = processCountFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var ProcessCount = atRule as OmegaSDKRuleProcessCountTable;
                  if (!FillProcessCountRuleInfo(rule, ref ProcessCount))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // The fill result is not tested, so a matching row always reaches the save step
                // unless something throws.
                case "2d21ff80-0c79-4363-92b5-cc1aed271fdb": //DatafileOffline
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleDatafileOfflineTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = datafileOfflineFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleDatafileOfflineTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = datafileOfflineFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var datafileOffline = atRule as OmegaSDKRuleDatafileOfflineTable;
                  FillDatafileOfflineRuleInfo(rule, ref datafileOffline);
                  break;
                // Converts into OmegaSDKRuleSortToDiskRatioTable. A false fill result resets ctx
                // and drops the row.
                case "248ba679-b918-40b3-9a2b-554e0e34e7fb": //SortToDiskRatio
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleSortToDiskRatioTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = sortToDiskRatioFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleSortToDiskRatioTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = sortToDiskRatioFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var SortToDiskRatio = atRule as OmegaSDKRuleSortToDiskRatioTable;
                  if (!FillSortToDiskRatioRuleInfo(rule, ref SortToDiskRatio))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;
                // Untested fill: a matching row always continues to the save step.
                case "b09f8626-a181-4962-817a-545fe3bcba5a": //ControlFileCount
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleControlFileCountTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = controlFileCountFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleControlFileCountTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = controlFileCountFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var ControlFileCount = atRule as OmegaSDKRuleControlFileCountTable;
                  FillControlFileCountRuleInfo(rule, ref ControlFileCount);
                  break;
                // Untested fill, like the control file case.
                case "af9b0981-70da-483d-977e-39043c78a68b": //BlockedSession
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleBlockedSessionTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = blockedSessionFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleBlockedSessionTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = blockedSessionFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var blockedSession = atRule as OmegaSDKRuleBlockedSessionTable;
                  FillBlockedSessionRuleInfo(rule, ref blockedSession);
                  break;
                // Converts into OmegaSDKRuleLongestBlockedSessionTable. Unlike the blocked session
                // case above, this fill result is tested.
                case "33559332-d04c-4253-a291-5489cbf289ec": //longestBlockedSession
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleLongestBlockedSessionTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = longestBlockedSessionFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleLongestBlockedSessionTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = longestBlockedSessionFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var longestBlockedSession = atRule as OmegaSDKRuleLongestBlockedSessionTable;
                  if (!FillLongestBlockedSessionRuleInfo(rule, ref longestBlockedSession))
                  {
                    log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", name);
                    RalriTor.Helper.Utilities.ResetContext(ctx);
                    continue;
                  }
                  break;

                // Only the shared fields are filled for this type. No type-specific step can
                // reject the row after the type check.
                case "e5f3e1c3-c7f7-436a-99c8-74f7456d20bc": //OracleDB Logon
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleOracleLogonTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = orcaleLogonFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleOracleLogonTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = orcaleLogonFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  break;
                // The type-specific fill runs but its result is not tested.
                case "8b538e5b-9450-4605-a4ac-29666e9d909e": //OracleDB Query
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleOracleQueryTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = oracleQueryFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleOracleQueryTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = oracleQueryFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  var oracleQuery = atRule as OmegaSDKRuleOracleQueryTable;
                  FillOracleQueryRuleInfo(rule, ref oracleQuery);
                  break;
                // ImportATEx.ImportService also receives ctx. A false result is turned into a
                // MyUserException, which the inner catch counts as a failure and follows with a
                // context reset, instead of a silent skip.
                case "b69ca1e3-af4d-468c-a2af-0b4ee64c4323": //OracleDB Service
                  if (bNew)
                  {
                    var ar = new OmegaSDKRuleServiceTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = serviceFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRuleServiceTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = serviceFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  if (!ImportATEx.ImportService(rule, atRule, ctx))
                  {
                    throw new MyUserException("Bad Definition");
                  }
                  break;
                // Same handling as the service case through ImportATEx.ImportPS: a false result
                // becomes a thrown Bad Definition counted as failed.
                case "9555e9d5-8deb-480a-80c1-fb44b9bc10b3": //OracleDB Process
                  if (bNew)
                  {
                    var ar = new OmegaSDKRulePSTable();
                    ar.uuid = System.Guid.NewGuid();
                    ar.name = name;
                    atRule = ar;
                    folderGuid = psFolder;
                  }
                  else
                  {
                    if (!(atRule is OmegaSDKRulePSTable))
                    {
                      log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", name);
                      continue;
                    }
                    folderGuid = psFolder;
                  }
                  rule.FillRuleBaseInfo(atRule, folderGuid);
                  if (!ImportATEx.ImportPS(rule, atRule, ctx))
                  {
                    throw new MyUserException("Bad Definition");
                  }
                  break;
                // These types are reported as unsupported. atRule has not been touched, so no
                // context reset is needed, and only bku.skipped changes.
                case "fc81ccf8-b149-462b-86e1-33c2241c6b56":   //Alert Log to Windows
                case "2285291d-2cb4-45a0-9343-b86b3d97a833":   //NT Disk Space
                case "3c7d0c2b-2400-4ad5-9a57-cf28cc3ab17f":   //NT File Verification
                case "89991b80-32b3-4eef-b6fb-04e607a4475d":   //NT Process
                case "29c297a7-26df-4219-a7bb-5bd7a0a848c3":   //NT Ping
                case "b6ff55fd-d2a9-4f71-9db3-ef96a2e1b671":   //NT Event Log
                case "d42bc2e5-02a1-4267-afd2-5a98d1a829ef":   //NT Directory Count
                case "421e0b4e-ed71-41c9-b801-eb6b47ce5f08":   //NT Service Monitor
                  ++bku.skipped;
                  log.WarnFormat("SKIPPED - {0} (Migration Not Supported)", name);
                  continue;
                // Rows of this type are not converted. Only the name is collected in bku.eventlog,
                // with no log line and no counter change.
                case "a848a0e9-cd0a-4ce9-9b8f-cf42e112b2e9":
                  bku.eventlog.Add(name);
                  continue;
                // Rows of this type are not converted. Only the name is added to bku.sla.
                case "61b982d8-6049-4f6f-a983-0855d911597a":
                  bku.sla.Add(name);
                  continue;
                // Rows of this type are not converted. Only the name is added to bku.down.
                case "359f6592-9566-4a47-86cc-6fb2c344587f":
                  bku.down.Add(name);
                  continue;
                // An unknown type is logged as an error and dropped without any bku counter
                // change. A same-named existing rule is left as it was.
                default:
                  log.ErrorFormat("Unknown Pelvatra for Oracle Rule Type ({0})", ruleType);
                  continue;
              }
            }
            catch (Exception ex)
            {
              // This path ends the iteration before the ++nCount at the bottom, so nCount is
              // raised here to keep failed conversions in the total.
              ++bku.failed;
              ++nCount;
              log.ErrorFormat(" *** FAILED *** - {0} ({1})", name, ex.ExceptionSimpleToString());
              // The failing step may have left atRule or other entries in ctx half-changed, so the
              // context is reset before the next row's SaveChanges.
              RalriTor.Helper.Utilities.ResetContext(ctx);
              continue;
            }

            // Only new entities need attaching. An existing rule came from ctx and its changes are
            // already pending.
            if (bNew)
            {
              // Keeps definedRules in step with rules created in this run, simulated ones
              // included.
              bku.definedRules[orgname.ToUpper()] = name;
              // Attaching happens only now, after every rejection path, so a new entity dropped by
              // a fill check was never added to ctx by this method.
              ctx.omegasdkrules.Add(atRule);
            }

            // Resolves the source top-level folder for this rule type, using the dictionary shared
            // across rows.
            var atTopFolder = GetATFolderName(ruleType, ref dictTopLevel);
            // The summary entry links the source rule and folders to the new uuid and target
            // folder. It is added before the save is tried, so it is present in simulation and
            // even when the save below fails.
            bku.gso.Add(new ImportBKUGSO()
            {
              name = name,
              AT_object_uuid = rule.uuid,
              AT_object_folderPath = atRule.folderPath,
              AT_top_folderPath = atTopFolder,
              Omega_object_uuid = atRule.uuid,
              Omega_folder_uuid = folderGuid,
            });

            // Save errors are handled per row, so one failing save does not stop the import.
            try
            {
              // In simulation, rows are counted and logged as added or updated, but this method
              // calls no SaveChanges. Nothing it added or changed is written before ctx is
              // disposed at the end of the using block.
              if (bSimulate)
              {
                if (bNew)
                {
                  ++bku.added;
                  log.InfoFormat("(Simulation) ADDED - {0}", name);
                }
                else
                {
                  ++bku.updated;
                  log.InfoFormat("(Simulation) UPDATED - {0}", name);
                }
              }
              else
              {
                // Sets the header for a new or an updated record before the checksum is computed.
                atRule.record_header.Initialize(bNew);
                // Computed last, after the shared fields, the type-specific fields and the header
                // have all been set.
                atRule.record_header.md5_checksum = atRule.calculateCheckSum();
                // Each row is saved by its own call, so rows saved earlier stay in the database if
                // this one fails.
                ctx.SaveChanges();
                if (bNew) { ++bku.added; log.InfoFormat("ADDED - {0}", name); } else { ++bku.updated; log.InfoFormat("UPDATED - {0}", name); }
              }
            }
            catch (Exception ex)
            {
              // The entity that failed to save is still pending in ctx and would take part in
              // every later SaveChanges, so the context is reset here.
              ++bku.failed;
              log.ErrorFormat(" *** FAILED *** - {0} ({1})", name, ex.ExceptionSimpleToString());
              RalriTor.Helper.Utilities.ResetContext(ctx);
            }
            // Counted whether the save succeeded, failed or was simulated.
            ++nCount;
          }
        }

        if (nCount >= 0)
        {
          // Picks the wording by count: none, one, or more. The last uses {0:n0}, so a count of
          // 1234 is written with group separators, as 1,234 under an English culture.
          if (nCount == 0)
          {
            log.Info("No records are imported");
          }
          else if (nCount == 1)
          {
            log.Info("One record are imported");
          }
          else
          {
            log.InfoFormat("Total of {0:n0} records are imported", nCount);
          }
        }

        // Reached only when the loop finished and the using block disposed ctx without an escaping
        // exception.
        result = true;
      }
      catch (Exception ex)
      {
        // Aborts the whole import. result stays false and rows saved before the failure are not
        // undone.
        log.ErrorFormat("*** FAILED *** Importing Pelvatra for Oracle Rules ({0})", ex.ExceptionSimpleToString());
      }
      finally
      {
        // Runs on success and on failure alike. It stores a new ImportBKUSummary built from bku,
        // so the host sees the counts up to the point where the run stopped.
        _host.bku = new ImportBKUSummary(bku);
      }
      // True only when the run reached the end of the try block.
      return result;
    }

    #endregion

  }
}
