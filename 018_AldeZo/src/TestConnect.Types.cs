/*
 * Shared types for connection tests. Tests report progress through a delegate, and a true return
 * from it means cancel. A per-request record writes status and messages into a response map keyed
 * by Guid. IPWorks SSH subclasses answer password prompts and collect log text. A static class
 * reads product details from assembly metadata. Both UpdateStatus and the delegate return true
 * when the work order should stop, so callers treat a true result as cancellation.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Oracle.ManagedDataAccess.Client;
using nsoftware.IPWorksSNMP;
using nsoftware.IPWorksSSH;
using ValroVan;
using QuaroVia.Models;
using TorraBex;
using DrareVel;
using Microsoft;
using System.Security.AccessControl;
using log4net;
using MerakiApi;
using System.Reflection.Emit;
using System.Data.Entity;

namespace AldeZo
{
    /// <summary>
    /// Status update
    /// </summary>
    /// <param name="status"></param>
    /// <param name="message"></param>
    /// <returns>true to cancel workorder</returns>
    public delegate bool UpdateTestConnectStatus(WEBAPI_WO_Status status, string message, bool bClear = false);

    /// <summary>
    /// Holds one request's data; Uuid is the key of this request's entry in WOResponses.
    /// </summary>
    public class TestConnectReqData
    {
        public Guid Uuid;
        public DateTime EventTime;
        public string[] Machines;
        public Dictionary<Guid, WebApiWORes> WOResponses;

        public bool UpdateStatus(WEBAPI_WO_Status status, string message = null, bool bClear = false)
        {
            // WOResponses is also the lock object, so every writer to that dictionary must lock
            // the same instance for entries to be updated consistently.
            lock (WOResponses)
            {
                try
                {
                    // A missing Uuid key throws here, and the catch turns this and any other
                    // exception into true, so callers stop as if cancelled.
                    WebApiWORes res = WOResponses[Uuid];
                    res.status = status;
                    res.dtLastUpdateUtc = DateTime.UtcNow;
                    // Marks the entry as updated and stamps it in UTC together with the new
                    // status.
                    res.bTouched = true;
                    if (!string.IsNullOrEmpty(message))
                    {
                        // bClear only takes effect when a non-empty message is given: the old
                        // messages are dropped and the new one becomes the only entry. A null or
                        // empty message leaves the list as it was, whatever bClear says.
                        if (bClear)
                            res.messages.Clear();
                        res.messages.Add(message);
                    }
                    // Returning the entry's cancel flag lets each status update also tell the
                    // caller whether the user cancelled.
                    return res.bCancelled;
                }
                catch { return true; }
            }
        }
    }

    /// <summary>
    /// IP Works SSHB code  defined delegates and event handlers
    /// </summary>
    internal class MySexec : Sexec
    {
        public string outputString { get; set; } = String.Empty;
        public string detailLogs { get; set; } = String.Empty;

        public bool bConnected { get; set; }

        /// <summary>
        /// Matches the prompt by substring after lower-casing, so any prompt containing "password"
        /// in any case gets SSHPassword; other prompts are left unanswered.
        /// </summary>
        public void Ssh_OnSSHKeyboardInteractive(object sender, SexecSSHKeyboardInteractiveEventArgs e)
        {
            if (e.Prompt.ToLower().IndexOf("password") >= 0)
            {
                e.Response = base.SSHPassword;
            }
        }

        public void Ssh_OnSSHStatus(object sender, SexecSSHStatusEventArgs e)
        {
            //add to log
            if (!string.IsNullOrEmpty(e.Message))
            {
                // Non-empty status messages pile up as newline-separated lines, building a running
                // trace of the SSH session.
                detailLogs += e.Message + Environment.NewLine;
            }
        }

        public void Ssh_OnError(object sender, SexecErrorEventArgs e)
        {
            //add to log
            if (!string.IsNullOrEmpty(e.Description))
            {
                // Errors go into the same trace, marked with asterisks and their numeric code.
                detailLogs += String.Format("*** {0} (Error Code: {1})", e.Description, e.ErrorCode) + Environment.NewLine;
            }
        }
        public void Ssh_OnConnected(object sender, SexecConnectedEventArgs e)
        {
            // Only status code zero counts as connected; each connect event overwrites the flag.
            bConnected = (e.StatusCode == 0);
        }
    }

    /// <summary>
    /// IP Works SSHB code  defined delegates and event handlers
    /// </summary>
    internal class MySftp : Sftp
    {
        /// <summary>
        /// Answers keyboard-interactive password prompts for SFTP the same way as the Sexec
        /// variant, by case-insensitive substring match.
        /// </summary>
        public void Ssh_OnSSHKeyboardInteractive(object sender, SftpSSHKeyboardInteractiveEventArgs e)
        {
            if (e.Prompt.ToLower().IndexOf("password") >= 0)
            {
                e.Response = base.SSHPassword;
            }
        }

    }

    internal static class GlobalVariables
    {
        public static EventWaitHandle g_eventStop;

        static GlobalVariables()
        {
        }

        public static string ProductName
        {
            get
            {
                // Requires the executing assembly to carry an AssemblyProductAttribute; without it
                // the lookup yields null and reading Product throws.
                return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(
                           Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product;
            }
        }
        public static string ProductVersion
        {
            // Reads the entry assembly's version, which can differ from the assembly that holds
            // this class.
            get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); }
        }

        public static string ProductDisplayVersion
        {
            get { return "2.2A-2607-A"; }
        }
    }
}
