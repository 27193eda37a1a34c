// Stand-in for Oracle's managed data provider (ODP.NET; not served here for net48): the connection-string builder
// (handed on to System.Data.Common.DbConnectionStringBuilder) and a connection whose Open reports that no Oracle
// client is present - the Oracle network protocol is not rebuilt here.
using System;
using System.Data.Common;

namespace Oracle.ManagedDataAccess.Client
{
    public class OracleConnectionStringBuilder : DbConnectionStringBuilder
    {
        public string UserID { get { return Get("User Id"); } set { this["User Id"] = value; } }
        public string Password { get { return Get("Password"); } set { this["Password"] = value; } }
        public string DataSource { get { return Get("Data Source"); } set { this["Data Source"] = value; } }

        private string Get(string key) { return TryGetValue(key, out object v) ? v as string : null; }
    }

    public class OracleConnection : IDisposable
    {
        public string ConnectionString { get; set; }
        public string ServerVersion { get; private set; }

        public void Open()
        {
            var csb = new OracleConnectionStringBuilder { ConnectionString = ConnectionString ?? string.Empty };
            throw new NotSupportedException($"No Oracle client in this build: cannot open '{csb.DataSource}'");
        }

        public void Dispose() { }
    }
}
