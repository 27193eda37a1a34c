using AAM_DAL;
using AAM_DATA;
using AAM_DATA.Models;
using DrareVel;
using RalriTor;
using log4net;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Diagnostics;
using System.Dynamic;

namespace AAMHelper.XferData
{
    public class MacroEmailXferDataJson : AAMXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public List<MacroEmailTable> macros { get; set; }
        #region Virtual Method Implementation
        /// <summary>
        /// Method
        /// * DERIVED_BY_USER
        /// <para>Return SQL Table name of this instance</para>
        /// </summary>
        /// <returns>Sql Table name of the instance</returns>
        public override string GetSqlTableName()
        {
            return "VALNEVO_AAM_MACRO_EMAIL";
        }

        /// <summary>
        /// Method
        /// * DERIVED_BY_USER
        /// <para>Get category information of this instance</para>
        /// </summary>
        /// <returns>category string</returns>
        public override string GetCategory()
        {
            return "Email Recipient Macro";
        }

        /// <summary>
        /// Method
        /// * DERIVED_BY_USER
        /// <para>Convert entity current data from the database to ImportSelection </para>
        /// </summary>
        /// <returns>ImportSelection object</returns>
        public override ImportSelection GetDataRecords()
        {
            var importSelection = new ImportSelection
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
            return importSelection;
        }

        private List<MacroEmailTable> GetEntityList(List<MacroEmailTable> dataList)
        {
            try
            {
                using (var dbCtx = AAM_COPIA.GetDbContext(null))
                {
                    List<MacroEmailTable> entityList;
                    if (dataList != null && dataList.Count > 0)
                    {
                        var dict = new Dictionary<string, DateTime>();
                        dbCtx.macroemails.Select(m => new { m.name, m.record_header.modify_time_utc })
                            .ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
                        // remove records do not exist in database
                        dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                        // remove unchanged records
                        var changeList = new List<string>();
                        foreach (var data in dataList)
                        {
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
                        // reload records in database in order by name
                        entityList = dbCtx.macroemails.Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
                    }
                    else
                    {
                        // order by name
                        entityList = dbCtx.macroemails.OrderBy(m => m.name).ToList();
                    }
                    entityList.ForEach(x =>
                    {
                        if (x.macroemailitems != null && x.macroemailitems.Count > 0)
                        {
                            var dup = x.macroemailitems.ToList();
                            dup.ForEach(m => m.parent = null);
                            x.macroemailitems = dup;
                        }
                        else
                        {
                            x.macroemailitems = null;
                        }
                    });
                    // add data list if not null
                    if (dataList != null && dataList.Count > 0)
                    {
                        entityList.AddRange(dataList);
                        entityList.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
                    }
                    return (entityList.Count > 0 ? entityList : null);
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
                throw;
            }
            return null;
        }

        /// <summary>
        /// Method
        /// * DERIVED_BY_USER
        /// <para>Set data to database from entity list</para>
        /// </summary>
        /// <param name="dataList">List of data for the entity</param>
        /// <param name="option">Restore option for the operation</param>
        /// <param name="funcLogger">action to be invoked for the individual operation</param>
        /// <param name="taskUuid">guid associate to the entire task</param>
        /// <param name="bSimulate">flag to simulated the operation and it performs no actual action with the database if set to true</param>
        /// <param name="names_to_restore">List of names to be restored; if null, no restriction on the name matching; empty list has no effect at all on the result</param>
        /// <param name="batchSize">batchSize [OPTIONAL] number of saveChanges() operations to perform versus record size</param>
        /// <returns>true if all operations are complete without any error(s); otherwise false if there is any error(s) detected in the operation</returns>
        private bool SetEntityList(List<MacroEmailTable> dataList,
            OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
        {
            bool changeFlag = false;
            try
            {
                // clear all row versions
                dataList?.ForEach(m =>
                {
                    m.RowVersion = null;
                });
                int counter;
                using (var dbCtx = AAM_COPIA.GetDbContext(null))
                {
                    var entityList = dbCtx.macroemails.ToList();
                    if (dataList == null || dataList.Count <= 0)
                    {
                        // remove all records and assume no restore option
                        if (option != OmegaRestoreOption.OVERWRITE)
                            return true;
                        if (!bSimulate)
                            dbCtx.Database.ExecuteSqlCommand($"DELETE FROM {GetSqlTableName()}");
                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***");
                    }
                    else
                    {
                        // filter by names_to_restore
                        if (names_to_restore != null)
                        {
                            dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                        }
                        var dict = new Dictionary<string, DateTime>();
                        entityList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                        // remove existing records first
                        counter = 0;
                        // recorder: key = new data name, value = old name
                        var recorder = new Dictionary<string, string>();
                        foreach (var entity in entityList)
                        {
                            bool bRemove = false;
                            var data = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
                            if (data == null)
                            {
                                // DELETE - for record that exist on the DB but not in the restore list
                                bRemove = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
                            }
                            else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                // OVERWRITE - found record with same name but different timestamp
                                if (option == OmegaRestoreOption.RENAME)
                                {
                                    // create new name
                                    for (var i = 1; ; i++)
                                    {
                                        var newName = string.Format("{0}_{1}", data.name, i);
                                        if (!dict.ContainsKey(newName.ToUpper()) && !dataList.Any(m => string.Compare(m.name, newName, true) == 0))
                                        {
                                            recorder[newName.ToUpper()] = data.name;
                                            data.name = newName;
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    recorder[data.name.ToUpper()] = string.Empty;
                                    bRemove = true;
                                }
                            }
                            else
                            {
                                // no change
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name);
                                dataList.Remove(data);  // no longer need
                            }
                            // remove the record if bRemove = true
                            if (bRemove)
                            {
                                if (!recorder.ContainsKey(entity.name.ToUpper()))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name);
                                }
                                if (!bSimulate)
                                {
                                    dbCtx.macroemails.Remove(entity);
                                    counter++;
                                    if (counter >= batchSize)
                                    {
                                        dbCtx.SaveChanges();
                                        counter = 0;
                                    }
                                }
                                changeFlag = true;
                            }
                        }   // end foreach()

                        // flush out all the removal in the database
                        if (!bSimulate && counter > 0)
                        {
                            dbCtx.SaveChanges();
                            counter = 0;
                        }

                        // add new records
                        foreach (var data in dataList)
                        {
                            if (option != OmegaRestoreOption.OVERWRITE)
                            {
                                data.uuid = Guid.NewGuid();
                                var children = data.macroemailitems?.ToList();
                                children?.ForEach(m =>
                                {
                                    m.uuid = Guid.NewGuid();
                                    m.mother_uuid = data.uuid;
                                });
                            }
                            data.record_header.md5_checksum = data.calculateCheckSum();
                            data.RowVersion = null;
                            if (funcLogger != null)
                            {
                                try
                                {
                                    var oldname = recorder[data.name.ToUpper()];
                                    if (string.IsNullOrEmpty(oldname))
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name);
                                    }
                                    else
                                    {
                                        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, oldname);
                                    }
                                }
                                catch
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name);
                                }
                            }
                            if (!bSimulate)
                            {
                                dbCtx.macroemails.Add(data);
                                counter++;
                                if (counter >= batchSize)
                                {
                                    dbCtx.SaveChanges();
                                    counter = 0;
                                }
                            }
                            changeFlag = true;
                        }   // foreach()
                        // flush out all the additions to the database
                        if (counter > 0)
                        {
                            dbCtx.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, e.ExceptionSimpleToString());
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }
            return changeFlag;
        }

        /// <summary>
        /// Method
        /// * DERIVED_BY_USER
        /// <para>Get current data from the database to update internal entity </para>
        /// </summary>
        /// <param name="bForced">Force to load data from the database</param>
        public override void SyncFromDatabase(bool bForced)
        {
            if (IsChanged(this) || bForced)
            {
                macros = GetEntityList((bForced ? null : macros));
            }
        }

        /// <summary>
        /// Method
        /// * DERIVED_BY_USER
        /// <para>set entity data to the database</para>
        /// </summary>
        /// <param name="bForced">Force to set data to the database even if the entity is not registered in the database</param>
        /// <param name="option">Restore option for the operation</param>
        /// <param name="funcLogger">action to be invoked for the individual operation</param>
        /// <param name="taskUuid">guid associate to the entire task</param>
        /// <param name="bSimulate">flag to simulated the operation and it performs no actual action with the database if set to true</param>
        /// <param name="names_to_restore">List of names to be restore; if no match found, than no action with the database</param>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {
            if (IsChanged(this) || bForced)
            {
                SetEntityList(macros, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }
        #endregion
    }
}
