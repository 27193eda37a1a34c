/*
 * Supplies the VelmeDor-specific values that Log4NetWrapperBase asks for through overrides:
 * product and engine names from GlobalVariables, a combined version string, a fixed relative log
 * file path, and a flag marking the code as service code.
 */
using System;
using log4net;
using DrareVel;
using log4net.Appender;
using log4net.Config;
namespace VelmeDor
{
    internal class Log4NetWrapper : Log4NetWrapperBase
    {
        public override string GetProductName()
        {
            return GlobalVariables.ProductName;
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
            // Relative path, so where it lands depends on how the base class or process resolves
            // it.
            return "LOGS\\VelmeDor_Log.txt";
        }
    }
}
