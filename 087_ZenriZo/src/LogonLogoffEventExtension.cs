/*
 * Correlates a logoff record from the Windows event stream with the logon row stored for the same
 * session. DoCorrelateOneLogoffEvent picks a path from the runtime type of the connection. For SQL
 * Server it only extracts the logon ID and passes it with the event fields to a stored procedure
 * built from schema, prefix and sharding suffix. For SQLite and SQL Server Compact it works
 * inline: GetLogonId gives the logon ID and a WHERE clause, the newest matching logon row at or
 * before the logoff time gets its logoff time set, and a RemoteInteractive logon also adds a host
 * session row. Unsupported event IDs or short UserData raise MyUserException before any command
 * runs.
 */
using System;
using System.Linq;
using System.Reflection;
using log4net;
using System.Data.SqlClient;
using ObleDor;
using DrareVel;
using System.Data.SQLite;
using System.Data.SqlServerCe;
using System.Data.Common;
using System.Data;

namespace ZenriZo
{
	/// <summary>
	/// Stateless extension methods on RawWinEvent; the only shared member is the logger, so the
	/// methods can be called from any thread that owns its own connection.
	/// </summary>
	static public class LogonLogoffEventExtension
	{
        #region Member Data

        /// <summary>
        /// Logger named after the declaring type; in this class it only reports logoff events whose
        /// logon row could not be found.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        #region Public Properties

        /// <summary>
        /// True for exactly the four IDs GetLogonId accepts, so callers can filter with it first
        /// and avoid the exception GetLogonId throws for every other ID.
        /// </summary>
        public static bool IsLogoffEvents(this RawWinEvent pEvent)
        {
            return (pEvent.EventId == 538 ||
                pEvent.EventId == 551 ||
                pEvent.EventId == 4634 ||
                pEvent.EventId == 4647);
        }

        // Function to get Logon ID from event data
        public static string GetLogonId(this RawWinEvent pEvent, string szMachine, out string filter)
        {
            filter = string.Empty;

            // Pick the Logon ID from the event data
            string logonId = string.Empty;
            // Older-style logoff: the logon ID sits at UserData index 2, and the matching logon
            // rows are those with event ID 528 or 540.
            if (pEvent.EventId == 538)
            {
                if ((pEvent.UserData == null) || (pEvent.UserData.Length < 4))
                {
                    throw new MyUserException(
                        "Missing Logon ID in event (Id: {0}, {1}) of server '{2}'", 
                        pEvent.EventId, 
                        pEvent.EventTimeUtc.ToString("yyyy-MM-dd HH:mm:ss"),
                        szMachine);
                }
                logonId = pEvent.UserData[2];

                // With the names filled in this reads "MACHINE_VC256 = @MACHINE_VC256 AND
                // EVENT_ID_INT in (528, 540) AND LOGON_ID_VC256 = @LOGON_ID_VC256 AND
                // EVENT_TIME_UTC <= @EVENT_TIME_UTC"; the three @ names are the ones both inline
                // callers bind, so renaming a column here means renaming the bound parameter too.
                filter = string.Format("{0} = @{0} AND {1} in (528, 540) AND {2} = @{2} AND {3} <= @{3}",
                    "MACHINE_VC256",
                    "EVENT_ID_INT",
                    "LOGON_ID_VC256",
                    "EVENT_TIME_UTC");
            }
            else if (pEvent.EventId == 551)
            {
                // Here three entries are enough because index 2 is the last one read.
                if ((pEvent.UserData == null) || (pEvent.UserData.Length < 3))
                {
                    throw new MyUserException(
                        "Missing Logon ID in event (Id: {0}, {1}) of server '{2}'",
                        pEvent.EventId,
                        pEvent.EventTimeUtc.ToString("yyyy-MM-dd HH:mm:ss"),
                        szMachine);
                }
                logonId = pEvent.UserData[2];

                filter = string.Format("{0} = @{0} AND {1} in (528, 540) AND {2} = @{2} AND {3} <= @{3}",
                    "MACHINE_VC256",
                    "EVENT_ID_INT",
                    "LOGON_ID_VC256",
                    "EVENT_TIME_UTC");
            }
            else if (pEvent.EventId == 4647)
            {
                if ((pEvent.UserData == null) || (pEvent.UserData.Length < 4))
                {
                    throw new MyUserException(
                        "Missing Logon ID in event (Id: {0}, {1}) of server '{2}'",
                        pEvent.EventId,
                        pEvent.EventTimeUtc.ToString("yyyy-MM-dd HH:mm:ss"),
                        szMachine);
                }
                // Newer-style IDs carry the logon ID one slot later, at index 3.
                logonId = pEvent.UserData[3];

                // Newer-style logoffs match only logon rows with event ID 4624; the event IDs are
                // written into the text, so they need no parameter.
                filter = string.Format("{0} = @{0} AND {1} = 4624 AND {2} = @{2} AND {3} <= @{3}",
                    "MACHINE_VC256",
                    "EVENT_ID_INT",
                    "LOGON_ID_VC256",
                    "EVENT_TIME_UTC");
            } 
            else if (pEvent.EventId == 4634)
            {
                // This branch demands at least five UserData entries before reading index 3.
                if ((pEvent.UserData == null) || (pEvent.UserData.Length < 5))
                {
                    throw new MyUserException(
                        "Missing Logon ID in event (Id: {0}, {1}) of server '{2}'",
                        pEvent.EventId,
                        pEvent.EventTimeUtc.ToString("yyyy-MM-dd HH:mm:ss"),
                        szMachine);
                }
                logonId = pEvent.UserData[3];

                filter = string.Format("{0} = @{0} AND {1} = 4624 AND {2} = @{2} AND {3} <= @{3}",
                    "MACHINE_VC256",
                    "EVENT_ID_INT",
                    "LOGON_ID_VC256",
                    "EVENT_TIME_UTC");
            } 
            else
            {
                // Any other event ID ends here, so GetLogonId never returns for an ID that
                // IsLogoffEvents rejects.
                throw new MyUserException(
                    "Unexpected logoff event (Id: {0}, {1}) of server '{2}'",
                    pEvent.EventId,
                    pEvent.EventTimeUtc.ToString("yyyy-MM-dd HH:mm:ss"),
                    szMachine);
            }

            // Always one of the UserData strings, since every branch that reaches this line
            // assigned it; it may still be null or empty if that entry was.
            return logonId;
        }

        /// <summary>
        /// The filter from GetLogonId is unused on this path; the call is kept for its logon ID and
        /// for its checks, which throw before any command is built.
        /// </summary>
        private static int DoSqlSPInsertLogoffEvent(this RawWinEvent pEvent, string szSchema, string szSQLTablePrefix, string szShardingSufix, string szMachine, SqlConnection conn)
        {
            String filter;
            string logonId = GetLogonId(pEvent, szMachine, out filter);

            // A null or empty schema falls back to dbo, so the procedure name always has two
            // bracketed parts.
            if (String.IsNullOrEmpty(szSchema)) szSchema = "dbo";

            // Prefix and suffix are upper-cased and wrapped around a fixed name: schema "audit",
            // prefix "ab_" and suffix "_s1" give [audit].[AB_UPDATE_LOGON_LOGOFF_S1].
            using (var sqlCmd = new SqlCommand(
                String.Format("[{0}].[{1}UPDATE_LOGON_LOGOFF{2}]", szSchema, szSQLTablePrefix.ToUpper(), szShardingSufix.ToUpper()), conn))
            {
                sqlCmd.CommandType = CommandType.StoredProcedure;

                // The seven parameter names and types must match the stored procedure's signature;
                // text values are declared as NVarChar(256).
                sqlCmd.Parameters.Add("@core_uuid", System.Data.SqlDbType.UniqueIdentifier).Value = pEvent.CoreUUID;
                sqlCmd.Parameters.Add("@machine", System.Data.SqlDbType.NVarChar, 256).Value = szMachine;
                sqlCmd.Parameters.Add("@event_id", System.Data.SqlDbType.Int).Value = pEvent.EventId;
                sqlCmd.Parameters.Add("@event_time_utc", System.Data.SqlDbType.DateTime).Value = pEvent.EventTimeUtc;
                sqlCmd.Parameters.Add("@event_severity", System.Data.SqlDbType.Int).Value = pEvent.EventSeverity;
                sqlCmd.Parameters.Add("@source", System.Data.SqlDbType.NVarChar, 256).Value = pEvent.EventSource;
                sqlCmd.Parameters.Add("@logon_id", System.Data.SqlDbType.NVarChar, 256).Value = logonId;

                // Returns the affected-row count SQL Server reports for the procedure, unlike the
                // inline paths, which return only 0 or 1.
                return sqlCmd.ExecuteNonQuery();
            }
        }

        // Function to insert Logoff event into SQLite database
        private static int DoSqliteInsertLogoffEvent(this RawWinEvent pEvent, string szSQLTablePrefix, string szMachine, SQLiteConnection conn)
        {
            // With prefix "ab_" this starts "select UUID, CLIENT_HOST_NAME_VC256,
            // CLIENT_MC_NAME_VC256, LOGON_TYPE_VC256, USERNAME_VC256, DOMAIN_VC256 from
            // AB_AUDIT_LOGON_LOGOFF where ", ready for the filter to be appended.
            string sql = string.Format("select UUID, {2}, {3}, {4}, {5}, {6} from {0}{1} where ",
                szSQLTablePrefix.ToUpper(),
                "AUDIT_LOGON_LOGOFF",
                "CLIENT_HOST_NAME_VC256",
                "CLIENT_MC_NAME_VC256",
                "LOGON_TYPE_VC256",
                "USERNAME_VC256",
                "DOMAIN_VC256");

            String filter;
            string logonId = GetLogonId(pEvent, szMachine, out filter);

            // The filter completes the WHERE clause; descending time order is appended when the
            // command is created, so the first row read is the latest qualifying logon.
            sql += filter;

            // Variables to store the matching logon information
            Guid logonEventUUID = Guid.Empty;
            // These keep their empty defaults only until a row is read; if none is read the method
            // returns before using them.
            string logonType = string.Empty;
            string hostname = string.Empty;
            string mcname = string.Empty;
            string username = string.Empty;
            string domain = string.Empty;
            string sessionname = string.Empty;
            
            // Retrieve the matching logon event
            using (SQLiteCommand cmd = new SQLiteCommand(sql + " order by EVENT_TIME_UTC desc", conn))
            {
                cmd.Prepare();

                // Binds the three placeholders the filter uses; the logoff time is the upper
                // bound, so a logon recorded after the logoff is never matched.
                cmd.Parameters.Add("@MACHINE_VC256", DbType.String).Value = szMachine;
                cmd.Parameters.Add("@LOGON_ID_VC256", DbType.String).Value = logonId;
                cmd.Parameters.Add("@EVENT_TIME_UTC", DbType.DateTime).Value = pEvent.EventTimeUtc;

                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    // Only the first row is taken, and break stops the loop; with the descending
                    // order that row is the most recent logon for this machine and logon ID.
                    while (reader.Read())
                    {
                        // The UUID column must come back as a Guid for this cast; the text columns
                        // use as string, so a DBNull there becomes null instead of throwing.
                        logonEventUUID = (Guid)reader["UUID"];
                        logonType = reader["LOGON_TYPE_VC256"] as string;
                        hostname = reader["CLIENT_HOST_NAME_VC256"] as string;
                        mcname = reader["CLIENT_MC_NAME_VC256"] as string;
                        username = reader["USERNAME_VC256"] as string;
                        domain = reader["DOMAIN_VC256"] as string;
                        break;
                    }
                }
            }

            // Guid.Empty doubles as the not-found marker, since it is only replaced when a row was
            // read.
            if(logonEventUUID == Guid.Empty)
            {
                log.WarnFormat("Could not find matching logon event for event (Id: {0}, {1})",
                        pEvent.EventId,
                        pEvent.EventTimeUtc.ToString("yyyy-MM-dd HH:mm:ss"));
                // Nothing was written, so the method returns 0, which lets the caller tell an
                // unmatched logoff from a correlated one.
                return 0;
            }

            // Set the logoff time on the matching logon event
            sql = string.Format("update {0}{1} set {2} = @{2} where UUID = @UUID",
                szSQLTablePrefix.ToUpper(),
                "AUDIT_LOGON_LOGOFF",
                "LOGOFF_EVENT_TIME_UTC");

            // Stamps the logoff time onto the matched logon row by UUID; a later logoff for the
            // same logon overwrites an earlier stamp.
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn)) {
				cmd.Prepare();

				cmd.Parameters.Add("@LOGOFF_EVENT_TIME_UTC", DbType.DateTime).Value = pEvent.EventTimeUtc;
				cmd.Parameters.Add("@UUID", DbType.Guid).Value = logonEventUUID;

				// The update's row count is not checked; once this runs the method reports 1.
				cmd.ExecuteNonQuery();
			}

            // Check if logon is a remote interactive logon
            if (string.Compare("RemoteInteractive", logonType, true) == 0)
            {
                // Insert host session information into SQLite database
                sql = "insert into " + szSQLTablePrefix.ToUpper() +
                    "AUDIT_HOST_SESSION" + " (";
				// Column list and values list are built in the same order, and each placeholder
				// name equals its column name with @ in front.
				sql += "UUID" + ", ";
				sql += "CORE_UUID" + ", ";
                sql += "MACHINE_VC256" + ", ";
                sql += "EVENT_ID_INT" + ", ";
                sql += "EVENT_TIME_UTC" + ", ";
                sql += "EVENT_SEVERITY_INT" + ", ";
                sql += "SOURCE_VC256" + ", ";
                sql += "REMARKS_TX1024" + ", ";
                sql += "USER_NAME_VC256" + ", ";
                sql += "DOMAIN_VC256" + ", ";
				sql += "LOGON_ID_VC256" + ", ";
				sql += "SESSION_NAME_VC256" + ", ";
                sql += "CLIENT_NAME_VC256" + ", ";
                sql += "CLIENT_ADDRESS_VC256" + ")";
                sql += " values (";
				sql += "@" + "UUID" + ", ";
				sql += "@" + "CORE_UUID" + ", ";
                sql += "@" + "MACHINE_VC256" + ", ";
                sql += "@" + "EVENT_ID_INT" + ", ";
                sql += "@" + "EVENT_TIME_UTC" + ", ";
                sql += "@" + "EVENT_SEVERITY_INT" + ", ";
                sql += "@" + "SOURCE_VC256" + ", ";
                sql += "@" + "REMARKS_TX1024" + ", ";
                sql += "@" + "USER_NAME_VC256" + ", ";
                sql += "@" + "DOMAIN_VC256" + ", ";
				sql += "@" + "LOGON_ID_VC256" + ", ";
				sql += "@" + "SESSION_NAME_VC256" + ", ";
                sql += "@" + "CLIENT_NAME_VC256" + ", ";
                sql += "@" + "CLIENT_ADDRESS_VC256" + ")";
                // Remarks by ID: 538 gives "User Logoff", 551 and 4647 give "User initiated
                // logoff", and the fallback text can only be reached by 4634 here.
                string remarks = pEvent.EventId == 538 ? "User Logoff" :
                    (pEvent.EventId == 551 ? "User initiated logoff" :
                    (pEvent.EventId == 4647 ? "User initiated logoff" : "An account was logged off"));

                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    cmd.Prepare();

                    // The session row gets its own new sequential GUID, separate from the UUID of
                    // the logon row it was derived from.
                    cmd.Parameters.Add("@UUID", DbType.Guid).Value = Utilities.NewSequentialGuid();
                    cmd.Parameters.Add("@CORE_UUID", DbType.Guid).Value = pEvent.CoreUUID;
                    cmd.Parameters.Add("@MACHINE_VC256", DbType.String).Value = szMachine;
                    cmd.Parameters.Add("@EVENT_ID_INT", DbType.Int32).Value = pEvent.EventId;
                    cmd.Parameters.Add("@EVENT_TIME_UTC", DbType.DateTime).Value = pEvent.EventTimeUtc;
                    cmd.Parameters.Add("@EVENT_SEVERITY_INT", DbType.Int32).Value = pEvent.EventSeverity;
                    cmd.Parameters.Add("@SOURCE_VC256", DbType.String).Value = pEvent.EventSource;
                    cmd.Parameters.Add("@REMARKS_TX1024", DbType.String).Value = remarks;
                    cmd.Parameters.Add("@USER_NAME_VC256", DbType.String).Value = username;
                    cmd.Parameters.Add("@DOMAIN_VC256", DbType.String).Value = domain;
                    cmd.Parameters.Add("@LOGON_ID_VC256", DbType.String).Value = logonId;
                    cmd.Parameters.Add("@SESSION_NAME_VC256", DbType.String).Value = sessionname;
                    // The logon row's client host name fills CLIENT_NAME_VC256 and its
                    // CLIENT_MC_NAME_VC256 value fills CLIENT_ADDRESS_VC256.
                    cmd.Parameters.Add("@CLIENT_NAME_VC256", DbType.String).Value = hostname;
                    cmd.Parameters.Add("@CLIENT_ADDRESS_VC256", DbType.String).Value = mcname;

                    cmd.ExecuteNonQuery();
                }
            }

            // Returns 1 whenever a logon row was matched and updated, whether or not a host
            // session row was also inserted.
            return 1;
        }

        // Function to insert Logoff event into SqlCe database
        private static int DoSqlCeInsertLogoffEvent(this RawWinEvent pEvent, string szSQLTablePrefix, string szMachine, SqlCeConnection conn)
        {
            // Same SQL text as the SQLite path, so both embedded stores need the same table and
            // column names under the prefix.
            string sql = string.Format("select UUID, {2}, {3}, {4}, {5}, {6} from {0}{1} where ",
                szSQLTablePrefix.ToUpper(),
                "AUDIT_LOGON_LOGOFF",
                "CLIENT_HOST_NAME_VC256",
                "CLIENT_MC_NAME_VC256",
                "LOGON_TYPE_VC256",
                "USERNAME_VC256",
                "DOMAIN_VC256");

            String filter;
            string logonId = GetLogonId(pEvent, szMachine, out filter);

            sql += filter;

            // Variables to store the matching logon information
            Guid logonEventUUID = Guid.Empty;
            string logonType = string.Empty;
            string hostname = string.Empty;
            string mcname = string.Empty;
            string username = string.Empty;
            string domain = string.Empty;
            string sessionname = string.Empty;

            // Retrieve the matching logon event
            using (SqlCeCommand cmd = new SqlCeCommand(sql + " order by EVENT_TIME_UTC desc", conn))
            {
                cmd.Prepare();

                // AddWithValue infers each parameter type from the CLR value; the names match the
                // placeholders in the filter.
                cmd.Parameters.AddWithValue("@MACHINE_VC256", szMachine);
                cmd.Parameters.AddWithValue("@LOGON_ID_VC256", logonId);
                cmd.Parameters.AddWithValue("@EVENT_TIME_UTC", pEvent.EventTimeUtc);

                using (SqlCeDataReader reader = cmd.ExecuteReader())
                {
                    // As in the SQLite path, only the newest qualifying row is read before break.
                    while (reader.Read())
                    {
                        logonEventUUID = (Guid)reader["UUID"];
                        logonType = reader["LOGON_TYPE_VC256"] as string;
                        hostname = reader["CLIENT_HOST_NAME_VC256"] as string;
                        mcname = reader["CLIENT_MC_NAME_VC256"] as string;
                        username = reader["USERNAME_VC256"] as string;
                        domain = reader["DOMAIN_VC256"] as string;
                        break;
                    }
                }
            }

            // An unmatched logoff is logged as a warning and counted as 0 instead of raising an
            // error.
            if (logonEventUUID == Guid.Empty)
            {
                log.WarnFormat("Could not find matching logon event for event (Id: {0}, {1})",
                        pEvent.EventId,
                        pEvent.EventTimeUtc.ToString("yyyy-MM-dd HH:mm:ss"));
                return 0;
            }

            // Set the logoff time on the matching logon event
            sql = string.Format("update {0}{1} set {2} = @{2} where UUID = @UUID",
                szSQLTablePrefix.ToUpper(),
                "AUDIT_LOGON_LOGOFF",
                "LOGOFF_EVENT_TIME_UTC");

            // Writes the logoff time onto the logon row picked above, keyed by its UUID.
            using (SqlCeCommand cmd = new SqlCeCommand(sql, conn))
            {
                cmd.Prepare();

                cmd.Parameters.AddWithValue("@LOGOFF_EVENT_TIME_UTC", DbType.DateTime).Value = pEvent.EventTimeUtc;
                cmd.Parameters.AddWithValue("@UUID", DbType.Guid).Value = logonEventUUID;

                cmd.ExecuteNonQuery();
            }

            // Check if logon is a remote interactive logon
            if (string.Compare("RemoteInteractive", logonType, true) == 0)
            {
                // Insert host session information into SqlCe database
                sql = "insert into " + szSQLTablePrefix.ToUpper() +
                    "AUDIT_HOST_SESSION" + " (";
                // Fourteen columns; the values list below must keep this order and count.
                sql += "UUID" + ", ";
                sql += "CORE_UUID" + ", ";
                sql += "MACHINE_VC256" + ", ";
                sql += "EVENT_ID_INT" + ", ";
                sql += "EVENT_TIME_UTC" + ", ";
                sql += "EVENT_SEVERITY_INT" + ", ";
                sql += "SOURCE_VC256" + ", ";
                sql += "REMARKS_TX1024" + ", ";
                sql += "USER_NAME_VC256" + ", ";
                sql += "DOMAIN_VC256" + ", ";
                sql += "LOGON_ID_VC256" + ", ";
                sql += "SESSION_NAME_VC256" + ", ";
                sql += "CLIENT_NAME_VC256" + ", ";
                sql += "CLIENT_ADDRESS_VC256" + ")";
                sql += " values (";
                sql += "@" + "UUID" + ", ";
                sql += "@" + "CORE_UUID" + ", ";
                sql += "@" + "MACHINE_VC256" + ", ";
                sql += "@" + "EVENT_ID_INT" + ", ";
                sql += "@" + "EVENT_TIME_UTC" + ", ";
                sql += "@" + "EVENT_SEVERITY_INT" + ", ";
                sql += "@" + "SOURCE_VC256" + ", ";
                sql += "@" + "REMARKS_TX1024" + ", ";
                sql += "@" + "USER_NAME_VC256" + ", ";
                sql += "@" + "DOMAIN_VC256" + ", ";
                sql += "@" + "LOGON_ID_VC256" + ", ";
                sql += "@" + "SESSION_NAME_VC256" + ", ";
                sql += "@" + "CLIENT_NAME_VC256" + ", ";
                sql += "@" + "CLIENT_ADDRESS_VC256" + ")";
                // Same ID-to-remark mapping as the SQLite path, so rows look alike across both
                // embedded stores.
                string remarks = pEvent.EventId == 538 ? "User Logoff" :
                    (pEvent.EventId == 551 ? "User initiated logoff" :
                    (pEvent.EventId == 4647 ? "User initiated logoff" :"An account was logged off"));

                using (SqlCeCommand cmd = new SqlCeCommand(sql, conn))
                {
                    cmd.Prepare();

                    // A fresh sequential GUID keys the new session row.
                    cmd.Parameters.AddWithValue("@UUID", Utilities.NewSequentialGuid());
                    cmd.Parameters.AddWithValue("@CORE_UUID", pEvent.CoreUUID);
                    cmd.Parameters.AddWithValue("@MACHINE_VC256", szMachine);
                    cmd.Parameters.AddWithValue("@EVENT_ID_INT", pEvent.EventId);
                    cmd.Parameters.AddWithValue("@EVENT_TIME_UTC", pEvent.EventTimeUtc);
                    cmd.Parameters.AddWithValue("@EVENT_SEVERITY_INT", pEvent.EventSeverity);
                    cmd.Parameters.AddWithValue("@SOURCE_VC256", pEvent.EventSource);
                    cmd.Parameters.AddWithValue("@REMARKS_TX1024", remarks);
                    cmd.Parameters.AddWithValue("@USER_NAME_VC256", username);
                    cmd.Parameters.AddWithValue("@DOMAIN_VC256", domain);
                    cmd.Parameters.AddWithValue("@LOGON_ID_VC256", logonId);
                    cmd.Parameters.AddWithValue("@SESSION_NAME_VC256", sessionname);
                    cmd.Parameters.AddWithValue("@CLIENT_NAME_VC256", hostname);
                    cmd.Parameters.AddWithValue("@CLIENT_ADDRESS_VC256", mcname);

                    cmd.ExecuteNonQuery();
                }
            }

            // The result is 1 for any matched logon, with or without a session insert.
            return 1;
        }

        #endregion

        // Function to correlate a Logoff event with its logon event in the database
        public static int DoCorrelateOneLogoffEvent(this RawWinEvent pEvent, string szMachine, string szSchema, string szSQLTablePrefix, string szShardingSufix, DbConnection conn)
        {
            // Chooses the path from the runtime type of the connection; any DbConnection outside
            // these three providers raises MyUserException and nothing is written.
            switch (conn)
            {
                case SqlConnection sqlConn:
                    // The machine name moves to a different position in this call's argument list
                    // than in the public signature, so keep the order when editing.
                    return DoSqlSPInsertLogoffEvent(pEvent, szSchema, szSQLTablePrefix, szShardingSufix, szMachine, sqlConn);
                case SQLiteConnection sqlLiteConn:
                    return DoSqliteInsertLogoffEvent(pEvent, szSQLTablePrefix, szMachine, sqlLiteConn);
                case SqlCeConnection sqlCeConn:
                    return DoSqlCeInsertLogoffEvent(pEvent, szSQLTablePrefix, szMachine, sqlCeConn);
                default:
                    throw new MyUserException("Unknown SQL Connection Type");
            }
        }
    }
}
