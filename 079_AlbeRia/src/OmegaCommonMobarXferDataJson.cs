/*
 * Moves common configuration records between the database context from PelvatraGSO_COPIA and the
 * in-memory mobars list carried by this object. SyncFromDatabase rebuilds mobars from the
 * commonconfigs set, keeping in-memory records whose modify time still matches the database and
 * reloading the rest. SyncToDatabase writes mobars back by deleting database rows whose modify
 * time differs and inserting the incoming records, saving in batches. Both directions match
 * records by key_name ignoring case, compare record_header.modify_time_utc, and edit the mobars
 * list in place. GetSqlType also sets the inherited schema field as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using log4net;
using GarroLia;
using ZalriLix;
using ArgentGSO_DATA;
using ArgentGSO_DATA.Models;
using System.Data.Entity;
using PelvatraGSO_DataContext = ArgentGSO_DATA.ArgentGSO_DataContext;

namespace AlbeRia
{
    public class OmegaCommonMobarXferDataJson : OmegaXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Records carried by this object; null unless a caller or a sync sets it, and a sync from
        /// the database stores null rather than an empty list when nothing is found.
        /// </summary>
        public List<CommonConfigTable> mobars { get; set; }
        public override SQLType GetSqlType(out string connectionString)
        {
            connectionString = PelvatraGSO_COPIA.GetConnectionString();
            SQLType sqlType = PelvatraGSO_COPIA.GetDBType().Int2Enum(SQLType.SQLServer);
            // SQL Server Compact and SQLite get no schema prefix; every other database type uses
            // dbo.
            if ((sqlType == SQLType.SQLServerCompact) || (sqlType == SQLType.SQLite))
            {
                schema = String.Empty;
            }
            else
            {
                schema = "dbo";
            }
            return sqlType;
        }

        public override string GetSqlTableName()
        {
            return "DRAREVEL_CONFIGURATION";
        }

		public override string GetCategory()
        {
            return "Pelvatra Omega Common Configuration";
        }
 
        public override ImportSelection GetDataRecords()
        {
            // One name and modify-time pair per record; when mobars is null, objects is null
            // rather than an empty list.
            return new ImportSelection
            {
                objects = mobars?.Select(m => new ImportObject { name = m.key_name, modify_time_utc = m.record_header.modify_time_utc }).ToList()
            };

        }


        /// <summary>
        /// Returns database records merged with still-current entries of dataList, or null if there
        /// are none; dataList is edited in place. Example: the database holds A(t1), B(t2) and
        /// C(t3), and dataList holds a(t1), B(t9) and D. D is dropped because it is not in the
        /// database, a is kept because its time matches, and B is reloaded. B and C are read from
        /// the database, and a is appended, giving a, B, C.
        /// </summary>
        private List<CommonConfigTable> GetEntityList(List<CommonConfigTable> dataList)
        {
            try
            {
                using (PelvatraGSO_DataContext gso = PelvatraGSO_COPIA.GetDbContext())
                {
                    List<CommonConfigTable> entityList;
                    if ((dataList != null) && (dataList.Count > 0))
                    {
                        // Keys are upper-cased so matching ignores case; if two database rows
                        // differ only in case, the later one's time wins.
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        gso.commonconfigs
                        .Select(m => new { name = m.key_name, modify_time_utc = m.record_header.modify_time_utc })
                        .ToList()
                        .ForEach(m =>
                        {
                            dict[m.name.ToUpper()] = m.modify_time_utc;
                        });

                        // remove all names that don't exist in the database
                        dataList.RemoveAll(m => !dict.ContainsKey(m.key_name.ToUpper()));

                        // identify all names that need updates
                        List<String> changeList = new List<String>();
                        foreach (CommonConfigTable entity in dataList)
                        {
                            // An equal time means the in-memory copy is current, so its key leaves
                            // dict and that row is not read again.
                            if (dict[entity.key_name.ToUpper()] == entity.record_header.modify_time_utc)
                            {
                                // names are the same, so skip pulling this one
                                dict.Remove(entity.key_name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(entity.key_name);
                            }
                        }

                        // remove all names that changed from the data list
                        if (changeList.Count > 0)
                        {
                            // An exact match is enough here because changeList holds the very
                            // key_name strings taken from dataList.
                            dataList.RemoveAll(m => changeList.Contains(m.key_name));
                        };


                        // dict now holds only names that are stale in memory or absent from it, so
                        // only those rows are read.
                        entityList = (from m in gso.commonconfigs
                                      where dict.Keys.Contains(m.key_name.ToUpper())
                                      orderby m.key_name
                                      select m).ToList();
                    }
                    else
                    {
                        // Without input to reuse, every row is loaded.
                        entityList = (from m in gso.commonconfigs
                                      orderby m.key_name
                                      select m).ToList();
                    }

                    // Add the dataList to the end of the entityList, sort the entire list and return the results
                    if ( (dataList != null) && (dataList.Count > 0) )
                    {
                        entityList.AddRange(dataList);
                        // Appended records sit at the end, so the whole list is sorted again by
                        // key_name, ignoring case, to match the query order.
                        entityList.Sort((m1, m2) => String.Compare(m1.key_name, m2.key_name, true));
                    }

                    // just return entityList if any data, else return null
                    return (entityList.Count>0) ? entityList : null;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                // Rethrown after logging, so callers see the failure.
                throw;
            }
            return null;
        }

        /// <summary>
        /// Replaces database rows with incoming records whose modify time differs and inserts
        /// records that have no match, counting deletes and inserts together toward batchSize
        /// saves. Returns true for empty input or when anything was deleted or added, even in a
        /// simulation.
        /// </summary>
        private bool SetEntityList(List<CommonConfigTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<String> names_to_restore, int batchSize = 100)
        {
            bool retVal = false;
            int count;
            try
            {
                // RowVersion is cleared on every incoming record before any filtering.
                dataList?.ForEach(m => m.RowVersion = null);

                using (PelvatraGSO_DataContext gso = PelvatraGSO_COPIA.GetDbContext())
                {
                    List<CommonConfigTable> entities = gso.commonconfigs.ToList();

                    // Runs after the table is loaded but before any change, so empty input writes
                    // nothing and reports success.
                    if ((dataList == null) || (dataList.Count <= 0))
                    {
                        return true;
                    }

                    // remove any names that aren't being restored
                    if (names_to_restore != null)
                    {
                        // This filter matches names exactly, unlike the matching below, which
                        // ignores case.
                        dataList.RemoveAll(m => !names_to_restore.Contains(m.key_name));
                    }

                    Dictionary<String, DateTime> dict = new Dictionary<String, DateTime>();
                    entities.ForEach(m => dict[m.key_name.ToUpper()] = m.record_header.modify_time_utc);

                    count = 0;
                    Dictionary<String, String> changes = new Dictionary<string, string>();
                    foreach (var entity in entities)
                    {
                        bool isSame;
                        // Only the first incoming record with the same name, ignoring case, is
                        // compared.
                        var ps = dataList.Where(m => String.Compare(m.key_name, entity.key_name, true) == 0).FirstOrDefault();
                        if (ps == null)
                        {
                            // A database row with no incoming counterpart is left untouched.
                            isSame = false;
                        }
                        else if (ps.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                        {
                            // A differing time marks the name in changes and selects the old row
                            // for deletion; the incoming record is inserted in the second loop.
                            changes[ps.key_name.ToUpper()] = string.Empty;
                            isSame = true;
                        }
                        else
                        {
                            // An identical record is taken out of dataList, so it is neither
                            // deleted nor re-added.
                            dataList.Remove(ps);
                            isSame = false;
                        }

                        if (isSame)
                        {
                            // remove from the other database if they are different
                            if (!changes.ContainsKey(entity.key_name.ToUpper()) && funcLogger != null)
                            {
                                funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, entity.key_name, null);
                            }

                            // A simulation still logs and still sets retVal, but stages no
                            // database changes.
                            if (!bSimulate)
                            {
                                gso.commonconfigs.Remove(entity);
                                count++;
                                // count is shared with the insert loop, so one batch can hold both
                                // deletes and inserts.
                                if (count >= batchSize)
                                {
                                    gso.SaveChanges();
                                    count = 0;
                                }
                            }

                            retVal = true;
                        }
                    }

                    // add into the other database
                    foreach (var ps in dataList)
                    {
                        // Unless the option is OVERWRITE, the record gets a new uuid and is not
                        // inserted under its incoming one.
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            ps.uuid = Guid.NewGuid();
                        }

                        // The checksum is recomputed from the record as it is now, including any
                        // new uuid.
                        ps.record_header.md5_checksum = ps.calculateCheckSum();
                        ps.RowVersion = null;

                        if (funcLogger != null)
                        {
                            try
                            {
                                // For a name missing from changes, the indexer throws, and the
                                // catch logs the record as an INSERT; a name present in changes is
                                // logged according to its prefix.
                                var prefix = changes[ps.key_name.ToUpper()];
                                if (String.IsNullOrEmpty(prefix))
                                {
                                    if (funcLogger != null)
                                    {
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, ps.key_name, null);
                                    }
                                }
                                else
                                {
                                    if (funcLogger != null)
                                    {
                                        funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, ps.key_name, prefix);
                                    }
                                }
                            }
                            catch
                            {
                                if (funcLogger != null)
                                {
                                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, ps.key_name, null);
                                }
                            }
                        }

                        if (!bSimulate)
                        {
                            gso.commonconfigs.Add(ps);
                            count++;
                            if (count >= batchSize)
                            {
                                gso.SaveChanges();
                                count = 0;
                            }
                        }

                        retVal = true;
                    }

                    // This saves the remainder of the last batch. Example: with a batch size of
                    // 100, 150 deletes and 60 inserts save at the 100th delete, again when the
                    // 50th insert brings the count back to 100, and here for the last 10.
                    if (count > 0)
                    {
                        gso.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so retVal is returned; batches already
                // saved are not undone here.
                if (funcLogger != null)
                {
                    funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);
                }
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return retVal;
        }

        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                // A forced sync passes null, which reloads every row instead of reusing the
                // current list.
                mobars = GetEntityList((bForced) ? null : this.mobars);
            }
        }

        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                // The boolean result is discarded, and the default batch size of 100 applies.
                SetEntityList(this.mobars, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }

    }
}
