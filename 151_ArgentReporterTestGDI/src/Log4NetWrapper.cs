/*
 * Fills in the Log4NetWrapperBase overrides. The product name comes from assembly metadata and the
 * version text combines both GlobalVariables versions. The machine name serves as the engine name,
 * and IsServiceCode reports true.
 */
using System;
using DrareVel;
using System.Reflection;

namespace ArgentReporterTestGDI
{
    class Log4NetWrapper : Log4NetWrapperBase
    {
        public override string GetProductName()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
            AssemblyProductAttribute productAttribute = (AssemblyProductAttribute)attributes[0];
            return productAttribute.Product;
        }
        public override string GetProductVersion()
        {
            return string.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion);
        }
        protected override string GetEngineName()
        {
            return Environment.MachineName;
        }
        public override bool IsServiceCode()
        {
            return true;
        }
    }
}
