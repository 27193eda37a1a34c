/*
 * Gives the logging base class a product name and version from assembly metadata, and an engine
 * name from a global setting.
 */
using System;
using System.Reflection;

namespace TalvaNo
{
    class Log4NetWrapper : DrareVel.Log4NetWrapperBase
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
            return TalvaNo.GlobalVariables.EngineName;
        }
    }
}
