/*
 * Fills in the product-specific values that the Log4NetWrapperBase logging setup overrides:
 * product name from assembly metadata, version text, engine name, the service flag and the log
 * file path.
 */
using System;
using System.Reflection;
using DrareVel;

namespace NORLATOR
{
    class Log4NetWrapper : Log4NetWrapperBase
    {
        public override string GetProductName()
        {
            AssemblyProductAttribute attr = (AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false);
            return attr.Product;
        }

        public override string GetProductVersion()
        {
            // Combines both versions, e.g. display "X" and build "Y" give "X (Build Version: Y)".
            return String.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion);
        }

        protected override string GetEngineName()
        {
            return GlobalVariables.EngineName;
        }

        public override bool IsServiceCode() { return true; }

        protected override string GetLogFilePath()
        {
            return "LOGS\\AAMMail_Log.txt";
        }
    }
}
