/*
 * Converts rule settings held in an RSCache row into SQL query and SQL logon rule objects, and
 * resolves a rule's folder path from an XML product description embedded in the assembly. The two
 * fill methods split the tab-separated RULE_DEF_1 string and copy each zero-based position into a
 * property of the ref object. Each copy sits in its own try/catch, so a missing position or
 * unparsable number falls back to a fixed default, and the method returns true only when the whole
 * block finishes. GetATFolderName scans the embedded XML for the RULE node whose uuid matches and
 * joins its path and name.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Data.SqlClient;
using TellaVo;
using DrareVel;
using PelvatraOmegaforSQLServer_DATA.Models;
using System.Xml;
using RalriTor;

namespace MelteBex {
    public partial class OmegaWebApi: MyMarshalByRefObject, OmegaWebApiInterface {

        /// <summary>
        /// Returns false, leaving the object untouched, when RULE_DEF_1 is null or empty. If an
        /// exception reaches the outer catch it also returns false, and properties assigned before
        /// the exception keep their new values.
        /// </summary>
        public static bool FillSQLQueryRuleInfo(RSCache IN_RS, ref OmegaSDKRuleSQLQueryTable OUT_objRule) {
            bool bRetVal = false;
            try {
                string sParams = IN_RS.GetStringValue("RULE_DEF_1");
                if (!String.IsNullOrEmpty(sParams)) {
                    // Example: fields x, Sales, (empty), 1, 0 give SQLDatabaseName Sales, an empty
                    // instance replaced by "*" and ExecuteOption 1. Position 18 is missing, so
                    // ExecuteOption stays 1. From position 5 on nothing exists, so
                    // StatementToExecute is empty, SQLTimeout 30, CheckOption "Check All Rows",
                    // ComparisonColumn 0 and the flags false.
                    List<string> newParams = new List<string>(sParams.Split('\t'));
                    if (newParams.Count > 0) {
                        #region RULE_DEF_1 fields
                        try { OUT_objRule.SQLDatabaseName = newParams[1]; } catch { OUT_objRule.SQLDatabaseName = "master"; }
                        try {
                            if (String.IsNullOrEmpty(newParams[2]))
                                OUT_objRule.SQLServerInstanceName = "*";
                            else
                                OUT_objRule.SQLServerInstanceName = newParams[2];
                        }
                        catch { OUT_objRule.SQLServerInstanceName = "*"; }
                        // ExecuteOption is decided by positions 3, 4 and 18 in that order, and a
                        // later match overrides an earlier one: a 1 at position 3 gives 1, at
                        // position 4 gives 2, at position 18 gives 3. A number other than 1 leaves
                        // the current value unchanged, while a missing or unparsable position 3 or
                        // 4 sets it to 1.
                        try {
                            if (int.Parse(newParams[3]) == 1)
                                OUT_objRule.ExecuteOption = 1;
                        }
                        catch { OUT_objRule.ExecuteOption = 1; }
                        try {
                            if (int.Parse(newParams[4]) == 1)
                                OUT_objRule.ExecuteOption = 2;
                        }
                        catch { OUT_objRule.ExecuteOption = 1; }

                        // The handler is empty, so when position 18 is missing or unparsable the
                        // option chosen by positions 3 and 4 stands.
                        try {
                            if (int.Parse(newParams[18]) == 1)
                                OUT_objRule.ExecuteOption = 3;
                        }
                        catch { }

                        try { OUT_objRule.StatementToExecute = newParams[5]; } catch { OUT_objRule.StatementToExecute = String.Empty; }
                        try { OUT_objRule.SQLTimeout = int.Parse(newParams[6]); } catch { OUT_objRule.SQLTimeout = 30; }
                        try { OUT_objRule.CheckOption = newParams[7]; } catch { OUT_objRule.CheckOption = "Check All Rows"; }
                        try { OUT_objRule.ComparisonColumn = int.Parse(newParams[8]); } catch { OUT_objRule.ComparisonColumn = 0; }
                        try { OUT_objRule.BreakRuleWhenSQLServerNotAvailable = (int.Parse(newParams[9]) == 1) ? true : false; } catch { OUT_objRule.BreakRuleWhenSQLServerNotAvailable = false; }
                        try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (int.Parse(newParams[10]) == 1) ? true : false; } catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                        try { OUT_objRule.IncludeCompleteQueryResult = (int.Parse(newParams[11]) == 1) ? true : false; } catch { OUT_objRule.IncludeCompleteQueryResult = false; }
                        try { OUT_objRule.save_to_apu = (int.Parse(newParams[12]) == 1) ? true : false; } catch { OUT_objRule.save_to_apu = false; }
                        // save_to_apu is assigned just above, so PerfColumn is parsed from
                        // position 13 only when that flag is true and is null otherwise. For
                        // example, position 12 "1" with position 13 "4" gives 4, and position 12
                        // "0" gives null whatever position 13 holds.
                        try { OUT_objRule.PerfColumn = (OUT_objRule.save_to_apu == true) ? int.Parse(newParams[13]) : (int?)null; } catch { OUT_objRule.PerfColumn = null; }
                        try { OUT_objRule.Object = newParams[14]; } catch { OUT_objRule.Object = String.Empty; }
                        try { OUT_objRule.Counter = newParams[15]; } catch { OUT_objRule.Counter = String.Empty; }
                        try { OUT_objRule.Instance = newParams[16]; } catch { OUT_objRule.Instance = String.Empty; }
                        try { OUT_objRule.SaveFirstRow = (int.Parse(newParams[17]) == 1) ? true : false; } catch { OUT_objRule.SaveFirstRow = false; }
                        // Position 18 is consumed by ExecuteOption above, so the display flags are
                        // read from 19 and 20.
                        try { OUT_objRule.ShowQueryInResult = (int.Parse(newParams[19]) == 1) ? true : false; } catch { OUT_objRule.ShowQueryInResult = false; }
                        try { OUT_objRule.ShowResultInTabularFormat = (int.Parse(newParams[20]) == 1) ? true : false; } catch { OUT_objRule.ShowResultInTabularFormat = false; }
                        // Set to false unconditionally; nothing in the settings string feeds it.
                        OUT_objRule.ExcludeSpecificInstances = false;

                        /*Rule Condition*/
                        string sRuleCondition = IN_RS.GetStringValue("RULE_DEF_2");
                        // RULE_DEF_2 is taken as one whole string, not tab-split. A null or empty
                        // value is stored as String.Empty, so after success RuleCondition is never
                        // null.
                        try {
                            if (String.IsNullOrEmpty(sRuleCondition))
                                OUT_objRule.RuleCondition = String.Empty;
                            else
                                OUT_objRule.RuleCondition = sRuleCondition;
                        }
                        catch { OUT_objRule.RuleCondition = String.Empty; }

                        // Success is reported only after every property above has a value, either
                        // parsed or defaulted.
                        bRetVal = true;
                        #endregion
                    }
                }
            }
            catch (Exception ex) {
                // bRetVal is still false here; the method logs the message and stack trace and
                // does not rethrow.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return bRetVal;
        }
        /// <summary>
        /// Reads only the instance name from position 0 and the timeout from position 1 of
        /// RULE_DEF_1, and returns false when that string is null or empty. Position 0 is stored as
        /// is, so a string that starts with a tab gives an empty instance name. A missing or
        /// non-numeric timeout becomes 30.
        /// </summary>
        public static bool FillSQLLogonRuleInfo(RSCache IN_RS, ref OmegaSDKRuleSQLLogonTable OUT_objRule) {
            bool bRetVal = false;
            try {
                string sParams = IN_RS.GetStringValue("RULE_DEF_1");
                if (!String.IsNullOrEmpty(sParams)) {
                    List<string> newParams = new List<string>(sParams.Split('\t'));
                    if (newParams.Count > 0) {
                        #region RULE_DEF_1 fields
                        try { OUT_objRule.SQLServerInstanceName = newParams[0]; } catch { OUT_objRule.SQLServerInstanceName = "*"; }
                        try { OUT_objRule.SQLTimeout = int.Parse(newParams[1]); } catch { OUT_objRule.SQLTimeout = 30; }
                        OUT_objRule.ExcludeSpecificInstances = false;


                        bRetVal = true;
                        #endregion
                    }
                }
            }
            catch (Exception ex) {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return bRetVal;
        }

        public bool ImportWindowsEventRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> names) {
            return true;
    }
        /// <summary>
        /// XML File is must now have Product rules which are identifier with UUid and rule path.
        /// </summary>
        public static String GetATFolderName(Guid uuid_AT, ref Dictionary<Guid, String> dictCache) {
            // A uuid already present in dictCache returns its stored string at once, without
            // opening the embedded resource.
            if(dictCache.ContainsKey(uuid_AT)) {
               return(dictCache[uuid_AT]);
             }
                        
            var assembly = Assembly.GetExecutingAssembly();
            // The XML is read from a resource embedded in the executing assembly and is parsed
            // again on each call that misses the cache. The using blocks dispose the reader and
            // the stream on every exit, including the early returns inside the loop.
            using(var stream = assembly.GetManifestResourceStream("MelteBex.JSON.PRODUCT.PELVATRA_FOR_SQL_SERVER.XML"))
            using(var reader = new StreamReader(stream)) {
                var theRuleTags = new XmlDocument();
                theRuleTags.Load(reader);
                // The first RULE node whose uuid attribute parses to a Guid equal to uuid_AT wins,
                // and later duplicates are never reached. Nodes with an unparsable uuid are
                // skipped. The uuid and name attributes are read through the plain indexer, so a
                // visited node with no uuid, or a matching node with no name, makes .Value throw,
                // and that exception leaves the method.
                foreach(XmlNode ruleNode in theRuleTags.DocumentElement.SelectNodes("/PRODUCT/RULES/RULE")) {
                    Guid uuid;      
                    if(Guid.TryParse(ruleNode.Attributes["uuid"].Value, out uuid) && uuid_AT == uuid)   {
                        // path is optional because ?. yields null when the attribute is absent.
                        // With path Group\Sub and name Check the result is Group\Sub\Check; with
                        // an absent or empty path it is just Check.
                        String folder = ruleNode.Attributes["path"]?.Value;
                        String name = ruleNode.Attributes["name"].Value;
                        if(String.IsNullOrEmpty(folder)) {
                            return(name);
                        }
                        else {
                            var result = folder + "\\" + name;
                            return(result);
                        }
                    }
                        
                }
            } // if there is no entry for the rule, it will fall through
            // Reached when no node matches, so the caller receives null instead of an exception.
            return(null);
        }          
    }
}
