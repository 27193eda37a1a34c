/*
 * Starts the built post-uninstall program with a text file that lists folders and with
 * int.MaxValue as its second argument. It then checks on disk which of the listed folders were
 * removed. The second test starts the program through mono directly, so that a Turkish locale can
 * be set in the child's environment.
 */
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
            // Each folder gets a LOGS subfolder, so a deleted folder had to be removed together
            // with its contents.
            foreach (string d in new[] { omega, aam, other }) Directory.CreateDirectory(Path.Combine(d, "LOGS"));
            string list = Path.Combine(dir, "dirs.txt");
            // Data is listed too, but it is not a product folder. It must survive and be reported
            // as not deleted.
            File.WriteAllLines(list, new[] { omega, aam, other });

            var (code, output) = Run.Program("OmegaPostUninstall.exe", $"\"{list}\" {int.MaxValue}", dir);   // no such parent: it does not wait

            // The program's output is passed as the failure message, to show why a folder is still
            // there.
            Assert.False(Directory.Exists(omega), output);
            Assert.False(Directory.Exists(aam));
            Assert.True(Directory.Exists(other));
            Assert.Contains("NOT DELETED: " + other, output);
            Directory.Delete(dir, true);
        }

        // Under a Turkish system culture "i" upper-cases to a dotted capital; the listed alert-mechanism folder is still deleted.
        [Fact]
        public void DeletesListedFoldersUnderTurkishCulture()
        {
            string dir = Path.Combine(Path.GetTempPath(), "postun-" + Guid.NewGuid().ToString("N"));
            string aam = Path.Combine(dir, "PelvatraAlertMechanism");
            Directory.CreateDirectory(aam);
            string list = Path.Combine(dir, "dirs.txt");
            File.WriteAllLines(list, new[] { aam });

            // Run.Out is the folder of built programs. Output is redirected so that it can appear
            // in the failure message.
            var psi = new ProcessStartInfo("mono", $"\"{Path.Combine(Run.Out, "OmegaPostUninstall.exe")}\" \"{list}\" {int.MaxValue}") { UseShellExecute = false, RedirectStandardOutput = true };
            // Both variables set the Turkish locale, and only for the child process.
            psi.EnvironmentVariables["LANG"] = psi.EnvironmentVariables["LC_ALL"] = "tr_TR.UTF-8";
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.False(Directory.Exists(aam), output);
            }
            Directory.Delete(dir, true);
        }
    }
}
