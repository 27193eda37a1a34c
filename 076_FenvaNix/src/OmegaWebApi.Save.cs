/*
 * Turns an incoming rule model into its table entity and stores it, through one Save/Assign pair
 * per rule type. Each SaveXRule closes SaveRule over its table type and passes a lambda that calls
 * the matching AssignX, so one lookup, check and write path serves every type. SaveRule looks the
 * rule up by name and refuses a duplicate on insert or a type mismatch on update. Before an update
 * it deletes the stored service or counter child rows, then applies the base fields followed by
 * the type fields on both the update and the add path. On insert, any table field an AssignX does
 * not set keeps the value a new table object starts with.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DrareVel;
using RalriTor;
using TellaVo;
using FenvoTor;
using ObmeTo.Models;
using RaldaDor;
using SyvaVia;

namespace FenvaNix
{
    // Save of each rule type (Save dispatches here): a new rule is added, an existing one of the same type is updated;
    // the fields are those the Marshal (RaldaDor.SDKRuleMarshalExtension) reads back.
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {

        /// <summary>
        /// The lambda captures the incoming model, so SaveRule can apply it to whichever entity it
        /// ends up writing, updated or new.
        /// </summary>
        private Guid SaveServiceRule(OmegaBaselineRuleService rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleServiceTable>(rule, insert, auditUser, r => AssignService(r, rule));
        }

        /// <summary>
        /// Copies the service state flags and firing options, then builds a new child list from the
        /// model's services.
        /// </summary>
        private static void AssignService(OmegaSDKRuleServiceTable r, OmegaBaselineRuleService rule)
        {
            r.stalled = rule.stalled;
            r.installed = rule.installed;
            r.not_installed = rule.not_installed;
            r.running = rule.running;
            r.stopped = rule.stopped;
            r.paused = rule.paused;
            r.start_pending = rule.start_pending;
            r.stop_pending = rule.stop_pending;
            r.continue_pending = rule.continue_pending;
            r.pause_pending = rule.pause_pending;
            r.method = rule.method;
            r.action = rule.action;
            r.fire_even_corrected = rule.fire_even_corrected;
            r.fire_individual = rule.fire_individual;
            r.fina = rule.fina;
            r.ignore_disabled = rule.ignore_disabled;
            // Each save gives the child rows fresh uuids. A null source list leaves the collection
            // null, so after SaveRule has removed the old rows an update stores no services at
            // all.
            r.omegasdkruleoneservices = rule.omegaruleoneservices?.Select(m => new OmegaSDKRuleOneServiceTable
            {
                uuid = Guid.NewGuid(), display_name = m.display_name, service_name = m.service_name, use_regexp = m.use_regexp, use_macro = m.use_macro
            }).ToList();
        }

        /// <summary>
        /// Closes SaveRule over the performance table; it is the only type here whose child rows
        /// get renumbered.
        /// </summary>
        private Guid SavePerfRule(OmegaBaselineRulePerf rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRulePerfTable>(rule, insert, auditUser, r => AssignPerf(r, rule));
        }

        /// <summary>
        /// Copies the counter settings, the threshold levels and the volume label filter, then
        /// rebuilds the counter rows.
        /// </summary>
        private static void AssignPerf(OmegaSDKRulePerfTable r, OmegaBaselineRulePerf rule)
        {
            r.rule_option = rule.rule_option;
            r.method = rule.method;
            r.perf_object = rule.perf_object;
            r.perf_counter = rule.perf_counter;
            r.perf_instance_include = rule.perf_instance_include;
            r.perf_instance = rule.perf_instance;
            r.instance_use_regexp = rule.instance_use_regexp;
            r.algorithm = rule.algorithm;
            r.calculation = rule.calculation;
            r.delta_interval = rule.delta_interval;
            r.scale = rule.scale;
            // Takes the comparison from the model's getCompare() rather than from a stored field.
            r.compare = rule.getCompare();
            r.value_1 = rule.value_1;
            r.value_2 = rule.value_2;
            r.acceptable_operation = rule.acceptable_operation;
            r.approaching_limit = rule.approaching_limit;
            r.at_limit = rule.at_limit;
            r.exceed_limit = rule.exceed_limit;
            r.major_overload = rule.major_overload;
            r.continue_check = rule.continue_check;
            r.subrule_logic = rule.subrule_logic;
            r.fire_individual = rule.fire_individual;
            r.fina = rule.fina;
            r.match_instance = rule.match_instance;
            r.save_prd_only = rule.save_prd_only;
            r.volume_label_condition = rule.volume_label_condition;
            r.volume_label_value = rule.volume_label_value;
            r.volume_label_match_case = rule.volume_label_match_case;
            r.volume_label_match_whole_word = rule.volume_label_match_whole_word;
            // The lambda captures rank and increments it as Select enumerates. ToList runs that
            // enumeration exactly once, so three incoming counters get ranks 0, 1 and 2 in list
            // order, and any rank they arrived with is ignored.
            int rank = 0;
            r.omegasdkruleonecounters = rule.omegaruleonecounters?.Select(m => new OmegaSDKRuleOneCounterTable
            {
                uuid = Guid.NewGuid(), rank = rank++, subrule_type = m.subrule_type, formula = m.formula, perf_object = m.perf_object,
                perf_counter = m.perf_counter, perf_instance_include = m.perf_instance_include, perf_instance = m.perf_instance,
                instance_use_regexp = m.instance_use_regexp, algorithm = m.algorithm, calculation = m.calculation, delta_interval = m.delta_interval,
                scale = m.scale, compare = m.compare, value_1 = m.value_1, value_2 = m.value_2, var_name = m.var_name
            }).ToList();
        }

        /// <summary>
        /// Website availability rules have no child rows, so only the error-break flag is set
        /// beyond the base fields.
        /// </summary>
        private Guid SaveWebsiteAvailabilityRule(OmegaSDKRuleWebsiteAvailability rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleWebsiteAvailabilityTable>(rule, insert, auditUser, r => AssignWebsiteAvailability(r, rule));
        }

        /// <summary>
        /// Property names differ in capitalisation between table types (Erroroccurred and
        /// ErrorOccurred); each Assign uses the spelling of its own table and model.
        /// </summary>
        private static void AssignWebsiteAvailability(OmegaSDKRuleWebsiteAvailabilityTable r, OmegaSDKRuleWebsiteAvailability rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
        }

        /// <summary>
        /// Response-time rules store low, medium and critical thresholds next to their URL options.
        /// </summary>
        private Guid SaveWebsiteResponseTimeRule(OmegaSDKRuleWebsiteResponseTime rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleWebsiteResponseTimeTable>(rule, insert, auditUser, r => AssignWebsiteResponseTime(r, rule));
        }

        /// <summary>
        /// Threshold and URL fields are copied as values; no child rows are created.
        /// </summary>
        private static void AssignWebsiteResponseTime(OmegaSDKRuleWebsiteResponseTimeTable r, OmegaSDKRuleWebsiteResponseTime rule)
        {
            r.BreakRuleWhenAnyErrorOccurred = rule.BreakRuleWhenAnyErrorOccurred;
            r.low = rule.low;
            r.medium = rule.medium;
            r.critical = rule.critical;
            r.IgnoreBaseURL = rule.IgnoreBaseURL;
            r.SavePredictorOnly = rule.SavePredictorOnly;
            r.AdditionalURLs = rule.AdditionalURLs;
            r.Filter = rule.Filter;
        }

        /// <summary>
        /// Reliability rules store crawl limits and exclusions in plain fields.
        /// </summary>
        private Guid SaveWebsiteReliabilityRule(OmegaSDKRuleWebsiteReliability rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleWebsiteReliabilityTable>(rule, insert, auditUser, r => AssignWebsiteReliability(r, rule));
        }

        /// <summary>
        /// MaxPages and MaxLevels are copied without range checks.
        /// </summary>
        private static void AssignWebsiteReliability(OmegaSDKRuleWebsiteReliabilityTable r, OmegaSDKRuleWebsiteReliability rule)
        {
            r.BreakRuleWhenAnyErrorOccurred = rule.BreakRuleWhenAnyErrorOccurred;
            r.MaxPages = rule.MaxPages;
            r.CheckOffsiteLinks = rule.CheckOffsiteLinks;
            r.CancelIfBrokenLinksFound = rule.CancelIfBrokenLinksFound;
            r.ExcludeURLs = rule.ExcludeURLs;
            r.MaxLevels = rule.MaxLevels;
        }

        /// <summary>
        /// Email performance rules store message content, the check interval and round-trip alert
        /// settings.
        /// </summary>
        private Guid SaveEmailPerformanceRule(OmegaSDKRuleEmailPerformance rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleEmailPerformanceTable>(rule, insert, auditUser, r => AssignEmailPerformance(r, rule));
        }

        /// <summary>
        /// RoundTripAlert and RoundTripAlertSeconds are copied separately, so the seconds value is
        /// kept even when the alert flag is off.
        /// </summary>
        private static void AssignEmailPerformance(OmegaSDKRuleEmailPerformanceTable r, OmegaSDKRuleEmailPerformance rule)
        {
            r.BreakRuleWhenAnyErrorOccurred = rule.BreakRuleWhenAnyErrorOccurred;
            r.EmailSubject = rule.EmailSubject;
            r.EmailAttachment = rule.EmailAttachment;
            r.EmailMessage = rule.EmailMessage;
            r.IncomingEmailInterval = rule.IncomingEmailInterval;
            r.RoundTripAlert = rule.RoundTripAlert;
            r.RoundTripAlertSeconds = rule.RoundTripAlertSeconds;
            r.RetainMessage = rule.RetainMessage;
        }

        /// <summary>
        /// FTP site rules store a file list and their size and time checks.
        /// </summary>
        private Guid SaveFTPSiteRule(OmegaSDKRuleFTPSite rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleFTPSiteTable>(rule, insert, auditUser, r => AssignFTPSite(r, rule));
        }

        /// <summary>
        /// The size check is stored as option, value and unit, and the time check as an option plus
        /// days, hours and minutes.
        /// </summary>
        private static void AssignFTPSite(OmegaSDKRuleFTPSiteTable r, OmegaSDKRuleFTPSite rule)
        {
            r.BreakRuleWhenAnyErrorOccurred = rule.BreakRuleWhenAnyErrorOccurred;
            r.FilesList = rule.FilesList;
            r.CheckFileSize = rule.CheckFileSize;
            r.CheckFileExistence = rule.CheckFileExistence;
            r.TraverseSubDirectories = rule.TraverseSubDirectories;
            r.CheckFileTime = rule.CheckFileTime;
            r.CheckFileSizeOption = rule.CheckFileSizeOption;
            r.CheckFileSizeValue = rule.CheckFileSizeValue;
            r.CheckFileSizeUnit = rule.CheckFileSizeUnit;
            r.CheckFileTimeOption = rule.CheckFileTimeOption;
            r.Days = rule.Days;
            r.Hours = rule.Hours;
            r.Minutes = rule.Minutes;
        }

        /// <summary>
        /// Web session rules store the script, browser options, time limits and error filters.
        /// </summary>
        private Guid SaveWebSessionRule(OmegaSDKRuleWebSession rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleWebSessionTable>(rule, insert, auditUser, r => AssignWebSession(r, rule));
        }

        /// <summary>
        /// Each browser and limit setting is copied one to one; the table has no child rows.
        /// </summary>
        private static void AssignWebSession(OmegaSDKRuleWebSessionTable r, OmegaSDKRuleWebSession rule)
        {
            r.home_url = rule.home_url;
            r.rtp = rule.rtp;
            r.vbscript = rule.vbscript;
            r.parameters = rule.parameters;
            r.disable_new_window = rule.disable_new_window;
            r.re_run_script = rule.re_run_script;
            r.timeout = rule.timeout;
            r.no_external_url = rule.no_external_url;
            r.slow_mo = rule.slow_mo;
            r.headless_off = rule.headless_off;
            r.incognito = rule.incognito;
            r.viewport = rule.viewport;
            r.extra_arguments = rule.extra_arguments;
            r.ping_first = rule.ping_first;
            r.page_time_limit = rule.page_time_limit;
            r.rtp_time_limit = rule.rtp_time_limit;
            r.ping_limit = rule.ping_limit;
            r.hop_limit = rule.hop_limit;
            r.dns_limit = rule.dns_limit;
            r.page_errors = rule.page_errors;
            r.exclude_urls = rule.exclude_urls;
            r.attach_session_log = rule.attach_session_log;
            r.ignore_external_errors = rule.ignore_external_errors;
            r.ignore_exception_errors = rule.ignore_exception_errors;
            r.ignore_popup_errors = rule.ignore_popup_errors;
        }

        /// <summary>
        /// The IIS website rules share a website name and an exclude flag.
        /// </summary>
        private Guid SaveIISWebsiteAvailabilityRule(OmegaSDKRuleIISWebsiteAvailability rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleIISWebsiteAvailabilityTable>(rule, insert, auditUser, r => AssignIISWebsiteAvailability(r, rule));
        }

        /// <summary>
        /// Copies the site selection and the error-break flag.
        /// </summary>
        private static void AssignIISWebsiteAvailability(OmegaSDKRuleIISWebsiteAvailabilityTable r, OmegaSDKRuleIISWebsiteAvailability rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
            r.WebsiteName = rule.WebsiteName;
            r.ExcludeWebsite = rule.ExcludeWebsite;
        }

        /// <summary>
        /// The same site selection, plus the three thresholds.
        /// </summary>
        private Guid SaveIISWebsiteResponseTimeRule(OmegaSDKRuleIISWebsiteResponseTime rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleIISWebsiteResponseTimeTable>(rule, insert, auditUser, r => AssignIISWebsiteResponseTime(r, rule));
        }

        /// <summary>
        /// Same field set as the availability rule, plus low, medium and critical.
        /// </summary>
        private static void AssignIISWebsiteResponseTime(OmegaSDKRuleIISWebsiteResponseTimeTable r, OmegaSDKRuleIISWebsiteResponseTime rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
            r.WebsiteName = rule.WebsiteName;
            r.ExcludeWebsite = rule.ExcludeWebsite;
            r.low = rule.low;
            r.medium = rule.medium;
            r.critical = rule.critical;
        }

        /// <summary>
        /// The same site selection, plus the error code to check.
        /// </summary>
        private Guid SaveIISWebsiteErrorCodeCheckRule(OmegaSDKRuleIISWebsiteErrorCodeCheck rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleIISWebsiteErrorCodeCheckTable>(rule, insert, auditUser, r => AssignIISWebsiteErrorCodeCheck(r, rule));
        }

        /// <summary>
        /// The error code is copied as it is.
        /// </summary>
        private static void AssignIISWebsiteErrorCodeCheck(OmegaSDKRuleIISWebsiteErrorCodeCheckTable r, OmegaSDKRuleIISWebsiteErrorCodeCheck rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
            r.WebsiteName = rule.WebsiteName;
            r.ExcludeWebsite = rule.ExcludeWebsite;
            r.ErrorCode = rule.ErrorCode;
        }

        /// <summary>
        /// The app-pool rules share a pool name and an exclude flag.
        /// </summary>
        private Guid SaveIISApplicationPoolAvailabilityRule(OmegaSDKRuleIISApplicationPoolAvailability rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleIISApplicationPoolAvailabilityTable>(rule, insert, auditUser, r => AssignIISApplicationPoolAvailability(r, rule));
        }

        /// <summary>
        /// Copies the pool selection and the error-break flag.
        /// </summary>
        private static void AssignIISApplicationPoolAvailability(OmegaSDKRuleIISApplicationPoolAvailabilityTable r, OmegaSDKRuleIISApplicationPoolAvailability rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
            r.AppPoolName = rule.AppPoolName;
            r.ExcludeAppPool = rule.ExcludeAppPool;
        }

        /// <summary>
        /// The same pool selection, plus three CPU thresholds.
        /// </summary>
        private Guid SaveIISWorkerProcessCPUUsageRule(OmegaSDKRuleIISWorkerProcessCPUUsage rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleIISWorkerProcessCPUUsageTable>(rule, insert, auditUser, r => AssignIISWorkerProcessCPUUsage(r, rule));
        }

        /// <summary>
        /// Same fields as the pool availability rule, plus low, medium and critical.
        /// </summary>
        private static void AssignIISWorkerProcessCPUUsage(OmegaSDKRuleIISWorkerProcessCPUUsageTable r, OmegaSDKRuleIISWorkerProcessCPUUsage rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
            r.AppPoolName = rule.AppPoolName;
            r.ExcludeAppPool = rule.ExcludeAppPool;
            r.low = rule.low;
            r.medium = rule.medium;
            r.critical = rule.critical;
        }

        /// <summary>
        /// Worker process count rules have thresholds only, with no pool selection.
        /// </summary>
        private Guid SaveIISWorkerProcessCountRule(OmegaSDKRuleIISWorkerProcessCount rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleIISWorkerProcessCountTable>(rule, insert, auditUser, r => AssignIISWorkerProcessCount(r, rule));
        }

        /// <summary>
        /// Copies the error-break flag and the three thresholds.
        /// </summary>
        private static void AssignIISWorkerProcessCount(OmegaSDKRuleIISWorkerProcessCountTable r, OmegaSDKRuleIISWorkerProcessCount rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
            r.low = rule.low;
            r.medium = rule.medium;
            r.critical = rule.critical;
        }

        /// <summary>
        /// Worker status rules select a pool and hold one flag for each checked state.
        /// </summary>
        private Guid SaveIISWorkerProcessStatusRule(OmegaSDKRuleIISWorkerProcessStatus rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleIISWorkerProcessStatusTable>(rule, insert, auditUser, r => AssignIISWorkerProcessStatus(r, rule));
        }

        /// <summary>
        /// Copies the pool selection and the four state flags.
        /// </summary>
        private static void AssignIISWorkerProcessStatus(OmegaSDKRuleIISWorkerProcessStatusTable r, OmegaSDKRuleIISWorkerProcessStatus rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
            r.AppPoolName = rule.AppPoolName;
            r.ExcludeAppPool = rule.ExcludeAppPool;
            r.CheckRunning = rule.CheckRunning;
            r.CheckStarting = rule.CheckStarting;
            r.CheckStopping = rule.CheckStopping;
            r.CheckUnknown = rule.CheckUnknown;
        }

        /// <summary>
        /// From here on, each table type stores only the error-break flag and three thresholds.
        /// </summary>
        private Guid SaveServerUptimeRule(OmegaSDKRuleServerUptime rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleServerUptimeTable>(rule, insert, auditUser, r => AssignServerUptime(r, rule));
        }

        /// <summary>
        /// The threshold-only pattern: error-break flag plus low, medium and critical.
        /// </summary>
        private static void AssignServerUptime(OmegaSDKRuleServerUptimeTable r, OmegaSDKRuleServerUptime rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
            r.low = rule.low;
            r.medium = rule.medium;
            r.critical = rule.critical;
        }

        /// <summary>
        /// Threshold-only pattern, on the idle-workers table.
        /// </summary>
        private Guid SaveIdleWorkersRule(OmegaSDKRuleIdleWorkers rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleIdleWorkersTable>(rule, insert, auditUser, r => AssignIdleWorkers(r, rule));
        }

        /// <summary>
        /// Same four fields as the server uptime rule.
        /// </summary>
        private static void AssignIdleWorkers(OmegaSDKRuleIdleWorkersTable r, OmegaSDKRuleIdleWorkers rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
            r.low = rule.low;
            r.medium = rule.medium;
            r.critical = rule.critical;
        }

        /// <summary>
        /// Threshold-only pattern, on the busy-workers table.
        /// </summary>
        private Guid SaveBusyWorkersRule(OmegaSDKRuleBusyWorkers rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleBusyWorkersTable>(rule, insert, auditUser, r => AssignBusyWorkers(r, rule));
        }

        /// <summary>
        /// Same four fields as the server uptime rule.
        /// </summary>
        private static void AssignBusyWorkers(OmegaSDKRuleBusyWorkersTable r, OmegaSDKRuleBusyWorkers rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
            r.low = rule.low;
            r.medium = rule.medium;
            r.critical = rule.critical;
        }

        /// <summary>
        /// Threshold-only pattern, on the total-access table.
        /// </summary>
        private Guid SaveTotalAccessRule(OmegaSDKRuleTotalAccess rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleTotalAccessTable>(rule, insert, auditUser, r => AssignTotalAccess(r, rule));
        }

        /// <summary>
        /// Same four fields as the server uptime rule.
        /// </summary>
        private static void AssignTotalAccess(OmegaSDKRuleTotalAccessTable r, OmegaSDKRuleTotalAccess rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
            r.low = rule.low;
            r.medium = rule.medium;
            r.critical = rule.critical;
        }

        /// <summary>
        /// Threshold-only pattern, on the requests-per-second table.
        /// </summary>
        private Guid SaveRequestPerSecondRule(OmegaSDKRuleRequestPerSecond rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleRequestPerSecondTable>(rule, insert, auditUser, r => AssignRequestPerSecond(r, rule));
        }

        /// <summary>
        /// Same four fields as the server uptime rule.
        /// </summary>
        private static void AssignRequestPerSecond(OmegaSDKRuleRequestPerSecondTable r, OmegaSDKRuleRequestPerSecond rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
            r.low = rule.low;
            r.medium = rule.medium;
            r.critical = rule.critical;
        }

        /// <summary>
        /// Threshold-only pattern, on the bytes-per-second table.
        /// </summary>
        private Guid SaveBytesPerSecondRule(OmegaSDKRuleBytesPerSecond rule, bool insert, OmegaDbAuditUser auditUser)
        {
            return SaveRule<OmegaSDKRuleBytesPerSecondTable>(rule, insert, auditUser, r => AssignBytesPerSecond(r, rule));
        }

        /// <summary>
        /// Same four fields as the server uptime rule.
        /// </summary>
        private static void AssignBytesPerSecond(OmegaSDKRuleBytesPerSecondTable r, OmegaSDKRuleBytesPerSecond rule)
        {
            r.BreakRuleWhenAnyErroroccurred = rule.BreakRuleWhenAnyErroroccurred;
            r.low = rule.low;
            r.medium = rule.medium;
            r.critical = rule.critical;
        }

        // Adds the rule, or updates the rule of that name (its child rows replaced) when it exists and insert is false.
        private Guid SaveRule<T>(OmegaRuleBase rule, bool insert, OmegaDbAuditUser auditUser, Action<T> assign) where T : OmegaSDKRuleTable, new()
        {
            // The context carries the audit user, and the Update or Add call gets another object
            // with the same values.
            using (var context = PelvatraOmegaWebDefender_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                // The lookup is by name only, whatever the type, so a name taken by a rule of
                // another type still counts as a match.
                OmegaSDKRuleTable o = context.GetRuleByName(rule.name);
                // With insert set, an existing name is an error. With insert unset and no match,
                // control falls through to the add path, so an update of a missing rule creates
                // it.
                if (insert && o != null)
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                if (o != null)
                {
                    // An update must target a stored row of the same table type: saving a Service
                    // model under the name of a Perf rule throws here.
                    if (!(o is T))
                        throw new MyUserException("Rule type does not match existing record");
                    // Old child rows are deleted first because the assign step replaces the
                    // collection with newly built rows. ToList takes a snapshot, since deleting
                    // can change the navigation collection while it is being read.
                    if (o is OmegaSDKRuleServiceTable service && service.omegasdkruleoneservices != null)
                        context.Set<OmegaSDKRuleOneServiceTable>().RemoveRange(service.omegasdkruleoneservices.ToList());
                    if (o is OmegaSDKRulePerfTable perf && perf.omegasdkruleonecounters != null)
                        context.Set<OmegaSDKRuleOneCounterTable>().RemoveRange(perf.omegasdkruleonecounters.ToList());
                    // The update targets rows matching the name and applies the base fields before
                    // the type fields, the same order as the add path. A result of zero or less is
                    // a failure.
                    if (PelvatraOmegaWebDefender_COPIA.Update<T, OmegaSDKRuleTable>(context, (c, r) =>
                    {
                        r.AssignOmegaRuleBaseTable(rule);
                        assign(r);
                    }, m => m.name == rule.name, GetDbAuditUser(auditUser), false) <= 0)
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }
                    // An update keeps the stored rule's uuid.
                    return o.uuid;
                }
                // A new rule gets its name first, then the base fields, then the type fields. Add
                // is inferred over T, and the new entity's uuid is returned.
                var ro = new T { name = rule.name };
                ro.AssignOmegaRuleBaseTable(rule);
                assign(ro);
                if (PelvatraOmegaWebDefender_COPIA.Add(context, ro, GetDbAuditUser(auditUser)) <= 0)
                    throw new MyUserException("Failed to insert new rule definition");
                return ro.uuid;
            }
        }
    }
}
