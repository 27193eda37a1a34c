namespace CyleDex
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using PelvatraRTCore;

    /// <summary>
    /// Creates a plug-in's public class (OmegaWebApi, Marshal) inside the plug-in's AppDomain. The assembly is found
    /// by name as MyResolveAssembly does (in the domain's base folder, else in the program folder); the class by its name, whatever namespace the plug-in is built under.
    /// </summary>
    public class PlugInFactory : MarshalByRefObject
    {
        public static object Create(AppDomain domain, string assemblyName, string className, string path)
        {
            string folder = String.IsNullOrEmpty(path) ? domain.BaseDirectory : path;
            string file = MyResolveAssembly.FindAssemblyFile(folder, assemblyName);
            if (null == file && String.IsNullOrEmpty(path))
            {
                // the program folder, where CyleDex and the plug-ins are installed side by side
                folder = Path.GetDirectoryName(typeof(PlugInFactory).Assembly.Location);
                file = MyResolveAssembly.FindAssemblyFile(folder, assemblyName);
            }
            if (null == file)
            {
                throw new FileNotFoundException(String.Format("Assembly {0} not found in {1}", assemblyName, folder), assemblyName + ".dll");
            }

            PlugInFactory factory = (PlugInFactory)domain.CreateInstanceFromAndUnwrap(typeof(PlugInFactory).Assembly.Location, typeof(PlugInFactory).FullName);
            return factory.CreateHere(file, className);
        }

        // Runs in the plug-in's domain.
        public object CreateHere(string file, string className)
        {
            Type type = Assembly.LoadFrom(file).GetExportedTypes().FirstOrDefault(m => m.Name == className && !m.IsAbstract);
            return null == type ? null : Activator.CreateInstance(type);
        }
    }
}
