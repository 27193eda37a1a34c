/*
 * Gives the log4net base wrapper three values: the product name from the executing assembly's
 * product attribute, the entry assembly's version, and the machine name as the engine name.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;
using DrareVel;

namespace AOFTestData
{
    class Log4NetWrapper : Log4NetWrapperBase
    {
        public override string GetProductName()
        {
            return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product;
        }

        public override string GetProductVersion()
        {
            return Assembly.GetEntryAssembly().GetName().Version.ToString();
        }

        protected override string GetEngineName()
        {
            return Environment.MachineName;
        }
    }
}
