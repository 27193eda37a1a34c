/*
 * Imports monitoring rules from an XML export into the Omega SDK rule tables of the SQL Server
 * data context, one record at a time. ImportATRules walks each record returned by RSCache.ReadXml
 * and filters it against the explicit, implicit, excluded-uuid and used-name lists. It then picks
 * a conversion from the lowercase rule-type GUID: a copy of a bundled sample rule, a
 * performance-counter rule whose category comes from ATPerfRuleCategories, or a typed rule built
 * through PrepareImportedATRule and a type-specific Fill or ImportATEx call. Each converted rule
 * is saved unless simulating, and every outcome is tallied in an ImportBKUSummary that the finally
 * block hands to _host.bku. LoadSampleATRule, ReadATRuleThreshold and ApplyATRuleThreshold
 * together turn a sample rule into a copy whose numeric threshold comes from the imported record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using log4net;

using Newtonsoft.Json;

using DrareVel;
using RalriTor;
using GarroLia;

using TellaVo;

using EntityUtilities = RalriTor.Helper.Utilities;
using TaltaDex;
using PelvatraOmegaforSQLServer_DATA.Models;

namespace MelteBex {
  public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface {
    // Performance counter category of each imported performance rule type
    private static readonly Dictionary<string, string> ATPerfRuleCategories = BuildATPerfRuleCategories();

    /// <summary>
    /// Flattens the category-to-GUIDs table into a lookup from each lowercase rule-type GUID string
    /// to its category name. Dictionary.Add throws on a repeated key, so a GUID listed twice, in
    /// one group or across two, makes the static field initializer throw, and every later use of
    /// the class fails with a type initialization error. Each GUID must therefore appear exactly
    /// once. Keys use the default ordinal, case-sensitive comparer, so entries are written
    /// lowercase and callers look them up with a lowercased GUID.
    /// </summary>
    private static Dictionary<string, string> BuildATPerfRuleCategories() {
      // Grouped by category so each category string is written once; the nesting only feeds the
      // flat map built below. For example, the four GUIDs listed under TempDB each end up mapped
      // to the string TempDB.
      var groups = new Dictionary<string, string[]> {
        { "Access Methods", new[] {
          "e55fafff-3862-4c1a-a756-5b6a1afd3ac9", "3c7e9035-d005-4e22-ab26-ac1bc177a10f", "314cae97-6f94-42ed-b9ad-62cce34d4704", "3bd89730-83e4-473d-bd52-d116a2daddc5",
          "7eff7644-b9a6-4304-90a9-749a4699145a", "1b09e3cd-3460-46a8-b50a-9b6bedef46c4", "373ef917-20cc-4a78-bbaf-da19d55b4765", "7585da07-2696-4e65-a84f-a72d97867703",
          "4cc37beb-fa5d-4435-a76f-656fa1cb03c4", "2520070d-586b-4ce5-b2cd-7a80dcc3288c", "9b55abdd-8eb1-4c69-8b26-4888db949b7a", "d72218d9-10f5-4d80-a1e6-59975fef16c2",
          "b25aa736-5b35-4aaf-990d-57ecc9f733db", "aa320e29-8984-46fb-bafc-836fa44187fb", "4ca356d1-82f7-4aa0-a3c0-df85b3e0c955", "2a1e65a7-744a-409e-869e-e5df5e58002c" } },
        { "Available Memory", new[] {
          "796bbaa6-bed5-4db5-8254-d5f368f3dba6", "e1531603-0d81-4528-9d6c-06cbb4d59d0d", "57093102-2256-44aa-8004-c8f04637809c", "4874d3ef-6a40-4888-aba4-bf4296b8e93f" } },
        { "Average Disk Write Per Second", new[] {
          "43cb809e-4d47-449b-9af8-41797f6591e5", "b4cb9393-54d6-4404-b3d6-94022a6939b6", "7ac7e99b-7605-4b7a-8ee2-9b3a88e497cd", "769485b9-478a-4b6f-8260-d93d865e055b" } },
        { "Buffer Manager", new[] {
          "62f40d3f-8faf-4543-85d9-fa2089f7094b", "609efee9-143f-4f2e-ac54-3ea0f2b217a5", "542f0eec-b25d-4e3b-8ba6-97b10af657e9", "1abe7e8f-2757-4be7-932d-059cff6158a0",
          "8dc08055-476f-4cd3-9605-dfd3c9d57122", "b74f2185-75e3-4b79-bf1c-2e7cf939e051", "fdf986e1-bc62-465d-bda2-5f091e87add7", "f09473ef-994d-469b-a8ad-42c0908ab77d",
          "cc400b37-c06f-4ba0-92d0-00b1d0f80430", "c8390147-8bc2-42d2-818b-8c6a1cf4fba7", "dfa11f8f-1be9-4f67-a32d-9eeafee8b33f", "21efc9b6-b900-4e77-9d38-b1426abdfcc6",
          "499037c1-0c7d-4674-b735-6187b67de111", "1e8b8795-ce15-4646-bf4b-7c2b1c57b075", "e84e1067-dcab-453f-8bd3-a71e0f2ad1ec", "44d27e32-5730-4b4d-9167-eb5f6306e58f",
          "3d14d09f-2828-4682-92d4-abfa19c7ee2b", "1173fefe-ffc2-4ac7-857d-069ff559642f", "532f92b6-3748-4eb1-ac67-b3232c219c32", "ea619a83-53e8-4a35-b09f-97b708d35e41",
          "829a29a9-7c55-4f4c-924d-4646ba983e92", "b79d81e7-1dc0-4eee-8b8c-0d866c16ce93", "112740e5-2fef-4ecc-9698-5662b03b782b", "67ba4cf3-cb4f-454d-9ac1-ba327c283c69",
          "e4030d96-bdd5-48a4-b537-23b0f3a78005", "767acecb-22ab-4eca-b94a-432e80ac388b", "37990762-fb5f-40f5-88d8-b1548b4cf6d2", "c18016e5-fb4e-49af-9786-e140a8a107b1",
          "5719d364-0046-4d79-b903-9286ff4b0d2c", "94d78ff5-3b5d-470d-b661-415829e9a112", "7ea2946f-e004-4fe3-b8ad-ff6fcf9822bd", "4f9ca9dd-80e3-4f60-ba60-25573a112503",
          "a6991ef8-9353-4631-9515-d3f47a7eb6c8", "61b4ca3b-f355-4b3d-a892-9754f2c2d38d", "2b11c80a-8ead-4a4f-bcd5-44df16d1f8e1", "5d2c1468-f6cf-41e5-96cd-71ea00189a4d",
          "9099ba62-a292-486f-bef4-11e96be02bb0", "90e6924b-0728-4b58-ae56-483b33a6c16e", "ada2352a-b81b-45a7-8fd4-7a92cf1ab180", "37f4f73a-2cf2-4ad1-bbbd-d507abe8d6d8",
          "55cf8cdd-8820-4241-9fd5-dc536d54c3a6", "616c1e33-fcc4-4d60-907f-b0f8907224f8", "e21be022-2e05-4dc7-b52b-6c85f2244015", "638dc0fa-8145-4be6-b58f-a70201ed6060" } },
        { "Database Replica", new[] {
          "49c2ecd1-0fd1-41a3-a2e5-093fac6f61fc", "5fd58fdb-f50a-44f2-bb80-09f09bdb6890" } },
        { "General Statistics", new[] {
          "5c258358-0e8e-4e59-ba8f-4b4a78b36592", "ff709c8a-389d-4ed3-8d27-f3016717164f", "580b0432-d3d0-4c84-916b-37a90faddcd8", "97ddf6eb-c554-4c5b-ae61-b8110f22eb57",
          "01ff434a-9869-453a-85a1-781acd8b941c", "6b5c53a8-3e44-410e-b85f-ef8d79b5b2b4", "4943d487-b6f3-4a41-8a74-506b22bc95b9", "9b1ebf58-d2cf-4460-94be-b2264da826ff",
          "8a2355c5-0a89-4b19-aa4c-2069e492eab2", "5fa31bad-2746-43f3-9a45-623f68a6ec7b", "3b0c4cd2-52b5-4a96-a35d-6ef760229399", "ae25e369-fc04-44ac-8bd7-1b47c7d95d2b" } },
        { "HTTP Storage", new[] {
          "66ca33d3-7ceb-470c-8615-6042fb4f6b32", "937c93b8-a049-420d-8a5b-7897d977bfd5", "5badf5c3-f15c-4ede-bafd-b18ba1a7b074", "9518a8cc-a0da-4763-a07c-3c7609b7a6eb",
          "2345fcd2-c4bb-42ce-8d51-d9eb7d0b2640", "dcd80577-8a97-459e-83a2-daf4ed7f5f6b", "b7b2ef2e-19a0-41be-9a20-e4a11038fdab", "a580e9de-67a2-4d67-99df-420406f95749",
          "1ddc12a4-96e6-4e27-96df-b6259baffedf", "d8ffbbdc-e13d-4d42-89a5-572a6d60d357", "dfc1365e-fd3b-46fa-86e8-0a65e431f1be", "bc14d368-5787-4488-84e1-333163af50d6",
          "a4880557-77c4-4c3b-9b9e-af5212f95e0e", "4a229d2a-1ede-46b5-984c-03cf02523d35", "6f1448dd-d953-4297-8046-6d309fd45e4e", "1c73ce5b-5a15-4fa3-9a1c-0b6bc0c20117",
          "32bc0c72-0a2d-4b3f-9606-8ab44b70da12", "502a1a50-73fe-470e-9329-63354936604b", "8c4008f3-479d-4de6-989a-bd4bd7e7a181", "a2eece41-50bc-410f-b3dc-c5f3ecfe4ec3",
          "2578e24b-aaee-4175-bb43-a6bc6aed414f", "3b81b8ff-7e9b-4513-81c1-051812d263b8", "e8d5c26c-2e5f-41fa-920b-00d6728acd55", "abae52dc-a28e-49dc-9242-b20b03291071",
          "11d3ff82-347f-4599-ae4c-1365cc076a06", "43930226-964b-46fe-b160-ac777638b852", "2d30509d-e569-47bb-9b86-3af8b49b0ab8", "5cc5757f-a779-4a5a-be7c-890c70136cd9" } },
        { "Latches", new[] {
          "4ce11703-0f00-470e-acb7-c6a78ae0cbc2", "9c80295e-b098-406a-8390-b2bd044a63c9", "049f22f1-1ac7-4e91-b407-c3772eeeba7e", "2853cef0-6d20-4733-916f-19861eef9477",
          "864d1ed2-cd1a-4e2d-bfae-a112b5a151ec", "0c6577a3-b567-4a86-9297-94d0765fd448", "d0ad34ac-1226-404d-b00f-32f78312d46c", "8dea7e10-5262-495a-a526-443f7a239523" } },
        { "Locks", new[] {
          "5b388d2a-8e8b-4651-afcc-d1345ab6b3eb", "f39ee9ad-1433-492e-899b-bf4a43ca40ba", "86457f9b-afdb-4bef-a039-27708545f9ca", "6a94000f-459c-4429-95e8-7eb85674b012",
          "4dd473f5-c6eb-44f0-b288-e2d7f7c20275", "8d88a758-3422-4c97-a2d6-648b7c8864d6", "099553f0-86e2-46ac-b998-75dab23bb7d9", "b50a953c-8f4b-4c5a-a65e-3b5fd3a545c6",
          "cb626687-d1ce-460a-a663-9c10bf08764d", "a2dcc4d0-9549-4f59-b9dd-745c0ef9d0ba", "37f95c65-7924-4e86-8550-041cf29246a0", "e9e22f12-fdfb-4491-b1e9-a9b9e96cfbe3" } },
        { "Log Send Queue", new[] {
          "8c4ddd67-d64c-4dc3-a6ea-3d6402dd1238", "fbbdc410-4a0b-4dd7-927e-be3371a43822", "065f9a0d-d10d-4875-91d6-ca0b3be64085", "0f3cfc54-d32b-4add-8834-80ccea079066" } },
        { "Memory Manager", new[] {
          "79f09aad-037b-441d-a3fb-58e94112b524", "27fee5bd-f270-42a9-9bc8-4b705df14640", "c425a95c-473f-47b7-a93b-38190caab73a", "32e12e25-b4c9-456b-818e-06e1265c13a3" } },
        { "Replication Latency", new[] {
          "3274076f-a003-48a7-af61-05e94aa09253", "a9b00bf3-5165-477b-a298-097ce7b90bc7", "39e94c41-1138-4268-9631-3f12e97dd7ac", "1eabec97-09d1-4a77-9e40-c258f20abd0b" } },
        { "Resource Pool Stats", new[] {
          "1a0de169-8983-4a77-a29a-89fd3d85d0ba", "7fcc9eb3-5bba-4a7b-8dd8-eec6cf1e7ca6", "bb700d62-06ea-4ee5-ba90-2f832c60ca71", "d1bdc62a-1792-4a1c-8b48-1581b53c7ab7",
          "a3386347-9a6c-4c51-bb1f-52e9bd2c7bbd", "738cfa56-5ab2-4a85-8b45-61dd340e6c05", "4d0724d1-c6f1-47aa-8c62-c47c41cb3c13", "ab9c1894-0a3d-49ef-a57e-2752881a80a1",
          "8b92f432-5e09-4446-900e-d509b78144c0", "1457ed7f-c441-42f3-a046-afd56b09b80b", "5c52d433-d1ad-43d7-9d7d-0fbf8c24665c", "c256eafe-9dfa-4359-b5fa-d45384503002",
          "82005914-3581-492f-8ef3-514a5824dbe5", "7780948d-6a47-4c7b-b1e6-39454c246780", "ec89e4ee-1871-4911-898e-f728025fd61b", "faeb1232-daed-458f-abdb-6cdbebbcf1fb" } },
        { "SQL Server Processor Time", new[] {
          "957e804f-9b57-4b39-ad9c-119209fd9de9", "b0032317-0d16-4ffb-b696-b42ff4c8872f", "444598b9-214d-4b73-90ee-23837c064132", "d62a2c5d-4239-4f81-baf2-b71827f66e7a" } },
        { "SQL Statistics", new[] {
          "a4e397ae-2b31-449a-b7c6-771b327274fb", "29428a80-a087-4fc7-8073-a38c129b4a95", "26a44ed9-a9cd-46df-8f9e-2ae6cf1bf33e", "46f79f20-f7ca-432b-beb3-d2b3f4aba2b4",
          "318ef8a0-107b-4842-9d53-0f0e0c872613", "3618a3b4-a21a-4423-afbe-aa1515557add", "7093f348-327d-48d1-a7e0-2e8c0d2bf301", "74b4a045-21d0-4578-92b1-1880e0d940da",
          "4201685c-1194-4052-84ef-7053079602ff", "cb7f0ec9-3e4f-419a-b5ab-8ee33b3112ad", "087f8c71-a4ac-469e-b3f5-366580953ecc", "7f4a8b32-742e-4f8c-b0ba-00e72f705e30",
          "96f59334-2434-4ee6-82bb-71594875e75f", "706487ce-55a1-4c93-8159-c294aaa822ee", "48ee2adb-aa5e-4064-ae05-37e8dc38201a", "9d438e96-d226-4520-8db8-f3f2bae8ef3d",
          "874fb971-4519-4324-9d7b-12dd0f27a6f4", "81cfc7ed-9720-4bb8-b1c0-7d0621eb8046", "6521ec5b-72b4-44e7-82b9-936e08fb718d", "9527e583-37e5-4fbd-b3f2-fac963aba921" } },
        { "TempDB", new[] {
          "6dcaf442-fc36-4a2c-98b1-7967fbf0f241", "ada473b8-4d23-44ba-bb99-18a669fde145", "5c6e8489-7659-42e8-8b23-747731eee76a", "af29c78b-243e-4318-8f92-d7e5a45ec83d" } },
      };
      // Keyed by GUID, the inverse of groups, because the importer starts from a rule's type and
      // needs its category.
      var result = new Dictionary<string, string>();
      foreach (var group in groups) {
        foreach (var ruleTypeGuid in group.Value) {
          result.Add(ruleTypeGuid, group.Key);
        }
      }
      return result;
    }

    /// <summary>
    /// Reads rules from xmlPath and converts each into an Omega SDK rule. Returns true when the
    /// loop finishes and false when an exception escapes it, for example a RULE_TYPE that
    /// Guid.Parse rejects. bOverwrite lets an existing rule of the same name be replaced. bSimulate
    /// runs every conversion but skips SaveChanges, so counts and log lines are produced without
    /// writing. explictObjects, when non-null, acts as an allow-list by name. implicitObjects
    /// forces named rules past the filters, yet they never overwrite. excludeUuids and
    /// usedRuleNames together drop unused rules. suffix is only passed on to RSCache.ReadXml.
    /// </summary>
    public bool ImportATRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> usedRuleNames, List<Guid> excludeUuids, List<string> explictObjects, List<string> implicitObjects, string suffix) {
      // G S O
      Guid GSOForPFSRTop = new Guid("3dc17847-4ec8-4414-976e-e7d9d0d335a4");
      // These folder uuids are handed to FillRuleBaseInfo through PrepareImportedATRule and
      // recorded as Omega_folder_uuid in the summary. Each case of the second switch chooses one
      // of them for the rule types it converts.
      Guid GSOForCUSRTop = new Guid("0a910de3-25a9-4b5d-b1e3-dc8d4e305ee8");
      Guid GSOForSQLQryTop = new Guid("449f9697-1e72-472a-9190-b20719f175f7");
      Guid GSOForSQLIOUsgTop = new Guid("631e7945-8314-42cf-aa27-88858c8bae85");
      Guid GSOForSQLBkdProcTop = new Guid("54b98c04-d98c-40fb-8199-ffbfc236bf19");
      Guid GSOForQueryRProcTop = new Guid("dd0ddf27-10aa-47dd-b2f5-ad8908e8fb27");
      Guid GSOForQueryRPQueryTop = new Guid("15d06516-3682-4e44-8159-866b9fdf56c2");
      Guid GSOForInProcessRPQueryTop = new Guid("c3501ff9-c3cc-4d81-8089-b269596404dd");
      Guid GSOForSQLJobTop = new Guid("70e217bd-3525-48e6-86aa-c508f5ae49dc");
      Guid GSOForConcurrentUsersTop = new Guid("950f2d5e-e820-4519-b7a7-d1de8c74ac7b");
      Guid GSOForLockTop = new Guid("b3716598-5972-49ec-9764-11d1b3a33519");
      Guid GSOForBlockingTop = new Guid("8e1dd5ae-3889-4b97-94c7-d6dc14800f2c");
      Guid GSOForSQLDeadlockTop = new Guid("ec47b0d3-44e9-4dec-99a2-600ffd999999");
      Guid GSOForDBIdxFragPercTop = new Guid("ff77b633-d2c4-4c64-9fae-0bf92dc7a204");
      Guid GSOForDBOfflineTop = new Guid("0142f9ad-f21f-4c7d-bfcc-a3630e6e7aa5");
      Guid GSOForSlowTimeTriggerTop = new Guid("a869530f-6a24-4d10-906b-b42bfc9463cd");
      Guid GSOForSlowSPExecTop = new Guid("05f8279f-be54-4d02-a3bf-254afdea4eb3");
      Guid GSOForSecAlertTop = new Guid("73fd1c8c-680d-42d7-b086-d937a143cd08");
      Guid GSOForLongTranTop = new Guid("b465108f-1ad1-44d8-bbde-b1069de80ebf");
      Guid GSOForQueryTop = new Guid("6085df8e-fcc0-4da5-b890-beb7edb84cdd");
      Guid GSOForDBFileGrowthTop = new Guid("b1b9f67a-378c-47f9-9690-ec97d1d2d183");
      // The Guid constructor accepts uppercase hex, so this value compares equal to its lowercase
      // spelling; only string comparisons elsewhere care about case.
      Guid GSOForLogSsTop = new Guid("A957043A-C173-4BD6-95D2-57BAB1A9D425");
      Guid GSOForSqlStatTop = new Guid("7469d352-ed36-436e-8eec-5bf2a80d0cc4");
      Guid GSOForMiscTop = new Guid("998095d1-c696-4737-be64-5b21c11d867d");
      Guid GSOForLogonTop = new Guid("718b09c8-25b4-4717-9b27-4d3f3fc44610");
      Guid GSOForSqlSvrSvcTop = new Guid("8070e14d-36ae-430d-a03a-b924ca6bada6");
      Guid GSOForPerfTop = new Guid("7469d352-ed36-436e-8eec-5bf2a80d0cc4");
      Guid GSOForServiceTop = new Guid("998095d1-c696-4737-be64-5b21c11d867d");

      // I M P O R T   K N O W L E D G E   B A S E   S U M M A R Y
      ImportBKUSummary bku = new ImportBKUSummary();

      // R U L E S
      try {
        log.InfoFormat("Reading Pelvatra for SQL Server Rules...");
        // Counts records that reached the save step plus those that failed during conversion.
        // Filtered, skipped, unsupported and unknown-type records are not counted, and the value
        // only drives the closing log line.
        int rules = 0;

        // One context serves the whole import. Rules fetched through it stay tracked, so an
        // iteration's edits and additions are written by that iteration's SaveChanges. Disposal at
        // the end drops whatever was never saved, which is why a simulation writes nothing.
        using (var context = PelvatraOmegaforSQLServer_COPIA.GetDbContext()) {
          // Seeds definedRules with every rule already in the database, keyed by upper-cased name
          // so lookups ignore case while the stored value keeps the original spelling. Imported
          // rules later add or overwrite entries keyed by their original import name.
          context.omegasdkrules.Select(m => m.name).ToList().ForEach(m => { bku.definedRules[m.ToUpper()] = m; });

          // Passed by ref to GetATFolderName for every rule, so whatever it stores persists across
          // iterations of the loop.
          var atFolderNames = new Dictionary<Guid, string>();
          // Each RSCache is one rule record from the XML: dictCol2Val holds its column values by
          // column name, and uuid identifies it in the source. bku.dictOld2NewRules is handed to
          // the reader, so the reader and this summary share that map.
          foreach (var gsoRuleCache in RSCache.ReadXml(xmlPath, suffix, "NAME", bku.dictOld2NewRules)) {
            // ruleName may gain a PRF_, SVC_, QUERY_ or CU_ prefix below. orgname keeps the name
            // as read, for the used-name check and as the definedRules key.
            string ruleName = gsoRuleCache.dictCol2Val["NAME"];
            string orgname = ruleName;

            // Three states. Null means no explicit list was supplied. True means the rule is named
            // in the explicit list or in implicitObjects. False means an explicit list exists and
            // names the rule in neither.
            bool? explicitOrImplicitFlag = null;
            if (explictObjects != null) {
              // string.Compare with ignoreCase true, so "myrule" matches "MyRule"; the match uses
              // the name as read, before any prefix is added.
              explicitOrImplicitFlag = explictObjects.Any(m => string.Compare(m, ruleName, true) == 0);
            }
            // An implicit name overrides the explicit list, so a rule can come in even when absent
            // from explictObjects. isImplicit is kept separately because it also forbids
            // overwriting an existing rule further down.
            bool isImplicit = implicitObjects != null && implicitObjects.Any(m => string.Compare(m, ruleName, true) == 0);
            if (isImplicit) {
              explicitOrImplicitFlag = true;
            }
            // Example: explictObjects = ["A"], implicitObjects = null and rule "B" give false
            // here, so the rule is counted as excluded without any further checks.
            if (explicitOrImplicitFlag == false) {
              bku.excluded++;
              log.InfoFormat("IGNORED - {0}", ruleName);
              continue;
            }
            // This filter applies only when no list decided the rule (flag null). The rule is
            // dropped when its source uuid is in excludeUuids and usedRuleNames is supplied but
            // lacks the original name. With excludeUuids null, the null-conditional IndexOf yields
            // null and null >= 0 is false, so nothing is excluded; with usedRuleNames null the
            // rule is kept too.
            if (explicitOrImplicitFlag != true
                && excludeUuids?.IndexOf(gsoRuleCache.uuid) >= 0
                && usedRuleNames != null
                && !usedRuleNames.Any(m => string.Compare(m, orgname, true) == 0)) {
              bku.excluded++;
              log.InfoFormat("EXCLUDED - {0}", ruleName);
              continue;
            }

            // Stays Guid.Empty for sample-based rules, which never choose a folder constant; the
            // summary records that empty value as their Omega_folder_uuid.
            Guid nextDefinedSDKRuleGSO = Guid.Empty;
            // Guid.Parse throws when RULE_TYPE is not a valid GUID. This call sits outside the
            // per-rule try blocks, so such a throw ends the whole import through the outer catch
            // and the method returns false.
            var ruleType = Guid.Parse(gsoRuleCache.dictCol2Val.GetStringValue("RULE_TYPE"));
            // Guid.ToString() gives the lowercase hyphenated form. The ATPerfRuleCategories keys
            // and every case label below are written that way, and both comparisons are ordinal
            // and case-sensitive.
            string ruleTypeLower = ruleType.ToString().ToLower();

            // Rule types that are rebuilt from a bundled sample rule
            string sampleRuleName = null;
            // Defaults for the sample route: most samples live in sqlquery.json and use the QUERY_
            // prefix, and only the concurrent-user cases switch to CU_ and concurrentuser.json.
            // useThreshold marks samples whose numeric limit is replaced with the imported
            // record's own value.
            string prefix = "QUERY_";
            bool concurrentUserSample = false;
            bool useThreshold = false;
            // This first pass only decides names and samples. Performance-counter types get PRF_,
            // one service type gets SVC_, and the other listed types pick a bundled sample by
            // name. Types not matched here leave sampleRuleName null and go to the typed
            // conversion in the else branch, which is also where PRF_ and SVC_ rules are built.
            if (ATPerfRuleCategories.ContainsKey(ruleTypeLower)) {
              // The StartsWith check keeps the prefix from doubling: "PRF_X" stays "PRF_X" while
              // "X" becomes "PRF_X".
              if (!ruleName.StartsWith("PRF_")) {
                ruleName = "PRF_" + ruleName;
              }
            }
            else {
              switch (ruleTypeLower) {
                // Only the name changes here. sampleRuleName stays null, so this type is converted
                // by the ImportService case in the second switch.
                case "b69ca1e3-af4d-468c-a2af-0b4ee64c4323":
                  if (!ruleName.StartsWith("SVC_")) {
                    ruleName = "SVC_" + ruleName;
                  }
                  break;
                case "42b6aca6-a92c-4360-ad98-4d0379c429e0":
                case "67de9bcd-9cff-4750-b053-732e9ec18155":
                case "481b9519-5a7b-46c6-b473-fe50f1e4e5c6":
                case "4aed337b-3e04-4636-bed7-91763022b4c8":
                  // Each group of rule-type GUIDs maps to one sample rule name looked up in the
                  // bundled JSON. The sample supplies the whole definition; only name, uuid and
                  // possibly the threshold are replaced.
                  sampleRuleName = "QUERY_CONFIG_MAX_SERVER_MEMORY";
                  break;
                case "8ed9bc2f-570f-4365-84da-3048e8a46733":
                case "d840e629-e94e-45bf-8a73-3f407ec30530":
                case "566fb385-4df5-4790-9354-183d9ded6feb":
                case "07b35b9f-c52c-49d4-993f-6a6802f85155":
                  sampleRuleName = "QUERY_CONFIG_LOG_AND_DATA_FILE_LOCATION";
                  break;
                case "5f09494f-379b-46cf-ae32-7a5155595cdd":
                case "a920c7f9-5a6f-4ae1-af5b-c6d6c19fbd96":
                case "2a699cc6-8864-4bac-9646-a62b918563b5":
                case "3bdea9ad-f62b-4532-912d-273cacc65acd":
                  sampleRuleName = "QUERY_CONFIG_TEMPDB_AND_PROCESSOR_CORES";
                  break;
                case "be46e80d-d852-4561-bcb9-006a8e449e1a":
                case "de8b8ef2-8a64-4f82-8206-8e9a6466a33c":
                case "4cb2469b-9597-46f1-99fc-a966890124f3":
                case "f543553d-3738-4811-923a-10cb7e967f94":
                  sampleRuleName = "QUERY_CONFIG_TEMPDB_DATA_FILE_LOCATION";
                  break;
                case "be966725-368a-458c-afdd-0e2a8e94361d":
                case "924043a4-419e-4941-acb2-6cdbc7c97243":
                case "8000924d-8140-4219-99c8-f9f6f218c681":
                case "16a3013f-89bc-4da7-966d-93eb26647918":
                  sampleRuleName = "QUERY_CONFIG_TEMPDB_LOG_FILE_LOCATION";
                  break;
                case "4be786be-3a89-4b8e-852e-5426f82aedbe":
                case "ce336cbb-a024-4390-a2cd-bf40ce0e7464":
                case "f6c0348e-18b2-400d-b1ff-62983d6bc873":
                case "a2d9d93a-c11c-44cd-a32a-875817bff16e":
                  sampleRuleName = "QUERY_CONFIG_MAXDOP";
                  break;
                case "1dd2c166-3db4-431c-b94f-1a3a10ee0c88":
                case "15d2499b-a438-4d1a-8fef-e79e05f20f8c":
                case "d9e2c9e7-e098-4398-9ad7-a0cbbe1573bc":
                case "4c3dc5ab-beaa-41a2-b8eb-35c9c6b335bf":
                  sampleRuleName = "QUERY_CONFIG_DEDICATED_ADMINISTRATOR_CONNECTION";
                  break;
                case "88f9d079-d26b-4ab1-bc63-0e65a8bd5dff":
                case "42bb7b01-78d9-446a-b39e-05927dea8d9c":
                  sampleRuleName = "QUERY_CONFIG_ALWAYSON_AVAILABILITY_GROUP_STATUS";
                  break;
                case "54ae75e4-0ac5-4537-8919-988cd93176ca":
                case "6d947f7a-c80c-4204-bc11-787467913476":
                case "c463286c-b729-41ca-8d0b-e31eae6de83a":
                case "e37580e1-ed5e-43ab-8b8d-329d7da0872f":
                  sampleRuleName = "QUERY_DB_SETTINGS_CHECK_AUTO_SHRINK";
                  break;
                case "fd28ebbd-c756-40f2-b5bb-54a4aa050d0f":
                case "b43814e4-9295-4917-9063-c0314a11d7a2":
                case "731b4314-c97f-42c4-adc5-9c5cba3fceba":
                case "ec5e3d72-99c1-48e1-a88e-997c09524903":
                  sampleRuleName = "QUERY_DB_SETTINGS_CHECK_AUTO_CLOSE";
                  break;
                case "2fe25652-f03a-4186-ae26-ffa2f4bc1a4c":
                case "82ae8b37-dc0e-43b7-aaf1-f4dd9f650b6f":
                case "c538b8ce-8e41-4eb9-a58e-ef4ce583226c":
                case "65496481-44df-4ea2-9afa-6a39ade598c1":
                  sampleRuleName = "QUERY_DB_SETTINGS_CHECK_PAGE_VERIFY";
                  break;
                case "f9df9660-f48a-4fe3-9990-090beeef25d7":
                case "ef393cb2-12f6-4945-8f2b-4f5f0e274f36":
                case "265fb536-1833-49eb-8b84-77bd4c979860":
                case "1573f54e-eac7-47f1-a48d-147e029c94e4":
                  sampleRuleName = "QUERY_DB_SETTINGS_CHECK_AUTO_CREATE_STATISTICS";
                  break;
                case "c6de0e56-3c03-4d4e-b7cc-dfc2544254e8":
                case "4b9d4adc-ad44-46e2-8e53-b95a426ea8a7":
                case "856c7450-1670-4906-9d95-70a3f7e9f6a7":
                case "57cb92e7-88e2-4bbc-86be-83f4ac7eeaed":
                  sampleRuleName = "QUERY_DB_SETTINGS_CHECK_AUTO_UPDATE_STATISTICS";
                  break;
                case "86348708-5bcb-4592-aeb1-7d0f22345a8f":
                case "e8909569-b72e-406a-93ab-9e01906b0459":
                case "13ef2c3c-19fe-447f-91c6-ae6133a96607":
                case "36ecd5ee-cb3c-4af9-8c69-e3f011d386f4":
                  sampleRuleName = "QUERY_DB_SETTINGS_CHECK_AUTO_UPDATE_ASYNC_STATISTICS";
                  break;
                case "41eddbb5-a71f-4d34-97b3-17fc476254ba":
                case "18fa6d37-ea56-4f04-9e99-bdf2b70eb696":
                case "4ff2aa56-24dd-45ba-9fe0-fb4ea0a354a5":
                case "4fea5c8c-9eb9-4165-9bc7-7d26bde87030":
                  sampleRuleName = "QUERY_DATABASE_STATISTICS_UPDATE_DUE";
                  break;
                case "04d55f63-1ad5-4266-b7a1-4310645fc696":
                case "0bc9eb11-85ef-417a-b8e9-b163e8337a22":
                case "3bd7a9cb-67f8-4500-850c-72c470c1d934":
                case "bb8a5c81-2fc8-45c0-a704-7250f301a53d":
                  sampleRuleName = "QUERY_PHYSICAL_CONSISTENCY_CHK";
                  break;
                case "68770237-0b68-4294-b6db-2a1688c29db2":
                case "162aed84-6285-4782-96f2-dd4729e45493":
                case "d4cf8e69-66cf-4c48-97ce-f12d993fcfbf":
                case "86ebb88e-64c1-4440-a07e-0ff0683cddda":
                  sampleRuleName = "QUERY_DATABASE_LOG_FILE_FREE_SPACE";
                  // useThreshold cases take their limit from RULE_DEF_1 of the imported record
                  // instead of the sample's default.
                  useThreshold = true;
                  break;
                case "0f79c89b-195d-4714-9310-8dd180979abe":
                case "f90160b1-13d3-4b2d-b23b-82d1a80093a2":
                case "19a9e5bc-19c5-4650-bbf8-7b71dd6d073c":
                case "e308c4fd-2565-484e-9df5-3014a9b93e0e":
                  sampleRuleName = "QUERY_DATABASE_DATA_FILE_FREE_SPACE";
                  useThreshold = true;
                  break;
                case "6058e2c7-8e7a-4eb6-85f3-dd0a5b1104e6":
                case "6667e18c-d90e-456d-a191-ce62ffc64d5d":
                case "e429b006-9015-43db-84f7-457bd8a8078d":
                case "d4e5b008-cd0f-4146-a955-85a6f5f90f8a":
                  sampleRuleName = "QUERY_DATABASE_LOG_AND_DATA_FILE_GROWTH";
                  break;
                case "b24a838d-9a47-4002-8613-2b745c30bfec":
                case "537e91f5-141f-48fa-9c2b-d6a6c9dc8619":
                case "00c013b8-dbf8-47e4-9af4-cb9ae3707fba":
                case "caf50581-46be-49a5-8d44-abb4fe6792db":
                  // This is the only sample read from concurrentuser.json. It gets the CU_ prefix
                  // and never sets useThreshold, which matters because ApplyATRuleThreshold casts
                  // to the SQL query rule type.
                  sampleRuleName = "CU_REPORTING_ONLY";
                  prefix = "CU_";
                  concurrentUserSample = true;
                  break;
                case "9e076cd5-6c3a-4462-b525-e11f60df47d4":
                case "b3168593-b235-469b-8bde-d6702ba7dd7b":
                case "993af6e4-c541-450a-a59c-9cfbd7a6ee71":
                case "460eff2a-2a93-4655-93b4-d70c79fa4340":
                  sampleRuleName = "QUERY_DATABASE_UPDATE_STATISTICS";
                  break;
                case "53094d54-13b2-4536-917c-5bfeec118b54":
                case "e3e73127-f807-446a-8055-d5382efff663":
                case "ab2b9890-297f-4f32-92ff-63f2dec1320f":
                case "4c948335-1ce5-44b0-84af-7ee81e0a8bee":
                  sampleRuleName = "QUERY_LOG_SHIPPING_LATENCY_IN_MINUTES";
                  useThreshold = true;
                  break;
                case "abe1ef7e-26f0-4a33-8044-c6cd66bfc471":
                case "0ff46beb-0dbc-4960-aea6-b9776864675e":
                case "72a8beeb-3ffb-4012-ad40-70a498f44642":
                case "b250bb3a-1faa-44a2-8123-948c15aa0235":
                  sampleRuleName = "QUERY_DATA_SIZE_IN_TEMP_DB";
                  useThreshold = true;
                  break;
              }
            }

            // curRule ends up as the rule that is saved and reported. add is true when no rule of
            // that name existed, and it decides between the ADDED and UPDATED counts.
            OmegaSDKRuleTable curRule;
            bool add;
            if (sampleRuleName != null) {
              // The prefix is applied before the lookup, so an existing rule is only found under
              // its prefixed name: "LogSpace" is searched for as "QUERY_LogSpace".
              if (!ruleName.StartsWith(prefix)) {
                ruleName = prefix + ruleName;
              }
              // The lookup queries the database by exact name. In a real run it also finds rules
              // saved by earlier records; in a simulation those were never saved, so it does not
              // find them.
              curRule = context.omegasdkrules.Where(m => m.name == ruleName).FirstOrDefault();
              // An existing rule is kept when overwriting is off, and it is always kept when the
              // rule came in through implicitObjects, even with bOverwrite set.
              if (curRule != null && (!bOverwrite || isImplicit)) {
                bku.skipped++;
                log.InfoFormat("SKIPPED - {0} (Existing)", ruleName);
                continue;
              }
              add = curRule == null;
              // ReadATRuleThreshold returns null on any parse failure, so the sample's own limit
              // stays when the record has no usable number.
              int? value = useThreshold ? ReadATRuleThreshold(gsoRuleCache) : null;
              // Any failure while building the copy, including a missing sample, goes to the catch
              // below, which redirects the name instead of counting a failure.
              try {
                OmegaSDKRuleTable rule;
                // The entity type follows the file: concurrentuser.json is read as concurrent-user
                // rules and sqlquery.json as SQL query rules, each held through the base-class
                // variable.
                if (concurrentUserSample)
                  rule = LoadSampleATRule<OmegaSDKRuleConcurrentUserTable>("concurrentuser.json", sampleRuleName);
                else
                  rule = LoadSampleATRule<OmegaSDKRuleSQLQueryTable>("sqlquery.json", sampleRuleName);
                // LoadSampleATRule yields null when no sample has exactly this name; throwing
                // routes that case into the redirect catch.
                if (rule == null)
                  throw new MyUserException("Corrupted sample rule data");
                // A fresh uuid keeps the copy distinct from the sample it was deserialized from
                // and from any existing rule it replaces.
                rule.uuid = Guid.NewGuid();
                rule.name = ruleName;
                // Later references to the original name can resolve to the new prefixed one
                // through this upper-cased key.
                bku.definedRules[orgname.ToUpper()] = ruleName;
                if (value != null) {
                  // The cast holds because useThreshold is only set for cases loaded from
                  // sqlquery.json as OmegaSDKRuleSQLQueryTable.
                  ApplyATRuleThreshold((OmegaSDKRuleSQLQueryTable)rule, value.Value);
                }
                // An overwrite deletes the old record and adds the new one rather than editing it
                // in place, so the rule receives a new uuid. add stays false, so it is counted as
                // UPDATED. Both changes are written by the single SaveChanges further down.
                if (curRule != null) {
                  context.Entry(curRule).State = System.Data.Entity.EntityState.Deleted;
                }
                context.omegasdkrules.Add(rule);
                // curRule now points at the new copy, so the summary entry and the save step below
                // work on it.
                curRule = rule;
              }
              catch {
                // On failure the imported name is redirected to the bundled sample itself.
                // definedRules maps the original name to sampleRuleName so references resolve to
                // the sample, and the record counts as skipped, not failed.
                bku.skipped++;
                ruleName = sampleRuleName;
                bku.definedRules[orgname.ToUpper()] = ruleName;
                log.WarnFormat("SKIPPED - {0} (Redirected To {1})", orgname, ruleName);
                continue;
              }
            }
            else {
              // Typed route. The rule is looked up under its final name, with any PRF_ or SVC_
              // prefix from the first pass, and the same keep-existing rule as the sample route
              // applies.
              curRule = context.omegasdkrules.Where(m => m.name == ruleName).FirstOrDefault();
              if (curRule != null && (!bOverwrite || isImplicit)) {
                bku.skipped++;
                log.InfoFormat("SKIPPED - {0} (Existing)", ruleName);
                continue;
              }
              add = curRule == null;
              // Exceptions from the converters, including the Bad Definition throws, land in the
              // catch below and count as failures. A false return from a Fill method is instead
              // logged as skipped and passed over without changing a counter.
              try {
                string perfCategory;
                // TryGetValue repeats the membership test from the first pass to obtain the
                // category, which ImportATEx.ImportPerf receives. These rules use the
                // GSOForSqlStatTop folder.
                if (ATPerfRuleCategories.TryGetValue(ruleTypeLower, out perfCategory)) {
                  nextDefinedSDKRuleGSO = GSOForSqlStatTop;
                  // PrepareImportedATRule creates the typed entity for a new rule, or returns
                  // false when the existing rule of that name has a different rule type. That skip
                  // is logged inside it, and no bku counter changes.
                  if (!PrepareImportedATRule<OmegaSDKRulePerfTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                    continue;
                  // A false return is turned into an exception so the catch counts it as a failure
                  // rather than dropping it silently.
                  if (!ImportATEx.ImportPerf(gsoRuleCache, curRule, context, perfCategory)) {
                    throw new MyUserException("Bad Definition");
                  }
                }
                else {
                  // Every case follows the same steps: choose a folder uuid, make or check the
                  // typed entity, then fill the type-specific fields from the record. All GUIDs in
                  // one case share one entity type.
                  switch (ruleTypeLower) {
                    case "55dccaa0-5eb9-4a34-9c3f-c104fa3d95b4":
                    case "a6914afd-71eb-40a5-af97-94fa3ad98fac":
                    case "3fd186cd-40d7-4478-8e28-9efc247a0277":
                    case "1944ba8c-f8b1-402b-9891-978239115698":
                      nextDefinedSDKRuleGSO = GSOForPFSRTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleDatabaseSizeTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      // The as-cast cannot give null here, since PrepareImportedATRule has just
                      // ensured curRule is this type.
                      OmegaSDKRuleDatabaseSizeTable dbSizeUsageRule = curRule as OmegaSDKRuleDatabaseSizeTable;
                      // A false return means the record's condition is not carried over into this
                      // rule type. The context is reset before moving on because an existing rule
                      // is tracked, and edits already made to it would otherwise travel with a
                      // later SaveChanges.
                      if (!FillDBSizeUsageRuleInfo(gsoRuleCache, ref dbSizeUsageRule)) {
                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", ruleName);
                        EntityUtilities.ResetContext(context);
                        continue;
                      }
                      break;
                    case "573cc139-2971-4d64-a7f2-1265bfb88b12":
                    case "c53c9644-4179-4d01-b6a4-350b546108d1":
                    case "b2505e52-1208-4416-9505-11a6071ac886":
                    case "cb7eaa23-531a-4fcc-b95f-ea76e97eef62":
                      nextDefinedSDKRuleGSO = GSOForCUSRTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleTransactionLogSizeTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleTransactionLogSizeTable dbTransLogSizeUsageRule = curRule as OmegaSDKRuleTransactionLogSizeTable;
                      if (!FillDBTransactionLogSizeUsageRuleInfo(gsoRuleCache, ref dbTransLogSizeUsageRule)) {
                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", ruleName);
                        EntityUtilities.ResetContext(context);
                        continue;
                      }
                      break;
                    case "09e2f1c2-f3ca-425e-baa9-deac0f84a599":
                    case "a40ce640-948c-4093-8f39-24cc8760ff60":
                    case "b6d63758-c860-406f-b7dd-07726943910d":
                    case "6db582e6-8ebc-4997-8bd7-298ace3d3657":
                      nextDefinedSDKRuleGSO = GSOForSQLQryTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleSQLProcessorUsageTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleSQLProcessorUsageTable sqlProcessorUsageRule = curRule as OmegaSDKRuleSQLProcessorUsageTable;
                      if (!FillSQLProcessorUsageRuleInfo(gsoRuleCache, ref sqlProcessorUsageRule)) {
                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", ruleName);
                        EntityUtilities.ResetContext(context);
                        continue;
                      }
                      break;
                    case "37de7229-4f85-44f8-be09-39771101ad37":
                    case "f219f348-c47d-45f5-a5c3-84f9d478cd49":
                    case "866cbae2-c6d9-44fd-9cc6-d016585ec939":
                    case "017062a6-1740-4fe8-99c1-8047b9105e09":
                      nextDefinedSDKRuleGSO = GSOForSQLIOUsgTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleSQLIOUsageTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleSQLIOUsageTable sqlIOUsageRule = curRule as OmegaSDKRuleSQLIOUsageTable;
                      if (!FillSQLIOUsageRuleInfo(gsoRuleCache, ref sqlIOUsageRule)) {
                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", ruleName);
                        EntityUtilities.ResetContext(context);
                        continue;
                      }
                      break;
                    case "2c0dc6fc-4403-4357-8858-be85b700699c":
                    case "5a06c342-3cc7-41e3-96e5-6f097b6c2aa4":
                    case "d45c7372-8471-42c5-b32b-f79a7b6bdfc4":
                    case "d1294e5e-35ad-4d34-b095-13e48b626526":
                      nextDefinedSDKRuleGSO = GSOForSQLBkdProcTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleQueryBlockedProcessTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleQueryBlockedProcessTable queryBlockedRule = curRule as OmegaSDKRuleQueryBlockedProcessTable;
                      // This Fill method returns nothing, so every record of these types that
                      // passes PrepareImportedATRule goes on to be saved.
                      FillQueryBlockedProcessRuleInfo(gsoRuleCache, ref queryBlockedRule);
                      break;
                    case "4a30a1ea-4bea-4294-a808-cfac5c416648":
                    case "decbd739-0a41-4659-815e-d8355d895d46":
                    case "9cf240f7-c411-4bff-a884-94831f7ec067":
                    case "96b623ef-4791-4e04-85f6-629285110b8e":
                      nextDefinedSDKRuleGSO = GSOForQueryRProcTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleQueryRunawayProcessTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleQueryRunawayProcessTable runawayProcessRule = curRule as OmegaSDKRuleQueryRunawayProcessTable;
                      FillRunAwayProcessRuleInfo(gsoRuleCache, ref runawayProcessRule);
                      break;
                    case "76a79220-7c13-44fc-a30d-a4b6d7ec5425":
                    case "6db883c6-a866-4b23-af9d-d2ff5a9825f8":
                    case "d1a9513d-502b-4d73-93eb-c9c17143357b":
                    case "c284da9b-9da6-4b89-ad86-2d3f2baf5c2c":
                      nextDefinedSDKRuleGSO = GSOForQueryRPQueryTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleRunawayQueryTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleRunawayQueryTable runawayQueryRule = curRule as OmegaSDKRuleRunawayQueryTable;
                      FillRunAwayQueryRuleInfo(gsoRuleCache, ref runawayQueryRule);
                      break;
                    case "93660484-6eb8-4a8d-9930-8e89ba4d1c0f":
                    case "1dfaeed2-99bb-432c-a220-1f29d702afea":
                    case "a81ff952-76ce-42fd-8c87-fe7834e3704b":
                    case "42d5510a-1463-404e-8d30-99589c2dd6f3":
                      nextDefinedSDKRuleGSO = GSOForInProcessRPQueryTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleInProcessRunawayQueryTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleInProcessRunawayQueryTable inProcessRunawayQueryRule = curRule as OmegaSDKRuleInProcessRunawayQueryTable;
                      FillInProcessRunAwayQueryRuleInfo(gsoRuleCache, ref inProcessRunawayQueryRule);
                      break;
                    case "86f2f581-0f01-4c3c-b10c-d38fbedc1053":
                    case "c24f2f2e-24bb-46b5-baa6-e0ea60653b27":
                    case "f4eb934e-f41a-4985-9453-be3d796dfbb2":
                    case "4d8a981c-cd2f-41f3-9be1-897d510a8b9e":
                      nextDefinedSDKRuleGSO = GSOForSQLJobTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleSQLJobTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleSQLJobTable sqlJobRule = curRule as OmegaSDKRuleSQLJobTable;
                      FillSQLJobRuleInfo(gsoRuleCache, ref sqlJobRule);
                      break;
                    case "89695e60-7130-4b0e-8221-96d181d2fb9b":
                    case "9b8cbb97-4ff0-4897-b974-e155080a6ae8":
                    case "eb41fa72-db6e-4b13-a3d9-8786b3f618c9":
                    case "a53d9438-d42a-4d44-a705-6020273a59f9":
                      nextDefinedSDKRuleGSO = GSOForConcurrentUsersTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleConcurrentUserTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleConcurrentUserTable concurrentUserConnectionsRule = curRule as OmegaSDKRuleConcurrentUserTable;
                      if (!FillConcurrentUserRuleInfo(gsoRuleCache, ref concurrentUserConnectionsRule)) {
                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", ruleName);
                        EntityUtilities.ResetContext(context);
                        continue;
                      }
                      break;
                    case "78c89246-47d4-4aca-8613-c40105858bcd":
                    case "5615b043-30ee-4a3a-b3ad-e5ae632037b5":
                    case "2f355956-13b3-462e-8e7e-d68554752eaa":
                    case "1ff4c423-48fc-4b92-b87f-92c3154e65a7":
                      nextDefinedSDKRuleGSO = GSOForLockTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleSQLLockTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleSQLLockTable sqlLockRule = curRule as OmegaSDKRuleSQLLockTable;
                      if (!FillSQLLockRuleInfo(gsoRuleCache, ref sqlLockRule)) {
                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", ruleName);
                        EntityUtilities.ResetContext(context);
                        continue;
                      }
                      break;
                    case "fe4a264c-4ff1-4272-9210-d8ca17397f85":
                    case "c3558c9e-88dd-469c-bfbf-c4fd26331375":
                    case "7528e55d-47e4-41f4-83ff-599c7d7b5aa7":
                    case "8e0cbbc6-f8dd-4576-a0bd-61ae58758ffc":
                      nextDefinedSDKRuleGSO = GSOForBlockingTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleBlockedQueryTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleBlockedQueryTable blockedQueryRule = curRule as OmegaSDKRuleBlockedQueryTable;
                      FillBlockedQueryRuleInfo(gsoRuleCache, ref blockedQueryRule);
                      break;
                    case "b8c71044-e44c-41dd-ad14-3b4a1e6d7694":
                    case "870e9fa7-87b6-4c85-ae08-4280675426ad":
                    case "27b4836e-79c1-4cf9-b6b6-8dad8d9c57c8":
                    case "934a2138-a6f3-4543-9629-ebba82c6d9ad":
                    case "249a8589-dbdf-47e9-89b5-300b808fe11c":
                    case "4b909ccc-96e6-4d0c-a8e0-17c9f21cd84b":
                    case "84a0a755-072c-4559-bfe1-549a1e1788f5":
                    case "2edd9c7a-49d8-47df-9287-d5add17a7736":
                      nextDefinedSDKRuleGSO = GSOForSQLDeadlockTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleDatabaseBackupTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleDatabaseBackupTable dbBackupRule = curRule as OmegaSDKRuleDatabaseBackupTable;
                      FillDBBackupRuleInfo(gsoRuleCache, ref dbBackupRule);
                      break;
                    case "3db904d1-1ed7-4e77-b24e-51d7e666c198":
                    case "e158828c-4be4-40bb-aca6-bd403771f08c":
                    case "4cf79a4c-3cdb-45b2-a273-d7d6b60182f5":
                    case "39a336b9-bf2c-4b53-9633-752a4245a422":
                      nextDefinedSDKRuleGSO = GSOForDBIdxFragPercTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleDatabaseIntegrityCheckTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleDatabaseIntegrityCheckTable dbIntegrityCheckRule = curRule as OmegaSDKRuleDatabaseIntegrityCheckTable;
                      FillDBIntegrityCheckRuleInfo(gsoRuleCache, ref dbIntegrityCheckRule);
                      break;
                    case "f15111b3-f3dd-48d6-9142-a7d66d386fe3":
                    case "2d5c178f-f1a8-4743-8304-863fccc2dd53":
                    case "21ae3584-5d5a-463f-884c-164cc98c7be3":
                    case "be02231d-7355-4570-990b-1c95a0801f77":
                      nextDefinedSDKRuleGSO = GSOForDBOfflineTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleSQLDeadlockTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleSQLDeadlockTable deadlockRule = curRule as OmegaSDKRuleSQLDeadlockTable;
                      FillDBDeadlockRuleInfo(gsoRuleCache, ref deadlockRule);
                      break;
                    case "6ee42dee-a713-4257-b6fb-5b4f42469c11":
                    case "a5112792-ebd4-4f22-a77a-df03494bb01f":
                    case "dd25b4af-5aaf-41d9-807c-b25b69595d08":
                    case "071cca17-8b56-4c65-8519-0b8ee8a951b7":
                      nextDefinedSDKRuleGSO = GSOForSlowTimeTriggerTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleAverageFragmentationInPercentTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleAverageFragmentationInPercentTable dbIndexFragPercRule = curRule as OmegaSDKRuleAverageFragmentationInPercentTable;
                      if (!FillDBIndexFragPercRuleInfo(gsoRuleCache, ref dbIndexFragPercRule)) {
                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", ruleName);
                        EntityUtilities.ResetContext(context);
                        continue;
                      }
                      break;
                    case "adb5ff3c-63b4-4f20-be40-a333a104bcc7":
                    case "a2dd8afc-3d4a-49e5-a690-8285afb9f594":
                    case "5e417985-6a65-4d9f-9e9a-87a2720ce2c0":
                    case "bc851b0e-6399-43c6-8819-0179b8862859":
                      nextDefinedSDKRuleGSO = GSOForSlowSPExecTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleOfflineDatabaseTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleOfflineDatabaseTable offlineDatabaseRule = curRule as OmegaSDKRuleOfflineDatabaseTable;
                      FillDBOfflineRuleInfo(gsoRuleCache, ref offlineDatabaseRule);
                      break;
                    case "a6254801-df26-4cb7-ab0e-21bc2766081c":
                    case "520ccba4-bebf-4d94-8e5c-71a3fd8e8c4b":
                      nextDefinedSDKRuleGSO = GSOForSecAlertTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleSlowRunningTriggerTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleSlowRunningTriggerTable slowTriggerRule = curRule as OmegaSDKRuleSlowRunningTriggerTable;
                      if (!FillSlowTriggerRuleInfo(gsoRuleCache, ref slowTriggerRule)) {
                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", ruleName);
                        EntityUtilities.ResetContext(context);
                        continue;
                      }
                      break;
                    case "45b3a309-ee19-4804-9198-1395f0226bfc":
                    case "abc12062-4bac-49b4-b0d0-2dcb83327da8":
                      nextDefinedSDKRuleGSO = GSOForLongTranTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleSlowRunningProcedureTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleSlowRunningProcedureTable slowProcedureRule = curRule as OmegaSDKRuleSlowRunningProcedureTable;
                      if (!FillSlowProcedureRuleInfo(gsoRuleCache, ref slowProcedureRule)) {
                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", ruleName);
                        EntityUtilities.ResetContext(context);
                        continue;
                      }
                      break;
                    case "c03ff72c-df97-4181-bb3d-14b5ca91225f":
                    case "82cc3db3-9d37-45c9-bbc2-3c2cf2bb3c71":
                    case "3b5bab1a-d557-4ea8-88ce-70fd777062ed":
                    case "ba8525aa-e866-4fb5-8c79-337dd88d6159":
                      nextDefinedSDKRuleGSO = GSOForQueryTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleSecurityTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleSecurityTable securityRule = curRule as OmegaSDKRuleSecurityTable;
                      FillSecurityRuleInfo(gsoRuleCache, ref securityRule);
                      break;
                    case "f111a98b-4f41-4235-b5db-a1aca9c1f815":
                    case "f3ebca3a-5cf4-4993-86f8-d442d78a48dc":
                    case "486049d1-8977-4571-a276-a3d02124e354":
                    case "ced50069-c4d8-4abf-9762-70b5454b3f35":
                      nextDefinedSDKRuleGSO = GSOForDBFileGrowthTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleLongRunningOpenTransactionsTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleLongRunningOpenTransactionsTable longRunningOpenTransactionRule = curRule as OmegaSDKRuleLongRunningOpenTransactionsTable;
                      if (!FillLongRunningTransactionRuleInfo(gsoRuleCache, ref longRunningOpenTransactionRule)) {
                        log.InfoFormat("SKIPPED - {0} (Invalid Rule condition. No need to convert)", ruleName);
                        EntityUtilities.ResetContext(context);
                        continue;
                      }
                      break;
                    case "2c62fb23-e5e9-466d-b464-57f6f0bf6114":
                    case "becb7394-22b6-4a6a-86a2-9c207bb1fd60":
                    case "3958ba61-5261-4dc7-b7a6-d429cb2bd97c":
                    case "0f1b3e7f-59b7-455e-9dfb-869e392df623":
                      nextDefinedSDKRuleGSO = GSOForLogSsTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleSQLQueryTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleSQLQueryTable sqlQueryRule = curRule as OmegaSDKRuleSQLQueryTable;
                      FillSQLQueryRuleInfo(gsoRuleCache, ref sqlQueryRule);
                      break;
                    case "61c2e143-f949-4cd2-b16a-8d0f8fe8e4eb":
                      // The two single-type service cases differ only in the fixed name they pass
                      // to ImportService; the SVC_ type further down passes null.
                      nextDefinedSDKRuleGSO = GSOForMiscTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleServiceTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      if (!ImportATEx.ImportService(gsoRuleCache, curRule, context, "SQL Server Service Online")) {
                        throw new MyUserException("Bad Definition");
                      }
                      break;
                    case "1e63f14b-5588-4b81-82a6-e945ac26b418":
                      nextDefinedSDKRuleGSO = GSOForMiscTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleServiceTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      if (!ImportATEx.ImportService(gsoRuleCache, curRule, context, "SQL Server Agent Service Online")) {
                        throw new MyUserException("Bad Definition");
                      }
                      break;
                    case "9555e9d5-8deb-480a-80c1-fb44b9bc10b3":
                      nextDefinedSDKRuleGSO = GSOForSqlSvrSvcTop;
                      if (!PrepareImportedATRule<OmegaSDKRulePSTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      // ImportPS gets no extra argument here. A false return is counted as a
                      // failure, like the other ImportATEx calls.
                      if (!ImportATEx.ImportPS(gsoRuleCache, curRule, context, null)) {
                        throw new MyUserException("Bad Definition");
                      }
                      break;
                    case "2ea9bf39-c945-4166-915a-ec5e166ec33a":
                      nextDefinedSDKRuleGSO = GSOForLogonTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleSQLLogonTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      OmegaSDKRuleSQLLogonTable logonTriggerRule = curRule as OmegaSDKRuleSQLLogonTable;
                      FillSQLLogonRuleInfo(gsoRuleCache, ref logonTriggerRule);
                      break;
                    case "310ac9e8-f5b2-4cd9-a974-ebde180fba51":
                    case "d5647fd8-b06d-404f-8410-3604d9dce923":
                    case "2dcff8c6-022b-4ac9-be3d-af115ae9fefc":
                    case "98b53434-05e3-46c9-9224-3280c8d2101c":
                    case "a2e2fdfd-b4d7-4bab-b3f8-9474cc6fd1c3":
                    case "7ea43b39-5685-42b9-8cd4-fe6ec73781ff":
                    case "65e3de08-c36d-43a3-87d0-192b3b4deffe":
                    case "fc81ccf8-b149-462b-86e1-33c2241c6b56":
                    case "af9f7698-6329-4f8a-8f9e-81fd298a29fb":
                    case "9736d0b5-b631-4841-b662-9a53087855cd":
                    case "be55e405-892d-4f4f-bbb7-1420c7cdbd3a":
                    case "2bce574e-091b-44d4-acf9-6d181569d3f1":
                    case "586e66f3-a4b4-407d-855f-32b6d190102b":
                    case "72305f0a-e3e1-4288-bc74-61288e10aa56":
                    case "4f414ea9-0fff-47d7-a8fe-9a436aa3f06a":
                    case "88204f8c-b33c-460b-aff4-4e82e40341b9":
                      // These performance types are not in ATPerfRuleCategories, so they received
                      // no PRF_ prefix and ImportPerf gets a null category.
                      nextDefinedSDKRuleGSO = GSOForPerfTop;
                      if (!PrepareImportedATRule<OmegaSDKRulePerfTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      if (!ImportATEx.ImportPerf(gsoRuleCache, curRule, context, null)) {
                        throw new MyUserException("Bad Definition");
                      }
                      break;
                    // Reached with the SVC_ prefix already added in the first pass.
                    case "b69ca1e3-af4d-468c-a2af-0b4ee64c4323":
                      nextDefinedSDKRuleGSO = GSOForServiceTop;
                      if (!PrepareImportedATRule<OmegaSDKRuleServiceTable>(ref curRule, add, ruleName, gsoRuleCache, nextDefinedSDKRuleGSO))
                        continue;
                      if (!ImportATEx.ImportService(gsoRuleCache, curRule, context, null)) {
                        throw new MyUserException("Bad Definition");
                      }
                      break;
                    case "3fa76979-0e55-4e87-99cc-4e9ac08f9964":
                    case "e90eefb7-6183-4f40-a9d0-0f4f64bda372":
                    case "a2b3e8e0-92ee-4b97-95c9-c3fa4982e693":
                    case "8cfb6241-dc9f-446e-b9b7-b033cf5b3795":
                    case "178ded46-545d-43df-9fc6-afeced015bde":
                    case "ccb8e20b-455c-44b3-b52b-aa461138d256":
                    case "d84e6c6e-7cb9-4967-a92d-a68a68097986":
                    case "d4708dda-dbe2-476a-b75e-248e83760a7a":
                    case "13c5e65c-cb29-40d2-b88e-69f2ca4bf12f":
                    case "aee566ad-1755-4e72-b700-03218deed962":
                    case "d88e181b-6e31-4e15-8958-48476ab054ce":
                    case "f9eaf90c-84db-454d-8773-d2a9555989c2":
                    case "f6c48d51-5ae4-4469-b5aa-0f2c985ebc47":
                    case "6ea89059-e19b-47d8-a84e-75905637f06a":
                    case "ff8defa4-110b-4051-af21-25ca76be1df3":
                    case "241469a0-a9b6-49c3-a820-9fbf07bcfa64":
                    case "5f6ac993-7f1b-4bb4-8189-2b744ee12e74":
                    case "e753d730-99e6-4d6c-ba57-57a183c62a8b":
                    case "825e2d07-731e-4d5f-b54f-ccc1876495d1":
                    case "2994190a-2ee6-4c4c-b26d-0527d9f5f27a":
                    case "8b69b0bc-bc9b-43be-b816-7018e973e427":
                    case "82655cab-70ea-4324-b001-639fa9a47623":
                    case "57ba5331-750a-42d0-817a-e71040fb05db":
                    case "bbf837c3-6782-470d-bde1-d449b8eb3146":
                    case "cb297f62-b572-4257-b329-483d9eff9516":
                    case "4625e930-b329-4722-a648-15341d379d74":
                    case "f015eeb8-b839-4352-abd0-82b9f839e028":
                    case "488bf60c-9bc7-47af-88a6-2b81bf218520":
                    case "bddd0d55-b90b-409d-bc33-f068ba46dcec":
                    case "29c297a7-26df-4219-a7bb-5bd7a0a848c3":
                    case "b6ff55fd-d2a9-4f71-9db3-ef96a2e1b671":
                      // Types listed here are counted as skipped with a warning and produce
                      // neither a rule nor a summary mapping entry.
                      bku.skipped++;
                      log.WarnFormat("SKIPPED - {0} (Migration Not Supported)", ruleName);
                      continue;
                    case "a848a0e9-cd0a-4ce9-9b8f-cf42e112b2e9":
                      // These three types are not converted. Their names are only collected into
                      // the summary's eventlog, down and sla lists, and no counter changes.
                      bku.eventlog.Add(ruleName);
                      continue;
                    case "359f6592-9566-4a47-86cc-6fb2c344587f":
                      bku.down.Add(ruleName);
                      continue;
                    case "61b982d8-6049-4f6f-a983-0855d911597a":
                      bku.sla.Add(ruleName);
                      continue;
                    // An unrecognized type is logged as an error and passed over without touching
                    // any counter.
                    default:
                      log.ErrorFormat("Unknown Pelvatra for SQL Server Rule Type ({0})", ruleType);
                      continue;
                  }
                }
              }
              catch (Exception e0) {
                // A conversion failure is counted both as failed and in rules, and the context is
                // reset before the next record.
                bku.failed++;
                rules++;
                log.ErrorFormat(" *** FAILED *** - {0} ({1})", ruleName, e0.ExceptionSimpleToString());
                EntityUtilities.ResetContext(context);
                continue;
              }
              // Only a new rule must be attached here. An existing one was loaded through this
              // context, so the changes made to it are picked up by SaveChanges. The
              // original-to-final name mapping is also recorded here only for new rules.
              if (add) {
                bku.definedRules[orgname.ToUpper()] = ruleName;
                context.omegasdkrules.Add(curRule);
              }
            }

            // Every rule that reaches this point, from either route, gets a mapping entry from its
            // source uuid and folder to the Omega uuid and folder. The entry is added before the
            // save, so it stays even when the save below fails or the run is a simulation.
            string atTopFolderPath = GetATFolderName(ruleType, ref atFolderNames);
            bku.gso.Add(new ImportBKUGSO() {
              name = ruleName,
              AT_object_uuid = gsoRuleCache.uuid,
              AT_object_folderPath = curRule.folderPath,
              AT_top_folderPath = atTopFolderPath,
              Omega_object_uuid = curRule.uuid,
              Omega_folder_uuid = nextDefinedSDKRuleGSO,
            });
            try {
              // In a simulation nothing is saved, yet the counts and log lines mirror a real run
              // with a (Simulation) tag. The added entities stay in the context until it is
              // disposed.
              if (!bSimulate) {
                // The header is initialized before the checksum is computed, so the stored
                // md5_checksum covers the header values that are saved.
                curRule.record_header.Initialize(false, null, false);
                curRule.record_header.md5_checksum = curRule.calculateCheckSum();
                // Writes everything the context holds for this record: the new or edited rule and,
                // on a sample overwrite, the deletion of the old one.
                context.SaveChanges();
                if (add) {
                  bku.added++;
                  log.InfoFormat("ADDED - {0}", ruleName);
                }
                else {
                  bku.updated++;
                  log.InfoFormat("UPDATED - {0}", ruleName);
                }
              }
              else {
                if (add) {
                  bku.added++;
                  log.InfoFormat("(Simulation) ADDED - {0}", ruleName);
                }
                else {
                  bku.updated++;
                  log.InfoFormat("(Simulation) UPDATED - {0}", ruleName);
                }
              }
            }
            catch (Exception e) {
              // A save failure is counted as failed, and the context is reset so the next record
              // starts from it again.
              bku.failed++;
              log.ErrorFormat(" *** FAILED *** - {0} ({1})", ruleName, e.ExceptionSimpleToString());
              EntityUtilities.ResetContext(context);
            }
            // Reached after every save attempt, whether it succeeded or failed, and in simulation
            // too.
            rules++;
          }

          // A summary line only; the detailed counts are kept in bku.
          if (rules == 0)
            log.Info("No records are imported");
          else if (rules == 1)
            log.Info("One record are imported");
          else
            log.InfoFormat("Total of {0:n0} records are imported", rules);
        }

        // Done
        return true;
      }
      catch (Exception e) {
        // An error reaching here stops the remaining records, and the counts gathered so far are
        // still published by the finally block.
        log.ErrorFormat("*** FAILED *** Importing Pelvatra for SQL Server Rules ({0})", e.ExceptionSimpleToString());
        return false;
      }
      finally {
        // Done
        _host.bku = new ImportBKUSummary(bku);
      }
    }

    /// <summary>
    /// Makes curRule hold an entity of type T for the rule being converted. When add is true it
    /// creates a new T with a fresh uuid and the final name; otherwise it keeps the existing entity
    /// if that already is a T. An existing rule of another type is left alone and false is returned
    /// after a SKIPPED log line, and the caller moves on without changing any bku counter. On
    /// success, gsoRuleCache.FillRuleBaseInfo receives the entity and folderUuid, for new and
    /// existing rules alike, before the caller's type-specific step.
    /// </summary>
    private bool PrepareImportedATRule<T>(ref OmegaSDKRuleTable curRule, bool add, string ruleName, RSCache gsoRuleCache, Guid folderUuid) where T : OmegaSDKRuleTable, new() {
      if (add) {
        curRule = new T() { uuid = Guid.NewGuid(), name = ruleName };
      }
      else if (!(curRule is T)) {
        log.InfoFormat("SKIPPED - {0} (Unmatched Rule Type)", ruleName);
        return false;
      }
      gsoRuleCache.FillRuleBaseInfo(curRule, folderUuid);
      return true;
    }

    /// <summary>
    /// Reads the whole bundled JSON file named fileName, deserializes it as a list of T, and
    /// returns the first entry whose name equals sampleRuleName exactly (ordinal, case-sensitive),
    /// or null when none does. The file is read again on every call, so each record gets its own
    /// freshly deserialized object that the caller can rename and add on its own.
    /// </summary>
    private T LoadSampleATRule<T>(string fileName, string sampleRuleName) where T : OmegaSDKRuleTable {
      using (var tr = GetJsonStreamReader("PelvatraOmegaforSQLServer", fileName)) {
        string masterData = tr.ReadToEnd();
        return JsonConvert.DeserializeObject<List<T>>(masterData).Where(m => m.name == sampleRuleName).FirstOrDefault();
      }
    }

    /// <summary>
    /// Parses the leading tab-separated field of RULE_DEF_1 as an integer, so "80\t..." gives 80.
    /// Any exception, such as a non-numeric or out-of-range field, is swallowed and yields null,
    /// which tells the caller to keep the sample's threshold.
    /// </summary>
    private static int? ReadATRuleThreshold(RSCache gsoRuleCache) {
      try {
        var valStrings = gsoRuleCache.GetStringValue("RULE_DEF_1").Split('\t').ToList();
        return int.Parse(valStrings[0]);
      }
      catch {
        return null;
      }
    }

    /// <summary>
    /// Finds the first comparison of the form Numeric(...) &lt;operator&gt; &lt;digits&gt; in
    /// RuleCondition and swaps its digits for value, leaving the operator and expression as they
    /// were. When no such comparison exists, the condition stays unchanged.
    /// </summary>
    private static void ApplyATRuleThreshold(OmegaSDKRuleSQLQueryTable rule, int value) {
      // The operator alternatives are tried left to right. For "Less Than Or Equal 5", "Less Than"
      // matches first, then fails at the space-and-digits part, and the engine backtracks to the
      // longer alternative. Group 2 is always the number.
      var m = Regex.Match(rule.RuleCondition, @"Numeric\(.+\) (Less Than|Less Than Or Equal|Equal|Greater Than|Greater Than Or Equal|Not Equal) (\d+)");
      if (m?.Success == true) {
        var org = m.Groups[0].Value;
        var num = m.Groups[2].Value;
        // Group indexes count from the start of RuleCondition, so m.Index is subtracted to get the
        // offset inside the matched text. Example: the match "Numeric(x) Greater Than 90" with
        // value 75 gives offset 24 and number length 2, so newStr is "Numeric(x) Greater Than 75".
        var newStr = org.Substring(0, m.Groups[2].Index - m.Index) + value.ToString() + org.Substring(m.Groups[2].Index - m.Index + num.Length);
        // String.Replace substitutes every occurrence of the matched text, so an identical
        // comparison elsewhere in the condition changes too.
        rule.RuleCondition = rule.RuleCondition.Replace(org, newStr);
      }
    }
  }
}
