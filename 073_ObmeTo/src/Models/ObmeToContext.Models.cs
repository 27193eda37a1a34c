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
        protected override string calculateCheckSumHelper(List<string> childCheckSums)
        {
            return Utilities.calculateCheckSum(this, childCheckSums);
        }
    }
}
