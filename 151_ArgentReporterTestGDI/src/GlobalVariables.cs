/*
 * Supplies product identity strings: the product name from the executing assembly's
 * AssemblyProductAttribute, the numeric version of the entry assembly, and a fixed display
 * version; Log4NetWrapper combines the last two into one version text.
 */
using System;
using System.Reflection;
using log4net;

namespace ArgentReporterTestGDI
{
    static class GlobalVariables
    {
        public static string ProductName
        {
            get
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)attributes[0];
                return productAttribute.Product;
            }
        }

        public static string ProductVersion
        {
            get
            {
                // Uses the entry assembly, the process's startup executable, rather than the
                // executing one.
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
    }
}
