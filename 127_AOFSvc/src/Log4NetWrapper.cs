/*
 * Feeds the service's product name, version text, engine name and log file path into the shared
 * log4net setup base class, taking the values from GlobalVariables.
 */
using DrareVel;
using System;
using System.Reflection;

namespace AOFSvc
{
    class Log4NetWrapper :
        Log4NetWrapperBase
    {
        public override string GetProductName()
        {
            return ((System.Reflection.AssemblyProductAttribute)Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyProductAttribute), false)).Product;
        }

        public override string GetProductVersion()
        {
            return string.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion);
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
            return "LOGS\\AOFSvc_Log.txt";
        }
    }
}
