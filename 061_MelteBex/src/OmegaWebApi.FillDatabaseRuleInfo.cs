/*
 * Converts a rule's tab-separated option string, read from the RULE_DEF_1 column of an RSCache
 * row, into the typed settings of one of several SQL Server rule objects. Every method takes the
 * same path: read the string, split it on tabs, then copy each positional field into a property.
 * Integers are parsed where needed, and each field falls back to a fixed default when it is absent
 * or, for numeric fields, unparseable. The index of a given setting differs from one rule type to
 * the next. Several methods check a gating field and a predictor-only flag before filling the
 * rest, and any exception outside the per-field handlers is logged at fatal level and makes the
 * method return false.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DrareVel;
using TellaVo;
using PelvatraOmegaforSQLServer_DATA.Models;
using log4net;

namespace MelteBex
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Fills a SQL lock rule from the option string. It returns true only when index 14 is 4 (a
        /// missing or non-integer value counts as 4) or when index 18 is 1. Every setting before
        /// that gate is written whether or not the gate passes, so a false return can still leave
        /// OUT_objRule partly updated.
        /// </summary>
        public static bool FillSQLLockRuleInfo(RSCache IN_RS, ref OmegaSDKRuleSQLLockTable OUT_objRule)
        { 
            // Starts false so that an empty definition, an exception or a failed gate all report
            // failure without further assignments.
            bool lRetVal = false;
            try
            {
                // A null or empty value skips all parsing and returns false, and OUT_objRule is
                // not touched.
                string lStrRuleOpts = IN_RS.GetStringValue("RULE_DEF_1");
                if (!String.IsNullOrEmpty(lStrRuleOpts))
                {
                    // Split keeps empty entries, so adjacent tabs still take up an index. For
                    // example, "a\t\tb" yields three fields with an empty one at index 1, which
                    // keeps later positions aligned.
                    List<string> RuleOpts = lStrRuleOpts.Split('\t').ToList();
                    if(RuleOpts.Count > 0)
                    {
                        // Each field has its own try. A missing index
                        // (ArgumentOutOfRangeException) or non-integer text (FormatException) then
                        // resets only that property to its default instead of abandoning the whole
                        // rule.
                        try
                        {
                            // int.Parse accepts surrounding spaces, so " 1 " turns the option on.
                            // Any other integer, such as 2 or -1, leaves it false.
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = (int.Parse(RuleOpts[5]) == 1); //[5] - Sql server rule defn option 1/0 
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                        }

                        try
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = (int.Parse(RuleOpts[11]) == 1); //[11] - Error  rule defn option 1/0 
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                        }

                        try
                        {
                            OUT_objRule.SQLTimeout = int.Parse(RuleOpts[4]);  //[4]  - Sql Server Connection timeout
                        }
                        catch
                        {
                            // A non-numeric timeout such as "abc", or one outside the int range
                            // such as "99999999999", falls back to 30.
                            OUT_objRule.SQLTimeout = 30;
                        }

                        try
                        {
                            // An empty instance field becomes the wildcard "*". The catch runs
                            // only when the list has fewer than four fields.
                            OUT_objRule.SQLServerInstanceName = (!String.IsNullOrEmpty(RuleOpts[3]) ? RuleOpts[3] : "*");   //[3]  - server instance
                        }
                        catch
                        {
                            OUT_objRule.SQLServerInstanceName = "*";
                        }

                        try
                        {
                            // Unlike the instance name, an empty database field is stored as an
                            // empty string. "master" is used only when index 2 lies beyond the end
                            // of the list.
                            OUT_objRule.SQLDatabaseName =  RuleOpts[2];   //[2]  - database
                        }
                        catch
                        {
                            OUT_objRule.SQLDatabaseName = "master";
                        }

                        try
                        {
                            // The stored option is zero-based and shifted up by one, so "0"
                            // becomes 1 and "2" becomes 3. The fallback of 1 equals what a stored
                            // "0" produces.
                            OUT_objRule.DatabaseOption =  int.Parse(RuleOpts[7]) + 1;   //[7]  - database options
                        }
                        catch
                        {
                            OUT_objRule.DatabaseOption = 1;
                        }
                        // Indexes 8 to 12 hold separate 1/0 switches, each true only for the
                        // integer 1. Index 11, between them, is the error flag already read above.
                        try
                        {
                            OUT_objRule.CheckIndividualDB = int.Parse(RuleOpts[8]) == 1;   //[8]  - individual database check
                        }
                        catch
                        {
                            OUT_objRule.CheckIndividualDB = false;
                        }

                        try
                        {
                            OUT_objRule.ExcludeSumOfDB = int.Parse(RuleOpts[9]) == 1;   //[9]  - exclude sum of all DBs
                        }
                        catch
                        {
                            OUT_objRule.ExcludeSumOfDB = false;
                        }

                        try
                        {
                            OUT_objRule.SaveIndividualPerfData = int.Parse(RuleOpts[10]) == 1;   //[10]  - database individual DB perf data
                        }
                        catch
                        {
                            OUT_objRule.SaveIndividualPerfData = false;
                        }

                        try
                        {
                            OUT_objRule.ExclsiveLocks = int.Parse(RuleOpts[12]) == 1;   //[12]  - exclusive locks
                        }
                        catch
                        {
                            OUT_objRule.ExclsiveLocks = false;
                        }

                        try
                        {
                            // Read before the gate because, when it is 1, the remaining fields are
                            // filled even if the gating value is not 4.
                            OUT_objRule.SavePredictorOnly = int.Parse(RuleOpts[18]) == 1;  // save for only predictors
                        }
                        catch
                        {
                            OUT_objRule.SavePredictorOnly = false;
                        }

                        // The value at index 14 serves only as a gate and is never stored. A
                        // missing or non-integer field is treated as 4, so the gate passes.
                        int lCriticalPoint;

                        try
                        {
                            lCriticalPoint = int.Parse(RuleOpts[14]);            // [14]. Sync DC - should always be 4 for sync set
                        }
                        catch
                        {
                            lCriticalPoint = 4;
                        }

                        // Only critical and ExcludeSpecificInstances depend on this test. For
                        // example, index 14 = "3" with index 18 = "0" returns false, while index
                        // 18 = "1" passes whatever index 14 holds.
                        if (lCriticalPoint == 4 || OUT_objRule.SavePredictorOnly)
                        {
                            try
                            {
                                // critical is parsed as an integer here, so fractional text such
                                // as "12.5" throws and becomes 0.
                                OUT_objRule.critical = int.Parse(RuleOpts[13]);            // [13]. critical value
                            }
                            catch
                            {
                                OUT_objRule.critical = 0;
                            }

                            // Forced to false on every successful fill, regardless of the option
                            // string.
                            OUT_objRule.ExcludeSpecificInstances = false;
                            lRetVal = true;
                        }
                        
                    }
                }
            }
            catch (Exception e)
            {
                // Reached only for exceptions outside the per-field handlers, for example one
                // raised while reading the column. The method logs, does not rethrow, and returns
                // false.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return lRetVal;
        }

        /// <summary>
        /// Fills a blocked-query rule with connection settings only: instance at 1, timeout at 2,
        /// server-unavailable flag at 3 and error flag at 5. There is no gate, so any non-empty
        /// option string returns true, even when every field is missing and all properties take
        /// their defaults.
        /// </summary>
        public static bool FillBlockedQueryRuleInfo(RSCache IN_RS, ref OmegaSDKRuleBlockedQueryTable OUT_objRule)
        { 
            bool lRetVal = false;
            try
            {
                string lStrRuleOpts = IN_RS.GetStringValue("RULE_DEF_1");
                if (!String.IsNullOrEmpty(lStrRuleOpts))
                {
                    List<string> RuleOpts = lStrRuleOpts.Split('\t').ToList();
                    if(RuleOpts.Count > 0)
                    {
                        // Example: "x\t.\t20\t1\tx\t0" gives instance ".", timeout 20,
                        // server-unavailable flag true and error flag false.
                        try
                        {
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = (int.Parse(RuleOpts[3]) == 1); //[3] - Sql server rule defn option 1/0 
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                        }

                        try
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = (int.Parse(RuleOpts[5]) == 1); //[5] - Error  rule defn option 1/0 
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                        }

                        try
                        {
                            OUT_objRule.SQLTimeout = int.Parse(RuleOpts[2]);  //[2]  - Sql Server Connection timeout
                        }
                        catch
                        {
                            OUT_objRule.SQLTimeout = 30;
                        }

                        try
                        {
                            // A tab-split field is never null, so the wildcard is chosen only for
                            // an empty string or for a list too short to reach index 1.
                            OUT_objRule.SQLServerInstanceName = (!String.IsNullOrEmpty(RuleOpts[1]) ? RuleOpts[1] : "*");   //[1]  - server instance
                        }
                        catch
                        {
                            OUT_objRule.SQLServerInstanceName = "*";
                        }

                        OUT_objRule.ExcludeSpecificInstances = false;
                        lRetVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                // The method name comes from reflection, so each fatal log line identifies which
                // fill failed without a hard-coded name.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return lRetVal;
        }

        /// <summary>
        /// Fills a database-backup rule. The layout is database at 1, instance at 2, timeout at 3,
        /// flags at 4 and 6, a backup age split into days, hours and minutes at 7 to 9, and an
        /// exclusion flag at 10. There is no gate, so a non-empty string always ends with true.
        /// </summary>
        public static bool FillDBBackupRuleInfo(RSCache IN_RS, ref OmegaSDKRuleDatabaseBackupTable OUT_objRule)
        { 
            bool lRetVal = false;
            try
            {
                // Same read-and-split path as the other fills. Only the positions below are
                // specific to the backup rule.
                string lStrRuleOpts = IN_RS.GetStringValue("RULE_DEF_1");
                if (!String.IsNullOrEmpty(lStrRuleOpts))
                {
                    List<string> RuleOpts = lStrRuleOpts.Split('\t').ToList();
                    if(RuleOpts.Count > 0)
                    {
                        try
                        {
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = (int.Parse(RuleOpts[4]) == 1); //[4] - Sql server rule defn option 1/0 
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                        }

                        try
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = (int.Parse(RuleOpts[6]) == 1); //[6] - Error  rule defn option 1/0 
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                        }

                        try
                        {
                            OUT_objRule.SQLTimeout = int.Parse(RuleOpts[3]);  //[3]  - Sql Server Connection timeout
                        }
                        catch
                        {
                            OUT_objRule.SQLTimeout = 30;
                        }

                        try
                        {
                            OUT_objRule.SQLServerInstanceName = (!String.IsNullOrEmpty(RuleOpts[2]) ? RuleOpts[2] : "*");   //[2]  - server instance
                        }
                        catch
                        {
                            OUT_objRule.SQLServerInstanceName = "*";
                        }

                        try
                        {
                            OUT_objRule.SQLDatabaseName = RuleOpts[1];   //[1]  - database instance
                        }
                        catch
                        {
                            OUT_objRule.SQLDatabaseName = "master";
                        }

                        try 
                        {
                            OUT_objRule.BackupDays = int.Parse(RuleOpts[7]);   //[7]  - backup days
                        }
                        catch
                        {
                            // A missing or non-integer days field gives 5. Each age part falls
                            // back on its own, so days "2", hours "" and minutes "30" give 2, 0
                            // and 30. The three values are stored separately and not normalised,
                            // so 90 minutes stays 90.
                            OUT_objRule.BackupDays = 5;
                        }

                        try 
                        {
                            OUT_objRule.BackupHours = int.Parse(RuleOpts[8]);   //[8]  - backup hours
                        }
                        catch
                        {
                            OUT_objRule.BackupHours = 0;
                        }

                        try 
                        {
                            OUT_objRule.BackupMinutes = int.Parse(RuleOpts[9]);   //[9]  - backup minutes
                        }
                        catch
                        {
                            OUT_objRule.BackupMinutes = 0;
                        }

                        try 
                        {
                            // Only the exact integer 1 sets the exclusion. "true" is not an
                            // integer and falls back to false.
                            OUT_objRule.ExcludeSpecifiedDb = int.Parse(RuleOpts[10]) == 1;   //[10]  - exclude specified database
                        }
                        catch
                        {
                            OUT_objRule.ExcludeSpecifiedDb = false;
                        }

                        OUT_objRule.ExcludeSpecificInstances = false;
                        // Reached whenever the option string was non-empty, because the handlers
                        // above absorb every field failure.
                        lRetVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return lRetVal;
        }

        /// <summary>
        /// Fills a database integrity-check rule with the same positional layout as the backup
        /// rule. CheckDays, CheckHours and CheckMinutes sit at 7 to 9, with the same fallbacks of
        /// 5, 0 and 0.
        /// </summary>
        public static bool FillDBIntegrityCheckRuleInfo(RSCache IN_RS, ref OmegaSDKRuleDatabaseIntegrityCheckTable OUT_objRule)
        { 
            bool lRetVal = false;
            try
            {
                string lStrRuleOpts = IN_RS.GetStringValue("RULE_DEF_1");
                if (!String.IsNullOrEmpty(lStrRuleOpts))
                {
                    List<string> RuleOpts = lStrRuleOpts.Split('\t').ToList();
                    if(RuleOpts.Count > 0)
                    {
                        try
                        {
                            // Worked case: "x\tdb1\tSQL01\t45\t1\tx\t0\t7" gives database db1,
                            // instance SQL01, timeout 45, server-unavailable flag true, error flag
                            // false and CheckDays 7. Hours and minutes are 0 because indexes 8 and
                            // 9 are absent.
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = (int.Parse(RuleOpts[4]) == 1); //[4] - Sql server rule defn option 1/0 
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                        }

                        try
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = (int.Parse(RuleOpts[6]) == 1); //[6] - Error  rule defn option 1/0 
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                        }

                        try
                        {
                            OUT_objRule.SQLTimeout = int.Parse(RuleOpts[3]);  //[3]  - Sql Server Connection timeout
                        }
                        catch
                        {
                            OUT_objRule.SQLTimeout = 30;
                        }

                        try
                        {
                            OUT_objRule.SQLServerInstanceName = (!String.IsNullOrEmpty(RuleOpts[2]) ? RuleOpts[2] : "*");   //[2]  - server instance
                        }
                        catch
                        {
                            OUT_objRule.SQLServerInstanceName = "*";
                        }

                        try
                        {
                            OUT_objRule.SQLDatabaseName = RuleOpts[1];   //[1]  - database instance
                        }
                        catch
                        {
                            OUT_objRule.SQLDatabaseName = "master";
                        }

                        try 
                        {
                            OUT_objRule.CheckDays = int.Parse(RuleOpts[7]);   //[7]  - check days
                        }
                        catch
                        {
                            OUT_objRule.CheckDays = 5;
                        }

                        try 
                        {
                            OUT_objRule.CheckHours = int.Parse(RuleOpts[8]);   //[8]  - check hours
                        }
                        catch
                        {
                            OUT_objRule.CheckHours = 0;
                        }

                        try 
                        {
                            OUT_objRule.CheckMinutes = int.Parse(RuleOpts[9]);   //[9]  - check minutes
                        }
                        catch
                        {
                            OUT_objRule.CheckMinutes = 0;
                        }

                        try 
                        {
                            OUT_objRule.ExcludeSpecifiedDb = int.Parse(RuleOpts[10]) == 1;   //[10]  - exclude specified database
                        }
                        catch
                        {
                            OUT_objRule.ExcludeSpecifiedDb = false;
                        }

                        // Set only after all positional fields, so every successful
                        // integrity-check fill ends with it false.
                        OUT_objRule.ExcludeSpecificInstances = false;
                        lRetVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return lRetVal;
        }

        /// <summary>
        /// Fills a deadlock rule. It uses the blocked-query connection layout (instance 1, timeout
        /// 2, server flag 3, error flag 5), then places the database name after the flags at index
        /// 6 and the zero-based database option at 7. There is no gate.
        /// </summary>
        public static bool FillDBDeadlockRuleInfo(RSCache IN_RS, ref OmegaSDKRuleSQLDeadlockTable OUT_objRule)
        { 
            bool lRetVal = false;
            try
            {
                string lStrRuleOpts = IN_RS.GetStringValue("RULE_DEF_1");
                if (!String.IsNullOrEmpty(lStrRuleOpts))
                {
                    List<string> RuleOpts = lStrRuleOpts.Split('\t').ToList();
                    if(RuleOpts.Count > 0)
                    {
                        try
                        {
                            // Index 4 is not read in this layout. The error flag follows at index
                            // 5.
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = (int.Parse(RuleOpts[3]) == 1); //[3] - Sql server rule defn option 1/0 
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                        }

                        try
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = (int.Parse(RuleOpts[5]) == 1); //[5] - Error  rule defn option 1/0 
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                        }

                        try
                        {
                            OUT_objRule.SQLTimeout = int.Parse(RuleOpts[2]);  //[2]  - Sql Server Connection timeout
                        }
                        catch
                        {
                            OUT_objRule.SQLTimeout = 30;
                        }

                        try
                        {
                            OUT_objRule.SQLServerInstanceName = (!String.IsNullOrEmpty(RuleOpts[1]) ? RuleOpts[1] : "*");   //[1]  - server instance
                        }
                        catch
                        {
                            OUT_objRule.SQLServerInstanceName = "*";
                        }

                        try
                        {
                            // A list of seven or fewer fields, which has no index 6, falls back to
                            // "master". A present but empty field stays empty.
                            OUT_objRule.SQLDatabaseName = RuleOpts[6];   //[6]  - database instance
                        }
                        catch
                        {
                            OUT_objRule.SQLDatabaseName = "master";
                        }

                        try 
                        {
                            // A "1" at index 7 gives DatabaseOption 2, and "-1" would give 0.
                            OUT_objRule.DatabaseOption = int.Parse(RuleOpts[7]) + 1;   //[7]  - database options
                        }
                        catch
                        {
                            OUT_objRule.DatabaseOption = 1;
                        }

                        OUT_objRule.ExcludeSpecificInstances = false;
                        lRetVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return lRetVal;
        }

        /// <summary>
        /// Fills an index-fragmentation rule. The gate is read from index 1, and unlike the other
        /// gated fills no predictor-only flag can bypass it. When index 1 parses to anything but 4,
        /// nothing is written and false is returned. critical comes from index 0 and is parsed as a
        /// double.
        /// </summary>
        public static bool FillDBIndexFragPercRuleInfo(RSCache IN_RS, ref OmegaSDKRuleAverageFragmentationInPercentTable OUT_objRule)
        { 
            bool lRetVal = false;
            try
            {
                string lStrRuleOpts = IN_RS.GetStringValue("RULE_DEF_1");
                if (!String.IsNullOrEmpty(lStrRuleOpts))
                {
                    List<string> RuleOpts = lStrRuleOpts.Split('\t').ToList();
                    if(RuleOpts.Count > 0)
                    {
                        int lCriticalPoint;

                        try
                        {
                            lCriticalPoint = int.Parse(RuleOpts[1]);            // [1]. Sync DC - should always be 4 for sync set
                        }
                        catch
                        {
                            lCriticalPoint = 4;
                        }

                        // Example: a string starting "30.5\t4\t" passes and later sets critical to
                        // 30.5, while "30.5\t2\t" returns false with OUT_objRule unchanged.
                        if (lCriticalPoint == 4)
                        {
                            // In this layout the connection settings follow the metric fields:
                            // database 7, instance 8, timeout 9, server flag 10, database option
                            // 12, error flag 13.
                            try
                            {
                                OUT_objRule.BreakRuleWhenSQLServerNotAvailable = (int.Parse(RuleOpts[10]) == 1); //[10] - Sql server rule defn option 1/0 
                            }
                            catch
                            {
                                OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                            }

                            try
                            {
                                OUT_objRule.BreakRuleWhenAnyErrorOccured = (int.Parse(RuleOpts[13]) == 1); //[13] - Error  rule defn option 1/0 
                            }
                            catch
                            {
                                OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                            }

                            try
                            {
                                OUT_objRule.SQLTimeout = int.Parse(RuleOpts[9]);  //[9]  - Sql Server Connection timeout
                            }
                            catch
                            {
                                OUT_objRule.SQLTimeout = 30;
                            }

                            try
                            {
                                OUT_objRule.SQLServerInstanceName = (!String.IsNullOrEmpty(RuleOpts[8]) ? RuleOpts[8] : "*");   //[8]  - server instance
                            }
                            catch
                            {
                                OUT_objRule.SQLServerInstanceName = "*";
                            }

                            try
                            {
                                OUT_objRule.SQLDatabaseName = RuleOpts[7];   //[7]  - database instance
                            }
                            catch
                            {
                                OUT_objRule.SQLDatabaseName = "master";
                            }

                            try 
                            {
                                OUT_objRule.DatabaseOption = int.Parse(RuleOpts[12]) + 1;   //[12]  - database options
                            }
                            catch
                            {
                                OUT_objRule.DatabaseOption = 1;
                            }

                            try 
                            {
                                OUT_objRule.PageCount = int.Parse(RuleOpts[5]);   //[5]  - page count
                            }
                            catch
                            {
                                // PageCount falls back to 1, not 0, when index 5 is missing or not
                                // an integer.
                                OUT_objRule.PageCount = 1;
                            }

                            try 
                            {
                                // The scan level is also stored zero-based and shifted by one, so
                                // "0" becomes 1, the same value as the fallback.
                                OUT_objRule.ScanLevel = int.Parse(RuleOpts[14]) + 1;   //[14]  - scan level
                            }
                            catch
                            {
                                OUT_objRule.ScanLevel = 1;
                            }

                            try 
                            {
                                // Parsed with the invariant culture, so a dot is always the
                                // decimal separator and "12.5" gives 12.5 on any system locale.
                                // The integer fields above are parsed with the current culture.
                                OUT_objRule.critical = double.Parse(RuleOpts[0], CultureInfo.InvariantCulture);   //[0]  - critical value
                            }
                            catch
                            {
                                OUT_objRule.critical = 0.0;
                            }

                            OUT_objRule.ExcludeSpecificInstances = false;
                            lRetVal = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return lRetVal;
        }

        /// <summary>
        /// Fills an offline-database rule: database 1, instance 2, timeout 3, server flag 4,
        /// database option 6 and error flag 7. There is no gate, and index 5 is not read.
        /// </summary>
        public static bool FillDBOfflineRuleInfo(RSCache IN_RS, ref OmegaSDKRuleOfflineDatabaseTable OUT_objRule)
        { 
            bool lRetVal = false;
            try
            {
                string lStrRuleOpts = IN_RS.GetStringValue("RULE_DEF_1");
                if (!String.IsNullOrEmpty(lStrRuleOpts))
                {
                    List<string> RuleOpts = lStrRuleOpts.Split('\t').ToList();
                    if(RuleOpts.Count > 0)
                    {
                        try
                        {
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = (int.Parse(RuleOpts[4]) == 1); //[4] - Sql server rule defn option 1/0 
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                        }

                        try
                        {
                            // The error flag is read from 7, after the database option at 6, so a
                            // list of seven fields sets the option but leaves this flag false.
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = (int.Parse(RuleOpts[7]) == 1); //[7] - Error  rule defn option 1/0 
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                        }

                        try
                        {
                            OUT_objRule.SQLTimeout = int.Parse(RuleOpts[3]);  //[3]  - Sql Server Connection timeout
                        }
                        catch
                        {
                            OUT_objRule.SQLTimeout = 30;
                        }

                        try
                        {
                            OUT_objRule.SQLServerInstanceName = (!String.IsNullOrEmpty(RuleOpts[2]) ? RuleOpts[2] : "*");   //[2]  - server instance
                        }
                        catch
                        {
                            OUT_objRule.SQLServerInstanceName = "*";
                        }

                        try
                        {
                            OUT_objRule.SQLDatabaseName = RuleOpts[1];   //[1]  - database instance
                        }
                        catch
                        {
                            OUT_objRule.SQLDatabaseName = "master";
                        }

                        try 
                        {
                            // Stored zero-based: "1" becomes 2, and a missing value becomes 1.
                            OUT_objRule.DatabaseOption = int.Parse(RuleOpts[6]) + 1;   //[6]  - database options
                        }
                        catch
                        {
                            OUT_objRule.DatabaseOption = 1;
                        }

                        OUT_objRule.ExcludeSpecificInstances = false;
                        lRetVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return lRetVal;
        }

        /// <summary>
        /// Fills a slow-trigger rule. The predictor-only flag at 6 and the gate at 8 are read
        /// first. The connection settings, the database lists at 13 and 14, the unit at 12 and the
        /// integer critical at 7 are written only when the gate is 4 or the flag is set.
        /// </summary>
        public static bool FillSlowTriggerRuleInfo(RSCache IN_RS, ref OmegaSDKRuleSlowRunningTriggerTable OUT_objRule)
        { 
            bool lRetVal = false;
            try
            {
                string lStrRuleOpts = IN_RS.GetStringValue("RULE_DEF_1");
                if (!String.IsNullOrEmpty(lStrRuleOpts))
                {
                    List<string> RuleOpts = lStrRuleOpts.Split('\t').ToList();
                    if (RuleOpts.Count > 0)
                    {
                        try
                        {
                            // Stored before the gate, so a false return still leaves this flag
                            // updated.
                            OUT_objRule.SavePredictorOnly = int.Parse(RuleOpts[6]) == 1;  // save for only predictors
                        }
                        catch
                        {
                            OUT_objRule.SavePredictorOnly = false;
                        }

                        int lCriticalPoint;

                        try
                        {
                            lCriticalPoint = int.Parse(RuleOpts[8]);            // [8]. Sync DC - should always be 4 for sync set
                        }
                        catch
                        {
                            lCriticalPoint = 4;
                        }

                        // Example: index 8 = "2" with index 6 = "1" passes. Index 8 = "2" with
                        // index 6 = "0" returns false, with only SavePredictorOnly written.
                        if (lCriticalPoint == 4 || OUT_objRule.SavePredictorOnly)
                        {
                            try
                            {
                                OUT_objRule.BreakRuleWhenSQLServerNotAvailable = (int.Parse(RuleOpts[3]) == 1); //[3] - Sql server rule defn option 1/0 
                            }
                            catch
                            {
                                OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                            }

                            try
                            {
                                OUT_objRule.BreakRuleWhenAnyErrorOccured = (int.Parse(RuleOpts[5]) == 1); //[5] - Error  rule defn option 1/0 
                            }
                            catch
                            {
                                OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                            }

                            try
                            {
                                OUT_objRule.SQLTimeout = int.Parse(RuleOpts[2]);  //[2]  - Sql Server Connection timeout
                            }
                            catch
                            {
                                OUT_objRule.SQLTimeout = 30;
                            }

                            try
                            {
                                OUT_objRule.SQLServerInstanceName = (!String.IsNullOrEmpty(RuleOpts[1]) ? RuleOpts[1] : "*");   //[1]  - server instance
                            }
                            catch
                            {
                                OUT_objRule.SQLServerInstanceName = "*";
                            }

                            try
                            {
                                // Copied as raw text, so an empty field gives an empty string.
                                // "master" is used only when the list ends before index 13.
                                OUT_objRule.IncludeDBs = RuleOpts[13];
                            }
                            catch
                            {
                                OUT_objRule.IncludeDBs = "master";
                            }

                            try
                            {
                                // Falls back to an empty string, so a missing index 14 and an
                                // empty field give the same result.
                                OUT_objRule.ExcludeDBs = RuleOpts[14];
                            }
                            catch
                            {
                                OUT_objRule.ExcludeDBs = String.Empty;
                            }

                            try
                            {
                                // Stored zero-based. The fallback of 3 equals a stored "2", not
                                // the 1 that a stored "0" would give.
                                OUT_objRule.Unit = int.Parse(RuleOpts[12]) + 1; 
                            }
                            catch
                            {
                                OUT_objRule.Unit = 3;
                            }

                            try
                            {
                                // critical at index 7 sits between the predictor flag and the
                                // gate. Text such as "1.5" is not an integer and gives 0.
                                OUT_objRule.critical = int.Parse(RuleOpts[7]);   //[7]  - critical value
                            }
                            catch
                            {
                                OUT_objRule.critical = 0;
                            }

                            OUT_objRule.ExcludeSpecificInstances = false;
                            lRetVal = true;
                        }

                    }
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return lRetVal;
        }

        /// <summary>
        /// Fills a slow-procedure rule with the same positions, gate and defaults as
        /// FillSlowTriggerRuleInfo; only the target type differs.
        /// </summary>
        public static bool FillSlowProcedureRuleInfo(RSCache IN_RS, ref OmegaSDKRuleSlowRunningProcedureTable OUT_objRule)
        { 
            bool lRetVal = false;
            try
            {
                string lStrRuleOpts = IN_RS.GetStringValue("RULE_DEF_1");
                if (!String.IsNullOrEmpty(lStrRuleOpts))
                {
                    List<string> RuleOpts = lStrRuleOpts.Split('\t').ToList();
                    if (RuleOpts.Count > 0)
                    {
                        try
                        {
                            OUT_objRule.SavePredictorOnly = int.Parse(RuleOpts[6]) == 1;  // save for only predictors
                        }
                        catch
                        {
                            OUT_objRule.SavePredictorOnly = false;
                        }

                        int lCriticalPoint;

                        try
                        {
                            lCriticalPoint = int.Parse(RuleOpts[8]);            // [8]. Sync DC - should always be 4 for sync set
                        }
                        catch
                        {
                            lCriticalPoint = 4;
                        }

                        // Passes when index 8 is 4, missing or non-numeric, or when index 6 is 1.
                        // Otherwise only SavePredictorOnly has been written and false is returned.
                        if (lCriticalPoint == 4 || OUT_objRule.SavePredictorOnly)
                        {
                            try
                            {
                                OUT_objRule.BreakRuleWhenSQLServerNotAvailable = (int.Parse(RuleOpts[3]) == 1); //[3] - Sql server rule defn option 1/0 
                            }
                            catch
                            {
                                OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                            }

                            try
                            {
                                OUT_objRule.BreakRuleWhenAnyErrorOccured = (int.Parse(RuleOpts[5]) == 1); //[5] - Error  rule defn option 1/0 
                            }
                            catch
                            {
                                OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                            }

                            try
                            {
                                OUT_objRule.SQLTimeout = int.Parse(RuleOpts[2]);  //[2]  - Sql Server Connection timeout
                            }
                            catch
                            {
                                OUT_objRule.SQLTimeout = 30;
                            }

                            try
                            {
                                OUT_objRule.SQLServerInstanceName = (!String.IsNullOrEmpty(RuleOpts[1]) ? RuleOpts[1] : "*");   //[1]  - server instance
                            }
                            catch
                            {
                                OUT_objRule.SQLServerInstanceName = "*";
                            }

                            try
                            {
                                OUT_objRule.IncludeDBs = RuleOpts[13];
                            }
                            catch
                            {
                                OUT_objRule.IncludeDBs = "master";
                            }

                            try
                            {
                                OUT_objRule.ExcludeDBs = RuleOpts[14];
                            }
                            catch
                            {
                                OUT_objRule.ExcludeDBs = String.Empty;
                            }

                            try
                            {
                                // A stored "0" gives 1 and a stored "2" gives 3, which is also the
                                // fallback.
                                OUT_objRule.Unit = int.Parse(RuleOpts[12]) + 1; 
                            }
                            catch
                            {
                                OUT_objRule.Unit = 3;
                            }

                            try
                            {
                                OUT_objRule.critical = int.Parse(RuleOpts[7]);   //[7]  - critical value
                            }
                            catch
                            {
                                OUT_objRule.critical = 0;
                            }

                            OUT_objRule.ExcludeSpecificInstances = false;
                            lRetVal = true;
                        }

                    }
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return lRetVal;
        }

        /// <summary>
        /// Fills a security rule with only the instance at 1, the timeout at 2 and the error flag
        /// at 5. BreakRuleWhenSQLServerNotAvailable is not set here, and with no gate a non-empty
        /// string always returns true.
        /// </summary>
        public static bool FillSecurityRuleInfo(RSCache IN_RS, ref OmegaSDKRuleSecurityTable OUT_objRule)
        { 
            bool lRetVal = false;
            try
            {
                string lStrRuleOpts = IN_RS.GetStringValue("RULE_DEF_1");
                if (!String.IsNullOrEmpty(lStrRuleOpts))
                {
                    List<string> RuleOpts = lStrRuleOpts.Split('\t').ToList();
                    if(RuleOpts.Count > 0)
                    {
                        try
                        {
                            // Example: "x\tSQL01\t10\tx\tx\t1" gives instance SQL01, timeout 10
                            // and this flag true.
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = (int.Parse(RuleOpts[5]) == 1); //[5] - Error  rule defn option 1/0 
                        }
                        catch
                        {
                            OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                        }

                        try
                        {
                            OUT_objRule.SQLTimeout = int.Parse(RuleOpts[2]);  //[2]  - Sql Server Connection timeout
                        }
                        catch
                        {
                            OUT_objRule.SQLTimeout = 30;
                        }

                        try
                        {
                            OUT_objRule.SQLServerInstanceName = (!String.IsNullOrEmpty(RuleOpts[1]) ? RuleOpts[1] : "*");   //[1]  - server instance
                        }
                        catch
                        {
                            OUT_objRule.SQLServerInstanceName = "*";
                        }

                        OUT_objRule.ExcludeSpecificInstances = false;
                        lRetVal = true;
                    }
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            return lRetVal;
        }

        /// <summary>
        /// Fills a long-running open-transaction rule. The predictor-only flag at 14 and the gate
        /// at 10 are read first. Inside the gate the layout is unit 0, include list 2, exclude list
        /// 3, instance 4, timeout 5, server flag 6, error flag 8 and critical 9. Unlike the
        /// slow-running rules, the unit falls back to 1.
        /// </summary>
        public static bool FillLongRunningTransactionRuleInfo(RSCache IN_RS, ref OmegaSDKRuleLongRunningOpenTransactionsTable OUT_objRule)
        {
            bool lRetVal = false;
            try
            {
                string lStrRuleOpts = IN_RS.GetStringValue("RULE_DEF_1");
                if (!String.IsNullOrEmpty(lStrRuleOpts))
                {
                    List<string> RuleOpts = lStrRuleOpts.Split('\t').ToList();
                    if (RuleOpts.Count > 0)
                    {

                        try
                        {
                            OUT_objRule.SavePredictorOnly = int.Parse(RuleOpts[14]) == 1;  // save for only predictors
                        }
                        catch
                        {
                            OUT_objRule.SavePredictorOnly = false;
                        }

                        int lCriticalPoint;
                        try
                        {
                            lCriticalPoint = int.Parse(RuleOpts[10]);            // [10]. Sync DC - should always be 4 for sync set
                        }
                        catch
                        {
                            lCriticalPoint = 4;
                        }

                        // The predictor flag at 14 lies beyond the gate at 10. A list of 11 to 14
                        // fields therefore has a readable gate but a flag that falls back to
                        // false, and only the gate value decides.
                        if (lCriticalPoint == 4 || OUT_objRule.SavePredictorOnly)
                        {

                            try
                            {
                                // A stored "0" and a missing unit both give 1, and "2" gives 3.
                                OUT_objRule.Unit = int.Parse(RuleOpts[0]) + 1; // [0] - Unit
                            }
                            catch
                            {
                                OUT_objRule.Unit = 1;
                            }

                            try
                            {
                                OUT_objRule.critical = int.Parse(RuleOpts[9]);  //[9]  - critical value
                            }
                            catch
                            {
                                OUT_objRule.critical = 0;
                            }

                            try
                            {
                                OUT_objRule.BreakRuleWhenSQLServerNotAvailable = (int.Parse(RuleOpts[6]) == 1); //[6] - Sql server rule defn option 1/0 
                            }
                            catch
                            {
                                OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false;
                            }

                            try
                            {
                                OUT_objRule.BreakRuleWhenAnyErrorOccured = (int.Parse(RuleOpts[8]) == 1); //[8] - Error  rule defn option 1/0 
                            }
                            catch
                            {
                                OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                            }

                            try
                            {
                                OUT_objRule.SQLTimeout = int.Parse(RuleOpts[5]);  //[5]  - Sql Server Connection timeout
                            }
                            catch
                            {
                                OUT_objRule.SQLTimeout = 30;
                            }

                            try
                            {
                                OUT_objRule.SQLServerInstanceName = (!String.IsNullOrEmpty(RuleOpts[4]) ? RuleOpts[4] : "*");   //[4]  - server instance
                            }
                            catch
                            {
                                OUT_objRule.SQLServerInstanceName = "*";
                            }

                            try
                            {
                                // Taken as text, so an empty field stays empty. Only a list
                                // shorter than three fields gives "master".
                                OUT_objRule.IncludeDBs = RuleOpts[2];
                            }
                            catch
                            {
                                OUT_objRule.IncludeDBs = "master";
                            }

                            try
                            {
                                OUT_objRule.ExcludeDBs = RuleOpts[3];
                            }
                            catch
                            {
                                OUT_objRule.ExcludeDBs = String.Empty;
                            }


                            OUT_objRule.ExcludeSpecificInstances = false;
                            // Success is reported only inside the gate. A gate other than 4 with
                            // the flag unset returns false after SavePredictorOnly has already
                            // been written.
                            lRetVal = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Same fatal logging as the other fills. Settings assigned before the exception
                // stay on OUT_objRule.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }

            // False also covers an empty definition and a failed gate, so the result alone does
            // not show whether an exception was logged.
            return lRetVal;
        }
    }
}
