/*
 * Lists rule records as flat OmegaDbObject summaries, sorted by name: either every rule or only
 * the rules of one named kind. GetList turns a null or empty kind into "*", upper-cases it and
 * switches on the result. The "*" path walks the base rule table alone and asks GetRuleTypeString
 * for each row's kind label. Every other path queries one specialised rule table paired with
 * OmegaSDKRuleTable and stamps the case's own label as the kind. All paths copy the same identity,
 * audit and folder fields and return a new list, and an unrecognized kind raises MyUserException.
 */
using DrareVel;
using BrireVia;
using RalriTor;
using TellaVo;
using PelsaLio;
using TaltaDex;
using PelvatraOmegaforSQLServer_DATA.Models;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelteBex
{
    /// <summary>
    /// Provides a way to work with Omega and Performance database from service-oriented applications.
    /// </summary>
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region Common Methods

        /// <summary>
        /// Returns rule summaries for the kind named by type. For example, "sqlJob" becomes
        /// "SQLJOB" after ToUpper and hits that case, which yields every SQL job rule labelled
        /// "SQLJOB", sorted by name. Null or "" yields every rule. " " or an unknown word such as
        /// "foo" reaches the default and throws, because neither counts as empty.
        /// </summary>
        public List<OmegaDbObject> GetList(string type)
        {
            // Accumulator used only by the "*" branch, which fills it row by row before sorting.
            // The typed branches build their lists straight from their query chains and never add
            // to it.
            var results = new List<OmegaDbObject>();

            // Null and empty both mean all rules. This reassignment has to come before the ToUpper
            // call below, which would throw NullReferenceException on a null type.
            if (String.IsNullOrEmpty(type))
                type = "*";

            // Upper-casing lets the case labels match however the caller capitalizes, so
            // "performance" and "Performance" both select the PERFORMANCE branch. The default case
            // reports the original type, not this upper-cased copy.
            switch (type.ToUpper())
            {
                // All-rules path. It is the only branch that reads the base rule table on its own,
                // and the only one whose kind label is worked out per row rather than fixed.
                case "*":
                    // Query<OmegaSDKRuleTable>() is enumerated with foreach, so each row's
                    // properties are read in memory in the initializer below. A row whose
                    // record_header is null would raise NullReferenceException there.
                    foreach (var rule in PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleTable>())
                    {
                        // Copies uuid, four audit values from record_header, the bundled flag,
                        // name, description and folderPath. Type is filled from GetRuleTypeString
                        // for this row, because this branch mixes every kind in one list.
                        OmegaDbObject obj = new OmegaDbObject
                        {
                            uuid = rule.uuid,
                            create_time_utc = rule.record_header.create_time_utc,
                            create_domain = rule.record_header.create_domain,
                            create_user = rule.record_header.create_user,
                            modify_time_utc = rule.record_header.modify_time_utc,
                            bundled = rule.bundled,
                            name = rule.name,
                            description = rule.description,
                            folderPath = rule.folderPath,
                            type = GetRuleTypeString(rule)
                        };

                        // Rows are appended in the order the query yields them, and ordering is
                        // applied only after all of them are collected.
                        results.Add(obj);
                    }
                    // OrderBy returns a new sorted sequence rather than sorting results in place,
                    // and ToList copies it into the list that is returned. OrderBy is stable, so
                    // two rules both named "Backup" keep their query order relative to each other.
                    return results.OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Typed path for service rules. This branch and every later one has the same
                // shape: query a specific table together with OmegaSDKRuleTable, project each row,
                // sort by name, return.
                case "SERVICE":
                    // The two-type Query call pairs the service table with the base rule table and
                    // takes null as its only argument. The rows it returns expose the base fields
                    // read below. Type is the literal "SERVICE" rather than a per-row lookup, so
                    // every entry from this branch carries the same label.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleServiceTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Performance rules, reached for any casing of "performance".
                case "PERFORMANCE":
                    // ToList enumerates the whole chain before returning. Any failure while
                    // reading rows or projecting them therefore surfaces inside GetList, not later
                    // in the caller.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRulePerfTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "PERFORMANCE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // The upper-cased input must be exactly these two letters, so "ps" works but "p s"
                // does not.
                case "PS":
                    // Entries here are labelled "PS", the same string as the case label. A caller
                    // can pass an entry's type back into GetList and land in this branch again;
                    // the same holds for every typed branch.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRulePSTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // SQL query rules, paired with the base table in the same way as the other typed
                // branches.
                case "SQLQUERY":
                    // An empty table gives an empty list here, not an exception. In GetList only
                    // an unrecognized type throws.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleSQLQueryTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "SQLQUERY"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // SQL logon rules.
                case "SQLLOGON":
                    // OrderBy on a string key uses the default string comparer, so the order
                    // follows the current culture's comparison rather than ordinal order. Entries
                    // with a null name sort first.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleSQLLogonTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "SQLLOGON"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // SQL job rules.
                case "SQLJOB":
                    // Each call builds new OmegaDbObject instances. Assigning to a property of a
                    // returned entry does not change the row the query produced.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleSQLJobTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "SQLJOB"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Concurrent user rules.
                case "CONCURRENTUSER":
                    // The projection reads only uuid, record_header, bundled, name, description
                    // and folderPath. The entry therefore carries nothing particular to this rule
                    // kind except the label "CONCURRENTUSER".
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleConcurrentUserTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "CONCURRENTUSER"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // SQL lock rules.
                case "SQLLOCK":
                    // A new rule kind needs a branch of this shape with its own table pair and
                    // label. Without one, requests for that kind fall to the default and throw.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleSQLLockTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "SQLLOCK"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // SQL deadlock rules, separate from the SQLLOCK branch above, since each label
                // selects exactly one table pair.
                case "SQLDEADLOCK":
                    // The audit data copied is four values from record_header: create_time_utc,
                    // create_domain, create_user and modify_time_utc. No other member of the
                    // header reaches the entry.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleSQLDeadlockTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "SQLDEADLOCK"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Database backup rules.
                case "DATABASEBACKUP":
                    // The projection creates one entry per row the query yields, and the label is
                    // fixed at "DATABASEBACKUP" whatever else the row holds.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleDatabaseBackupTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "DATABASEBACKUP"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Integrity check rules. A switch on strings compares whole values, so this long
                // label must be given in full; there is no prefix matching.
                case "DATABASEINTEGRITYCHECK":
                    // OrderBy runs after Select, so the m in the key lambda is the projected
                    // OmegaDbObject, not a table row. The key is the copied rule name.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleDatabaseIntegrityCheckTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "DATABASEINTEGRITYCHECK"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // SQL processor usage rules.
                case "SQLPROCESSORUSAGE":
                    // ToList<OmegaDbObject> names the element type explicitly. It is the type the
                    // projection already produces, so it does not change the result's contents.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleSQLProcessorUsageTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "SQLPROCESSORUSAGE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // SQL IO usage rules.
                case "SQLIOUSAGE":
                    // If the query yields the same rule row twice, the list contains it twice. No
                    // branch removes duplicates by uuid.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleSQLIOUsageTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "SQLIOUSAGE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Database size rules.
                case "DATABASESIZE":
                    // The bundled flag is passed through as stored. No branch filters on it, so
                    // bundled and non-bundled rules are listed alike.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleDatabaseSizeTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "DATABASESIZE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Transaction log size rules.
                case "TRANSACTIONLOGSIZE":
                    // folderPath is copied as stored, and every row from the paired query is
                    // returned. Grouping or filtering by folder is left to the caller.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleTransactionLogSizeTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "TRANSACTIONLOGSIZE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Blocked process query rules. This kind is separate from BLOCKEDQUERY further
                // down and has its own table pair.
                case "QUERYBLOCKEDPROCESS":
                    // Description is copied unchanged, null included. No default text is
                    // substituted.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleQueryBlockedProcessTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "QUERYBLOCKEDPROCESS"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Runaway process query rules. They are a kind of their own, distinct from
                // RUNAWAYQUERY and INPROCESSRUNAWAYQUERY below.
                case "QUERYRUNAWAYPROCESS":
                    // Both timestamps keep the values stored in create_time_utc and
                    // modify_time_utc. No conversion to local time is done here.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleQueryRunawayProcessTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "QUERYRUNAWAYPROCESS"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Runaway query rules.
                case "RUNAWAYQUERY":
                    // Only rows from the runaway query table paired with the base table are
                    // listed. The in-process variant below is not included.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleRunawayQueryTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "RUNAWAYQUERY"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Whole-string matching means "INPROCESSRUNAWAYQUERY" never lands in the
                // RUNAWAYQUERY branch, even though it contains that word.
                case "INPROCESSRUNAWAYQUERY":
                    // Labelled "INPROCESSRUNAWAYQUERY", so in-process entries stay distinguishable
                    // from the plain runaway query entries of the branch above.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleInProcessRunawayQueryTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "INPROCESSRUNAWAYQUERY"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Blocked query rules.
                case "BLOCKEDQUERY":
                    // The label "BLOCKEDQUERY" differs from "QUERYBLOCKEDPROCESS", and a caller
                    // wanting both kinds must call GetList twice or use "*".
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleBlockedQueryTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "BLOCKEDQUERY"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Slow running trigger rules.
                case "SLOWRUNNINGTRIGGER":
                    // The result is sorted by name only. Rules sharing a name keep the relative
                    // order in which the query returned them.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleSlowRunningTriggerTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "SLOWRUNNINGTRIGGER"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Slow running procedure rules, separate from the trigger branch above.
                case "SLOWRUNNINGPROCEDURE":
                    // uuid is copied from the row and is what a caller can use to tell apart two
                    // rules that share a name in this sorted list.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleSlowRunningProcedureTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "SLOWRUNNINGPROCEDURE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Average fragmentation rules. The label must match this full upper-case string
                // after ToUpper.
                case "AVERAGEFRAGMENTATIONINPERCENT":
                    // Every entry here is labelled "AVERAGEFRAGMENTATIONINPERCENT".
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleAverageFragmentationInPercentTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "AVERAGEFRAGMENTATIONINPERCENT"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Offline database rules.
                case "OFFLINEDATABASE":
                    // No field is computed here. Each value is copied straight from the row except
                    // the fixed label.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleOfflineDatabaseTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "OFFLINEDATABASE"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Security rules.
                case "SECURITY":
                    // Same projection and ordering as the other typed branches, with the label
                    // "SECURITY".
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleSecurityTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "SECURITY"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Long running open transaction rules, the last supported kind in the switch.
                case "LONGRUNNINGOPENTRANSACTIONS":
                    // Like every typed branch, this returns a list that is already sorted by name.
                    return PelvatraOmegaforSQLServer_COPIA.Query<OmegaSDKRuleLongRunningOpenTransactionsTable, OmegaSDKRuleTable>(null)
                                .Select(m => new OmegaDbObject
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
                                    type = "LONGRUNNINGOPENTRANSACTIONS"
                                })
                                .OrderBy(m => m.name).ToList<OmegaDbObject>();

                // Unknown kinds are rejected rather than answered with an empty list, so a
                // misspelled kind is distinguishable from a kind with no rules. The exception
                // receives the caller's original string, for example "foo" rather than "FOO".
                default:
                    throw new MyUserException("Rule type '{0} is not supported", type);
            }
        }

        #endregion Common Methods
    }
}
