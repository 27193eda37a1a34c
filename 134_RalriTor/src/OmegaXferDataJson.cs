/*
 * Serves as the abstract base for tables that are exported from a SQL database into one JSON file
 * per table and imported back. Derived classes supply the connection, table name, category and the
 * actual sync, load and record-listing steps, while the static generic helpers drive them:
 * ExportOneSqlTable compares the live table with its metadata entry and rewrites <JsonName>.json
 * when it changed or is forced, ImportOneSqlTable reads that file back and calls SyncToDatabase,
 * and ReadImportZIP only lists the records. A metadata dictionary keyed by the uppercased JSON
 * name carries each table's row count and last-modified time between runs and is updated in place.
 * The subtype and folder properties narrow the change check through the SQL filter built by
 * GetChangeFilter.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

using System.Data.SQLite;
using System.Data.SqlClient;
using System.Data.SqlServerCe;

using log4net;
using System.Linq;
using DrareVel;
using Newtonsoft.Json;

namespace RalriTor
{
    public abstract class OmegaXferDataJson : OmegaXferDataInfo
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Derived classes return the database kind and, through the out parameter, the connection
        /// string that IsChanged hands to SqlTableInfo.
        /// </summary>
        public abstract SQLType GetSqlType(out string connectionString);

        /// <summary>
        /// Passed unchanged to SqlTableInfo in IsChanged.
        /// </summary>
        public string schema { get; set; }
        public abstract string GetSqlTableName();
        /// <summary>
        /// Defaults to the uppercased table name, e.g. table Jobs gives JOBS; the static helpers
        /// use it both as the default metadata key and as the file name &lt;name&gt;.json in the
        /// work folder.
        /// </summary>
        public virtual string GetJsonName() { return GetSqlTableName().ToUpper(); }

        public abstract string GetCategory();

        public string subtype { get; set; }
        /// <summary>
        /// Splits the comma list and trims and lowercases each part, so " Asset, Job" gives
        /// ["asset", "job"]; returns null rather than an empty list when subtype is null or empty.
        /// </summary>
        public virtual List<string> GetSubTypes() {
            if (String.IsNullOrEmpty(subtype))
                return null;
            else
                return Array.ConvertAll<string, string>(subtype.Split(','), p => p.Trim().ToLower()).ToList<string>();
        }

        /// <summary>
        /// Used by GetChangeFilter to limit the change check to one folder and its subfolders;
        /// ExportOneSqlTable sets it before SyncFromDatabase.
        /// </summary>
        public string folder { get; set; }

        public abstract void SyncFromDatabase(bool bForced);
        /// <summary>
        /// Called by ImportOneSqlTable on an instance loaded from JSON, or on an empty instance
        /// with rowCount 0 when the backup has no entry for the table and bNoClear is false.
        /// </summary>
        public abstract void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore);

        /// <summary>
        /// Called by ReadImportZIP after the subtype has been set on the loaded instance.
        /// </summary>
        public abstract ImportSelection GetDataRecords();

        /// <summary>
        /// Uses its argument, not the schema property: with schema "sales" and table "Orders" it
        /// returns "[sales].[Orders]", and with no schema just "Orders".
        /// </summary>
        public string GetSqlFullName(string schema) {
            string tablename = GetSqlTableName();
            if (String.IsNullOrEmpty(schema))
                return tablename;
            else
                return String.Format("[{0}].[{1}]", schema, tablename);
        }

        #region Read/Write in JSON

        /// <summary>
        /// Returns null when the file is absent, cannot be read or cannot be parsed, logging the
        /// last two as errors, so callers test for null instead of catching. TypeNameHandling.None
        /// means $type hints in the JSON do not choose the runtime type; the object is built as T.
        /// </summary>
        public static T Read<T>(string path) where T : OmegaXferDataJson
        {
            try
            {
                if (!File.Exists(path))
                    return null;

                string jsonString;
                try
                {
                    jsonString = File.ReadAllText(path);
                }
                catch (Exception ex)
                {
                    log.ErrorFormat("Failed to read data Json file '{0}'. Exception: {1}", path, ex.ExceptionToString());
                    return null;
                }

                try
                {
                    var serializationSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None };
                    return JsonConvert.DeserializeObject<T>(jsonString, serializationSettings);
                }
                catch (Exception ex2)
                {
                    log.ErrorFormat("Failed to parse data Json file '{0}'. Exception: {1}", path, ex2.ExceptionToString());
                    return null;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return null;
        }

        public void Write(string path)
        {
            // Null properties are left out of the indented JSON, and any existing file at path is
            // replaced.
            string jsonString = JsonConvert.SerializeObject(this, Formatting.Indented, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            File.WriteAllText(path, jsonString);
        }

        #endregion

        /// <summary>
        /// Derived classes can override the column that GetChangeFilter matches the folder against.
        /// </summary>
        protected virtual string GetFolderColumnName()
        {
            return "FOLDER_PATH";
        }

        /// <summary>
        /// Builds a WHERE fragment with single quotes doubled; an empty string means no filter at
        /// all.
        /// </summary>
        protected virtual string GetChangeFilter() {
            string filter = String.Empty;
            if (!String.IsNullOrEmpty(subtype))
            {
                var subtypes = subtype.Split(',').Select(p => p.Trim().Replace("'", "''")).ToList();
                // Example: subtype "A, B" gives DISCRIMINATOR in ('A','B'), while subtype "A"
                // gives DISCRIMINATOR = 'A'.
                if (subtypes.Count > 1)
                    filter = String.Format("DISCRIMINATOR in ({0})", "'" + String.Join("','", subtypes) + "'");
                else
                    filter = String.Format("DISCRIMINATOR = '{0}'", subtype.Replace("'", "''"));
            }
            // Example: folder Root\Sub adds (FOLDER_PATH = 'Root\Sub' OR FOLDER_PATH LIKE
            // 'Root\Sub\%'), matching the folder itself and everything below it; a folder that
            // IsEmptyFolderPath reports as empty matches NULL paths instead. Both parts are joined
            // with AND.
            if (!String.IsNullOrEmpty(folder))
            {
                if (!String.IsNullOrEmpty(filter))
                    filter += " AND ";
                if (folder.IsEmptyFolderPath())
                    filter += String.Format("{0} IS NULL", GetFolderColumnName());
                else
                    filter += String.Format("({1} = '{0}' OR {1} LIKE '{0}\\%')", folder.Replace("'", "''"), GetFolderColumnName());
            }
            return filter;
        }

        /// <summary>
        /// Reads the current row count and last-modified time of the filtered table through
        /// SqlTableInfo and compares them with data. On any difference it copies the current values
        /// into data and returns true, so the caller's metadata entry is updated as a side effect;
        /// equal values or any exception give false.
        /// </summary>
        public bool IsChanged(OmegaXferDataInfo data)
        {
            try
            {
                string tablename = GetSqlTableName();

                string connectionString;
                var sqlTableInfoCurrent = new SqlTableInfo(GetSqlType(out connectionString), connectionString, schema, tablename, false, 60);
                sqlTableInfoCurrent.filter = GetChangeFilter();
                sqlTableInfoCurrent.IsChanged(null);

                if (sqlTableInfoCurrent.rowCount != data.rowCount || sqlTableInfoCurrent.lastModifyUTC != data.lastModifyUTC)
                {
                    data.rowCount = sqlTableInfoCurrent.rowCount;
                    data.lastModifyUTC = sqlTableInfoCurrent.lastModifyUTC;
                    return true;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Returns true when the table was synced or deliberately skipped because of bNoClear, and
        /// false when it is up to date or an error occurred; errors are also reported to funcLogger
        /// as a RESTORE ERROR entry.
        /// </summary>
        public static bool ImportOneSqlTable<T>(string workFolder, bool bForced,
                                                OmegaRestoreOption option, OmegaXferLogger funcLogger,
                                                Guid taskUuid,
                                                bool bNoClear, bool bSimulate,
                                                string subtype,
                                                List<string> names_to_restore,
                                                Dictionary<string, OmegaXferDataInfo> metadata,
                                                string metadata_key = null
                                                ) where T : OmegaXferDataJson, new()
        {
            try
            {
                var sqlTable = new T();
                string sqlTableName = sqlTable.GetSqlTableName();

                // Uppercasing a caller-supplied key keeps it comparable with the default key from
                // GetJsonName.
                if (String.IsNullOrEmpty(metadata_key))
                    metadata_key = sqlTable.GetJsonName();
                else
                    metadata_key = metadata_key.ToUpper();

                T sqlTableRestore;
                OmegaXferDataInfo dataRestore;
                // With no metadata entry and bNoClear unset, no file is read: an empty instance
                // with rowCount 0 and no modification time goes to SyncToDatabase.
                if (!metadata.ContainsKey(metadata_key))
                {
                    if (bNoClear)
                    {
                        log.DebugFormat("SKIPPED importing SQL Table '{0}'. Reason: Not included in backup file", sqlTableName);
                        return true;
                    }

                    sqlTableRestore = new T { SqlTableName = sqlTableName, rowCount = 0, lastModifyUTC = null };
                    dataRestore = new OmegaXferDataInfo { SqlTableName = sqlTableName, rowCount = 0, lastModifyUTC = null };
                }
                else
                {
                    dataRestore = metadata[metadata_key];

                    // A zero or negative row count in the backup is treated like a missing entry
                    // when bNoClear is set.
                    if (dataRestore.rowCount <= 0 && bNoClear)
                    {
                        log.DebugFormat("SKIPPED importing SQL Table '{0}'. Reason: No data in backup file", sqlTableName);
                        return true;
                    }

                    // The subtype is set before IsChanged so the comparison counts only rows of
                    // those subtypes.
                    sqlTable.subtype = subtype;
                    // When the values differ, IsChanged overwrites dataRestore with the database's
                    // current count and time; e.g. backup 10 rows and database 12 rows leaves
                    // dataRestore.rowCount at 12, and the IMPORTED line below logs "row: 12 =>
                    // 10". OVERWRITE forces the restore even when nothing differs.
                    if (!sqlTable.IsChanged(dataRestore) && option != OmegaRestoreOption.OVERWRITE)
                    {
                        log.InfoFormat("SQL Table '{0}' is up-to-date (row: {1}, last modification UTC: {2})",
                                       sqlTableName, dataRestore.rowCount, dataRestore.lastModifyUTC != null ? dataRestore.lastModifyUTC.Value.ToString("dd MMM yyyy HH:mm:ss") : "None");
                        sqlTableRestore = new T { SqlTableName = sqlTableName, rowCount = 0, lastModifyUTC = null };
                        if (funcLogger != null)
                            funcLogger(taskUuid, sqlTableRestore.GetCategory(), OmegaRestoreOperation.WHOLE_TABLE_NO_CHANGE, "*** ALL RECORDS ***", null);
                        return false;
                    }

                    string path = workFolder + "\\" + sqlTable.GetJsonName() + ".json";
                    // A missing or unparsable JSON file throws MyUserException, which the outer
                    // catch turns into a logged error and a false result.
                    if (!File.Exists(path))
                        throw new MyUserException("Missing {0}.json in backup file", sqlTable.GetJsonName());
                    sqlTableRestore = Read<T>(path);
                    if (sqlTableRestore == null)
                        throw new MyUserException("Invalid {0}.json in backup file", sqlTable.GetJsonName());
                }

                // The backup's count and time are taken before SyncToDatabase so the log line
                // reports the values loaded from JSON.
                int rowCount = sqlTableRestore.rowCount;
                DateTime? lastModifyUTC = sqlTableRestore.lastModifyUTC;
                sqlTableRestore.subtype = subtype;

                sqlTableRestore.SyncToDatabase(bForced, option, funcLogger, taskUuid, bSimulate, names_to_restore);

                log.InfoFormat("IMPORTED SQL table: {0} (row: {1} => {2}, last modification UTC: {3} => {4})",
                               sqlTableName, dataRestore.rowCount, rowCount,
                               dataRestore.lastModifyUTC != null ? dataRestore.lastModifyUTC.Value.ToString("dd MMM yyyy HH:mm:ss") : "None",
                               lastModifyUTC != null ? lastModifyUTC.Value.ToString("dd MMM yyyy HH:mm:ss") : "None"
                               );
                return true;
            }
            catch (Exception ex)
            {
                if (funcLogger != null)
                    funcLogger(taskUuid, "RESTORE", OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Returns true only when the table was written to &lt;JsonName&gt;.json and its metadata
        /// entry updated; an unchanged table without bForced, or any failure, gives false.
        /// </summary>
        public static bool ExportOneSqlTable<T>(string workFolder, bool bForced,
                                                Dictionary<string, OmegaXferDataInfo> metadata,
                                                string metadata_key = null,
                                                string subtype = null,
                                                string folder = null
                                                ) where T : OmegaXferDataJson, new()
        {
            try
            {
                var sqlTable = new T();
                string sqlTableName = sqlTable.GetSqlTableName();

                if (String.IsNullOrEmpty(metadata_key))
                    metadata_key = sqlTable.GetJsonName();
                else
                    metadata_key = metadata_key.ToUpper();

                OmegaXferDataInfo dataExport;
                bool bChanged;
                // A missing key makes the indexer throw, which the catch treats as a new table
                // that must be exported; sqlTable has no subtype or folder set here, so its change
                // check runs with an empty filter.
                try
                {
                    dataExport = metadata[metadata_key];
                    bChanged = sqlTable.IsChanged(dataExport);
                }
                catch
                {
                    dataExport = new OmegaXferDataInfo { SqlTableName = sqlTableName };
                    bChanged = true;
                }

                if (bChanged || bForced)
                {
                    try
                    {
                        string path = workFolder + "\\" + sqlTable.GetJsonName() + ".json";
                        // An existing file is loaded and synced in place, falling back to a fresh
                        // instance when Read returns null.
                        var sqlTableRestore = OmegaXferDataJson.Read<T>(path);
                        if (sqlTableRestore == null)
                            sqlTableRestore = new T();
                        sqlTableRestore.subtype = subtype;
                        sqlTableRestore.folder = folder;
                        sqlTableRestore.SyncFromDatabase(bForced);
                        sqlTableRestore.Write(path);

                        // Storing the entry back under the key also adds it when the lookup above
                        // failed.
                        dataExport.rowCount = sqlTableRestore.rowCount;
                        dataExport.lastModifyUTC = sqlTableRestore.lastModifyUTC;
                        metadata[metadata_key] = dataExport;
                        log.InfoFormat("EXPORTED SQL table: {0}", sqlTable.GetJsonName());
                        return true;
                    }
                    catch (Exception ex)
                    {
                        // Export failures are logged as errors and fall through to the false
                        // return.
                        log.ErrorFormat("Could not export SQL table: {0} ({1})", sqlTable.GetJsonName(), ex.ExceptionToString());
                    }
                }

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// Returns null when the metadata has no entry or a non-positive row count for the table,
        /// or when its JSON file is missing or unreadable; otherwise it returns the loaded
        /// instance's records with the subtype applied.
        /// </summary>
        public static ImportSelection ReadImportZIP<T>(string workFolder, string subtype,
                                                       Dictionary<string, OmegaXferDataInfo> metadata,
                                                       string metadata_key = null) where T : OmegaXferDataJson, new()
        {
            try
            {
                var sqlTable = new T();
                string sqlTableName = sqlTable.GetSqlTableName();

                if (String.IsNullOrEmpty(metadata_key))
                    metadata_key = sqlTable.GetJsonName();
                else
                    metadata_key = metadata_key.ToUpper();

                if (!metadata.ContainsKey(metadata_key))
                    return null;
                if (metadata[metadata_key].rowCount <= 0)
                    return null;

                string path = workFolder + "\\" + sqlTable.GetJsonName() + ".json";
                if (!File.Exists(path))
                    return null;
                
                var sqlTableRestore = Read<T>(path);
                if (sqlTableRestore == null)
                    return null;
                sqlTableRestore.subtype = subtype;

                return sqlTableRestore.GetDataRecords();
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            return null;
        }
    }
}
