/*
 * Mirrors a configuration table as a serializable list, mobars, that moves between memory and the
 * database. SyncFromDatabase refreshes mobars through GetEntityList, and SyncToDatabase writes
 * mobars back through SetEntityList. Both methods match rows to items by key_name, ignoring case,
 * and treat a different record_header.modify_time_utc as a change. GetDataRecords exposes the list
 * as name and timestamp pairs. Each database method opens its own context and logs failures
 * through the shared log4net logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using log4net;
using log4net.Config;
using DrareVel;

namespace AlbeRia
{
    public class OmegaMobarXferDataJson: CoreXferDataJson
    {
        public List<TorsaTor.Models.OmegaConfigTable> mobars { get; set; }

        public override string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_CONFIGURATION";
        }

        public override string GetCategory()
        {
            return "Pelvatra Omega Configuration";
        }

        public override RalriTor.ImportSelection GetDataRecords()
        {
            return new RalriTor.ImportSelection
            {
                objects = mobars?.Select(m => new RalriTor.ImportObject
                {
                    name = m.key_name,
                    modify_time_utc = m.record_header.modify_time_utc
                }).ToList(),
            };
        }

        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

				/// <summary>
				/// Does an incremental refresh: cached items whose database timestamp still matches
				/// are kept, and only changed or new rows are read again. dataList is modified in
				/// place. Example: the database holds A(t1), B(t2), C(t3) and the cache holds
				/// A(t1), B(t0), D. D is dropped, A is kept, B and C are loaded, and the result is
				/// A, B, C. An empty result is returned as null.
				/// </summary>
				public virtual List<TorsaTor.Models.OmegaConfigTable> GetEntityList(List<TorsaTor.Models.OmegaConfigTable> dataList)
				{
					try
					{
						using (var db = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
						{
							List<TorsaTor.Models.OmegaConfigTable> entityList = null;
							if (dataList != null && dataList.Count > 0)
							{
								Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
								// Keys are upper-cased so lookups ignore case; for duplicate names
								// the last row read wins.
								db.omegaconfigs.Select(m => new { name = m.key_name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
								dataList.RemoveAll(m => !dict.ContainsKey(m.key_name.ToUpper()));

								var changeList = new List<string>();
								foreach (var entity in dataList)
								{
									if (dict[entity.key_name.ToUpper()] == entity.record_header.modify_time_utc)
										dict.Remove(entity.key_name.ToUpper());
									else changeList.Add(entity.key_name);
								}
								// At this point dict holds only the names to load from the
								// database: rows not in the cache and rows whose timestamp
								// differs.
								if (changeList.Count > 0)
									dataList.RemoveAll(m => changeList.Contains(m.key_name));

								entityList = db.omegaconfigs.Where(m => dict.Keys.Contains(m.key_name.ToUpper())).OrderBy(m => m.key_name).ToList();
							}
							else entityList = db.omegaconfigs.OrderBy(m => m.key_name).ToList();

							if (dataList != null && dataList.Count > 0)
							{
								entityList.AddRange(dataList);
								// Cached items are appended after the loaded rows, so the list is
								// sorted again by name, ignoring case.
								entityList.Sort((m1, m2) => string.Compare(m1.key_name, m2.key_name, true));
							}


							return (entityList != null && entityList.Count > 0 ? entityList : null);
						}
					}
					catch (Exception ex)
					{
						log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
						log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
						// Rethrows after logging, unlike SetEntityList.
						throw;
					}
				}

				/// <summary>
				/// When an incoming item matches a row but has a different timestamp, the row is
				/// deleted and the item inserted in its place. Matching timestamps leave the row
				/// alone. Incoming items with no row are inserted, and rows with no incoming item
				/// are kept. Changes are saved every batchSize operations. Simulate mode writes
				/// nothing but still logs and reports changes.
				/// </summary>
				public virtual bool SetEntityList(List<TorsaTor.Models.OmegaConfigTable> dataList, RalriTor.OmegaRestoreOption option, RalriTor.OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
				{
					bool bChanged = false;

					try
					{
						if (dataList != null)
							dataList.ForEach(m => m.RowVersion = null);

						using (var db = ObnoLia.PelvatraOmega_COPIA.GetDbContext())
						{
							var entityList = db.omegaconfigs.ToList();
							if (dataList != null && dataList.Count > 0)
							{
								if (names_to_restore != null)
								dataList.RemoveAll(m => !names_to_restore.Contains(m.key_name));

								Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
								entityList.ForEach(m => dict[m.key_name.ToUpper()] = m.record_header.modify_time_utc);
							}
							else return true;

							int batchCount = 0;
							Dictionary<string, string> entityNames = new Dictionary<string, string>();

							foreach (var entity in entityList)
							{
								bool removeCurrent = false;

								var dataEntity = dataList.Where(m => string.Compare(m.key_name, entity.key_name, true) == 0).FirstOrDefault();
								if (dataEntity == null) { removeCurrent = false; }
								else
								{
									if (dataEntity.record_header.modify_time_utc != entity.record_header.modify_time_utc)
									{
										// Marks the name as a replaced row, so the insert pass
										// logs it as UPDATE rather than INSERT.
										entityNames[dataEntity.key_name.ToUpper()] = string.Empty;
										removeCurrent = true;
									}
									else
									{
										// Whatever stays in dataList after this loop is the set to
										// insert.
										dataList.Remove(dataEntity);//remove from data to be inserted
									}
								}

								if (removeCurrent)
								{
									if (!entityNames.ContainsKey(entity.key_name.ToUpper()) && funcLogger != null)
										funcLogger(taskUuid, GetCategory(), RalriTor.OmegaRestoreOperation.DELETE, entity.key_name);

									if (!bSimulate)
									{
										db.omegaconfigs.Remove(entity);
										batchCount++;

										if (batchCount >= batchSize) { db.SaveChanges(); batchCount = 0; }
									}

									bChanged = true;
								}
							}//foreach

							foreach (var entity in dataList)
							{
								// Other options give the inserted row a new uuid; OVERWRITE keeps
								// the incoming one.
								if (option != RalriTor.OmegaRestoreOption.OVERWRITE) entity.uuid = Guid.NewGuid();

								entity.record_header.md5_checksum = entity.calculateCheckSum();
								entity.RowVersion = null;

								if (funcLogger != null)
								{
									try
									{
										// A name not recorded above throws KeyNotFoundException,
										// and the catch logs it as INSERT.
										var removingEntityName = entityNames[entity.key_name.ToUpper()];
										if (string.IsNullOrEmpty(removingEntityName))
										{
											if (funcLogger != null)
												funcLogger(taskUuid, GetCategory(), RalriTor.OmegaRestoreOperation.UPDATE, entity.key_name);
										}
										else
										{
											if (funcLogger != null)
												funcLogger(taskUuid, GetCategory(), RalriTor.OmegaRestoreOperation.RENAME, entity.key_name, removingEntityName);
										}
									}
									catch
									{
										if (funcLogger != null)
											funcLogger(taskUuid, GetCategory(), RalriTor.OmegaRestoreOperation.INSERT, entity.key_name);
									}
								}//log restore.
								if (!bSimulate)
								{
									db.omegaconfigs.Add(entity);
									batchCount++;

									if (batchCount >= batchSize)
									{
										db.SaveChanges();
										batchCount = 0;
									}
								}

								bChanged = true;
							}

							// Saves the last partial batch; earlier batches are already committed.
							if (batchCount > 0)
								db.SaveChanges();
						}//dispose db context
					}
					catch (Exception ex)
					{
						// The exception is swallowed. The caller only learns whether changes were
						// flagged before the failure, and batches saved earlier stay in place.
						if (funcLogger != null)
							funcLogger(taskUuid, GetCategory(), RalriTor.OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString());
						log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
						log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
					}
					return bChanged;
				}

				public override void SyncFromDatabase(bool bForced)
				{
					if (IsChanged(this) || bForced)
						mobars = GetEntityList(bForced ? null : mobars);
				}

				public override void SyncToDatabase(bool bForced, RalriTor.OmegaRestoreOption option, RalriTor.OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
				{
					if (IsChanged(this) || bForced)
						SetEntityList(mobars, option, funcLogger, taskUuid, bSimulate, names_to_restore);
				}

    }//class
}//namespace
