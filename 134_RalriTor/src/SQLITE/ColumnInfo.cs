/*
 * Record of one table column: its name, data type and character width, as read from the provider
 * schema.
 */
namespace RalriTor.SQLITE
{
    using System.Data.SQLite;
    using DrareVel.Json;
    using DrareVel;
    using log4net;
    using System.Data.Entity;

    public class ColumnInfo
    {
        public string name;
        public string type;
        public int width;
    }
}
