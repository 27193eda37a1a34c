/*
 * Reads one XML data set file named on the command line, creates a matching SQL Server table, and
 * bulk-copies the file's rows into it. ParseArguments and MainHelper store their results in
 * GlobalVariables' static fields, and GetTableCreateString and the bulk copy read them back from
 * there. MainHelper runs in a fixed order: configure logging, parse arguments, check the file,
 * load the single table, read SQL settings, require SQL Server, run CREATE TABLE, then bulk copy.
 * Exit codes are 0 on success, 1 for help, a missing or unreadable file or a non-SQL Server
 * database, and 9999 for any other exception.
 */
using System;
using System.Reflection;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Diagnostics;
using System.Collections.Concurrent;


using DrareVel;

using GarroLia;

using ObnoLia;
using TorsaTor;
using ElsaLia;

using log4net;

using PelvatraRTCore;

namespace NorsaRio
{
    /// <summary>
    /// Shared state for the run: ParseArguments fills the path and table name, MainHelper fills the
    /// data table, and the SQL builder and bulk copy read them.
    /// </summary>
    static class GlobalVariables
    {
        public static string ProductName
        {
            get
            {
                AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false);
                return productAttribute.Product;
            }
        }

        public static string ProductVersion
        {
            // Uses the entry assembly, while ProductName reads the executing assembly.
            get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); }
        }

        public static string ProductDisplayVersion
        {
            get { return "2.2A-2607-A"; }
        }

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Path of the XML data set. It is empty until ParseArguments takes the first argument that
        /// is not a switch.
        /// </summary>
        public static string g_Xml = string.Empty;
        /// <summary>
        /// Destination table name, always upper-cased. It may be schema-qualified with dots.
        /// </summary>
        public static string g_TableName = string.Empty;
        public static SQLDbCfgInfo g_SQLDbCfgInfo = new SQLDbCfgInfo();
        public static bool g_bSqlLog = false;
        /// <summary>
        /// The single table read from the XML. GetTableCreateString needs it set before it is
        /// called.
        /// </summary>
        public static DataTable g_dataTable = null;
    }

    class Program
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        static void ShowUsage()
        {
            string exeName = Path.GetFileName(Assembly.GetEntryAssembly().Location);

            Console.WriteLine("Usage: {0} [/help | /?]", exeName);
            Console.WriteLine("Usage: {0} [/table:xxxxx] xml_path", exeName);
        }

        static bool ConfigureLogger()
        {
            try
            {
                Log4NetWrapper log4netWrapper = new Log4NetWrapper();
                return log4netWrapper.ConfigureLog4Net(false, null, false, true, false);
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns false only for help, which makes MainHelper return 1. A repeated /table: switch
        /// overwrites the earlier one. A second path, or no path at all, throws MyUserException,
        /// which MainHelper's outer catch turns into 9999.
        /// </summary>
        static bool ParseArguments(string[] args)
        {
            foreach (string argv in args)
            {
                if (argv.ToUpper() == "/HELP" || argv == "/?")
                {
                    ShowUsage();
                    return false;
                }

                if (argv.ToUpper().StartsWith("/TABLE:"))
                {
                    GlobalVariables.g_TableName = argv.Substring("/TABLE:".Length).ToUpper();
                }
                else if (string.IsNullOrEmpty(GlobalVariables.g_Xml))
                {
                    GlobalVariables.g_Xml = argv;
                }
                else
                {
                    throw new MyUserException("Invalid argument: {0}", argv);
                }
            }

            if (string.IsNullOrEmpty(GlobalVariables.g_Xml))
            {
                throw new MyUserException("Missing XML path in arguments");
            }

            if (string.IsNullOrEmpty(GlobalVariables.g_TableName))
            {
                // Defaults to the file's base name, so C:\in\sales.xml gives the table SALES.
                GlobalVariables.g_TableName = Path.GetFileNameWithoutExtension(GlobalVariables.g_Xml).ToUpper();
            }

            return true;
        }

        static string QuoteName(string name)
        {
            // Brackets the identifier and doubles any closing bracket, so a]b becomes [a]]b].
            return "[" + name.Replace("]", "]]") + "]";
        }

        static string GetTableCreateString()
        {
            // Quotes each dot-separated part on its own, so DBO.SALES becomes [DBO].[SALES] rather
            // than one name containing a dot.
            string sql = "CREATE TABLE " + string.Join(".", GlobalVariables.g_TableName.Split('.').Select(QuoteName)) + "(";

            for (int i = 0; i < GlobalVariables.g_dataTable.Columns.Count; i++)
            {
                sql += "\n " + QuoteName(GlobalVariables.g_dataTable.Columns[i].ColumnName) + " ";
                // Maps the column's CLR type name to a SQL type. Any type not listed here, such as
                // Boolean or Guid, falls to the nvarchar case.
                switch (GlobalVariables.g_dataTable.Columns[i].DataType.ToString())
                {
                    case "System.Int32":
                        sql += " int ";
                        break;
                    case "System.Int64":
                        sql += " bigint ";
                        break;
                    case "System.Int16":
                        sql += " smallint";
                        break;
                    case "System.Byte":
                        sql += " tinyint";
                        break;
                    case "System.Decimal":
                        sql += " decimal(38,18) ";
                        break;
                    case "System.Double":
                        sql += " float ";
                        break;
                    case "System.DateTime":
                        sql += " datetime2 ";
                        break;
                    case "System.String":
                    default:
                        // A MaxLength of -1 means the column has no length limit, which gives
                        // nvarchar(max). A limit of 50 gives nvarchar(50).
                        sql += string.Format(" nvarchar({0}) ", GlobalVariables.g_dataTable.Columns[i].MaxLength == -1 ? "max" : GlobalVariables.g_dataTable.Columns[i].MaxLength.ToString());
                        break;
                }

                if (GlobalVariables.g_dataTable.Columns[i].AutoIncrement)
                {
                    // Copies the column's seed and step, so seed 1 and step 1 produce
                    // IDENTITY(1,1).
                    sql += " IDENTITY(" + GlobalVariables.g_dataTable.Columns[i].AutoIncrementSeed.ToString() + "," + GlobalVariables.g_dataTable.Columns[i].AutoIncrementStep.ToString() + ") ";
                }

                if (!GlobalVariables.g_dataTable.Columns[i].AllowDBNull)
                {
                    sql += " NOT NULL ";
                }

                sql += ",";
            }

            // Removes the comma left after the last column before closing the column list.
            return sql.Substring(0, sql.Length - 1) + "\n)";
        }

        static int Main(string[] args)
        {
            // Hooks the assembly resolver before MainHelper is entered, so that assemblies
            // MainHelper references can be resolved.
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            return MainHelper(args);
        }

        static int MainHelper(string[] args)
        {
            try
            {
                // The result is ignored, so the run continues even if logging could not be
                // configured.
                ConfigureLogger();

                if (!ParseArguments(args))
                {
                    return 1;
                }

                if (false == File.Exists(GlobalVariables.g_Xml))
                {
                    log.ErrorFormat("File not exist: {0}", GlobalVariables.g_Xml);
                    return 1;
                }

                using (FileStream fs = new FileStream(GlobalVariables.g_Xml, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        DataSet ds = new DataSet();
                        ds.ReadXml(fs);
                        // Exactly one table is required. Both zero and more than one are rejected
                        // through the inner catch with exit code 1.
                        if (ds.Tables.Count <= 0)
                        {
                            throw new MyUserException("No data table");
                        }

                        if (ds.Tables.Count > 1)
                        {
                            throw new MyUserException("Multiple data tables are not supported");
                        }

                        // Takes the first table, which after the checks above is the only one.
                        foreach (DataTable DataTableObj in ds.Tables)
                        {
                            GlobalVariables.g_dataTable = DataTableObj;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.FatalFormat("Invalid data set file: {0} ({1})", GlobalVariables.g_Xml, ex.ExceptionSimpleToString());
                        return 1;
                    }
                }

                // Fills g_SQLDbCfgInfo from the settings found in the current assembly's
                // directory. g_bSqlLog stays false, because nothing in this program sets it.
                Link.GetOmegaSqlSettings(false, ref GlobalVariables.g_SQLDbCfgInfo, GlobalVariables.g_bSqlLog, Utilities.GetCurrentAssemblyDirectory());

                // Masks the connection string before it is logged.
                log.Info(Utilities.PairValues("SQL Connection String", Utilities.MaskConnectionString(PelvatraOmega_COPIA.GetConnectionString(), false), 40));

                if (PelvatraOmega_COPIA.GetDBType() != (int)PelvatraOmega_DBType.SQLServer)
                {
                    log.FatalFormat("Only SQL Server is supported");
                    return 1;
                }

                using (TorsaTorContext PelvatraDB = PelvatraOmega_COPIA.GetDbContext(null))
                {
                    string sql = GetTableCreateString();

                    // If the table already exists, this throws. The outer catch then returns 9999
                    // and no rows are copied.
                    PelvatraDB.Database.ExecuteSqlCommand(sql);

                    log.InfoFormat("Successfully created SQL table: {0}", GlobalVariables.g_TableName);
                }

                // KeepIdentity inserts the XML's own values into IDENTITY columns instead of
                // letting the server generate them.
                using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(PelvatraOmega_COPIA.GetConnectionString(), SqlBulkCopyOptions.KeepIdentity))
                {
                    foreach (DataColumn col in GlobalVariables.g_dataTable.Columns)
                    {
                        // Maps every column by name, because the table was created with exactly
                        // these column names.
                        sqlBulkCopy.ColumnMappings.Add(col.ColumnName, col.ColumnName);
                    }

                    // 600 seconds allows ten minutes for the whole copy.
                    sqlBulkCopy.BulkCopyTimeout = 600; // seconds
                    sqlBulkCopy.DestinationTableName = GlobalVariables.g_TableName;
                    sqlBulkCopy.WriteToServer(GlobalVariables.g_dataTable);

                    log.InfoFormat("Successfully write out {0:n0} records", GlobalVariables.g_dataTable.Rows.Count);
                }

                return 0;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            // Reached only after an exception has been caught and logged.
            return 9999;
        }
    }

    /// <summary>
    /// Supplies the product name and version to the logging base class. Each one reads the same
    /// assembly as the matching GlobalVariables property.
    /// </summary>
    class Log4NetWrapper : Log4NetWrapperBase
    {
        public override string GetProductName()
        {
            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false);
            return productAttribute.Product;
        }

        public override string GetProductVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }
    }
}
