// The commands of ShowUsage whose work lies in other parts of the tree: /purge hands on to the purge programs (AOFPurge
// in the Forecaster's home: performance data of its data stores; PrivaNo beside this one: the compliance (SIEM) repositories),
// with the arguments they take; /cpu_limit sets the CPU limits that SelvaNix reads from PelmeRo.exe.config;
// /pelvatra_free_monitoring sets the common setting that the setup writes (Constants.PelvatraFreeMonitoring).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using DaldeMex;
using DrareVel;
using TellaVo;

namespace TorlaTix
{
    partial class Program
    {
        static Action GetPurgeOrLimitCommand(string command, Dictionary<string, string> o)
        {
            switch (command)
            {
                case "purge":
                    if (o.ContainsKey("performance"))
                        return () => RunPurge(ForecasterHome(), AOFCommon.Constants.AOFPurgeProcess, o, "datastore", "batch");
                    if (o.ContainsKey("compliance"))
                        return () => RunPurge(Utilities.GetCurrentAssemblyDirectory(), DalveTra.Constants.SIEMPurgeProcess, o, "repository", "batch");
                    break;
                case "cpu_limit":
                    return () => SetCpuLimit(ParseLimit(o, "total"), ParseLimit(o, "process"));
                case "pelvatra_free_monitoring":
                    bool? enable = o.ContainsKey("enable") ? true : o.ContainsKey("disable") ? false : (bool?)null;
                    return () => SetPelvatraFreeMonitoring(enable);
            }
            return null;
        }

        static int? ParseLimit(Dictionary<string, string> o, string key)
        {
            string value;
            if (!o.TryGetValue(key, out value))
                return null;
            int limit;
            if (!int.TryParse(value, out limit) || limit <= 0 || limit > 100)
                throw new MyUserException("Invalid argument: /{0}:{1} (1 - 100)", key, value);
            return limit;
        }

        /// <summary>
        /// The Forecaster's home (HOME_PATH in the registry), where its programs and SQLConfig.xml lie
        /// </summary>
        static string ForecasterHome()
        {
            string home;
            if (!Utilities.GetHomePathByReg(AOFCommon.Constants.AOFRegHive, GlobalVariables.g_EngineAlias, out home))
                throw new MyUserException("Pelvatra Omega Forecaster is not installed (no {0} in the registry)", AOFCommon.Constants.AOFRegHive);
            return home;
        }

        /// <summary>
        /// Runs a purge program of this installation in its folder with the given arguments and logs what it prints
        /// </summary>
        static void RunPurge(string dir, string program, Dictionary<string, string> o, params string[] keys)
        {
            string path = Path.Combine(dir, program);
            if (!File.Exists(path))
                throw new MyUserException("File does not exist: {0}", path);

            var args = new List<string>();
            foreach (string key in keys)
            {
                string value;
                if (o.TryGetValue(key, out value))
                    args.Add(string.Format("\"/{0}:{1}\"", key, value));
            }

            using (Process proc = new Process())
            {
                proc.StartInfo.FileName = path;
                proc.StartInfo.WorkingDirectory = dir;
                proc.StartInfo.Arguments = string.Join(" ", args);
                proc.StartInfo.UseShellExecute = false;
                proc.StartInfo.CreateNoWindow = true;
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;
                DataReceivedEventHandler print = (sender, e) => { if (e.Data != null) log.Info(e.Data); };
                proc.OutputDataReceived += print;
                proc.ErrorDataReceived += print;
                log.InfoFormat("Starting {0} {1}", program, proc.StartInfo.Arguments);
                proc.Start();
                proc.BeginOutputReadLine();
                proc.BeginErrorReadLine();
                proc.WaitForExit();
                if (proc.ExitCode != 0)
                    throw new MyUserException("{0} failed (exit code {1})", program, proc.ExitCode);
            }
        }

        /// <summary>
        /// Sets (or shows) the system CPU usage limit and the process CPU throttle of this generator's executor service
        /// </summary>
        static void SetCpuLimit(int? total, int? process)
        {
            if (GlobalVariables.g_configuration == null)
                throw new MyUserException("Current installation has no Generator configuration (PelmeRo.exe.config)");

            var settings = GlobalVariables.g_configuration.AppSettings.Settings;
            foreach (var limit in new[] { Tuple.Create(CallaBex.Constants.systemCpuUsageLimit, total), Tuple.Create(CallaBex.Constants.processCpuUsageLimit, process) })
            {
                if (limit.Item2 == null)
                    continue;
                settings.Remove(limit.Item1);
                settings.Add(limit.Item1, limit.Item2.Value.ToString());
            }
            if (total != null || process != null)
            {
                GlobalVariables.g_configuration.Save();
                LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, SeverityType.MEDIUM, "TorlaTix", "CPU Usage Limit",
                    "Successfully set CPU Usage Limit of {0}\r\nOperated By: {1} \r\nOperated At: {2}", GlobalVariables.EngineName, Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
            }
            log.InfoFormat("System CPU Usage Limit: {0}%", settings[CallaBex.Constants.systemCpuUsageLimit]?.Value ?? CallaBex.Constants.DefaultSystemCpuLimit + " (default)");
            log.InfoFormat("Process CPU Usage Limit: {0}%", settings[CallaBex.Constants.processCpuUsageLimit]?.Value ?? CallaBex.Constants.DefaultProcessCpuLimit + " (default)");
        }

        /// <summary>
        /// Turns the free auto-monitoring feature on or off (or shows it)
        /// </summary>
        static void SetPelvatraFreeMonitoring(bool? enable)
        {
            if (GlobalVariables.g_eEngineType != EngineType.PRIMARY_GENERATOR)
                throw new MyUserException("Current installation ({0}) is not a primary Generator", GlobalVariables.EngineName);

            if (enable != null)
            {
                Helper.SetCommonMobarIntValue(Constants.PelvatraFreeMonitoring, enable.Value ? 1 : 0);
                LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, SeverityType.MEDIUM, "TorlaTix", "Pelvatra Free Monitoring",
                    "Successfully {0} Pelvatra Free Auto-Monitoring\r\nOperated By: {1} \r\nOperated At: {2}", enable.Value ? "enabled" : "disabled", Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
            }
            log.InfoFormat("Pelvatra Free Auto-Monitoring: {0}", Helper.GetCommonMobarStringValue(Constants.PelvatraFreeMonitoring, "1") != "0" ? "Enabled" : "Disabled");
        }
    }
}
