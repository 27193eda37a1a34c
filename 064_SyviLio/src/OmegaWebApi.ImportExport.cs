/*
 * Maintains VMware rules stored in VALNEVO_OMEGA_VMWARE_RULE and the omegasdkrules set. Raw
 * parameterised SQL renames folders and tags. SeedOneTable loads bundled JSON that
 * GetJsonStreamReader locates. Three transfer wrappers hand OmegaXferDataJson a control dictionary
 * keyed by the upper-cased meta key. Each database method opens its own FenraBexContext and
 * disposes it before returning, and GetATFolderName turns a rule uuid into a path-qualified name
 * from an embedded product XML after checking a caller-supplied cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;

using System.Xml;

using DrareVel;

using TellaVo;

using RalriTor;
using FenraBex;

using EvdeNix;

using CyneTec;

using Newtonsoft.Json;
namespace SyviLio
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region Handle Rule Dependencies

        /// <summary>
        /// Moves rules whose NAME starts with prefix from one folder to another by rewriting
        /// FOLDER_PATH in one UPDATE, and which side of the rename is empty decides the statement.
        /// </summary>
        public void RenameGroup(string old_group, string new_group, string prefix, OmegaDbAuditUser auditUser)
        {
            using (FenraBexContext context = FenteZo_COPIA.GetDbContext(GetDbAuditUser(auditUser)))
            {
                string sql;
                // Empty source: rows whose folder is null, empty or '_Default' are moved into
                // new_group.
                if (old_group == null || old_group.IsEmptyFolderPath())
                {
                    sql = string.Format("UPDATE {0} SET FOLDER_PATH=@p0 WHERE (FOLDER_PATH IS NULL OR FOLDER_PATH = '' OR FOLDER_PATH = '_Default') AND NAME LIKE @p3", "VALNEVO_OMEGA_VMWARE_RULE");
                }
                else if (string.IsNullOrEmpty(new_group))
                {
                    // Empty target: the old folder and every subfolder below it are cleared to
                    // null.
                    sql = string.Format("UPDATE {0} SET FOLDER_PATH = null WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3", "VALNEVO_OMEGA_VMWARE_RULE");
                }
                else
                {
                    // STUFF swaps the leading LEN(@p1) characters. With old 'A\B' and new 'X', the
                    // row 'A\B\C' has its first 3 characters replaced and becomes 'X\C', and 'A\B'
                    // itself becomes 'X'.
                    sql = string.Format("UPDATE {0} SET FOLDER_PATH=STUFF(FOLDER_PATH, 1, LEN(@p1), @p0) WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3", "VALNEVO_OMEGA_VMWARE_RULE");
                }
                // All four values are bound on every call, so the placeholders keep fixed
                // positions: @p0 is new_group, @p1 is old_group, @p2 is old_group plus '\%' for
                // subfolders and @p3 is prefix plus '%'. A null prefix concatenates to '%', which
                // matches every non-null NAME.
                context.Database.ExecuteSqlCommand(sql, new_group, old_group, old_group + "\\%", prefix + "%");
            }
        }
        #endregion Handle Rule Dependencies

        #region Provide Sample OMEGA_SDK_RULE

        /// <summary>
        /// A file at &lt;assembly directory&gt;\section\json takes precedence; otherwise the
        /// embedded resource '{section}WebAPI.JSON.{json}' is read.
        /// </summary>
        private static StreamReader GetJsonStreamReader(string section, string json)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            string filePath = Path.GetDirectoryName(assembly.Location) + string.Format("\\{0}\\{1}", section, json);
            if (File.Exists(filePath))
            {
                return new StreamReader(filePath);
            }
            // If that resource does not exist, the stream is null and the StreamReader constructor
            // throws ArgumentNullException.
            return new StreamReader(assembly.GetManifestResourceStream(string.Format("{0}WebAPI.JSON.{1}", section, json)));
        }

        /// <summary>
        /// Writes the bundled sample rules of type T read from FenteZo\&lt;name
        /// lowercased&gt;.json, so 'Snapshot' reads 'snapshot.json'. With bRefresh, every stored
        /// row of type T is replaced; otherwise entries are merged one at a time. Exceptions inside
        /// the outer try are logged and not rethrown.
        /// </summary>
        private void SeedOneTable<T>(string name, bool bRefresh)
            where T : OmegaSDKRuleTable
        {

            try
            {
                List<T> data;
                using (StreamReader rdr = OmegaWebApi.GetJsonStreamReader("FenteZo", name.ToLower() + ".json"))
                {
                    data = JsonConvert.DeserializeObject<List<T>>(rdr.ReadToEnd());
                }
                data.ForEach(d => d.bundled = true);

                if (bRefresh)
                {
                    using (FenraBexContext context = FenteZo_COPIA.GetDbContext(null))
                    using (var transaction = context.Database.BeginTransaction())
                    {
                        List<T> existingRulesInDb = context.omegasdkrules.OfType<T>().ToList();

                        context.omegasdkrules.RemoveRange(existingRulesInDb);
                        // Deletes are saved before the inserts, inside one transaction. If
                        // anything throws before Commit, disposing the transaction rolls both
                        // steps back and the previous rows remain.
                        context.SaveChanges();

                        context.omegasdkrules.AddRange(data);
                        context.SaveChanges();
                        transaction.Commit();

                        _host?.DoLogWebApiMessage(DrareVel.OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted sample {0} Rules (record count: {1})", name, data.Count()));
                    }
                }
                else
                {
                    // Each entry gets a fresh context, so a failed insert still pending in one
                    // context is not resubmitted by the next entry's SaveChanges.
                    foreach (T entry in data)
                    {
                        using (FenraBexContext context = FenteZo_COPIA.GetDbContext(null))
                        {
                            // The match spans all rule types, not only T, so a rule of any kind
                            // with the same uuid or name blocks the sample entry.
                            var exists = context.omegasdkrules.Where(m => m.uuid == entry.uuid || m.name == entry.name).FirstOrDefault();

                            if (exists == null)
                            {
                                context.omegasdkrules.Add(entry);
                                // count stays 0 if SaveChanges throws, which sends the failure to
                                // the error log below.
                                int count = 0;
                                try
                                {
                                    count = context.SaveChanges();
                                }
                                catch (Exception e)
                                {

                                }
                                if (count > 0)
                                {
                                    _host?.DoLogWebApiMessage(DrareVel.OmegaErrLevel.INFORMATIONAL, string.Format("Added sample Rule: {0}", entry.name));
                                }
                                else
                                {
                                    _host?.DoLogWebApiMessage(DrareVel.OmegaErrLevel.ERROR, string.Format("Failed to add sample Rule: {0}", entry.name));
                                }
                            }
                            else if (!exists.bundled)
                            {
                                // A matching rule that is not yet flagged keeps its stored
                                // contents; only bundled is set.
                                exists.bundled = true;
                                context.SaveChanges();
                                _host?.DoLogWebApiMessage(DrareVel.OmegaErrLevel.INFORMATIONAL, string.Format("Flagged sample Rule: {0}", entry.name));
                            }
                            else
                            {
                                _host?.DoLogWebApiMessage(DrareVel.OmegaErrLevel.INFORMATIONAL, string.Format("SKIPPED sample Rule: {0}", entry.name));
                            }
                        }
                    }
                }
            }
            catch (Exception ec)
            {
                // In merge mode, entries saved before the failing step stay in the database.
                _host?.DoLogWebApiMessage(DrareVel.OmegaErrLevel.ERROR, string.Format("Failed to read sample Rules: {0} ({1})", name, ec.ExceptionSimpleToString()));
            }
        }

        #endregion Provide SamplE OMEGA_SDK_RULE
        #region OmegaXferDataJson

        /// <summary>
        /// Imports one rule table through ImportOneSqlTable, then reports the control entry for
        /// meta_key to the host. The host's logger, subtype and names_to_restore are passed when a
        /// host is attached and null otherwise. The control entry is pre-seeded only when rowCount
        /// is positive, and the import result is returned.
        /// </summary>
        public bool ImportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string folder, bool bForced, OmegaRestoreOption option, Guid taskUuid, bool bNoClear, bool bSimulate)
        {
            Dictionary<string, OmegaXferDataInfo> dictControl = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0)
            {
                dictControl[meta_key.ToUpper()] = new OmegaXferDataInfo()
                {
                    SqlTableName = SqlTableName,
                    rowCount = rowCount,
                    lastModifyUTC = lastModifyUTC
                };
            }
            bool bReturn = OmegaXferDataJson.ImportOneSqlTable<OmegaRuleXferDataJson>(folder, bForced, option, (_host == null ? null : new OmegaXferLogger(_host.DoXferLogger)), taskUuid, bNoClear, bSimulate, _host?.subtype, _host?.names_to_restore, dictControl, meta_key);

            try
            {
                // If no entry exists under the upper-cased key, the indexer throws
                // KeyNotFoundException and the catch skips the report; the import result is still
                // returned.
                var control = dictControl[meta_key.ToUpper()];
                _host?.DoSetXferDataInfo(control.SqlTableName, control.rowCount, control.lastModifyUTC);
            }
            catch
            {

            }
            return bReturn;
        }

        /// <summary>
        /// Mirrors ImportControlInfo for an export into workFolder, passing subtype and folderPath
        /// through.
        /// </summary>
        public bool ExportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string workFolder, bool bForced, string subtype, string folderPath)
        {
            Dictionary<string, OmegaXferDataInfo> dictControl = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0)
            {
                dictControl[meta_key.ToUpper()] = new OmegaXferDataInfo()
                {
                    SqlTableName = SqlTableName,
                    rowCount = rowCount,
                    lastModifyUTC = lastModifyUTC
                };
            }
            bool bReturn = OmegaXferDataJson.ExportOneSqlTable<OmegaRuleXferDataJson>(workFolder, bForced, dictControl, meta_key, subtype, folderPath);

            try
            {
                var control = dictControl[meta_key.ToUpper()];
                _host?.DoSetXferDataInfo(control.SqlTableName, control.rowCount, control.lastModifyUTC);
            }
            catch
            {

            }
            return bReturn;
        }

        /// <summary>
        /// Builds the same control dictionary and returns the ImportSelection from
        /// OmegaXferDataJson.ReadImportZIP. Nothing is reported to the host, and the meta key is
        /// passed already upper-cased.
        /// </summary>
        public ImportSelection ReadImportZIP(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string workFolder, string subtype)
        {
            Dictionary<string, OmegaXferDataInfo> dictControl = new Dictionary<string, OmegaXferDataInfo>();
            if (rowCount > 0)
            {
                dictControl[meta_key.ToUpper()] = new OmegaXferDataInfo()
                {
                    SqlTableName = SqlTableName,
                    rowCount = rowCount,
                    lastModifyUTC = lastModifyUTC
                };
            }
            return OmegaXferDataJson.ReadImportZIP<OmegaRuleXferDataJson>(workFolder, subtype, dictControl, meta_key.ToUpper());
        }

        #endregion OmegaXferDataJson

        public void UpdateTag(string old_name, string new_name)
        {
            using (FenraBexContext context = FenteZo_COPIA.GetDbContext(null))
            {
                string sql;

                if (string.IsNullOrEmpty(new_name))
                {
                    sql = string.Format("update {0} set tag_1 = null where tag_1 = @p0", "VALNEVO_OMEGA_VMWARE_RULE");
                    context.Database.ExecuteSqlCommand(sql, old_name);
                }
                else
                {
                    sql = string.Format("update {0} set tag_1 = @p0 where tag_1 = @p1", "VALNEVO_OMEGA_VMWARE_RULE");
                    context.Database.ExecuteSqlCommand(sql, new_name, old_name);
                }
                if (string.IsNullOrEmpty(new_name))
                {
                    sql = string.Format("update {0} set tag_2 = null where tag_2 = @p0", "VALNEVO_OMEGA_VMWARE_RULE");
                    context.Database.ExecuteSqlCommand(sql, old_name);
                }
                else
                {
                    sql = string.Format("update {0} set tag_2 = @p0 where tag_2 = @p1", "VALNEVO_OMEGA_VMWARE_RULE");
                    context.Database.ExecuteSqlCommand(sql, new_name, old_name);
                }
                if (string.IsNullOrEmpty(new_name))
                {
                    sql = string.Format("update {0} set tag_3 = null where tag_3 = @p0", "VALNEVO_OMEGA_VMWARE_RULE");
                    context.Database.ExecuteSqlCommand(sql, old_name);
                }
                else
                {
                    sql = string.Format("update {0} set tag_3 = @p0 where tag_3 = @p1", "VALNEVO_OMEGA_VMWARE_RULE");
                    context.Database.ExecuteSqlCommand(sql, new_name, old_name);
                }
            }
        }
        public bool ImportWindowsEventRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> names)
        {
            return true;
        }

        /// <summary>
        /// Finds the RULE with this uuid in the embedded PELVATRA_FOR_VMWARE XML and returns its
        /// path, a backslash and its name, or the bare name when path is missing or empty; it
        /// returns null when no RULE matches. For example, path 'Hosts' and name 'CPU' give
        /// 'Hosts\CPU'.
        /// </summary>
        public static string GetATFolderName(Guid uuid_AT, ref Dictionary<Guid, string> dictCache)
        {

            // The cache is only read here; a name found below is not added to it, so each miss
            // reloads and scans the whole resource.
            if (dictCache.ContainsKey(uuid_AT))
            {
                return dictCache[uuid_AT];
            }

            using (StreamReader rdr = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("SyviLio.JSON.PRODUCT.PELVATRA_FOR_VMWARE.XML")))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched during Load.
                doc.XmlResolver = null;

                doc.Load(rdr);

                foreach (XmlNode node in doc.DocumentElement.SelectNodes("/PRODUCT/RULES/RULE"))
                {
                    Guid guid = Guid.Empty;
                    // A uuid that fails to parse is skipped, and the first matching RULE decides
                    // the result.
                    if (Guid.TryParse(node.Attributes["uuid"].Value, out guid) && (guid == uuid_AT))
                    {
                        string path = node.Attributes["path"]?.Value;
                        string name = node.Attributes["name"].Value;

                        if (string.IsNullOrEmpty(path))
                        {
                            return name;
                        }
                        return path + "\\" + name;
                    }
                }
            }
            return null;
        }
    }
}
