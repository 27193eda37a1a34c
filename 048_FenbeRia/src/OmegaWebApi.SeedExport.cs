/*
 * Loads bundled sample rules from JSON into the rule table, exports every rule kind to JSON files,
 * and wraps the generic single-table import and export with transfer metadata. SeedDatabase calls
 * SeedOneTable once per rule kind. Each call reads "<kind>.json" through GetJsonStreamReader, then
 * either replaces every row of that kind inside a transaction or merges the rows one at a time.
 * ExportRules writes one file per kind, using the same lowercase file names that seeding reads.
 * ImportControlInfo and ExportControlInfo fill a dictionary with the caller's row information,
 * delegate to OmegaXferDataJson, and then report the resulting entry to the host.
 */
using System;
using System.Transactions;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Data.Entity.SqlServer;
using DrareVel;
using PriveRa;
using PriveRa.Models;
using TellaVo;
using WelriNia;
using IxsaTo;
using RalriTor;
using BrireVia;
using GarroLia;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using log4net;

namespace FenbeRia
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Seeds one rule kind from its JSON file. Any exception, including a missing file, bad
        /// JSON or a database error, is caught at the end and only logged, so one failing kind
        /// never stops the others. In merge mode, rows saved before the failure stay saved.
        /// </summary>
        private void SeedOneTable<T>(string name, bool bRefresh) where T : OmegaSDKRuleTable
        {
            try
            {
                List<T> li;
                // The file name is lowercased, so "MailboxInactive" reads "mailboxinactive.json".
                // After parsing, each row whose dependency is the literal text "{}" has it
                // replaced with the text "null" before anything is stored.
                using (var sr = GetJsonStreamReader("PelvatraOmegaforMicrosoft365", string.Format("{0}.json", name.ToLower())))
                    li = JsonConvert.DeserializeObject<List<T>>(sr.ReadToEnd());
                (from row in li
                 where row.dependency =="{}"
                 select row)
                 .ToList<T>()
                 .ForEach(row =>
                     row.dependency = "null");

                // Refresh mode deletes every stored row of type T and adds the whole list. The
                // removal is saved before the additions, and both saves commit together. If
                // anything throws before Commit, the transaction is disposed without committing,
                // and the outer catch logs the failure.
                if (bRefresh)
                {
                    using (var d = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(null))
                    using (var transaction = d.Database.BeginTransaction())
                    {
                        var tobe_removed = d.omegasdkrules.OfType<T>().ToList<T>();
                        d.omegasdkrules.RemoveRange(tobe_removed);
                        d.SaveChanges();
                        //
                        d.omegasdkrules.AddRange(li);
                        d.SaveChanges();
                        transaction.Commit();
                        _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL,
                            string.Format("Successfully inserted sample {0} Rules (record count: {1})", name, li.Count()));
                    }
                }
                else
                {
                    // Merge mode uses a fresh context for each entry and matches an existing row
                    // by uuid or by name. There are three outcomes: absent rows are added, present
                    // rows not flagged as bundled get the flag, and present flagged rows are
                    // skipped.
                    foreach (var entry in li)
                    {
                        using (var d = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(null))
                        {
                            var row = d.omegasdkrules.Where(m =>
                                 m.uuid == entry.uuid || m.name == entry.name
                            ).FirstOrDefault();
                            if (row == null)
                            {
                                d.omegasdkrules.Add(entry);
                                // A failed save is swallowed and leaves the count at zero. That
                                // produces the error log for this entry, and the loop then moves
                                // on to the next entry.
                                int rowsAffected = 0;
                                try
                                {
                                    rowsAffected = d.SaveChanges();
                                }
                                catch { }
                                if ( rowsAffected > 0)
                                {
                                    _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, 
                                        string.Format("Added sample Rule: {0}", entry.name));
                                }
                                else
                                {
                                    _host?.DoLogWebApiMessage(OmegaErrLevel.ERROR, string.Format("Failed to add sample Rule: {0}", entry.name));
                                }
                                continue;
                            }
                            else if (row.bundled == false)
                            {
                                // Only the bundled flag changes. The stored row keeps its own
                                // field values, and the JSON entry's values are not applied.
                                row.bundled = true;
                                d.SaveChanges();
                                _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL,
                                      string.Format("Flagged sample Rule: {0}", entry.name));
                            }
                            else
                            {
                                _host?.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL,
                                    string.Format("SKIPPED sample Rule: {0}", entry.name));
                            }
                            continue;
                        }
                    }
                }
            }
            catch
            {
                // This message is logged for any failure in the method, not only for failures
                // while reading the file.
                _host?.DoLogWebApiMessage(OmegaErrLevel.ERROR, string.Format("Failed to read sample Rules: {0}", name));
            }
        }
        /// <summary>
        /// bFresh chooses between replace and merge for all fourteen kinds. The kinds are seeded in
        /// a fixed order, and each is independent because SeedOneTable catches its own failures.
        /// </summary>
        public void SeedDatabase(bool bFresh)
        {
            SeedOneTable<OmegaSDKRuleTeamStorUsageTable>("TeamStorUsage", bFresh);
            SeedOneTable<OmegaSDKRuleOneDriveUsageTable>("OneDriveUsage", bFresh);
            SeedOneTable<OmegaSDKRuleSPUrlSizeTable>("SPUrlSize", bFresh);
            SeedOneTable<OmegaSDKRuleSPSiteChangeTable>("SPSiteChange", bFresh);
            SeedOneTable<OmegaSDKRuleSPSiteSizeTable>("SPSiteSize", bFresh);
            SeedOneTable<OmegaSDKRuleSPSiteHealthTable>("SPSiteHealth", bFresh);
            SeedOneTable<OmegaSDKRuleMailRoundTripTable>("MailRoundTrip", bFresh);
            SeedOneTable<OmegaSDKRuleMailboxItemTable>("MailboxItem", bFresh);
            SeedOneTable<OmegaSDKRuleMailboxSizeTable>("MailboxSize", bFresh);
            SeedOneTable<OmegaSDKRuleMailboxInactiveTable>("MailboxInactive", bFresh);
            SeedOneTable<OmegaSDKRuleMessageCenterTable>("MessageCenter", bFresh);
            SeedOneTable<OmegaSDKRuleServiceHealthTable>("ServiceHealth", bFresh);
            SeedOneTable<OmegaSDKRuleExpiringLicenseTable>("ExpiringLicense", bFresh);
            SeedOneTable<OmegaSDKRuleServiceConnectivityTable>("ServiceConnectivity", bFresh);
        }
        /// <summary>
        /// Writes one JSON array per rule kind, sorted by name, into folder, and creates the folder
        /// if needed. ToLower applies only to the file-name literal, not to folder, so the result
        /// is, for example, folder\teamstorusage.json.
        /// </summary>
        public void ExportRules(string folder)
        {
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            using (var context = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(null))
            {
                // ReferenceLoopHandling.Ignore skips any property that would point back to an
                // object already being serialized, so serializing entity graphs does not fail on
                // self-reference.
                var teamstorusages = context.omegasdkrules.OfType<OmegaSDKRuleTeamStorUsageTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleTeamStorUsageTable>();
                File.WriteAllText(folder + @"\TeamStorUsage.json".ToLower(),
                    JToken.FromObject(teamstorusages, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                //
                var onedriveusages = context.omegasdkrules.OfType<OmegaSDKRuleOneDriveUsageTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleOneDriveUsageTable>();
                File.WriteAllText(folder + @"\OneDriveUsage.json".ToLower(),
                    JToken.FromObject(onedriveusages, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                //
                var spurlsizes = context.omegasdkrules.OfType<OmegaSDKRuleSPUrlSizeTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleSPUrlSizeTable>();
                File.WriteAllText(folder + @"\SPUrlSize.json".ToLower(),
                    JToken.FromObject(spurlsizes, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                //
                var spsitechanges = context.omegasdkrules.OfType<OmegaSDKRuleSPSiteChangeTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleSPSiteChangeTable>();
                File.WriteAllText(folder + @"\SPSiteChange.json".ToLower(),
                    JToken.FromObject(spsitechanges, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                //
                var spsizechanges = context.omegasdkrules.OfType<OmegaSDKRuleSPSiteSizeTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleSPSiteSizeTable>();
                File.WriteAllText(folder + @"\SPSiteSize.json".ToLower(),
                    JToken.FromObject(spsizechanges, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                //
                var spsitehealths = context.omegasdkrules.OfType<OmegaSDKRuleSPSiteHealthTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleSPSiteHealthTable>();
                File.WriteAllText(folder + @"\SPSiteHealth.json".ToLower(),
                    JToken.FromObject(spsitehealths, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                //
                var mailRoundTrips = context.omegasdkrules.OfType<OmegaSDKRuleMailRoundTripTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleMailRoundTripTable>();
                File.WriteAllText(folder + @"\MailRoundTrip.json".ToLower(),
                    JToken.FromObject(mailRoundTrips, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                //
                var mailboxitems = context.omegasdkrules.OfType<OmegaSDKRuleMailboxItemTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleMailboxItemTable>();
                File.WriteAllText(folder + @"\MailboxItem.json".ToLower(),
                    JToken.FromObject(mailboxitems, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                //
                var mailboxsizes = context.omegasdkrules.OfType<OmegaSDKRuleMailboxSizeTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleMailboxSizeTable>();
                File.WriteAllText(folder + @"\MailboxSize.json".ToLower(),
                    JToken.FromObject(mailboxsizes, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                //
                var mailboxinactives = context.omegasdkrules.OfType<OmegaSDKRuleMailboxInactiveTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleMailboxInactiveTable>();
                File.WriteAllText(folder + @"\MailboxInactive.json".ToLower(),
                    JToken.FromObject(mailboxinactives, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                //
                var messagecenters = context.omegasdkrules.OfType<OmegaSDKRuleMessageCenterTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleMessageCenterTable>();
                File.WriteAllText(folder + @"\MessageCenter.json".ToLower(),
                    JToken.FromObject(messagecenters, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                //
                var servicehealths = context.omegasdkrules.OfType<OmegaSDKRuleServiceHealthTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleServiceHealthTable>();
                File.WriteAllText(folder + @"\ServiceHealth.json".ToLower(),
                    JToken.FromObject(servicehealths, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                //
                var expiringlicenses = context.omegasdkrules.OfType<OmegaSDKRuleExpiringLicenseTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleExpiringLicenseTable>();
                File.WriteAllText(folder + @"\ExpiringLicense.json".ToLower(),
                    JToken.FromObject(expiringlicenses, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                //
                var serviceconnectivities = context.omegasdkrules.OfType<OmegaSDKRuleServiceConnectivityTable>()
                    .OrderBy(a => a.name).ToList<OmegaSDKRuleServiceConnectivityTable>();
                File.WriteAllText(folder + @"\ServiceConnectivity.json".ToLower(),
                    JToken.FromObject(serviceconnectivities, new JsonSerializer() { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
            }
        }
        //
        public bool ImportControlInfo(string meta_key, string SqlTableName, int rowCount, System.Nullable<DateTime> lastModifyUTC,
            string folder, bool bForced, OmegaRestoreOption option,
            Guid taskUuid, bool bNoClear, bool bSimulate)
        {
            // The dictionary is keyed by the upper-cased meta_key. An entry is seeded only when
            // rowCount > 0: for example, meta_key "rules" with 12 rows gives the key "RULES". With
            // rowCount 0 the dictionary starts empty.
            Dictionary<string, OmegaXferDataInfo> omegaXferInfo = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0)
            {
                omegaXferInfo[meta_key.ToUpper()] = new OmegaXferDataInfo()
                {
                    SqlTableName = SqlTableName,
                    rowCount = rowCount,
                    lastModifyUTC = lastModifyUTC
                };
            }
            // The logger forwards to the host's DoXferLogger. It is null when there is no host,
            // and so are the subtype and names_to_restore passed below.
            OmegaXferLogger logger = (_host == null) ? null :
                new OmegaXferLogger(_host.DoXferLogger);
            bool bRet = OmegaXferDataJson.ImportOneSqlTable<OmegaRuleXferDataJson>(folder, bForced, option,
                logger, taskUuid, bNoClear, bSimulate,
                _host?.subtype, _host?.names_to_restore,
                omegaXferInfo, meta_key);
            try
            {
                // The entry is read back after the import, because the dictionary was handed to
                // it, so the host receives whatever the import stored under that key. If no entry
                // exists, the lookup throws, the exception is swallowed, and the host is not
                // notified.
                var xferInfo = omegaXferInfo[meta_key.ToUpper()];
                _host?.DoSetXferDataInfo(xferInfo.SqlTableName, xferInfo.rowCount, xferInfo.lastModifyUTC);
            }
            catch { }
            // The import result is returned whether or not the host was updated.
            return bRet;
        }
        public bool ExportControlInfo(string meta_key, string SqlTableName, int rowCount, System.Nullable<DateTime> lastModifyUTC,
            string workFolder, bool bForced, string subtype, string folderPath)
        {
            // Same dictionary bookkeeping as ImportControlInfo. The export takes no logger, and it
            // gets subtype and folderPath from the caller instead of from the host.
            Dictionary<string, OmegaXferDataInfo> omegaXferInfo = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0)
            {
                omegaXferInfo[meta_key.ToUpper()] = new OmegaXferDataInfo()
                {
                    SqlTableName = SqlTableName,
                    rowCount = rowCount,
                    lastModifyUTC = lastModifyUTC
                };
            }
            bool bRet = OmegaXferDataJson.ExportOneSqlTable<OmegaRuleXferDataJson>(workFolder, bForced, omegaXferInfo, meta_key, subtype, folderPath);
            try
            {
                // A missing key after the export is swallowed, so reporting to the host never
                // changes the returned result.
                var xferInfo = omegaXferInfo[meta_key.ToUpper()];
                _host?.DoSetXferDataInfo(xferInfo.SqlTableName, xferInfo.rowCount, xferInfo.lastModifyUTC);
            }
            catch { }
            return bRet;
        }
    }
}
