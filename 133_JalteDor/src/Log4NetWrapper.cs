/*
 * Supplies the log file location, product name and product version that the log4net wrapper base
 * class uses for logging.
 */
using System;
using DrareVel;
using System.IO;
using System.Resources;
using log4net;
using log4net.Repository.Hierarchy;
using log4net.Appender;
using log4net.Config;
using System.Runtime.CompilerServices;
using System.Reflection;
using log4net.Core;

namespace JalteDor
{
    internal class Log4NetWrapper : Log4NetWrapperBase
    {
        protected override string GetLogFilePath()
        {
            // Builds the path beside the entry executable, e.g. C:\App\Svc.exe gives
            // C:\App\LOGS\Svc_Log.txt.
            return Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location) +
                "\\LOGS\\" + Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetEntryAssembly().Location) + "_Log.txt";
        }

        public override string GetProductName()
        {
            // Reads the product attribute of this library's assembly, not of the entry executable.
            return ((System.Reflection.AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyProductAttribute), false)).Product;
        }

        public override string GetProductVersion()
        {
            return $"{GlobalVariables.ProductDisplayVersion} (Build Version: {GlobalVariables.ProductVersion})";
        }
    }
}
