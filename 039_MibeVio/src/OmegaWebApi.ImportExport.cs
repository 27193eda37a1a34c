/*
 * Seeds bundled sample rules of one type from an embedded JSON resource, and wraps the shared JSON
 * transfer helper for importing, exporting or inspecting one SQL table. The import, export and
 * ZIP-inspection methods each build a dictionary with at most one entry, keyed by the upper-cased
 * meta key, and hand it to that helper. Import and export then read the entry back and report it
 * to `_host` when a host is attached. The file also renames or clears a tag value across the three
 * tag columns of the rule table. It also resolves a rule's folder path from an embedded XML
 * product description.
 */
using System;
using System.IO;
using DrareVel;
using RalriTor;
using GarroLia;
using TellaVo;
using RenvaRix;
using ObleNia;
using System.Xml;
using System.Reflection;
using CyraLix;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

using System.Data;

namespace MibeVio
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Loads the sample rules for one rule type `T` and stores them, either replacing every
        /// stored rule of that type (`bRefresh`) or merging entry by entry. Progress and failures
        /// go to `_host` as log messages, and nothing is thrown to the caller.
        /// </summary>
        private void SeedOneTable<T>(string name, bool bRefresh) where T : OmegaSDKRuleTable
        {
            try
            {
                // The resource file name is the lower-cased type name plus ".json", so a name of
                // "Service" reads "service.json".
                var reader = GetJsonStreamReader("PelvatraOmegaforActiveDirectory", string.Format("{0}.json", name.ToLower()));
                string jsonString;
                using (reader) jsonString = reader.ReadToEnd();
                List<T> sampleRules = JsonConvert.DeserializeObject<List<T>>(jsonString);
                // Every sample rule is flagged as bundled before either branch stores it, so rows
                // written by both the replace and the merge path carry the flag.
                sampleRules.ForEach(x => x.bundled = true);
                // Replace path: the delete and the insert run in one transaction, and `Commit` is
                // reached only if both `SaveChanges` calls succeed.
                if (bRefresh)
                {
                    using (var dbContext = PelvatraOmegaforActiveDirectory_COPIA.GetDbContext())
                    using (var transaction = dbContext.Database.BeginTransaction())
                    {
                        // `m is T` keeps only rows of the concrete rule type, so rules of other
                        // kinds in the same set stay untouched.
                        var toRemove = (from m in dbContext.omegasdkrules where m is T select m).ToList();
                        dbContext.omegasdkrules.RemoveRange(toRemove);
                        // The removal is saved before the sample rows are added; both saves stay
                        // inside the open transaction.
                        dbContext.SaveChanges();
                        dbContext.omegasdkrules.AddRange(sampleRules);
                        dbContext.SaveChanges();
                        transaction.Commit();
                        if (_host != null) _host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample {0} Rules (record count: {1})", name, sampleRules.Count()));
                    }
                }
                else
                {
                    // Merge path: each entry gets a fresh context, so an entry whose save failed
                    // is not still tracked when the next entry is saved.
                    foreach (var entry in sampleRules)
                        using (var dbContext = PelvatraOmegaforActiveDirectory_COPIA.GetDbContext())
                        {
                            // An existing rule of the same type matches on either `uuid` or
                            // `name`, and the first match is taken.
                            T existing = (from m in dbContext.omegasdkrules where m is T && (m.uuid == entry.uuid || m.name == entry.name) select m).FirstOrDefault() as T;
                            if (existing == null)
                            {
                                dbContext.omegasdkrules.Add(entry);
                                // `rc` stays 0 when `SaveChanges` throws, which sends a failed
                                // insert to the error log below.
                                int rc = 0;
                                try
                                {
                                    rc = dbContext.SaveChanges();
                                }
                                catch
                                { }
                                if (rc > 0)
                                {
                                    if (_host != null) _host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Added sample Rule: {0}", entry.name));
                                }
                                else
                                {
                                    if (_host != null) _host.DoLogWebApiMessage(OmegaErrLevel.ERROR, string.Format("Failed to add sample Rule: {0}", entry.name));
                                }
                            }
                            else if (!existing.bundled)
                            {
                                existing.bundled = true;
                                dbContext.SaveChanges();
                                if (_host != null) _host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Flagged sample Rule: {0}", entry.name));
                            }
                            else
                            {
                                // A matching row already flagged as bundled is left unchanged and
                                // only logged as skipped.
                                if (_host != null) _host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("SKIPPED sample Rule: {0}", entry.name));
                            }
                        }
                }
            }
            catch
            {
                // Any exception in reading, deserializing or the replace path ends here, so one
                // failing type doesn't stop the caller from seeding others.
                if (_host != null) _host.DoLogWebApiMessage(OmegaErrLevel.ERROR, string.Format("Failed to read sample Rules: {0}", name));
            }
        }

        /// <summary>
        /// Imports one SQL table through the JSON transfer helper, passing along the host's logger,
        /// subtype and restore-name list, or nulls when no host is attached.
        /// </summary>
        public bool ImportControlInfo(
            string meta_key, 
            string SqlTableName, 
            int rowCount,
            DateTime? lastModifyUTC, 
            string folder, 
            bool bForced, 
            OmegaRestoreOption option, 
            Guid taskUuid,
            bool bNoClear,
            bool bSimulate
            )
        {
            // An entry is added only for a positive `rowCount`; with 0 the dictionary goes in
            // empty.
            Dictionary<string, OmegaXferDataInfo> infos = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0)
                infos[meta_key.ToUpper()] = new OmegaXferDataInfo()
                {
                    SqlTableName = SqlTableName,
                    rowCount = rowCount,
                    lastModifyUTC = lastModifyUTC
                };
            bool ret = OmegaXferDataJson.ImportOneSqlTable<OmegaRuleXferDataJson>
                (
                folder,
                bForced,
                option,
                (_host != null) ? new OmegaXferLogger(_host.DoXferLogger) : null,
                taskUuid,
                bNoClear,
                bSimulate,
                (_host != null) ? _host.subtype : null,
                (_host != null) ? _host.names_to_restore : null,
                infos,
                meta_key
                );
            // The entry is read back after the import so the host gets whatever the helper left
            // there. If no entry exists under the key, the lookup throws, the exception is
            // swallowed, and the host is not updated.
            try
            {
                OmegaXferDataInfo info = infos[meta_key.ToUpper()];
                if (_host != null) _host.DoSetXferDataInfo(info.SqlTableName, info.rowCount, info.lastModifyUTC);
            }
            catch
            { }
            return ret;
        }

        /// <summary>
        /// Exports one SQL table with the same one-entry dictionary scheme as the import, then
        /// reports the entry back to the host.
        /// </summary>
        public bool ExportControlInfo
        (
        string meta_key,
        string SqlTableName,
        int rowCount,
        DateTime? lastModifyUTC,
        string workFolder,
        bool bForced,
        string subtype,
        string folderPath
        )
        {
            Dictionary<string, OmegaXferDataInfo> infos = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0)
                infos[meta_key.ToUpper()] = new OmegaXferDataInfo()
                {
                    SqlTableName = SqlTableName,
                    rowCount = rowCount,
                    lastModifyUTC = lastModifyUTC
                };
            bool ret = OmegaXferDataJson.ExportOneSqlTable<OmegaRuleXferDataJson>
                (
                workFolder,
                bForced,
                infos,
                meta_key,
                subtype,
                folderPath
                );
            // As with import, a missing entry makes the lookup throw, and the host is then not
            // updated.
            try
            {
                OmegaXferDataInfo info = infos[meta_key.ToUpper()];
                if (_host != null) _host.DoSetXferDataInfo(info.SqlTableName, info.rowCount, info.lastModifyUTC);
            }
            catch
            { }
            return ret;
        }
        /// <summary>
        /// Builds the same one-entry dictionary and returns the helper's import selection for the
        /// ZIP in `workFolder`; the host is not updated here.
        /// </summary>
        public ImportSelection ReadImportZIP(
            string meta_key, 
            string SqlTableName, 
            int rowCount,
            DateTime? lastModifyUTC, 
            string workFolder,
            string subtype
            )
        {
            Dictionary<string, OmegaXferDataInfo> infos = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0)
                infos[meta_key.ToUpper()] = new OmegaXferDataInfo()
                {
                    SqlTableName = SqlTableName,
                    rowCount = rowCount,
                    lastModifyUTC = lastModifyUTC
                };
            // Unlike import and export, the key argument itself is passed already upper-cased.
            return OmegaXferDataJson.ReadImportZIP<OmegaRuleXferDataJson>(
                workFolder,
                subtype,
                infos,
                meta_key.ToUpper()
                );
        }
        /// <summary>
        /// Renames a tag value in each of the columns `tag_1`, `tag_2` and `tag_3` with three
        /// separate statements per call. For example, ("A", "B") turns every "A" into "B", and
        /// ("A", "") or ("A", null) sets those columns to null.
        /// </summary>
        public void UpdateTag(string old_name, string new_name)
        {
            using (var dbContext = PelvatraOmegaforActiveDirectory_COPIA.GetDbContext())
            {
                // Only the table name is formatted into the SQL; the tag values go in as the
                // `@p0`/`@p1` parameters.
                if (String.IsNullOrEmpty(new_name))
                    dbContext.Database.ExecuteSqlCommand(String.Format("update {0} set tag_1 = null where tag_1 = @p0", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE"), old_name);
                else
                    dbContext.Database.ExecuteSqlCommand(String.Format("update {0} set tag_1 = @p0 where tag_1 = @p1", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE"), new_name, old_name);
                if (String.IsNullOrEmpty(new_name))
                    dbContext.Database.ExecuteSqlCommand(String.Format("update {0} set tag_2 = null where tag_2 = @p0", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE"), old_name);
                else
                    dbContext.Database.ExecuteSqlCommand(String.Format("update {0} set tag_2 = @p0 where tag_2 = @p1", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE"), new_name, old_name);
                if (String.IsNullOrEmpty(new_name))
                    dbContext.Database.ExecuteSqlCommand(String.Format("update {0} set tag_3 = null where tag_3 = @p0", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE"), old_name);
                else
                    dbContext.Database.ExecuteSqlCommand(String.Format("update {0} set tag_3 = @p0 where tag_3 = @p1", "VALNEVO_OMEGA_ACTIVEDIRECTORY_RULE"), new_name, old_name);
            }
        }
        public bool ImportWindowsEventRules (string xmlPath, bool bOverwrite, bool bSimulate, List<string> names)
        {
            return true;
        }
        /// <summary>
        /// Maps a rule uuid to "path\name", or to just the name when the rule has no path. It
        /// returns a value from `dictCache` when the uuid is already there; otherwise it looks the
        /// rule up in the embedded XML.
        /// </summary>
        public static string GetATFolderName(Guid uuid_AT, ref Dictionary<Guid, string> dictCache)
        {
            if (dictCache.ContainsKey(uuid_AT))
                return dictCache[uuid_AT];
            XmlDocument doc = new XmlDocument();
            // With a null resolver, external references in the XML are not resolved while loading.
            doc.XmlResolver = null;
            using (var reader = new System.IO.StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(@"MibeVio.JSON.PRODUCT.PELVATRA_FOR_ACTIVE_DIRECTORY.XML")))
                doc.Load(reader);
            // Each RULE node is expected to carry `uuid` and `name` attributes; `path` is
            // optional.
            var nodes = doc.DocumentElement.SelectNodes("/PRODUCT/RULES/RULE");
            foreach (XmlNode node in nodes)
            {
                Guid uuid;
                // Nodes whose `uuid` does not parse are passed over, and the first node with a
                // matching uuid decides the result.
                if (Guid.TryParse(node.Attributes["uuid"].Value, out uuid) && uuid == uuid_AT)
                {
                    string path = node.Attributes["path"]?.Value;
                    string name = node.Attributes["name"].Value;
                    // For example, path "Folder" with name "Rule" yields "Folder\Rule", while an
                    // empty or absent path yields just "Rule".
                    if (String.IsNullOrEmpty(path)) return name;
                    return String.Format(@"{0}\{1}", path, name);
                }
            }
            // Null means no rule in the XML has this uuid.
            return null;
        }
    }
}
