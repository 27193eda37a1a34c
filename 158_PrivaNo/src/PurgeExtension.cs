/*
 * Extension methods that run retention purges on SQL Server compliance tables and on dated archive
 * folders. PurgeBaseCompliance uses the fixed base table names and the retention from
 * DEFAULT_RETAIN_DAYS. PurgeRepoCompliance builds a repository's connection string, lists its
 * tables and maps each one to a shard date through the prefix helpers. Undated tables lose old
 * rows through the batched T-SQL from GetPurgeSql, while shards dated before the cut-off are
 * dropped whole. Failures are caught per table or folder and logged.
 */
namespace PrivaNo
{
   using System;
   using System.Text.RegularExpressions;
   using System.IO;
   using System.Data;
   using System.Data.SqlClient;
   using System.Linq;
   using System.Reflection;
   using System.Collections.Generic;
   using DrareVel;
   using log4net;
   using MivoVio;
   using NorveNex;
   using NorveNex.Models;

   internal static class PurgeExtension
   {
      #region Private Fields

      static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

      /// <summary>
      /// Every name in GetComplianceBaseTableNames starts with this prefix, and GetSQLTableName
      /// swaps it for a repository's own prefix.
      /// </summary>
      const string defaultComplianceSqlTablePrefix = @"VALNEVO_COMPLIANCE_";

      #endregion Private Fields

      public static string GetSQLSchema(this string schema)
      {
         // A repository without a schema uses dbo.
         if (string.IsNullOrEmpty(schema))
            return "dbo";

         return schema;
      }

      public static string GetSQLTablePrefix(this string sqlPrefix, bool bFullPrefix = false)
      {
         // Null, empty or "{default}" in any case means the standard prefix: empty in short form,
         // the full constant when bFullPrefix is set.
         if (string.IsNullOrEmpty(sqlPrefix) || string.Compare(sqlPrefix, "{default}", true) == 0)
         {
            if (!bFullPrefix)
               return string.Empty;

            return defaultComplianceSqlTablePrefix;
         }

         // The underscore is added before the comparison, so "abc" becomes "ABC_", and
         // "valnevo_compliance" matches the standard prefix and gives empty in short form.
         if (!sqlPrefix.EndsWith("_"))
            sqlPrefix += "_";

         if (!bFullPrefix && String.Compare(sqlPrefix, defaultComplianceSqlTablePrefix, true) == 0)
            return string.Empty; // No prefix required

         return sqlPrefix.ToUpper();
      }

      public static string GetSQLTableName(this string tableName, string sqlPrefix, string sharding_sufix)
      {
         string sqlTableName;
         string prefixStr = GetSQLTablePrefix(sqlPrefix);

         if (string.IsNullOrEmpty(prefixStr))
         {
            sqlTableName = tableName;
         }
         else
         {
            // A custom prefix replaces the standard one, e.g. VALNEVO_COMPLIANCE_LOG_ARCHIVE with
            // prefix ABC gives ABC_LOG_ARCHIVE. A name without the standard prefix (a
            // case-sensitive check) throws.
            if (!tableName.StartsWith(defaultComplianceSqlTablePrefix))
               throw new MyUserException("Unknown Compliance SQL Table: {0}", tableName);

            sqlTableName = prefixStr + tableName.Substring(defaultComplianceSqlTablePrefix.Length);
         }

         // The suffix is appended as it is, with no separator added.
         if (!string.IsNullOrEmpty(sharding_sufix))
            sqlTableName += sharding_sufix;

         return sqlTableName;
      }

      public static List<string> GetSqlTableNames(this string connectionString, string schema)
      {
         using (SqlConnection connection = new SqlConnection(connectionString))
         {
            connection.Open();
            List<string> lsTableList = new List<string>();

            // The restriction array filters on its second position, the schema, and leaves catalog
            // and table name open.
            using (DataTable dt = connection.GetSchema("TABLES", new string[] { null, schema, null }))
            {
               foreach (DataRow row in dt.Rows)
               {
                  string szTableName = row["table_name"] as string;
                  if (!string.IsNullOrEmpty(szTableName))
                     lsTableList.Add(szTableName);
               }
            }

            lsTableList.Sort();
            return lsTableList;
         }
      }

      public static string[] GetComplianceBaseTableNames()
      {
         // All fourteen names carry the standard prefix that GetSQLTableName requires, and a new
         // array is built on each call.
         return new string[] {@"VALNEVO_COMPLIANCE_LOG_ARCHIVE"
                              , @"VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF"
                              , @"VALNEVO_COMPLIANCE_AUDIT_ACCOUNT_MANAGEMENT"
                              , @"VALNEVO_COMPLIANCE_AUDIT_COMPUTER_MANAGEMENT"
                              , @"VALNEVO_COMPLIANCE_AUDIT_GROUP_MANAGEMENT"
                              , @"VALNEVO_COMPLIANCE_AUDIT_POLICY_CHANGE"
                              , @"VALNEVO_COMPLIANCE_AUDIT_SYSTEM_EVENT"
                              , @"VALNEVO_COMPLIANCE_AUDIT_HOST_SESSION"
                              , @"VALNEVO_COMPLIANCE_AUDIT_NPS_OPERATION"
                              , @"VALNEVO_COMPLIANCE_AUDIT_DS_OBJECT"
                              , @"VALNEVO_COMPLIANCE_AUDIT_PROCESS_EVENT"
                              , @"VALNEVO_COMPLIANCE_AUDIT_TASK_EVENT"
                              , @"VALNEVO_COMPLIANCE_AUDIT_KERBEROS_AUTH"
                              , @"VALNEVO_COMPLIANCE_AUDIT_FILE_SYSTEM"
                           };
      }

      public static Dictionary<string, DateTime?> GetComplianceTableNames(this string connectionString, string schema = null, string sqlPrefix = null)
      {
         Dictionary<string, DateTime?> dictTables = new Dictionary<string, DateTime?>();

         string[] sqlBaseTableNames = GetComplianceBaseTableNames();

         // Every table in the schema is tested against every base name, after the repository
         // prefix is applied and both sides are upper-cased.
         foreach (string szTableName in GetSqlTableNames(connectionString, schema))
         {
            foreach (string szSqlBaseTable in sqlBaseTableNames)
            {
               string szCustomizedSqlBaseTable = GetSQLTableName(szSqlBaseTable, sqlPrefix, null).ToUpper();

               // A name that continues with '_' is a shard, and its suffix goes to
               // ParseShardingSufix. A suffix that does not parse is stored as null, so that table
               // is purged by rows instead of being dropped.
               if (szTableName.ToUpper().StartsWith(szCustomizedSqlBaseTable + "_"))
               {
                  // sharding enabled: base table name + '_' + parition sufix( e.g., YYYY-MM, YYYY-MM-DD)
                  DateTime shardingDate;
                  if (Utilities.ParseShardingSufix(szTableName.Substring(szCustomizedSqlBaseTable.Length + 1), out shardingDate))
                     dictTables[szTableName] = shardingDate;
                  else
                     dictTables[szTableName] = null;
               }
               else if (String.Compare(szTableName, szCustomizedSqlBaseTable, true) == 0)
               {
                  // sharding disabled: base table completed matched name only
                  dictTables[szTableName] = null;
               }
            }
         }

         return dictTables;
      }

      public static string GetConnectionString(this ArchiveRepositoryTable stor)
      {
         string szServer = stor.sql_server;
         string szDatabase = stor.sql_database;

         // An empty or "{default}" server or database falls back to the shared settings. When both
         // then equal those settings (a case-sensitive check), the main SIEM connection string is
         // reused.
         if (string.IsNullOrEmpty(szServer) || string.Compare(szServer, "{default}", true) == 0)
            szServer = GlobalVariables.g_SQLDbCfgInfo.SqlServer;

         if (string.IsNullOrEmpty(szDatabase) || string.Compare(szDatabase, "{default}", true) == 0)
            szDatabase = GlobalVariables.g_SQLDbCfgInfo.SqlDatabase;

         if (szServer == GlobalVariables.g_SQLDbCfgInfo.SqlServer && szDatabase == GlobalVariables.g_SQLDbCfgInfo.SqlDatabase)
            return PelvatraSIEM_COPIA.GetConnectionString();

         // Not standard datastore, MUST defined in VALNEVO_ARC_REPOSITORY (no redis/postgres support)
         SQLMILogonOption? szLogonOption = (szServer == GlobalVariables.g_SQLDbCfgInfo.SqlServer) ? GlobalVariables.g_SQLDbCfgInfo.LogonOption : null;
         if (string.IsNullOrEmpty(stor.sql_logon_user))
         {
            // With no repository user, a null option or SQLSERVER passes no credentials, while any
            // other option reuses the shared logon and password.
            if (szLogonOption == null || szLogonOption == SQLMILogonOption.SQLSERVER)
               return Utilities.MakeConnectionString(SQLType.SQLServer, szServer, szDatabase, szLogonOption, null, null, stor.TrustServerCertificate, stor.Encrypt);
            else
               return Utilities.MakeConnectionString(SQLType.SQLServer, szServer, szDatabase, szLogonOption, GlobalVariables.g_SQLDbCfgInfo.SqlLogon, GlobalVariables.g_SQLDbCfgInfo.SqlPassword, stor.TrustServerCertificate, stor.Encrypt);
         }

         // SQL Logon User with encode password
         string szPassword = Utilities.EncryptOrDecryptPassword(stor.sql_logon_user, stor.sql_logon_password, false);
         // A repository user's stored password is passed through EncryptOrDecryptPassword with
         // false before it goes into the connection string.
         return Utilities.MakeConnectionString(SQLType.SQLServer, szServer, szDatabase, szLogonOption, stor.sql_logon_user, szPassword, stor.TrustServerCertificate, stor.Encrypt);
      }

      public static string GetPurgeSql(this string sqltable, int retainDays, string schema = "dbo")
      {
         string slowStr = string.Empty;
         // A null or non-positive g_iSlowMinutes adds no pause. A value of 1 gives WAITFOR DELAY
         // '00:01:00' and 90 gives '01:30:00', run before each batch.
         if (GlobalVariables.g_iSlowMinutes > 0)
            slowStr = string.Format("WAITFOR DELAY '{0}'", TimeSpan.FromMinutes(GlobalVariables.g_iSlowMinutes.Value).ToString(@"hh\:mm\:ss"));

         // The name is escaped twice: ']' is doubled for the bracketed identifier and "'" is
         // doubled for the string literal in the progress message.
         string tableIdentifier = sqltable.Replace("]", "]]");
         string tableLiteral = sqltable.Replace("'", "''");

         // Each pass deletes up to the batch size of rows older than the given days before the
         // current UTC time. Each non-empty pass is reported through a severity 10 RAISERROR with
         // a thousands-separated count. The loop stops after a short pass, so 7,000 old rows with
         // batch 3,000 go 3,000, 3,000, 1,000.
         return string.Format(@"
DECLARE 
  @days INT = {0},
  @batchSize INT = {1},
  @deletedRows INT,
  @msg NVARCHAR(MAX);

WHILE 1 = 1  -- Loop until no rows deleted
BEGIN
  {2}

  -- Delete rows older than threshold in batches
  DELETE TOP (@batchSize)
  FROM [{5}].[{3}]
  WHERE EVENT_TIME_UTC < DATEADD(DAY, -@days, GETUTCDATE())

  SET @deletedRows = @@ROWCOUNT;

  IF @deletedRows > 0
	BEGIN
		SET @msg = 'PURGED ' + REPLACE(CONVERT(nvarchar(256), CONVERT(MONEY, @deletedRows), 1), '.00', '') + ' rows ({4})' 
		RAISERROR(@msg, 10, 1)
	END;
  -- Exit loop if no rows deleted in this iteration
  IF @deletedRows < @batchSize
  BREAK;
END;", retainDays, GlobalVariables.g_PurgeBatchSize, slowStr, tableIdentifier, tableLiteral, schema.Replace("]", "]]"));
      }
      public static void PurgeBaseCompliance(this string connectionString)
      {
         int iDefaultRetain = 0;
         using (NorveNexContext siemDbContext = PelvatraSIEM_COPIA.GetDbContext())
         {
            // A missing or non-numeric DEFAULT_RETAIN_DAYS parses to 0, and zero or a negative
            // value leaves the default tables untouched.
            int.TryParse(siemDbContext.configs.Where(m => m.key_name == "DEFAULT_RETAIN_DAYS").Select(m => m.key_value).FirstOrDefault(), out iDefaultRetain);

            if (iDefaultRetain <= 0)
            {
               log.Info("Default Archive Repository does not have retain policy configured");
               return;
            }
         }

         // Only the fourteen unprefixed base names in the dbo schema are purged. Each table has
         // its own try, so a failure is logged and the next table still runs.
         foreach (string sqlBaseTable in GetComplianceBaseTableNames())
         {
            try
            {
               // The database type is checked per table. On SQLite the connection string goes
               // unused and the delete runs through the DbContext.
               if (PelvatraSIEM_COPIA.GetDBType() == (int)PelvatraSIEM_DBType.SQLite)
               {
                  PurgeSqliteCompliance(sqlBaseTable, iDefaultRetain);
                  continue;
               }

               using (SqlConnection sqlConnection = new SqlConnection(connectionString))
               {
                  sqlConnection.InfoMessage += SqlInfoMessage;
                  // With this set, server errors of severity 16 or lower arrive through
                  // InfoMessage instead of throwing, and SqlInfoMessage logs them along with the
                  // progress lines.
                  sqlConnection.FireInfoMessageEventOnUserErrors = true;
                  sqlConnection.Open();

                  using (SqlCommand updateCommand = new SqlCommand(GetPurgeSql(sqlBaseTable, iDefaultRetain), sqlConnection))
                  {
                     updateCommand.CommandType = CommandType.Text;
                     // 0 removes the client-side time limit, since the batched loop may run for a
                     // long time.
                     updateCommand.CommandTimeout = 0;
                     updateCommand.ExecuteNonQuery();
                  }
               }
            }
            catch (Exception ex)
            {
               log.ErrorFormat("*** Failed to Purge Compliance Table '{0}'. Exception: {1}", sqlBaseTable, ex.ExceptionSimpleToString());
            }
         }
      }

      // The SIEM database on SQLite (a back end of PelvatraSIEM_COPIA) has no T-SQL batch: the same cut-off as one DELETE.
      static void PurgeSqliteCompliance(string sqlTable, int retainDays)
      {
         using (NorveNexContext siemDbContext = PelvatraSIEM_COPIA.GetDbContext())
         {
            // The cut-off is bound as @p0 instead of being formatted into the SQL, and the delete
            // is one statement with no batching or pause.
            int deletedRows = siemDbContext.Database.ExecuteSqlCommand(
               string.Format("DELETE FROM [{0}] WHERE EVENT_TIME_UTC < @p0", sqlTable.Replace("]", "]]")), DateTime.UtcNow.AddDays(-retainDays));
            if (deletedRows > 0)
               log.InfoFormat("PURGED {0:n0} rows ({1})", deletedRows, sqlTable);
         }
      }

      public static void PurgeRepoCompliance(this ArchiveRepositoryTable repo, bool bTestLastUsed)
      {
         // With bTestLastUsed set, a repository never used, or last used more than 24 hours ago,
         // is skipped with a warning; e.g. one last used 30 hours ago is skipped.
         if (bTestLastUsed && (!repo.last_used_utc.HasValue || DateTime.UtcNow.Subtract(repo.last_used_utc.Value).TotalHours > 24))
         {
            log.WarnFormat("*** IGNORED Retention Policy in Archive Repository '{0}'. It is not used in past 24 hours", repo.name);
            return;
         }

         string szSchema = repo.sql_schema.GetSQLSchema();
         // The full prefix is never empty (e.g. ABC_ or the standard constant), and
         // GetComplianceTableNames turns it back into table names through GetSQLTableName.
         string szSqlPrefix = repo.sql_table_prefix.GetSQLTablePrefix(true);

         string connectionString = repo.GetConnectionString();

         // Get list of Compliance tables with prefix (e.g., "VALNEVO_COMPLIANCE_LOG_ARCHIVE_YYYY_MM_DD")
         Dictionary<string, DateTime?> dictTables = connectionString.GetComplianceTableNames(szSchema, szSqlPrefix);

         foreach (string szSqlTable in dictTables.Keys)
         {
            DateTime? tableDate = dictTables[szSqlTable];

            try
            {
               // Midnight UTC today minus retain_days. With 30 days, a shard dated before the day
               // 30 days back is dropped, and shards on or after that day are kept.
               DateTime retainLimitdate = DateTime.UtcNow.Date.Subtract(TimeSpan.FromDays(repo.retain_days));

               // Each table gets its own connection inside its own try, so a failure on one table
               // is logged and the loop moves on.
               using (SqlConnection sqlConnection = new SqlConnection(connectionString))
               {
                  sqlConnection.InfoMessage += SqlInfoMessage;
                  sqlConnection.FireInfoMessageEventOnUserErrors = true;
                  sqlConnection.Open();

                  if (tableDate == null)
                  {
                     // Sharding disabled, blanket purge by EVENT_TIME_UTC
                     using (SqlCommand updateCommand = new SqlCommand(GetPurgeSql(szSqlTable, repo.retain_days, szSchema), sqlConnection))
                     {
                        updateCommand.CommandType = CommandType.Text;
                        updateCommand.CommandTimeout = 0;  // no timeout
                        updateCommand.ExecuteNonQuery();

                        log.InfoFormat("PURGED table [{0}].[{1}] (< {2})", szSchema, szSqlTable, retainLimitdate.ToString("yyyy-MM-dd HH:mm:ss"));
                     }
                  }
                  else if (tableDate < retainLimitdate)
                  {
                     // Beyound Retain date, Drop it now
                     using (SqlCommand updateCommand = new SqlCommand(string.Format("DROP TABLE [{0}].[{1}]", szSchema.Replace("]", "]]"), szSqlTable.Replace("]", "]]")), sqlConnection))
                     {
                        updateCommand.ExecuteNonQuery();

                        log.InfoFormat("PURGED AND DROPPED table [{0}].[{1}] (< {2})", szSchema, szSqlTable, retainLimitdate.ToString("yyyy-MM-dd HH:mm:ss"));
                     }
                  }
               }
            }
            catch (Exception ex)
            {
               log.ErrorFormat("*** Failed to Purge Compliance Table '{0}'. Exception: {1}", szSqlTable, ex.ExceptionSimpleToString());
            }
         }
      }

      public static void PurgeLongTermArchive(this string LongTermPath, int retainDays, string datastore)
      {
         try
         {
            // Zero or negative days, or a folder that does not exist, makes this a no-op.
            if (retainDays <= 0 || !Directory.Exists(LongTermPath))
               return;

            // Only the date part of UTC now minus the retain days is kept, so retaining 10 days
            // compares against the day ten days back.
            string contentLimit = DateTime.UtcNow.Subtract(TimeSpan.FromDays(retainDays)).ToString("yyyy-MM-dd");

            foreach (string subFolder in Directory.GetDirectories(LongTermPath))
            {
               string subFolderName = Path.GetFileName(subFolder);

               // Names holding a yyyy-MM-dd pattern compare as strings in date order, so only
               // folders before the limit day are removed and the limit day itself is kept. The
               // pattern is not anchored.
               if (Regex.IsMatch(subFolderName, @"\d\d\d\d-\d\d-\d\d") && string.Compare(subFolderName, contentLimit, true) < 0)
               {
                  // Each folder is deleted in its own try, so one folder that cannot be removed
                  // does not stop the others.
                  try
                  {
                     Directory.Delete(subFolder, true);
                     log.InfoFormat("*** REMOVED Long Term Archive: {0} ({1})", subFolder, datastore);
                  }
                  catch (Exception ex)
                  {
                     log.ErrorFormat("*** Failed to remove Long Term Archive '{0}' ({1}). Exception: {2}", subFolder, datastore, ex.ExceptionSimpleToString());
                  }
               }
            }
         }
         catch (Exception ex)
         {
            // Failures outside the per-folder try, such as listing the directories, are logged as
            // fatal instead of reaching the caller.
            log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
            log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
         }
      }

      private static void SqlInfoMessage(object sender, SqlInfoMessageEventArgs e)
      {
         // Logs every server message on the purge connections, including the per-pass counts and
         // errors delivered as messages.
         log.Info(e.Message);
      }

   }
}
