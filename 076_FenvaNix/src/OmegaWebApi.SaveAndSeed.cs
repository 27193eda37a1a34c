/*
 * Stores and maintains monitoring rules in the VALNEVO_OMEGA_WEBDEFENDER_RULE table. Save works
 * out the concrete rule type and hands the rule to a saver for that type. The group and tag
 * methods change folder paths and tags with parameterized SQL run straight on the database.
 * SeedOneTable loads sample rules from a JSON file or an embedded resource and either replaces all
 * rows of one rule type or merges them in entry by entry. The import, export and ZIP methods wrap
 * the shared one-table JSON transfer and report its final row info to the optional host. The Fill
 * methods read rule settings from tab-separated definition strings.
 */
using DrareVel;
using RalriTor;
using TellaVo;
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Reflection;
using RaldaDor;
using ObmeTo;
using SyvaVia;
using ObmeTo.Models;
using FenvoTor;

namespace FenvaNix
{
    public partial class OmegaWebApi : MyMarshalByRefObject,OmegaWebApiInterface
    {
        /// <summary>
        /// Picks the saver from the rule's runtime type, taking the first `is` test that matches,
        /// and returns that saver's Guid. A null rule fails every `is` test, so it ends in the same
        /// "Not implemented" exception as an unsupported type.
        /// </summary>
        public Guid Save(OmegaRuleBase rule, bool insert, OmegaDbAuditUser auditUser)
        {
            if (rule is OmegaBaselineRuleService)
                return SaveServiceRule(rule as OmegaBaselineRuleService, insert, auditUser);
            
            if (rule is OmegaBaselineRulePerf)
                return SavePerfRule(rule as OmegaBaselineRulePerf, insert, auditUser);

            if (rule is OmegaSDKRuleWebsiteAvailability)
                return SaveWebsiteAvailabilityRule(rule as OmegaSDKRuleWebsiteAvailability, insert, auditUser);

            if (rule is OmegaSDKRuleWebsiteResponseTime)
                return SaveWebsiteResponseTimeRule(rule as OmegaSDKRuleWebsiteResponseTime, insert, auditUser);

            if (rule is OmegaSDKRuleWebsiteReliability)
                return SaveWebsiteReliabilityRule(rule as OmegaSDKRuleWebsiteReliability, insert, auditUser);

            if (rule is OmegaSDKRuleEmailPerformance)
                return SaveEmailPerformanceRule(rule as OmegaSDKRuleEmailPerformance, insert, auditUser);

            if (rule is OmegaSDKRuleFTPSite)
                return SaveFTPSiteRule(rule as OmegaSDKRuleFTPSite, insert, auditUser);

            if (rule is OmegaSDKRuleWebSession)
                return SaveWebSessionRule(rule as OmegaSDKRuleWebSession, insert, auditUser);

            if (rule is OmegaSDKRuleIISWebsiteAvailability)
                return SaveIISWebsiteAvailabilityRule(rule as OmegaSDKRuleIISWebsiteAvailability, insert, auditUser);

            if (rule is OmegaSDKRuleIISWebsiteResponseTime)
                return SaveIISWebsiteResponseTimeRule(rule as OmegaSDKRuleIISWebsiteResponseTime, insert, auditUser);

            if (rule is OmegaSDKRuleIISWebsiteErrorCodeCheck)
                return SaveIISWebsiteErrorCodeCheckRule(rule as OmegaSDKRuleIISWebsiteErrorCodeCheck, insert, auditUser);

            if (rule is OmegaSDKRuleIISApplicationPoolAvailability)
                return SaveIISApplicationPoolAvailabilityRule(rule as OmegaSDKRuleIISApplicationPoolAvailability, insert, auditUser);

            if (rule is OmegaSDKRuleIISWorkerProcessCPUUsage)
                return SaveIISWorkerProcessCPUUsageRule(rule as OmegaSDKRuleIISWorkerProcessCPUUsage, insert, auditUser);

            if (rule is OmegaSDKRuleIISWorkerProcessCount)
                return SaveIISWorkerProcessCountRule(rule as OmegaSDKRuleIISWorkerProcessCount, insert, auditUser);

            if (rule is OmegaSDKRuleIISWorkerProcessStatus)
                return SaveIISWorkerProcessStatusRule(rule as OmegaSDKRuleIISWorkerProcessStatus, insert, auditUser);

            if (rule is OmegaSDKRuleServerUptime)
                return SaveServerUptimeRule(rule as OmegaSDKRuleServerUptime, insert, auditUser);

            if (rule is OmegaSDKRuleIdleWorkers)
                return SaveIdleWorkersRule(rule as OmegaSDKRuleIdleWorkers, insert, auditUser);

            if (rule is OmegaSDKRuleBusyWorkers)
                return SaveBusyWorkersRule(rule as OmegaSDKRuleBusyWorkers, insert, auditUser);

            if (rule is OmegaSDKRuleTotalAccess)
                return SaveTotalAccessRule(rule as OmegaSDKRuleTotalAccess, insert, auditUser);

            if (rule is OmegaSDKRuleRequestPerSecond)
                return SaveRequestPerSecondRule(rule as OmegaSDKRuleRequestPerSecond, insert, auditUser);

            if (rule is OmegaSDKRuleBytesPerSecond)
                return SaveBytesPerSecondRule(rule as OmegaSDKRuleBytesPerSecond, insert, auditUser);

            // Reached only when no branch above matched, for example a rule type that has no saver
            // here.
            throw new MyUserException("Not implemented");
        }

        /// <summary>
        /// Loads the rule by name, changes its folder, restamps its record header and checksum,
        /// saves, and returns the rule's uuid. An unknown name throws MyUserException before
        /// anything changes.
        /// </summary>
        public Guid MoveGroup(string name, string group, OmegaDbAuditUser auditUser)
        {
            using (var DbContext = PelvatraOmegaWebDefender_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                var rule = DbContext.GetRuleByName(name);

                if (rule == null)
                    throw new MyUserException("Could not find Rule definition ({0})", name);

                // A non-null group that counts as an empty folder path is stored as null, so it
                // lands in the root. Any other value, null included, is stored unchanged.
                if (group != null && group.IsEmptyFolderPath())
                    rule.folderPath = null;
                else
                    rule.folderPath = @group;

                // The checksum is recomputed after the header is restamped and the folder is
                // changed, so it reflects both.
                rule.record_header.Initialize(false, GetDbAuditUser(auditUser), false);
                rule.record_header.md5_checksum = rule.calculateCheckSum();

                DbContext.SaveChanges();
                return rule.uuid;
            }
        }

        /// <summary>
        /// Update GROUP for the specified bundle(s): 
        ///    if (prefix matched)
        ///        if old_group was ROOT (empty), 
        ///            set rule.GROUP = new_group
        ///        else 
        ///            if new_group was empty,
        ///                set GROUP = empty for all match(es) 
        ///            else
        ///                replace matching old_group(prefix) with new_group
        /// </summary>
        public void RenameGroup(string old_group, string new_group, string prefix, OmegaDbAuditUser auditUser)
        {
            // Parameters bind by position: @p0 = new_group, @p1 = old_group, @p2 = old_group +
            // "\%" (its subfolders), @p3 = prefix + "%" (rule names that start with prefix).
            using (var dbContext = PelvatraOmegaWebDefender_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                string sql;
                // Root case: rows whose folder is null, '' or '_Default' and whose name matches
                // the prefix all get new_group as their folder.
                if ((old_group == null || old_group.IsEmptyFolderPath()))
                    sql = string.Format(@"UPDATE {0} SET FOLDER_PATH=@p0 WHERE (FOLDER_PATH IS NULL OR FOLDER_PATH = '' OR FOLDER_PATH = '_Default') AND NAME LIKE @p3", 
                        "VALNEVO_OMEGA_WEBDEFENDER_RULE");
                else
                {
                    // Clearing case: the old folder and all its subfolders go back to null for
                    // rules whose name matches the prefix.
                    if (string.IsNullOrEmpty(new_group))
                        sql = string.Format(@"UPDATE {0} SET FOLDER_PATH = null WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3",
                            "VALNEVO_OMEGA_WEBDEFENDER_RULE");
                    else
                        sql = string.Format(@"UPDATE {0} SET FOLDER_PATH=STUFF(FOLDER_PATH, 1, LEN(@p1), @p0) WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3",
                            "VALNEVO_OMEGA_WEBDEFENDER_RULE");
                }
                // In the STUFF case the first LEN(old_group) characters are replaced. For old
                // "A\B", new "X" and prefix "web", a rule "web1" in "A\B\C" moves to "X\C" and one
                // in "A\B" moves to "X".
                dbContext.Database.ExecuteSqlCommand(sql, new_group, old_group, old_group + @"\%", prefix + "%");
            }
        }

        /// <summary>
        /// A loose file at &lt;exe folder&gt;\section\json is used first. If there is none, the
        /// embedded resource "{section}WebAPI.JSON.{json}" is read. If that resource is missing
        /// too, GetManifestResourceStream returns null and the StreamReader constructor throws.
        /// </summary>
        private static System.IO.StreamReader GetJsonStreamReader(string section, string json)
        {
            var thisExe = System.Reflection.Assembly.GetExecutingAssembly();
            var file = System.IO.Path.GetDirectoryName(thisExe.Location) + string.Format("\\{0}\\{1}", section, json);
            return System.IO.File.Exists(file)
                    ? new System.IO.StreamReader(file)
                    : new System.IO.StreamReader(thisExe.GetManifestResourceStream(string.Format("{0}WebAPI.{1}.{2}", section, "JSON", json)));
        }

        /// <summary>
        /// Seeds sample rules of type T from "&lt;name lowercased&gt;.json". With bRefresh, every
        /// existing row of type T is replaced in one transaction. Without it, each entry is
        /// inserted or flagged one at a time. Any exception that escapes is reported to the host
        /// only as a read failure.
        /// </summary>
        private void SeedOneTable<T>(string name, bool bRefresh) where T : OmegaSDKRuleTable
        {
            try
            {
                string json;
                using (var reader = GetJsonStreamReader("PelvatraOmegaWebDefender", name.ToLower() + ".json"))
                    json = reader.ReadToEnd();
                // The whole JSON text must be an array of T. A parse error ends up in the outer
                // catch, and nothing is written.
                var objList = JsonConvert.DeserializeObject<List<T>>(json);

                // Every header is initialized before any database work, with no audit user, so
                // both the refresh path and the merge path save already-stamped records.
                objList.ForEach(m =>
                {
                    m.record_header.Initialize(true, null, true);
                });

                if (bRefresh)
                {
                    using (var DbContext = PelvatraOmegaWebDefender_COPIA.GetDbContext())
                    using (var transaction = DbContext.Database.BeginTransaction())
                    {
                        // The delete is saved on its own before the inserts, so sample rows can
                        // reuse the same keys or names as the rows they replace.
                        var tobeRemoved = DbContext.omegasdkrules.OfType<T>().ToList();
                        DbContext.omegasdkrules.RemoveRange(tobeRemoved);
                        DbContext.SaveChanges();

                        DbContext.omegasdkrules.AddRange(objList);
                        DbContext.SaveChanges();
                        // The commit comes only after both saves. If either save throws, the
                        // transaction is disposed without a commit and the old rows stay.
                        transaction.Commit();

                        if (_host != null)
                            _host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample {0} Rules (record count: {1})", name, objList.Count()));
                    }
                    return;
                }

                // Each entry gets its own context. One failed insert then leaves no pending Add to
                // break the saves for later entries.
                foreach (var entry in objList)
                {
                    using (var DbContext = PelvatraOmegaWebDefender_COPIA.GetDbContext())
                    {
                        var i = DbContext.omegasdkrules;

                        // A row counts as already present if either its uuid or its name matches.
                        // Its other fields are never overwritten from the sample.
                        var dbVal = i.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault(); // is present?
                        if (dbVal == null)
                        {
                            DbContext.omegasdkrules.Add(entry);
                            var ir = 0;
                            // SaveChanges returns the number of rows written. If it throws, ir
                            // stays 0, and the failure is written to the log and also reported to
                            // the host below.
                            try { ir = DbContext.SaveChanges(); }
                            catch (Exception ex)
                            {
                                log.ErrorFormat("Failed to add sample Rule {0}: {1}", entry.name, ex.ExceptionToString());
                            }
                            if (ir > 0)
                            {
                                if (_host != null)
                                    _host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Added sample Rule: {0}", entry.name));
                            }
                            else
                            {
                                if (_host != null)
                                    _host.DoLogWebApiMessage(OmegaErrLevel.ERROR, string.Format("Failed to add sample Rule: {0}", entry.name));
                            }
                        }
                        else
                        {
                            // An existing rule that is not yet marked bundled is only flagged. One
                            // already flagged is left alone and logged as skipped.
                            if (!dbVal.bundled)
                            {
                                dbVal.bundled = true;
                                DbContext.SaveChanges();
                                if (_host != null)
                                    _host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Flagged sample Rule: {0}", entry.name));
                            }
                            else
                            {
                                if (_host != null)
                                    _host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("SKIPPED sample Rule: {0}", entry.name));
                            }
                        }
                    }
                }
            }
            catch
            {
                // Reached for any failure that escapes the steps above, including a missing
                // resource, bad JSON or a refresh that fails.
                if (_host != null)
                    _host.DoLogWebApiMessage(OmegaErrLevel.ERROR, string.Format("Failed to read sample Rules: {0}", name));
            }
        }

        /// <summary>
        /// Runs the shared one-table import for rule data and returns its result. The row info held
        /// in the dictionary after the import is passed on to the host.
        /// </summary>
        public bool ImportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC,
                                    string folder, bool bForced, OmegaRestoreOption option, Guid taskUuid, bool bNoClear, bool bSimulate)
        {
            var _xferInfo = new Dictionary<string, OmegaXferDataInfo>();
            // Seeded only for a positive rowCount, under the upper-cased meta_key. With rowCount 0
            // the dictionary starts empty, and the import may or may not add the entry.
            if (rowCount > 0) _xferInfo[meta_key.ToUpper()] = new OmegaXferDataInfo() { SqlTableName = SqlTableName, rowCount = rowCount, lastModifyUTC = lastModifyUTC };


            // When there is no host, the logger, the subtype and the names to restore are all
            // passed as null.
            var result = OmegaXferDataJson.ImportOneSqlTable<OmegaRuleXferDataJson>(folder, bForced, option, _host != null ? _host.DoXferLogger : (OmegaXferLogger)null, taskUuid, bNoClear, bSimulate, _host != null ? _host.subtype : null, _host != null ? _host.names_to_restore : null, _xferInfo, meta_key);

            try
            {
                // If the entry is still missing after the import, the KeyNotFoundException is
                // swallowed and the host gets no row info. The import result is still returned.
                var finalInfo = _xferInfo[meta_key.ToUpper()];
                if (_host != null)
                    _host.DoSetXferDataInfo(finalInfo.SqlTableName, finalInfo.rowCount, finalInfo.lastModifyUTC);
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Mirrors ImportControlInfo for export. The shared exporter can update the row info in the
        /// dictionary, and whatever entry remains is forwarded to the host.
        /// </summary>
        public bool ExportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC,
                                    string workFolder, bool bForced, string subtype, string folderPath)
        {
            var _xferInfo = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0) _xferInfo[meta_key.ToUpper()] = new OmegaXferDataInfo() { SqlTableName = SqlTableName, rowCount = rowCount, lastModifyUTC = lastModifyUTC };

            // The un-upper-cased meta_key is passed, while the dictionary entry was stored under
            // the upper-cased key.
            var result = OmegaXferDataJson.ExportOneSqlTable<OmegaRuleXferDataJson>(workFolder, bForced, _xferInfo, meta_key, subtype, folderPath);

            try
            {
                var finalInfo = _xferInfo[meta_key.ToUpper()];
                if (_host != null)
                    _host.DoSetXferDataInfo(finalInfo.SqlTableName, finalInfo.rowCount, finalInfo.lastModifyUTC);
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Builds the same optional one-entry transfer dictionary and returns what the shared
        /// reader finds in the ZIP in workFolder. Nothing is reported to the host.
        /// </summary>
        public ImportSelection ReadImportZIP(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string workFolder, string subtype)
        {
            var _xferInfo = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0) _xferInfo[meta_key.ToUpper()] = new OmegaXferDataInfo() { SqlTableName = SqlTableName, rowCount = rowCount, lastModifyUTC = lastModifyUTC };

            return OmegaXferDataJson.ReadImportZIP<OmegaRuleXferDataJson>(workFolder, subtype, _xferInfo, meta_key.ToUpper());
        }

        /// <summary>
        /// Renames a tag value in all three tag columns, or clears it from them when new_name is
        /// null or empty. For old "prod" and new "production", every tag_1, tag_2 or tag_3 equal to
        /// "prod" becomes "production".
        /// </summary>
        public void UpdateTag(string old_name, string new_name)
        {
            using (var DbContext = PelvatraOmegaWebDefender_COPIA.GetDbContext())
            {
                string sql;
                // Each column is changed by its own statement, so a column that does not hold
                // old_name is left as it is.
                if (string.IsNullOrEmpty(new_name))
                {
                    sql = string.Format(@"update {0} set tag_1 = null where tag_1 = @p0", "VALNEVO_OMEGA_WEBDEFENDER_RULE");
                    DbContext.Database.ExecuteSqlCommand(sql, old_name);
                }
                else
                {
                    sql = string.Format(@"update {0} set tag_1 = @p0 where tag_1 = @p1", "VALNEVO_OMEGA_WEBDEFENDER_RULE");
                    DbContext.Database.ExecuteSqlCommand(sql, new_name, old_name);
                }

                // tag_2 gets the same rename-or-clear as tag_1.
                if (string.IsNullOrEmpty(new_name))
                {
                    sql = string.Format(@"update {0} set tag_2 = null where tag_2 = @p0", "VALNEVO_OMEGA_WEBDEFENDER_RULE");
                    DbContext.Database.ExecuteSqlCommand(sql, old_name);
                }
                else
                {
                    sql = string.Format(@"update {0} set tag_2 = @p0 where tag_2 = @p1", "VALNEVO_OMEGA_WEBDEFENDER_RULE");
                    DbContext.Database.ExecuteSqlCommand(sql, new_name, old_name);
                }

                // tag_3 gets the same treatment, the last of the three columns.
                if (string.IsNullOrEmpty(new_name))
                {
                    sql = string.Format(@"update {0} set tag_3 = null where tag_3 = @p0", "VALNEVO_OMEGA_WEBDEFENDER_RULE");
                    DbContext.Database.ExecuteSqlCommand(sql, old_name);
                }
                else
                {
                    sql = string.Format(@"update {0} set tag_3 = @p0 where tag_3 = @p1", "VALNEVO_OMEGA_WEBDEFENDER_RULE");
                    DbContext.Database.ExecuteSqlCommand(sql, new_name, old_name);
                }
            }
        }

        /// <summary>
        /// Fills the website name and two flags from the tab-separated RULE_DEF_1. It returns false
        /// only when that value is null or empty, or when reading it throws; otherwise it returns
        /// true, even if some fields fell back to defaults.
        /// </summary>
        public static bool FillIISWebsiteAvailabilityRuleInfo(RSCache IN_RS, OmegaSDKRuleIISWebsiteAvailabilityTable OUT_objRule)
        {
            var result = false;
            try
            {
                // A missing or empty definition leaves OUT_objRule untouched.
                var RuleDef = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(RuleDef))
                    return result;

                // Fields go by fixed position: 0 is the website name, 2 is the break flag and 3 is
                // the exclude flag. Field 1 is not read.
                var m = RuleDef.Split('\t');
                if (m.Length == 0)
                    return result;

                try
                {
                    // Each field has its own try, so a short string such as "site1" still sets the
                    // name and falls back to false for the flags.
                    OUT_objRule.WebsiteName = m[0];
                }
                catch
                {
                    OUT_objRule.WebsiteName = string.Empty;
                }

                try
                {
                    // Only the integer 1 means true. For "site1\tx\t1\t0" the result is Break =
                    // true and Exclude = false, and text that is not a number also gives false.
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = (Int32.Parse(m[2]) == 1);
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }

                try
                {
                    OUT_objRule.ExcludeWebsite = (Int32.Parse(m[3]) == 1);
                }
                catch
                {
                    OUT_objRule.ExcludeWebsite = false;
                }

                // Reached once every field is assigned, whether it was parsed or defaulted.
                result = true;
            }
            catch (Exception ex)
            {
                // The outer catch logs at fatal level and leaves result false.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Same pattern as the availability parser, but a wider layout is expected: 0 is critical,
        /// 5 the website name, 7 the break flag and 8 the exclude flag. Fields 1 to 4 and 6 are not
        /// read.
        /// </summary>
        public static bool FillIISWebsiteResponseTimeRuleInfo(RSCache IN_RS, OmegaSDKRuleIISWebsiteResponseTimeTable OUT_objRule)
        {
            var result = false;
            try
            {
                var RuleDef = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(RuleDef))
                    return result;

                var m = RuleDef.Split('\t');
                if (m.Length == 0)
                    return result;

                // A missing or non-numeric first field gives a critical value of 0.
                try
                {
                    OUT_objRule.critical = Int32.Parse(m[0]); ;
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                try
                {
                    // The name only exists when there are at least six fields. With fewer, it
                    // falls back to an empty string.
                    OUT_objRule.WebsiteName = m[5];
                }
                catch
                {
                    OUT_objRule.WebsiteName = string.Empty;
                }

                try
                {
                    // A flag is true only when its field parses to exactly 1.
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = (Int32.Parse(m[7]) == 1);
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }

                try
                {
                    OUT_objRule.ExcludeWebsite = (Int32.Parse(m[8]) == 1);
                }
                catch
                {
                    OUT_objRule.ExcludeWebsite = false;
                }

                // True even when every field fell back to its default.
                result = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Reads from RULE_DEF_1: 0 is the website name, 1 the error code, 3 the break flag and 4
        /// the exclude flag. Field 2 is not read. Each field falls back on its own.
        /// </summary>
        public static bool FillIISWebsiteErrorCodeCheckRuleInfo(RSCache IN_RS, OmegaSDKRuleIISWebsiteErrorCodeCheckTable OUT_objRule)
        {
            var result = false;
            try
            {
                var RuleDef = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(RuleDef))
                    return result;

                var m = RuleDef.Split('\t');
                if (m.Length == 0)
                    return result;

                try
                {
                    OUT_objRule.WebsiteName = m[0];
                }
                catch
                {
                    OUT_objRule.WebsiteName = string.Empty;
                }

                try
                {
                    // A missing or non-numeric code becomes 0.
                    OUT_objRule.ErrorCode = Int32.Parse(m[1]);
                }
                catch
                {
                    OUT_objRule.ErrorCode = 0;
                }

                try
                {
                    // Break and exclude are true only when the field parses to exactly 1.
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = (Int32.Parse(m[3]) == 1);
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }

                try
                {
                    OUT_objRule.ExcludeWebsite = (Int32.Parse(m[4]) == 1);
                }
                catch
                {
                    OUT_objRule.ExcludeWebsite = false;
                }

                result = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Same layout as the website availability parser, but for an application pool: 0 is the
        /// pool name, 2 the break flag and 3 the exclude-pool flag. Field 1 is not read.
        /// </summary>
        public static bool FillIISApplicationPoolAvailabilityRuleInfo(RSCache IN_RS, OmegaSDKRuleIISApplicationPoolAvailabilityTable OUT_objRule)
        {
            var result = false;
            try
            {
                var RuleDef = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(RuleDef))
                    return result;

                var m = RuleDef.Split('\t');
                if (m.Length == 0)
                    return result;

                try
                {
                    // With a single field, such as "pool1", the name is set and both flags fall
                    // back to false.
                    OUT_objRule.AppPoolName = m[0];
                }
                catch
                {
                    OUT_objRule.AppPoolName = string.Empty;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = (Int32.Parse(m[2]) == 1);
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }

                try
                {
                    // The exclude flag is true only when field 3 parses to exactly 1.
                    OUT_objRule.ExcludeAppPool = (Int32.Parse(m[3]) == 1);
                }
                catch
                {
                    OUT_objRule.ExcludeAppPool = false;
                }

                result = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return result;
        }

        /// <summary>
        /// Same positions as the response-time parser, but filling an application pool: 0 is
        /// critical, 5 the pool name, 7 the break flag and 8 the exclude-pool flag.
        /// </summary>
        public static bool FillIISWorkerProcessCPUUsageRuleInfo(RSCache IN_RS, OmegaSDKRuleIISWorkerProcessCPUUsageTable OUT_objRule)
        {
            var result = false;
            try
            {
                var RuleDef = IN_RS.GetStringValue("RULE_DEF_1");
                if (string.IsNullOrEmpty(RuleDef))
                    return result;

                var m = RuleDef.Split('\t');
                if (m.Length == 0)
                    return result;

                try
                {
                    // A non-numeric or missing first field gives a critical value of 0.
                    OUT_objRule.critical = Int32.Parse(m[0]);
                }
                catch
                {
                    OUT_objRule.critical = 0;
                }

                try
                {
                    // The pool name needs at least six fields; otherwise it is an empty string.
                    OUT_objRule.AppPoolName = m[5];
                }
                catch
                {
                    OUT_objRule.AppPoolName = string.Empty;
                }

                try
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = (Int32.Parse(m[7]) == 1);
                }
                catch
                {
                    OUT_objRule.BreakRuleWhenAnyErroroccurred = false;
                }

                try
                {
                    // The exclude flag is true only when field 8 parses to exactly 1, and it is
                    // false otherwise.
                    OUT_objRule.ExcludeAppPool = (Int32.Parse(m[8]) == 1);
                }
                catch
                {
                    OUT_objRule.ExcludeAppPool = false;
                }

                result = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return result;
        }
    }
}
