/*
 * Turns the tab-separated RULE_DEF_1 string of an RSCache row into typed settings for nine kinds
 * of SQL Server rule, one static method per rule object. Each method reads the string and returns
 * false when it is null or empty. It then splits on tabs and copies each zero-based position into
 * a ref property inside its own try/catch, where a missing position or text Int32.Parse rejects
 * gets a per-property default. Four methods also have a gate that returns false part-way.
 * Exceptions are logged and also yield false.
 */
using DrareVel;
using TellaVo;
using PelvatraOmegaforSQLServer_DATA.Models;
using log4net;
using System;
using System.Linq;
using System.Collections.Generic;

namespace MelteBex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region DBUtility

        /// <summary>
        /// Fills a transaction log size rule. Unlike the other methods here, a missing or
        /// non-numeric position 1 makes it return false at once instead of falling back to a
        /// default.
        /// </summary>
        public static bool FillDBTransactionLogSizeUsageRuleInfo(RSCache IN_RS, ref OmegaSDKRuleTransactionLogSizeTable OUT_objRule)
        {
            bool bolRetCode = false;
            try
            {
                string strValue = IN_RS.GetStringValue("RULE_DEF_1");

                // goto functionReturn jumps out of the try straight to the final return, so these
                // early exits return false without logging.
                if (string.IsNullOrEmpty(strValue))
                    goto functionReturn;

                // Positions past the last tab are not in the list, and indexing them throws
                // ArgumentOutOfRangeException. The per-field catch blocks turn that exception into
                // defaults. For example, the fields a and 1 provide only positions 0 and 1.
                List<string> ruleSettings = strValue.Split('\t').ToList();
                if (ruleSettings.Count <= 0)
                    goto functionReturn;

                int iRuleBrakingCondition;
                try
                {
                    iRuleBrakingCondition = Int32.Parse(ruleSettings[1]);
                }
                catch
                {
                    // Leaves with false, so Unit and every later property remain as the caller
                    // passed them.
                    goto functionReturn;
                }

                // Unit is one higher than position 1: 0 gives 1, 1 gives 2, 2 gives 3 and 3 gives
                // 4. Any other number, such as 7, falls to default and leaves Unit as it was on
                // entry.
                switch (iRuleBrakingCondition)
                {
                    case 1:
                        OUT_objRule.Unit = 2;
                        break;
                    case 2:
                        OUT_objRule.Unit = 3;
                        break;
                    case 3:
                        OUT_objRule.Unit = 4;
                        break;
                    case 0:
                        OUT_objRule.Unit = 1;
                        break;
                    default:
                        break;
                }

                #region Save Predictor only
                // The gate below reads SavePredictorOnly, so this flag is filled from position 20
                // before the check.
                try
                {
                    OUT_objRule.SavePredictorOnly = Int32.Parse(ruleSettings[20]) == 1;
                }
                catch
                {
                    OUT_objRule.SavePredictorOnly = false;
                }
                // iRuleBrakingCondition is reused here for position 16. A missing or non-numeric
                // value counts as 4, which lets the rule through the gate.
                try
                {
                    iRuleBrakingCondition = Int32.Parse(ruleSettings[16]);
                }
                catch
                {
                    iRuleBrakingCondition = 4;
                }

                // Gate: parsing continues only when position 16 is 4 or position 20 is 1. Example:
                // position 16 "2" with position 20 "0" returns false with only Unit and
                // SavePredictorOnly set. Position 16 "2" with position 20 "1" continues.
                if (iRuleBrakingCondition != 4
                    && !OUT_objRule.SavePredictorOnly)
                    goto functionReturn;
                #endregion

                try
                {
                    // critical defaults to 0 when position 15 is missing or non-numeric, which is
                    // the same as an explicit "0".
                    OUT_objRule.critical = Int32.Parse(ruleSettings[15]);
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                try
                {
                    // Flags compare the parsed number with 1: "1" gives true, while "0" or "2"
                    // give false. Only a missing or unparsable position reaches the catch and its
                    // default.
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = Int32.Parse(ruleSettings[6]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = Int32.Parse(ruleSettings[13]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try
                {
                    // A missing or non-numeric timeout becomes 30. A number that parses is stored
                    // as is, including 0 or a negative value.
                    OUT_objRule.SQLTimeout = Int32.Parse(ruleSettings[5]);
                }
                catch
                {
                    OUT_objRule.SQLTimeout = 30;
                }

                try
                {
                    // Position 3 is stored as is, so an empty field stays empty. "master" is used
                    // only when the list ends before position 3.
                    OUT_objRule.SQLDatabaseName = ruleSettings[3];
                }
                catch
                {
                    OUT_objRule.SQLDatabaseName = "master";
                }

                try
                {
                    // The stored option is one more than the setting: position 8 "0" gives 1 and
                    // "2" gives 3. The catch default of 1 equals the result for "0".
                    OUT_objRule.DatabaseOption = Int32.Parse(ruleSettings[8]) + 1;
                }
                catch
                {
                    OUT_objRule.DatabaseOption = 1;
                }

                try
                {
                    // CheckIndividualDB comes from position 9, next to the database option at 8.
                    // Both defaults equal what a "0" would give.
                    OUT_objRule.CheckIndividualDB = Int32.Parse(ruleSettings[9]) == 1;
                }
                catch
                {
                    OUT_objRule.CheckIndividualDB = false;
                }

                try
                {
                    // An empty position 4 is kept as an empty string here. "*" is used only when
                    // the position is missing, unlike the methods further down that also replace
                    // an empty field.
                    OUT_objRule.SQLServerInstanceName = ruleSettings[4];
                }
                catch
                {
                    OUT_objRule.SQLServerInstanceName = "*";
                }

                try
                {
                    // ExcludeSumOfDB (10), SkipRecalculation (11) and SaveIndividualPerfData (12)
                    // are 1-or-not flags that default to false. They are assigned out of position
                    // order, which changes nothing because none depends on another.
                    OUT_objRule.ExcludeSumOfDB = Int32.Parse(ruleSettings[10]) == 1;
                }
                catch
                {
                    OUT_objRule.ExcludeSumOfDB = false;
                }

                try
                {
                    OUT_objRule.SaveIndividualPerfData = Int32.Parse(ruleSettings[12]) == 1;
                }
                catch
                {
                    OUT_objRule.SaveIndividualPerfData = false;
                }

                try
                {
                    OUT_objRule.SkipRecalculation = Int32.Parse(ruleSettings[11]) == 1;
                }
                catch
                {
                    OUT_objRule.SkipRecalculation = false;
                }

                try
                {
                    // ExcludeLog is the only flag in this method whose default is true. A missing
                    // or unparsable position 14 excludes the log, while an explicit "0" does not.
                    OUT_objRule.ExcludeLog = Int32.Parse(ruleSettings[14]) == 1;
                }
                catch
                {
                    OUT_objRule.ExcludeLog = true;
                }

                try
                {
                    // Positions 21 and 22 come after the predictor setting at 20, so shorter
                    // strings leave both flags false.
                    OUT_objRule.ExcludeSpecifiedDB = Int32.Parse(ruleSettings[21]) == 1;
                }
                catch
                {
                    OUT_objRule.ExcludeSpecifiedDB = false;
                }

                try
                {
                    OUT_objRule.FireAlertForEachDB = Int32.Parse(ruleSettings[22]) == 1;
                }
                catch
                {
                    OUT_objRule.FireAlertForEachDB = false;
                }

                // Always false here, whatever the settings string holds.
                OUT_objRule.ExcludeSpecificInstances = false;

                // Reached only after the gate passed and every property had a value, parsed or
                // default.
                bolRetCode = true;
            }
            catch (Exception exc)
            {
                // bolRetCode is still false, and properties set before the exception keep their
                // values on the ref object.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace); ;
            }
        // Single exit shared by the early gotos, the catch and normal completion.
        functionReturn:
            return bolRetCode;
        }

        /// <summary>
        /// Fills a SQL processor usage rule. Here the predictor gate comes first, so a rule that
        /// fails it returns false with only SavePredictorOnly set.
        /// </summary>
        public static bool FillSQLProcessorUsageRuleInfo(RSCache IN_RS, ref OmegaSDKRuleSQLProcessorUsageTable OUT_objRule)
        {
            bool bolRetCode = false;
            try
            {
                string strValue = IN_RS.GetStringValue("RULE_DEF_1");

                if (string.IsNullOrEmpty(strValue))
                    goto functionReturn;

                List<string> ruleSettings = strValue.Split('\t').ToList();
                if (ruleSettings.Count <= 0)
                    goto functionReturn;

                #region Save CPU Utilization Predictor only
                try
                {
                    // SavePredictorOnly is read before the braking condition because the gate just
                    // below needs both.
                    OUT_objRule.SavePredictorOnly = Int32.Parse(ruleSettings[20]) == 1;
                }
                catch
                {
                    OUT_objRule.SavePredictorOnly = false;
                }

                int iRuleBrakingCondition;
                try
                {
                    iRuleBrakingCondition = Int32.Parse(ruleSettings[16]);
                }
                catch
                {
                    iRuleBrakingCondition = 4;
                }

                // Same gate as in the transaction log rule: position 16 must be 4, or missing or
                // non-numeric, unless position 20 is 1. For example, 16 "1" with 20 missing
                // returns false.
                if (iRuleBrakingCondition != 4
                    && !OUT_objRule.SavePredictorOnly)
                    goto functionReturn;
                #endregion

                try
                {
                    // critical defaults to 0 when position 15 is missing or non-numeric.
                    OUT_objRule.critical = Int32.Parse(ruleSettings[15]);
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = Int32.Parse(ruleSettings[6]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = Int32.Parse(ruleSettings[13]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try
                {
                    // Timeout comes from position 5, with 30 when the position is missing or not a
                    // number.
                    OUT_objRule.SQLTimeout = Int32.Parse(ruleSettings[5]);
                }
                catch
                {
                    OUT_objRule.SQLTimeout = 30;
                }

                try
                {
                    // IncludeDBs comes from position 3 and ExcludeDBs from position 23. A missing
                    // position 3 gives "master" and a missing 23 gives an empty string, while
                    // fields that are present but empty stay empty.
                    OUT_objRule.IncludeDBs = ruleSettings[3];
                }
                catch
                {
                    OUT_objRule.IncludeDBs = "master";
                }

                try
                {
                    OUT_objRule.ExcludeDBs = ruleSettings[23];
                }
                catch
                {
                    OUT_objRule.ExcludeDBs = string.Empty;
                }

                try
                {
                    // As in the transaction log rule, an empty position 4 is kept empty and only a
                    // missing one becomes "*".
                    OUT_objRule.SQLServerInstanceName = ruleSettings[4];
                }
                catch
                {
                    OUT_objRule.SQLServerInstanceName = "*";
                }

                OUT_objRule.ExcludeSpecificInstances = false;

                bolRetCode = true;
            }
            catch (Exception exc)
            {
                // Same logging as the other fill methods; the ref object keeps whatever was
                // assigned before the failure.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace); ;
            }
        functionReturn:
            return bolRetCode;
        }

        /// <summary>
        /// Fills a SQL I/O usage rule. It uses the same positions and defaults as the processor
        /// usage rule: gate on 16 and 20, critical 15, flags 6 and 13, timeout 5, databases 3 and
        /// 23, instance 4.
        /// </summary>
        public static bool FillSQLIOUsageRuleInfo(RSCache IN_RS, ref OmegaSDKRuleSQLIOUsageTable OUT_objRule)
        {
            bool bolRetCode = false;
            try
            {
                string strValue = IN_RS.GetStringValue("RULE_DEF_1");

                if (string.IsNullOrEmpty(strValue))
                    goto functionReturn;

                List<string> ruleSettings = strValue.Split('\t').ToList();
                if (ruleSettings.Count <= 0)
                    goto functionReturn;

                #region Save Predictor only
                try
                {
                    OUT_objRule.SavePredictorOnly = Int32.Parse(ruleSettings[20]) == 1;
                }
                catch
                {
                    OUT_objRule.SavePredictorOnly = false;
                }

                int iRuleBrakingCondition;
                try
                {
                    iRuleBrakingCondition = Int32.Parse(ruleSettings[16]);
                }
                catch
                {
                    iRuleBrakingCondition = 4;
                }

                // When this gate returns false, every property after it is left untouched.
                if (iRuleBrakingCondition != 4
                    && !OUT_objRule.SavePredictorOnly)
                    goto functionReturn;
                #endregion

                try
                {
                    OUT_objRule.critical = Int32.Parse(ruleSettings[15]);
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = Int32.Parse(ruleSettings[6]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = Int32.Parse(ruleSettings[13]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try
                {
                    OUT_objRule.SQLTimeout = Int32.Parse(ruleSettings[5]);
                }
                catch
                {
                    OUT_objRule.SQLTimeout = 30;
                }

                try
                {
                    // An empty position 3 is stored as an empty IncludeDBs, and "master" appears
                    // only when the list is too short.
                    OUT_objRule.IncludeDBs = ruleSettings[3];
                }
                catch
                {
                    OUT_objRule.IncludeDBs = "master";
                }

                try
                {
                    OUT_objRule.ExcludeDBs = ruleSettings[23];
                }
                catch
                {
                    OUT_objRule.ExcludeDBs = string.Empty;
                }

                try
                {
                    OUT_objRule.SQLServerInstanceName = ruleSettings[4];
                }
                catch
                {
                    OUT_objRule.SQLServerInstanceName = "*";
                }

                OUT_objRule.ExcludeSpecificInstances = false;

                bolRetCode = true;
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace); ;
            }
        functionReturn:
            return bolRetCode;
        }

        /// <summary>
        /// Fills a blocked process rule. It has no predictor gate, so once RULE_DEF_1 is non-empty
        /// every listed property gets a value and true is returned unless an exception escapes.
        /// </summary>
        public static bool FillQueryBlockedProcessRuleInfo(RSCache IN_RS, ref OmegaSDKRuleQueryBlockedProcessTable OUT_objRule)
        {
            bool bolRetCode = false;
            try
            {
                string strValue = IN_RS.GetStringValue("RULE_DEF_1");

                if (string.IsNullOrEmpty(strValue))
                    goto functionReturn;

                List<string> ruleSettings = strValue.Split('\t').ToList();
                if (ruleSettings.Count <= 0)
                    goto functionReturn;

                try
                {
                    // The layout is compact: database 1, instance 2, timeout 3, server-unavailable
                    // flag 4, any-error flag 6 and wait time 7.
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = Int32.Parse(ruleSettings[4]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = Int32.Parse(ruleSettings[6]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try
                {
                    OUT_objRule.SQLTimeout = Int32.Parse(ruleSettings[3]);
                }
                catch
                {
                    OUT_objRule.SQLTimeout = 30;
                }

                try
                {
                    OUT_objRule.SQLDatabaseName = ruleSettings[1];
                }
                catch
                {
                    OUT_objRule.SQLDatabaseName = "master";
                }

                try
                {
                    // Here an empty instance field and a missing one both become "*", so the
                    // stored name is never empty.
                    if (string.IsNullOrEmpty(ruleSettings[2]))
                        OUT_objRule.SQLServerInstanceName = "*";
                    else
                        OUT_objRule.SQLServerInstanceName = ruleSettings[2];
                }
                catch
                {
                    OUT_objRule.SQLServerInstanceName = "*";
                }

                try
                {
                    // WaitTime defaults to 5 when position 7 is missing or non-numeric; a parsed
                    // number is stored unchanged.
                    OUT_objRule.WaitTime = Int32.Parse(ruleSettings[7]);
                }
                catch
                {
                    OUT_objRule.WaitTime = 5;
                }

                OUT_objRule.ExcludeSpecificInstances = false;

                bolRetCode = true;
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace); ;
            }
        functionReturn:
            return bolRetCode;
        }

        /// <summary>
        /// Fills a runaway process rule with two thresholds, each with its own enable flag. The CPU
        /// check uses positions 1 and 2, and the run-time check uses positions 3, 4 and 5.
        /// </summary>
        public static bool FillRunAwayProcessRuleInfo(RSCache IN_RS, ref OmegaSDKRuleQueryRunawayProcessTable OUT_objRule)
        {
            bool bolRetCode = false;
            try
            {
                string strValue = IN_RS.GetStringValue("RULE_DEF_1");

                if (string.IsNullOrEmpty(strValue))
                    goto functionReturn;

                List<string> ruleSettings = strValue.Split('\t').ToList();
                if (ruleSettings.Count <= 0)
                    goto functionReturn;

                try
                {
                    // Flags are at positions 8 and 10 and the timeout at 7, after the threshold
                    // fields at 1 to 5 and the instance at 6.
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = Int32.Parse(ruleSettings[8]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = Int32.Parse(ruleSettings[10]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try
                {
                    OUT_objRule.SQLTimeout = Int32.Parse(ruleSettings[7]);
                }
                catch
                {
                    OUT_objRule.SQLTimeout = 30;
                }

                try
                {
                    if (string.IsNullOrEmpty(ruleSettings[6]))
                        OUT_objRule.SQLServerInstanceName = "*";
                    else
                        OUT_objRule.SQLServerInstanceName = ruleSettings[6];
                }
                catch
                {
                    OUT_objRule.SQLServerInstanceName = "*";
                }

                try
                {
                    // CPUThreshold defaults to 500, and RunAwayThreshold defaults to 1 with unit
                    // 0, whenever their positions are missing or non-numeric.
                    OUT_objRule.CPUThreshold = Int32.Parse(ruleSettings[2]);
                }
                catch
                {
                    OUT_objRule.CPUThreshold = 500;
                }

                try
                {
                    OUT_objRule.RunAwayThreshold = Int32.Parse(ruleSettings[4]);
                }
                catch
                {
                    OUT_objRule.RunAwayThreshold = 1;
                }

                try
                {
                    // RunAwayThresholdUnit is kept as the raw number. Its default of 0 here
                    // differs from the default of 2 in the two runaway query methods.
                    OUT_objRule.RunAwayThresholdUnit = Int32.Parse(ruleSettings[5]);
                }
                catch
                {
                    OUT_objRule.RunAwayThresholdUnit = 0;
                }

                try
                {
                    // Both enable flags default to true, so a string that ends before position 1
                    // turns both checks on, while explicit "0" values turn them off.
                    OUT_objRule.BreakRuleWhenCPUExceedsThreshold = Int32.Parse(ruleSettings[1]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenCPUExceedsThreshold = true;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenTimeExceedsThreshold = Int32.Parse(ruleSettings[3]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenTimeExceedsThreshold = true;
                }

                OUT_objRule.ExcludeSpecificInstances = false;

                bolRetCode = true;
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace); ;
            }
        functionReturn:
            return bolRetCode;
        }

        /// <summary>
        /// Fills a runaway query rule. The threshold is at position 1 (default 60) and its unit at
        /// 2 (default 2), the instance at 3, the timeout at 4, and the flags at 5 and 7.
        /// </summary>
        public static bool FillRunAwayQueryRuleInfo(RSCache IN_RS, ref OmegaSDKRuleRunawayQueryTable OUT_objRule)
        {
            bool bolRetCode = false;
            try
            {
                string strValue = IN_RS.GetStringValue("RULE_DEF_1");

                if (string.IsNullOrEmpty(strValue))
                    goto functionReturn;

                List<string> ruleSettings = strValue.Split('\t').ToList();
                if (ruleSettings.Count <= 0)
                    goto functionReturn;

                try
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = Int32.Parse(ruleSettings[5]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = Int32.Parse(ruleSettings[7]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try
                {
                    OUT_objRule.SQLTimeout = Int32.Parse(ruleSettings[4]);
                }
                catch
                {
                    OUT_objRule.SQLTimeout = 30;
                }

                try
                {
                    // An empty or missing instance field becomes "*".
                    if (string.IsNullOrEmpty(ruleSettings[3]))
                        OUT_objRule.SQLServerInstanceName = "*";
                    else
                        OUT_objRule.SQLServerInstanceName = ruleSettings[3];
                }
                catch
                {
                    OUT_objRule.SQLServerInstanceName = "*";
                }

                try
                {
                    // Example: the fields x, 15, 1 give RunAwayThreshold 15 with unit 1. The
                    // fields x, abc give 60 and 2, because position 1 does not parse and position
                    // 2 is absent.
                    OUT_objRule.RunAwayThreshold = Int32.Parse(ruleSettings[1]);
                }
                catch
                {
                    OUT_objRule.RunAwayThreshold = 60;
                }

                try
                {
                    OUT_objRule.RunAwayThresholdUnit = Int32.Parse(ruleSettings[2]);
                }
                catch
                {
                    OUT_objRule.RunAwayThresholdUnit = 2;
                }

                OUT_objRule.ExcludeSpecificInstances = false;

                bolRetCode = true;
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace); ;
            }
        functionReturn:
            return bolRetCode;
        }

        /// <summary>
        /// Reads the same positions with the same defaults as FillRunAwayQueryRuleInfo and adds
        /// ExcludeSystemQueries from position 8.
        /// </summary>
        public static bool FillInProcessRunAwayQueryRuleInfo(RSCache IN_RS, ref OmegaSDKRuleInProcessRunawayQueryTable OUT_objRule)
        {
            bool bolRetCode = false;
            try
            {
                string strValue = IN_RS.GetStringValue("RULE_DEF_1");

                if (string.IsNullOrEmpty(strValue))
                    goto functionReturn;

                List<string> ruleSettings = strValue.Split('\t').ToList();
                if (ruleSettings.Count <= 0)
                    goto functionReturn;

                try
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = Int32.Parse(ruleSettings[5]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = Int32.Parse(ruleSettings[7]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try
                {
                    OUT_objRule.SQLTimeout = Int32.Parse(ruleSettings[4]);
                }
                catch
                {
                    OUT_objRule.SQLTimeout = 30;
                }

                try
                {
                    if (string.IsNullOrEmpty(ruleSettings[3]))
                        OUT_objRule.SQLServerInstanceName = "*";
                    else
                        OUT_objRule.SQLServerInstanceName = ruleSettings[3];
                }
                catch
                {
                    OUT_objRule.SQLServerInstanceName = "*";
                }

                try
                {
                    OUT_objRule.RunAwayThreshold = Int32.Parse(ruleSettings[1]);
                }
                catch
                {
                    OUT_objRule.RunAwayThreshold = 60;
                }

                try
                {
                    OUT_objRule.RunAwayThresholdUnit = Int32.Parse(ruleSettings[2]);
                }
                catch
                {
                    OUT_objRule.RunAwayThresholdUnit = 2;
                }

                try
                {
                    // Position 8 follows the any-error flag at 7. A string that ends at position 7
                    // leaves ExcludeSystemQueries false.
                    OUT_objRule.ExcludeSystemQueries = Int32.Parse(ruleSettings[8]) == 1;
                }
                catch
                {
                    OUT_objRule.ExcludeSystemQueries = false;
                }

                OUT_objRule.ExcludeSpecificInstances = false;

                bolRetCode = true;
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace); ;
            }
        functionReturn:
            return bolRetCode;
        }

        /// <summary>
        /// Fills a SQL job rule with a job name, the job outcomes to check, a last-run window and a
        /// running-time limit. Its positions are scattered: instance at 12, timeout at 13,
        /// server-unavailable flag at 14 and any-error flag at 18.
        /// </summary>
        public static bool FillSQLJobRuleInfo(RSCache IN_RS, ref OmegaSDKRuleSQLJobTable OUT_objRule)
        {
            bool bolRetCode = false;
            try
            {
                string strValue = IN_RS.GetStringValue("RULE_DEF_1");

                if (string.IsNullOrEmpty(strValue))
                    goto functionReturn;

                List<string> ruleSettings = strValue.Split('\t').ToList();
                if (ruleSettings.Count <= 0)
                    goto functionReturn;

                try
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = Int32.Parse(ruleSettings[14]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                }

                try
                {
                    // RuleBrakingCondition is stored as parsed, with default 0. Unlike in the
                    // usage rules, no gate depends on it here.
                    OUT_objRule.RuleBrakingCondition = Int32.Parse(ruleSettings[2]);
                }
                catch
                {
                    OUT_objRule.RuleBrakingCondition = 0;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = Int32.Parse(ruleSettings[18]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try
                {
                    OUT_objRule.SQLTimeout = Int32.Parse(ruleSettings[13]);
                }
                catch
                {
                    OUT_objRule.SQLTimeout = 30;
                }

                try
                {
                    if (string.IsNullOrEmpty(ruleSettings[12]))
                        OUT_objRule.SQLServerInstanceName = "*";
                    else
                        OUT_objRule.SQLServerInstanceName = ruleSettings[12];
                }
                catch
                {
                    OUT_objRule.SQLServerInstanceName = "*";
                }

                try
                {
                    // An empty or missing job name becomes "*", in the same way as the instance
                    // name above.
                    if (string.IsNullOrEmpty(ruleSettings[1]))
                        OUT_objRule.SQLJobName = "*";
                    else
                        OUT_objRule.SQLJobName = ruleSettings[1];
                }
                catch
                {
                    OUT_objRule.SQLJobName = "*";
                }

                try
                {
                    // Of the five outcome flags at positions 3 to 7, only CheckFailedJobs defaults
                    // to true. A string that ends at position 2 therefore checks failed jobs only.
                    OUT_objRule.CheckFailedJobs = Int32.Parse(ruleSettings[3]) == 1;
                }
                catch
                {
                    OUT_objRule.CheckFailedJobs = true;
                }

                try
                {
                    OUT_objRule.CheckCancelledJobs = Int32.Parse(ruleSettings[4]) == 1;
                }
                catch
                {
                    OUT_objRule.CheckCancelledJobs = false;
                }

                try
                {
                    OUT_objRule.CheckUnknownJobs = Int32.Parse(ruleSettings[5]) == 1;
                }
                catch
                {
                    OUT_objRule.CheckUnknownJobs = false;
                }

                try
                {
                    OUT_objRule.CheckSucceededJobs = Int32.Parse(ruleSettings[6]) == 1;
                }
                catch
                {
                    OUT_objRule.CheckSucceededJobs = false;
                }

                try
                {
                    OUT_objRule.CheckProgressingJobs = Int32.Parse(ruleSettings[7]) == 1;
                }
                catch
                {
                    OUT_objRule.CheckProgressingJobs = false;
                }

                try
                {
                    // IgnoreJobLastRunTime defaults to true. The window fields after it still
                    // receive their own values or defaults either way.
                    OUT_objRule.IgnoreJobLastRunTime = Int32.Parse(ruleSettings[8]) == 1;
                }
                catch
                {
                    OUT_objRule.IgnoreJobLastRunTime = true;
                }

                try
                {
                    // Last-run window defaults are type 1, value 7 and unit 2, each applied
                    // separately to its own missing position. For example, if only position 9 is
                    // present as "3", the result is 3, 7 and 2.
                    OUT_objRule.LastRunTimeType = Int32.Parse(ruleSettings[9]);
                }
                catch
                {
                    OUT_objRule.LastRunTimeType = 1;
                }

                try
                {
                    OUT_objRule.LastRunTimeTypeValue = Int32.Parse(ruleSettings[10]);
                }
                catch
                {
                    OUT_objRule.LastRunTimeTypeValue = 7;
                }

                try
                {
                    OUT_objRule.LastRunTimeTypeUnit = Int32.Parse(ruleSettings[11]);
                }
                catch
                {
                    OUT_objRule.LastRunTimeTypeUnit = 2;
                }

                try
                {
                    // Position 15 enables the running check. Hours and minutes at 16 and 17 are
                    // stored separately, not combined, and each defaults to 0.
                    OUT_objRule.CheckJobIsRunning = Int32.Parse(ruleSettings[15]) == 1;
                }
                catch
                {
                    OUT_objRule.CheckJobIsRunning = false;
                }

                try
                {
                    OUT_objRule.JobRunningHours = Int32.Parse(ruleSettings[16]);
                }
                catch
                {
                    OUT_objRule.JobRunningHours = 0;
                }

                try
                {
                    OUT_objRule.JobRunningMinutes = Int32.Parse(ruleSettings[17]);
                }
                catch
                {
                    OUT_objRule.JobRunningMinutes = 0;
                }

                try
                {
                    // Positions 20 and 21 follow the any-error flag at 18, and both default to
                    // false.
                    OUT_objRule.SaveSLA = Int32.Parse(ruleSettings[20]) == 1;
                }
                catch
                {
                    OUT_objRule.SaveSLA = false;
                }
                try
                {
                    OUT_objRule.ExcludeDisabledJobs = Int32.Parse(ruleSettings[21]) == 1;
                }
                catch
                {
                    OUT_objRule.ExcludeDisabledJobs = false;
                }

                OUT_objRule.ExcludeSpecificInstances = false;

                bolRetCode = true;
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace); ;
            }
        functionReturn:
            return bolRetCode;
        }

        /// <summary>
        /// Fills a concurrent user rule. Its predictor gate uses positions 13 and 17 and runs after
        /// most properties are set. A rule that fails the gate returns false with the instance,
        /// database and flag properties already filled.
        /// </summary>
        public static bool FillConcurrentUserRuleInfo(RSCache IN_RS, ref OmegaSDKRuleConcurrentUserTable OUT_objRule)
        {
            bool bolRetCode = false;
            try
            {
                string strValue = IN_RS.GetStringValue("RULE_DEF_1");

                if (string.IsNullOrEmpty(strValue))
                    goto functionReturn;

                List<string> ruleSettings = strValue.Split('\t').ToList();
                if (ruleSettings.Count <= 0)
                    goto functionReturn;

                try
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = Int32.Parse(ruleSettings[5]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = Int32.Parse(ruleSettings[11]) == 1;
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try
                {
                    OUT_objRule.SQLTimeout = Int32.Parse(ruleSettings[4]);
                }
                catch
                {
                    OUT_objRule.SQLTimeout = 30;
                }

                try
                {
                    // As in the blocked process and runaway rules, an empty or a missing instance
                    // field gives "*".
                    if (string.IsNullOrEmpty(ruleSettings[3]))
                        OUT_objRule.SQLServerInstanceName = "*";
                    else
                        OUT_objRule.SQLServerInstanceName = ruleSettings[3];
                }
                catch
                {
                    OUT_objRule.SQLServerInstanceName = "*";
                }

                try
                {
                    OUT_objRule.SQLDatabaseName = ruleSettings[2];
                }
                catch
                {
                    OUT_objRule.SQLDatabaseName = "master";
                }

                try
                {
                    // DatabaseOption again adds one to the setting: position 7 "1" gives 2, and a
                    // missing or non-numeric value gives 1.
                    OUT_objRule.DatabaseOption = Int32.Parse(ruleSettings[7]) + 1;
                }
                catch
                {
                    OUT_objRule.DatabaseOption = 1;
                }

                try
                {
                    OUT_objRule.CheckIndividualDBSpace = Int32.Parse(ruleSettings[8]) == 1;
                }
                catch
                {
                    OUT_objRule.CheckIndividualDBSpace = false;
                }

                try
                {
                    OUT_objRule.ExcludeSumOfDB = Int32.Parse(ruleSettings[9]) == 1;
                }
                catch
                {
                    OUT_objRule.ExcludeSumOfDB = false;
                }

                try
                {
                    OUT_objRule.SaveIndividualPerfData = Int32.Parse(ruleSettings[10]) == 1;
                }
                catch
                {
                    OUT_objRule.SaveIndividualPerfData = false;
                }

                #region Save Predictor only
                try
                {
                    // SavePredictorOnly must be set before the gate that follows reads it.
                    OUT_objRule.SavePredictorOnly = Int32.Parse(ruleSettings[17]) == 1;
                }
                catch
                {
                    OUT_objRule.SavePredictorOnly = false;
                }

                int iRuleBrakingCondition;
                try
                {
                    iRuleBrakingCondition = Int32.Parse(ruleSettings[13]);
                }
                catch
                {
                    iRuleBrakingCondition = 4;
                }

                // Continues only when position 13 is 4 (or missing or non-numeric) or position 17
                // is 1. For example, 13 "0" with 17 "0" returns false before critical is read.
                if (iRuleBrakingCondition != 4
                    && !OUT_objRule.SavePredictorOnly)
                    goto functionReturn;
                #endregion

                try
                {
                    // critical comes from position 12, just before the braking condition at 13,
                    // and defaults to 0.
                    OUT_objRule.critical = Int32.Parse(ruleSettings[12]);
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                OUT_objRule.ExcludeSpecificInstances = false;

                bolRetCode = true;
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace); ;
            }
        functionReturn:
            return bolRetCode;
        }
        #endregion
    }
}
