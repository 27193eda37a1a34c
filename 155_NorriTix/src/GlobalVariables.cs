using DrareVel;
using System;

namespace NorriTix
{
    public delegate void DisplayMessage(string format, params object[] args);

    public delegate void ShowErrorMessage(string format, params object[] args);

    public delegate string ShowProgress(int percent, string format, params object[] args);

    public enum SetupOper
    {
        SETUP_NONE = 0,
        SETUP_INSTALL = 1,
        SETUP_UPGRADE = 2,
        SETUP_UNINSTALL = 3
    }

    public enum MySQLType
    {
        SQLServer = 0,
        SQLServerCompact = 1,
        SQLite = 2,
        SQLMI = 3
    }

    public static class GlobalVariables
    {
        public static string InputPath
        {
            get
            {
                if (string.IsNullOrEmpty(g_InputPath))
                {
                    return Utilities.GetCurrentAssemblyDirectory();
                }
                return g_InputPath;
            }
        }
        /// <summary>
        /// 0: install, 1: upgrade, 2: remove
        /// </summary>
        public static string[] g_InstallOption = new string[] { "Install", "Upgrade", "Remove" };
        /// <summary>
        /// delegate to display messages in setup windows, this delegate is sittuated in setup window for message box
        /// </summary>
        public static DisplayMessage g_fnDisplayMessage = null;
        /// <summary>
        /// delegate to display progress, this is sittuated in setup window to show progress and progress text
        /// </summary>
        public static ShowProgress g_fnShowProgress = null;
        /// <summary>
        /// delegate to show error message
        /// </summary>
        public static ShowErrorMessage g_fnShowErrorMessage = null;
        /// <summary>
        /// setup operation: Install/Upgrade/Remove
        ///     default: none
        /// </summary>
        public static SetupOper g_operation = SetupOper.SETUP_NONE;
        /// <summary>
        /// Engine Alias
        /// </summary>
        public static string g_EngineAlias = string.Empty;
        /// <summary>
        /// Input Path: Product Files being copied
        /// </summary>
        public static string g_InputPath = string.Empty;

        /// <summary>
        /// SQL Database Type
        /// </summary>
        public static MySQLType g_SqlType = MySQLType.SQLServer;
        /// <summary>
        /// SQL Server
        /// </summary>
        public static string g_SqlServer = string.Empty;
        /// <summary>
        /// SQL Database
        /// </summary>
        public static string g_SqlDatabase = string.Empty;
        /// <summary>
        /// SQL Authentication User
        /// </summary>
        public static string g_SqlLogon = string.Empty;
        /// <summary>
        /// SQL Authentication Password
        /// </summary>
        public static string g_SqlPassword = string.Empty;
        /// <summary>
        /// Trust SQL Server Certificate
        /// </summary>
        public static bool g_TrustServerCertificate = true;
        /// <summary>
        /// SQL Connection Encrypt
        /// </summary>
        public static bool g_Encrypt = false;
        /// <summary>
        /// SQLMI Logon Option
        /// </summary>
        public static SQLMILogonOption? g_SMILogonOption = null;
        /// <summary>
        /// SQL Extra Connection String Options
        /// </summary>
        public static string g_ConnectionStringExtra = string.Empty;

        // Omega Installation
        /// <summary>
        /// Omega Installation Path
        /// </summary>
        public static string g_OmegaInstallPath = string.Empty;

        /// <summary>
        /// Enable Pelvatra Free Monitoring
        /// </summary>
        public static bool g_EnablePelvatraFreeMonitoring = true;

        /// <summary>
        /// Email Log Files
        /// </summary>
        public static bool g_EmailLog = true;

        public static string g_LicenseCompany = null;
        public static string g_LicenseContact = null;
        public static string g_LicenseEmail = null;
    }

}
