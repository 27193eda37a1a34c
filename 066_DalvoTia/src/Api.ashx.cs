/*
 * Builds a name-sorted list of rule summaries, as OmegaDbObject records, for one rule kind chosen
 * by a type string, or for every rule when the string is "*", null or empty. Each named kind
 * queries its own rule table through PelvatraOmega_COPIA.Query, with the baseline rule table as a
 * second type argument, and copies the same header fields into a summary whose type label is fixed
 * to the case label. The five Unix-family kinds share OmegaRuleUnixTable and are told apart only
 * by the row's numeric category. The wildcard path instead reads the baseline table alone and asks
 * GetRuleTypeString for each row's label. A type string that matches no case raises
 * MyUserException instead of returning an empty list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

using System.Linq.Expressions;
using System.Data.Entity.Infrastructure;

using BrireVia;
using TelbeTia;
using RalriTor;
using DrareVel;

using ObnoLia;
using TorsaTor;
using TorsaTor.Models;

using AAM_DAL;
using AAM_DATA;

using AAMWebApiData;


namespace DalvoTia {
    public partial class Api {
        /// <summary>
        /// Returns summaries sorted by name for the requested kind. The list can be empty when the
        /// query yields no rows, but the method never returns null, because every non-throwing
        /// branch assigns a list built with ToList or filled in place.
        /// </summary>
        public List<OmegaDbObject> GetList(String type) {
            // This starting list reaches the caller only through the "*" branch, which fills it in
            // place. Every named branch replaces it with the result of its own query chain.
            List<OmegaDbObject> dbObjectList = new List<OmegaDbObject>();

            // Null and empty are both treated as the wildcard, so GetList(null) and GetList("")
            // return the same full listing as GetList("*"). This runs before ToUpper, so a null
            // value never reaches that call.
            if (String.IsNullOrEmpty(type)) {
                type = "*";
            }

            // Matching ignores case because the switch uses the upper-cased copy, so "sla", "Sla"
            // and "SLA" all select the SLA branch. The variable type itself is not reassigned, so
            // later uses still see the caller's casing. No trimming is done, so a value with
            // surrounding spaces matches no case.
            switch (type.ToUpper()) {
                // The wildcard is the only branch that queries the baseline table without a
                // rule-specific table as the first type argument, so it is not limited to one
                // kind.
                case "*":
                    // Rows are read one at a time into the list, rather than projected in one
                    // chain like the named branches, because each row's label needs a call to
                    // GetRuleTypeString. Every branch passes null as the query argument.
                    foreach (var mRule in PelvatraOmega_COPIA.Query<OmegaBaselineRuleTable>(null)) {
                        // Every field except type is copied exactly as in the named branches. The
                        // record_header creation and modification values are flattened onto the
                        // summary. The label comes from GetRuleTypeString, so its wording depends
                        // on that method, not on the case labels below.
                        OmegaDbObject dm = new OmegaDbObject {
                            uuid = mRule.uuid,
                            create_time_utc = mRule.record_header.create_time_utc,
                            create_domain = mRule.record_header.create_domain,
                            create_user = mRule.record_header.create_user,
                            modify_time_utc = mRule.record_header.modify_time_utc,
                            bundled = mRule.bundled,
                            name = mRule.name,
                            description = mRule.description,
                            folderPath = mRule.folderPath,
                            type = GetRuleTypeString(mRule)
                        };
                        // Rows are collected unsorted here. Ordering is applied once, after the
                        // loop.
                        dbObjectList.Add(dm);
                    }
                    // The sort runs on an in-memory List, so LINQ to Objects orders by name with
                    // the default string comparer. Rules with equal names keep the order in which
                    // the query returned them. The result is a new list that replaces the
                    // accumulated one.
                    dbObjectList = dbObjectList.OrderBy(m => m.name).ToList();
                    break;
                // From here on, each named branch uses the same pattern. It queries a
                // rule-specific table together with the baseline table, projects each row into a
                // summary whose type is the literal case label, then sorts by name. For example,
                // GetList("sla") produces summaries all labelled "SLA".
                case "SLA":
                    // The sort is applied after Select, so it orders on OmegaDbObject.name, which
                    // is a copy of the rule's own name. The row members read here, such as
                    // record_header, bundled and folderPath, are the same ones read from baseline
                    // rows in the wildcard branch.
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleSLATable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SLA"
                    }).OrderBy(m => m.name).ToList();
                    // Each branch ends with break. The only way out of the switch other than a
                    // break is the exception in the default case.
                    break;
                // PRINTER differs from SLA only in the first type argument, OmegaRulePrinterTable,
                // and in the literal label.
                case "PRINTER":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRulePrinterTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "PRINTER"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // Four AS400 kinds follow: status, performance, text and message queue. Each has
                // its own table type, so each query returns only rows of that one table.
                case "AS400_STATUS":
                    // The label "AS400_STATUS" is written out here rather than taken from the row.
                    // If the case label changes, this literal must change with it to keep the
                    // label equal to the requested type.
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleAS400StatusTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "AS400_STATUS"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // AS400_PERF reads OmegaRuleAS400PerfTable. It is not the same branch as
                // "PERFORMANCE" further down, which reads OmegaRulePerfTable.
                case "AS400_PERF":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleAS400PerfTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "AS400_PERF"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // AS400_TEXT reads OmegaRuleAS400TextTable and otherwise copies the same fields as
                // the other branches.
                case "AS400_TEXT":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleAS400TextTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "AS400_TEXT"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // AS400_MSGQ reads OmegaRuleAS400MsgQTable and is labelled "AS400_MSGQ".
                case "AS400_MSGQ":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleAS400MsgQTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "AS400_MSGQ"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // WUS reads OmegaRuleWUSTable. A request for "wus" in any casing lands here
                // because of the upper-casing in the switch.
                case "WUS":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleWUSTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "WUS"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // The case label is "REGISTRY", but the table type is OmegaRuleRegTable. Callers
                // must send the full word, because "REG" falls through to the default and throws.
                case "REGISTRY":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleRegTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "REGISTRY"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // CONNECT reads OmegaRuleConnectTable with the standard projection and name sort.
                case "CONNECT":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleConnectTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "CONNECT"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // FILE reads OmegaRuleFileTable. Its projection matches the other branches field
                // for field, though the closing brace is indented differently.
                case "FILE":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleFileTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject{ 
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "FILE"
                        }).OrderBy(m => m.name).ToList();
                    break;
                // COMMAND reads OmegaRuleCommandTable and is labelled "COMMAND".
                case "COMMAND":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleCommandTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "COMMAND"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // SSLCERT reads OmegaRuleSSLCertTable. The X509Certificates import is not used
                // anywhere in this method.
                case "SSLCERT":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleSSLCertTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SSLCERT"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // DOWN reads OmegaRuleDownTable and is labelled "DOWN".
                case "DOWN":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleDownTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "DOWN"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // SERVICE reads OmegaRuleServiceTable. It is distinct from "PROC" below, which
                // reads OmegaRuleProcTable.
                case "SERVICE":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleServiceTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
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
                    break;
                case "PROC":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleProcTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "PROC"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // The case label is "PERFORMANCE", not "PERF", for OmegaRulePerfTable. "PERF" is
                // not a case and throws.
                case "PERFORMANCE":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRulePerfTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "PERFORMANCE"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // PS reads OmegaRulePSTable and is labelled "PS".
                case "PS":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRulePSTable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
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
                    break;
                // WMI reads OmegaRuleWMITable. It is the last branch backed by a table of its own;
                // the remaining five share one table.
                case "WMI":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleWMITable, OmegaBaselineRuleTable>(null).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "WMI"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // LINUX, AIX, HPUX, SCO and SUNOS all query OmegaRuleUnixTable and differ only in
                // the category they keep: 0 for LINUX, 1 for SUNOS, 2 for AIX, 3 for HPUX and 4
                // for SCO. A Unix row with any other category value is returned by none of these
                // five branches.
                case "LINUX":
                    // The filter runs before Select because category is a member of the queried
                    // row and is not copied onto OmegaDbObject. Changing this code to filter after
                    // projecting would not compile.
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleUnixTable, OmegaBaselineRuleTable>(null).Where(m => m.category == 0).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "LINUX"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // Worked example: GetList("aix") upper-cases to "AIX" and keeps only rows whose
                // category is 2. Each kept row becomes a summary labelled "AIX", and the summaries
                // are returned sorted by name.
                case "AIX":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleUnixTable, OmegaBaselineRuleTable>(null).Where(m => m.category == 2).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "AIX"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // HPUX keeps category 3. Changing this number moves rules between kinds without
                // any error, so it must stay in step with the table's stored values.
                case "HPUX":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleUnixTable, OmegaBaselineRuleTable>(null).Where(m => m.category == 3).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "HPUX"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // SCO keeps category 4, the highest value any branch checks.
                case "SCO":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleUnixTable, OmegaBaselineRuleTable>(null).Where(m => m.category == 4).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SCO"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // SUNOS keeps category 1. It is listed after the others, but the order of case
                // labels in a switch does not affect which one matches.
                case "SUNOS":
                    dbObjectList = PelvatraOmega_COPIA.Query<OmegaRuleUnixTable, OmegaBaselineRuleTable>(null).Where(m => m.category == 1).Select(m => new OmegaDbObject {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SUNOS"
                    }).OrderBy(m => m.name).ToList();
                    break;
                // Reached by any non-empty string that is not one of the labels above once
                // upper-cased, for example "FOO", "REG" or "linux " with a trailing space.
                default:
                    // The exception receives the caller's original string, not the upper-cased
                    // copy. No list is returned in this case, so callers that can send arbitrary
                    // type strings must be ready to handle MyUserException.
                    throw new MyUserException("Rule type '{0} is not supported", type);
            }
            // Every branch that does not throw reaches this point with a list sorted by name. The
            // list may be empty when the query, or the category filter on the Unix kinds, matches
            // no rows.
            return dbObjectList;
        }
    }
}
