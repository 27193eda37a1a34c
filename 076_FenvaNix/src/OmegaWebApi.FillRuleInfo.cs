/*
 * Copies rule settings from an RSCache record into typed rule objects, one static Fill method per
 * rule type, and also looks up a rule's folder path in an embedded XML resource. Each Fill method
 * reads the RULE_DEF_1 string, splits it on tab characters into positional fields and assigns the
 * fields it knows to the output object, with positions differing by rule type. Every field is
 * parsed in its own try/catch, so a missing, non-numeric or out-of-range field falls back to a
 * default (0, false, empty string, or 10 for one field) without stopping the rest. A method
 * returns true once it reaches its end, and false when RULE_DEF_1 is null or empty or when
 * something outside the per-field blocks throws, which is logged as fatal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using DrareVel;
using TellaVo;

using SyvaVia;
using ObmeTo;
using FenvoTor;

using RaldaDor;


using log4net;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObmeTo.Models;

namespace FenvaNix
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region Rule Import/Export

        /// <summary>
        /// IIS worker process count: threshold from field 0 and break flag from field 2, with field
        /// 1 not read. For "80\tx\t1" this sets critical to 80 and the flag to true.
        /// </summary>
        public static bool FillIISWorkerProcessCountRuleInfo(RSCache IN_RS, OmegaSDKRuleIISWorkerProcessCountTable OUT_objRule)
        {
            // Starts false so that an early return or a caught exception reports failure to the
            // caller.
            bool bRetVal = false;
            try
            {
                // When RULE_DEF_1 is null or empty the method returns false before touching
                // OUT_objRule, so the output keeps whatever values it already had.
                string ruleDef1 = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(ruleDef1))
                    return bRetVal;

                // Split on a single tab keeps empty fields, so "5\t\t1" has three fields and
                // position 2 is still "1"; positions are fixed by counting tabs, not by which
                // values are filled in.
                string[] ruleParameters = ruleDef1.Split('\t');
                if (ruleParameters.Length == 0)
                    return bRetVal;

                try
                {
                    // int.Parse throws FormatException on text such as "abc" and OverflowException
                    // beyond the int range; both land in the catch and give 0.
                    OUT_objRule.critical = int.Parse(ruleParameters[0]);
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                // BREAK RULE WHEN ANY ERROR OCCURRED 
                try
                {
                    // Only the exact number 1 sets the flag: "1" gives true, "0" or "2" give
                    // false, and a string with only two fields throws IndexOutOfRangeException
                    // here and also gives false.
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = int.Parse(ruleParameters[2]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }

                // Reached even when every field fell back to its default, so true means RULE_DEF_1
                // was present, not that each value parsed.
                bRetVal = true;

            }
            catch (Exception ex)
            {
                // Only failures outside the per-field blocks get here, such as GetStringValue
                // throwing; the exception text and stack trace are logged and the method returns
                // false.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bRetVal;
        }

        /// <summary>
        /// IIS worker process status: app pool name from field 0, break flag from field 2 and four
        /// check flags from fields 3 to 7; field 1 is not read.
        /// </summary>
        public static bool FillIISWorkerProcessStatusRuleInfo(RSCache IN_RS, OmegaSDKRuleIISWorkerProcessStatusTable OUT_objRule)
        {
            bool bRetVal = false;
            try
            {
                string ruleDef1 = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(ruleDef1))
                    return bRetVal;
               
                string[] ruleParameters = ruleDef1.Split('\t');
                if (ruleParameters.Length == 0)
                    return bRetVal;

                try
                {
                    // The pool name is copied as raw text with no parsing or trimming.
                    OUT_objRule.AppPoolName = ruleParameters[0];
                }
                catch
                {
                    OUT_objRule.AppPoolName = string.Empty;
                }

                // BREAK RULE WHEN ANY ERROR OCCURRED 
                try
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = int.Parse(ruleParameters[2]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }

                // EXCLUDE APP POOL
                try
                {
                    // Fields 3 to 7 each map to one flag by the same rule that only 1 means true.
                    // For "Pool\t\t0\t1\t1\t0\t0\t1" the break flag is false, ExcludeAppPool and
                    // CheckRunning are true, CheckStarting and CheckStopping are false, and
                    // CheckUnknown is true.
                    OUT_objRule.ExcludeAppPool = int.Parse(ruleParameters[3]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.ExcludeAppPool = false;
                }

                // CHECK RUNNING
                try
                {
                    OUT_objRule.CheckRunning = int.Parse(ruleParameters[4]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.CheckRunning = false;
                }

                // CHECK STARTING
                try
                {
                    OUT_objRule.CheckStarting = int.Parse(ruleParameters[5]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.CheckStarting = false;
                }

                // CHECK STOPPING
                try
                {
                    OUT_objRule.CheckStopping = int.Parse(ruleParameters[6]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.CheckStopping = false;
                }

                // CHECK UNKNOWN
                try
                {
                    OUT_objRule.CheckUnknown = int.Parse(ruleParameters[7]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.CheckUnknown = false;
                }

                // A string that ends early still reaches this point, with every missing flag left
                // false.
                bRetVal = true;

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bRetVal;
        }

        /// <summary>
        /// Apache server uptime, like the four Apache methods after it, uses one layout: threshold
        /// in field 0 and break flag in field 6, with fields 1 to 5 not read here.
        /// </summary>
        public static bool FillApacheServerUptimeRuleInfo(RSCache IN_RS, OmegaSDKRuleServerUptimeTable OUT_objRule)
        {
            bool bRetVal = false;
            try
            {
                string ruleDef1 = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(ruleDef1))
                    return bRetVal;

                string[] ruleParameters = ruleDef1.Split('\t');
                if (ruleParameters.Length == 0)
                    return bRetVal;

                // THRESHOLD 
                try
                {
                    // A blank or non-numeric threshold field becomes 0.
                    OUT_objRule.critical = int.Parse(ruleParameters[0]);
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                // BREAK RULE WHEN ANY ERROR OCCURRED 
                try
                {
                    // Field 6 needs at least seven fields; a shorter string such as "30\t1" sets
                    // critical to 30 and leaves the flag false.
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = int.Parse(ruleParameters[6]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }

                bRetVal = true;

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bRetVal;
        }

        /// <summary>
        /// Same layout as FillApacheServerUptimeRuleInfo, filling an idle-workers rule.
        /// </summary>
        public static bool FillApacheIdleWorkersRuleInfo(RSCache IN_RS, OmegaSDKRuleIdleWorkersTable OUT_objRule)
        {
            bool bRetVal = false;
            try
            {
                string ruleDef1 = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(ruleDef1))
                    return bRetVal;

                string[] ruleParameters = ruleDef1.Split('\t');
                if (ruleParameters.Length == 0)
                    return bRetVal;

                // THRESHOLD 
                try
                {
                    OUT_objRule.critical = int.Parse(ruleParameters[0]);
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                // BREAK RULE WHEN ANY ERROR OCCURRED 
                try
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = int.Parse(ruleParameters[6]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }
                bRetVal = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bRetVal;
        }

        /// <summary>
        /// Same layout as FillApacheServerUptimeRuleInfo, filling a busy-workers rule.
        /// </summary>
        public static bool FillApacheBusyWorkersRuleInfo(RSCache IN_RS, OmegaSDKRuleBusyWorkersTable OUT_objRule)
        {
            bool bRetVal = false;
            try
            {
                string ruleDef1 = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(ruleDef1))
                    return bRetVal;

                string[] ruleParameters = ruleDef1.Split('\t');
                if (ruleParameters.Length == 0)
                    return bRetVal;

                // THRESHOLD 
                try
                {
                    OUT_objRule.critical = int.Parse(ruleParameters[0]);
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                // BREAK RULE WHEN ANY ERROR OCCURRED 
                try
                {
                    // The break flag sits at field 6 for every Apache method, not at field 2 as
                    // for the IIS and website methods.
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = int.Parse(ruleParameters[6]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }
                bRetVal = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bRetVal;
        }

        /// <summary>
        /// Same layout as FillApacheServerUptimeRuleInfo, filling a total-access rule.
        /// </summary>
        public static bool FillApacheTotalAccessRuleInfo(RSCache IN_RS, OmegaSDKRuleTotalAccessTable OUT_objRule)
        {
            bool bRetVal = false;
            try
            {
                string ruleDef1 = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(ruleDef1))
                    return bRetVal;

                string[] ruleParameters = ruleDef1.Split('\t');
                if (ruleParameters.Length == 0)
                    return bRetVal;

                // THRESHOLD 
                try
                {
                    OUT_objRule.critical = int.Parse(ruleParameters[0]);
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                // BREAK RULE WHEN ANY ERROR OCCURRED 
                try
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = int.Parse(ruleParameters[6]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }
                bRetVal = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return bRetVal;
        }

        /// <summary>
        /// Same layout as FillApacheServerUptimeRuleInfo, filling a requests-per-second rule.
        /// </summary>
        public static bool FillApacheRequestPerSecondRuleInfo(RSCache IN_RS, OmegaSDKRuleRequestPerSecondTable OUT_objRule)
        {
            bool bRetVal = false;
            try
            {
                string ruleDef1 = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(ruleDef1))
                    return bRetVal;

                string[] ruleParameters = ruleDef1.Split('\t');
                if (ruleParameters.Length == 0)
                    return bRetVal;

                // THRESHOLD 
                try
                {
                    OUT_objRule.critical = int.Parse(ruleParameters[0]);
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                // BREAK RULE WHEN ANY ERROR OCCURRED 
                try
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = int.Parse(ruleParameters[6]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }
                bRetVal = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return bRetVal;
        }

        /// <summary>
        /// Same layout as FillApacheServerUptimeRuleInfo, filling a bytes-per-second rule.
        /// </summary>
        public static bool FillApacheBytesPerSecondRuleInfo(RSCache IN_RS, OmegaSDKRuleBytesPerSecondTable OUT_objRule)
        {
            bool bRetVal = false;
            try
            {
                string ruleDef1 = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(ruleDef1))
                    return bRetVal;

                string[] ruleParameters = ruleDef1.Split('\t');
                if (ruleParameters.Length == 0)
                    return bRetVal;

                // THRESHOLD 
                try
                {
                    OUT_objRule.critical = int.Parse(ruleParameters[0]);
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                // BREAK RULE WHEN ANY ERROR OCCURRED 
                try
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = int.Parse(ruleParameters[6]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }
                bRetVal = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return bRetVal;
        }

        /// <summary>
        /// Website availability reads only the break flag at field 2; fields 0 and 1 are left
        /// alone, and the method returns true even when field 2 is missing.
        /// </summary>
        public static bool FillWebsiteAvailabilityRuleInfo(RSCache IN_RS, OmegaSDKRuleWebsiteAvailabilityTable OUT_objRule)
        {
            bool bRetVal = false;
            try
            {
                string ruleDef1 = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(ruleDef1))
                    return bRetVal;

                string[] ruleParameters = ruleDef1.Split('\t');
                if (ruleParameters.Length == 0)
                    return bRetVal;

                // BREAK RULE WHEN ANY ERROR OCCURRED 
                try
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = int.Parse(ruleParameters[2]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }

                bRetVal = true;

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bRetVal;
        }

        /// <summary>
        /// Website response time: break flag at field 2, ignore-base-URL at field 4, threshold at
        /// field 6, additional URLs at field 7 and filter at field 8, with fields 0, 1, 3 and 5 not
        /// read. This type spells its break property BreakRuleWhenAnyErrorOccurred, with a capital
        /// O.
        /// </summary>
        public static bool FillWebsiteResponseRuleInfo(RSCache IN_RS, OmegaSDKRuleWebsiteResponseTimeTable OUT_objRule)
        {
            bool bRetVal = false;
            try
            {
                string ruleDef1 = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(ruleDef1))
                    return bRetVal;

                string[] ruleParameters = ruleDef1.Split('\t');
                if (ruleParameters.Length == 0)
                    return bRetVal;

                // BREAK RULE WHEN ANY ERROR OCCURRED 
                try
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccurred = int.Parse(ruleParameters[2]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccurred = false;
                }

                // IGNORE BASE URL
                try
                {
                    // Same rule as the other flags: only 1 is true, and anything else or a missing
                    // field is false.
                    OUT_objRule.IgnoreBaseURL = int.Parse(ruleParameters[4]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.IgnoreBaseURL = false;
                }

                // THRESHOLD 
                try
                {
                    // Here the threshold comes from field 6 rather than field 0 as in the IIS and
                    // Apache methods.
                    OUT_objRule.critical = int.Parse(ruleParameters[6]);
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                // ADDITIONAL URLs
                try
                {
                    // Text fields fall back to empty only when the field does not exist; an empty
                    // field between two tabs is stored as an empty string anyway, so both cases
                    // give the same result.
                    OUT_objRule.AdditionalURLs = ruleParameters[7];
                }
                catch
                {
                    OUT_objRule.AdditionalURLs = string.Empty;
                }

                // FILTER
                try
                {
                    OUT_objRule.Filter = ruleParameters[8];
                }
                catch
                {
                    OUT_objRule.Filter = string.Empty;
                }
                bRetVal = true;

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bRetVal;
        }

        /// <summary>
        /// Website reliability: break flag at 2, maximum levels at 4, maximum pages at 5,
        /// offsite-link flag at 6, cancel flag at 8 and excluded URLs at 9; fields 0, 1, 3 and 7
        /// are not read.
        /// </summary>
        public static bool FillWebsiteReliabilityRuleInfo(RSCache IN_RS, OmegaSDKRuleWebsiteReliabilityTable OUT_objRule)
        {
            bool bRetVal = false;
            try
            {
                string ruleDef1 = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(ruleDef1))
                    return bRetVal;

                string[] ruleParameters = ruleDef1.Split('\t');
                if (ruleParameters.Length == 0)
                    return bRetVal;

                // BREAK RULE WHEN ANY ERROR OCCURRED 
                try
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccurred = int.Parse(ruleParameters[2]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccurred = false;
                }

                // MAXIMUM NUMBER OF LEVELS
                try
                {
                    OUT_objRule.MaxLevels = int.Parse(ruleParameters[4]);
                }
                catch
                {
                    // Unlike every other numeric default in these methods, a missing or unparsable
                    // level count falls back to 10 rather than 0.
                    OUT_objRule.MaxLevels = 10;
                }

                // MAXIMUM NUMBER OF PAGES
                try
                {
                    OUT_objRule.MaxPages = int.Parse(ruleParameters[5]);
                }
                catch
                {
                    // A missing or unparsable page count gives 0.
                    OUT_objRule.MaxPages = 0;
                }

                // CHECK OFFSITE LINKS
                try
                {
                    OUT_objRule.CheckOffsiteLinks = int.Parse(ruleParameters[6]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.CheckOffsiteLinks = false;
                }

                // CANCEL IF BROKEN LINKS FOUND
                try
                {
                    // Field 7 is skipped; the cancel flag comes from field 8.
                    OUT_objRule.CancelIfBrokenLinksFound = int.Parse(ruleParameters[8]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.CancelIfBrokenLinksFound = false;
                }

                // EXCLUDE URLs
                try
                {
                    // Trim removes surrounding whitespace, such as a trailing space or line break
                    // left on the last field, before the list is stored.
                    OUT_objRule.ExcludeURLs = ruleParameters[9].Trim();
                }
                catch
                {
                    OUT_objRule.ExcludeURLs = string.Empty;
                }

                bRetVal = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bRetVal;
        }

        /// <summary>
        /// Email performance: break flag at 2, subject at 3, attachment at 4, message at 5,
        /// incoming interval at 6, round-trip flag at 7, round-trip minutes and seconds at 8 and 9,
        /// and retain flag at 10; fields 0 and 1 are not read.
        /// </summary>
        public static bool FillEmailPerformanceRuleInfo(RSCache IN_RS, OmegaSDKRuleEmailPerformanceTable OUT_objRule)
        {
            bool bRetVal = false;
            try
            {
                string ruleDef1 = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(ruleDef1))
                    return bRetVal;

                string[] ruleParameters = ruleDef1.Split('\t');
                if (ruleParameters.Length == 0)
                    return bRetVal;

                // BREAK RULE WHEN ANY ERROR OCCURRED 
                try
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccurred = int.Parse(ruleParameters[2]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccurred = false;
                }

                // Subject
                try
                {
                    // Subject, attachment and message are copied as raw text, so their content is
                    // stored exactly as it appears between the tabs.
                    OUT_objRule.EmailSubject = ruleParameters[3];
                }
                catch
                {
                    OUT_objRule.EmailSubject = string.Empty;
                }

                // Attachment
                try
                {
                    OUT_objRule.EmailAttachment = ruleParameters[4];
                }
                catch
                {
                    OUT_objRule.EmailAttachment = string.Empty;
                }

                // Message
                try
                {
                    OUT_objRule.EmailMessage = ruleParameters[5];
                }
                catch
                {
                    OUT_objRule.EmailMessage = string.Empty;
                }

                // INCOMING EMAIL INTERVAL
                try
                {
                    // The interval is stored as the parsed number with no unit conversion; a bad
                    // value gives 0.
                    OUT_objRule.IncomingEmailInterval = int.Parse(ruleParameters[6]);
                }
                catch
                {
                    OUT_objRule.IncomingEmailInterval = 0;
                }

                // ROUND TRIP ALERT
                try
                {
                    OUT_objRule.RoundTripAlert = int.Parse(ruleParameters[7]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.RoundTripAlert = false;
                }

                // Round Trip Alert Seconds
                try
                {
                    // Both parts must parse or the whole value falls back to 0: minutes "2" with
                    // seconds "30" gives 2 * 60 + 30 = 150, while minutes "2" with a blank seconds
                    // field gives 0.
                    var valueMinutes = int.Parse(ruleParameters[8]);
                    var valueSeconds = int.Parse(ruleParameters[9]);
                    int intValue = (valueMinutes * 60) + valueSeconds;
                    OUT_objRule.RoundTripAlertSeconds = intValue;
                }
                catch
                {
                    OUT_objRule.RoundTripAlertSeconds = 0;
                }

                // RETAIN MESSAGE
                try
                {
                    // Needs at least eleven fields; a shorter string leaves the flag false.
                    OUT_objRule.RetainMessage = int.Parse(ruleParameters[10]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.RetainMessage = false;
                }

                bRetVal = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bRetVal;
        }

        /// <summary>
        /// FTP site: the break flag is read from field 1, the only Fill method that uses that
        /// position, and fields 3 to 14 fill the file-size, file-time, directory and file-list
        /// settings in order; fields 0 and 2 are not read.
        /// </summary>
        public static bool FillFTPSiteRuleInfo(RSCache IN_RS, OmegaSDKRuleFTPSiteTable OUT_objRule)
        {
            bool bRetVal = false;
            try
            {
                string ruleDef1 = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(ruleDef1))
                    return bRetVal;

                string[] ruleParameters = ruleDef1.Split('\t');
                if (ruleParameters.Length == 0)
                    return bRetVal;

                // BREAK RULE WHEN ANY ERROR OCCURRED 
                try
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccurred = int.Parse(ruleParameters[1]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccurred = false;
                }

                // 3 CHECK FILE SIZE
                try
                {
                    // Flags in this method follow the same rule that only the exact value 1 is
                    // true.
                    OUT_objRule.CheckFileSize = int.Parse(ruleParameters[3]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.CheckFileSize = false;
                }

                // 4 CHECK FILE SIZE OPTION
                try
                {
                    // Option, value and unit are stored as parsed integers with no range check;
                    // each defaults to 0 on its own if its field is bad.
                    OUT_objRule.CheckFileSizeOption = int.Parse(ruleParameters[4]);
                }
                catch
                {
                    OUT_objRule.CheckFileSizeOption = 0;
                }

                // 5 FILE SIZE VALUE
                try
                {
                    OUT_objRule.CheckFileSizeValue = int.Parse(ruleParameters[5]);
                }
                catch
                {
                    OUT_objRule.CheckFileSizeValue = 0;
                }

                // 6 FILE SIZE UNIT
                try
                {
                    OUT_objRule.CheckFileSizeUnit = int.Parse(ruleParameters[6]);
                }
                catch
                {
                    OUT_objRule.CheckFileSizeUnit = 0;
                }

                // 7 CHECK FILE MODIFIED TIME
                try
                {
                    // The time check flag at field 7 is read on its own and does not depend on the
                    // size fields before it.
                    OUT_objRule.CheckFileTime = int.Parse(ruleParameters[7]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.CheckFileTime = false;
                }

                // 8 CHECK FILE MODIFIED TIME OPTION
                try
                {
                    OUT_objRule.CheckFileTimeOption = int.Parse(ruleParameters[8]);
                }
                catch
                {
                    OUT_objRule.CheckFileTimeOption = 0;
                }

                // 9 DAYS
                try
                {
                    // Days, hours and minutes are kept as three separate values, unlike the email
                    // rule, which folds minutes and seconds into one number.
                    OUT_objRule.Days = int.Parse(ruleParameters[9]);
                }
                catch
                {
                    OUT_objRule.Days = 0;
                }

                // 10 HOURS
                try
                {
                    OUT_objRule.Hours = int.Parse(ruleParameters[10]);
                }
                catch
                {
                    OUT_objRule.Hours = 0;
                }

                // 11 MINUTES
                try
                {
                    OUT_objRule.Minutes = int.Parse(ruleParameters[11]);
                }
                catch
                {
                    OUT_objRule.Minutes = 0;
                }

                // 12 TRAVERSE SUB DIRECTORIES
                try
                {
                    // Fields 12 and 13 are two independent flags, each false when missing.
                    OUT_objRule.TraverseSubDirectories = int.Parse(ruleParameters[12]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.TraverseSubDirectories = false;
                }

                // 13 CHECK FILE EXISTENCE
                try
                {
                    OUT_objRule.CheckFileExistence = int.Parse(ruleParameters[13]) == 1 ? true : false;
                }
                catch
                {
                    OUT_objRule.CheckFileExistence = false;
                }

                // 14 FILES LIST
                try
                {
                    // The file list is copied untrimmed from field 14; any fields after it are
                    // ignored.
                    OUT_objRule.FilesList = ruleParameters[14];
                }
                catch
                {
                    OUT_objRule.FilesList = string.Empty;
                }

                bRetVal = true;
            }

            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bRetVal;
        }

        public bool ImportWindowsEventRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> names)
        {
            return true;
        }

        #endregion

        /// <summary>
        /// Resolves a rule's display path from the embedded product XML. A value already in
        /// dictCache for uuid_AT is returned at once; otherwise the resource is loaded and
        /// searched.
        /// </summary>
        public static string GetATFolderName(System.Guid uuid_AT, ref Dictionary<System.Guid, String> dictCache)
        {
            if (dictCache.ContainsKey(uuid_AT))
                return dictCache[uuid_AT];

            // On a cache miss the resource stream is opened from the executing assembly and the
            // whole document is parsed; the reader is disposed once the search finishes.
            using (StreamReader sr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("FenvaNix.JSON.PRODUCT.PELVATRA_SENTRY_ULTRA.XML")))
            {
                var xmldoc = new System.Xml.XmlDocument();
                xmldoc.Load(sr);

                // The absolute XPath selects every RULE element under PRODUCT/RULES in document
                // order, so the first node with a matching uuid decides the result.
                var allRuleNodes = xmldoc.DocumentElement.SelectNodes("/PRODUCT/RULES/RULE");
                foreach (System.Xml.XmlNode ruleNode in allRuleNodes)
                {
                    System.Guid uuid;
                    // A node whose uuid attribute does not parse as a Guid is skipped and the
                    // search moves on.
                    if (System.Guid.TryParse(ruleNode.Attributes["uuid"].Value, out uuid) == true)
                    {
                        if (uuid != uuid_AT)
                            continue;

                        var path = ruleNode.Attributes["path"]?.Value;
                        var name = ruleNode.Attributes["name"].Value;
                        // An empty or absent path gives the bare name; otherwise path and name are
                        // joined with a backslash, so path "Web\IIS" and name "Pool" give
                        // "Web\IIS\Pool".
                        if (string.IsNullOrEmpty(path))
                            return name;
                        else
                            return path + "\\" + name;
                    }
                }
            }
            // Returned when no node's uuid matches uuid_AT.
            return null;
        }

    }
}
