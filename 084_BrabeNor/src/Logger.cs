using DrareVel;
using System;

namespace BrabeNor
{
    // Gap: the alert actions log through Logger (81 calls) and the tree holds it nowhere.
    // A line goes to the caller's LogLineCallback when one is handed in, else to the actions' log4net log.
    public static class Logger
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(Logger));

        public static void LogMessage(LogLineCallback logger, object data, OmegaErrLevel level, string message)
        {
            if (logger != null)
            {
                logger(level, message, data);
                return;
            }
            switch (level)
            {
                case OmegaErrLevel.INFORMATIONAL: log.Info(message); break;
                case OmegaErrLevel.WARNING: log.Warn(message); break;
                case OmegaErrLevel.ERROR: log.Error(message); break;
                default: log.Fatal(message); break;
            }
        }

        public static void LogMessageFormat(LogLineCallback logger, object data, OmegaErrLevel level, string format, params object[] args)
        {
            LogMessage(logger, data, level, string.Format(format, args));
        }
    }

    // Gap: the IPWorks runtime licences that SnmpTrap and UnixScript hand to the components: those of DrareVel.Constants
    public static class General
    {
        public static string IPWorksSSHRuntimeLicense => Constants.SSHRuntimeLicense;
        public static string IPWorksSNMPRuntimeLicense => Constants.SnmpRuntimeLicense;
    }

    // Gap: a name/value parameter of a Teams action, read by Teams.FireAlert into the flow's parameters
    public class TeamsParameter
    {
        public string name { get; set; }
        public string value { get; set; }
    }
}
