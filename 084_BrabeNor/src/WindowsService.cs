/*
 * Starts, stops or restarts a Windows service, locally or on a named computer, through
 * ServiceController, and FireAlert reports the outcome as a bool. After sending the command, each
 * branch polls the service status once per second. Running or Stopped settles the result at once,
 * while a pending state either counts as success straight away or keeps the poll going, depending
 * on bWaitStatus. The optional shuttingdown callback replaces the plain one-second sleep and can
 * end a wait early, which is logged as a skipped wait. Any exception is logged to log4net and to
 * the logger callback, and the result is false.
 */
using System;
using Newtonsoft.Json;
using AAMCommon;
using log4net;
using System.ServiceProcess;
using DrareVel;

namespace BrabeNor
{
    public class WindowsService: PelvatraAlert
    {

        static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Null or empty means the local machine. FireAlert then overwrites it with the machine
        /// name, so later calls on the same instance reach the local machine by name through the
        /// remote constructor.
        /// </summary>
        public string Computer
        {
            get;
            set;
        }
        public string ServiceName
        {
            get;
            set;
        }
        public WindowsServiceOperation Operation
        {
            get;
            set;
        }

        /// <summary>
        /// When false, Start, Stop and the start phase of Restart return true as soon as a poll
        /// finds the service neither Running nor Stopped, for example StartPending.
        /// </summary>
        public bool bWaitStatus
        {
            get;
            set;
        }

        /// <summary>
        /// Restart counts as long-running even when bWaitStatus is false, because its stop phase
        /// always polls until the service has stopped.
        /// </summary>
        public bool IsLongRunning()
        {
            return (bWaitStatus || Operation == WindowsServiceOperation.Restart);
        }

        #region Fire Alert

        /// <summary>
        /// Returns true on success, and also when shuttingdown cuts a Start or Stop wait short.
        /// Returns false when the service settles in the opposite state, when Restart's stop phase
        /// is cut short, when Operation matches no case, or when an exception is thrown.
        /// </summary>
        public bool FireAlert(IsShuttingDownCallback shuttingdown, GetAGVarCallback fnGetAGVar, GetCMDBXVarCallback fnGetCMDBXVar, GetCMDBXExtraVarCallback fnGetCMDBXExtraVar, LogLineCallback logger = null, object data = null)
        {
            try
            {
                ServiceController m_sc;
                if (string.IsNullOrEmpty(this.Computer))
                {
                    m_sc = new ServiceController(ServiceName);
                    this.Computer = System.Environment.MachineName;
                }
                else
                {
                    m_sc = new ServiceController(ServiceName, this.Computer);
                }

                switch (Operation)
                {
                    case WindowsServiceOperation.Start:
                        // After Start, Running gives true and Stopped gives false. A pending state
                        // gives true unless bWaitStatus keeps the loop polling.
                        m_sc.Start();
                        while (true)
                        {
                            m_sc.Refresh();
                            if (m_sc.Status == ServiceControllerStatus.Running)
                            {
                                return true;
                            }
                            else if (m_sc.Status == ServiceControllerStatus.Stopped)
                            {
                                return false;
                            }
                            else if (!this.bWaitStatus)
                            {
                                return true;
                            }
                            else
                            {
                                if (shuttingdown == null)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                }
                                else
                                {
                                    // shuttingdown is called with 1000 in place of the sleep, and
                                    // a true result leaves the loop.
                                    if (shuttingdown(1000))
                                        break;
                                }
                            }
                        }
                        // Reached only when shuttingdown ended the wait; the operation is still
                        // reported as successful.
                        Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, string.Format("SKIPPED waiting for service '{0}' at {1} to start", ServiceName, this.Computer));
                        return true;

                    case WindowsServiceOperation.Stop:
                        // Mirrors Start with the roles swapped: Running means the stop failed and
                        // gives false, Stopped gives true.
                        m_sc.Stop();

                        while (true)
                        {
                            m_sc.Refresh();
                            if (m_sc.Status == ServiceControllerStatus.Running)
                            {
                                return false;
                            }
                            else if (m_sc.Status == ServiceControllerStatus.Stopped)
                            {
                                return true;
                            }
                            else if (!this.bWaitStatus)
                            {
                                return true;
                            }
                            else
                            {
                                if (shuttingdown == null)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                }
                                else
                                {
                                    if (shuttingdown(1000))
                                        break;
                                }
                            }
                        }
                        Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, string.Format("SKIPPED waiting for service '{0}' at {1} to shut down", ServiceName, this.Computer));
                        return true;

                    case WindowsServiceOperation.Restart:
                        // This stop phase ignores bWaitStatus and keeps polling until the service
                        // is Stopped or Running or shuttingdown returns true. A Running result
                        // aborts the restart with false.
                        m_sc.Stop();
                        bool bStopped = false;
                        while (true)
                        {
                            m_sc.Refresh();
                            if (m_sc.Status == ServiceControllerStatus.Running)
                            {
                                return false;
                            }
                            else if (m_sc.Status == ServiceControllerStatus.Stopped)
                            {
                                bStopped = true;
                                break;
                            }
                            else
                            {
                                if (shuttingdown == null)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                }
                                else
                                {
                                    if (shuttingdown(1000))
                                        break;
                                }
                            }
                        }
                        // An interrupted stop phase gives false, unlike Start and Stop, where an
                        // interrupted wait gives true; the service is not started again.
                        if (!bStopped)
                        {
                            Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, string.Format("SKIPPED waiting for service '{0}' at {1} to shut down", ServiceName, this.Computer));
                            return false;
                        }

                        // The start phase follows the same rules as the Start case, including
                        // bWaitStatus.
                        m_sc.Start();
                        while (true)
                        {
                            m_sc.Refresh();
                            if (m_sc.Status == ServiceControllerStatus.Running)
                            {
                                return true;
                            }
                            else if (m_sc.Status == ServiceControllerStatus.Stopped)
                            {
                                return false;
                            }
                            else if (!this.bWaitStatus)
                            {
                                return true;
                            }
                            else
                            {
                                if (shuttingdown == null)
                                {
                                    System.Threading.Thread.Sleep(1000);
                                }
                                else
                                {
                                    if (shuttingdown(1000))
                                        break;
                                }
                            }
                        }

                        Logger.LogMessage(logger, data, OmegaErrLevel.INFORMATIONAL, string.Format("SKIPPED waiting for service '{0}' at {1} to start", ServiceName, this.Computer));
                        return true;
                }

            }
            catch (Exception e)
            {
                // The exception goes to log4net at fatal level with its trace, and to the logger
                // callback as CRITICAL when one is given.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
                (logger)?.Invoke(OmegaErrLevel.CRITICAL, e.ExceptionToString(), data);
            }

            // Reached after an exception or when Operation matches none of the cases.
            return false;

        }
        #endregion

        #region child classes

        /// <summary>
        /// Chooses the FireAlert branch; any other numeric value matches no case, so FireAlert
        /// returns false.
        /// </summary>
        public enum WindowsServiceOperation
        {
            Stop = 0,
            Start = 1,
            Restart = 2
        }

        #endregion
    }
}
