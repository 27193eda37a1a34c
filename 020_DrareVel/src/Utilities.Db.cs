using System;

namespace DrareVel
{
    public static partial class Utilities
    {
        /// <summary>
        /// Connection string as MakeConnectionString builds it, with the extra parameters of a COPIA init JSON
        /// (connectStringExtra) appended.
        /// </summary>
        public static string MakeConnectionString(SQLType sqlType, string server, string database, SQLMILogonOption? logonOption,
            string logon, string password, bool? trustServerCertificate, bool? encrypt, string connectStringExtra)
        {
            string connectionString = MakeConnectionString(sqlType, server, database, logonOption, logon, password, trustServerCertificate, encrypt);
            if (String.IsNullOrEmpty(connectStringExtra))
                return connectionString;
            return connectionString.TrimEnd(';') + ";" + connectStringExtra;
        }
    }
}
