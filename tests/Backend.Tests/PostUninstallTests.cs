using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Backend.Tests
{
    // OmegaPostUninstall.exe (198): once its parent setup has gone, deletes the listed product folders the install made.
    public class PostUninstallTests
    {
        [Fact]
        public void DeletesListedProductFoldersAndKeepsOthers()
        {
            string dir = Path.Combine(Path.GetTempPath(), "postun-" + Guid.NewGuid().ToString("N"));
            string omega = Path.Combine(dir, "PelvatraOmega"), aam = Path.Combine(dir, "PelvatraAlertMechanism"), other = Path.Combine(dir, "Data");
            foreach (string d in new[] { omega, aam, other }) Directory.CreateDirectory(Path.Combine(d, "LOGS"));
            string list = Path.Combine(dir, "dirs.txt");
            File.WriteAllLines(list, new[] { omega, aam, other });

            var (code, output) = Run.Program("OmegaPostUninstall.exe", $"\"{list}\" {int.MaxValue}", dir);   // no such parent: it does not wait

            Assert.False(Directory.Exists(omega), output);
            Assert.False(Directory.Exists(aam));
            Assert.True(Directory.Exists(other));
            Assert.Contains("NOT DELETED: " + other, output);
            Directory.Delete(dir, true);
        }
    }
}
