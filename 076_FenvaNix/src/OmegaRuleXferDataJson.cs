/*
 * Moves web defender rule records between the database and per-kind lists held on this object,
 * with one list for each rule subtype. SyncFromDatabase picks the kinds named by the
 * comma-separated subtype, or every kind when none is named, and refreshes each list through
 * GetEntityList, which keeps cached rows whose modification time still matches the database and
 * reloads the rest. SyncToDatabase passes the same lists to SetEntityList, which deletes, skips,
 * renames or re-adds rows according to the restore option and saves in batches. GetSubTypes
 * normalizes the subtype filter used by both sync methods and GetChangeFilter, while
 * GetDataRecords matches the raw subtype string; the inherited folder field narrows queries and
 * filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using DrareVel;
using BrireVia;
using RalriTor;
using RalriTor.Helper;

using ObmeTo;
using ObmeTo.Models;
using SyvaVia;
using FenvoTor;

namespace FenvaNix
{
    /// <summary>
    /// Transfer class for the rule table: each public list is one rule kind, stored in the shared
    /// omegasdkrules set and told apart by its entity type.
    /// </summary>
    public class OmegaRuleXferDataJson : OmegaXferDataJson
    {
        /// <summary>
        /// Class-level logger, resolved once from the declaring type of the static initializer.
        /// </summary>
        static private log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Each list holds the rules of one kind. SyncFromDatabase replaces it, SyncToDatabase
        /// writes it back, and GetDataRecords reads the one that matches subtype. A list can be
        /// null, because GetEntityList returns null when no rows are found.
        /// </summary>
        public List<RalriTor.OmegaSDKRuleServiceTable>  service { get; set; }
        /// <summary>
        /// Rules of this kind carry child counter rows, which GetEntityList detaches and
        /// SetEntityList re-keys.
        /// </summary>
        public List<RalriTor.OmegaSDKRulePerfTable>  perf { get; set; }
        /// <summary>
        /// The remaining lists hold one rule kind each and have no child collection handled in this
        /// class.
        /// </summary>
        public List<OmegaSDKRuleWebsiteAvailabilityTable>  WebsiteAvailability { get; set; }
        public List<OmegaSDKRuleWebsiteResponseTimeTable>  WebsiteResponseTime { get; set; }
        public List<OmegaSDKRuleWebsiteReliabilityTable>  WebsiteReliability { get; set; }
        public List<OmegaSDKRuleEmailPerformanceTable>  EmailPerformance { get; set; }
        public List<OmegaSDKRuleFTPSiteTable>  FTPSite { get; set; }
        public List<OmegaSDKRuleWebSessionTable>  WebSession { get; set; }
        public List<OmegaSDKRuleIISWebsiteAvailabilityTable>  IISWebsiteAvailability { get; set; }
        public List<OmegaSDKRuleIISWebsiteResponseTimeTable>  IISWebsiteResponseTime { get; set; }
        public List<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>  IISWebsiteErrorCodeCheck { get; set; }
        public List<OmegaSDKRuleIISApplicationPoolAvailabilityTable>  IISApplicationPoolAvailability { get; set; }
        public List<OmegaSDKRuleIISWorkerProcessCPUUsageTable>  IISWorkerProcessCPUUsage { get; set; }
        public List<OmegaSDKRuleIISWorkerProcessCountTable>  IISWorkerProcessCount { get; set; }
        public List<OmegaSDKRuleIISWorkerProcessStatusTable>  IISWorkerProcessStatus { get; set; }
        public List<OmegaSDKRuleServerUptimeTable>  ServerUptime { get; set; }
        public List<OmegaSDKRuleIdleWorkersTable>  IdleWorkers { get; set; }
        public List<OmegaSDKRuleBusyWorkersTable>  BusyWorkers { get; set; }
        public List<OmegaSDKRuleTotalAccessTable>  TotalAccess { get; set; }
        public List<OmegaSDKRuleRequestPerSecondTable>  RequestPerSecond { get; set; }
        public List<OmegaSDKRuleBytesPerSecondTable>  BytesPerSecond { get; set; }


        /// <summary>
        /// Builds the import listing for a single rule kind. Only name and the four modification
        /// fields of each record header are copied into an ImportObject. The whole subtype string
        /// is compared, lowercased, with no splitting, so a comma-separated list matches no branch
        /// and the method returns null.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            // Accepts both the prefixed discriminator and the short form, so subtype "Service" or
            // "OmegaSDKRuleService" selects the service list. If the list is null, objects is null
            // rather than empty.
            if (subtype?.ToLower() == "omegasdkruleservice" || subtype?.ToLower() == "service")
                return new ImportSelection
                {
                    objects = service?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            // For this kind the short alias is "performance", not "perf"; a bare "perf" falls
            // through every branch to null.
            if (subtype?.ToLower() == "omegasdkruleperf" || subtype?.ToLower() == "performance")
                return new ImportSelection
                {
                    objects = perf?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            // From here on only the fully prefixed lowercase name is accepted;
            // "websiteavailability" without the prefix matches nothing.
            if (subtype?.ToLower() == "omegasdkrulewebsiteavailability")
                return new ImportSelection
                {
                    objects = WebsiteAvailability?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkrulewebsiteresponsetime")
                return new ImportSelection
                {
                    objects = WebsiteResponseTime?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkrulewebsitereliability")
                return new ImportSelection
                {
                    objects = WebsiteReliability?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkruleemailperformance")
                return new ImportSelection
                {
                    objects = EmailPerformance?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkruleftpsite")
                return new ImportSelection
                {
                    objects = FTPSite?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkrulewebsession")
                return new ImportSelection
                {
                    objects = WebSession?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            // The IIS branches follow the same pattern, each bound to the list whose name follows
            // the prefix.
            if (subtype?.ToLower() == "omegasdkruleiiswebsiteavailability")
                return new ImportSelection
                {
                    objects = IISWebsiteAvailability?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkruleiiswebsiteresponsetime")
                return new ImportSelection
                {
                    objects = IISWebsiteResponseTime?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkruleiiswebsiteerrorcodecheck")
                return new ImportSelection
                {
                    objects = IISWebsiteErrorCodeCheck?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkruleiisapplicationpoolavailability")
                return new ImportSelection
                {
                    objects = IISApplicationPoolAvailability?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkruleiisworkerprocesscpuusage")
                return new ImportSelection
                {
                    objects = IISWorkerProcessCPUUsage?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkruleiisworkerprocesscount")
                return new ImportSelection
                {
                    objects = IISWorkerProcessCount?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkruleiisworkerprocessstatus")
                return new ImportSelection
                {
                    objects = IISWorkerProcessStatus?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            // The last five branches also need the full prefixed name.
            if (subtype?.ToLower() == "omegasdkruleserveruptime")
                return new ImportSelection
                {
                    objects = ServerUptime?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkruleidleworkers")
                return new ImportSelection
                {
                    objects = IdleWorkers?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkrulebusyworkers")
                return new ImportSelection
                {
                    objects = BusyWorkers?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkruletotalaccess")
                return new ImportSelection
                {
                    objects = TotalAccess?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkrulerequestpersecond")
                return new ImportSelection
                {
                    objects = RequestPerSecond?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };
            if (subtype?.ToLower() == "omegasdkrulebytespersecond")
                return new ImportSelection
                {
                    objects = BytesPerSecond?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    })?.ToList()
                };

            // Reached when subtype is null, empty, a list, or a name not handled above.
            return null;
        }

        /// <summary>
        /// Reloads the selected rule lists from the database, but only when IsChanged reports a
        /// change or bForced is set. The lists passed in act as a cache for GetEntityList, and each
        /// result replaces its field, possibly with null.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                // GetSubTypes returns null for an empty subtype, which the checks below treat as
                // "load every kind".
                var types = GetSubTypes();
                // A single context serves every GetEntityList call and is disposed when the block
                // ends.
                using (ObmeToContext context = PelvatraOmegaWebDefender_COPIA.GetDbContext(null))
                {
                    // Service rules load when no filter is given, when the catch-all
                    // "omegasdkrule" entry is present, when this kind is named, or when the prefix
                    // plus the lowercase form of the fixed literal is named.
                    if (
                        types == null || types.Count <= 0 || types.Contains("omegasdkrule")
                        || types.Contains("omegasdkruleservice")
                        || types.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        // The current list goes in as the cache, and the merged result goes back
                        // into the same field.
                        service = GetEntityList<RalriTor.OmegaSDKRuleServiceTable>(context, service);
                    }
                    // Both "perf" and "performance" reach this branch: GetSubTypes turns them into
                    // "omegasdkruleperf" and "omegasdkruleperformance".
                    if (
                        types == null || types.Count <= 0 || types.Contains("omegasdkrule")
                        || types.Contains("omegasdkruleperf") || types.Contains("omegasdkruleperformance")
                        || types.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        perf = GetEntityList<RalriTor.OmegaSDKRulePerfTable>(context, perf);
                    }
                    // Every other kind uses the simpler test: no filter, the catch-all entry, or
                    // its own prefixed name.
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulewebsiteavailability"))
                        WebsiteAvailability = GetEntityList<OmegaSDKRuleWebsiteAvailabilityTable>(context, WebsiteAvailability);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulewebsiteresponsetime"))
                        WebsiteResponseTime = GetEntityList<OmegaSDKRuleWebsiteResponseTimeTable>(context, WebsiteResponseTime);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulewebsitereliability"))
                        WebsiteReliability = GetEntityList<OmegaSDKRuleWebsiteReliabilityTable>(context, WebsiteReliability);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleemailperformance"))
                        EmailPerformance = GetEntityList<OmegaSDKRuleEmailPerformanceTable>(context, EmailPerformance);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleftpsite"))
                        FTPSite = GetEntityList<OmegaSDKRuleFTPSiteTable>(context, FTPSite);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulewebsession"))
                        WebSession = GetEntityList<OmegaSDKRuleWebSessionTable>(context, WebSession);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiiswebsiteavailability"))
                        IISWebsiteAvailability = GetEntityList<OmegaSDKRuleIISWebsiteAvailabilityTable>(context, IISWebsiteAvailability);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiiswebsiteresponsetime"))
                        IISWebsiteResponseTime = GetEntityList<OmegaSDKRuleIISWebsiteResponseTimeTable>(context, IISWebsiteResponseTime);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiiswebsiteerrorcodecheck"))
                        IISWebsiteErrorCodeCheck = GetEntityList<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>(context, IISWebsiteErrorCodeCheck);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiisapplicationpoolavailability"))
                        IISApplicationPoolAvailability = GetEntityList<OmegaSDKRuleIISApplicationPoolAvailabilityTable>(context, IISApplicationPoolAvailability);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiisworkerprocesscpuusage"))
                        IISWorkerProcessCPUUsage = GetEntityList<OmegaSDKRuleIISWorkerProcessCPUUsageTable>(context, IISWorkerProcessCPUUsage);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiisworkerprocesscount"))
                        IISWorkerProcessCount = GetEntityList<OmegaSDKRuleIISWorkerProcessCountTable>(context, IISWorkerProcessCount);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiisworkerprocessstatus"))
                        IISWorkerProcessStatus = GetEntityList<OmegaSDKRuleIISWorkerProcessStatusTable>(context, IISWorkerProcessStatus);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleserveruptime"))
                        ServerUptime = GetEntityList<OmegaSDKRuleServerUptimeTable>(context, ServerUptime);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleidleworkers"))
                        IdleWorkers = GetEntityList<OmegaSDKRuleIdleWorkersTable>(context, IdleWorkers);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulebusyworkers"))
                        BusyWorkers = GetEntityList<OmegaSDKRuleBusyWorkersTable>(context, BusyWorkers);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruletotalaccess"))
                        TotalAccess = GetEntityList<OmegaSDKRuleTotalAccessTable>(context, TotalAccess);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulerequestpersecond"))
                        RequestPerSecond = GetEntityList<OmegaSDKRuleRequestPerSecondTable>(context, RequestPerSecond);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulebytespersecond"))
                        BytesPerSecond = GetEntityList<OmegaSDKRuleBytesPerSecondTable>(context, BytesPerSecond);
                }
            }
        }

        /// <summary>
        /// Writes the selected rule lists back to the database under the same change test and
        /// subtype selection as SyncFromDatabase. Each kind is handled on its own by SetEntityList
        /// with the same restore option, logger, task id, simulation flag and name filter, and the
        /// return values are not used.
        /// </summary>
        public override void SyncToDatabase(bool bForced, RalriTor.OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            // With no change and no force, nothing is written and no context is opened.
            if (IsChanged(this) || bForced)
            {
                var types = GetSubTypes();
                // All kinds share one context, and SetEntityList saves in batches, so rows of
                // earlier kinds are committed before later kinds run.
                using (ObmeToContext context = PelvatraOmegaWebDefender_COPIA.GetDbContext(null))
                {
                    // Same selection as on load, so a subtype that loaded a kind also restores it.
                    if (
                        types == null || types.Count <= 0 || types.Contains("omegasdkrule")
                        || types.Contains("omegasdkruleservice")
                        || types.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        // A null or empty service list here makes SetEntityList delete existing
                        // service rules, all of them under OVERWRITE and only those in
                        // names_to_restore otherwise.
                        SetEntityList<RalriTor.OmegaSDKRuleServiceTable>(context, service, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    if (
                        types == null || types.Count <= 0 || types.Contains("omegasdkrule")
                        || types.Contains("omegasdkruleperf") || types.Contains("omegasdkruleperformance")
                        || types.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                    {
                        SetEntityList<RalriTor.OmegaSDKRulePerfTable>(context, perf, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    }
                    // From here on, one call per kind runs in declaration order. A later failure
                    // does not undo batches already saved for earlier kinds.
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulewebsiteavailability"))
                        SetEntityList<OmegaSDKRuleWebsiteAvailabilityTable>(context, WebsiteAvailability, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulewebsiteresponsetime"))
                        SetEntityList<OmegaSDKRuleWebsiteResponseTimeTable>(context, WebsiteResponseTime, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulewebsitereliability"))
                        SetEntityList<OmegaSDKRuleWebsiteReliabilityTable>(context, WebsiteReliability, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleemailperformance"))
                        SetEntityList<OmegaSDKRuleEmailPerformanceTable>(context, EmailPerformance, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleftpsite"))
                        SetEntityList<OmegaSDKRuleFTPSiteTable>(context, FTPSite, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulewebsession"))
                        SetEntityList<OmegaSDKRuleWebSessionTable>(context, WebSession, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiiswebsiteavailability"))
                        SetEntityList<OmegaSDKRuleIISWebsiteAvailabilityTable>(context, IISWebsiteAvailability, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiiswebsiteresponsetime"))
                        SetEntityList<OmegaSDKRuleIISWebsiteResponseTimeTable>(context, IISWebsiteResponseTime, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiiswebsiteerrorcodecheck"))
                        SetEntityList<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>(context, IISWebsiteErrorCodeCheck, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiisapplicationpoolavailability"))
                        SetEntityList<OmegaSDKRuleIISApplicationPoolAvailabilityTable>(context, IISApplicationPoolAvailability, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiisworkerprocesscpuusage"))
                        SetEntityList<OmegaSDKRuleIISWorkerProcessCPUUsageTable>(context, IISWorkerProcessCPUUsage, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiisworkerprocesscount"))
                        SetEntityList<OmegaSDKRuleIISWorkerProcessCountTable>(context, IISWorkerProcessCount, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleiisworkerprocessstatus"))
                        SetEntityList<OmegaSDKRuleIISWorkerProcessStatusTable>(context, IISWorkerProcessStatus, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleserveruptime"))
                        SetEntityList<OmegaSDKRuleServerUptimeTable>(context, ServerUptime, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruleidleworkers"))
                        SetEntityList<OmegaSDKRuleIdleWorkersTable>(context, IdleWorkers, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulebusyworkers"))
                        SetEntityList<OmegaSDKRuleBusyWorkersTable>(context, BusyWorkers, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkruletotalaccess"))
                        SetEntityList<OmegaSDKRuleTotalAccessTable>(context, TotalAccess, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulerequestpersecond"))
                        SetEntityList<OmegaSDKRuleRequestPerSecondTable>(context, RequestPerSecond, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if (types == null || types.Count <=0 || types.Contains("omegasdkrule") || types.Contains("omegasdkrulebytespersecond"))
                        SetEntityList<OmegaSDKRuleBytesPerSecondTable>(context, BytesPerSecond, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
            }
        }

        /// <summary>
        /// Reports the database type and connection string, and sets the inherited schema as a side
        /// effect. The stored type value is converted through Int2Enum with SQLServer as its second
        /// argument.
        /// </summary>
        public override SQLType GetSqlType(out string connectionString)
        {
            connectionString = PelvatraOmegaWebDefender_COPIA.GetConnectionString();
            SQLType type = PelvatraOmegaWebDefender_COPIA.GetDBType().Int2Enum(SQLType.SQLServer);
            // SQL Server Compact and SQLite get an empty schema, so table names are used without a
            // prefix. Every other type is qualified with "dbo".
            if (type == SQLType.SQLServerCompact || type == SQLType.SQLite)
            {
                schema = String.Empty;
            }
            else
            {
                schema = "dbo";
            }
            return type;
        }

        /// <summary>
        /// Fixed category label, passed to the restore logger with each entry SetEntityList
        /// records.
        /// </summary>
        public override string GetCategory()
        {
            return "Pelvatra Omega Web Defender Rule";
        }

        public override List<string> GetSubTypes()
        {
            if (string.IsNullOrEmpty(subtype))
                return null;
            
            // The "@" test runs before prefixing, so a marker entry stays recognizable and is
            // removed below.
            List<string> list = subtype.Split(',').ToList().ConvertAll(p => 
            {
                string t = p.Trim().ToLower();
                if (!t.StartsWith("@") && !t.StartsWith("omegasdkrule"))
                    t = "omegasdkrule" + t;
                return t;
            });
            // Only marker entries start with "@" here; every other entry was prefixed above.
            list.RemoveAll(m => m.StartsWith("@"));
            return list;
        }

        /// <summary>
        /// Builds a SQL WHERE fragment from the subtype and folder, doubling single quotes in each
        /// value. Example: subtype "service,perf" with folder "a'b" gives "DISCRIMINATOR in
        /// ('omegasdkruleservice','omegasdkruleperf') AND FOLDER_PATH = 'a''b'". With neither set,
        /// the result is an empty string.
        /// </summary>
        protected override String GetChangeFilter()
        {
            String filter = String.Empty;
            // A subtype equal to the literal placeholder text, ignoring case, adds no
            // discriminator clause. Here subtype is non-empty, so GetSubTypes returns a list
            // rather than null.
            if (!String.IsNullOrEmpty(subtype) && String.Compare(subtype, "{PRODUCT_NAME}", true) != 0)
            {
                // Quotes are doubled after normalization, so the prefix is already in place.
                var list = GetSubTypes().ConvertAll(t => t.Replace("'", "''"));
                // Several names use IN and one name uses equality. If every entry was an "@"
                // marker, the list is empty and no clause is added.
                if (list.Count > 1)
                    filter = String.Format("DISCRIMINATOR in ({0})", "'" + String.Join("','", list) + "'");
                else if (list.Count == 1)
                    filter = String.Format("DISCRIMINATOR = '{0}'", list[0]);
            }
            // The folder clause is joined with AND only when a discriminator clause already
            // exists.
            if (!String.IsNullOrEmpty(folder))
            {
                if (!String.IsNullOrEmpty(filter))
                    filter += " AND ";
                filter += String.Format("FOLDER_PATH = '{0}'", folder.Replace("'", "''"));
            }
            return filter;
        }

        /// <summary>
        /// Table whose rows back every rule kind in this class.
        /// </summary>
        public override string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_WEBDEFENDER_RULE";
        }

        /// <summary>
        /// Returns the rules of type T, limited to the current folder scope, reusing unchanged
        /// cached rows. With a non-empty cache it first reads name and modification time from the
        /// database and drops cached rows that are gone. Cached rows whose time matches are kept,
        /// and the rest are reloaded. Example: cache A(t1), B(t2), C(t3) against database A(t1),
        /// B(t5), D(t4): C is dropped, A is kept, and B and D are loaded, giving A, B, D. The
        /// method returns null instead of an empty list.
        /// </summary>
        private List<T> GetEntityList<T>(ObmeToContext context, List<T> dataList) where T : RalriTor.OmegaSDKRuleTable
        {
            List<T> list;
            if (dataList != null && dataList.Count > 0)
            {
                // got change list
                var dict = new Dictionary<String, DateTime>();
                // Three folder scopes: no folder means every row, an empty folder path means rows
                // without a folder, and otherwise the folder path must match exactly.
                if (string.IsNullOrEmpty(folder))
                {
                    // Keys are uppercased names, so matching is case-insensitive. If two rows
                    // differ only by case, the later one overwrites the earlier entry.
                    context.omegasdkrules.OfType<T>().Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                else if (FolderExtensions.IsEmptyFolderPath(folder))
                {
                    context.omegasdkrules.OfType<T>().Where(m=>String.IsNullOrEmpty(m.folderPath)).Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                else
                {
                    context.omegasdkrules.OfType<T>().Where(m=>m.folderPath == this.folder).Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                }
                // remove those no longer in the database
                dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                // make change list
                var changeList = new List<string>();
                // A matching time removes the name from dict, so dict ends up holding only names
                // to fetch: new rows plus changed ones.
                foreach (var data in dataList)
                {
                    if (dict[data.name.ToUpper()] == data.record_header.modify_time_utc)
                        dict.Remove(data.name.ToUpper());
                    else
                        changeList.Add(data.name);
                }
                // changed ones are reloaded from the database
                if (changeList.Count > 0)
                {
                    // Stale cached copies are discarded so the reloaded row does not appear twice.
                    dataList.RemoveAll(m => changeList.Contains(m.name));
                }
                // Fetches only the names still left in dict, ordered by name. Unchanged cached
                // rows are appended after the child detachment below.
                list = context.omegasdkrules.OfType<T>().Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
            }
            else
            {
                // With no cache, every row in the folder scope is loaded.
                if (string.IsNullOrEmpty(folder))
                {
                    list = context.omegasdkrules.OfType<T>().OrderBy(m => m.name).ToList();
                }
                else if (FolderExtensions.IsEmptyFolderPath(folder))
                {
                    list = context.omegasdkrules.OfType<T>().Where(m => String.IsNullOrEmpty(m.folderPath)).OrderBy(m => m.name).ToList();
                }
                else
                {
                    list = context.omegasdkrules.OfType<T>().Where(m => m.folderPath == folder).OrderBy(m => m.name).ToList();
                }
            }
            // For service and perf rules, the child collection is replaced with a materialized
            // list whose items have parent set to null, so children no longer point back at the
            // rule object. Cached rows are merged afterwards and do not go through this step
            // again.
            list.ForEach(rule => 
            {
                if (rule is RalriTor.OmegaSDKRuleServiceTable)
                {
                    var entity = rule as RalriTor.OmegaSDKRuleServiceTable;
                    var ss = entity.omegasdkruleoneservices.ToList(); ;
                    ss.ForEach(m => m.parent = null);
                    entity.omegasdkruleoneservices = ss;
                }
                else if (rule is RalriTor.OmegaSDKRulePerfTable)
                {
                    var entity = rule as RalriTor.OmegaSDKRulePerfTable;
                    var cc = entity.omegasdkruleonecounters.ToList();
                    cc.ForEach(m => m.parent = null);
                    entity.omegasdkruleonecounters = cc;
                }
            });
            // The merge re-sorts by name ignoring case, which can order names differently from the
            // database OrderBy used above.
            if (dataList != null && dataList.Count > 0)
            {
                list.AddRange(dataList);
                list.Sort((m1, m2) => { return String.Compare(m1.name, m2.name, true); });
            }
            // Callers store this result directly, so an empty kind becomes a null field.
            if (list.Count <= 0)
                return null;
            return list;
        }

        /// <summary>
        /// Applies incoming rules of type T to the database and returns whether any delete or add
        /// was made or simulated. With bSimulate set, steps are logged but nothing is removed,
        /// added or saved. Removals and additions are saved every batchSize operations, 100 by
        /// default, with a final save for any remainder.
        /// </summary>
        private bool SetEntityList<T>(ObmeToContext context, List<T> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100) where T : RalriTor.OmegaSDKRuleTable
        {
            bool haveChange = false;
            // All existing rows of this kind are loaded once. The loop below both compares against
            // them and deletes from them.
            var entities = context.omegasdkrules.OfType<T>().ToList();
            // RowVersion is cleared on every incoming row before any comparison, so a stale
            // version value from the serialized data is never carried over.
            if (dataList != null)
                dataList.ForEach(m => m.RowVersion = null);
            // With nothing incoming, only deletions can happen.
            if (dataList == null || dataList.Count <= 0)
            {
                int nBatch = 0;
                foreach(var entity in entities)
                {
                    // Unless the option is OVERWRITE, an existing row is removed only if
                    // names_to_restore names it, ignoring case. It is logged with a type-changed
                    // marker, and this path leaves haveChange false.
                    if (option != OmegaRestoreOption.OVERWRITE)
                    {
                        if (names_to_restore?.Any(x => String.Compare(x, entity.name, true) == 0) ?? false)
                        {
                            funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.DELETE, entity.name + " *** TYPE CHANGED ***", null);
                            if (!bSimulate)
                            {
                                context.omegasdkrules.Remove(entity);
                                // Pre-increment counts this removal, so a save runs on the 100th
                                // pending operation and the counter restarts.
                                if (++nBatch >= batchSize)
                                {
                                    context.SaveChanges();
                                    nBatch = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Under OVERWRITE, every existing row of this kind is deleted.
                        funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                        if (!bSimulate)
                        {
                            context.omegasdkrules.Remove(entity);
                            if (++nBatch >= batchSize)
                            {
                                context.SaveChanges();
                                nBatch = 0;
                            }
                        }
                        haveChange = true;
                    }
                }
                // Flushes the last partial batch. In simulation nBatch stays at zero, so no save
                // happens.
                if (nBatch > 0)
                    context.SaveChanges();
            }
            else
            {
                // take out those not needed
                if (names_to_restore != null)
                    dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                // Snapshot of existing names, uppercased, with their modification times. Rename
                // searches use it to find a free name.
                var dict = new Dictionary<String, DateTime>();
                entities.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                int nBatch = 0;
                // Maps an uppercased incoming name to either an empty string, meaning it replaces
                // a deleted row, or the name it had before a rename. The add loop uses it to pick
                // the log operation.
                var renames = new Dictionary<String, String>();
                foreach (var entity in entities)
                {
                    bool needRemove = false;
                    // The incoming row is matched by name ignoring case. Only the first match is
                    // used.
                    var data = dataList.Where(m => String.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                    if (data == null)
                    {
                        // Rows with no incoming counterpart are deleted only under OVERWRITE, and
                        // only when names_to_restore is null or contains the name by exact case.
                        needRemove = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                    }
                    else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                    {
                        // renamed inplace to prevent losing
                        if (option == OmegaRestoreOption.RENAME)
                        {
                            // RENAME keeps the existing row and gives the incoming one the first
                            // free suffix. Example: incoming "Alpha" when "ALPHA" and "Alpha_1"
                            // exist: i=1 gives "ALPHA_1", which is taken; i=2 gives "Alpha_2",
                            // recorded as renames["ALPHA_2"] = "Alpha".
                            int i = 1;
                            while (true)
                            {
                                var newName = String.Format("{0}_{1}", data.name, i);
                                if (!dict.ContainsKey(newName.ToUpper()))
                                {
                                    renames[newName.ToUpper()] = data.name;
                                    data.name = newName;
                                    break;
                                }
                                i++;
                            }
                        }
                        else
                        {
                            // Any other option replaces the row: the existing one is deleted, and
                            // the marker makes the later add log as UPDATE instead of DELETE and
                            // INSERT.
                            renames[data.name.ToUpper()] = String.Empty;
                            needRemove = true;
                        }
                    }
                    else
                    {
                        // Same modification time means no change, so the incoming row is dropped
                        // and is not re-added below.
                        funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.SKIPPED, data.name, null);
                        dataList.Remove(data);
                    }
                    if (needRemove)
                    {
                        // Replaced rows are not logged as deletions; the add loop logs them as
                        // UPDATE.
                        if (!renames.ContainsKey(entity.name.ToUpper()))
                            funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                        if (!bSimulate)
                        {
                            context.omegasdkrules.Remove(entity);
                            if (++nBatch >= batchSize)
                            {
                                context.SaveChanges();
                                nBatch = 0;
                            }
                        }
                        haveChange = true;
                    }
                }
                // Deletions are flushed before any adds, so an incoming row that reuses a deleted
                // name is saved after the old row is gone.
                if (!bSimulate && nBatch > 0)
                {
                    context.SaveChanges();
                    nBatch = 0;
                }
                // add and update
                foreach (T data in dataList)
                {
                    // For options other than OVERWRITE, the rule and its service or counter
                    // children get new uuids, and each child's mother_uuid points at the new rule
                    // uuid. Under OVERWRITE, the incoming uuids are kept.
                    if (option != OmegaRestoreOption.OVERWRITE)
                    {
                        data.uuid = Guid.NewGuid();
                        if (data is RalriTor.OmegaSDKRuleServiceTable)
                            (data as RalriTor.OmegaSDKRuleServiceTable).omegasdkruleoneservices?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                        else if (data is RalriTor.OmegaSDKRulePerfTable)
                            (data as RalriTor.OmegaSDKRulePerfTable).omegasdkruleonecounters?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                    }
                    // The checksum is computed after any rename or re-keying, so it covers the
                    // values that are stored.
                    data.record_header.md5_checksum = data.calculateCheckSum();
                    data.RowVersion = null;
                    if (funcLogger != null)
                    {
                        try
                        {
                            // The renames lookup throws when the name has no entry. The catch
                            // below turns that case into an INSERT log entry. An empty value logs
                            // UPDATE. Otherwise RENAME is logged with the new name and the name it
                            // had before.
                            String newName = renames[data.name.ToUpper()];
                            if (string.IsNullOrEmpty(newName))
                                funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.UPDATE, data.name, null);
                            else
                                funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.RENAME, data.name, newName);
                        }
                        catch (Exception ex)
                        {
                            funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.INSERT, data.name, null);
                        }
                    }
                    // Every incoming row left after the deletion pass is added as a new entity and
                    // saved in batches, and haveChange is set even in simulation.
                    if (!bSimulate)
                    {
                        context.omegasdkrules.Add(data);
                        if (++nBatch >= batchSize)
                        {
                            context.SaveChanges();
                            nBatch = 0;
                        }
                    }
                    haveChange = true;
                }
                // This final flush has no bSimulate check, but in simulation nBatch stays at zero.
                if (nBatch > 0)
                    context.SaveChanges();
            }
            // True if any deletion or addition was made or simulated. Type-changed deletions when
            // nothing is incoming do not count.
            return haveChange;
        }
    }
}
