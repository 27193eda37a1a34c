// Settings and shared state of the Test Data Generator, written from their uses in Program.cs and OmegaDomainShell.cs.
using System;
using System.Collections.Generic;
using System.Reflection;
using DrareVel;
using TellaVo;

namespace PririTra
{
    static class GlobalVariables
    {
        // command line
        public static string g_EngineAlias = String.Empty;
        public static string g_TDGJson = String.Empty;      // test rule definitions (/json:), "new" for the built-in ones
        public static int? g_TDGLoad = null;                 // copies of the demo Windows servers (/load:)
        public static int g_Lookback = 1;                    // days of history to generate (/lookback:)
        public static int g_Interval = 60;                   // minutes between two generated data points (/interval:)

        public static string EngineName { get { return String.IsNullOrEmpty(g_EngineAlias) ? Environment.MachineName : g_EngineAlias; } }

        // databases
        public static bool g_bSqlLog = false;
        public static SQLDbCfgInfo g_SQLDbCfgInfo = new SQLDbCfgInfo();
        public static SQLDbCfgInfo g_Shared_SQLDbCfgInfo = new SQLDbCfgInfo();
        public static SQLDbCfgInfo g_AOF_SQLDbCfgInfo = new SQLDbCfgInfo();
        public static SQLDbCfgInfo g_SIEM_SQLDbCfgInfo = new SQLDbCfgInfo();

        // demo site
        public static List<MotorInfo> g_motors = new List<MotorInfo>();
        public static List<string> g_Departments = new List<string>();
        public static Dictionary<string, NorviRa.OmegaCMDBXEntity> g_cmdbx = new Dictionary<string, NorviRa.OmegaCMDBXEntity>();
        public static List<RelatorInfo> g_relators = new List<RelatorInfo>();
        public static Dictionary<string, OneTestRule> g_dictLogic = new Dictionary<string, OneTestRule>();
        public static Dictionary<string, OmegaRuleBase> g_rules = new Dictionary<string, OmegaRuleBase>();
        public static List<OmegaProduct> g_Vendors = new List<OmegaProduct>();
        public static CyleDex.OmegaDomainPool g_OmegaDomainPool = new CyleDex.OmegaDomainPool();

        /// <summary>Home folder of the Alert Mechanism of this engine (its SQLConfig.xml, its WO folder)</summary>
        public static string GetAAMHomeDir()
        {
            string path;
            if (!Utilities.GetHomePathByReg("Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM", g_EngineAlias, out path))
                throw new MyUserException("Cannot determine Pelvatra Alert Mechanism Home Path");
            return path;
        }

        /// <summary>Home folder of the Forecaster of this engine (its SQLConfig.xml, its WO folder)</summary>
        public static string GetAOFHomeDir()
        {
            string path;
            if (!Utilities.GetHomePathByReg("Software\\Pelvatra\\PELVATRA_OMEGA_FORECASTER", g_EngineAlias, out path))
                throw new MyUserException("Cannot determine Pelvatra Forecaster Home Path");
            return path;
        }
    }

    /// <summary>A primary (GSO motor) or secondary (daughter) generator whose service is stopped while the site is filled</summary>
    class MotorInfo
    {
        public string name { get; set; }
        public string netbios { get; set; }
        public string homePath { get; set; }
        public string share { get; set; }
        public bool bDaughter { get; set; }

        // an engine alias is a generator name other than the machine's own
        public bool UseEngineAlias { get { return !String.IsNullOrEmpty(netbios) && String.Compare(name, netbios, true) != 0; } }

        public string MotorName { get { return name; } }
    }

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
