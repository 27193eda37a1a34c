/*
 * Process-wide settings that Program fills once at start-up from the command line, app settings
 * and the SIEM config table, and that PurgeExtension reads while purging. Product name and version
 * come from assembly metadata.
 */
namespace PrivaNo
{
   using System;
   using System.Reflection;
   using DrareVel;

   internal static class GlobalVariables
   {
      #region Engine Identification

      public static string g_EngineAlias;

      /// <summary>
      /// Falls back to the machine name when no alias is set, and Program blanks any alias that
      /// equals the machine name.
      /// </summary>
      public static string EngineName
      {
         get { return string.IsNullOrEmpty(g_EngineAlias) ? System.Environment.MachineName : g_EngineAlias; }
      }

      public static string ProductName
      {
         get
         {
            AssemblyProductAttribute productFromAssembly = System.Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false) as AssemblyProductAttribute;
            return productFromAssembly.Product;
         }
      }

      public static string ProductVersion
      {
         get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); }
      }

      public static string ProductDisplayVersion
      {
         get { return "2.2A-2607-A"; }
      }


      #endregion Engine Identification

      #region Command Line Options
      public static string g_repository = null;
      /// <summary>
      /// Rows removed by each DELETE in GetPurgeSql; Program raises any /batch value of 1000 or
      /// less to 1000.
      /// </summary>
      public static int g_PurgeBatchSize = 3000;
      #endregion Command Line Options

      public static string g_DefaultLTA = null;  // Long Term Archive Folder
      public static int g_DefaultLTA_Retain_Days = 0;
      public static int? g_iSlowMinutes = null;  // engage WAITFOR DELAY to limit the rate of DELETE operations 

      public static SQLDbCfgInfo g_SQLDbCfgInfo = new SQLDbCfgInfo();
      public static bool g_bSqlLog;
   }

}
