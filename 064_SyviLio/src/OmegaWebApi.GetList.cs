/*
 * Lists rule records as OmegaDbObject entries, either every rule from the base rule table or only
 * the rules of one named kind. GetList turns a missing kind into the wildcard, switches on the
 * upper-case form of the kind, and in each branch queries one table through CyneTec.FenteZo_COPIA.
 * Each branch copies the same fields into an OmegaDbObject, stamps a type label and returns the
 * list sorted by name. The VMware performance, summary and status kinds each share one table per
 * group and are told apart by comparing rule_type with a constant from EvdeNix.Constants, while
 * the other kinds each query their own table with no filter. A kind with no matching case ends in
 * MyUserException rather than an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Messaging;
using DrareVel;
using TellaVo;
using RalriTor;
using BrireVia;
using EvdeNix;
using Constants = EvdeNix.Constants;
using FenraBex.Models;

namespace SyviLio
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Builds a new list on each call and returns it ordered by name. The kind is matched
        /// without regard to case because the switch compares its upper-cased form, so 'vmstatus'
        /// and 'VmStatus' both reach the VMSTATUS branch. The caller gets a list, which is empty
        /// when no row matches, or an exception for an unrecognised kind; every path either returns
        /// the result of ToList or throws, so null is never returned.
        /// </summary>
        public List<OmegaDbObject> GetList(string type)
        {
            // This accumulator is filled only by the '*' branch. Every typed branch builds and
            // returns its own list, so on those paths this one stays empty and is dropped.
            List<OmegaDbObject> ret = new List<OmegaDbObject>();

            // Null or empty means 'all rules'. This substitution must come before the switch,
            // because calling ToUpper on a null string would throw NullReferenceException. A
            // string of only spaces is not empty, so it reaches the switch unchanged and falls to
            // the default case.
            if (String.IsNullOrEmpty(type))
                type = "*";

            // ToUpper uses the current culture, and only the switch sees the upper-cased value.
            // The variable type keeps the caller's original casing, and that original text is what
            // the default branch passes to its exception. Every case label is written in upper
            // case so that it can match after this conversion.
            switch (type.ToUpper())
            {
                // '*' serves both as the explicit wildcard and as the value substituted above for
                // null or empty input.
                case "*":
                    // Reads every row of the base rule table through the single-type Query
                    // overload, with no rule_type filter, so rules of all kinds come back
                    // together. Unlike the typed branches, this branch copies rows in an explicit
                    // loop and works out the label separately for each row.
                    foreach (OmegaSDKRuleTable at in CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleTable>())
                    {
                        // The same nine fields are copied in every branch, so a field added to
                        // OmegaDbObject has to be mapped in each of them to keep the lists
                        // consistent. The timestamps, domain and creator come from the nested
                        // record_header, and the rest come from the row itself. Here type is not a
                        // fixed string: GetRuleTypeString computes it from the row, so the label
                        // can differ from one row to the next.
                        OmegaDbObject omegaDbObject = new OmegaDbObject
                        {
                            uuid = at.uuid,
                            create_time_utc = at.record_header.create_time_utc,
                            create_domain = at.record_header.create_domain,
                            create_user = at.record_header.create_user,
                            modify_time_utc = at.record_header.modify_time_utc,
                            bundled = at.bundled,
                            name = at.name,
                            description = at.description,
                            folderPath = at.folderPath,
                            type = GetRuleTypeString(at)
                        };

                        // Rows are appended in the order the query yields them. That order only
                        // shows in the result among rules whose names are equal.
                        ret.Add(omegaDbObject);

                    }

                    // Sorting happens after every row has been collected. Enumerable.OrderBy is
                    // stable, so rules with equal names keep the order the query gave them. The
                    // default string comparer puts a null name ahead of any non-null one; for
                    // example, names 'b', null and 'a' come back as null, 'a', 'b'.
                    return ret.OrderBy(m => m.name).ToList();

                // From here on, each case pairs its label with one table type and stamps that same
                // label on every result. As a result, the type of every returned entry equals the
                // upper-cased request.
                case "PS":

                    // Every typed branch uses the two-type-argument Query overload, with the
                    // kind's own table first and OmegaSDKRuleTable second, and reads the shared
                    // rule fields from each yielded row. This branch has no Where clause, so every
                    // row the query yields for the PS table is returned.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRulePSTable, OmegaSDKRuleTable>()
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
                        }).OrderBy(m => m.name).ToList();

                // The next five cases all query OmegaSDKRuleVMwarePerformanceTable. They differ
                // only in the constant compared with rule_type and in the label they stamp.
                case "HOSTPERFORMANCE":

                    // The same table also holds the rows that the other four performance branches
                    // select. Without this filter, HOSTPERFORMANCE would list those rows as well,
                    // so only rows whose rule_type equals Constants.uuidHostPerformance are kept.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVMwarePerformanceTable, OmegaSDKRuleTable>()
                        .Where(m=> m.rule_type==Constants.uuidHostPerformance)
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
                            type = "HOSTPERFORMANCE"
                        }).OrderBy(m => m.name).ToList();

                // Uses the same table as HOSTPERFORMANCE, but keeps only rows that carry the VM
                // performance constant.
                case "VMPERFORMANCE":

                    // The test is a plain equality, so rule_type must match the constant exactly.
                    // A row whose rule_type matches none of the five performance constants is
                    // returned by none of these branches.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVMwarePerformanceTable, OmegaSDKRuleTable>()
                        .Where(m => m.rule_type == Constants.uuidVMPerformance)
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
                            type = "VMPERFORMANCE"
                        }).OrderBy(m => m.name).ToList();

                // Shares the performance table, and here the rows are narrowed to the resource
                // pool constant.
                case "RESOURCEPOOLPERFORMANCE":

                    // The label below is a fixed string, so it stays RESOURCEPOOLPERFORMANCE even
                    // if a row's rule_type would suggest otherwise; the Where clause is what keeps
                    // the two in step.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVMwarePerformanceTable, OmegaSDKRuleTable>()
                        .Where(m => m.rule_type == Constants.uuidResourcePoolPerformance)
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
                            type = "RESOURCEPOOLPERFORMANCE"
                        }).OrderBy(m => m.name).ToList();

                // Cluster performance rules come from the same shared table, filtered in the same
                // way.
                case "CLUSTERPERFORMANCE":

                    // Only rows whose rule_type equals Constants.uuidClusterPerformance pass. A
                    // row carrying any other constant is left to the branch that owns that
                    // constant.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVMwarePerformanceTable, OmegaSDKRuleTable>()
                        .Where(m => m.rule_type == Constants.uuidClusterPerformance)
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
                            type = "CLUSTERPERFORMANCE"
                        }).OrderBy(m => m.name).ToList();

                // This is the last of the five performance cases that share
                // OmegaSDKRuleVMwarePerformanceTable.
                case "DATACENTERPERFORMANCE":

                    // Filters on Constants.uuidDatacenterPerformance. Adding another performance
                    // kind would need a new case here, with its own constant and label, because no
                    // branch lists the whole table.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVMwarePerformanceTable, OmegaSDKRuleTable>()
                        .Where(m => m.rule_type == Constants.uuidDatacenterPerformance)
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
                            type = "DATACENTERPERFORMANCE"
                        }).OrderBy(m => m.name).ToList();

                // The four summary cases split OmegaSDKRuleVMwareSummaryTable by rule_type. There
                // is no datacenter summary case, so a request for 'DATACENTERSUMMARY' falls to the
                // default branch and throws.
                case "HOSTSUMMARY":

                    // Keeps only host summary rows, which are those whose rule_type equals
                    // Constants.uuidHostSummary.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVMwareSummaryTable, OmegaSDKRuleTable>()
                        .Where(m => m.rule_type == Constants.uuidHostSummary)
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
                            type = "HOSTSUMMARY"
                        }).OrderBy(m => m.name).ToList();

                // Uses the same summary table, narrowed to VM summary rules.
                case "VMSUMMARY":

                    // The filter constant and the stamped label must stay paired. If a case were
                    // copied without changing both, its rows would come back under the wrong name.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVMwareSummaryTable, OmegaSDKRuleTable>()
                        .Where(m => m.rule_type == Constants.uuidVMSummary)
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
                            type = "VMSUMMARY"
                        }).OrderBy(m => m.name).ToList();

                // Resource pool summary rules come from the shared summary table.
                case "RESOURCEPOOLSUMMARY":

                    // Filters on Constants.uuidResourcePoolSummary, then maps and sorts like every
                    // other typed branch.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVMwareSummaryTable, OmegaSDKRuleTable>()
                        .Where(m => m.rule_type == Constants.uuidResourcePoolSummary)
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
                            type = "RESOURCEPOOLSUMMARY"
                        }).OrderBy(m => m.name).ToList();

                // This is the last summary case. Cluster summary rows are selected by their own
                // constant.
                case "CLUSTERSUMMARY":

                    // Only rows whose rule_type equals Constants.uuidClusterSummary pass. An empty
                    // list is returned when none match.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVMwareSummaryTable, OmegaSDKRuleTable>()
                        .Where(m => m.rule_type == Constants.uuidClusterSummary)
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
                            type = "CLUSTERSUMMARY"
                        }).OrderBy(m => m.name).ToList();

                // The VM, datacenter, cluster and resource pool status cases share
                // OmegaSDKRuleVMwareStatusTable. Host status is not in this group; it reads a
                // separate table further down.
                case "VMSTATUS":

                    // Keeps the VM status rows of the shared status table by comparing rule_type
                    // with Constants.uuidVMStatus.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVMwareStatusTable, OmegaSDKRuleTable>()
                        .Where(m => m.rule_type == Constants.uuidVMStatus)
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
                            type = "VMSTATUS"
                        }).OrderBy(m => m.name).ToList();

                // Datacenter status uses the same shared status table with its own constant.
                case "DATACENTERSTATUS":

                    // The filter here is Constants.uuidDatacenterStatus, and the label is
                    // DATACENTERSTATUS.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVMwareStatusTable, OmegaSDKRuleTable>()
                        .Where(m => m.rule_type == Constants.uuidDatacenterStatus)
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
                            type = "DATACENTERSTATUS"
                        }).OrderBy(m => m.name).ToList();

                // Cluster status is split from the shared status table by rule_type.
                case "CLUSTERSTATUS":

                    // Only rows whose rule_type equals Constants.uuidClusterStatus reach the
                    // mapping.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVMwareStatusTable, OmegaSDKRuleTable>()
                        .Where(m => m.rule_type == Constants.uuidClusterStatus)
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
                            type = "CLUSTERSTATUS"
                        }).OrderBy(m => m.name).ToList();

                // This is the last case that filters the shared status table.
                case "RESOURCEPOOLSTATUS":

                    // Filters on Constants.uuidResourcePoolStatus. A status row whose rule_type
                    // matches none of these four constants is returned by no status branch.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVMwareStatusTable, OmegaSDKRuleTable>()
                        .Where(m => m.rule_type == Constants.uuidResourcePoolStatus)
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
                            type = "RESOURCEPOOLSTATUS"
                        }).OrderBy(m => m.name).ToList();

                // HOSTSTATUS reads OmegaSDKRuleHostStatusTable instead of the shared VMware status
                // table. Because that table is not split by rule_type, every row it yields is
                // labelled HOSTSTATUS.
                case "HOSTSTATUS":

                    // No Where clause, so the whole host status table is mapped.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleHostStatusTable, OmegaSDKRuleTable>()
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
                            type = "HOSTSTATUS"
                        }).OrderBy(m => m.name).ToList();

                // From here down, each kind has a table of its own, and no filter is applied.
                case "HARDWARESTATUS":

                    // Every row yielded for OmegaSDKRuleHardwareStatusTable is returned, labelled
                    // HARDWARESTATUS and sorted by name.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleHardwareStatusTable, OmegaSDKRuleTable>()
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
                            type = "HARDWARESTATUS"
                        }).OrderBy(m => m.name).ToList();

                // Snapshot rules come from OmegaSDKRuleSnapshotTable.
                case "SNAPSHOT":

                    // Unfiltered, like the other single-table kinds; the label is fixed to
                    // SNAPSHOT.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleSnapshotTable, OmegaSDKRuleTable>()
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
                            type = "SNAPSHOT"
                        }).OrderBy(m => m.name).ToList();

                // Version and patch rules have their own table.
                case "VERSIONANDPATCH":

                    // Lists every row of OmegaSDKRuleVersionAndPatchTable, mapped with the same
                    // nine fields as the other branches.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleVersionAndPatchTable, OmegaSDKRuleTable>()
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
                            type = "VERSIONANDPATCH"
                        }).OrderBy(m => m.name).ToList();

                // The label here is written fully in upper case, although the table type name
                // mixes cases.
                case "VCENTERIDLESESSION":

                    // Every row of OmegaSDKRulevCenterIdleSessionTable is listed under
                    // VCENTERIDLESESSION.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRulevCenterIdleSessionTable, OmegaSDKRuleTable>()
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
                            type = "VCENTERIDLESESSION"
                        }).OrderBy(m => m.name).ToList();

                // Guest tool rules are read from their own table.
                case "GUESTTOOL":

                    // No filter, so the result holds every row of OmegaSDKRuleGuestToolTable,
                    // ordered by name.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleGuestToolTable, OmegaSDKRuleTable>()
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
                            type = "GUESTTOOL"
                        }).OrderBy(m => m.name).ToList();

                // Datastore volume rules have a table separate from datastore visibility rules.
                case "DATASTOREVOLUME":

                    // Lists the whole OmegaSDKRuleDatastoreVolumeTable under the label
                    // DATASTOREVOLUME.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleDatastoreVolumeTable, OmegaSDKRuleTable>()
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
                            type = "DATASTOREVOLUME"
                        }).OrderBy(m => m.name).ToList();

                // This is the last supported kind before the default branch.
                case "DATASTOREVISIBILITY":

                    // Lists the whole OmegaSDKRuleDatastoreVisibilityTable under the label
                    // DATASTOREVISIBILITY.
                    return CyneTec.FenteZo_COPIA.Query<OmegaSDKRuleDatastoreVisibilityTable, OmegaSDKRuleTable>()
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
                            type = "DATASTOREVISIBILITY"
                        }).OrderBy(m => m.name).ToList();


                // Reached by any value that matches no label, including whitespace-only input and
                // kinds with no case, such as a datacenter summary.
                default:
                    // Throws instead of returning an empty list, so a misspelt kind is not
                    // mistaken for a kind with no rules. The caller's text is passed in its
                    // original casing, not upper-cased.
                    throw new MyUserException("Rule type '{0} is not supported", type);

            }
        }

    }
}
