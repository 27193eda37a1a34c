/*
 * Runs a Windows service, or a console process, that moves SMS traffic between a file queue and a
 * GSM modem or the Twilio API. Initialize reads settings and creates the named events and queue
 * folder; then Configure hands MyService to Topshelf, or RunACL starts it directly, and Start
 * launches ServiceMainProc on a background thread. Each pass of that loop loads or watches
 * SMS.xml, checks resources, polls the modem inbox into a .WM work order, then sends every .WO
 * request found under the queue folders and writes .WR responses. Stop and the worker coordinate
 * through g_eventStop, g_eventStopInternal and g_bNormalShutdown.
 */
using System;
using System.Reflection;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using DrareVel;
using AAMWO;
using ArgentSMS;

using log4net;
using Topshelf;


namespace PELSALOR
{
    /// <summary>
    /// Keeps all shared state in GlobalVariables statics; the only instance is built by Topshelf or
    /// by RunACL, and its Start and Stop pair drives the single worker thread.
    /// </summary>
    class MyService
    {
        #region Members

        /// <summary>
        /// One logger named after MyService, shared by the worker thread, the Topshelf callbacks
        /// and the Ctrl-C handler.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Make sure initialization is valid
        private static bool IsSmsConfigured()
        {
            // A null g_GSMConfig means SMS.xml was absent or has not been read successfully yet;
            // the main loop then idles instead of touching the modem or Twilio.
            if (GlobalVariables.g_GSMConfig == null)
            {
                return false;
            }

            return GlobalVariables.g_GSMConfig.IsValid;
        }

        /// <summary>
        /// Worker body started by Start with the HostControl, or with null in console mode. Between
        /// passes it waits g_iLoopInterval seconds on g_eventStop, and that wait is the normal way
        /// out of the loop; the only other exits are the parent-process break and an exception.
        /// sent and failed are passed by reference to ReadSMS and not read here.
        /// </summary>
        private static void ServiceMainProc(object hc)
        {
            int sent = 0;
            int failed = 0;

            HostControl hostControl = hc as HostControl;

            // Cleared on entry so that Stop can wait for the finally block below to set it again,
            // which marks this thread as finished.
            GlobalVariables.g_eventStopInternal.Reset();

            try
            {
                // All three timers start at now, so config is first read through the null-info
                // path, the first resource check comes after one minute, and the first inbox poll
                // only after g_iPollInterval seconds.
                DateTime gsmRefreshTime = DateTime.Now;
                DateTime queuePollTime = DateTime.Now;
                DateTime resourceCheckTime = DateTime.Now;

                Process parentProcess = null;

                // When g_bRunACL is set, the parent process is watched so this process does not
                // outlive it; a null result only disables the watch and logs a warning.
                if (GlobalVariables.g_bRunACL)
                {
                    parentProcess = DrareVel.Utilities.GetParentProcess();

                    if (parentProcess == null)
                    {
                        log.Warn("Failed to find Parent Process");
                    }
                    else
                    {
                        log.InfoFormat("Watching Parent Process Id: {0}", parentProcess.Id);
                    }
                }

                do
                {
                    if (parentProcess != null)
                    {
                        // break leaves the do/while at once, skipping the loop-interval wait, so
                        // the finally block runs immediately.
                        if (parentProcess.HasExited)
                        {
                            log.Warn("Parent controlling process has terminated. Exiting process");

                            GlobalVariables.SignalShutDown();

                            break;
                        }
                    }

                    bool bReadGSMConfig = false;

                    // Null info means no successful read yet, so a read is attempted on every pass
                    // until SMS.xml exists and deserializes. After that the file is compared with
                    // the stored info once more than 30 seconds have passed since the first read;
                    // because gsmRefreshTime is only set on that first read, the comparison then
                    // runs on every pass.
                    if (GlobalVariables.g_GSMConfigXmlInfo == null)
                    {
                        bReadGSMConfig = true;
                    }
                    else if ((DateTime.Now - gsmRefreshTime).TotalSeconds > 30)
                    {
                        if (MyFileInfo.IsFileChanged(MyFileInfo.GetFileInfo(GlobalVariables.g_GSMConfigXml), GlobalVariables.g_GSMConfigXmlInfo, false))
                        {
                            bReadGSMConfig = true;
                        }
                    }

                    if (bReadGSMConfig)
                    {
                        if (GlobalVariables.g_GSMConfigXmlInfo == null)
                        {
                            // First time initialization
                            ReadGSMConfigXml();
                            gsmRefreshTime = DateTime.Now;

                            if (!IsSmsConfigured())
                            {
                                log.Warn("Neither GSM modem nor Twilio API has not been configured. No SMS requests will be handled");
                            }
                        }
                        else
                        {
                            // Service will be recycled without checking including input WO queued
                            log.Warn("SMS configuration has been changed. Service will be recycled");

                            // A change is not applied in place: SignalShutDown is called and
                            // continue jumps to the loop condition, which ends the loop once
                            // g_eventStop is set. In service mode the finally block then stops the
                            // host, because g_bNormalShutdown is only set by Stop.
                            GlobalVariables.SignalShutDown();

                            continue;
                        }
                    }

                    // Self monitor
                    if (DateTime.Now.Subtract(resourceCheckTime).TotalMinutes >= 1)
                    {
                        double? maxMemoryUsage;
                        double? maxHandleUsage;

                        // Runs at most once a minute; when the memory or handle check reports true
                        // the worker asks for shutdown but still finishes the current pass. The
                        // out values are not used here.
                        if (GlobalVariables.g_ResourceLimit.CheckMemoryHandleUsage(out maxMemoryUsage, out maxHandleUsage))
                        {
                            // Self shut down
                            GlobalVariables.SignalShutDown();
                        }

                        resourceCheckTime = DateTime.Now;
                    }

                    // Without a usable configuration the pass waits up to 10 seconds on
                    // g_eventStop, then continue adds the normal loop-interval wait, so an
                    // unconfigured worker cycles slowly but still reacts to shutdown at once.
                    if (!IsSmsConfigured())
                    {
                        GlobalVariables.g_eventStop.WaitOne(10000);
                        continue;
                    }

                    // One modem handle per pass: it may be opened by the inbox poll and reused by
                    // the send phase, and it is released at the end of the pass so the modem is
                    // not held during the idle wait.
                    ArgentSMS.SMS sms = null;

                    DateTime utcNow = DateTime.Now;

                    // Read SMS messages from Inbox
                    if (GlobalVariables.g_iPollInterval != null)
                    {
                        if ((utcNow - queuePollTime).TotalSeconds >= (double)GlobalVariables.g_iPollInterval)
                        {
                            queuePollTime = utcNow;

                            // The shared mutex guards modem access for the inbox read and again
                            // for the send phase; each continue inside this using disposes it and
                            // also skips the send phase for this pass.
                            SmsShareMutex sharedMutex = new SmsShareMutex();

                            using (sharedMutex)
                            {
                                if (!sharedMutex.Lock(60))
                                {
                                    log.Warn("Failed to acquire SMS lock. Wait for next try");
                                    continue;
                                }

                                // If the modem cannot be initialized, the pass ends here with
                                // nothing read and nothing sent.
                                sms = GetSMS();

                                if (sms == null)
                                {
                                    continue;
                                }

                                // Read all SMS messages received
                                List<SMSWOMessage> smsReqList = new List<SMSWOMessage>();
                                // smsReqList is handed to ReadSMS as the callback data, so
                                // ProcessSMSMessage fills it with one SMSWOMessage per received
                                // message.
                                if (sms.ReadSMS(new ProcessSMSCallback(ProcessSMSMessage), smsReqList, true, ref sent, ref failed, false))
                                {
                                    if (smsReqList.Count <= 0)
                                    {
                                        log.Debug("No messages found in inbox");
                                    }
                                    else
                                    {
                                        log.InfoFormat("Downloaded {0} SMS messages", smsReqList.Count);

                                        // All messages from one read go into a single work order
                                        // written under this engine's own subfolder with a .WM
                                        // extension, named SMS_MESSAGES_ followed by the GUID in
                                        // literal braces, which the doubled braces in the format
                                        // string produce. The send loop below only picks up .WO
                                        // files, so it does not consume this output.
                                        AAMWorkOrder wo = new AAMWorkOrder();
                                        wo.Vendor = GlobalVariables.ProductName;
                                        wo.Collection.AddRange(smsReqList);

                                        // Write out SMS requests
                                        string woSmsRequest = string.Format("{0}\\{1}\\SMS_MESSAGES_{{{2}}}.WM", GlobalVariables.g_WOInputPath, GlobalVariables.EngineName, Guid.NewGuid());
                                        string message;

                                        // A failed write is logged with the message returned by
                                        // WriteWO and the pass carries on to the send phase.
                                        if (!wo.WriteWO(woSmsRequest, true, out message))
                                        {
                                            log.ErrorFormat("Failed to write out downloaded SMS message WO: {0}\r\n{1}", woSmsRequest, message);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    /*
                    ** NOW SEND SMS messages
                    */

                    bool wishToStop = false;

                    // Process all SMS Request WO in the queue
                    foreach (string subFolderPath in Directory.GetDirectories(GlobalVariables.g_WOInputPath))
                    {
                        // wishToStop set by any inner loop also stops the walk over the remaining
                        // engine folders, so control returns to the top of the main loop after
                        // releasing the modem.
                        if (wishToStop)
                        {
                            break;
                        }

                        string woPath = subFolderPath;

                        DirectoryInfo subFolder = new DirectoryInfo(woPath);

                        List<FileSystemInfo> files = new List<FileSystemInfo>();

                        try
                        {
                            // The extra extension test keeps only names ending exactly in .WO,
                            // compared case-insensitively, so a renamed file such as x.WO.BAD,
                            // whose extension is .BAD, is skipped. A folder that cannot be listed
                            // is logged and skipped for this pass.
                            foreach (FileSystemInfo f in subFolder.GetFileSystemInfos("*.WO"))
                            {
                                // Exclude failed WO that is typically kept *.WO.BAD file
                                if (string.Compare(Path.GetExtension(f.FullName), ".WO", true) == 0)
                                {
                                    files.Add(f);
                                }
                            }
                        }
                        catch (System.Exception ex)
                        {
                            log.WarnFormat("Could not read files in folder: {0} ({1})", woPath, ex.Message);
                            continue;
                        }

                        // g_eventLongQueue is a named manual-reset event used as a flag: it is set
                        // when a folder holds more than g_iLongQueueLimit files and reset when it
                        // drops back, each change logged once. With a limit of 100, 101 files set
                        // it and 100 clear it. The test is per folder, so a later short folder in
                        // the same pass clears a flag set by an earlier long one.
                        if (files.Count > GlobalVariables.g_iLongQueueLimit)
                        {
                            // Signal this long queue
                            if (!GlobalVariables.g_eventLongQueue.WaitOne(0))
                            {
                                GlobalVariables.g_eventLongQueue.Set();
                                log.WarnFormat("Too many SMS requests in the queue. Queue length = {0} (> {1})", files.Count, GlobalVariables.g_iLongQueueLimit);
                            }
                        }
                        else
                        {
                            if (GlobalVariables.g_eventLongQueue.WaitOne(0))
                            {
                                GlobalVariables.g_eventLongQueue.Reset();
                                log.WarnFormat("SMS Queue length is reduced under threashold ({0} < {1})", files.Count, GlobalVariables.g_iLongQueueLimit);
                            }
                        }

                        if (files.Count <= 0)
                        {
                            continue;
                        }

                        // This lock is held for the whole batch in this folder, which can mean up
                        // to about five minutes of sending plus the work order in progress.
                        SmsShareMutex sharedMutex = new SmsShareMutex();
                        using (sharedMutex)
                        {
                            if (!sharedMutex.Lock(60))
                            {
                                log.Warn("Failed to acquire SMS lock. Wait for next try");
                                continue;
                            }

                            // Sort messages enqueued by their creation time
                            IOrderedEnumerable<FileSystemInfo> sortedFiles = from f in files
                                                                             orderby f.CreationTime
                                                                             select f;

                            /*>>> Sending all SMS requests for one + slack time >>>*/

                            DateTime start = DateTime.Now;
                            // bNoMoreRetry carries the result of the latest modem open attempt:
                            // true after GetSMS returned null, false again once a handle is
                            // obtained. It is checked after each work order to stop the batch.
                            bool bNoMoreRetry = false;

                            // Oldest files by creation time are sent first.
                            foreach (FileSystemInfo file in sortedFiles)
                            {
                                // Checked only between work orders, so a release request never
                                // interrupts a file that is partly sent.
                                if (sharedMutex._eventSmsRelease.WaitOne(0))
                                {
                                    // Being asked to leave this share lock
                                    break;
                                }

                                string woPath2 = file.FullName;

                                List<SMSWOReq> arrSms;

                                // An unreadable work order is renamed to .BAD, or deleted if the
                                // rename fails, so it is not retried on every pass; the
                                // five-minute budget is checked here too because continue skips
                                // the check at the end of this loop.
                                if (!ReadOneSMSReqWO(woPath2, out arrSms))
                                {
                                    log.ErrorFormat("Failed to read SMS WO: {0}", woPath2);

                                    // Corrupted - rename file for good
                                    try
                                    {
                                        File.Move(woPath2, woPath2 + ".BAD");
                                    }
                                    catch
                                    {
                                        // Best efforts
                                        try { File.Delete(woPath2); }
                                        catch { }
                                    }

                                    if ((DateTime.Now - start).TotalMinutes > 5)
                                    {
                                        // After sending SMS for a while, to look for new messages
                                        wishToStop = true;

                                        break;
                                    }

                                    continue;
                                }

                                // These describe what the configuration supports, unlike
                                // oneSms.bWhatsApp, which is what the request asks for: a
                                // configured Twilio enables WhatsApp and Twilio SMS, a configured
                                // COM port enables the modem.
                                bool bWhatsApp = GlobalVariables.g_GSMConfig.IsTwilioConfigured();
                                bool bSMS = GlobalVariables.g_GSMConfig.IsComPortConfigured();

                                AAMWorkOrder resWo = new AAMWorkOrder();
                                resWo.Vendor = GlobalVariables.ProductName;

                                foreach (SMSWOReq oneSms in arrSms)
                                {
                                    if (wishToStop)
                                    {
                                        break;
                                    }

                                    // The result copies the request's identifiers and escalation
                                    // flag so each result can be matched to its request.
                                    SMSWORes res = new SMSWORes();
                                    res.AlertName = oneSms.AlertName;
                                    res.Uuid = oneSms.Uuid;
                                    res.EventUUID = oneSms.EventUUID;
                                    res.InstanceUUID = oneSms.InstanceUUID;
                                    res.bEscalation = oneSms.bEscalation;

                                    // The request object itself is changed, so the send path and
                                    // the response comment below treat it as a plain SMS.
                                    if (oneSms.bWhatsApp && !bWhatsApp)
                                    {
                                        // Cannot send WhatsApp due to lack of Twilio configuration
                                        oneSms.bWhatsApp = false;
                                        log.Info("Twilio API is not configured. To send as SMS message instead");
                                    }

                                    // An empty phone list leaves both result lists empty, which
                                    // below counts as success.
                                    foreach (string phone in oneSms.arrPhoneNumber)
                                    {
                                        if (wishToStop)
                                        {
                                            break;
                                        }

                                        bool bSent = false;

                                        // Send via WhatsApp
                                        if (oneSms.bWhatsApp)
                                        {
                                            // WhatsApp goes only through Twilio, with a new client
                                            // per phone, the sandbox number from settings, and no
                                            // retry or fallback to the modem.
                                            TwilioSMS twilio = new TwilioSMS();

                                            twilio.InitializeSMS(GlobalVariables.g_GSMConfig, new BadSMSNotify(BadSMSNotify));
                                            twilio.twilioSandboxPhoneNumber = GlobalVariables.g_twilio_sandbox_number;
                                            bSent = twilio.SendWhatsAppSMS(phone, oneSms.Message);
                                        }
                                        else
                                        {
                                            // Plain SMS route order: Twilio first when it is
                                            // configured and Twilio_Prefer is set, then the modem
                                            // if still unsent and a COM port exists, then Twilio
                                            // as a backup only when Twilio_Prefer is off. For
                                            // example, with both configured and Twilio_Prefer
                                            // false, a modem failure after all retries still gets
                                            // one Twilio attempt.
                                            if (bWhatsApp && GlobalVariables.g_GSMConfig.Twilio_Prefer)
                                            {
                                                TwilioSMS twilio = new TwilioSMS();

                                                twilio.InitializeSMS(GlobalVariables.g_GSMConfig, new BadSMSNotify(BadSMSNotify));
                                                bSent = twilio.SendSMS(phone, oneSms.Message);

                                                if (bSent)
                                                {
                                                    log.InfoFormat("Sent Twilio SMS message to {0}: {1}", phone, oneSms.Message.Length > 100 ? oneSms.Message.Substring(0, 100) + "..." : oneSms.Message);
                                                }
                                            }

                                            // Only if it's not sent via Twilio
                                            if (!bSent && bSMS)
                                            {
                                                // Send SMS
                                                for (int r = 0; r <= GlobalVariables.g_iSendRetry; r++)
                                                {
                                                    // The loop makes g_iSendRetry + 1 attempts: with the
                                                    // default 3 retries and 30-second delay that is 4
                                                    // attempts and up to 90 seconds of waiting per
                                                    // phone. A null handle is reopened on each attempt
                                                    // because a failed send releases it.
                                                    if (sms == null)
                                                    {
                                                        sms = GetSMS();
                                                    }

                                                    if (sms != null)
                                                    {
                                                        bNoMoreRetry = false;

                                                        if (sms.SendSMS(phone, oneSms.Message))
                                                        {
                                                            log.InfoFormat("Sent SMS message to {0}: {1}", phone, oneSms.Message.Length > 100 ? oneSms.Message.Substring(0, 100) + "..." : oneSms.Message);

                                                            bSent = true;
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            // Reset SMS to terminate status
                                                            ReleaseSMS(ref sms);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The modem could not be opened, so unless a later
                                                        // attempt opens it the batch stops after this work
                                                        // order.
                                                        bNoMoreRetry = true;
                                                    }

                                                    // The delay waits on g_eventStop, so a shutdown cuts
                                                    // it short; the phone is then recorded as failed and
                                                    // wishToStop keeps the work order in the queue.
                                                    if (r < GlobalVariables.g_iSendRetry)
                                                    {
                                                        // GSM & SMSC has many problems. Normally we can't retry right away...
                                                        if (GlobalVariables.g_eventStop.WaitOne(GlobalVariables.g_iSendDelay * 1000))
                                                        {
                                                            log.Error("Failed to send SMS message. No retry because service is shutting down");

                                                            wishToStop = true;

                                                            break;
                                                        }

                                                        log.Warn("Failed to send SMS message. Pause and retry...");
                                                    }
                                                    else
                                                    {
                                                        log.Error("Failed to send SMS message. Give up");
                                                    }
                                                }
                                            }

                                            if (!bSent && bWhatsApp && !GlobalVariables.g_GSMConfig.Twilio_Prefer)
                                            {
                                                // This time send Twlio API backup if GSM fails
                                                TwilioSMS twilio = new TwilioSMS();

                                                twilio.InitializeSMS(GlobalVariables.g_GSMConfig, new BadSMSNotify(BadSMSNotify));
                                                bSent = twilio.SendSMS(phone, oneSms.Message);

                                                if (bSent)
                                                {
                                                    log.InfoFormat("Sent Twilio SMS message to {0}: {1}", phone, oneSms.Message.Length > 100 ? oneSms.Message.Substring(0, 100) + "..." : oneSms.Message);
                                                }
                                            }
                                        }

                                        // Each phone is recorded once, in exactly one of the two
                                        // lists.
                                        if (!bSent)
                                        {
                                            res.arrFailure.Add(phone);
                                        }
                                        else
                                        {
                                            res.arrSuccess.Add(phone);
                                        }
                                    }

                                    // Example: phones A and B with only B failing give bSuccess
                                    // false and the comment "Failed to send SMS message to: B"; A
                                    // then appears only in arrSuccess.
                                    if (res.arrFailure.Count > 0)
                                    {
                                        res.bSuccess = false;
                                        res.Comment = string.Format("Failed to send {0} message to: {1}", (oneSms.bWhatsApp ? "WhatsApp" : "SMS"), string.Join(",", res.arrFailure.ToArray()));
                                    }
                                    else
                                    {
                                        res.bSuccess = true;
                                        res.Comment = string.Format("Successfully sent {0} message to: {1}", (oneSms.bWhatsApp ? "WhatsApp" : "SMS"), string.Join(",", res.arrSuccess.ToArray()));
                                    }

                                    // Requests flagged bNoResponseRequired are still sent but add
                                    // nothing to the response file.
                                    if (!oneSms.bNoResponseRequired)
                                    {
                                        resWo.Collection.Add(res);
                                    }
                                }

                                // Leaving before the delete keeps the whole file queued, so on a
                                // later pass it is read and sent again from its first request.
                                if (wishToStop)
                                {
                                    // Service is shutting down - keep WO in the queue
                                    break;
                                }

                                // Always delete WO because rejecting WO keep it around...
                                try
                                {
                                    // The request is deleted before the response is written, and a
                                    // failed delete is only logged, so such a file is found again
                                    // on the next pass.
                                    System.IO.File.Delete(woPath2);
                                }
                                catch (Exception ex)
                                {
                                    log.ErrorFormat("Failed to delete WO: {0} ({1})", woPath2, ex.Message);
                                }

                                // Write out response
                                if (resWo.Collection.Count > 0)
                                {
                                    // The response sits beside the request with the extension
                                    // changed, e.g. abc.WO gives abc.WR in the same folder.
                                    string woPath3 = Path.GetDirectoryName(woPath2) + "\\" + Path.GetFileNameWithoutExtension(woPath2) + ".WR";

                                    string message;

                                    if (!resWo.WriteWO(woPath3, true, out message))
                                    {
                                        log.ErrorFormat("Failed to write out response WO: {0}\r\n{1}", woPath3, message);
                                    }
                                }

                                if (bNoMoreRetry)
                                {
                                    // No point sending more SMS message due to SIM issue
                                    // Requeue that remaining SMS messages

                                    wishToStop = true;

                                    break;
                                }

                                // Five minutes after the batch started, the folder loops are
                                // abandoned so config, resources and inbox get checked again;
                                // remaining files wait for the next pass.
                                if ((DateTime.Now - start).TotalMinutes > 5)
                                {
                                    // After sending SMS for a while, to look for new messages
                                    wishToStop = true;

                                    break;
                                }
                            }

                            /*<<< sending all SMS requests <<<*/
                        }
                    }

                    // Releases the modem handle once per pass, whichever phase opened it; a null
                    // handle is left as it is.
                    ReleaseSMS(ref sms);
                }
                while (!GlobalVariables.g_eventStop.WaitOne(GlobalVariables.g_iLoopInterval * 1000));
            }
            catch (Exception ex)
            {
                // Any exception ends the worker for good; it is logged, and the finally block
                // still reports the thread as finished.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            finally
            {
                // Set first so a waiting Stop can return; when the loop ended on its own, through
                // a config change, resource limit, parent exit or exception, rather than through
                // Stop, the host is asked to stop as well.
                GlobalVariables.g_eventStopInternal.Set();

                if (!GlobalVariables.g_bNormalShutdown)
                {
                    if (hostControl != null)
                    {
                        hostControl.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Creates a fresh rawSMS that the caller owns and must pass to ReleaseSMS; null means
        /// initialization failed or threw, which callers treat as the modem being unavailable.
        /// </summary>
        private static ArgentSMS.SMS GetSMS()
        {
            try
            {
                // Always use rawSMS now!
                ArgentSMS.SMS sms = new rawSMS();

                // Initialize it once only
                if (!sms.InitializeSMS(GlobalVariables.g_GSMConfig, new BadSMSNotify(BadSMSNotify)))
                {
                    return null;
                }

                return sms;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return null;
        }

        /// <summary>
        /// Disposes the handle and nulls the caller's variable through ref, so the next send
        /// attempt reopens the modem. If Dispose throws, the variable keeps its old value.
        /// </summary>
        private static void ReleaseSMS(ref ArgentSMS.SMS sms)
        {
            try
            {
                if (sms != null)
                {
                    ((rawSMS)sms).Dispose();
                    sms = null;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Passed to every InitializeSMS call as the error callback; it ignores its arguments and
        /// always returns true.
        /// </summary>
        private static bool BadSMSNotify(string port, string errorDescription, int errorCode)
        {
            return true;
        }

        /// <summary>
        /// Callback for ReadSMS, called per received message. It logs and queues the message only
        /// when data is the list passed in, and asks for deletion from the inbox only in that case;
        /// any other data leaves the message in place. It always returns true.
        /// </summary>
        private static bool ProcessSMSMessage(string sender, string message, object data, out bool bShouldDelete)
        {
            List<SMSWOMessage> smsReqList = data as List<SMSWOMessage>;

            if (smsReqList != null)
            {
                var str = new System.Text.StringBuilder();

                str.AppendFormat("SMS from {0}: {1}", sender, message);
                log.Info(str.ToString());

                SMSWOMessage req = new SMSWOMessage();

                req.Sender = sender;
                req.Message = message;

                smsReqList.Add(req);

                // Should delete inbox messages that were converted to requests
                bShouldDelete = true;
            }
            else
            {
                // Wrong data
                bShouldDelete = false;
            }

            return true;
        }

        /// <summary>
        /// Reads a mixed request work order and keeps only its SMSWOReq entries, dropping any other
        /// entry type. reqList is non-null even on failure; false means the file could not be read
        /// or parsed, and the caller then renames it to .BAD.
        /// </summary>
        private static bool ReadOneSMSReqWO(string wo, out List<SMSWOReq> reqList)
        {
            reqList = new List<SMSWOReq>();

            try
            {
                string engineAlias;
                string engineName;
                string vendor;
                List<WOBase> arr;
                string message;
                bool bIsResponse;

                if (!AAMWorkOrder.ReadWO(wo, false, AAMWorkOrder.AAMWorkOrderType.MIXED_REQ, out engineAlias, out engineName, out vendor, out arr, out message, out bIsResponse))
                {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.AppendFormat("Failed to read WO: {0}", wo);

                    log.Error(sb.ToString());

                    log.Error(message);

                    return false;
                }

                // Copy as an array list
                foreach (WOBase w in arr)
                {
                    if (w as SMSWOReq != null)
                    {
                        reqList.Add((SMSWOReq)w);
                    }
                }

                log.DebugFormat("De-serialized WO: {0}", wo);

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        /// Console-mode Ctrl-C handler registered by RunACL; it turns the key press into the same
        /// shutdown call the other stop paths use.
        /// </summary>
        private static void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
        {
            try
            {
                log.Info("Ctrl-C detected. Shutting down service");

                GlobalVariables.SignalShutDown();

                // Don't let the runtime to kill this thread
                e.Cancel = true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.Message);
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Loads SMS.xml into g_GSMConfig and records its file info for change detection, then logs
        /// the COM port, Twilio SID and poll interval. A missing file clears g_GSMConfig and
        /// returns false; FileShare.ReadWrite lets the read proceed while another process has the
        /// file open for writing. The info is stored only after deserialization succeeds, so a
        /// parse error leaves it null and the main loop tries again next pass.
        /// </summary>
        private static bool ReadGSMConfigXml()
        {
            try
            {
                if (!File.Exists(GlobalVariables.g_GSMConfigXml))
                {
                    GlobalVariables.g_GSMConfig = null;
                    return false;
                }

                using (FileStream fs = new FileStream(GlobalVariables.g_GSMConfigXml, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(GSMConfig));

                    GlobalVariables.g_GSMConfig = (GSMConfig)serializer.Deserialize(fs);
                    GlobalVariables.g_GSMConfigXmlInfo = MyFileInfo.GetFileInfo(GlobalVariables.g_GSMConfigXml);

                    if (string.IsNullOrEmpty(GlobalVariables.g_GSMConfig?.Port))
                    {
                        log.Info(Utilities.PairValues("COM Port", "Not Configured", 40));
                    }
                    else
                    {
                        log.Info(Utilities.PairValues("COM Port", GlobalVariables.g_GSMConfig.Port, 40));
                    }
                    if (string.IsNullOrEmpty(GlobalVariables.g_GSMConfig?.Twilio_Sid))
                    {
                        log.Info(Utilities.PairValues("Twilio SID", "Not Configured", 40));
                    }
                    else
                    {
                        log.Info(Utilities.PairValues("Twilio SID", GlobalVariables.g_GSMConfig.Twilio_Sid, 40));
                    }
                    if (GlobalVariables.g_iPollInterval == null)
                    {
                        log.Info(Utilities.PairValues("Poll Inbox Interval", "Disabled", 40));
                    }
                    else
                    {
                        log.Info(Utilities.PairValues("Poll Inbox Interval", string.Format("{0:n0} seconds", GlobalVariables.g_iPollInterval), 40));
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return false;
        }

        /// <summary>
        ///   Returns false if failed
        /// </summary>
        /// <returns></returns>
        private static bool ConfigureLogger()
        {
            // DEBUG_LEVEL from app settings is used only when no level was set earlier, and ??
            // turns an absent key into an empty string. Any exception becomes false instead of
            // reaching Initialize.
            try
            {
                if (string.IsNullOrEmpty(GlobalVariables.g_DebugLevel))
                {
                    GlobalVariables.g_DebugLevel = ConfigurationManager.AppSettings["DEBUG_LEVEL"] ?? string.Empty;
                }

                Log4NetWrapper l4n = new Log4NetWrapper();
                return l4n.ConfigureLog4Net(false, "Warning_And_Errors\\SMS_Warning_And_Errors.txt", true, false, false);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        ///   Returns false if failed or another instance is already running
        /// </summary>
        /// <returns></returns>
        private static bool Initialize()
        {
            // Runs once before the service or console starts and fills the GlobalVariables the
            // worker reads; the order matters, since g_eventStop and the queue path must exist
            // before Start launches the worker.
            try
            {
                // Check to see if it runs as a console
                if (string.IsNullOrEmpty(GlobalVariables.g_EngineAlias))
                {
                    // Control from command line by an application wrapper
                    var cfg = GlobalVariables.GetAAMSvcConfiguration(Utilities.GetCurrentAssemblyDirectory());

                    // The alias comes from the configuration GetAAMSvcConfiguration returns for
                    // this assembly's folder when there is one, otherwise from this program's own
                    // app settings.
                    if (cfg == null)
                    {
                        GlobalVariables.g_EngineAlias = ConfigurationManager.AppSettings["alias"];
                    }
                    else
                    {
                        GlobalVariables.g_EngineAlias = cfg.AppSettings.Settings["alias"]?.Value;
                    }
                }

                ConfigureLogger();
                log.Info(Utilities.PairValues("AppDomain", AppDomain.CurrentDomain.FriendlyName, 40));
                log.Info(Utilities.PairValues("Product Name", GlobalVariables.ProductName, 40));
                log.Info(Utilities.PairValues("Product Version", string.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion), 40));

                // An alias equal to the machine name, ignoring case, is cleared, so g_EngineAlias
                // ends up either empty or different from the machine name.
                if (!string.IsNullOrEmpty(GlobalVariables.g_EngineAlias) && string.Compare(GlobalVariables.g_EngineAlias, Environment.MachineName, true) != 0)
                {
                    log.Info(Utilities.PairValues("Generator Machine Name", Environment.MachineName, 40));
                    log.Info(Utilities.PairValues("Generator Alias", GlobalVariables.g_EngineAlias, 40));
                }
                else
                {
                    // Remove redundant alias
                    GlobalVariables.g_EngineAlias = string.Empty;
                }

                /*---------------------------- SINGLE INSTANCE OF THIS CONSOLE ------------------------------*/
                try
                {
                    bool createdNew;
                    // A named manual-reset event in the Global namespace serves both as the
                    // single-instance guard and as the shutdown signal; if it already exists for
                    // this EngineName, or cannot be created, this instance refuses to start.
                    GlobalVariables.g_eventStop = new EventWaitHandle(false, EventResetMode.ManualReset, @"Global\AAMSMSSharp@" + GlobalVariables.EngineName, out createdNew);

                    if (!createdNew)
                    {
                        log.InfoFormat("Single instance of {0} is allowed", Path.GetFileName(Assembly.GetEntryAssembly().Location));
                        return false;
                    }
                }
                catch
                {
                    log.InfoFormat("Single instance of {0} is allowed", Path.GetFileName(Assembly.GetEntryAssembly().Location));
                    return false;
                }

                GlobalVariables.g_eventLongQueue = new EventWaitHandle(false, EventResetMode.ManualReset, @"Global\SMSLongQueue@" + GlobalVariables.EngineName);
                /*-------------------------------------------------------------------------------------------*/

                /*---------------------------- SET UP SMS REQUEST WO AREA -----------------------------------*/
                string subWOFolder;

                // The queue root is SMS_WO beside the assembly; the worker scans every subfolder
                // of it, while only this instance's own subfolder is created here if absent.
                GlobalVariables.g_WOInputPath = Utilities.GetCurrentAssemblyDirectory() + "\\SMS_WO";

                subWOFolder = GlobalVariables.g_WOInputPath + "\\" + GlobalVariables.EngineName;

                if (!Directory.Exists(subWOFolder))
                {
                    try
                    {
                        Utilities.MyCreateDirectory(subWOFolder);

                        log.DebugFormat("CREATED WO directory: {0}", subWOFolder);
                    }
                    catch (System.Exception ex)
                    {
                        log.FatalFormat("Could not create WO directory '{0}' ({1})", subWOFolder, ex.Message);
                        return false;
                    }
                }
                /*-------------------------------------------------------------------------------------------*/

                if (!int.TryParse(ConfigurationManager.AppSettings["retry_delay"], out GlobalVariables.g_iSendDelay))
                {
                    // Default 30 seconds
                    GlobalVariables.g_iSendDelay = 30;
                }
                else
                {
                    // retry_delay is clamped to 3..300 seconds, with 30 when absent or not a
                    // number; e.g. 0 gives 3, 500 gives 300 and "abc" gives 30.
                    if (GlobalVariables.g_iSendDelay <= 0)
                    {
                        // min 3 seconds
                        GlobalVariables.g_iSendDelay = 3;
                    }
                    else if (GlobalVariables.g_iSendDelay > 300)
                    {
                        // max 300 seconds
                        GlobalVariables.g_iSendDelay = 300;
                    }
                }
                log.Info(Utilities.PairValues("Retry Delay", string.Format("{0} seconds", GlobalVariables.g_iSendDelay), 40));

                if (!int.TryParse(ConfigurationManager.AppSettings["send_retry"], out GlobalVariables.g_iSendRetry))
                {
                    // Default 3 times
                    GlobalVariables.g_iSendRetry = 3;
                }
                else
                {
                    // send_retry is clamped to 0..10 retries, default 3; 0 means a single modem
                    // attempt per phone.
                    if (GlobalVariables.g_iSendRetry <= 0)
                    {
                        // no retry
                        GlobalVariables.g_iSendRetry = 0;
                    }
                    else if (GlobalVariables.g_iSendRetry > 10)
                    {
                        // max 10 times
                        GlobalVariables.g_iSendRetry = 10;
                    }
                }
                log.Info(Utilities.PairValues("Retry Count", string.Format("{0:n0}", GlobalVariables.g_iSendRetry), 40));

                if (!int.TryParse(ConfigurationManager.AppSettings["loop_interval"], out GlobalVariables.g_iLoopInterval))
                {
                    // Default 3 seconds
                    GlobalVariables.g_iLoopInterval = 3;
                }
                else
                {
                    // loop_interval is clamped to 3..60 seconds, default 3; it is the idle wait
                    // between main-loop passes.
                    if (GlobalVariables.g_iLoopInterval <= 0)
                    {
                        // min 3 seconds
                        GlobalVariables.g_iLoopInterval = 3;
                    }
                    else if (GlobalVariables.g_iLoopInterval > 60)
                    {
                        // max 60 seconds
                        GlobalVariables.g_iLoopInterval = 60;
                    }
                }
                log.Info(Utilities.PairValues("Loop Interval", string.Format("{0:n0} seconds", GlobalVariables.g_iLoopInterval), 40));

                if (!int.TryParse(ConfigurationManager.AppSettings["queue_warn_limit"], out GlobalVariables.g_iLongQueueLimit))
                {
                    // Default 100
                    GlobalVariables.g_iLongQueueLimit = Constants.DefaultLongQueueLimit;
                }
                else
                {
                    // queue_warn_limit above 1000 becomes 1000 and 0 or less falls back to the
                    // default; it is the per-folder file count above which g_eventLongQueue is
                    // set.
                    if (GlobalVariables.g_iLongQueueLimit <= 0)
                    {
                        // back to default 100
                        GlobalVariables.g_iLongQueueLimit = Constants.DefaultLongQueueLimit;
                    }
                    else if (GlobalVariables.g_iLongQueueLimit > 1000)
                    {
                        // max 1000
                        GlobalVariables.g_iLongQueueLimit = 1000;
                    }
                }
                log.Info(Utilities.PairValues("Queue Length Limit", string.Format("{0:n0}", GlobalVariables.g_iLongQueueLimit), 40));

                // An absent key leaves the sandbox number null and unlogged; the worker still
                // assigns it to each WhatsApp client.
                GlobalVariables.g_twilio_sandbox_number = ConfigurationManager.AppSettings["twilio_sandbox_number"];
                if (!string.IsNullOrEmpty(GlobalVariables.g_twilio_sandbox_number))
                {
                    log.Info(Utilities.PairValues("Twilio Sandbox Number", GlobalVariables.g_twilio_sandbox_number, 40));
                }

                GlobalVariables.g_ResourceLimit = new ResourceLimit(true, false);

                /*-------------------- SET UP GSM CONFIGURATION FILE STUFF ----------------------------------*/
                GlobalVariables.g_GSMConfigXml = Utilities.GetCurrentAssemblyDirectory() + "\\SMS.xml";

                // A default GSMConfig is written when SMS.xml is absent so there is a file to
                // edit; a write failure is logged but does not stop startup, and the worker then
                // finds no configuration.
                if (!File.Exists(GlobalVariables.g_GSMConfigXml))
                {
                    GSMConfig config = new GSMConfig();

                    try
                    {
                        Utilities.XmlSerializeToFile(GlobalVariables.g_GSMConfigXml, config);
                    }
                    catch (System.Exception ex)
                    {
                        log.ErrorFormat("Failed to write out GSM configuration file: {0} ({1})", GlobalVariables.g_GSMConfigXml, ex.Message);
                    }
                }
                /*-------------------------------------------------------------------------------------------*/

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);

                return false;
            }
        }

        #endregion Members

        #region Service Boilerplate

        /// <summary>
        /// Returns as soon as the worker thread starts; as a background thread it does not keep the
        /// process alive on its own.
        /// </summary>
        public bool Start(HostControl hostControl)
        {
            try
            {
                ParameterizedThreadStart ts = new ParameterizedThreadStart(ServiceMainProc);
                Thread t = new Thread(ts) { IsBackground = true };

                t.Start(hostControl);

                Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service starts", EventLogEntryType.Information, 1000, "Contoso SMS Generator", false);

                return true;
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);

                hostControl.Stop();
            }

            return false;
        }

        /// <summary>
        /// Sets g_bNormalShutdown before signalling so the worker's finally block does not stop the
        /// host a second time, then waits up to 30 rounds of 3 seconds for g_eventStopInternal,
        /// asking Topshelf for 10 more seconds each round. allDead stays true only if the worker
        /// never signals in that time, and it selects the event-log text.
        /// </summary>
        public bool Stop(HostControl hostControl)
        {
            try
            {
                log.Info("Service is stopping...");

                // Tell service to stop
                GlobalVariables.g_bNormalShutdown = true;
                GlobalVariables.SignalShutDown();

                bool allDead = true;

                // Stop callback thread
                for (int i = 0; i < 30; i++)
                {
                    // Wait for termination
                    hostControl.RequestAdditionalTime(TimeSpan.FromSeconds(10));

                    if (GlobalVariables.g_eventStopInternal.WaitOne(3000))
                    {
                        allDead = false;
                        break;
                    }

                    log.Info("Waiting...");
                }

                if (allDead)
                {
                    Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service is stopped and background worker thread abandoned", EventLogEntryType.Warning, 1000, "Contoso SMS Generator", false);
                }
                else
                {
                    Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service is stopped", EventLogEntryType.Information, 1000, "Contoso SMS Generator", false);
                }

                // Flushes buffered log output before the service finishes stopping.
                Utilities.FlushLogger(log, false);
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return true;
        }

        /// <summary>
        /// Service entry point: Initialize runs before Topshelf, so a second instance returns here
        /// without creating a host. The 120-second stop timeout covers Stop's wait of up to 90
        /// seconds.
        /// </summary>
        public static void Configure()
        {
            if (!Initialize())
            { return; }

            Topshelf.HostFactory.Run(configure =>
            {
                configure.Service<MyService>(service =>
                {
                    service.ConstructUsing(s => new MyService());

                    service.WhenStarted(((s, hostControl) => s.Start(hostControl)));

                    service.WhenStopped((s, hostControl) => s.Stop(hostControl));
                });

                configure.SetStartTimeout(TimeSpan.FromSeconds(60));

                // Always give time to do cleanup tasks
                configure.SetStopTimeout(TimeSpan.FromSeconds(120));

                // Now start service
                configure.RunAsPrompt();

                // Service display information
                configure.SetServiceName(GlobalVariables.OmegaServiceName);
                configure.SetDisplayName(GlobalVariables.OmegaServiceDisplayName);
                configure.SetDescription(GlobalVariables.OmegaServiceDescription);
            });
        }

        /// <summary>
        /// Console entry point: starts the worker with no HostControl and blocks the calling thread
        /// with no timeout until g_eventStop is signalled. With a null HostControl the worker's
        /// finally block has no host to stop.
        /// </summary>
        public static void RunACL()
        {
            if (!Initialize())
            { return; }

            Console.CancelKeyPress += new ConsoleCancelEventHandler(Console_CancelKeyPress);

            MyService svc = new MyService();

            svc.Start(null);

            GlobalVariables.g_eventStop.WaitOne();
        }

        #endregion Service Boilerplate
    }
}
