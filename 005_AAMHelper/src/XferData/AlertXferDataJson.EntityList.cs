using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using AAM_DAL;
using AAM_DATA;
using AAM_DATA.Models;
using DrareVel;

namespace AAMHelper.XferData
{
    public partial class AlertXferDataJson
    {
        // The alerts of one kind as the database holds them; with a list already read, only the entries changed
        // since (by modify time) are read again, the others kept
        private List<T> GetEntityList<T>(List<T> dataList) where T : AlertTable
        {
            using (AAM_DataContext db = AAM_COPIA.GetDbContext())
            {
                if (dataList == null || dataList.Count == 0)
                    return db.alerts.OfType<T>().AsNoTracking().ToList();

                var dict = db.alerts.OfType<T>().Select(m => new { m.name, m.record_header.modify_time_utc }).ToList()
                             .ToDictionary(m => m.name.ToUpper(), m => m.modify_time_utc);
                dataList.RemoveAll(m => !dict.TryGetValue(m.name.ToUpper(), out DateTime t) || t != m.record_header.modify_time_utc);
                foreach (var m in dataList)
                    dict.Remove(m.name.ToUpper());
                if (dict.Count > 0)
                {
                    var names = dict.Keys.ToList();
                    dataList.AddRange(db.alerts.OfType<T>().AsNoTracking().Where(m => names.Contains(m.name.ToUpper())).ToList());
                }
                return dataList;
            }
        }
    }
}
