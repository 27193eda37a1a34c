/*
 * Drives the executor service's folder pass through reflection and, in one test, runs the whole
 * service from a terminal. SelvaNix.exe is loaded once from Run.Out. Each pass first stores the
 * account in the service's static ServiceAccount and then invokes its private static
 * ProcessOneFolder on a fresh temporary folder. Outcomes are read from the files left in that
 * folder, from the service's static dictionary of running executors keyed by uuid, and from the
 * .WR files written under the output's WO folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Backend.Tests
{
    // SelvaNix (gMSA executor service) and PelvatraOmegaExecutor.exe, which it starts once per work order.
    public class ExecutorTests
    {
        /// <summary>
        /// Static readonly fields are set once for the class, so every test shares this loaded
        /// assembly and its statics.
        /// </summary>
        static readonly Assembly Selva = Assembly.LoadFrom(Path.Combine(Run.Out, "SelvaNix.exe"));
        static readonly Type Globals = Selva.GetType("SelvaNix.GlobalVariables");

        static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "wo_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The uuid is concatenated in its default hyphenated form without braces; the order holds
        /// one node and one PING rule.
        /// </summary>
        static string WOJson(Guid uuid) =>
            "{\"uuid\":\"" + uuid + "\",\"relator\":\"R1\",\"nodes\":[{\"name\":\"NODE1\"}],\"rules\":[{\"rule\":{\"assemblyPrefix\":\"OmegaWin\",\"ruleType\":\"PING\",\"name\":\"Ping1\"}}]}";

        /// <summary>
        /// ServiceAccount is set before the call so that the pass sees the test's account. An
        /// exception inside ProcessOneFolder reaches the test wrapped in a
        /// TargetInvocationException.
        /// </summary>
        static void ProcessOneFolder(string folder, string account)
        {
            Globals.GetProperty("ServiceAccount").SetValue(null, account);
            object[] args = { folder, false, false };
            Selva.GetType("SelvaNix.MyService").GetMethod("ProcessOneFolder", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        [Fact]
        public void WorkOrderFileNames_OnlyThisAccountsUuidFilesAreTakenAndBadOnesSetAside()
        {
            string dir = NewFolder();
            Guid good = Guid.NewGuid(), other = Guid.NewGuid(), bad = Guid.NewGuid();
            File.WriteAllText(Path.Combine(dir, $"job{{{good}}}.svc1.WG"), WOJson(good));
            File.WriteAllText(Path.Combine(dir, $"job{{{other}}}.svc2.WG"), WOJson(other));   // another account's order
            File.WriteAllText(Path.Combine(dir, $"job{good}.svc1.WG"), WOJson(good));        // uuid without braces
            File.WriteAllText(Path.Combine(dir, $"job{{{bad}}}.svc1.WG"), "not json");

            ProcessOneFolder(dir, "svc1");

            var names = Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(m => m).ToList();
            // taken, but the executor does not lie beside the test's DrareVel.dll: its start fails and the order waits for the next pass
            Assert.Contains($"job{{{good}}}.svc1.WG", names);
            Assert.Contains($"job{{{other}}}.svc2.WG", names);
            Assert.Contains($"job{good}.svc1.WG", names);
            Assert.Contains($"job{{{bad}}}.svc1.WG.BAD", names);
            // Four files were written and four names remain: nothing is added or deleted, and only
            // the file holding bad JSON is renamed.
            Assert.Equal(4, names.Count);
        }

        [Fact]
        public void CancelFile_StopsTheRunningExecutorOfThatUuidAndIsConsumed()
        {
            string dir = NewFolder();
            Guid uuid = Guid.NewGuid();
            var running = (Dictionary<Guid, Process>)Globals.GetField("g_dictRunningIsoTEs").GetValue(null);
            // sleep 60 outlasts the five-second wait below, so an exit within that wait shows that
            // the pass ended it.
            Process p = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false });
            // A second Process object for the same pid goes into the dictionary, while p stays the
            // test's own handle for WaitForExit.
            lock (running) running[uuid] = Process.GetProcessById(p.Id);
            string cancel = Path.Combine(dir, $"job{{{uuid}}}.svc1.WG.CANCEL");
            File.WriteAllText(cancel, "");

            ProcessOneFolder(dir, "svc1");

            Assert.False(File.Exists(cancel));
            Assert.True(p.WaitForExit(5000));
            lock (running) Assert.False(running.ContainsKey(uuid));
        }

        [Fact]
        public void DroppedWorkOrder_IsRunByTheExecutorWhichLeavesItsResult()
        {
            string wo = Path.Combine(Run.Out, "WO");
            Directory.CreateDirectory(Path.Combine(wo, Environment.MachineName));
            Guid uuid = Guid.NewGuid();
            File.WriteAllText(Path.Combine(wo, $"t{{{uuid}}}.{Environment.UserName}.WG"), WOJson(uuid));

            var psi = Run.UnderTerminal("mono SelvaNix.exe /ACL", 16, Run.Out);
            string output;
            // ReadToEnd returns when the output closes, and only then is WaitForExit called, so a
            // full pipe cannot stall the wait.
            using (var p = Process.Start(psi)) { output = p.StandardOutput.ReadToEnd(); p.WaitForExit(); }

            Assert.True(output.Contains($"({uuid}) Start isolate monitoring NODE1"), output);
            string result = File.ReadAllText(Directory.GetFiles(wo, $"{uuid}_*.WR").OrderBy(m => m).Last());
            Assert.Contains("\"status\": 2", result);   // Omega_Test_Status.COMPLETED
            Assert.Contains("Completed 1 node(s), 1 rule(s)", result);
            Assert.Contains("Ping1", File.ReadAllText(Path.Combine(wo, $"{uuid}_0.WR")));
            // Run.Out outlives the test, so this uuid's result files are deleted here.
            foreach (string f in Directory.GetFiles(wo, $"{uuid}_*.WR")) File.Delete(f);
        }
    }
}
