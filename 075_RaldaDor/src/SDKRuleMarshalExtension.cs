/*
 * Converts rule records read through the ObmeToContext data layer into OmegaRuleBase model
 * objects, and loads a single rule record by name. GetRuleByName first reads only the
 * discriminator column with raw SQL, hands it to DetermineRuleType to pick the concrete table
 * class by reflection, then calls the generic InternalGetRuleByNameAndType through reflection so
 * the query targets that subtype. TranslateDbObject then takes such a record and walks a chain of
 * type checks, copying the shared base data and the type-specific fields into a new model object.
 * No state is kept between calls; every result and every list in it is built fresh.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using RalriTor;
using TellaVo;
using FenvoTor;
using ObmeTo;
using ObmeTo.Models;
using SyvaVia;

namespace RaldaDor
{
    /// <summary>
    /// Extension methods that link the database layer to the rule model: loading by name on the
    /// context, and translating a loaded record into its model type.
    /// </summary>
    public static class SDKRuleMarshalExtension
    {
        // Returns TellaVo rule based on a DAL table
        public static OmegaRuleBase TranslateDbObject(this OmegaSDKRuleTable rule)
        {
            // A null record gives a null result instead of an exception, so a lookup that found
            // nothing can be passed straight in; calling an extension method on null is legal
            // because it compiles to a static call.
            if (rule == null)
                return null;


            // The checks run top to bottom and the first one that matches returns. Because `is`
            // also matches derived classes, a new table class that derives from one already tested
            // here must get its branch above its base, or the base branch will take it.
            if (rule is OmegaSDKRuleServiceTable)
            {
                var result = new OmegaBaselineRuleService();
           
                // Every branch calls this before copying its own fields, so any property it also
                // sets is overwritten by the explicit assignments that follow.
                result.AssignOmegaRuleBaseData( rule );

                // The `is` test above guarantees this `as` cast is not null.
                var ruleSvc = rule as OmegaSDKRuleServiceTable;
                result.stalled = ruleSvc.stalled;
                result.installed = ruleSvc.installed;
                result.not_installed = ruleSvc.not_installed;
                result.running = ruleSvc.running;
                result.stopped = ruleSvc.stopped;
                result.paused = ruleSvc.paused;
                result.start_pending = ruleSvc.start_pending;
                result.stop_pending = ruleSvc.stop_pending;
                result.continue_pending = ruleSvc.continue_pending;
                result.pause_pending = ruleSvc.pause_pending;
                result.method = ruleSvc.method;
                result.action = ruleSvc.action;
                result.fire_even_corrected = ruleSvc.fire_even_corrected;
                result.fire_individual = ruleSvc.fire_individual;
                result.fina = ruleSvc.fina;
                result.ignore_disabled = ruleSvc.ignore_disabled;

                // A null child collection leaves the model's list as the constructor set it. An
                // empty collection produces an empty list, so callers can still tell "none loaded"
                // from "loaded but empty".
                if (ruleSvc.omegasdkruleoneservices != null)
                {
                    result.omegaruleoneservices = new List<OmegaRuleOneService>();
                    // Sorting by display_name makes the output order independent of database row
                    // order; for example, entries named "Spooler" then "DHCP" come out as "DHCP",
                    // "Spooler". ToList materialises the sorted sequence before the loop.
                    foreach (var one_service in ruleSvc.omegasdkruleoneservices.OrderBy( m => m.display_name ).ToList())
                    {
                        // Each child is copied into a new OmegaRuleOneService, so only these four
                        // fields reach the model and the result holds no reference to the
                        // data-layer child entities.
                        result.omegaruleoneservices.Add( new OmegaRuleOneService()
                        {
                            display_name = one_service.display_name,
                            service_name = one_service.service_name,
                            use_regexp = one_service.use_regexp,
                            use_macro = one_service.use_macro
                        });
                    }
                }

                // Only the service and performance branches set product; every other branch leaves
                // it as AssignOmegaRuleBaseData or the constructor left it.
                result.product = RaldaDor.Marshal.GetProductName();
                // A new list is created for each call, so changing one result's node types never
                // affects another. Service and performance rules are the only ones that accept
                // cluster nodes as well as windows nodes.
                result.supported_node_types = new List<string>() { "windows", "cluster node" };
                return result;
            }

            if (rule is OmegaSDKRulePerfTable)
            {
                var result = new OmegaBaselineRulePerf();
              
                result.AssignOmegaRuleBaseData( rule );

                // Beyond the shared base data, the performance rule copies its main counter
                // definition, its threshold levels and its volume-label filter.
                var rulePerf = (rule as OmegaSDKRulePerfTable);
                result.rule_option = rulePerf.rule_option;
                result.method = rulePerf.method;
                result.perf_object = rulePerf.perf_object;
                result.perf_counter = rulePerf.perf_counter;
                result.perf_instance_include = rulePerf.perf_instance_include;
                result.perf_instance = rulePerf.perf_instance;
                result.instance_use_regexp = rulePerf.instance_use_regexp;
                result.algorithm = rulePerf.algorithm;
                result.calculation = rulePerf.calculation;
                result.delta_interval = rulePerf.delta_interval;
                result.scale = rulePerf.scale;
                result.compare = rulePerf.compare;
                result.value_1 = rulePerf.value_1;
                result.value_2 = rulePerf.value_2;
                result.acceptable_operation = rulePerf.acceptable_operation;
                result.approaching_limit = rulePerf.approaching_limit;
                result.at_limit = rulePerf.at_limit;
                result.exceed_limit = rulePerf.exceed_limit;
                result.major_overload = rulePerf.major_overload;
                result.continue_check = rulePerf.continue_check;
                result.subrule_logic = rulePerf.subrule_logic;
                result.fire_individual = rulePerf.fire_individual;
                result.fina = rulePerf.fina;
                result.match_instance = rulePerf.match_instance;
                result.save_prd_only = rulePerf.save_prd_only;
                result.volume_label_condition = rulePerf.volume_label_condition;
                result.volume_label_value = rulePerf.volume_label_value;
                result.volume_label_match_case = rulePerf.volume_label_match_case;
                result.volume_label_match_whole_word = rulePerf.volume_label_match_whole_word;

                // As with the service children, null keeps the model's default list and an empty
                // collection gives an empty list.
                if (rulePerf.omegasdkruleonecounters != null)
                {
                    result.omegaruleonecounters = new List<OmegaRuleOneCounter>();
                    // Subrule counters are ordered by rank ascending, so ranks 3, 1, 2 come out as
                    // 1, 2, 3. OrderBy is stable, so counters with equal rank keep the order the
                    // collection returned them in.
                    foreach( var one_counter in rulePerf.omegasdkruleonecounters.OrderBy( m => m.rank ).ToList() )
                    {
                        // Each counter becomes a new OmegaRuleOneCounter carrying its formula, its
                        // own counter selection, its comparison values and var_name.
                        result.omegaruleonecounters.Add(new OmegaRuleOneCounter()
                        {
                            subrule_type = one_counter.subrule_type,
                            formula = one_counter.formula,
                            perf_object = one_counter.perf_object,
                            perf_counter = one_counter.perf_counter,
                            perf_instance_include = one_counter.perf_instance_include,
                            perf_instance = one_counter.perf_instance,
                            instance_use_regexp = one_counter.instance_use_regexp,
                            algorithm = one_counter.algorithm,
                            calculation = one_counter.calculation,
                            delta_interval = one_counter.delta_interval,
                            scale = one_counter.scale,
                            compare = one_counter.compare,
                            value_1 = one_counter.value_1,
                            value_2 = one_counter.value_2,
                            var_name = one_counter.var_name
                        });
                    }
                }

                result.product = RaldaDor.Marshal.GetProductName();
                result.supported_node_types = new List<string>() { "windows", "cluster node" };

                return result;
            }

            // The website branches share the break-on-error flag, but its casing differs by class
            // (BreakRuleWhenAnyErroroccurred here and BreakRuleWhenAnyErrorOccurred in the next
            // three), so each assignment must use the spelling of its own class.
            if (rule is OmegaSDKRuleWebsiteAvailabilityTable)
            {
                var result = new OmegaSDKRuleWebsiteAvailability();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleWebsiteAvailabilityTable);
                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;

                // The web-target rules (availability, response time, reliability, web session)
                // accept only "url" nodes.
                result.supported_node_types = new List<string>() { "url" };

                return result;
            }

            if (rule is OmegaSDKRuleWebsiteResponseTimeTable)
            {
                var result = new OmegaSDKRuleWebsiteResponseTime();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleWebsiteResponseTimeTable);

                // Besides the flag, the response-time branch copies its low, medium and critical
                // thresholds, the base-URL and predictor options, and the AdditionalURLs and
                // Filter values as they stand.
                result.BreakRuleWhenAnyErrorOccurred = rule2.BreakRuleWhenAnyErrorOccurred;
                result.low = rule2.low;
                result.medium = rule2.medium;
                result.critical = rule2.critical;
                result.IgnoreBaseURL = rule2.IgnoreBaseURL;
                result.SavePredictorOnly = rule2.SavePredictorOnly;
                result.AdditionalURLs = rule2.AdditionalURLs;
                result.Filter = rule2.Filter;

                result.supported_node_types = new List<string>() { "url"};

                return result;
            }

            if (rule is OmegaSDKRuleWebsiteReliabilityTable)
            {
                var result = new OmegaSDKRuleWebsiteReliability();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleWebsiteReliabilityTable);

                // The reliability branch copies its crawl limits (MaxPages, MaxLevels), its
                // off-site and broken-link options, and its exclusion list.
                result.BreakRuleWhenAnyErrorOccurred = rule2.BreakRuleWhenAnyErrorOccurred;
                result.MaxPages = rule2.MaxPages;
                result.CheckOffsiteLinks = rule2.CheckOffsiteLinks;
                result.CancelIfBrokenLinksFound = rule2.CancelIfBrokenLinksFound;
                result.ExcludeURLs = rule2.ExcludeURLs;
                result.MaxLevels = rule2.MaxLevels;

                result.supported_node_types = new List<string>() { "url" };

                return result;
            }

            if (rule is OmegaSDKRuleEmailPerformanceTable)
            {
                var result = new OmegaSDKRuleEmailPerformance();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleEmailPerformanceTable);

                // The email branch copies its message content, its incoming-mail interval, the
                // round-trip alert and its threshold in seconds, and the retain option.
                result.BreakRuleWhenAnyErrorOccurred = rule2.BreakRuleWhenAnyErrorOccurred;
                result.EmailSubject = rule2.EmailSubject;
                result.EmailAttachment = rule2.EmailAttachment;
                result.EmailMessage = rule2.EmailMessage;
                result.IncomingEmailInterval = rule2.IncomingEmailInterval;
                result.RoundTripAlert = rule2.RoundTripAlert;
                result.RoundTripAlertSeconds = rule2.RoundTripAlertSeconds;
                result.RetainMessage = rule2.RetainMessage;

                // Email performance rules target only "mail" nodes.
                result.supported_node_types = new List<string>() { "mail" };

                return result;
            }

            if (rule is OmegaSDKRuleFTPSiteTable)
            {
                var result = new OmegaSDKRuleFTPSite();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleFTPSiteTable);

                // The FTP branch copies its file list, its size and time checks, and the
                // Days/Hours/Minutes age values.
                result.BreakRuleWhenAnyErrorOccurred = rule2.BreakRuleWhenAnyErrorOccurred;
                result.FilesList = rule2.FilesList;
                result.CheckFileSize = rule2.CheckFileSize;
                result.CheckFileExistence = rule2.CheckFileExistence;
                result.TraverseSubDirectories = rule2.TraverseSubDirectories;
                result.CheckFileTime = rule2.CheckFileTime;
                result.CheckFileSizeOption = rule2.CheckFileSizeOption;
                result.CheckFileSizeValue = rule2.CheckFileSizeValue;
                result.CheckFileSizeUnit = rule2.CheckFileSizeUnit;
                result.CheckFileTimeOption = rule2.CheckFileTimeOption;
                result.Days = rule2.Days;
                result.Hours = rule2.Hours;
                result.Minutes = rule2.Minutes;

                // FTP site rules target only "ftp" nodes.
                result.supported_node_types = new List<string>() { "ftp" };

                return result;
            }

            if (rule is OmegaSDKRuleWebSessionTable)
            {
                var result = new OmegaSDKRuleWebSession();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleWebSessionTable);

                // The web session rule has no break-on-error flag; it copies its script, browser
                // options and per-stage time limits instead.
                result.home_url = rule2.home_url;
                result.rtp = rule2.rtp;
                result.vbscript = rule2.vbscript;
                result.parameters = rule2.parameters;
                result.disable_new_window = rule2.disable_new_window;
                result.re_run_script = rule2.re_run_script;
                result.timeout = rule2.timeout;
                result.no_external_url = rule2.no_external_url;
                result.slow_mo = rule2.slow_mo;
                result.headless_off = rule2.headless_off;
                result.incognito = rule2.incognito;
                result.viewport = rule2.viewport;
                result.extra_arguments = rule2.extra_arguments;
                result.ping_first = rule2.ping_first;
                result.page_time_limit = rule2.page_time_limit;
                result.rtp_time_limit = rule2.rtp_time_limit;
                result.ping_limit = rule2.ping_limit;
                result.hop_limit = rule2.hop_limit;
                result.dns_limit = rule2.dns_limit;
                result.page_errors = rule2.page_errors;
                result.exclude_urls = rule2.exclude_urls;
                result.attach_session_log = rule2.attach_session_log;
                result.ignore_external_errors = rule2.ignore_external_errors;
                result.ignore_exception_errors = rule2.ignore_exception_errors;
                result.ignore_popup_errors = rule2.ignore_popup_errors;
  
                result.supported_node_types = new List<string>() { "url" };

                return result;
            }

            if (rule is OmegaSDKRuleIISWebsiteAvailabilityTable)
            {
                var result = new OmegaSDKRuleIISWebsiteAvailability();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleIISWebsiteAvailabilityTable);

                // The IIS website rules each carry a WebsiteName plus an ExcludeWebsite option,
                // then any type-specific values such as thresholds or ErrorCode.
                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;
                result.WebsiteName = rule2.WebsiteName;
                result.ExcludeWebsite = rule2.ExcludeWebsite;

                // The IIS branches and the later server and worker branches all target "windows"
                // nodes only, with no cluster-node entry.
                result.supported_node_types = new List<string>() { "windows" };

                return result;
            }

            if (rule is OmegaSDKRuleIISWebsiteResponseTimeTable)
            {
                var result = new OmegaSDKRuleIISWebsiteResponseTime();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleIISWebsiteResponseTimeTable);

                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;
                result.WebsiteName = rule2.WebsiteName;
                result.ExcludeWebsite = rule2.ExcludeWebsite;
                result.low = rule2.low;
                result.medium = rule2.medium;
                result.critical = rule2.critical;

                result.supported_node_types = new List<string>() { "windows" };

                return result;
            }

            if (rule is OmegaSDKRuleIISWebsiteErrorCodeCheckTable)
            {
                var result = new OmegaSDKRuleIISWebsiteErrorCodeCheck();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleIISWebsiteErrorCodeCheckTable);

                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;
                result.WebsiteName = rule2.WebsiteName;
                result.ExcludeWebsite = rule2.ExcludeWebsite;
                result.ErrorCode = rule2.ErrorCode;

                result.supported_node_types = new List<string>() { "windows" };

                return result;
            }

            if (rule is OmegaSDKRuleIISApplicationPoolAvailabilityTable)
            {
                var result = new OmegaSDKRuleIISApplicationPoolAvailability();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleIISApplicationPoolAvailabilityTable);

                // The application-pool rules filter by AppPoolName and ExcludeAppPool instead of
                // by website.
                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;
                result.AppPoolName = rule2.AppPoolName;
                result.ExcludeAppPool = rule2.ExcludeAppPool;

                result.supported_node_types = new List<string>() { "windows" };

                return result;
            }

            if (rule is OmegaSDKRuleIISWorkerProcessCPUUsageTable)
            {
                var result = new OmegaSDKRuleIISWorkerProcessCPUUsage();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleIISWorkerProcessCPUUsageTable);

                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;
                result.AppPoolName = rule2.AppPoolName;
                result.ExcludeAppPool = rule2.ExcludeAppPool;
                result.low = rule2.low;
                result.medium = rule2.medium;
                result.critical = rule2.critical;

                result.supported_node_types = new List<string>() { "windows" };

                return result;
            }

            // The worker-process count copies no pool or website filter, only the flag and its
            // three threshold levels.
            if (rule is OmegaSDKRuleIISWorkerProcessCountTable)
            {
                var result = new OmegaSDKRuleIISWorkerProcessCount();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleIISWorkerProcessCountTable);

                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;
                result.low = rule2.low;
                result.medium = rule2.medium;
                result.critical = rule2.critical;

                result.supported_node_types = new List<string>() { "windows" };

                return result;
            }

            if (rule is OmegaSDKRuleIISWorkerProcessStatusTable)
            {
                var result = new OmegaSDKRuleIISWorkerProcessStatus();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleIISWorkerProcessStatusTable);

                // The status branch copies a separate flag for each state it checks (running,
                // starting, stopping, unknown) in place of thresholds.
                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;
                result.AppPoolName = rule2.AppPoolName;
                result.ExcludeAppPool = rule2.ExcludeAppPool;
                result.CheckRunning = rule2.CheckRunning;
                result.CheckStarting = rule2.CheckStarting;
                result.CheckStopping = rule2.CheckStopping;
                result.CheckUnknown = rule2.CheckUnknown;

                result.supported_node_types = new List<string>() { "windows" };

                return result;
            }

            // From here on, each branch copies the same four values (break flag plus low, medium
            // and critical) into its own result class; only the class differs.
            if (rule is OmegaSDKRuleServerUptimeTable)
            {
                var result = new OmegaSDKRuleServerUptime();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleServerUptimeTable);

                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;
                result.low = rule2.low;
                result.medium = rule2.medium;
                result.critical = rule2.critical;

                result.supported_node_types = new List<string>() { "windows" };

                return result;
            }

            if (rule is OmegaSDKRuleIdleWorkersTable)
            {
                var result = new OmegaSDKRuleIdleWorkers();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleIdleWorkersTable);

                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;
                result.low = rule2.low;
                result.medium = rule2.medium;
                result.critical = rule2.critical;

                result.supported_node_types = new List<string>() { "windows" };

                return result;
            }

            if (rule is OmegaSDKRuleBusyWorkersTable)
            {
                var result = new OmegaSDKRuleBusyWorkers();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleBusyWorkersTable);

                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;
                result.low = rule2.low;
                result.medium = rule2.medium;
                result.critical = rule2.critical;

                result.supported_node_types = new List<string>() { "windows" };

                return result;
            }

            if (rule is OmegaSDKRuleTotalAccessTable)
            {
                var result = new OmegaSDKRuleTotalAccess();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleTotalAccessTable);

                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;
                result.low = rule2.low;
                result.medium = rule2.medium;
                result.critical = rule2.critical;

                result.supported_node_types = new List<string>() { "windows" };

                return result;
            }

            // The request-rate and byte-rate branches follow the same four-value pattern as the
            // threshold rules before them.
            if (rule is OmegaSDKRuleRequestPerSecondTable)
            {
                var result = new OmegaSDKRuleRequestPerSecond();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleRequestPerSecondTable);

                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;
                result.low = rule2.low;
                result.medium = rule2.medium;
                result.critical = rule2.critical;

                result.supported_node_types = new List<string>() { "windows" };

                return result;
            }

            if (rule is OmegaSDKRuleBytesPerSecondTable)
            {
                var result = new OmegaSDKRuleBytesPerSecond();

                result.AssignOmegaRuleBaseData( rule );

                var rule2 = (rule as OmegaSDKRuleBytesPerSecondTable);

                result.BreakRuleWhenAnyErroroccurred = rule2.BreakRuleWhenAnyErroroccurred;
                result.low = rule2.low;
                result.medium = rule2.medium;
                result.critical = rule2.critical;

                result.supported_node_types = new List<string>() { "windows" };

                return result;
            }

            // Any record whose runtime type matches no branch, such as a plain OmegaSDKRuleTable
            // instance, ends here with a generic exception and not a null result.
            throw new Exception("Not implemented");
        }




        /// <summary>
        /// Maps a discriminator string to the table class that has the same name plus a "table"
        /// suffix, ignoring case, so a discriminator "OmegaSDKRuleFTPSite" matches
        /// OmegaSDKRuleFTPSiteTable. Only subclasses are searched (IsSubclassOf excludes the base
        /// itself, though it includes indirect subclasses). The assemblies are scanned again on
        /// every call, and if two types match, the pick depends on GetTypes order.
        /// </summary>
        static Type DetermineRuleType(string discriminator)
        {
            // Polymorphic queries are not supported here, so we need to determine the type of database record first !!!

            // First, try to find the rule class among Web Defender classes:
            var ruleType = typeof(ObmeToContext).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList().Where( m => string.Compare(m.Name, discriminator + "table", true) == 0 ).FirstOrDefault();
            // Returning here means a match in the context's assembly takes precedence over a
            // same-named class found in the second search.
            if (ruleType != null)
            {
                return ruleType;
            }

            // If not found, find the rule class among Omega Common classes:
            ruleType = typeof(OmegaSDKRuleTable).Assembly.GetTypes().Where(m => m.IsSubclassOf(typeof(OmegaSDKRuleTable))).ToList().Where(m => string.Compare(m.Name, discriminator + "table", true) == 0).FirstOrDefault();
            if (ruleType != null)
            {
                return ruleType;
            }

            // If a matching rule class not found, return default class:
            return typeof( OmegaSDKRuleTable );
        }

        /// <summary>
        /// Only GetRuleByName reaches this method, by looking it up by its name string, so renaming
        /// it makes GetMethod return null and the lookup fail. OfType&lt;T&gt; makes the query ask
        /// for the chosen subtype, so the record comes back with that subtype's columns.
        /// </summary>
        static OmegaSDKRuleTable InternalGetRuleByNameAndType<T>( ObmeToContext context, string name ) where T : OmegaSDKRuleTable
        {
            // A missing name gives null; if several records share the name, whichever row the
            // query returns first is used.
            return context.omegasdkrules.OfType<T>().Where( m => m.name == name ).FirstOrDefault() as OmegaSDKRuleTable;
        }

        public static OmegaSDKRuleTable GetRuleByName(this ObmeToContext context, string name)
        {
            // The table name is a fixed literal placed in by String.Format; the rule name is not
            // formatted in but passed as the @p0 parameter through SqlQuery's argument list.
            string query = String.Format("select [DISCRIMINATOR] from {0} where NAME = @p0", "VALNEVO_OMEGA_WEBDEFENDER_RULE");
            // Only the first row is read. A missing record and a null discriminator column both
            // give null, which returns null below.
            var discriminator = context.Database.SqlQuery<string>(query, name).FirstOrDefault();
            if (discriminator == null)
                return null;

            // The discriminator decides the closed generic type used for the real query; an
            // unknown value falls back to OmegaSDKRuleTable.
            var ruleType = RaldaDor.SDKRuleMarshalExtension.DetermineRuleType(discriminator);

            // A generic argument cannot be a runtime Type in a normal call, so the private static
            // helper is found by reflection (Static | NonPublic) and closed over ruleType. The
            // where-constraint is met because DetermineRuleType returns either a subclass of
            // OmegaSDKRuleTable or that class itself.
            var addSDKRuleMi = typeof(RaldaDor.SDKRuleMarshalExtension).GetMethod("InternalGetRuleByNameAndType", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            var gAddSDKRuleMi = addSDKRuleMi.MakeGenericMethod(ruleType);

            // The target is null because the method is static. An exception thrown inside the
            // helper reaches the caller wrapped in TargetInvocationException, not as the original
            // exception type.
            return gAddSDKRuleMi.Invoke(null, new object[] { context, name }) as OmegaSDKRuleTable;
        }



    }
}
