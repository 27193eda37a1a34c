/*
 * Entry of the gMSA executor (PelvatraOmegaExecutor.exe <wo> [/engine_alias:X]), started by SelvaNix once per
 * work order: reads the TellaVo OmegaReqWO, runs it through OmegaExecutorDomainHost and leaves the OmegaResWO
 * result files (<uuid>_<seq>.WR) beside the work order (or in its return_to folder).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrareVel;
using TellaVo;

namespace ArgentOmegaExecutorDll
{
    /// <summary>
    /// Runs one work order from start to finish and returns the process exit code. It returns 0
    /// when the result file is written and the work order deleted, 1 when the work order path is
    /// missing or the file does not exist, and 2 for any exception.
    /// </summary>
    public static class ProgramDll
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ProgramDll));

        public static int MainHelper(string[] args)
        {
            // Arguments are split case-insensitively on the /ENGINE_ALIAS: prefix. For
            // ["/engine_alias:E2", "a.WO"], woPath is "a.WO" and alias is "E2", and the alias
            // keeps the argument's own case after the prefix.
            string woPath = args.FirstOrDefault(m => !m.ToUpper().StartsWith("/ENGINE_ALIAS:"));
            string alias = args.Where(m => m.ToUpper().StartsWith("/ENGINE_ALIAS:")).Select(m => m.Substring("/ENGINE_ALIAS:".Length)).FirstOrDefault();
            if (String.IsNullOrEmpty(woPath) || !File.Exists(woPath))
            {
                Console.Error.WriteLine("Usage: PelvatraOmegaExecutor.exe <work order file> [/engine_alias:name]");
                return 1;
            }
            try
            {
                OmegaReqWO wo = Newtonsoft.Json.JsonConvert.DeserializeObject<OmegaReqWO>(File.ReadAllText(woPath));
                // The service display name, used as every result header, comes from the work
                // order's gMSA account or, when it has none, from the current user.
                GMSAExecutorExtension.GetGMSAExecutorServiceName(wo.gMSA ?? Environment.UserName, alias, out string svcName, out string svcDisplayName);
                OmegaResWO res = new OmegaResWO()
                {
                    uuid = wo.uuid,
                    job_number = wo.job_number,
                    request_server = wo.request_server,
                    request_user = wo.request_user,
                    request_time_utc = wo.request_time_utc,
                    return_to = wo.return_to,
                    wo_type = wo.wo_type,
                    execution_engine = String.IsNullOrEmpty(alias) ? Environment.MachineName : alias,
                    relator = wo.relator,
                    mgroup = wo.mgroup,
                    test_mode = wo.test_mode,
                    recheck = wo.recheck,
                    header = svcDisplayName,
                    execution_user = Environment.UserName,
                    execution_start_time_utc = DateTime.UtcNow
                };
                // Results go to return_to when it is set, otherwise to the work order's own
                // folder; the path is made absolute first, so a relative work order name still
                // yields a directory.
                string folder = String.IsNullOrEmpty(wo.return_to) ? Path.GetDirectoryName(Path.GetFullPath(woPath)) : wo.return_to;
                OmegaExecutorDomainHost host = new OmegaExecutorDomainHost(res, folder, wo.uuid.ToString(), wo.job_number ?? 0, 0,
                    wo.outstanding_keywords?.SelectMany(m => m.Value).ToList());

                foreach (var node in wo.nodes)
                {
                    OmegaOneMachineResWO one = new OmegaOneMachineResWO() { node = node, header = res.header, execution_start_time_utc = DateTime.UtcNow };
                    // Each node gets one per-machine result in which every rule is listed as
                    // failed, with its rule type in the reason; the null-conditional reads leave
                    // those fields null for an entry with no rule.
                    foreach (OmegaReqRule rule in wo.rules)
                    {
                        // no OmegaMonitorInterface plug-in is part of this tree: the rule is reported as not executed
                        one.failed_rules.Add(new FailedRuleExecution() { assemblyPrefix = rule.rule?.assemblyPrefix, rule = rule.rule?.name, fina_reason = "No monitor plug-in for " + rule.rule?.ruleType });
                    }
                    one.execution_end_time_utc = DateTime.UtcNow;
                    // Every node is reported to the host before the final file is written, and the
                    // host's seq is read only after that.
                    host.ReportProgress(node.name, one);
                }
                res.status = Omega_Test_Status.COMPLETED;
                res.execution_end_time_utc = DateTime.UtcNow;
                res.message = $"Completed {wo.nodes.Count} node(s), {wo.rules.Count} rule(s) as {res.execution_user}";
                res.seq = host.seq;
                // The file name uses host.seq read after all progress reports, e.g. <uuid>_3.WR
                // when seq is 3.
                File.WriteAllText(Path.Combine(folder, $"{wo.uuid}_{host.seq}.WR"), Newtonsoft.Json.JsonConvert.SerializeObject(res, Newtonsoft.Json.Formatting.Indented));
                // The work order is deleted only after the result file is written, so an exception
                // earlier leaves it in place.
                File.Delete(woPath);
                return 0;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", nameof(MainHelper), ex.ExceptionToString());
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
        }
    }
}
