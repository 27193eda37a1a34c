/*
 * A rolling file appender that takes its product name, version, header skipping and service check
 * from a Log4NetWrapperBase, and can drop repeated messages. When the wrapper's
 * IgnoreDuplicateSeconds is positive, each rendered message is remembered with the time it was
 * written, and a repeat within that window is not logged. Events that are logged go to the base
 * appender and then to the wrapper's ExtraLog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Util;
using log4net.Repository.Hierarchy;
using log4net.Layout;
using System.Net.Mail;
using log4net.Layout.Pattern;

namespace DrareVel
{
    public class ArgentRollingFileAppender : MyRollingFileAppenderBase
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private Log4NetWrapperBase _wrapper;

        /// <summary>
        /// Maps rendered message text to the time it was first written. It is created on the first
        /// Append that has deduplication on.
        /// </summary>
        private Dictionary<string, DateTime> loggedLines;

        public ArgentRollingFileAppender(Log4NetWrapperBase wrapper)
        {
            _wrapper = wrapper;
        }

        protected override string GetProductName()
        {
            return _wrapper.GetProductName();
        }

        protected override string GetProductVersion()
        {
            return _wrapper.GetProductVersion();
        }

        protected override bool SkipHeader(string fileName)
        {
            return _wrapper.SkipHeader(fileName);
        }

        protected override ILog GetLogInterface()
        {
            return log;
        }

        protected override bool IsServiceCode()
        {
            return _wrapper.IsServiceCode();
        }
        
        protected override void Append(LoggingEvent loggingEvent)
        {
            bool logsomething = true;
            if (_wrapper.IgnoreDuplicateSeconds > 0)
            {
                if (loggedLines == null)
                {
                    loggedLines = new Dictionary<string, DateTime>();
                    // The first message seeds the cache and is always logged, with no pruning.
                    loggedLines[loggingEvent.RenderedMessage] = DateTime.Now;
                }
                else
                {
                    DateTime dtCutoff = DateTime.Now.Subtract(TimeSpan.FromSeconds(_wrapper.IgnoreDuplicateSeconds));

                    // ToList takes a snapshot of the keys first, because removing entries while
                    // enumerating the dictionary would throw.
                    foreach (string strKey in loggedLines.Where(m => m.Value < dtCutoff).Select(m => m.Key).ToList())
                    {
                        loggedLines.Remove(strKey);
                    }

                    // With 105 entries and a limit of 100, the 5 oldest timestamps are dropped.
                    if (_wrapper.LogLineCacheSize > 0 && loggedLines.Count > _wrapper.LogLineCacheSize)
                    {
                        foreach (string strKey in loggedLines.OrderBy(m => m.Value).Take(loggedLines.Count - _wrapper.LogLineCacheSize).Select(m => m.Key).ToList())
                        {
                            loggedLines.Remove(strKey);
                        }
                    }

                    // A repeat keeps its original timestamp, so the window counts from the first
                    // write, not from the latest repeat.
                    if (loggedLines.ContainsKey(loggingEvent.RenderedMessage))
                    {
                        logsomething = false;
                    }
                    else
                    {
                        loggedLines[loggingEvent.RenderedMessage] = DateTime.Now;
                    }
                }
            }

            if (logsomething)
            {
                base.Append(loggingEvent);
                _wrapper.ExtraLog(loggingEvent);
            }
        }
    }
}
