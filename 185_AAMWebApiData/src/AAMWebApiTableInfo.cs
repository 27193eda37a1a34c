/*
 * Holds a row count and a last-modified time that is set to UtcNow at construction.
 */
using DrareVel;
using System;
using DrasaRex;
namespace AAMWebApiData
{
    public class AAMWebApiTableInfo
    {
        public int rowCount { get; set; }
        public DateTime lastModifyUTC { get; set; } = DateTime.UtcNow;
    }
}
