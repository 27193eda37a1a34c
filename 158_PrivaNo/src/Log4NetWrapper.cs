/*
 * Gives the shared log4net setup base class the product name from the executing assembly's product
 * attribute and the version number of the entry assembly.
 */
namespace PrivaNo
{
   using System;
   using System.Reflection;
   using DrareVel;

   internal class Log4NetWrapper : Log4NetWrapperBase
   {
      public override string GetProductName()
      {
         AssemblyProductAttribute productFromAssembly = System.Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false) as AssemblyProductAttribute;
         return productFromAssembly.Product;
      }

      public override string GetProductVersion()
      {
         return Assembly.GetEntryAssembly().GetName().Version.ToString();
      }
   }
}
