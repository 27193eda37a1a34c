/*
 * Entry of the action runner (ArgentOmegaAction.exe <action file>): reads the TellaVo OmegaRunAction, steps
 * through its actions (honouring each one's sleep) and leaves the log named by OmegaRunAction.GetLogFileName()
 * beside the action file. No action-type plug-in is part of this tree: each step is logged as not executed.
 */
using System;
using System.IO;
using System.Text;
using TellaVo;

namespace ArgentOmegaActionDll
{
    public static class ProgramDll
    {
        public static int MainHelper(string[] args)
        {
            if (args.Length < 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("Usage: ArgentOmegaAction.exe <action file>");
                return 1;
            }
            try
            {
                OmegaRunAction run = Newtonsoft.Json.JsonConvert.DeserializeObject<OmegaRunAction>(File.ReadAllText(args[0]));
                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"{DateTime.UtcNow:u} Action {run.action.name} on {run.node?.name} ({run.uuid})");
                foreach (OmegaOneAction one in run.action.actions ?? new System.Collections.Generic.List<OmegaOneAction>())
                {
                    if (one.sleep.HasValue && one.sleep.Value > 0)
                        System.Threading.Thread.Sleep(one.sleep.Value * 1000);
                    sb.AppendLine($"{DateTime.UtcNow:u} {one.name} ({one.type}): no action plug-in, not executed");
                }
                string log = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(args[0])), run.GetLogFileName());
                File.WriteAllText(log, sb.ToString());
                Console.WriteLine(log);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
        }
    }
}
