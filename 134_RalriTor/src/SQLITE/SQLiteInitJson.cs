using System;

namespace RalriTor.SQLITE
{
    public class SQLiteInitJson : COPIA_InitExtra
    {
        public string database { get; set; }

        /// <summary>
        /// Builds a sqlite connect string using a client side configuration file.
        /// </summary>
        /// <returns></returns>
        public string MakeConnectionString()
        {
            return string.Format("Data Source={0};BinaryGUID=False;DateTimeKind=Utc;foreign keys=true;", database); 
        }
    }
}
