/*
 * Turns the RULE_DEF_1 text of a cached rule record into settings on one of seventeen rule
 * objects, with one static method per rule kind. Each method splits the text on tab characters and
 * reads field 1 as the rule type. It returns early unless the type equals the one that method
 * accepts, which is 0 or 4. It then reads field 0 as the critical value and fields 6 and 8 as
 * on/off flags, and any field that is missing or not an integer falls back to a default instead of
 * stopping the fill. The methods share no state except the class log, can be called in any order,
 * and return true only when every step ran.
 */
using System;

using System.Linq;

using System.Collections.Generic;

using DrareVel;
using TellaVo;

using WellaFen.Models;

namespace DrateVo
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Fills a partition-table-free-space rule only when field 1 parses to 0. Returns false for
        /// an empty definition, for another type or when an exception reaches the outer handler.
        /// Otherwise it returns true, even if some fields fell back to defaults. Only properties of
        /// OUT_objRule are set and the reference itself is never reassigned. If an exception
        /// reaches the outer handler after some fields are written, those values stay in place
        /// while false is returned.
        /// </summary>
        public static bool FillPartitionTableFreeSpaceRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRulePartitionTableFreeSpaceTable OUT_objRule)
        {
            // The result flag shares the method's name. It stays false on every early return and
            // becomes true only after all three fields are set.
            bool FillPartitionTableFreeSpaceRuleInfo = false;
            try {
            // This initial value is always overwritten, by the parse or by its catch, before it is
            // compared.
            int RuleType = 0;

            // RULE_DEF_1 holds the whole rule as one tab-separated line. A null or empty value
            // means there is no definition, so false is returned without touching OUT_objRule.
            string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
            if (string.IsNullOrEmpty(strDefinition))
                return FillPartitionTableFreeSpaceRuleInfo;

            // Convert.ToChar(9) is the tab character. Example: "3\t0\t\t\t\t\t1\t\t0" splits into
            // nine fields, indexes 0 to 8, and the steps below read them by position. That input
            // gives critical 3 and type 0, sets the field-6 flag to true and the field-8 flag to
            // false, and returns true.
            List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
            if (RuleDefinition.Count <= 0)
                return FillPartitionTableFreeSpaceRuleInfo;

            try {
                // Field 1 is the rule type. If the definition has only one field, indexing 1
                // throws and the catch below takes over.
                RuleType = int.Parse(RuleDefinition[1]);
            } catch {
                // A missing or non-numeric type is treated as 0, the type this method accepts. So
                // a definition of just "2" still passes the check and is filled with critical 2
                // and both flags false.
                RuleType = 0;
            }

            // Any other parsed type, such as 4, means the record belongs to a different rule kind.
            // False is returned and OUT_objRule is left unchanged.
            if (RuleType != 0)
                return FillPartitionTableFreeSpaceRuleInfo;

            try {
                // Field 0 is the critical value, parsed with int.Parse, which accepts surrounding
                // spaces and a leading sign.
                OUT_objRule.critical = int.Parse(RuleDefinition[0]);
            }
            catch {
                // Text such as "3a", or a number beyond int.MaxValue, raises a format or overflow
                // exception and gives 0 instead of failing the fill. If OUT_objRule is null, the
                // write in this catch throws again and that exception goes to the outer handler.
                OUT_objRule.critical = 0;
            }

            try {
                // Field 8 is read before field 6. Only the exact integer 1 turns this flag on, so
                // "0", "2" or "-1" give false.
                OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
            }
            catch {
                // With fewer than nine fields the index throws and control lands here, so a short
                // definition still succeeds with this flag off.
                OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
            }

            try {
                // Field 6 must likewise parse to exactly 1. A definition with seven or eight
                // fields can set this flag while the field-8 flag stays false.
                OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
            }
            catch {
                // A missing or malformed field 6 gives false, the same as an explicit 0.
                OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
            }

            // Reached only when the type matched. A true result means the object was filled, not
            // that every field was present.
            FillPartitionTableFreeSpaceRuleInfo = true;
            }
            catch (Exception ex) {
                // Exceptions that escape the inner catches, for example from IN_RS.GetStringValue
                // or a null OUT_objRule, are logged at fatal level under the current method's
                // name. False is then returned and nothing is rethrown.
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            // Single exit for both the success path and the handled-exception path. The early
            // returns above yield the same false value.
            return FillPartitionTableFreeSpaceRuleInfo;
        }

        /// <summary>
        /// Uses the same parsing as FillPartitionTableFreeSpaceRuleInfo, but the accepted rule type
        /// is 4.
        /// </summary>
        public static bool FillTableLogFileSizeRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleTableLogFileSizeTable OUT_objRule)
        {
            bool FillTableLogFileSizeRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillTableLogFileSizeRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillTableLogFileSizeRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    // Defaulting to 4 matches the check below. So a one-field definition such as
                    // "5" fills critical 5 with both flags false and returns true.
                    RuleType = 4;
                }

                // A definition whose field 1 reads 0 is rejected here, which is the opposite of
                // the type-0 fillers in this class.
                if (RuleType != 4)
                    return FillTableLogFileSizeRuleInfo;

                try {
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    // Example: fields "1", "4", five blanks, then "1", "" and "1" at index 8 set
                    // critical 1 and both flags to true. An empty field 8 would fail int.Parse and
                    // give false instead.
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                FillTableLogFileSizeRuleInfo = true;
            }
            catch (Exception ex) {
                // The name is read at run time, so this entry identifies
                // FillTableLogFileSizeRuleInfo without a hard-coded string.
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillTableLogFileSizeRuleInfo;
        }

        /// <summary>
        /// Fills a parse-CPU-usage rule and accepts only type 4, with an unreadable type treated as
        /// 4.
        /// </summary>
        public static bool FillParseCPUUsageRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleParseCPUUsageTable OUT_objRule)
        {
            bool FillParseCPUUsageRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillParseCPUUsageRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillParseCPUUsageRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    // A field 1 of "4.0" fails int.Parse and also becomes 4, so non-integer
                    // spellings of the type are accepted as well.
                    RuleType = 4;
                }

                if (RuleType != 4)
                    return FillParseCPUUsageRuleInfo;

                try {
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                // Set after all three fields are written, so a false result never comes from a
                // skipped field here.
                FillParseCPUUsageRuleInfo = true;
            }
            catch (Exception ex) {
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillParseCPUUsageRuleInfo;
        }

        /// <summary>
        /// Fills a recursive-CPU-usage rule when field 1 is 4 or cannot be read as an integer.
        /// </summary>
        public static bool FillRecursiveCPUUsageRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleRecursiveCPUUsageTable OUT_objRule)
        {
            bool FillRecursiveCPUUsageRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillRecursiveCPUUsageRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillRecursiveCPUUsageRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    RuleType = 4;
                }

                // Example: "1\t3" parses type 3, which fails this check, so false is returned
                // before critical is read.
                if (RuleType != 4)
                    return FillRecursiveCPUUsageRuleInfo;

                try {
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    // A value of "01" in field 8 parses to 1 and sets the flag.
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                FillRecursiveCPUUsageRuleInfo = true;
            }
            catch (Exception ex) {
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillRecursiveCPUUsageRuleInfo;
        }

        /// <summary>
        /// Fills a memory-usage rule, accepting type 4. Its field layout matches the other fillers:
        /// 0 is critical, 1 is the type, 6 and 8 are the flags.
        /// </summary>
        public static bool FillMemoryUsageRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleMemoryUsageTable OUT_objRule)
        {
            bool FillMemoryUsageRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillMemoryUsageRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillMemoryUsageRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    // A non-integer type becomes 4 here, so it passes the check that follows.
                    RuleType = 4;
                }

                if (RuleType != 4)
                    return FillMemoryUsageRuleInfo;

                try {
                    // A field 0 of " 7 " parses as 7 because int.Parse allows leading and trailing
                    // spaces, while "7,0" fails and becomes 0.
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                FillMemoryUsageRuleInfo = true;
            }
            catch (Exception ex) {
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillMemoryUsageRuleInfo;
        }

        /// <summary>
        /// Fills a buffer-nowait-ratio rule, accepting type 0.
        /// </summary>
        public static bool FillBufferNowaitRatioRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleBufferNowaitRatioTable OUT_objRule)
        {
            bool FillBufferNowaitRatioRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillBufferNowaitRatioRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillBufferNowaitRatioRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    // The type-0 default lets a definition without a readable type field through
                    // to the fill.
                    RuleType = 0;
                }

                if (RuleType != 0)
                    return FillBufferNowaitRatioRuleInfo;

                try {
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    // A field 8 of "1 " still equals 1, since trailing white space is allowed.
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                FillBufferNowaitRatioRuleInfo = true;
            }
            catch (Exception ex) {
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillBufferNowaitRatioRuleInfo;
        }

        /// <summary>
        /// Fills a redo-nowait-ratio rule, accepting type 0.
        /// </summary>
        public static bool FillRedoNowaitRatioRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleRedoNowaitRatioTable OUT_objRule)
        {
            bool FillRedoNowaitRatioRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillRedoNowaitRatioRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillRedoNowaitRatioRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    RuleType = 0;
                }

                // A field 1 of "-0" parses as 0 and passes, while "+4" parses as 4 and is
                // rejected.
                if (RuleType != 0)
                    return FillRedoNowaitRatioRuleInfo;

                try {
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                // True even when fields 6 and 8 are absent, because their catches already supplied
                // false.
                FillRedoNowaitRatioRuleInfo = true;
            }
            catch (Exception ex) {
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillRedoNowaitRatioRuleInfo;
        }

        /// <summary>
        /// Fills a soft-parse-ratio rule, accepting type 0.
        /// </summary>
        public static bool FillSoftParseRatioRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleSoftParseRatioTable OUT_objRule)
        {
            bool FillSoftParseRatioRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillSoftParseRatioRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillSoftParseRatioRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    RuleType = 0;
                }

                // Only the type is checked before writing. Whether any other fields exist is not
                // checked, and each missing field gets its default.
                if (RuleType != 0)
                    return FillSoftParseRatioRuleInfo;

                try {
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    // Field 6 is independent of field 8. Setting one to 1 never changes the other.
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                FillSoftParseRatioRuleInfo = true;
            }
            catch (Exception ex) {
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillSoftParseRatioRuleInfo;
        }

        /// <summary>
        /// Fills a physical-reads rule, accepting type 4.
        /// </summary>
        public static bool FillPhysicalReadsRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRulePhysicalReadsTable OUT_objRule)
        {
            bool FillPhysicalReadsRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillPhysicalReadsRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillPhysicalReadsRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    RuleType = 4;
                }

                // Example: "2\t4" passes and gives critical 2 with both flags false, while "2\t0"
                // returns false.
                if (RuleType != 4)
                    return FillPhysicalReadsRuleInfo;

                try {
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                FillPhysicalReadsRuleInfo = true;
            }
            catch (Exception ex) {
                // Logging happens only for exceptions outside the field-level catches. Bad
                // individual fields are absorbed silently.
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillPhysicalReadsRuleInfo;
        }

        /// <summary>
        /// Fills a busy-server rule, accepting type 4.
        /// </summary>
        public static bool FillBusyServerRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleBusyServerTable OUT_objRule)
        {
            bool FillBusyServerRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillBusyServerRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillBusyServerRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    // The catch covers both a missing field 1 and unparsable text, and both count
                    // as 4.
                    RuleType = 4;
                }

                if (RuleType != 4)
                    return FillBusyServerRuleInfo;

                try {
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    // Index 8 means the ninth tab-separated field, so the definition needs at
                    // least eight tabs for this flag to be set.
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                FillBusyServerRuleInfo = true;
            }
            catch (Exception ex) {
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillBusyServerRuleInfo;
        }

        /// <summary>
        /// Fills an available-process-percentage rule, accepting type 0.
        /// </summary>
        public static bool FillAvailableProcessPercentageRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleAvailableProcessPercentageTable OUT_objRule)
        {
            bool FillAvailableProcessPercentageRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillAvailableProcessPercentageRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillAvailableProcessPercentageRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    RuleType = 0;
                }

                // A definition stored for a type-4 rule returns false here, and the caller's
                // object keeps its prior values.
                if (RuleType != 0)
                    return FillAvailableProcessPercentageRuleInfo;

                try {
                    // A negative critical such as "-1" parses and is stored as is. No range is
                    // enforced.
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                FillAvailableProcessPercentageRuleInfo = true;
            }
            catch (Exception ex) {
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillAvailableProcessPercentageRuleInfo;
        }

        /// <summary>
        /// Fills an excessive-execution-time rule, accepting type 4.
        /// </summary>
        public static bool FillExcessiveExecutionTimeRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleExcessiveExecutionTimeTable OUT_objRule)
        {
            bool FillExcessiveExecutionTimeRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillExcessiveExecutionTimeRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillExcessiveExecutionTimeRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    // A blank field 1, for example "3\t\t...", fails the parse and becomes 4, so
                    // it passes the check.
                    RuleType = 4;
                }

                if (RuleType != 4)
                    return FillExcessiveExecutionTimeRuleInfo;

                try {
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                // Only reached after the type check passed and the three property writes
                // completed.
                FillExcessiveExecutionTimeRuleInfo = true;
            }
            catch (Exception ex) {
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillExcessiveExecutionTimeRuleInfo;
        }

        /// <summary>
        /// Fills a buffer-cache-usage rule, accepting type 0.
        /// </summary>
        public static bool FillBufferCacheUsageRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleBufferCacheUsageTable OUT_objRule)
        {
            bool FillBufferCacheUsageRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillBufferCacheUsageRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillBufferCacheUsageRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    RuleType = 0;
                }

                // A parsed type of 0, or an unreadable one, continues. Every other integer stops
                // the fill with false.
                if (RuleType != 0)
                    return FillBufferCacheUsageRuleInfo;

                try {
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    // A field 8 of "true" is not an integer, so the flag falls back to false.
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                FillBufferCacheUsageRuleInfo = true;
            }
            catch (Exception ex) {
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillBufferCacheUsageRuleInfo;
        }

        /// <summary>
        /// Fills a library-cache-usage rule, accepting type 0.
        /// </summary>
        public static bool FillLibraryCacheUsageRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleLibraryCacheUsageTable OUT_objRule)
        {
            bool FillLibraryCacheUsageRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillLibraryCacheUsageRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillLibraryCacheUsageRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    RuleType = 0;
                }

                // Example: "5\tabc" has an unreadable type that becomes 0, so critical 5 is stored
                // and true is returned.
                if (RuleType != 0)
                    return FillLibraryCacheUsageRuleInfo;

                try {
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                FillLibraryCacheUsageRuleInfo = true;
            }
            catch (Exception ex) {
                // Logs under this method's own name, so entries from the seventeen fillers can be
                // told apart.
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillLibraryCacheUsageRuleInfo;
        }

        /// <summary>
        /// Fills a dictionary-cache-usage rule, accepting type 0.
        /// </summary>
        public static bool FillDictionaryCacheUsageRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleDictionaryCacheUsageTable OUT_objRule)
        {
            bool FillDictionaryCacheUsageRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillDictionaryCacheUsageRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillDictionaryCacheUsageRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    RuleType = 0;
                }

                if (RuleType != 0)
                    return FillDictionaryCacheUsageRuleInfo;

                try {
                    // A value of "2147483648" overflows int, so critical falls back to 0.
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                // No field beyond index 8 is read, so any extra trailing fields are ignored.
                FillDictionaryCacheUsageRuleInfo = true;
            }
            catch (Exception ex) {
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillDictionaryCacheUsageRuleInfo;
        }

        /// <summary>
        /// Fills a long-session-usage rule, accepting type 4.
        /// </summary>
        public static bool FillLongSessionUsageRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleLongSessionUsageTable OUT_objRule)
        {
            bool FillLongSessionUsageRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillLongSessionUsageRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillLongSessionUsageRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    RuleType = 4;
                }

                // Example: a stored type of 4 continues, while 0 or 1 returns false with
                // OUT_objRule untouched.
                if (RuleType != 4)
                    return FillLongSessionUsageRuleInfo;

                try {
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    // Example: field 6 of "1" sets the flag, while "yes" fails the parse and gives
                    // false.
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                FillLongSessionUsageRuleInfo = true;
            }
            catch (Exception ex) {
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return FillLongSessionUsageRuleInfo;
        }

        /// <summary>
        /// Fills a session-count rule, accepting type 4, and follows the same steps as the other
        /// type-4 fillers.
        /// </summary>
        public static bool FillSessionCountRuleInfo(RSCache IN_RS, ref WellaFen.Models.OmegaSDKRuleSessionCountTable OUT_objRule)
        {
            bool FillSessionCountRuleInfo = false;
            try {
                int RuleType = 0;

                string strDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(strDefinition))
                    return FillSessionCountRuleInfo;

                List<string> RuleDefinition = strDefinition.Split(Convert.ToChar(9)).ToList();
                if (RuleDefinition.Count <= 0)
                    return FillSessionCountRuleInfo;

                try {
                    RuleType = int.Parse(RuleDefinition[1]);
                } catch {
                    // A missing or non-numeric type becomes 4, so the check below accepts it.
                    RuleType = 4;
                }

                if (RuleType != 4)
                    return FillSessionCountRuleInfo;

                try {
                    OUT_objRule.critical = int.Parse(RuleDefinition[0]);
                }
                catch {
                    OUT_objRule.critical = 0;
                }

                try {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = int.Parse(RuleDefinition[8]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenAnyErrorOccured = false;
                }

                try {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = int.Parse(RuleDefinition[6]) == 1;
                }
                catch {
                    OUT_objRule.BreakRuleWhenOracleNotAvailable = false;
                }

                // Success only shows that the type matched. Defaults may stand in for any of the
                // three fields.
                FillSessionCountRuleInfo = true;
            }
            catch (Exception ex) {
                OmegaWebApi.log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                OmegaWebApi.log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            // Returns false for an empty definition, for a non-4 type or after a logged exception,
            // and true otherwise.
            return FillSessionCountRuleInfo;
        }
    }
}
