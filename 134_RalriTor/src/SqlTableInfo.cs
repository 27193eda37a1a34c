/*
 * Tracks a table's row count and newest timestamp so callers can tell whether its contents changed
 * and whether a cached copy should be dropped. The constructor records backend, table and retire
 * interval, and for a positive interval sets an expiration time. SetInfo or the first IsChanged
 * call stores a baseline and marks the object initialized. IsChanged dispatches on sqlType to one
 * of three matching routines for SQLite, SQL Server Compact and SQL Server. Each runs a
 * count-and-max query, compares the result with the baseline, then overwrites it. Expiry counts as
 * a change and restarts the timer.
 */
using System;
using System.Linq;
using DrareVel;
using log4net;
using System.Data.SqlClient;
using System.Data.SQLite;
using System.Data.SqlServerCe;

namespace RalriTor
{
    /// <summary>
    /// The baseline fields rowCount and lastModifyUTC are inherited from SqlTableInfoBase. Each
    /// call to IsChanged reads and then replaces them, so one instance holds the state between
    /// polls.
    /// </summary>
    public class SqlTableInfo : SqlTableInfoBase
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Cache lifetime in minutes. Zero or negative disables expiry: every assignment of
        /// expirationTime is guarded by retireMinutes &gt; 0, and ShouldRetire then returns false.
        /// </summary>
        public int retireMinutes;
        /// <summary>
        /// Local time from DateTime.Now, not UTC; e.g. with retireMinutes 60, a baseline stored at
        /// 10:00 expires at 11:00.
        /// </summary>
        public DateTime? expirationTime;
        /// <summary>
        /// Chooses create_time_utc instead of modify_time_utc as the column whose maximum is
        /// tracked.
        /// </summary>
        public bool bUseCreateTime;
        /// <summary>
        /// False until SetInfo or the first IsChanged query stores a baseline. While false,
        /// IsChanged only records the values and reports no change.
        /// </summary>
        public bool bInitialized;

        /// <summary>
        /// The expiry timer starts at construction, so a table that is never queried can still
        /// retire through ShouldRetire.
        /// </summary>
        public SqlTableInfo(SQLType sqlType, string connectionString, string schema, string sqlTable, bool useCreateTime = false, int retireMinutes = 60)
        {
            this.sqlType = sqlType;
            this.connectionString = connectionString;
            this.schema = schema;
            this.sqlTable = sqlTable;
            this.bUseCreateTime = useCreateTime;
            this.retireMinutes = retireMinutes;
            if (retireMinutes > 0)
            {
                expirationTime = DateTime.Now + TimeSpan.FromMinutes(retireMinutes);
            }
        }

        public SQLType sqlType { get; set; }
        public string connectionString { get; set; }
        public string schema { get; set; }
        public string sqlTable { get; set; }
        public string filter { get; set; }
        /// <summary>
        /// Without a schema the bare table name is returned unquoted. With one, both parts are
        /// bracketed; e.g. schema dbo and table Items give [dbo].[Items].
        /// </summary>
        public string FullSqlTable
        {
            get 
            {
                if (string.IsNullOrEmpty(schema))
                {
                    return sqlTable;
                }
                return string.Format("[{0}].[{1}]", this.schema, this.sqlTable); 
            }
        }

        /// <summary>
        /// Supplies a baseline from outside and restarts the expiry timer. The next IsChanged then
        /// compares against these values instead of only storing them.
        /// </summary>
        public void SetInfo(int rowCount, DateTime lastModifyUtc)
        {
            this.rowCount = rowCount;
            this.lastModifyUTC = lastModifyUtc;
            if (retireMinutes > 0)
            {
                expirationTime = DateTime.Now + TimeSpan.FromMinutes(retireMinutes);
            }
            bInitialized = true;
        }

        /// <summary>
        /// Check if it is time to retire cached SqlTable
        /// </summary>
        /// <returns>True if it is time to retire</returns>
        public bool ShouldRetire()
        {
            // The && short-circuits, so expirationTime is only dereferenced when retireMinutes is
            // positive, the condition under which it is assigned.
            return retireMinutes > 0 && DateTime.Now >= expirationTime.Value;
        }

        /// <summary>
        /// Check to see if the SQL Table has changed since we last looked.
        /// </summary>
        /// <param name="datetimeFormat">Optional format used to compare the last modification times</param>
        /// <returns>True if we should send the data to client</returns>
        public virtual bool IsChanged(string datetimeFormat = null)
        {
            bool bIsChanged;

            if (sqlType == SQLType.SQLite)
            {
                bIsChanged = IsChanged_SQLite(datetimeFormat);
            }
            else if (sqlType == SQLType.SQLServerCompact)
            {
                bIsChanged = IsChanged_SQLServerCompact(datetimeFormat);
            }
            else
            {
                bIsChanged = IsChanged_SQLServer(datetimeFormat);
            }
            return bIsChanged;
        }

        /// <summary>
        /// Returns true when the cache has expired, the row count differs, the table became empty,
        /// or the newest timestamp differs. The first call after construction only stores the
        /// baseline and returns false.
        /// </summary>
        private bool IsChanged_SQLServer(string datetimeFormat)
        {
            bool bIsChanged = false;

            try
            {
                // Save current count and timestamp
                int saveRowCount = this.rowCount;
                // The old values are copied because the reader loop overwrites the baseline before
                // the log message below needs them.
                DateTime? saveLastModifyUTC = this.lastModifyUTC;
                bool bExpired = false;

                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {

                    int row_count = 0;
                    DateTime? last_modified = null;

                    string command;
                    // uuid and the timestamp column must exist in the table for the query to
                    // succeed.
                    if (bUseCreateTime)
                        command = string.Format("select count(uuid), max(create_time_utc) from {0}", FullSqlTable);
                    else
                        command = string.Format("select count(uuid), max(modify_time_utc) from {0}", FullSqlTable);

                    // The filter is appended as a raw WHERE clause, so count and max cover only
                    // matching rows; e.g. filter status = 1 gives "select count(uuid),
                    // max(modify_time_utc) from [dbo].[Items] where status = 1".
                    if (!string.IsNullOrEmpty(filter))
                    {
                        command += " where " + filter;
                    }

                    SqlCommand sqlCommand = new SqlCommand(command, sqlConnection);

                    sqlConnection.Open();
                    // CloseConnection closes the connection when the reader is disposed; the outer
                    // using also disposes it.
                    using (SqlDataReader sqlData = sqlCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection))
                    {
                        while (sqlData.Read())
                        {
                            row_count = sqlData.GetInt32(0);
                            // max() yields NULL over no rows, so the timestamp is read only when
                            // the count is positive.
                            if (row_count > 0)
                                last_modified = sqlData.GetDateTime(1);
                            else
                                last_modified = null;

                            // If this is the first time called after construction, just save the current info and return
                            if (!this.bInitialized)
                            {
                                // First call: store the current values, start the expiry timer and
                                // leave bIsChanged false, so nothing is reported even if the table
                                // has rows.
                                this.rowCount = row_count;
                                this.lastModifyUTC = last_modified;
                                if (this.retireMinutes > 0)
                                {
                                    this.expirationTime = DateTime.Now + TimeSpan.FromMinutes(this.retireMinutes);
                                }
                                bInitialized = true;
                                break;
                            }

                            if (this.retireMinutes > 0)
                            {
                                // Expiry is tested first and overrides the data comparisons; e.g.
                                // with expirationTime 11:00, a call at 11:05 returns true even if
                                // nothing changed.
                                bIsChanged = DateTime.Now >= this.expirationTime.Value;
                            }

                            if (bIsChanged)
                            {
                                // The cached table has expired
                                bExpired = true;
                            }
                            else if (row_count == 0)
                            {
                                // An empty table is a change only if the previous count was
                                // non-zero; empty followed by empty is unchanged.
                                bIsChanged = (this.rowCount == 0 ? false : true);
                            }
                            else if (this.rowCount != row_count)
                            {
                                // Any count difference is a change, whatever the timestamps, which
                                // catches deletions that leave the newest timestamp unchanged.
                                bIsChanged = true;
                            }
                            else if (string.IsNullOrEmpty(datetimeFormat))
                            {
                                // Without a format, the nullable timestamps are compared exactly,
                                // including sub-second parts.
                                bIsChanged = (this.lastModifyUTC != last_modified);
                            }
                            else
                            {
                                // With a format, both sides are compared as formatted strings, so
                                // differences finer than the format are ignored; e.g. with
                                // "yyyy-MM-dd HH:mm", 10:15:03 and 10:15:48 count as equal.
                                bIsChanged = (this.lastModifyUTC?.ToString(datetimeFormat) != last_modified?.ToString(datetimeFormat));
                            }

                            // The baseline is replaced on every comparing call, changed or not, so
                            // the next call compares against this query.
                            this.rowCount = row_count;
                            this.lastModifyUTC = last_modified;
                            break;  // We can only handle 1 record
                        }
                    }
                }

                if (bIsChanged)
                {
                    // A detected change restarts the expiry timer, so the next expiry is measured
                    // from this call, not from the previous one.
                    if (this.retireMinutes > 0)
                    {
                        this.expirationTime = DateTime.Now + TimeSpan.FromMinutes(retireMinutes);
                    }
                    // Expiry wins: a table that both expired and changed is logged only as
                    // expired.
                    if (bExpired)
                    {
                        log.InfoFormat("Expired cache of SQL table {0}", this.FullSqlTable);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(datetimeFormat))
                        {
                            // This default only shapes the log text; the comparison above already
                            // ran with the caller's value.
                            datetimeFormat = "yyyy-MM-dd HH:mm:ss";
                        }
                        log.InfoFormat("Detected that content of SQL table {0} is changed (row#{1} {2} => row#{3} {4})"
                            , this.FullSqlTable, saveRowCount, saveLastModifyUTC?.ToString(datetimeFormat), this.rowCount
                            , this.lastModifyUTC?.ToString(datetimeFormat));
                    }
                }
            }
            catch (SqlException e)
            {
                // Errors are logged, not rethrown. If the query failed, bIsChanged is still false
                // and the baseline is untouched.
                log.ErrorFormat("Could not query info for SQL Table:  {0} ({1})", FullSqlTable, e.Message);
            }
            catch (Exception e)
            {
                // We don't know the error
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                // Other exceptions are also swallowed, logged at fatal level with their stack
                // trace.
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }
            return bIsChanged;
        }
        /// <summary>
        /// Same algorithm as IsChanged_SQLServer, run through System.Data.SQLite types: same query,
        /// first-call baseline, expiry precedence and comparison order.
        /// </summary>
        private bool IsChanged_SQLite(string datetimeFormat)
        {
            bool bIsChanged = false;
            try
            {
                // Save current count and timestamp
                int saveRowCount = this.rowCount;
                // The saved values feed only the change log message, since the baseline is
                // overwritten inside the loop.
                DateTime? saveLastModifyUTC = this.lastModifyUTC;
                bool bExpired = false;

                using (SQLiteConnection conn = new SQLiteConnection(connectionString))
                {

                    int row_count = 0;
                    DateTime? last_modified = null;

                    string command;
                    if (bUseCreateTime)
                        command = string.Format("select count(uuid), max(create_time_utc) from {0}", FullSqlTable);
                    else
                        command = string.Format("select count(uuid), max(modify_time_utc) from {0}", FullSqlTable);

                    // As above, the filter narrows both the count and the max to matching rows.
                    if (!string.IsNullOrEmpty(filter))
                    {
                        command += " where " + filter;
                    }

                    SQLiteCommand sqlCommand = new SQLiteCommand(command, conn);

                    conn.Open();
                    using (SQLiteDataReader sqlData = sqlCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection))
                    {
                        while (sqlData.Read())
                        {
                            row_count = sqlData.GetInt32(0);
                            // The timestamp is skipped for an empty result because max() is NULL
                            // there.
                            if (row_count > 0)
                                last_modified = sqlData.GetDateTime(1);
                            else
                                last_modified = null;

                            // If this is the first time called after construction, just save the current info and return
                            if (!this.bInitialized)
                            {
                                // The first call after construction stores the baseline and
                                // reports no change.
                                this.rowCount = row_count;
                                this.lastModifyUTC = last_modified;
                                if (this.retireMinutes > 0)
                                {
                                    this.expirationTime = DateTime.Now + TimeSpan.FromMinutes(this.retireMinutes);
                                }
                                bInitialized = true;
                                break;
                            }

                            if (this.retireMinutes > 0)
                            {
                                // When retireMinutes is not positive, bIsChanged stays false here
                                // and only the data comparisons decide.
                                bIsChanged = DateTime.Now >= this.expirationTime.Value;
                            }

                            if (bIsChanged)
                            {
                                // The cached table has expired
                                bExpired = true;
                            }
                            else if (row_count == 0)
                            {
                                // A transition to empty is a change; empty to empty is not.
                                bIsChanged = (this.rowCount == 0 ? false : true);
                            }
                            else if (this.rowCount != row_count)
                            {
                                bIsChanged = true;
                            }
                            else if (string.IsNullOrEmpty(datetimeFormat))
                            {
                                // An exact comparison on the nullable values; null against null is
                                // equal.
                                bIsChanged = (this.lastModifyUTC != last_modified);
                            }
                            else
                            {
                                bIsChanged = (this.lastModifyUTC?.ToString(datetimeFormat) != last_modified?.ToString(datetimeFormat));
                            }

                            // The overwrite happens before the log below, which is why the old
                            // values were copied at the start.
                            this.rowCount = row_count;
                            this.lastModifyUTC = last_modified;
                            break;  // We can only handle 1 record
                        }
                    }
                }

                // A change restarts expiry and is logged as either expired or changed, never both.
                if (bIsChanged)
                {
                    if (this.retireMinutes > 0)
                    {
                        this.expirationTime = DateTime.Now + TimeSpan.FromMinutes(retireMinutes);
                    }
                    if (bExpired)
                    {
                        log.InfoFormat("Expired cache of SQL table {0}", this.FullSqlTable);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(datetimeFormat))
                        {
                            datetimeFormat = "yyyy-MM-dd HH:mm:ss";
                        }
                        log.InfoFormat("Detected that content of SQL table {0} is changed (row#{1} {2} => row#{3} {4})"
                            , this.FullSqlTable, saveRowCount, saveLastModifyUTC?.ToString(datetimeFormat), this.rowCount
                            , this.lastModifyUTC?.ToString(datetimeFormat));
                    }
                }
            }
            catch (SQLiteException e)
            {
                // Only SQLiteException is logged as an error; anything else falls to the fatal
                // handler, and neither is rethrown.
                log.ErrorFormat("Could not query info for SQL Table:  {0} ({1})", FullSqlTable, e.Message);
            }
            catch (Exception e)
            {
                // We don't know the error
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }
            return bIsChanged;
        }
        /// <summary>
        /// SQL Server Compact version of the same check, using SqlCe types; its logic and results
        /// match the two routines above.
        /// </summary>
        private bool IsChanged_SQLServerCompact(string datetimeFormat)
        {
            bool bIsChanged = false;

            try
            {
                // Save current count and timestamp
                int saveRowCount = this.rowCount;
                // Copied for the log message, because the loop replaces the baseline.
                DateTime? saveLastModifyUTC = this.lastModifyUTC;
                bool bExpired = false;

                using (SqlCeConnection conn = new SqlCeConnection(connectionString))
                {

                    int row_count = 0;
                    DateTime? last_modified = null;

                    string command;
                    if (bUseCreateTime)
                        command = string.Format("select count(uuid), max(create_time_utc) from {0}", FullSqlTable);
                    else
                        command = string.Format("select count(uuid), max(modify_time_utc) from {0}", FullSqlTable);

                    if (!string.IsNullOrEmpty(filter))
                    {
                        command += " where " + filter;
                    }

                    SqlCeCommand sqlCommand = new SqlCeCommand(command, conn);

                    conn.Open();
                    // The reader is expected to return a single row; the loop exits after handling
                    // the first one.
                    using (SqlCeDataReader sqlData = sqlCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection))
                    {
                        while (sqlData.Read())
                        {
                            row_count = sqlData.GetInt32(0);
                            // max() over no rows is NULL, so GetDateTime is called only for a
                            // positive count.
                            if (row_count > 0)
                                last_modified = sqlData.GetDateTime(1);
                            else
                                last_modified = null;

                            // If this is the first time called after construction, just save the current info and return
                            if (!this.bInitialized)
                            {
                                // On first use the query result becomes the baseline and the
                                // method returns false.
                                this.rowCount = row_count;
                                this.lastModifyUTC = last_modified;
                                if (this.retireMinutes > 0)
                                {
                                    this.expirationTime = DateTime.Now + TimeSpan.FromMinutes(this.retireMinutes);
                                }
                                bInitialized = true;
                                break;
                            }

                            if (this.retireMinutes > 0)
                            {
                                // Once expired, the data comparisons are skipped and the call
                                // reports a change.
                                bIsChanged = DateTime.Now >= this.expirationTime.Value;
                            }

                            if (bIsChanged)
                            {
                                // The cached table has expired
                                bExpired = true;
                            }
                            else if (row_count == 0)
                            {
                                bIsChanged = (this.rowCount == 0 ? false : true);
                            }
                            else if (this.rowCount != row_count)
                            {
                                // A differing count is a change regardless of timestamps.
                                bIsChanged = true;
                            }
                            else if (string.IsNullOrEmpty(datetimeFormat))
                            {
                                bIsChanged = (this.lastModifyUTC != last_modified);
                            }
                            else
                            {
                                // Formatted comparison: timestamps that differ only below the
                                // format's precision count as unchanged.
                                bIsChanged = (this.lastModifyUTC?.ToString(datetimeFormat) != last_modified?.ToString(datetimeFormat));
                            }

                            this.rowCount = row_count;
                            this.lastModifyUTC = last_modified;
                            break;  // We can only handle 1 record
                        }
                    }
                }

                if (bIsChanged)
                {
                    // The new expiry is now plus retireMinutes; e.g. a change at 10:30 with 60
                    // minutes sets 11:30.
                    if (this.retireMinutes > 0)
                    {
                        this.expirationTime = DateTime.Now + TimeSpan.FromMinutes(retireMinutes);
                    }
                    if (bExpired)
                    {
                        log.InfoFormat("Expired cache of SQL table {0}", this.FullSqlTable);
                    }
                    else
                    {
                        if (string.IsNullOrEmpty(datetimeFormat))
                        {
                            // A default format is used only for logging when the caller passed
                            // none.
                            datetimeFormat = "yyyy-MM-dd HH:mm:ss";
                        }
                        log.InfoFormat("Detected that content of SQL table {0} is changed (row#{1} {2} => row#{3} {4})"
                            , this.FullSqlTable, saveRowCount, saveLastModifyUTC?.ToString(datetimeFormat), this.rowCount
                            , this.lastModifyUTC?.ToString(datetimeFormat));
                    }
                }
            }
            catch (SqlCeException e)
            {
                // SqlCeException is logged with its message; the method returns false when the
                // query itself failed.
                log.ErrorFormat("Could not query info for SQL Table:  {0} ({1})", FullSqlTable, e.Message);
            }
            catch (Exception e)
            {
                // We don't know the error
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
            }
            return bIsChanged;
        }

    }
}
