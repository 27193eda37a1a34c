/*
 * Holds the state for watching the SQL backend: a named event that signals SQL failure, timestamps
 * and an escalation flag for offline periods, and a callback that runs the real connection test.
 * Because the event is named, other holders of the same name see the same signal.
 */
using System;
using System.Reflection;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Threading;
using log4net;

namespace VelsaVan
{
    public delegate string GetRemoteMailXml();

    public delegate bool NativeTestSqlBackend(ref string maskedConnectionString);

    public class TestSqlBackend
    {
        public EventWaitHandle eventSqlFailure { get; set; }
        public DateTime? dtSqlOfflineUtc { get; set; }
        public DateTime? dtSqlOfflineEscalationUtc { get; set; }
        public Boolean bSqlOfflineEscalated { get; set; }
        public DateTime? dtSqlOfflineEventLastFired { get; set; }

        public NativeTestSqlBackend fnNativeTestSqlBackend { get; set; }

        /// <summary>
        /// Joins an existing event of this name if there is one. If opening throws for any reason,
        /// it creates a manual-reset event that starts unsignalled.
        /// </summary>
        public TestSqlBackend(string sqlEventName, NativeTestSqlBackend fnNativeTestSqlBackend)
        {
            try
            {
                this.eventSqlFailure = EventWaitHandle.OpenExisting(sqlEventName);
            }
            catch
            {
                this.eventSqlFailure = new EventWaitHandle(false, EventResetMode.ManualReset, sqlEventName);
            }
            this.fnNativeTestSqlBackend = fnNativeTestSqlBackend;
            this.dtSqlOfflineUtc = null;
            this.dtSqlOfflineEventLastFired = null;
        }
        /// <summary>
        /// WaitOne(0) polls without blocking. Because the event is manual-reset, it keeps reporting
        /// true until something resets it.
        /// </summary>
        public bool Signalled()
        {
            return this.eventSqlFailure.WaitOne(0);
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
