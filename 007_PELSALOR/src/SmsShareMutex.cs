/*
 * Lets several processes take turns using SMS through a named global mutex and a named
 * manual-reset event, opening each object or creating it if absent. Lock sets the event while it
 * waits on the mutex, so other code waiting on that event can see a pending request, and then
 * clears it. bLocked records ownership, and Dispose releases the mutex only when it is set.
 * Because a mutex is owned by a thread, Dispose must run on the thread that called Lock.
 */
using log4net;
using System;
using System.Reflection;
using System.Threading;

namespace PELSALOR
{
    class SmsShareMutex : IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public Mutex _mSmsShare;
        public EventWaitHandle _eventSmsRelease;

        public bool bLocked;

        public SmsShareMutex()
        {
            try
            {
                _mSmsShare = Mutex.OpenExisting(@"Global\AT_SMS_MUTEX");
            }
            catch
            {
                // OpenExisting throws when no process has created the mutex yet, so the first
                // process creates it here, initially unowned.
                _mSmsShare = new Mutex(false, @"Global\AT_SMS_MUTEX");
            }

            try
            {
                _eventSmsRelease = EventWaitHandle.OpenExisting(@"Global\AT_SMS_REQ_EVENT");
            }
            catch
            {
                // Manual reset keeps the event signaled until Lock resets it, so every waiter sees
                // the request.
                _eventSmsRelease = new EventWaitHandle(false, EventResetMode.ManualReset, @"Global\AT_SMS_REQ_EVENT");
            }
        }

        public bool Lock(int iMaxWait)
        {
            try
            {
                _eventSmsRelease.Set();

                try
                {
                    // iMaxWait is in seconds. For example, 5 waits up to 5000 ms, and 0 only tests
                    // the mutex once.
                    bLocked = _mSmsShare.WaitOne(iMaxWait * 1000);
                }
                catch (AbandonedMutexException)
                {
                    // An abandoned mutex is still acquired by this wait, so it counts as locked.
                    bLocked = true;
                }

                log.Debug(bLocked ? "SMS Locked" : "Failed to lock SMS");

                return bLocked;
            }
            finally
            {
                // This runs even if the wait throws, so the request signal never stays set.
                _eventSmsRelease.Reset();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~SmsShareMutex()
        {
            // The finalizer passes false, so it touches no handles and never calls ReleaseMutex
            // from the finalizer thread.
            Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_mSmsShare != null)
                {
                    if (bLocked)
                    {
                        // This is done only when bLocked is true, because ReleaseMutex throws if
                        // the calling thread does not own the mutex.
                        _mSmsShare.ReleaseMutex();
                        log.Debug("SMS Unlocked");
                    }

                    _mSmsShare.Dispose();
                    _mSmsShare = null;
                }

                if (_eventSmsRelease != null)
                {
                    _eventSmsRelease.Dispose();
                    _eventSmsRelease = null;
                }
            }
        }
        #endregion
    }
}
