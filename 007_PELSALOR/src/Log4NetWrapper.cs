/*
 * Supplies product name, version text, engine name and log file path to the logging base class.
 * The name comes from the assembly's product attribute, the version joins display and build
 * versions, and the service flag is always true.
 */
using DrareVel;
using System;
using System.Reflection;

namespace PELSALOR
{
    class Log4NetWrapper : Log4NetWrapperBase
    {
	    public override string GetProductName()
	    {
		    return ((AssemblyProductAttribute) Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product;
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
		    return @"LOGS\AAMSMS_Log.txt";
	    }
    }
}
