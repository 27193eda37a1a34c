/*
 * Starts a command line on the target machine through WMI's Win32_Process.Create, using the shared
 * GlobalVariables.g_scope, and waits for it to exit by watching Win32_ProcessStopTrace events.
 * StartCLIWMI must run first: it starts the watcher before creating the process, so an early exit
 * still raises an event. WaitProcExitWMI then blocks on the reset event for up to timeout seconds.
 * The event handler runs on a watcher thread and matches each stop event against ProcessId under
 * pidLock. On a match it records the exit status and signals the waiting caller.
 */
using System;
using System.Management;
using System.Reflection;
using System.Threading;

using DrareVel;

using log4net;

namespace TorraBex
{
    // when some test ARE to be run, we use this class to start and monitor the process
    // uses a synchronus WaitHandle
    class RunProcWMI
    {
        public string program;
        public UInt32 ProcessId;
        public int exitcode;
        /// <summary>
        /// Counted in seconds and multiplied by 1000 when waiting, so 60 gives a 60000 ms wait.
        /// </summary>
        public int timeout = 60; // maximum allowed time to wait until the process exits
        ManualResetEvent mre = new ManualResetEvent(false);
        ManagementEventWatcher watcher; // started before the process is created so a quick exit is not missed
        private readonly object pidLock = new object();

        // my logger
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        public bool StartCLIWMI()
        {
            try
            {
                // Disposes any watcher left over from an earlier start before a new one is
                // created.
                ReleaseWatcher();
                watcher = new ManagementEventWatcher(GlobalVariables.g_scope, new WqlEventQuery("Win32_ProcessStopTrace"));
                watcher.EventArrived += new EventArrivedEventHandler(ProcessStoptEventArrived);
                watcher.Start();
                ObjectGetOptions opt = new ObjectGetOptions();
                ManagementPath path = new ManagementPath("Win32_Process");
                using (ManagementClass cmd = new ManagementClass(GlobalVariables.g_scope, path, opt))
                {
                    using (ManagementBaseObject inParams = cmd.GetMethodParameters("Create"))
                    {
                        inParams["CommandLine"] = program;

                        // The lock is held until ProcessId is stored, so a stop event handled
                        // meanwhile waits and is compared against the new id, not the previous
                        // value.
                        lock (pidLock)
                        using (ManagementBaseObject outParams = cmd.InvokeMethod("Create", inParams, null))
                        {
                            // A nonzero returnValue means no process was created, so no stop event
                            // can match and the watcher is released.
                            if ((UInt32)outParams["returnValue"] != 0)
                            {
                                log.ErrorFormat("Could not start process {0}. (Error: {1})", program, outParams["returnValue"]);
                                ReleaseWatcher();
                                return false;
                            }
                            else
                            {
                                ProcessId = (UInt32)outParams["processId"];
                                return true;
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
                ReleaseWatcher();
                return false;
            }
        }
        private void ReleaseWatcher()
        {
            if (watcher == null) return;
            // Stop errors are ignored so that Dispose and clearing the field still happen.
            try { watcher.Stop(); } catch (Exception) { }
            watcher.Dispose();
            watcher = null;
        }
        public bool WaitProcExitWMI()
        {
            try
            {
                // wait for the process to exit monitoring the exit event (StartCLIWMI started the watcher)
                using (ManagementEventWatcher w = watcher)
                {
                    // Ownership moves to the local w, so the using block disposes it once and a
                    // later ReleaseWatcher skips it.
                    watcher = null;
                    // On timeout this returns false and exitcode keeps whatever value it held
                    // before.
                    if (!mre.WaitOne(timeout*1000))
                    {
                        w.Stop();
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
                return false;
            }
        }
        private void ProcessStoptEventArrived(object sender, EventArrivedEventArgs e)
        {
            try
            {
                lock (pidLock)
                {
                    // The query has no filter, so every process that stops on the target raises
                    // this handler; only the started id is acted on.
                    if ((UInt32)e.NewEvent.Properties["ProcessId"].Value == ProcessId)
                    {
                        // ExitStatus is unsigned; in the default unchecked context 0xFFFFFFFF
                        // becomes -1.
                        exitcode = (int)((UInt32)e.NewEvent.Properties["ExitStatus"].Value);
                        mre.Set();
                    }
                }
            }
            catch (Exception ex)
            {
                // We will dp nothing here. the time out will occur
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.Message);
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }
    }
}
