/*
 * Holds the state for a lengthy operation on one machine and the loop that reports on it while it
 * runs. WriteWOInfo bundles a machine, a target folder and file name, a cancel event name and two
 * result objects. WaitLengthyOperation is built with the machine, message, engine and result;
 * DoWait then runs until eventOperEnd is set, logging and reporting progress every ten seconds.
 */
namespace TellaVo
{
    using DrareVel;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management.Automation;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Threading;

    public class WriteWOInfo
    {
        public string machine;
        public string folder;
        public string filename;
        public string cancelEventName;
        public OmegaResWO res_wo;
        public OmegaOneMachineResWO res;
    }

    public class WaitLengthyOperation
    {
        /// <summary>
        /// Manual reset keeps the event signalled once set, so DoWait's loop ends at its next check
        /// and stays ended.
        /// </summary>
        public EventWaitHandle eventOperEnd = new EventWaitHandle(false, EventResetMode.ManualReset);
        public int counter = 0;
        public OmegaOneMachineResWO result;
        public string engine;
        public string machine;
        public string message;
        public bool test_mode;
        public OmegaExecutorDomainHost host;

        public WaitLengthyOperation(string machine, string message, string engine, bool test_mode, OmegaOneMachineResWO result, OmegaExecutorDomainHost host)
        {
            this.engine = engine;
            this.machine = machine;
            this.message = message;
            this.result = result;
            this.host = host;
            this.test_mode = test_mode;
        }

        /// <summary>
        /// Takes an object so it fits a parameterized thread or thread-pool callback. Each 10000 ms
        /// timeout increments counter and traces the message; when a host is present, it also
        /// reports progress and clears the result.
        /// </summary>
        public static void DoWait(object obj)
        {
            WaitLengthyOperation operation = obj as WaitLengthyOperation;
            while (!operation.eventOperEnd.WaitOne(10000))
            {
                operation.counter++;
                operation.result.LogTrace(operation.engine, default(OmegaErrLevel), operation.message);
                if (operation.host != null)
                {
                    List<OmegaTrcLine> list = null;
                    // In test mode the trace lines are copied into a new list before the report
                    // and clear, then added back, so they build up across reports instead of being
                    // dropped.
                    if (operation.test_mode)
                    {
                        List<OmegaTrcLine> trace_lines = operation.result.trace_lines;
                        list = (trace_lines != null) ? trace_lines.ToList<OmegaTrcLine>() : null;
                    }
                    operation.host.ReportProgress(operation.machine, operation.result, null);
                    operation.result.Clear();
                    if (list != null)
                    {
                        operation.result.trace_lines.AddRange(list);
                    }
                }
            }
        }
    }
}
