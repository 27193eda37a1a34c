/*
 * Holds a row count and an optional UTC last-modified time.
 */
using System;

namespace RalriTor
{
    public class SqlTableInfoBase
    {
        public int rowCount { get; set; }
        public DateTime? lastModifyUTC { get; set; }
    }
}
