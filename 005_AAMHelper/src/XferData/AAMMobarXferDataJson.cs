using System;
using AAM_DATA.Models;
using System.Reflection;
using DrareVel;
using System.Collections.Generic;
using System.Linq;
using AAM_DATA;
using GarroLia;
using RalriTor;
using System.Data.Entity;
using log4net;

namespace AAMHelper.XferData
{

    /// <summary>
    /// Helper to read and write configurations.
    /// </summary>
    public class AAMMobarXferDataJson : AAMXferDataJson
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region JsonFields

        public List<ConfigTable> mobars { get; set; }

        #endregion

        #region XferData

        /// <summary>
        /// Gets the SQL table name for the records.
        /// </summary>
        /// <returns>the SQL table name.</returns>
        public override string GetSqlTableName()
        {
            return "VALNEVO_AAM_CONFIGURATION";
        }

        /// <summary>
        /// Gets the category name for the records.
        /// </summary>
        /// <returns>the category name.</returns>
        public override string GetCategory()
        {
            return "Argent Alert Mechanism Configuration";
        }

        /// <summary>
        /// Returns the local records.
        /// </summary>
        /// <returns>the local records.</returns>
        public override ImportSelection GetDataRecords()
        {
            ImportSelection timeZones = new ImportSelection()
            {
                objects = mobars?.Select(m => new ImportObject()
                {
                    name = m.key_name,
                    modify_time_utc = m.record_header.modify_time_utc
                }).ToList()
            };

            return timeZones;
        }

        /// <summary>
        /// Returns all local entities sorted by description.
        /// If a list of records for restore is supplied. The returned 
        /// entities are merged with these records.
        /// </summary>
        /// <param name="dataList">a list of records for restore.</param>
        /// <returns>the local sorted entities merged with the given records.</returns>
        List<ConfigTable> GetEntityList(List<ConfigTable> dataList)
        {
            try
            {
                using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext(auditUser: null))
                {
                    // if necessary remove the records that are not in restore list
                    List<ConfigTable> localList;

                    if (dataList != null && dataList.Count > 0)
                    {
                        // get a list of names and modify_times
                        Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                        context.configs.Select(m => new
                        {
                            name = m.key_name,
                            modify_time_utc = m.record_header.modify_time_utc
                        })
                            .ToList().ForEach(m =>
                            {
                                dict[m.name.ToUpper()] = m.modify_time_utc;
                            }
                            );

                        // remove those records that are locally not available by name
                        dataList.RemoveAll(m => !dict.ContainsKey(m.key_name.ToUpper()));

                        // remove the records with the same modify_time
                        List<string> changeList = new List<string>();

                        foreach (ConfigTable record in dataList)
                        {
                            if (dict[record.key_name.ToUpper()] == record.record_header.modify_time_utc)
                            {
                                dict.Remove(record.key_name.ToUpper());
                            }
                            else
                            {
                                changeList.Add(record.key_name);
                            }
                        }

                        if (changeList.Count > 0)
                        {
                            // remove the records with changes from the datalist
                            dataList.RemoveAll(m => changeList.Contains(m.key_name)); ;
                        }

                        // read the relevant records from database
                        localList = context.configs.Where(m => dict.Keys.Contains(m.key_name.ToUpper()))
                                           .OrderBy(m => m.key_name).ToList();
                    }
                    else
                    {
                        localList = context.configs
                                           .OrderBy(m => m.key_name).ToList();
                    }

                    // merge with datalist
                    if (dataList != null && dataList.Count > 0)
                    {
                        localList.AddRange(dataList);
                        localList.Sort((m1, m2) => string.Compare(m1.key_name, m2.key_name, ignoreCase: true));
                    }

                    return localList.Count > 0 ? localList : null;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                throw;
            }

            return null;
        }

        /// <summary>
        /// Sets all local entities in the given list. 
        /// The number of written entities per transaction can be controlled with batchSize.
        /// </summary>
        /// <param name="dataList">the list of entities.</param>
        /// <param name="option">the option for restoring.</param>
        /// <param name="funcLogger">a delegate for providing a audit trail.</param>
        /// <param name="taskUuid">a guid for identifying this xfer action.</param>
        /// <param name="bSimulate">true if the restore must only simulated. No change in values.</param>
        /// <param name="names_to_restore">a list of names to restore.</param>
        /// <param name="batchSize">the number of entities per database transaction.</param>
        /// <returns>true if changes are made.</returns>
        bool SetEntityList(List<ConfigTable> dataList
                          , OmegaRestoreOption option
                          , OmegaXferLogger funcLogger
                          , Guid taskUuid
                          , bool bSimulate
                          , List<string> names_to_restore
                          , int batchSize = 100
        )
        {
            bool changed = false;

            try
            {
                // reset RowVersion so we can compare based on the record_header
                dataList?.ForEach(m => m.RowVersion = null);

                using (AAM_DataContext context = AAM_DAL.AAM_COPIA.GetDbContext(auditUser: null))
                {
                    List<ConfigTable> localList = context.configs.ToList();

                    // nothing to restore
                    if (dataList == null || dataList.Count <= 0)
                    {
                        return true;
                    }

                    // remove all those that should not be restored
                    if (names_to_restore != null)
                    {
                        dataList.RemoveAll(m => !names_to_restore.Contains(m.key_name));
                    }

                    Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                    localList.ForEach(m =>
                    {
                        dict[m.key_name.ToUpper()] = m.record_header.modify_time_utc;
                    });

                    int batch = 0;
                    Dictionary<string, string> update = new Dictionary<string, string>();

                    // now do a db transaction for all other records
                    // first we do a cleanup. if the name is in the restore list and
                    // the modify time differs we delete the entity from the database.
                    // if the modify time is the same we remove the datalist entity. 
                    // The entity still exists in database and is not restored
                    foreach (ConfigTable entity in localList)
                    {
                        bool delLocal = false;

                        // do we have this object in the dataList
                        ConfigTable selEntity = dataList.Where(m => string.Compare(m.key_name, entity.key_name, ignoreCase: true) == 0)
                                                        .FirstOrDefault();

                        if (selEntity == null)
                        {
                            delLocal = false;
                        }
                        else
                        {
                            if (selEntity.record_header.modify_time_utc != entity.record_header.modify_time_utc)
                            {
                                // update entity
                                update[selEntity.key_name.ToUpper()] = entity.key_name;
                                delLocal = true;
                            }
                            else
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, selEntity.key_name, null);

                                dataList.Remove(selEntity);
                            }
                        }

                        if (delLocal)
                        {
                            if (!update.ContainsKey(entity.key_name.ToUpper()))
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, entity.key_name, null);
                            }

                            if (!bSimulate)
                            {
                                context.configs.Remove(entity);

                                batch++;
                                if (batch >= batchSize)
                                {
                                    context.SaveChanges();
                                    batch = 0;
                                }
                            }

                            changed = true;
                        }
                    }

                    // now the added entities. show all new additional updated values
                    foreach (ConfigTable entity in dataList)
                    {
                        if (option != OmegaRestoreOption.OVERWRITE)
                        {
                            entity.uuid = Guid.NewGuid();
                        }

                        entity.record_header.md5_checksum = entity.calculateCheckSum();
                        entity.RowVersion = null; // ignore previous setting

                        if (funcLogger != null)
                        {
                            try
                            {
                                string updated = update[entity.key_name.ToUpper()];

                                if (string.IsNullOrEmpty(updated))
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, entity.key_name, null);
                                }
                                else
                                {
                                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, entity.key_name, updated);
                                }
                            }
                            catch
                            {
                                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, entity.key_name, null);
                            }
                        }

                        if (!bSimulate)
                        {
                            context.configs.Add(entity);

                            batch++;
                            if (batch >= batchSize)
                            {
                                context.SaveChanges();
                                batch = 0;
                            }
                        }

                        changed = true;
                    }

                    if (batch > 0)
                    {
                        context.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);

                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return changed;
        }

        #endregion

        #region Sync

        /// <summary>
        /// Synchronizes from the local database to the attached json file.
        /// <para>Sets the records from the local database in the attached json file.</para>
        /// <param name="bForced">true if all records should be read.</param>
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            // read the records if the file changed or forced
            if (IsChanged(this) || bForced)
            {
                mobars = GetEntityList(bForced ? null : mobars);
            }
        }

        /// <summary>
        /// Synchronizes from the attached json file to the local database.
        /// <para>Sets the records from the attached json file in the local database.</para>
        /// </summary>
        public override void SyncToDatabase(bool bForced
                                           , OmegaRestoreOption option
                                           , OmegaXferLogger funcLogger
                                           , Guid taskUuid
                                           , bool bSimulate
                                           , List<string> names_to_restore)
        {
            // set database only during import or forced
            if (IsChanged(this) || bForced)
            {
                // set configurations
                SetEntityList(mobars, option, funcLogger, taskUuid, bSimulate, names_to_restore);
            }
        }

        #endregion
    }
}
