using System;
using System.IO;
using System.Reflection;

namespace PelvatraRTCore
{
    /// <summary>
    /// Resolves the libraries a program keeps beside its exe and in its sub-folders (e.g. COMMON\ after SYVIVO /trim),
    /// and creates plug-in types from an assembly file inside another AppDomain.
    /// </summary>
    public static partial class MyResolveAssembly
    {
        // Hooks AssemblyResolve in the given domain; the handler runs inside that domain and searches its base folder.
        public static void HookAssemblyResolveEvent(AppDomain domain)
        {
            if (domain == AppDomain.CurrentDomain)
            {
                domain.AssemblyResolve -= OnAssemblyResolve;
                domain.AssemblyResolve += OnAssemblyResolve;
            }
            else
            {
                Hooker hooker = (Hooker)domain.CreateInstanceFromAndUnwrap(typeof(Hooker).Assembly.Location, typeof(Hooker).FullName);
                hooker.Hook();
            }
        }

        // Creates typeName from the file assemblyName(.dll/.exe) in path (empty: the domain's base folder or one of its sub-folders).
        public static object MyCreateInstanceFromAndUnwrap(AppDomain domain, string assemblyName, string typeName, string path)
        {
            string folder = String.IsNullOrEmpty(path) ? domain.BaseDirectory : path;
            string file = FindAssemblyFile(folder, assemblyName);
            if (null == file)
            {
                throw new FileNotFoundException(String.Format("Assembly {0} not found in {1}", assemblyName, folder), assemblyName + ".dll");
            }

            return domain.CreateInstanceFromAndUnwrap(file, typeName);
        }

        // Looks for name.dll / name.exe in folder first, then in every sub-folder of it.
        public static string FindAssemblyFile(string folder, string name)
        {
            if (String.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return null;

            foreach (string ext in new string[] { ".dll", ".exe" })
            {
                string file = Path.Combine(folder, name + ext);
                if (File.Exists(file))
                    return file;
            }

            foreach (string ext in new string[] { ".dll", ".exe" })
            {
                string[] found = Directory.GetFiles(folder, name + ext, SearchOption.AllDirectories);
                if (found.Length > 0)
                    return found[0];
            }

            return null;
        }

        private static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            string name = new AssemblyName(args.Name).Name;
            if (name.EndsWith(".resources", StringComparison.OrdinalIgnoreCase))
                return null;

            foreach (Assembly loaded in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (String.Equals(loaded.GetName().Name, name, StringComparison.OrdinalIgnoreCase))
                    return loaded;
            }

            string file = FindAssemblyFile(AppDomain.CurrentDomain.BaseDirectory, name);
            return null == file ? null : Assembly.LoadFrom(file);
        }

        private class Hooker : MarshalByRefObject
        {
            public void Hook()
            {
                HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            }
        }
    }
}
