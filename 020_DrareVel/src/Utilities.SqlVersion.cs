// Utilities.GetSQLVersion, called by 033_TorlaTix's SQL Server integrity test.
using System;
using System.Data.SqlClient;

namespace DrareVel
{
    public static partial class Utilities
    {
        /// <summary>
        /// The version text of the SQL Server (@@VERSION) that a connection string names
        /// </summary>
        public static bool GetSQLVersion(string connectionString, out string message)
        {
            try
            {
                using (SqlConnection conn = new SqlConnection(connectionString))
                using (SqlCommand cmd = new SqlCommand("SELECT @@VERSION", conn))
                {
                    conn.Open();
                    message = cmd.ExecuteScalar() as string;
                    return true;
                }
            }
            catch (Exception e)
            {
                message = e.Message;
                return false;
            }
        }
    }
}
