/*
 * Moves user macro records between the database and the serializable `macros` list, in both
 * directions. SyncFromDatabase refreshes the list through GetEntityList, which keeps in-memory
 * entries whose timestamps still match the database and reloads the rest. SyncToDatabase hands the
 * list to SetEntityList, which compares each database row with the incoming data by
 * case-insensitive name and modify time. It then deletes, keeps, renames or replaces rows
 * according to the restore option, and reports each action through the logger callback. Both sync
 * paths run only when IsChanged reports a change or the caller forces them.
 */
using AAM_DAL;
using AAM_DATA;
using AAM_DATA.Models;
using DrareVel;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Reflection;
using RalriTor;
using RalriTor.Helper;

namespace AAMHelper.XferData
{
  public class MacroUserXferDataJson : AAMXferDataJson
  {
    // *******************************  STATIC ***************************** //
    private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    // *******************************  PROPERTIES ************************* //
    public List<MacroUserTable> macros { get; set; }

    // *******************************  METHODS  *************************** //
    public override String GetSqlTableName()
    {
      return "VALNEVO_AAM_MACRO_USER";
    }

    public override string GetCategory()
    {
      return "User Macro";
    }

    /// <summary>
    /// Projects each macro to a name plus its record-header audit fields for selection; `objects`
    /// is null when `macros` is null.
    /// </summary>
    public override ImportSelection GetDataRecords()
    {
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

    /// <summary>
    /// Merges the cached list with the database. Example: database has A(t1), B(t2), D; list has
    /// A(t1), B(t3), C. C is dropped as absent, A is kept from memory, B is reloaded, D is loaded,
    /// giving A, B, D. Returns null when nothing remains.
    /// </summary>
    private List<MacroUserTable> GetEntityList(List<MacroUserTable> dataList)
    {
      try
      {
        using (AAM_DATA.AAM_DataContext db = AAM_DAL.AAM_COPIA.GetDbContext())
        {
          List<MacroUserTable> entityList;
          if (dataList != null && dataList.Count > 0)
          {
            // Upper-cased database name to modify time; keys still left here afterwards are the
            // rows that get reloaded from the database.
            Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
            db.macrousers.Select(m => new { name = m.name, modify_time_utc = m.record_header.modify_time_utc }).ToList().ForEach(m =>
            {
              dict[m.name.ToUpper()] = m.modify_time_utc;
            });
            // Cached entries whose name no longer exists in the database are discarded.
            dataList.RemoveAll(m =>
            {
              return !dict.ContainsKey(m.name.ToUpper());
            });
            List<String> changeList = new List<String>();
            foreach (var t in dataList)
            {
              // A matching timestamp keeps the in-memory object and removes the name from the
              // reload set; a mismatch marks it so the database copy wins.
              if (dict[t.name.ToUpper()] == t.record_header.modify_time_utc)
              {
                dict.Remove(t.name.ToUpper());
              }
              else
              {
                changeList.Add(t.name);
              }
            }
            if (changeList.Count > 0)
            {
              dataList.RemoveAll(m =>
              {
                return changeList.Contains(m.name);
              });
            }
            entityList = db.macrousers.Where(m => dict.Keys.Contains<string>(m.name)).OrderBy(m => m.name).ToList();
          }
          else
          {
            // An empty or null list (forced sync) loads every row.
            entityList = db.macrousers.OrderBy(m => m.name).ToList();
          }

          if (dataList != null && dataList.Count > 0)
          {
            entityList.AddRange(dataList);
            // Re-sorts case-insensitively because kept in-memory entries were appended after the
            // ordered database rows.
            entityList.Sort((m1, m2) => String.Compare(m1.name, m2.name, true));
          }
          return entityList.Count > 0 ? entityList : null;
        }
      }
      catch (Exception ex)
      {
        // Handle Exception
        log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
        throw;
      }

      return null;
    }

    /// <summary>
    /// Applies the incoming list to the table; returns true once any row is deleted or inserted,
    /// and swallows exceptions after logging them, so a partial batch may already be saved.
    /// </summary>
    private bool SetEntityList(List<MacroUserTable> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<String> names_to_restore, int batchSize = 100)
    {
      var bRet = false;

      try
      {
        // Cleared so inserted entities carry no stale concurrency token.
        dataList?.ForEach(m => { m.RowVersion = null; });

        using (AAM_DATA.AAM_DataContext db = AAM_DAL.AAM_COPIA.GetDbContext())
        {
          var entityList = db.macrousers.ToList();
          if (dataList == null || dataList.Count <= 0)
          {
            // With nothing to restore, only OVERWRITE has an effect: it empties the whole table.
            if (option != OmegaRestoreOption.OVERWRITE)
            {
              return true;
            }

            if (!bSimulate)
            {
              db.Database.ExecuteSqlCommand($"DELETE FROM {GetSqlTableName()}");
            }
            funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, "*** ALL RECORDS ***", null);
          }
          else
          {
            if (names_to_restore != null)
            {
              // Selection by exact, case-sensitive name.
              dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
            }

            Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
            entityList.ForEach(m => { dict[m.name.ToUpper()] = m.record_header.modify_time_utc; });

            int iBatch = 0;
            Dictionary<string, string> newNameDict = new Dictionary<string, string>();
            foreach (var entity in entityList)
            {
              bool bRestore = false;

              // Incoming entries are matched to database rows ignoring case.
              var qry = dataList.Where(m => (String.Compare(m.name, entity.name, true) == 0));
              MacroUserTable data = qry.FirstOrDefault();
              if (data == null)
              {
                // A row absent from the incoming data is deleted only under OVERWRITE, and only if
                // it is selected or no selection was given.
                bRestore = (option == OmegaRestoreOption.OVERWRITE && (names_to_restore == null || names_to_restore.Contains(entity.name)));
              }
              else if (data.record_header.modify_time_utc != entity.record_header.modify_time_utc)
              {
                if (option == OmegaRestoreOption.RENAME)
                {
                  // Tries suffixes from _1 upward until the name is free in both the database and
                  // the incoming list; e.g. with Foo and Foo_1 present, Foo becomes Foo_2. The
                  // database row is left untouched.
                  for (int i = 1; ; i++)
                  {
                    String newName = $"{data.name}_{i}";
                    if (!dict.ContainsKey(newName.ToUpper()) && !dataList.Any(d => String.Compare(d.name, newName, true) == 0))
                    {
                      // Keep Both if Non-Conflict New Name can be generated
                      newNameDict[newName] = data.name;
                      data.name = newName;
                      break;
                    }
                  }
                }
                else
                {
                  // An empty value marks a replaced row: the database copy is deleted and the
                  // incoming copy inserted, logged as INSERT.
                  newNameDict[data.name] = string.Empty;
                  bRestore = true;
                }
              }
              else
              {
                if (funcLogger != null)
                {
                  funcLogger(taskUuid, GetCategory(), OmegaRestoreOperation.SKIPPED, data.name, null);
                }
                // An identical timestamp means nothing to do, so the entry is removed and won't be
                // inserted.
                dataList.Remove(data);
              }

              if (bRestore)
              {
                // Suppresses the DELETE log when this row is being replaced by an incoming entry
                // of the exact same name.
                if (!newNameDict.ContainsKey(entity.name))
                {
                  funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.DELETE, entity.name, null);
                }

                if (!bSimulate)
                {
                  db.macrousers.Remove(entity);
                  iBatch++;
                  // Deletions are flushed every batchSize changes; in simulation nothing is
                  // tracked, so iBatch stays zero.
                  if (iBatch >= batchSize)
                  {
                    db.SaveChanges();
                    iBatch = 0;
                  }
                }

                bRet = true;
              }
            }
            // Deletes are committed before inserts so a replaced name is free when its new copy is
            // added.
            if (!bSimulate && iBatch > 0)
            {
              db.SaveChanges();
              iBatch = 0;
            }

            // Everything left in dataList is inserted: replacements, renamed copies and names new
            // to the table.
            foreach (var data in dataList)
            {
              if (option != OmegaRestoreOption.OVERWRITE)
              {
                // Outside OVERWRITE a fresh uuid avoids colliding with the identity of kept rows.
                data.uuid = Guid.NewGuid();
              }

              data.record_header.md5_checksum = data.calculateCheckSum();
              data.RowVersion = null;
              if (funcLogger != null)
              {
                try
                {
                  // A non-empty value is the entry's name before renaming, so the log records old
                  // and new names.
                  var newName = newNameDict.ContainsKey(data.name) ? newNameDict[data.name] : string.Empty;
                  if (string.IsNullOrEmpty(newName))
                  {
                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.INSERT, data.name, null);
                  }
                  else
                  {
                    funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.RENAME, data.name, newName);
                  }
                }
                catch
                {
                  funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, data.name, null);
                }
              }

              if (!bSimulate)
              {
                db.macrousers.Add(data);
                iBatch++;
                if (iBatch >= batchSize)
                {
                  db.SaveChanges();
                  iBatch = 0;
                }
              }

              bRet = true;
            }

            if (iBatch > 0)
            {
              db.SaveChanges();
            }
          }
        }
      }
      catch (Exception ex)
      {
        funcLogger?.Invoke(taskUuid, GetCategory(), OmegaRestoreOperation.ERROR, ex.ExceptionSimpleToString(), null);

        // Handle Exception
        log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
      }

      return bRet;
    }

    public override void SyncFromDatabase(bool bForced)
    {
      // IsChanged is consulted first; bForced bypasses it.
      if (IsChanged(this) || bForced)
      {
        // Get Entity List
        macros = GetEntityList(bForced ? null : macros);
      }
    }

    public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<String> names_to_restore)
    {
      if (IsChanged(this) || bForced)
      {
        // Set Entity List
        SetEntityList(macros, option, funcLogger, taskUuid, bSimulate, names_to_restore);
      }
    }
  }
}
