/*
 * Groups string constants, each an upper-case tag naming one kind of monitoring rule: website
 * checks, email, FTP, web sessions, IIS sites, application pools and worker processes, and
 * server-wide counters.
 */
namespace FenvoTor
{
    /// <summary>
    /// These are const, so at compile time their values are copied into every assembly that uses
    /// them; changing a value means rebuilding those callers too.
    /// </summary>
    public static class Constants
    {
        public const string RuleWebsiteAvailabilityTypeString = "WEBSITEAVAILABILITY";

        public const string RuleWebsiteResponseTimeTypeString = "WEBSITERESPONSETIME";

        public const string RuleWebsiteReliabilityTypeString = "WEBSITERELIABILITY";

        public const string RuleEmailPerformanceTypeString = "EMAILPERFORMANCE";

        public const string RuleFTPSiteTypeString = "FTPSITE";

        public const string RuleWebSessionTypeString = "WEBSESSION";

        public const string RuleIISWebsiteAvailabilityTypeString = "IISWEBSITEAVAILABILITY";

        public const string RuleIISWebsiteResponseTimeTypeString = "IISWEBSITERESPONSETIME";

        public const string RuleIISWebsiteErrorCodeCheckTypeString = "IISWEBSITEERRORCODECHECK";

        /// <summary>
        /// From here the IIS tags move from websites to application pools and worker processes; the
        /// tags after them cover uptime, worker counts and traffic rates.
        /// </summary>
        public const string RuleIISApplicationPoolAvailabilityTypeString = "IISAPPLICATIONPOOLAVAILABILITY";
        public const string RuleIISWorkerProcessCPUUsageTypeString = "IISWORKERPROCESSCPUUSAGE";
        public const string RuleIISWorkerProcessCountTypeString = "IISWORKERPROCESSCOUNT";
        public const string RuleIISWorkerProcessStatusTypeString = "IISWORKERPROCESSSTATUS";
        public const string RuleServerUptimeTypeString = "SERVERUPTIME";
        public const string RuleIdleWorkersTypeString = "IDLEWORKERS";
        public const string RuleBusyWorkersTypeString = "BUSYWORKERS";
        public const string RuleTotalAccessTypeString = "TOTALACCESS";
        public const string RuleRequestPerSecondTypeString = "REQUESTPERSECOND";
        public const string RuleBytesPerSecondTypeString = "BYTESPERSECOND";
    }
}
