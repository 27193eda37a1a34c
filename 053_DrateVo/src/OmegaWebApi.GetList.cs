/*
 * Lists the stored rule records as flat OmegaDbObject summaries, either all of them or only those
 * of one named kind. GetList first normalises the requested kind: null or empty becomes "*", and
 * the value is upper-cased for matching. A switch then picks one branch. The "*" branch queries
 * OmegaSDKRuleTable alone and labels each row through GetRuleTypeString. Every other branch
 * queries a kind-specific table paired with OmegaSDKRuleTable and stamps its own label on each
 * row. All branches copy the same identity, header and folder fields, sort by name and return a
 * new list, and an unmatched kind raises MyUserException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrareVel;
using TellaVo;
using System.IO.Compression;
using SolraNix;
using SupportWebApiData = JalreTec;
using System.Dynamic;
using BrireVia;
using RalriTor;

namespace DrateVo
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Returns a collection OmegaDbObject type.
        /// </summary>
        /// <param name="type">A string corresponding to the desired type.</param>
        /// <returns>A collection of OmegaDbObject.</returns>
        public List<OmegaDbObject> GetList(string type)
        {
            // Only the "*" branch fills and sorts this list. Every other branch builds its result
            // in one Select/OrderBy/ToList chain and returns that directly, so this instance
            // matters only when everything is requested.
            List<OmegaDbObject> lst = new List<OmegaDbObject>();
            // Null or empty selects everything, so GetList(null) and GetList("") both become "*"
            // and reach the base-table branch. Whitespace is not empty: " " stays as it is,
            // matches no label and ends in the default branch, which throws.
            if(String.IsNullOrEmpty(type)) type = "*";
            // Matching uses an upper-cased copy, so "ps", "Ps" and "PS" all pick the same branch.
            // The variable type keeps the caller's casing, and that is what the default branch
            // reports. Labels are compared whole, never as prefixes, so "UNDOTABLESPACE" does not
            // catch "UNDOTABLESPACEFREEPCT"; every longer label needs and has its own case.
            switch(type.ToUpper()){
                // Reached by an explicit "*" or by a null or empty argument after the defaulting
                // above. No other value leads here, because "*" is the only non-alphabetic label.
                case "*":
                    // Unlike every later branch, Query gets only OmegaSDKRuleTable as its type
                    // argument. The branch therefore does not fix the kind of the rows, so the
                    // kind has to be worked out per row below. The null argument is the same one
                    // every branch passes.
                    IEnumerable<OmegaSDKRuleTable> e = PelvatraOmegaforOracle_COPIA.Query<OmegaSDKRuleTable>(null);
                    // One summary is built per returned row. If the query yields no rows, lst
                    // stays empty and the method returns an empty list, not null.
                    foreach (var m in e)
                    {
                        // Reads record_header for four of the fields, so every row needs a
                        // non-null header; otherwise a NullReferenceException aborts the whole
                        // call and no partial list is returned. The label comes from
                        // GetRuleTypeString(m) for each row instead of a fixed literal, which is
                        // the only mapping difference from the other branches.
                        OmegaDbObject p = new OmegaDbObject()
                        {
                            uuid = m.uuid,
                            create_time_utc = m.record_header.create_time_utc,
                            create_domain = m.record_header.create_domain,
                            create_user = m.record_header.create_user,
                            modify_time_utc = m.record_header.modify_time_utc,
                            bundled = m.bundled,
                            name = m.name,
                            description = m.description,
                            folderPath = m.folderPath,
                            type = GetRuleTypeString(m)
                        };
                        // Rows are appended in the order Query yields them. That order only shows
                        // in the result for rows whose names are equal, because the sort below
                        // keeps ties in place.
                        lst.Add(p);
                    }
                    // OrderBy is a stable sort using the default string comparer, which compares
                    // by the current culture and puts a null name before any non-null one. For
                    // names "b", null, "a" the result order is null, "a", "b". ToList yields a new
                    // list, separate from lst.
                    return lst.OrderBy(m => m.name).ToList(); ;
                // From here on, each case pairs a kind-specific table type with OmegaSDKRuleTable
                // in Query. Each stamps every row with a literal identical to its own label, so
                // the type of a returned object reads the same as the label that chose the branch.
                // For example, GetList("service") returns objects whose type is "SERVICE".
                case "SERVICE":
                    // OmegaSDKRuleServiceTable, like the PS table type below, is named without a
                    // namespace and resolves through the using directives. The later branches
                    // spell out WellaFen.Models instead. The mapping copies the same nine fields
                    // as the "*" branch, then sorts by name and materialises in one expression.
                    return PelvatraOmegaforOracle_COPIA.Query<OmegaSDKRuleServiceTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                            {
                                uuid = m.uuid,
                                create_time_utc = m.record_header.create_time_utc,
                                create_domain = m.record_header.create_domain,
                                create_user = m.record_header.create_user,
                                modify_time_utc = m.record_header.modify_time_utc,
                                bundled = m.bundled,
                                name = m.name,
                                description = m.description,
                                folderPath = m.folderPath,
                                type = "SERVICE"
                            }).OrderBy(m => m.name).ToList();
                // Exact two-letter label: "p" upper-cases to "P" and "psx" to "PSX", and neither
                // matches, so both fall to the default branch and throw.
                case "PS":
                    // ToList forces the query to run before returning. Any error raised by Query
                    // or by a row without record_header therefore surfaces inside GetList, not
                    // later while the caller enumerates.
                    return PelvatraOmegaforOracle_COPIA.Query<OmegaSDKRulePSTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "PS"
                    }).OrderBy(m => m.name).ToList();
                // Matches only the bare word. DATAFILESIZEBYFILENAME, DATAFILESIZEBYTABLESPACE,
                // DATAFILEFREESPACE and DATAFILEOFFLINE are separate cases, each with its own
                // table type.
                case "DATAFILE":
                    // First branch whose table type carries the WellaFen.Models qualifier. The
                    // copied fields, the fixed label and the name sort are the same as in the
                    // SERVICE branch.
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleDataFileTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "DATAFILE"
                    }).OrderBy(m => m.name).ToList();
                // Paired with DATAFILESIZEBYTABLESPACE below; the two differ only in the last word
                // of the label and in the table type queried.
                case "DATAFILESIZEBYFILENAME":
                    // Rows come from OmegaSDKRuleDataFileSizeByFileNameTable and are labelled with
                    // exactly the string that selected this case.
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleDataFileSizeByFileNameTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "DATAFILESIZEBYFILENAME"
                    }).OrderBy(m => m.name).ToList();
                // Sibling of the by-file-name case above. "datafilesizebytablespace" upper-cases
                // to this label and selects OmegaSDKRuleDataFileSizeByTablespaceTable.
                case "DATAFILESIZEBYTABLESPACE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleDataFileSizeByTablespaceTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "DATAFILESIZEBYTABLESPACE"
                    }).OrderBy(m => m.name).ToList();
                // First of four labels that start with TEMPORARYTABLESPACE. Because matching is
                // exact, this one answers only the full SIZEBYTABLESPACE form, not the bare
                // TEMPORARYTABLESPACE case further down.
                case "TEMPORARYTABLESPACESIZEBYTABLESPACE":
                    // Queries OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable. The result is
                    // sorted by name like every other branch, so callers can rely on name order
                    // whatever kind they ask for.
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "TEMPORARYTABLESPACESIZEBYTABLESPACE"
                    }).OrderBy(m => m.name).ToList();
                // Distinct from DATAFILE and DATAFILEOFFLINE. Only the exact string
                // DATAFILEFREESPACE, in any input casing, selects this branch.
                case "DATAFILEFREESPACE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleDataFileFreeSpaceTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "DATAFILEFREESPACE"
                    }).OrderBy(m => m.name).ToList();
                // Ends in FREEPCTBYTABLESPACE, while the case at 188 ends in FREESPACEPCT. The two
                // labels are easy to confuse but lead to different table types.
                case "TEMPORARYTABLESPACEFREEPCTBYTABLESPACE":
                    // The table type is spelled
                    // OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable, with a capital S in
                    // TableSpace. The label stamped on the rows is still the all-upper label of
                    // this case.
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "TEMPORARYTABLESPACEFREEPCTBYTABLESPACE"
                    }).OrderBy(m => m.name).ToList();
                // Only label here that ends in EXTENTSPERCENTAGE. It is paired with
                // OmegaSDKRuleTablespaceExtentsPercentageTable.
                case "TABLESPACEEXTENTSPERCENTAGE":
                    // Same copy of uuid, header times, creator, bundled flag, name, description
                    // and folder path as every other branch. Only the table type and the stamped
                    // label change.
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleTablespaceExtentsPercentageTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "TABLESPACEEXTENTSPERCENTAGE"
                    }).OrderBy(m => m.name).ToList();
                // The bare TEMPORARYTABLESPACE label. It is placed after two longer labels that
                // share its prefix, which has no effect, because a C# switch on strings picks the
                // one equal label regardless of case order.
                case "TEMPORARYTABLESPACE":
                    // Queries OmegaSDKRuleTemporaryTablespaceTable and stamps
                    // "TEMPORARYTABLESPACE", so the objects from this branch and from the longer
                    // TEMPORARYTABLESPACE... branches can be told apart by type.
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "TEMPORARYTABLESPACE"
                    }).OrderBy(m => m.name).ToList();
                // Longest of the temporary-tablespace labels. Compare the FREEPCTBYTABLESPACE case
                // at 146, which uses a different table type.
                case "TEMPORARYTABLESPACEFREESPACEPCT":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "TEMPORARYTABLESPACEFREESPACEPCT"
                    }).OrderBy(m => m.name).ToList();
                // Bare undo label. The three longer UNDOTABLESPACE... labels below are separate
                // cases and are not reached from here.
                case "UNDOTABLESPACE":
                    // Rows from OmegaSDKRuleUndoTablespaceTable. An empty table gives an empty
                    // list, since Select and ToList over no rows produce a list with zero items,
                    // not null.
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleUndoTablespaceTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "UNDOTABLESPACE"
                    }).OrderBy(m => m.name).ToList();
                // Undo counterpart of the temporary SIZEBYTABLESPACE case. It maps to
                // OmegaSDKRuleUndoTablespaceSizeByTablespaceTable.
                case "UNDOTABLESPACESIZEBYTABLESPACE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleUndoTablespaceSizeByTablespaceTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "UNDOTABLESPACESIZEBYTABLESPACE"
                    }).OrderBy(m => m.name).ToList();
                // Exactly UNDOTABLESPACEFREEPCT. Adding BYTABLESPACE selects the next case
                // instead.
                case "UNDOTABLESPACEFREEPCT":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleUndoTablespaceFreePCTTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "UNDOTABLESPACEFREEPCT"
                    }).OrderBy(m => m.name).ToList();
                // The longest undo label, distinct from UNDOTABLESPACEFREEPCT above by its
                // BYTABLESPACE suffix.
                case "UNDOTABLESPACEFREEPCTBYTABLESPACE":
                    // Queries OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable, spelled with a
                    // lower-case s in Tablespace, unlike the temporary-tablespace type at 147.
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "UNDOTABLESPACEFREEPCTBYTABLESPACE"
                    }).OrderBy(m => m.name).ToList();
                // Pairs with DATAFILEOFFLINE further down; each OFFLINE label has its own table
                // type.
                case "TABLESPACEOFFLINE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleTablespaceOfflineTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "TABLESPACEOFFLINE"
                    }).OrderBy(m => m.name).ToList();
                // Matches TABLELOGFILESIZE only. Neither TABLECOUNT nor TABLESPACEOFFLINE overlaps
                // it, because matching is on the whole string.
                case "TABLELOGFILESIZE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleTableLogFileSizeTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "TABLELOGFILESIZE"
                    }).OrderBy(m => m.name).ToList();
                // Selects OmegaSDKRulePartitionTableFreeSpaceTable. Objects come back labelled
                // PARTITIONTABLEFREESPACE.
                case "PARTITIONTABLEFREESPACE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRulePartitionTableFreeSpaceTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "PARTITIONTABLEFREESPACE"
                    }).OrderBy(m => m.name).ToList();
                // One of two labels beginning with ORACLE; ORACLELOGON near the end is a separate
                // case.
                case "ORACLEQUERY":
                    // Same null argument to Query as every branch; the kind is chosen only by the
                    // first type argument, OmegaSDKRuleOracleQueryTable.
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleOracleQueryTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "ORACLEQUERY"
                    }).OrderBy(m => m.name).ToList();
                // First of three CPUUSAGE labels (PARSE, EXCESSIVE, RECURSIVE). Each one queries
                // its own table type.
                case "PARSECPUUSAGE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleParseCPUUsageTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "PARSECPUUSAGE"
                    }).OrderBy(m => m.name).ToList();
                // The EXCESSIVE prefix is shared with EXCESSIVEEXECUTIONTIME and
                // EXCESSIVEQUERYPARSETIME. Only the full label EXCESSIVECPUUSAGE lands here.
                case "EXCESSIVECPUUSAGE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleExcessiveCPUUsageTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "EXCESSIVECPUUSAGE"
                    }).OrderBy(m => m.name).ToList();
                // Last CPU label; it maps to OmegaSDKRuleRecursiveCPUUsageTable.
                case "RECURSIVECPUUSAGE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleRecursiveCPUUsageTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "RECURSIVECPUUSAGE"
                    }).OrderBy(m => m.name).ToList();
                // MEMORYUSAGE stands alone; the various CACHEUSAGE labels further down are
                // separate cases.
                case "MEMORYUSAGE":
                    // As in every branch, the sort key is name alone. Two rules with the same name
                    // keep the order Query returned them in, because OrderBy is stable.
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleMemoryUsageTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "MEMORYUSAGE"
                    }).OrderBy(m => m.name).ToList();
                // One of two NOWAITRATIO labels. Its sibling REDONOWAITRATIO comes next.
                case "BUFFERNOWAITRATIO":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleBufferNowaitRatioTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "BUFFERNOWAITRATIO"
                    }).OrderBy(m => m.name).ToList();
                // Chosen by REDONOWAITRATIO in any casing, e.g. "RedoNowaitRatio".
                case "REDONOWAITRATIO":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleRedoNowaitRatioTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "REDONOWAITRATIO"
                    }).OrderBy(m => m.name).ToList();
                // Only RATIO label that starts with SOFTPARSE. Compare SORTTODISKRATIO further
                // down.
                case "SOFTPARSERATIO":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleSoftParseRatioTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SOFTPARSERATIO"
                    }).OrderBy(m => m.name).ToList();
                // Selects OmegaSDKRulePhysicalReadsTable. An input such as "physicalreads"
                // upper-cases to this label.
                case "PHYSICALREADS":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRulePhysicalReadsTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "PHYSICALREADS"
                    }).OrderBy(m => m.name).ToList();
                // Plain single-word label; it maps to OmegaSDKRuleBusyServerTable.
                case "BUSYSERVER":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleBusyServerTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "BUSYSERVER"
                    }).OrderBy(m => m.name).ToList();
                // Distinct from PROCESSCOUNT and PARALLELPROCESSING despite the shared wording.
                // The switch compares whole strings only.
                case "AVAILABLEPROCESSPERCENTAGE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleAvailableProcessPercentageTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "AVAILABLEPROCESSPERCENTAGE"
                    }).OrderBy(m => m.name).ToList();
                // Second EXCESSIVE label; it queries OmegaSDKRuleExcessiveExecutionTimeTable.
                case "EXCESSIVEEXECUTIONTIME":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleExcessiveExecutionTimeTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "EXCESSIVEEXECUTIONTIME"
                    }).OrderBy(m => m.name).ToList();
                // Third EXCESSIVE label. The PARSE in it is unrelated to the PARSECPUUSAGE and
                // SOFTPARSERATIO cases as far as matching goes.
                case "EXCESSIVEQUERYPARSETIME":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleExcessiveQueryParseTimeTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "EXCESSIVEQUERYPARSETIME"
                    }).OrderBy(m => m.name).ToList();
                // First of three CACHEUSAGE labels: BUFFER, LIBRARY and DICTIONARY.
                case "BUFFERCACHEUSAGE":
                    // The objects carry the label BUFFERCACHEUSAGE, not BUFFERNOWAITRATIO, even
                    // though both tables have Buffer in their type names.
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleBufferCacheUsageTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "BUFFERCACHEUSAGE"
                    }).OrderBy(m => m.name).ToList();
                // Maps to OmegaSDKRuleLibraryCacheUsageTable.
                case "LIBRARYCACHEUSAGE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleLibraryCacheUsageTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "LIBRARYCACHEUSAGE"
                    }).OrderBy(m => m.name).ToList();
                // Last CACHEUSAGE label; it selects OmegaSDKRuleDictionaryCacheUsageTable.
                case "DICTIONARYCACHEUSAGE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleDictionaryCacheUsageTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "DICTIONARYCACHEUSAGE"
                    }).OrderBy(m => m.name).ToList();
                // LONGSESSIONUSAGE and LONGESTBLOCKEDSESSION share only a prefix and are separate
                // cases.
                case "LONGSESSIONUSAGE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleLongSessionUsageTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "LONGSESSIONUSAGE"
                    }).OrderBy(m => m.name).ToList();
                // First of several COUNT labels (SESSION, BADFILE, OWNER, TABLE, PROCESS,
                // CONTROLFILE). Each has its own table type.
                case "SESSIONCOUNT":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleSessionCountTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SESSIONCOUNT"
                    }).OrderBy(m => m.name).ToList();
                // First of three SYSTEMGLOBALAREA labels, ending in DBBUFFER, REDOBUFFER and
                // VARIABLE respectively.
                case "SYSTEMGLOBALAREADBBUFFER":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaDBBufferTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SYSTEMGLOBALAREADBBUFFER"
                    }).OrderBy(m => m.name).ToList();
                // Differs from the DBBUFFER label above only in REDO. Both upper-case from
                // mixed-case input before matching.
                case "SYSTEMGLOBALAREAREDOBUFFER":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaRedoBufferTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SYSTEMGLOBALAREAREDOBUFFER"
                    }).OrderBy(m => m.name).ToList();
                // Last SYSTEMGLOBALAREA label; it maps to
                // OmegaSDKRuleSystemGlobalAreaVariableTable.
                case "SYSTEMGLOBALAREAVARIABLE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleSystemGlobalAreaVariableTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SYSTEMGLOBALAREAVARIABLE"
                    }).OrderBy(m => m.name).ToList();
                // Selects OmegaSDKRuleParallelProcessingTable. The objects are labelled
                // PARALLELPROCESSING.
                case "PARALLELPROCESSING":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleParallelProcessingTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "PARALLELPROCESSING"
                    }).OrderBy(m => m.name).ToList();
                // Distinct from CONTROLFILECOUNT, although both count files by name; each picks
                // its own table.
                case "BADFILECOUNT":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleBadFileCountTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "BADFILECOUNT"
                    }).OrderBy(m => m.name).ToList();
                // Single label for OmegaSDKRuleDatabaseModeTable.
                case "DATABASEMODE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleDatabaseModeTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "DATABASEMODE"
                    }).OrderBy(m => m.name).ToList();
                // Maps to OmegaSDKRuleLogonTriggerStatusTable. ORACLELOGON at the end is a
                // different case.
                case "LOGONTRIGGERSTATUS":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleLogonTriggerStatusTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "LOGONTRIGGERSTATUS"
                    }).OrderBy(m => m.name).ToList();
                // Selects OmegaSDKRuleObjectNameTable. The returned objects are labelled
                // OBJECTNAME.
                case "OBJECTNAME":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleObjectNameTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "OBJECTNAME"
                    }).OrderBy(m => m.name).ToList();
                // One of two BACKUP labels; BACKUPPENDING follows after OWNERCOUNT.
                case "BACKUPCRASHED":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleBackupCrashedTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "BACKUPCRASHED"
                    }).OrderBy(m => m.name).ToList();
                // COUNT label paired with OmegaSDKRuleOwnerCountTable.
                case "OWNERCOUNT":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleOwnerCountTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "OWNERCOUNT"
                    }).OrderBy(m => m.name).ToList();
                // Second BACKUP label; it queries OmegaSDKRuleBackupPendingTable.
                case "BACKUPPENDING":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleBackupPendingTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "BACKUPPENDING"
                    }).OrderBy(m => m.name).ToList();
                // TABLECOUNT only. Inputs such as "tablecount" or "TableCount" reach it after
                // upper-casing.
                case "TABLECOUNT":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleTableCountTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "TABLECOUNT"
                    }).OrderBy(m => m.name).ToList();
                // Differs from AVAILABLEPROCESSPERCENTAGE; exact matching keeps the two apart.
                case "PROCESSCOUNT":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleProcessCountTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "PROCESSCOUNT"
                    }).OrderBy(m => m.name).ToList();
                // Upper-case label for a table type spelled OmegaSDKRuleDatafileOfflineTable, with
                // a lower-case f in Datafile unlike the other DataFile types.
                case "DATAFILEOFFLINE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleDatafileOfflineTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "DATAFILEOFFLINE"
                    }).OrderBy(m => m.name).ToList();
                // Only label ending in TODISKRATIO; it maps to OmegaSDKRuleSortToDiskRatioTable.
                case "SORTTODISKRATIO":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleSortToDiskRatioTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SORTTODISKRATIO"
                    }).OrderBy(m => m.name).ToList();
                // Last COUNT label; it selects OmegaSDKRuleControlFileCountTable.
                case "CONTROLFILECOUNT":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleControlFileCountTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "CONTROLFILECOUNT"
                    }).OrderBy(m => m.name).ToList();
                // Short single-word label, queried through OmegaSDKRuleActivityTable.
                case "ACTIVITY":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleActivityTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "ACTIVITY"
                    }).OrderBy(m => m.name).ToList();
                // BLOCKEDSESSION and LONGESTBLOCKEDSESSION share a suffix, not a prefix. Exact
                // matching sends each to its own table.
                case "BLOCKEDSESSION":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleBlockedSessionTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "BLOCKEDSESSION"
                    }).OrderBy(m => m.name).ToList();
                // Selects OmegaSDKRuleLongestBlockedSessionTable and labels rows
                // LONGESTBLOCKEDSESSION.
                case "LONGESTBLOCKEDSESSION":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleLongestBlockedSessionTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "LONGESTBLOCKEDSESSION"
                    }).OrderBy(m => m.name).ToList();
                // Maps to OmegaSDKRuleSequenceTable.
                case "SEQUENCE":
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleSequenceTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SEQUENCE"
                    }).OrderBy(m => m.name).ToList();
                // Last supported label. Adding a new kind means adding a case here with its table
                // type and a matching literal for type.
                case "ORACLELOGON":
                    // The result is sorted by name and returned as a new list, like every branch
                    // above; nothing is cached between calls, so each call queries again.
                    return PelvatraOmegaforOracle_COPIA.Query<WellaFen.Models.OmegaSDKRuleOracleLogonTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject()
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "ORACLELOGON"
                    }).OrderBy(m => m.name).ToList();
                // Reached by any upper-cased value that has no case. For example, "Foo" becomes
                // "FOO" and matches nothing, so no query runs.
                default:
                    // Passes the caller's original type, not the upper-cased copy, alongside the
                    // message, so GetList("Foo") reports "Foo". The method ends here by throwing
                    // and returns nothing for an unknown kind.
                    throw new MyUserException("Rule type '{0} is not supported",type );

            }

        }
    }
}
