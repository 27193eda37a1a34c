/*
 * Moves SMS recipient macro records between a serializable list and their database table.
 * SyncFromDatabase rebuilds the list through GetEntityList, which keeps incoming entries whose
 * modification time matches the database and reloads the others from it. SyncToDatabase passes the
 * list to SetEntityList, which deletes, renames or skips existing rows according to the restore
 * option and then inserts the incoming records in batches. GetDataRecords reports the current list
 * as name and modification-header entries. Both sync methods act only when IsChanged reports a
 * change or the call is forced.
 */
#region using

using AAM_DATA;
using AAM_DATA.Models;
using AAM_DAL;
using DrareVel;
using RalriTor;
using RalriTor.Helper;
using log4net;
using log4net.Config;
using log4net.Layout;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;

#endregion using

namespace AAMHelper.XferData
{
	public class MacroSMSXferDataJson : AAMXferDataJson
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region Properties

		/// <summary>
		/// Records being transferred; each child item in macrosmsitems is tied to its macro by
		/// mother_uuid.
		/// </summary>
		public List<MacroSMSTable> macros { get; set; }

		#endregion Properties

		#region Overrides

		public override string GetSqlTableName()
		{
			// Raw table name used by the bulk DELETE in SetEntityList.
			return "VALNEVO_AAM_MACRO_SMS";
		}

		public override string GetCategory()
		{
			return "SMS Recipient Macro";
		}

		public override ImportSelection GetDataRecords()
		{
			// A null macros list yields a selection whose objects is null rather than an empty
			// list.
			return new ImportSelection()
			{
				objects = macros?.Select(m => new ImportObject()
				{
					name = m.name,
					modify_time_utc = m.record_header.modify_time_utc,
					modify_user = m.record_header.modify_user,
					modify_domain = m.record_header.modify_domain,
					modify_machine = m.record_header.modify_machine
				}).ToList()
			};
		}

		#endregion Overrides

		#region Entity Methods

		/// <summary>
		/// Get macro list from database
		/// </summary>
		private List<MacroSMSTable> GetEntityList(List<MacroSMSTable> dataList)
		{
			try
			{
				using (AAM_DataContext ctx = AAM_COPIA.GetDbContext())
				{
					List<MacroSMSTable> items = null;
					if ((dataList != null) && (dataList.Count > 0))
					{
						var dict = new Dictionary<string, DateTime>();
						// Maps each database name, upper-cased, to its modification time so that
						// matching ignores case.
						ctx.macrosmss.Select(m => new { m.name, m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_utc);
						// Incoming entries with no database row are dropped, so deleted macros are
						// not kept.
						dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
						var changeList = new List<string>();
						foreach (var entity in dataList)
						{
							// Entries with an equal timestamp stay in dataList and leave the
							// reload set; changed ones are reloaded from the database instead.
							if (dict[entity.name.ToUpper()] == entity.record_header.modify_time_utc)
							{
								dict.Remove(entity.name.ToUpper());
							}
							else
							{
								changeList.Add(entity.name);
							}
						}
						if (changeList.Count > 0)
						{
							dataList.RemoveAll(m => changeList.Contains(m.name));
						}
						// Rows still in dict are those that are new or changed in the database.
						items = ctx.macrosmss.Where(m => dict.Keys.Contains(m.name)).OrderBy(m => m.name).ToList();
					}
					else
					{
						items = ctx.macrosmss.OrderBy(m => m.name).ToList();
					}
					items.ForEach(x => {
						if ((x.macrosmsitems != null) && (x.macrosmsitems.Count > 0))
						{
							var additionals = x.macrosmsitems.ToList();
							// Clearing each child's parent reference and copying the collection
							// into a list detaches the graph from the context, presumably for
							// serialization.
							additionals.ForEach(m => m.parent = null);
							x.macrosmsitems = additionals;
						}
						else
						{
							x.macrosmsitems = null;
						}
					});
					if ((dataList != null) && (dataList.Count > 0))
					{
						items.AddRange(dataList);
						// Kept and reloaded entries are merged and re-sorted by name, ignoring
						// case.
						items.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
					}
					// An empty result becomes null, not an empty list.
					return ((items != null) && (items.Count > 0)) ? items : null;
				}
			}
			catch (Exception e)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, e.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", e.StackTrace);
				throw;
			}
			return null;
		}

		/// <summary>
		/// Set macro list to database
		/// </summary>
		private bool SetEntityList(List<MacroSMSTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)
		{
			var bHasChange = false;
			try
			{
				// RowVersion is cleared so that incoming records are added as new rows.
				dataList?.ForEach(m => m.RowVersion = null);
				using (var ctx = AAM_COPIA.GetDbContext())
				{
					var items = ctx.macrosmss.ToList();
					if ((dataList == null) || (dataList.Count <= 0))
					{
						if (option != OmegaRestoreOption.OVERWRITE)
						{
							// With nothing to restore, only OVERWRITE empties the table; the other
							// options report true without any change.
							return true;
						}
						if (!bSimulate)
						{
							ctx.Database.ExecuteSqlCommand(string.Format("DELETE FROM {0}", GetSqlTableName()));
						}
						if (funcLogger != null)
						{
							funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***", null);
						}
					}
					else
					{
						if (names_to_restore != null)
						{
							// names_to_restore limits the restore to the named macros; null means
							// all of them.
							dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
						}
						var dict = new Dictionary<string, DateTime>();
						items.ForEach(m => dict[(m.name.ToUpper())] = m.record_header.modify_time_utc);
						// Maps the upper-cased incoming name to its original name when renamed, or
						// to an empty string when it replaces an existing row.
						var tempNames = new Dictionary<string, string>();
						int batchCount = 0;
						foreach (var entity in items)
						{
							var bDelete = false;
							var dupEntity = dataList.Where(m => string.Compare(m.name, entity.name, true) == 0).FirstOrDefault();
							if (dupEntity == null)
							{
								// An existing row with no incoming match is deleted only under
								// OVERWRITE and only if it is in the restore set.
								bDelete = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
							}
							else if (dupEntity.record_header.modify_time_utc != entity.record_header.modify_time_utc)
							{
								if (option == OmegaRestoreOption.RENAME)
								{
									// For example, incoming "Alpha" conflicting with a stored
									// "Alpha" becomes "Alpha_1", or "Alpha_2" if "Alpha_1" is
									// already stored or incoming.
									int no = 1;
									for (; ; no++)
									{
										var newValue = string.Format("{0}_{1}", dupEntity.name, no);
										if (!dict.ContainsKey(newValue.ToUpper()) && !dataList.Any(m => string.Compare(m.name, newValue, true) == 0))
										{
											tempNames[newValue.ToUpper()] = dupEntity.name;
											dupEntity.name = newValue;
											break;
										}
									}
								}
								else
								{
									tempNames[(dupEntity.name.ToUpper())] = string.Empty;
									bDelete = true;
								}
							}
							else
							{
								if (funcLogger != null)
								{
									funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, dupEntity.name, null);
								}
								// An identical timestamp means the record is unchanged, so it is
								// neither deleted nor inserted.
								dataList.Remove(dupEntity);
							}
							if (bDelete)
							{
								// Rows being replaced are not logged as deletions; their insert is
								// logged as UPDATE later.
								if (!tempNames.ContainsKey(entity.name.ToUpper()))
								{
									if (funcLogger != null)
									{
										funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
									}
								}
								if (!bSimulate)
								{
									ctx.macrosmss.Remove(entity);
									++batchCount;
									// Every batchSize removals are saved to keep each SaveChanges
									// bounded.
									if (batchCount >= batchSize)
									{
										ctx.SaveChanges();
										batchCount = 0;
									}
								}
								bHasChange = true;
							}
						}
						if (!bSimulate && (batchCount > 0))
						{
							ctx.SaveChanges();
							batchCount = 0;
						}
						foreach (var data in dataList)
						{
							// Except under OVERWRITE, records and their child items get fresh
							// uuids, and each child's mother_uuid is repointed to the new parent.
							if (option != OmegaRestoreOption.OVERWRITE)
							{
								data.uuid = Guid.NewGuid();
								data.macrosmsitems?.ToList().ForEach(m => {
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
									// A name missing from tempNames throws KeyNotFoundException,
									// and the catch below logs that record as INSERT; an empty
									// value logs UPDATE; otherwise RENAME is logged with the
									// former name.
									var key = tempNames[data.name.ToUpper()];
									if (string.IsNullOrEmpty(key))
									{
										if (funcLogger != null)
										{
											funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.UPDATE, data.name, null);
										}
									}
									else
									{
										if (funcLogger != null)
										{
											funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, key);
										}
									}
								}
								catch (Exception)
								{
									if (funcLogger != null)
									{
										funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name, null);
									}
								}
							}
							if (!bSimulate)
							{
								ctx.macrosmss.Add(data);
								++batchCount;
								if (batchCount >= batchSize)
								{
									ctx.SaveChanges();
									batchCount = 0;
								}
							}
							bHasChange = true;
						}
						// In simulation batchCount stays zero, so nothing is saved here.
						if (batchCount > 0)
						{
							ctx.SaveChanges();
							batchCount = 0;
						}
					}
				}
			}
			catch (Exception e)
			{
				// Failures are logged and swallowed, and the method returns whether any change had
				// been made so far.
				if (funcLogger != null)
				{
					funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, e.ExceptionSimpleToString(), null);
				}
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, e.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", e.StackTrace);
			}
			return bHasChange;
		}

		public override void SyncFromDatabase(bool bForced)
		{
			if (IsChanged(this) || bForced)
			{
				// A forced sync passes null so that the whole table is reloaded.
				this.macros = GetEntityList(bForced ? null : macros);
			}
		}

		public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
		{
			if (IsChanged(this) || bForced)
			{
				this.SetEntityList(this.macros, option, funcLogger, taskUuid, bSimulate, names_to_restore);
			}
		}

		#endregion Entity Methods
	}
}
