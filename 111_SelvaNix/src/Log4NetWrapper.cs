/*
 * Supplies the product name, display and build versions, engine name and log file path that the
 * inherited log4net base class reads, and reports that this code runs as a service.
 */
using System;
using System.Reflection;
using DrareVel;

namespace SelvaNix
{
    internal class Log4NetWrapper : DrareVel.Log4NetWrapperBase
    {

        public override string GetProductName()
        {
            return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product;
        }

        public override string GetProductVersion()
        {
            return String.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion);
        }

        protected override string GetEngineName()
        {
            return GlobalVariables.EngineName;
        }
        public override bool IsServiceCode()
        {
            return true;
        }
        protected override string GetLogFilePath()
        {
            // Relative path under a LOGS folder with spaces turned into underscores, so the name
            // "Omega Svc" gives "LOGS\Omega_Svc_Log.txt".
            return "LOGS\\" + GlobalVariables.OmegaServiceName.Replace(' ', '_') + "_Log.txt";
        }

    }
}
