/*
 * Defines one settings type per monitoring test. Each type derives from OmegaSDKRuleTable and adds
 * that test's options as public properties. Each overrides calculateCheckSumHelper in the same
 * way: it hands itself and the child checksum list to Utilities.calculateCheckSum and returns that
 * string unchanged. The base class decides when the helper runs and where childCheckSums comes
 * from, so these types keep no shared state and need no call order of their own. Nullable int
 * properties stay null until assigned, while plain bool and int properties start at false and 0.
 */
using System.Collections.Generic;

using RalriTor;
using RalriTor.Helper;

namespace ObmeTo.Models
{
    /// <summary>
    /// Web Services - Website Availability Test
    /// </summary>
    public class OmegaSDKRuleWebsiteAvailabilityTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// This is a plain bool, so a new instance holds false until a caller sets it.
        /// </summary>
        public bool BreakRuleWhenAnyErroroccurred { get; set; }

        /// <summary>
        /// Passes the instance itself, so whatever the utility returns is derived from this object
        /// and the forwarded list. The list is neither read nor changed here.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Web Services - Response Time Test
    /// </summary>
    public class OmegaSDKRuleWebsiteResponseTimeTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErrorOccurred { get; set; }
        /// <summary>
        /// The three levels are independent nullable ints, and nothing here orders or links them.
        /// Any combination may be set, and any level may be left null.
        /// </summary>
        public int? low { get; set; }
        public int? medium { get; set; }
        public int? critical { get; set; }
        public bool IgnoreBaseURL { get; set; }
        public bool SavePredictorOnly { get; set; }
        /// <summary>
        /// These are free-form strings with no parsing or validation in this type. They stay null
        /// until set.
        /// </summary>
        public string AdditionalURLs { get; set; }
        public string Filter { get; set; }

        /// <summary>
        /// This is the same forwarding as in the other rule types. The method names no property, so
        /// adding a property to this class needs no change here.
        /// </summary>
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Web Services - Website Reliability Test
    /// </summary>
    public class OmegaSDKRuleWebsiteReliabilityTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErrorOccurred { get; set; }
        /// <summary>
        /// MaxPages and MaxLevels are nullable, so an unassigned limit reads as null rather than 0.
        /// </summary>
        public int? MaxPages { get; set; }
        public bool CheckOffsiteLinks { get; set; }
        public bool CancelIfBrokenLinksFound { get; set; }
        /// <summary>
        /// This string is stored as given. Any splitting into separate URLs happens outside this
        /// type.
        /// </summary>
        public string ExcludeURLs { get; set; }
        public int? MaxLevels { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Web Services - Email Performance Test
    /// </summary>
    public class OmegaSDKRuleEmailPerformanceTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErrorOccurred { get; set; }
        public string EmailSubject { get; set; }
        public string EmailAttachment { get; set; }
        public string EmailMessage { get; set; }
        /// <summary>
        /// This is nullable, so an unassigned interval reads as null, not 0.
        /// </summary>
        public int? IncomingEmailInterval { get; set; }
        /// <summary>
        /// RoundTripAlert and RoundTripAlertSeconds are set separately. Turning the flag on does
        /// not assign the seconds, which stay null until given.
        /// </summary>
        public bool RoundTripAlert { get; set; }
        public int? RoundTripAlertSeconds { get; set; }
        public bool RetainMessage { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Web Services - FTP Performance Test
    /// </summary>
    public class OmegaSDKRuleFTPSiteTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErrorOccurred { get; set; }
        public string FilesList { get; set; }
        public bool CheckFileSize { get; set; }
        public bool CheckFileExistence { get; set; }
        public bool TraverseSubDirectories { get; set; }
        public bool CheckFileTime { get; set; }
        /// <summary>
        /// The size check is spread over three nullable ints for option, value and unit. This type
        /// does not tie them to CheckFileSize, so each must be assigned on its own.
        /// </summary>
        public int? CheckFileSizeOption { get; set; }
        public int? CheckFileSizeValue { get; set; }
        public int? CheckFileSizeUnit { get; set; }
        public int? CheckFileTimeOption { get; set; }
        /// <summary>
        /// Days, Hours and Minutes are separate nullable fields with no range checks. For example,
        /// Hours may hold 30 without anything being carried into Days.
        /// </summary>
        public int? Days { get; set; }
        public int? Hours { get; set; }
        public int? Minutes { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Web Services - Web Session Test
    /// </summary>
    public class OmegaSDKRuleWebSessionTable : OmegaSDKRuleTable
    {
        /// <summary>
        /// The property names here are lower case with underscores, unlike the other rule types.
        /// Any mapping by name sees them exactly as written.
        /// </summary>
        public string home_url { get; set; }
        public string rtp { get; set; }
        public string vbscript { get; set; }
        public string parameters { get; set; }
        public bool disable_new_window { get; set; }
        /// <summary>
        /// re_run_script and timeout are plain ints, so an instance that never assigns them holds
        /// 0, not null, unlike the nullable limits below.
        /// </summary>
        public int re_run_script { get; set; }
        public int timeout { get; set; }
        public bool no_external_url { get; set; }
        public int? slow_mo { get; set; }
        public bool headless_off { get; set; }
        public bool incognito { get; set; }
        /// <summary>
        /// viewport and extra_arguments are raw strings; this type does not parse or check their
        /// format.
        /// </summary>
        public string viewport { get; set; }
        public string extra_arguments { get; set; }
        public bool ping_first { get; set; }
        /// <summary>
        /// Each limit from page_time_limit through dns_limit is a separate nullable int. None is
        /// derived from another, and any may be null.
        /// </summary>
        public int? page_time_limit { get; set; }
        public int? rtp_time_limit { get; set; }
        public int? ping_limit { get; set; }
        public int? hop_limit { get; set; }
        public int? dns_limit { get; set; }
        public string page_errors { get; set; }
        public string exclude_urls { get; set; }
        /// <summary>
        /// These four flags all start false, so a fresh instance has every one of these options
        /// off.
        /// </summary>
        public bool attach_session_log { get; set; }
        public bool ignore_external_errors { get; set; }
        public bool ignore_exception_errors { get; set; }
        public bool ignore_popup_errors { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// IIS SERVER TEST SUITE - Web Site Availability Test
    /// </summary>
    public class OmegaSDKRuleIISWebsiteAvailabilityTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErroroccurred { get; set; }
        /// <summary>
        /// WebsiteName and ExcludeWebsite are independent. ExcludeWebsite is false on a new
        /// instance whether or not a name is set.
        /// </summary>
        public string WebsiteName { get; set; }
        public bool ExcludeWebsite { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// IIS SERVER TEST SUITE - Web Site Response Time Test
    /// </summary>
    public class OmegaSDKRuleIISWebsiteResponseTimeTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErroroccurred { get; set; }
        public string WebsiteName { get; set; }
        public bool ExcludeWebsite { get; set; }
        /// <summary>
        /// These thresholds have the same nullable, unordered shape as in the response time test
        /// above.
        /// </summary>
        public int? low { get; set; }
        public int? medium { get; set; }
        public int? critical { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// IIS SERVER TEST SUITE - Web Site Error Code Test
    /// </summary>
    public class OmegaSDKRuleIISWebsiteErrorCodeCheckTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErroroccurred { get; set; }
        public string WebsiteName { get; set; }
        public bool ExcludeWebsite { get; set; }
        /// <summary>
        /// ErrorCode is a plain int, so an unassigned value is 0 rather than null.
        /// </summary>
        public int ErrorCode { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// IIS SERVER TEST SUITE - Application Pool Availability Test
    /// </summary>
    public class OmegaSDKRuleIISApplicationPoolAvailabilityTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErroroccurred { get; set; }
        /// <summary>
        /// AppPoolName is a string that stays null until set, and ExcludeAppPool starts false.
        /// </summary>
        public string AppPoolName { get; set; }
        public bool ExcludeAppPool { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// IIS SERVER TEST SUITE - Worker Process CPU Usage Test
    /// </summary>
    public class OmegaSDKRuleIISWorkerProcessCPUUsageTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErroroccurred { get; set; }
        public string AppPoolName { get; set; }
        public bool ExcludeAppPool { get; set; }
        public int? low { get; set; }
        public int? medium { get; set; }
        public int? critical { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// IIS SERVER TEST SUITE - Worker Process Count Test
    /// </summary>
    public class OmegaSDKRuleIISWorkerProcessCountTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErroroccurred { get; set; }
        /// <summary>
        /// This type has no name or exclude properties, only the break flag and the three nullable
        /// levels.
        /// </summary>
        public int? low { get; set; }
        public int? medium { get; set; }
        public int? critical { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// IIS SERVER TEST SUITE - Worker Process Status Monitoring
    /// </summary>
    public class OmegaSDKRuleIISWorkerProcessStatusTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErroroccurred { get; set; }
        public string AppPoolName { get; set; }
        public bool ExcludeAppPool { get; set; }
        /// <summary>
        /// The four Check flags are separate bools that all start false, so a new instance selects
        /// none of the states.
        /// </summary>
        public bool CheckRunning { get; set; }
        public bool CheckStarting { get; set; }
        public bool CheckStopping { get; set; }
        public bool CheckUnknown { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Server Performance - Server Uptime
    /// </summary>
    public class OmegaSDKRuleServerUptimeTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErroroccurred { get; set; }
        /// <summary>
        /// The Server Uptime, Idle Workers, Busy Workers, Total Access, Request Per Second and
        /// Bytes Per Second types carry identical properties. They are still distinct types, and
        /// each has its own override.
        /// </summary>
        public int? low { get; set; }
        public int? medium { get; set; }
        public int? critical { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Server Performance - Idle Workers
    /// </summary>
    public class OmegaSDKRuleIdleWorkersTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErroroccurred { get; set; }
        public int? low { get; set; }
        public int? medium { get; set; }
        public int? critical { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Server Performance - Busy Workers
    /// </summary>
    public class OmegaSDKRuleBusyWorkersTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErroroccurred { get; set; }
        public int? low { get; set; }
        public int? medium { get; set; }
        public int? critical { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Server Performance - Total Access
    /// </summary>
    public class OmegaSDKRuleTotalAccessTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErroroccurred { get; set; }
        public int? low { get; set; }
        public int? medium { get; set; }
        public int? critical { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Server Performance - Request Per Second
    /// </summary>
    public class OmegaSDKRuleRequestPerSecondTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErroroccurred { get; set; }
        public int? low { get; set; }
        public int? medium { get; set; }
        public int? critical { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }

    /// <summary>
    /// Server Performance - Byte per Second
    /// </summary>
    public class OmegaSDKRuleBytesPerSecondTable : OmegaSDKRuleTable
    {
        public bool BreakRuleWhenAnyErroroccurred { get; set; }
        public int? low { get; set; }
        public int? medium { get; set; }
        public int? critical { get; set; }

        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
