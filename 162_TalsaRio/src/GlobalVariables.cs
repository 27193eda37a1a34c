/*
 * Reports the product name from the executing assembly's AssemblyProductAttribute, the version
 * number of the entry assembly (the launching executable) and a fixed display string.
 */
using System;
using System.Reflection;

namespace TalsaRio
{
    static class GlobalVariables
    {
        public static string ProductName
        {
            get { return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product; }
        }
        public static string ProductVersion
        {
            get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); }
        }
        public static string ProductDisplayVersion
        {
            get { return "2.2A-2607-A"; }
        }
    }
}
