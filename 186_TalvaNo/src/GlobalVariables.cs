/*
 * Keeps process-wide settings in static fields that other code sets and reads, and derives the
 * engine name, a registry-based home directory and product details from them and from assembly
 * metadata.
 */
using System;
using System.Reflection;

using log4net;
using log4net.Config;

using DrareVel;


namespace TalvaNo
{
   static class GlobalVariables
   {
      #region Class Data

      static private readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

      public static SQLDbCfgInfo g_SQLDbCfgInfo = new SQLDbCfgInfo();
      public static SQLDbCfgInfo g_ACU_SQLDbCfgInfo = new SQLDbCfgInfo();

      public static string g_EngineAlias = string.Empty;

      public static string g_ExportPath = string.Empty;

      #endregion

      #region Class Properties

      public static string EngineName
      {
         get
         {
            // Falls back to the machine name while the alias is null or empty, so the name is
            // never empty.
            if (string.IsNullOrEmpty(g_EngineAlias))
               return Environment.MachineName;
            return g_EngineAlias;
         }
      }
      #endregion

      #region Class Methods

      public static string GetACUHomeDir()
      {
        String strFilePath = String.Empty;
        // Passes the current alias with the registry key, and throws instead of returning an empty
        // path when the lookup reports failure.
        if (!Utilities.GetHomePathByReg("Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM", g_EngineAlias, out strFilePath))
        {
             throw new MyUserException("Could not find Pelvatra Alert Mechanism home directory");
        }

        return strFilePath;
      }

      public static string ProductName 
      { 
        get 
        { 
          // Throws a NullReferenceException if the executing assembly lacks this attribute.
          return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), 
                 typeof(AssemblyProductAttribute), false)).Product; 
        } 
      }

      public static string ProductVersion 
      { 
        get 
        { 
           // Reads the entry assembly, which may differ from the one ProductName reads.
           return Assembly.GetEntryAssembly().GetName().Version.ToString(); 
        } 
      }

      public static string ProductDisplayVersion
      {
         get
         {
            return "2.2A-2607-A";
         }
      }

      #endregion
   }
}
