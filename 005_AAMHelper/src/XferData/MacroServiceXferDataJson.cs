/*
 * Copies service-macro records between this JSON transfer object and the macro-service table.
 * GetEntityList reads rows from the database and merges them with any list already held.
 * SetEntityList writes the held list back under a restore option, reporting each delete, skip,
 * update, rename or insert through the supplied logger and committing changes in batches.
 * SyncFromDatabase and SyncToDatabase run these only when IsChanged reports a change or the call
 * is forced, and each opens its own database context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DrareVel;
using RalriTor;
using log4net;
using AAM_DAL;
using AAM_DATA;
using AAM_DATA.Models;
using GarroLia;

namespace AAMHelper.XferData
{
    public class MacroServiceXferDataJson : AAMXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the macros being moved; null means nothing is loaded, and GetDataRecords then
        /// returns a selection whose objects list is null.
        /// </summary>
        public List<MacroServiceTable> macros { get; set; }

        /// <summary>
        /// Also used in the raw DELETE statement that SetEntityList issues when an OVERWRITE
        /// restore gets an empty list.
        /// </summary>
        public override string GetSqlTableName()
        {
            return "VALNEVO_AAM_MACRO_SERVICE";
        }

        public override string GetCategory()
        {
            return "Service Macro";
        }

        /// <summary>
        /// Projects each macro into an ImportObject carrying its name and the modify fields of its
        /// record header, so every macro needs a non-null record_header.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            return new ImportSelection
            {
                objects = macros?.Select(m => new ImportObject
                {
                    name = m.name,
                    modify_time_utc = m.record_header.modify_time_utc,
                    modify_user = m.record_header.modify_user,
                    modify_domain = m.record_header.modify_domain,
                    modify_machine = m.record_header.modify_machine,
                }).ToList()
            };
        }

        /// <summary>
        /// Keeps each input record whose database row has the same modify time and reloads every
        /// other row from the database. For example, with database rows A(t1), B(t2), C(t3) and
        /// input A(t1), B(t9), D: D is dropped, A is kept from the input, B and C are reloaded, and
        /// the result is sorted A, B, C.
        /// </summary>
        List<MacroServiceTable> GetEntityList(List<MacroServiceTable> dataList)
        {
            try
            {
                using (var context = AAM_COPIA.GetDbContext())
                {
                    List<MacroServiceTable> retList;

                    if (dataList != null && dataList.Count > 0)
                    {
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        // Keys are upper-cased so names match without regard to case; if two rows
                        // differ only by case, the later one wins.
                        context.macroservices.Select(m => new { m.name, m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);

                        // Input records with no database row are discarded rather than kept.
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));

                        var changeList = new List<string>();

                        foreach (var data in dataList)
                        {
                            // A matching time removes the name from dict so that row is not
                            // reloaded; a differing time queues the input copy to be replaced by
                            // the database row.
                            if (dict[data.name.ToUpper()] == data.record_header.modify_time_utc)
                            {
                                dict.Remove(data.name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(data.name);
                            }
                        }

                        if (changeList.Count > 0)
                        {
                            dataList.RemoveAll(m => changeList.Contains(m.name));
                        }

                        // dict now holds database rows absent from the input plus those whose time
                        // differed.
                        retList = context.macroservices.Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        retList = context.macroservices.OrderBy(m => m.name).ToList();
                    }

                    // Child items lose their parent reference, and an empty child collection
                    // becomes null.
                    retList.ForEach(x =>
                    {
                        if (x.macroserviceitems != null && x.macroserviceitems.Count > 0)
                        {
                            var list = x.macroserviceitems.ToList();
                            list.ForEach(m => m.parent = null);
                            x.macroserviceitems = list;
                        }
                        else
                        {
                            x.macroserviceitems = null;
                        }
                    });

                    // Input records that survived are merged back, and the list is re-sorted
                    // case-insensitively so the merged and loaded rows interleave by name.
                    if (dataList != null && dataList.Count > 0)
                    {
                        retList.AddRange(dataList);
                        retList.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }

                    // An empty result is returned as null, not as an empty list.
                    return retList.Count > 0 ? retList : null;
                }
            }
            catch (Exception excp)
            {
                // Logs and rethrows, so callers see the original exception.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
                throw;
            }
            return null;
        }

        /// <summary>
        /// Number of pending adds or removes after which SaveChanges is called.
        /// </summary>
        const int MAX_BATCH_SIZE = 100;

        /// <summary>
        /// Returns whether anything was or, in simulation, would be changed. Exceptions are caught,
        /// reported to funcLogger as ERROR and logged, and the flag as it stood at the failure is
        /// returned.
        /// </summary>
        bool SetEntityList(List<MacroServiceTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool bAnyChange = false;

            try
            {
                dataList?.ForEach(m => m.RowVersion = null);

                using (var context = AAM_COPIA.GetDbContext())
                {
                    var dbEntityList = context.macroservices.ToList();

                    // With no input only OVERWRITE acts, deleting every row through raw SQL; other
                    // options return true at once without touching the table.
                    if (dataList == null || dataList.Count <= 0)
                    {
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            return true;
                        }

                        if (!bSimulate)
                        {
                            context.Database.ExecuteSqlCommand(string.Format("DELETE FROM {0}", this.GetSqlTableName()));
                        }

                        funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***", null);
                    }
                    else
                    {
                        if (names_to_restore != null)
                        {
                            // This name filter is case-sensitive, unlike the matching below.
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }

                        // Existing database names, used to keep rename targets from colliding.
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        dbEntityList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);

                        int changeCount = 0;
                        // Maps an upper-cased name to the original name of a renamed record, or to
                        // an empty string for a record replacing its database row; a name absent
                        // here is logged as an insert.
                        Dictionary<string, string> keymap = new Dictionary<string, string>();

                        foreach (var entity in dbEntityList)
                        {
                            bool bRemoveFromDb = false;
                            // Matches input to database rows case-insensitively, taking the first
                            // hit.
                            var match = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();

                            if (match == null)
                            {
                                // no match = missing record in input list
                                bRemoveFromDb = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                            }
                            else if (match.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                // RENAME keeps the database row and adds the input under the first
                                // free suffix. For example, if "Foo" differs and "Foo_1" already
                                // exists, the input becomes "Foo_2" and keymap["FOO_2"] is "Foo".
                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    int i = 1;
                                    string newKey;

                                    while (true)
                                    {
                                        newKey = $"{match.name}_{i}";

                                        if (!dict.ContainsKey(newKey.ToUpper()) && !dataList.Any(m => string.Compare(m.name, newKey, true) == 0))
                                        {
                                            keymap[newKey.ToUpper()] = match.name;
                                            match.name = newKey;
                                            break;
                                        }
                                        i++;
                                    }
                                }
                                else
                                {
                                    // Other options delete the database row and later re-add the
                                    // input copy; the empty keymap entry suppresses the DELETE log
                                    // below and makes the later log an UPDATE.
                                    keymap[match.name.ToUpper()] = string.Empty;
                                    bRemoveFromDb = true;
                                }
                            }
                            else
                            {
                                // Identical modify times mean nothing to do, so the record is
                                // dropped from the input and not re-added.
                                funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.SKIPPED, match.name, null);
                                dataList.Remove(match);
                            }

                            if (bRemoveFromDb)
                            {
                                if (!keymap.ContainsKey(entity.name.ToUpper()))
                                {
                                    funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                                }

                                if (!bSimulate)
                                {
                                    context.macroservices.Remove(entity);
                                    changeCount++;
                                    if (changeCount >= batchSize)
                                    {
                                        context.SaveChanges();
                                        changeCount = 0;
                                    }
                                }
                                bAnyChange = true;
                            }
                        }

                        // Pending deletions are committed before any additions are queued; under
                        // OVERWRITE a re-added record keeps the uuid of the row it replaces.
                        if (!bSimulate && changeCount > 0)
                        {
                            context.SaveChanges();
                            changeCount = 0;
                        }

                        foreach (var data in dataList)
                        {
                            // Options other than OVERWRITE give the macro and every child item
                            // fresh uuids and repoint each child's mother_uuid at the new macro
                            // uuid.
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                data.uuid = Guid.NewGuid();
                                data.macroserviceitems?.ToList().ForEach(m => { m.uuid = Guid.NewGuid(); m.mother_uuid = data.uuid; });
                            }

                            data.record_header.md5_checksum = data.calculateCheckSum();
                            data.RowVersion = null;

                            if (funcLogger != null)
                            {
                                try
                                {
                                    // The indexer throws for names absent from keymap, and the
                                    // catch turns that into an INSERT log entry.
                                    string s = keymap[data.name.ToUpper()];
                                    if (string.IsNullOrEmpty(s))
                                    {
                                        // UPDATE
                                        funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.UPDATE, data.name, null);
                                    }
                                    else
                                    {
                                        // ADD.COPY
                                        funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.RENAME, data.name, s);
                                    }
                                }
                                catch
                                {
                                    // PROCESS.ADD
                                    funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.INSERT, data.name, null);
                                }
                            }

                            if (!bSimulate)
                            {
                                context.macroservices.Add(data);
                                changeCount++;
                                if (changeCount >= batchSize)
                                {
                                    context.SaveChanges();
                                    changeCount = 0;
                                }
                            }
                            bAnyChange = true;
                        }

                        // Not gated on bSimulate, but changeCount only grows outside simulation,
                        // so it stays zero there.
                        if (changeCount > 0)
                        {
                            context.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception excp)
            {
                funcLogger?.Invoke(taskUuid, this.GetCategory(), OmegaRestoreOperation.ERROR, excp.ExceptionSimpleToString(), null);
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, excp.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", excp.StackTrace);
            }

            return bAnyChange;
        }

        /// <summary>
        /// A forced sync discards the held list and reloads every row; otherwise the held list is
        /// merged. The single | evaluates IsChanged even when bForced is true.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) | bForced)
            {
                macros = GetEntityList(bForced ? null : macros);
            }
        }

        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) | bForced)
            {
                // The change flag returned by SetEntityList is not used here.
                SetEntityList(macros, option, funcLogger, taskUuid, bSimulate, names_to_restore, MAX_BATCH_SIZE);
            }
        }
    }
}
