/*
 * Runs the SYVIVO executable as a separate process against a new temporary folder that holds
 * subfolders A and B, and checks the exit code and output of its stamp, verify, refresh and trim
 * options. Each test instance creates its own folder in the constructor and deletes it on dispose,
 * so no two tests share a package.json or data files. The Syvivo helper passes the quoted folder
 * first and the option second to Run.Program, which returns the code and the captured output that
 * the assertions read.
 */
using System;
using System.IO;
using Xunit;

namespace Backend.Tests
{
    // 012_SYVIVO: stamps a product folder into package.json, verifies/refreshes it, trims shared files into COMMON\
    public class SyvivoTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so the GUID gives every test its own folder, even
        /// when tests run repeatedly or side by side.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "syvivo-" + Guid.NewGuid().ToString("N"));

        public SyvivoTests()
        {
            // File.WriteAllText does not create missing directories, so both subfolders must exist
            // before a test writes into them.
            Directory.CreateDirectory(Path.Combine(dir, "A"));
            Directory.CreateDirectory(Path.Combine(dir, "B"));
        }

        public void Dispose()
        {
            // A failed delete, for example of a folder that is already gone, is swallowed so
            // cleanup cannot fail a passing test.
            try { Directory.Delete(dir, true); } catch { }
        }

        (int Code, string Output) Syvivo(string option, string exe = "SYVIVO.exe")
        {
            // The folder is quoted so a path with spaces stays one argument. The trim test
            // replaces the bare default exe name with a full path so that it runs a relocated
            // copy.
            return Run.Program(exe, "\"" + dir + "\" " + option);
        }

        [Fact]
        public void VerifyCatchesChangedFileUntilRefreshed()
        {
            File.WriteAllText(Path.Combine(dir, "A", "a.exe"), "aaaa");
            File.WriteAllText(Path.Combine(dir, "B", "b.dll"), "bbbb");
            // The build option stamps the folder, and the next assertion checks the write time it
            // gives package.json, not the file's content.
            Assert.Equal(0, Syvivo("/stamp:build").Code);
            // dated to the build month of the product version 2.2A-2607-A
            Assert.Equal(new DateTime(2026, 7, 1, 1, 1, 1), File.GetLastWriteTime(Path.Combine(dir, "package.json")));
            Assert.Equal(0, Syvivo("/verify").Code);

            File.WriteAllText(Path.Combine(dir, "B", "b.dll"), "cccc"); // same length: caught by the CRC
            var (code, output) = Syvivo("/verify");
            Assert.Equal(1, code);
            Assert.Contains("*** CHANGED file: b.dll", output);

            // A package.patch that names the changed file in upper case turns the failure into
            // output containing the hacking warning, with exit code 0. It is deleted before
            // refresh so that the later verify runs without it.
            File.WriteAllText(Path.Combine(dir, "package.patch"), "B.DLL");
            (code, output) = Syvivo("/verify");
            Assert.Equal(0, code);
            Assert.Contains("Potential Hacking", output);
            File.Delete(Path.Combine(dir, "package.patch"));

            // Refresh records the current files, so the changed b.dll verifies cleanly again.
            Assert.Equal(0, Syvivo("/refresh").Code);
            Assert.Equal(0, Syvivo("/verify").Code);

            // Here a name inside package.json is edited by hand instead of a file on disk, and
            // this is reported as corrupted package information with exit code 1, not as a changed
            // file.
            File.WriteAllText(Path.Combine(dir, "package.json"), File.ReadAllText(Path.Combine(dir, "package.json")).Replace("a.exe", "x.exe"));
            (code, output) = Syvivo("/verify");
            Assert.Equal(1, code);
            Assert.Contains("Corrupted package file information", output);
        }

        // a file that cannot be read (a link to nothing, as long as the file it replaces) fails the stamp, which then
        // writes no package file, and fails the check
        [Fact]
        public void UnreadableFileFailsStampAndVerify()
        {
            string link = Path.Combine(dir, "B", "b.dll");
            // ln -s makes a dangling symbolic link: the name exists but cannot be opened. Waiting
            // for ln ensures the link is in place before SYVIVO starts.
            void Link() { using (var ln = System.Diagnostics.Process.Start("ln", "-s gone \"" + link + "\"")) ln.WaitForExit(); }
            File.WriteAllText(Path.Combine(dir, "A", "a.exe"), "aaaa");
            Link();
            var (code, output) = Syvivo("/stamp");
            Assert.Equal(1, code);
            Assert.Contains("Could not stamp folder", output);
            Assert.False(File.Exists(Path.Combine(dir, "package.json")));

            // The link is swapped for a real file so the stamp succeeds, then put back, so that
            // only verify meets the unreadable file.
            File.Delete(link);
            File.WriteAllText(link, "bbbb");
            Assert.Equal(0, Syvivo("/stamp").Code);
            File.Delete(link);
            Link();
            (code, output) = Syvivo("/verify");
            Assert.Equal(1, code);
            Assert.Contains("Could not verify folder", output);
        }

        [Fact]
        public void TrimMovesSharedLibrariesToCommonAndProgramStillStarts()
        {
            // The two copied libraries land in both A and B, so each appears twice. Trim is
            // expected to move Newtonsoft.Json.dll into COMMON, while a.exe, present once, and the
            // root PelvatraRTCore.dll stay where they are.
            foreach (var file in new[] { "SYVIVO.exe", "PelvatraRTCore.dll" })
                File.Copy(Path.Combine(Run.Out, file), Path.Combine(dir, file));
            foreach (var sub in new[] { "A", "B" })
                foreach (var file in new[] { "Newtonsoft.Json.dll", "PelvatraOmegaFileInfo.dll" })
                    File.Copy(Path.Combine(Run.Out, file), Path.Combine(dir, sub, file));
            File.WriteAllText(Path.Combine(dir, "A", "a.exe"), "aaaa");
            Assert.Equal(0, Syvivo("/stamp").Code);

            Assert.Equal(0, Syvivo("/trim").Code);
            Assert.True(File.Exists(Path.Combine(dir, "COMMON", "Newtonsoft.Json.dll")));
            Assert.False(File.Exists(Path.Combine(dir, "A", "Newtonsoft.Json.dll")));
            Assert.True(File.Exists(Path.Combine(dir, "A", "a.exe")));
            Assert.True(File.Exists(Path.Combine(dir, "PelvatraRTCore.dll")));

            // the copy in the trimmed folder finds its libraries in COMMON\ through the hook
            var (code, output) = Syvivo("/verify", Path.Combine(dir, "SYVIVO.exe"));
            // The output is passed as the assertion message, so a failure shows what the relocated
            // copy printed.
            Assert.True(code == 0, output);
        }
    }
}
