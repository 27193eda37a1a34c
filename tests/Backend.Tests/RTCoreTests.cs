/*
 * Checks MyResolveAssembly on a fresh AppDomain whose base folder is a temp folder. Copies of two
 * built libraries sit only in that folder's lib subfolder. One test shows that a type in lib is
 * found only after HookAssemblyResolveEvent is attached to the domain. The other creates an
 * instance by assembly name, both with no path and with the lib path, and expects
 * FileNotFoundException for an assembly that does not exist. Each test unloads its domain in
 * finally.
 */
using System;
using System.IO;
using PelvatraRTCore;
using Xunit;

namespace Backend.Tests
{
    // PelvatraRTCore.MyResolveAssembly: libraries kept in sub-folders of a program's folder, plug-ins in their own AppDomain
    public class RTCoreTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "rtcore-" + Guid.NewGuid().ToString("N"));
        const string Lib = "Newtonsoft.Json";
        const string LibType = "Newtonsoft.Json.JsonSerializationException";
        const string OtherLib = "ObbeTo"; // a library the test host itself can't find (nothing the tests reference uses it)

        public RTCoreTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "lib"));
            foreach (var lib in new[] { Lib, OtherLib })
                File.Copy(Path.Combine(Run.Out, lib + ".dll"), Path.Combine(dir, "lib", lib + ".dll"));
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        AppDomain NewDomain()
        {
            // The domain's base is the temp folder. Default probing does not search its lib
            // subfolder.
            return AppDomain.CreateDomain("rtcore", null, new AppDomainSetup { ApplicationBase = dir + Path.DirectorySeparatorChar });
        }

        [Fact]
        public void HookResolvesAssemblyFromSubFolderInAnotherDomain()
        {
            AppDomain domain = NewDomain();
            try
            {
                // Without the hook, lib is not searched and the assembly is not found.
                Assert.Throws<FileNotFoundException>(() => domain.CreateInstance(OtherLib, "ObbeTo.SIEMMobar"));

                MyResolveAssembly.HookAssemblyResolveEvent(domain);
                Assert.NotNull(domain.CreateInstance(OtherLib, "ObbeTo.SIEMMobar"));
            }
            finally
            {
                // Unloading in finally frees the domain even when an assertion fails.
                AppDomain.Unload(domain);
            }
        }

        [Fact]
        public void CreateInstanceFromAssemblyFileInDomain()
        {
            AppDomain domain = NewDomain();
            try
            {
                // no path: the domain's folder and its sub-folders; a path: that folder
                Assert.Equal(LibType, MyResolveAssembly.MyCreateInstanceFromAndUnwrap(domain, Lib, LibType, null).GetType().FullName);
                Assert.Equal(LibType, MyResolveAssembly.MyCreateInstanceFromAndUnwrap(domain, Lib, LibType, Path.Combine(dir, "lib")).GetType().FullName);
                // A name found neither in the base folder nor in its subfolders throws
                // FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => MyResolveAssembly.MyCreateInstanceFromAndUnwrap(domain, "NoSuchWebApi", "NoSuchWebApi.OmegaWebApi", null));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }
    }
}
