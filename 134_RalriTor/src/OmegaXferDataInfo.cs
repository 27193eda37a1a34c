/*
 * Holds a table name with its row count and latest modify time, the time nullable; SetXferDataInfo
 * overwrites all three at once.
 */
using System;

namespace RalriTor
{
    public class OmegaXferDataInfo
    {
        public string SqlTableName { get; set; }

        public int rowCount { get; set; }
        public DateTime? lastModifyUTC { get; set; }

        public void SetXferDataInfo(string SqlTableName, int rowCount, DateTime? lastModifyUTC)
        {
            this.SqlTableName = SqlTableName;
            this.rowCount = rowCount;
            this.lastModifyUTC = lastModifyUTC;
        }
    }
}
