/*
 * Runs prerequisite checks against the machine named in GlobalVariables.g_Machine, with one Test
 * extension per kind of check: command exit code, processor count, .NET versions, free disk space,
 * hotfixes, memory, OS version, process, PowerShell module and version, registry value, service
 * and performance counter. Each Test gets a raw value through per-source helpers. For a remote
 * target most of them try the shared runspace g_runspace, then the shared WMI scope g_scope, then
 * a direct connection, and stop at the first helper that returns true. The value is compared with
 * the test object's limits, and a Description is built and logged. bFINA reports whether any value
 * was obtained. Separate public helpers open their own WMI scope or runspace from a machine name
 * and credentials to read the hardening hotfix, the time zone and audit settings.
 */
using System;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;

using System.Security.Principal;
using System.Net.NetworkInformation;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Collections.ObjectModel;

using Microsoft.VisualBasic;
using Microsoft.Win32;

using log4net;
using DrareVel;
using PelvatraPrerequisiteXml;

namespace TorraBex
{
    /// <summary>
    /// Holds only extension and helper methods. Most methods catch every exception, log it at Fatal
    /// level with the method name and stack trace, and return false or leave their outputs as
    /// initialised, so exceptions rarely reach callers.
    /// </summary>
    public static class TestExtension
    {
        /// <summary>
        /// One logger for the whole class, named after the declaring type. Every catch block in
        /// this class writes through it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Makes a value safe inside a single-quoted WQL literal. Each backslash is doubled and
        /// each single quote gets a backslash before it. Backslashes must be handled first;
        /// otherwise the backslash added before a quote would itself be doubled. Example: C:\a'b
        /// becomes C:\\a\'b. Null is returned as null, and String.Format then writes it as an empty
        /// string.
        /// </summary>
        private static String EscapeWql(String value)
        {
            if (value == null) {
                return value;
            }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Prepares a value for a PowerShell double-quoted string by putting a backtick before each
        /// backtick, double quote and dollar sign. This keeps the text from ending the string early
        /// or being expanded as a variable. The backtick is replaced first so that the backticks
        /// added for the other two characters are not doubled again. Example: x$y becomes x`$y and
        /// a"b becomes a`"b. Null passes through.
        /// </summary>
        private static String EscapePSString(String value)
        {
            if (value == null) {
                return value;
            }
            return value.Replace("`", "``").Replace("\"", "`\"").Replace("$", "`$");
        }

        /// <summary>
        /// Doubles each single quote, which is the only escape a PowerShell single-quoted string
        /// needs. For example, it's becomes it''s. Null passes through.
        /// </summary>
        private static String EscapePSLiteral(String value)
        {
            if (value == null) {
                return value;
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Runs the command line in test.Program and compares its exit code with test.ExitCode
        /// using test.LogicOper. On the local machine only RunCLIWindows is used. For a remote
        /// target the runspace, WMI and direct runners are tried in that order until one reports an
        /// exit code. If none does, it returns false with bFINA still true, so a caller can tell
        /// "not measured" from "measured and failed". Once an exit code exists, bFINA becomes
        /// false.
        /// </summary>
        public static bool Test(this CLI test, bool bConditionTest, out String Description, out bool bFINA)
        {
            Boolean ret;
            // Starting value until a runner reports. The comparison below runs only after a runner
            // has returned true, and each runner assigns the real exit code before doing so.
            Int32 exitcode = 9999;

            Description   = String.Empty;
            bFINA = true;

            try {
                // Timeout is in seconds, and a value of zero or less falls back to 60. The runners
                // multiply it by 1000, so 60 becomes a 60000 ms wait.
                Int32 timeout = (test.Timeout > 0) ? test.Timeout : 60;

                ret = false;
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    ret = RunCLIWindows(test.Program, timeout, out exitcode);
                } else {
                    if (GlobalVariables.g_runspace != null) {
                        ret = RunCLIPS(test.Program, timeout, out exitcode);
                    }
                    // The WMI runner is tried only when the runspace runner returned false or
                    // g_runspace was null.
                    if (!ret && GlobalVariables.g_scope != null) {
                        ret = RunCLIWMI(test.Program, timeout, out exitcode);
                    }
                    if (!ret) {
                        // Last step for a remote target. RunCLIWindows checks IsLocalMachine
                        // itself and returns false with a warning for remote machines, so here it
                        // adds only that log line.
                        ret = RunCLIWindows(test.Program, timeout, out exitcode);
                    }
                }
                if (!ret) {
                    log.WarnFormat("{0} - Could not test: {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), test.Comment);
                    return false;
                }
                // From here a value has been measured, so a false result is a real comparison
                // failure rather than an unknown.
                bFINA = false;

                // Example: exit code 3 against ExitCode 0 passes with GT and NQ, and fails with
                // EQ, LT and LE. Any operator not listed yields false.
                switch (test.LogicOper) {
                    case LogicOper.EQ:
                        ret = (exitcode == test.ExitCode);
                        break;
                    case LogicOper.NQ:
                        ret = (exitcode != test.ExitCode);
                        break;
                    case LogicOper.GT:
                        ret = (exitcode > test.ExitCode);
                        break;
                    case LogicOper.GE:
                        ret = (exitcode >= test.ExitCode);
                        break;
                    case LogicOper.LT:
                        ret = (exitcode < test.ExitCode);
                        break;
                    case LogicOper.LE:
                        ret = (exitcode <= test.ExitCode);
                        break;
                    default:
                        ret = false;
                        break;
                }

                // The Description names both the exit code and the command, e.g. "Exit Code = 0
                // (ping host)", whatever the outcome.
                Description = String.Format("Exit Code = {0} ({1})", exitcode, test.Program);
                if (!ret) {
                    log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                } else if (!bConditionTest) {
                    log.DebugFormat("PASSED - {0}", Description);
                } else {
                    log.DebugFormat("CONDITION OK - {0}", Description);
                }
                return ret;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Splits a command line into executable and arguments. Unquoted: the first space separates
        /// them, so "notepad.exe c:\x.txt" gives notepad.exe and c:\x.txt, and a line without a
        /// space gives the whole line with null arguments. Quoted: the first quote followed by a
        /// space ends the executable. If that pair is missing, the surrounding quotes are trimmed
        /// and the arguments are null. program must not be empty, because its first character is
        /// read unconditionally. An empty string throws, and the calling runner's catch turns that
        /// into false.
        /// </summary>
        private static void ParseCLI(String program, out String prog, out String args)
        {
            int pos;
            if (program[0] != '"') {    // the first character is not '"' => Command is not include any space
                // - find the first space (should be the delimiter between command and arguments)
                pos = program.IndexOf(" ");
                if (pos >= 0) {
                    prog = program.Substring(0, pos);
                    args = program.Substring(pos+1);
                } else {
                    prog = program;
                    args = null;
                }
            } else {    // command includes space
                // - find after the first quote, the next space followed closing quote (should be the delimiter between command and arguments)
                pos = program.IndexOf("\" ");
                if (pos >= 0) {
                    // pos points at the closing quote. Substring(1, pos-1) drops both quotes, and
                    // pos+2 skips the quote and the space. Example: "C:\Program Files\t.exe" -v
                    // gives C:\Program Files\t.exe and -v.
                    prog = program.Substring(1, pos-1);
                    args = program.Substring(pos+2);
                } else {
                    prog = program.Trim(new char[] {'"'});
                    args = null;
                }
            }
        }

        /// <summary>
        /// Starts the program on this machine and waits up to timeout seconds for it to exit. A
        /// remote target is refused with a warning and false, so this runner only works locally. On
        /// a time-out the process is killed and false is returned, with exitcode left at its
        /// starting value.
        /// </summary>
        private static Boolean RunCLIWindows(String program, Int32 timeout, out Int32 exitcode)
        {
            exitcode = 9999;
            try {
                if (!GlobalVariables.g_Machine.IsLocalMachine()) {
                    log.Warn("Use WMI or PSRemoting to run command line on remote machine");
                    return false;
                }

                // parse program to program and argumements
                String prog, args;
                ParseCLI(program, out prog, out args);

                using (Process p = new Process()) {
                    // With shell execution the file is launched the way the Windows shell would
                    // open it, and no output is captured; only the exit code is read.
                    p.StartInfo.UseShellExecute = true;
                    p.StartInfo.FileName = prog;
                    p.StartInfo.Arguments = args;
                    // Process.Start returns false when no new process resource was started, so
                    // there is no exit code to read.
                    if (!p.Start()) {
                        log.ErrorFormat("Could not start program: {0}", program);
                        return false;
                    }
                    // WaitForExit takes milliseconds. If it returns true, ExitCode is valid; on
                    // the time-out branch the process is killed before returning.
                    if (p.WaitForExit(timeout*1000)) {
                        exitcode = p.ExitCode;
                        return true;
                    } else {
                        log.ErrorFormat("Timeout on program: {0}", program);
                        p.Kill();
                        return false;
                    }
                }

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Delegates to RunProcWMI. StartCLIWMI must succeed before WaitProcExitWMI is called, and
        /// proc.exitcode is copied out only after both return true. Any failed step returns false
        /// with exitcode at its starting value. Without g_scope nothing is attempted and false is
        /// returned.
        /// </summary>
        private static Boolean RunCLIWMI(String program, Int32 timeout, out Int32 exitcode)
        {
            exitcode = 9999;
            try {
                if (GlobalVariables.g_scope != null) {
                    RunProcWMI proc = new RunProcWMI();
                    proc.program = program;
                    proc.timeout = timeout;
                    if (!proc.StartCLIWMI()) {
                        return false;
                    }
                    if (!proc.WaitProcExitWMI()) {
                        return false;
                    }
                    exitcode = proc.exitcode;
                    return true;
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Runs the command inside the shared runspace g_runspace by building a small PowerShell
        /// script. The script starts the process from a ProcessStartInfo, waits timeout*1000 ms,
        /// and emits one object with an ExitCode note property only if the wait finished. If the
        /// process cannot start, the script exits without output; on a time-out nothing is emitted
        /// either. In both cases the loop below sees no result, logs an error and returns false.
        /// </summary>
        private static Boolean RunCLIPS(String program, Int32 timeout, out Int32 exitcode)
        {
            exitcode = 9999;
            try {
                if (GlobalVariables.g_runspace != null) {
                    // parse program to program and argumements
                    String prog, args;
                    ParseCLI(program, out prog, out args);
                    String scripts;
                    scripts = "$DBObject = new-object PSObject\r\n";
                    scripts += "$pinfo = New-Object System.Diagnostics.ProcessStartInfo\r\n";
                    // prog and args sit inside PowerShell double-quoted strings, so they are
                    // escaped to keep quotes, backticks and dollar signs literal. When ParseCLI
                    // found no arguments, args is null and the format writes an empty string,
                    // giving $pinfo.Arguments = "".
                    scripts += String.Format("$pinfo.FileName = \"{0}\"\r\n", EscapePSString(prog));
                    scripts += "$pinfo.UseShellExecute = $true\r\n";
                    scripts += String.Format("$pinfo.Arguments = \"{0}\"\r\n", EscapePSString(args));
                    scripts += "$p = New-Object System.Diagnostics.Process\r\n";
                    scripts += "$p.StartInfo = $pinfo\r\n";
                    scripts += "if (-not $p.Start()) { exit }\r\n";
                    // Example: a timeout of 60 produces if ($p.WaitForExit(60000)). The following
                    // block adds ExitCode and outputs $DBObject only on the true branch.
                    scripts += String.Format("if ($p.WaitForExit({0}))\r\n", timeout*1000);
                    scripts += "{ $DBObject | add-member NoteProperty -Name ExitCode -Value $p.ExitCode\r\n";
                    scripts += "$DBObject }\r\n";
                    
                    // The first output object whose ExitCode parses as an Int32 is used. Objects
                    // without that property either throw inside the inner try or fail TryParse,
                    // and are skipped.
                    foreach (PSObject psobj in GlobalVariables.g_runspace.CreatePipeline(scripts).Invoke())
                    {
                        try {
                            if (!Int32.TryParse(psobj.Properties["ExitCode"].Value?.ToString(), out exitcode)) {
                                continue;
                            }
                            return true;
                        } catch (Exception) {
                        }
                    }
                    log.Error("Empty result returned (System.Diagnostics.Process)");
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Counts logical processors on the target and passes when the count is at least
        /// test.LowLimit. On the local machine Environment.ProcessorCount answers directly. For a
        /// remote target the runspace, WMI and a private runspace that queries the remote machine
        /// are tried in turn. Example: 8 with LowLimit 4 passes; 2 with LowLimit 4 fails with "Not
        /// enough processor cores: 2 (&lt; 4)".
        /// </summary>
        public static bool Test(this CpuCore test, bool bConditionTest, out String Description, out bool bFINA)
        {
            Boolean ret;
            Int32 ncores = 0;

            Description   = String.Empty;
            bFINA = true;

            try {
                ret = false;
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    ret = GetProcessorWindows(ref ncores);
                } else {
                    if (GlobalVariables.g_runspace != null) {
                        ret = GetProcessorPS(ref ncores);
                    }
                    if (!ret && GlobalVariables.g_scope != null) {
                        ret = GetProcessorWMI(ref ncores);
                    }
                    if (!ret) {
                        ret = GetProcessorWindows(ref ncores);
                    }
                }
                if (!ret) {
                    log.WarnFormat("{0} - Could not test: {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), test.Comment);
                    return false;
                }
                bFINA = false;
                // The limit is inclusive, so a count equal to LowLimit passes.
                ret = (ncores >= test.LowLimit);
                if (!ret) {
                    Description = String.Format("Not enough processor cores: {0} (< {1})", ncores, test.LowLimit);
                    log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                } else {
                    Description = String.Format("PASSED - {0} processor cores are found ", ncores);
                    if (!bConditionTest) {
                        log.DebugFormat("PASSED - {0}", Description);
                    } else {
                        log.DebugFormat("CONDITION OK - {0}", Description);
                    }
                }
                return ret;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// The local machine answers from Environment.ProcessorCount. Otherwise a private runspace
        /// on this machine runs Get-WmiObject with -computername, so no remoting session on the
        /// target is needed. The results are read in three passes of falling precision. First,
        /// NumberOfLogicalProcessors from the first object that has it. Then NumberOfCores times
        /// the number of processor objects. Finally, just the number of objects.
        /// </summary>
        private static Boolean GetProcessorWindows(ref Int32 count)
        {
            try {
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    count = Environment.ProcessorCount;                   
                    return true;
                }

                // log to remote machine
                using (Runspace runspace = RunspaceFactory.CreateRunspace()) {
                    // This runspace is opened, used and disposed within this call. It is separate
                    // from g_runspace and is not shared with other helpers.
                    runspace.Open();

                    String strCmd;
                    if (GlobalVariables.g_Machine.IsLocalMachine()) {
                        strCmd = "get-wmiobject win32_processor | select-object -property NumberOfLogicalProcessors, NumberOfCores";
                    } else {
                        strCmd = String.Format("get-wmiobject win32_processor -computername \"{0}\" | select-object -property NumberOfLogicalProcessors, NumberOfCores",
                            EscapePSString(GlobalVariables.g_Machine));
                    }
                    Collection<PSObject> results = runspace.CreatePipeline(strCmd).Invoke();

                    foreach (PSObject psobj in results) {
                        try {
                            // The first object's value is taken as the whole count; it is not
                            // added across objects, so two processor objects reporting 8 each give
                            // 8. A parsed value of 0 still returns true.
                            if (!Int32.TryParse(psobj.Properties["NumberOfLogicalProcessors"].Value?.ToString(), out count)) {
                                continue;
                            }
                            return true;
                        } catch (Exception) {
                        }
                    }

                    Int32 ncores=0;
                    foreach (PSObject psobj in results) {
                        try {
                            if (!Int32.TryParse(psobj.Properties["NumberOfCores"].Value?.ToString(), out ncores)) {
                                continue;
                            }
                            // Example: two processor objects, no readable
                            // NumberOfLogicalProcessors, and NumberOfCores 6 on the first readable
                            // object give 6 * 2 = 12. results.Count also includes objects whose
                            // property did not parse.
                            count = ncores * results.Count;
                            return (count > 0);
                        } catch (Exception) {
                        }
                    }

                    // Last fallback: the number of processor objects. Zero objects means no data,
                    // and false is returned.
                    count = results.Count;
                    return (count > 0);
                }

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Applies the same three passes as the other processor helpers, but runs WQL against
        /// g_scope. A property lookup that throws counts as missing, and the object is skipped.
        /// Unlike the runspace variants, the NumberOfCores pass returns true even when the product
        /// is zero. Without g_scope it returns false, so Test moves on.
        /// </summary>
        private static Boolean GetProcessorWMI(ref Int32 count)
        {
            try {
                if (GlobalVariables.g_scope != null) {
                    String strQuery = "SELECT * FROM win32_processor";
                    ObjectQuery query = new ObjectQuery(strQuery);
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(GlobalVariables.g_scope, query);
                    ManagementObjectCollection results = searcher.Get();

                    object objVal;
                    foreach (ManagementObject result in results) {
                        objVal = null;
                        try {
                            objVal = result["NumberOfLogicalProcessors"];
                        } catch (Exception) {
                        }
                        if (objVal == null) {
                            continue;
                        }
                        if (!Int32.TryParse(objVal.ToString(), out count)) {
                            continue;
                        }
                        return true;
                    }

                    Int32 ncores=0;
                    foreach (ManagementObject result in results) {
                        objVal = null;
                        try {
                            objVal = result["NumberOfCores"];
                        } catch (Exception) {
                        }
                        if (objVal == null) {
                            continue;
                        }
                        if (!Int32.TryParse(objVal.ToString(), out ncores)) {
                            continue;
                        }
                        // Example: 2 processor objects with NumberOfCores 4 give a count of 8.
                        count = results.Count * ncores;
                        return true;
                    }

                    count = results.Count;
                    return (count > 0);
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Runs the processor query in the shared runspace g_runspace and applies the same passes
        /// as GetProcessorWindows: first parseable NumberOfLogicalProcessors, then NumberOfCores
        /// times the object count, then the object count. No -computername is passed; the query
        /// runs wherever g_runspace is connected. Returns false when g_runspace is null.
        /// </summary>
        private static Boolean GetProcessorPS(ref Int32 count)
        {
            try {
                if (GlobalVariables.g_runspace != null) {
                    Collection<PSObject> results = GlobalVariables.g_runspace.CreatePipeline("get-wmiobject win32_processor | select-object -property NumberOfLogicalProcessors, NumberOfCores").Invoke();
                    foreach (PSObject psobj in results)
                    {
                        try {
                            if (!Int32.TryParse(psobj.Properties["NumberOfLogicalProcessors"].Value?.ToString(), out count)) {
                                continue;
                            }
                            return true;
                        } catch (Exception) {
                        }
                    }
                    Int32 ncores=0;
                    foreach (PSObject psobj in results)
                    {
                        try {
                            if (!Int32.TryParse(psobj.Properties["NumberOfCores"].Value?.ToString(), out ncores)) {
                                continue;
                            }
                            count = ncores * results.Count;
                            return (count > 0);
                        } catch (Exception) {
                        }
                    }
                    count = results.Count;
                    return (count > 0);
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Collects installed .NET Framework version strings and passes when any non-empty one
        /// satisfies every TestVersionString in test.Collection. Versions are checked in the order
        /// the source returned them, and the first full match is named in the Description. An empty
        /// Collection lets the first non-empty version match. If the source returned no versions,
        /// the test counts as measured and fails with "No matched .NET Framework found".
        /// </summary>
        public static bool Test(this DotNetVer test, bool bConditionTest, out String Description, out bool bFINA)
        {
            Boolean ret;
            List<String> DotNetVers = new List<String>();

            Description   = String.Empty;
            bFINA = true;

            try {
                ret = false;
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    ret = GetDotNetVersWindows(ref DotNetVers);
                } else {
                    if (GlobalVariables.g_runspace != null) {
                        ret = GetDotNetVersPS(ref DotNetVers);
                    }
                    if (!ret && GlobalVariables.g_scope != null) {
                        ret = GetDotNetVersWMI(ref DotNetVers);
                    }
                    if (!ret) {
                        ret = GetDotNetVersWindows(ref DotNetVers);
                    }
                }
                if (!ret) {
                    log.WarnFormat("{0} - Could not test: {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), test.Comment);
                    return false;
                }
                bFINA = false;
                ret = false;
                String version = String.Empty;
                foreach (String Ver in DotNetVers)
                {
                    if (Ver.Length > 0) {
                        Boolean bMatchAll = true;
                        // All entries must accept the same version. The first entry that rejects
                        // it moves the search on to the next version.
                        foreach(TestVersionString test1 in test.Collection)
                        {
                            if (!test1.Test(Ver, null)) {
                                bMatchAll = false;
                                break;
                            }
                        }
                        if (bMatchAll) {
                            version = Ver;
                            ret = true;
                            break;
                        }
                    }
                }
                if (!ret) {
                    Description = "No matched .NET Framework found";
                    log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                } else {
                    Description = String.Format(".NET Framework {0} is installed", version);
                    if (!bConditionTest) {
                        log.DebugFormat("PASSED - {0}", Description);
                    } else {
                        log.DebugFormat("CONDITION OK - {0}", Description);
                    }
                }
                return ret;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Thin wrapper over Utilities.GetDotNetVersWindows for g_Machine. When that call returns
        /// false, this logs the error text it filled in. Unexpected exceptions become false.
        /// </summary>
        private static Boolean GetDotNetVersWindows(ref List<String> DotNetVers)
        {
            String  errorMsg = null;
            try {
                Boolean ret = Utilities.GetDotNetVersWindows(GlobalVariables.g_Machine, ref DotNetVers, ref errorMsg);
                if (!ret) {
                    log.Error(errorMsg);
                }
                return ret;
            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Reads Version from each Win32_Product row whose Name starts with "Microsoft .NET
        /// Framework" (% is the WQL LIKE wildcard). Rows without a Version are skipped. When
        /// g_scope is null nothing is queried, yet true is still returned with the list unchanged.
        /// Test calls this only after checking g_scope.
        /// </summary>
        private static Boolean GetDotNetVersWMI(ref List<String> DotNetVers)
        {
            try {
                if (GlobalVariables.g_scope != null) {
                    String strWql =
                    "Select * from Win32_Product Where Name Like 'Microsoft .NET Framework%'";

                    ObjectQuery query = new ObjectQuery(strWql);
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(GlobalVariables.g_scope, query);
                    foreach (ManagementObject process in searcher.Get())
                    {
                        var obj = process["Version"];
                        if (obj != null) {
                            DotNetVers.Add(obj.ToString());
                        }
                    }
                }
                return true;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Lists the subkeys of the NDP setup key in the shared runspace and turns each key name
        /// into a version. It takes the last path segment and drops a leading "v". Example: a Name
        /// ending in NDP\v4.0.30319 adds 4.0.30319, and v4 adds 4. Segments not starting with "v"
        /// are ignored. A null Name leaves items null; the Length check then throws and the inner
        /// catch skips that object. Returns true even when nothing was added.
        /// </summary>
        private static Boolean GetDotNetVersPS(ref List<String> DotNetVers)
        {
            try {
                if (GlobalVariables.g_runspace != null) {
                    String psScript = "Get-ChildItem 'HKLM:\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP' | Select-Object -Property Name";
                    foreach (PSObject psobj in GlobalVariables.g_runspace.CreatePipeline(psScript).Invoke())
                    {
                       try {
                            String[] items = psobj.Properties["Name"].Value?.ToString().Split('\\');
                            if (items.Length == 0) {
                                continue;
                            }
                            var obj = items[items.Length - 1];
                            if (obj.StartsWith("v")) {
                                DotNetVers.Add(obj.Substring(1));
                            }
                        } catch (Exception) {
                        }
                    }
                }
                return true;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Measures free space on test.Drive in MB and passes when it is at least test.LowLimit.
        /// Drive is a bare letter: the WMI paths append ":" to build the DeviceID, so "C" queries
        /// DeviceID='C:'. Locally DriveInfo reads the drive directly. For a remote target the
        /// runspace, WMI and a private runspace querying the remote machine are tried in turn.
        /// </summary>
        public static bool Test(this FreeSpace test, bool bConditionTest, out String Description, out bool bFINA)
        {
            Boolean ret;
            Double  mb = 0;

            Description   = String.Empty;
            bFINA = true;

            try {
                ret = false;
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    ret = GetFreeSpaceWindows(test.Drive, ref mb);
                } else {
                    if (GlobalVariables.g_runspace != null) {
                        ret = GetFreeSpacePS(test.Drive, ref mb);
                    }
                    if (!ret && GlobalVariables.g_scope != null) {
                        ret = GetFreeSpaceWMI(test.Drive, ref mb);
                    }
                    if (!ret) {
                        ret = GetFreeSpaceWindows(test.Drive, ref mb);
                    }
                }
                if (!ret) {
                    log.WarnFormat("{0} - Could not test: {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), test.Comment);
                    return false;
                }
                bFINA = false;
                // Inclusive limit in MB. Example: 2048.5 MB free with LowLimit 2048 passes.
                ret = (mb >= test.LowLimit);
                if (!ret) {
                    Description = String.Format("Not enough free space in drive '{0}': {1} (< {2})", test.Drive, mb, test.LowLimit);
                    log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                } else {
                    Description = String.Format("Drive '{0}' has free space {1:F2} MB", test.Drive, mb);
                    if (!bConditionTest) {
                        log.DebugFormat("PASSED - {0}", Description);
                    } else {
                        log.DebugFormat("CONDITION OK - {0}", Description);
                    }
                }
                return ret;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// On the local machine, DriveInfo.TotalFreeSpace in bytes is converted to MB by dividing
        /// by 1024 twice, e.g. 10737418240 bytes give 10240 MB. Otherwise a private runspace on
        /// this machine runs Get-WmiObject Win32_LogicalDisk -ComputerName with a DeviceID filter,
        /// and the first FreeSpace that parses is used. If no row parses, false is returned.
        /// </summary>
        private static Boolean GetFreeSpaceWindows(String Drive, ref Double mb)
        {
            try {
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    DriveInfo driveInfo = new DriveInfo(Drive);
                    mb = Convert.ToDouble(driveInfo.TotalFreeSpace) / 1024 / 1024;
                    return true;
                }

                // log to remote machine
                using (Runspace runspace = RunspaceFactory.CreateRunspace()) {
                    runspace.Open();

                    String strCmd;
                    if (GlobalVariables.g_Machine.IsLocalMachine()) {
                        strCmd = String.Format("Get-WmiObject Win32_LogicalDisk -Filter \"DeviceID='{0}:'\" | select-object -property FreeSpace", EscapePSString(EscapeWql(Drive)));
                    } else {
                        // The drive is escaped for WQL first, because it sits in a WQL literal.
                        // The result is then escaped for PowerShell, because the whole filter sits
                        // in a double-quoted PowerShell string. The escaping works from the
                        // innermost syntax outward.
                        strCmd = String.Format("Get-WmiObject Win32_LogicalDisk -ComputerName \"{0}\" -Filter \"DeviceID='{1}:'\" | select-object -property FreeSpace",
                            EscapePSString(GlobalVariables.g_Machine), EscapePSString(EscapeWql(Drive)));
                    }
                    foreach (PSObject psobj in runspace.CreatePipeline(strCmd).Invoke())
                    {
                        try {
                            Double v;
                            if (!Double.TryParse(psobj.Properties["FreeSpace"].Value?.ToString(), out v)) {
                                continue;
                            }
                            mb = v / 1024 / 1024;
                            return true;
                        } catch (Exception) {
                        }
                    }
                }

                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Queries FreeSpace for the drive through g_scope. The first row with a parsable value
        /// gives the MB result. No matching row, such as for an unknown letter, or a missing
        /// g_scope returns false.
        /// </summary>
        private static Boolean GetFreeSpaceWMI(String Drive, ref Double mb)
        {
            try {
                if (GlobalVariables.g_scope != null) {
                    String strQuery = String.Format("SELECT FreeSpace FROM Win32_LogicalDisk WHERE DeviceID='{0}:'", EscapeWql(Drive));
                    ObjectQuery query = new ObjectQuery(strQuery);
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(GlobalVariables.g_scope, query);
                    foreach (ManagementObject process in searcher.Get())
                    {
                        var obj = process["FreeSpace"];
                        if (obj == null) {
                            continue;
                        }
                        Double v;
                        if (!Double.TryParse(obj.ToString(), out v)) {
                            continue;
                        }
                        mb = v / 1024 / 1024;
                        return true;
                    }
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Same query as the remote runspace path, but run in g_runspace without -ComputerName. The
        /// escaping order matches GetFreeSpaceWindows.
        /// </summary>
        private static Boolean GetFreeSpacePS(String Drive, ref Double mb)
        {
            try {
                if (GlobalVariables.g_runspace != null) {
                    String psScript = String.Format("Get-WmiObject Win32_LogicalDisk -Filter \"DeviceID='{0}:'\" | select-object -property FreeSpace", EscapePSString(EscapeWql(Drive)));
                    foreach (PSObject psobj in GlobalVariables.g_runspace.CreatePipeline(psScript).Invoke())
                    {
                        try {
                            Double v;
                            if (!Double.TryParse(psobj.Properties["FreeSpace"].Value?.ToString(), out v)) {
                                continue;
                            }
                            mb = v / 1024 / 1024;
                            return true;
                        } catch (Exception) {
                        }
                    }
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Checks that every hotfix named in test.KBName, separated by commas, appears in the
        /// installed list. Locally the list comes from WMI through g_scope. For a remote target it
        /// comes from the runspace, WMI, or a private runspace running get-hotfix. Names are
        /// trimmed, blank entries are ignored, and matching ignores case. Example: KBName "kb1,
        /// KB2," with only KB2 installed fails with "Missing KB1". The pass text repeats KBName as
        /// written.
        /// </summary>
        public static bool Test(this KBInstall test, bool bConditionTest, out String Description, out bool bFINA)
        {
            Boolean ret;
            List<String> KBs = new List<String>();

            Description   = String.Empty;
            bFINA = true;

            try {
                ret = false;
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    // When g_scope is null, GetKBListWMI returns true with an empty list. Each
                    // requested KB is then reported missing rather than unknown.
                    ret = GetKBListWMI(ref KBs);
                } else {
                    if (GlobalVariables.g_runspace != null) {
                        ret = GetKBListPS(ref KBs);
                    }
                    if (!ret && GlobalVariables.g_scope != null) {
                        ret = GetKBListWMI(ref KBs);
                    }
                    if (!ret) {
                        ret = GetKBListWindows(ref KBs);
                    }
                }
                if (!ret) {
                    log.WarnFormat("{0} - Could not test: {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), test.Comment);
                    return false;
                }
                bFINA = false;
                String[] aKBNames = test.KBName.Split(new Char[]{','});
                ret = true;
                String sMissingKBs = String.Empty;
                foreach(String KBName in aKBNames)
                {
                    String sKBName = KBName.Trim();
                    if (String.IsNullOrEmpty(sKBName)) {
                        continue;
                    }
                    Boolean found = false;
                    foreach(String KB in KBs)
                    {
                        // String.Compare with ignoreCase true. Null entries in the list never
                        // equal a non-empty name.
                        if (String.Compare(KB, sKBName, true) == 0) {
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        ret = false;
                        if (sMissingKBs.Length > 0) {
                            sMissingKBs += ",";
                        }
                        // Missing names are reported upper-cased and comma-joined, in the order
                        // KBName lists them.
                        sMissingKBs += sKBName.ToUpper();
                    }
                }
                if (!ret) {
                    Description = String.Format("Missing {0}", sMissingKBs);
                    log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                } else {
                    Description = String.Format("{0} installed", test.KBName);
                    if (!bConditionTest) {
                        log.DebugFormat("PASSED - {0}", Description);
                    } else {
                        log.DebugFormat("CONDITION OK - {0}", Description);
                    }
                }
                return ret;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Opens a private runspace on this machine and runs get-hotfix, adding -computername for a
        /// remote target. Every hotfixid is added, including null for objects without one. True is
        /// returned even when nothing was found, so an empty list counts as measured.
        /// </summary>
        private static Boolean GetKBListWindows(ref List<String> KBs)
        {
            try {
                // log to remote machine
                using (Runspace runspace = RunspaceFactory.CreateRunspace()) {
                    runspace.Open();

                    String strCmd;
                    if (GlobalVariables.g_Machine.IsLocalMachine()) {
                        strCmd = "get-hotfix | select-object -property hotfixid";
                    } else {
                        strCmd = String.Format("get-hotfix -computername \"{0}\" | select-object -property hotfixid",
                            EscapePSString(GlobalVariables.g_Machine));
                    }
                    foreach (PSObject psobj in runspace.CreatePipeline(strCmd).Invoke())
                    {
                        try {
                            var obj = psobj.Properties["hotfixid"].Value?.ToString();
                            KBs.Add(obj);
                        } catch (Exception) {
                        }
                    }
                }
                return true;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Adds the HotFixID of each Win32_QuickFixEngineering row, skipping nulls. Returns true
        /// even when g_scope is null and nothing was queried.
        /// </summary>
        private static Boolean GetKBListWMI(ref List<String> KBs)
        {
            try {
                if (GlobalVariables.g_scope != null) {
                    String strWql =
                    "Select * from Win32_QuickFixEngineering";

                    ObjectQuery query = new ObjectQuery(strWql);
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(GlobalVariables.g_scope, query);

                    foreach (ManagementObject process in searcher.Get())
                    {
                        var obj = process["HotFixID"];
                        if (obj != null) {
                            KBs.Add(obj.ToString());
                        }
                    }
                }
                return true;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Same as GetKBListWindows but runs in g_runspace without -computername. Returns false
        /// only when g_runspace is null or the pipeline throws outside the per-object try.
        /// </summary>
        private static Boolean GetKBListPS(ref List<String> KBs)
        {
            try {
                if (GlobalVariables.g_runspace != null) {
                    String psScript = "get-hotfix | select-object -property hotfixid";
                    foreach (PSObject psobj in GlobalVariables.g_runspace.CreatePipeline(psScript).Invoke())
                    {
                        try {
                            var obj = psobj.Properties["hotfixid"].Value?.ToString();
                            KBs.Add(obj);
                        } catch (Exception) {
                        }
                    }
                }
                return true;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Measures physical memory in MB and passes when it is at least test.LowLimit. Example:
        /// 17179869184 bytes become 16384 MB, which passes a LowLimit of 8192. For a remote target
        /// the runspace, WMI and a private runspace querying the remote machine are tried in turn.
        /// </summary>
        public static bool Test(this PhysicalMemory test, bool bConditionTest, out String Description, out bool bFINA)
        {
            Boolean ret;
            Double mb = 0d;

            Description   = String.Empty;
            bFINA = true;

            try {
                ret = false;
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    ret = GetMemorySizeWindows(ref mb);
                } else {
                    if (GlobalVariables.g_runspace != null) {
                        ret = GetMemorySizePS(ref mb);
                    }
                    if (!ret && GlobalVariables.g_scope != null) {
                        ret = GetMemorySizeWMI(ref mb);
                    }
                    if (!ret) {
                        ret = GetMemorySizeWindows(ref mb);
                    }
                }
                if (!ret) {
                    log.WarnFormat("{0} - Could not test: {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), test.Comment);
                    return false;
                }
                bFINA = false;
                ret = (mb >= test.LowLimit);
                if (!ret) {
                    Description = String.Format("Not enough memory: {0:F2} MB (< {1})", mb, test.LowLimit);
                    log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                } else {
                    Description = String.Format("{0:F2} MB Memory installed", mb);
                    if (!bConditionTest) {
                        log.DebugFormat("PASSED - {0}", Description);
                    } else {
                        log.DebugFormat("CONDITION OK - {0}", Description);
                    }
                }
                return ret;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// On the local machine, ComputerInfo.TotalPhysicalMemory in bytes is converted to MB.
        /// Otherwise a private runspace on this machine reads TotalPhysicalMemory from
        /// Win32_ComputerSystem on g_Machine. The first value that parses is used, and no parsable
        /// value returns false.
        /// </summary>
        private static Boolean GetMemorySizeWindows(ref Double mb)
        {
            try {
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    Microsoft.VisualBasic.Devices.ComputerInfo computerInfo = new Microsoft.VisualBasic.Devices.ComputerInfo();
                    mb = Convert.ToDouble(computerInfo.TotalPhysicalMemory) / 1024 / 1024;
                    return true;
                }

                // log to remote machine
                using (Runspace runspace = RunspaceFactory.CreateRunspace()) {
                    runspace.Open();

                    String strCmd;
                    if (GlobalVariables.g_Machine.IsLocalMachine()) {
                        strCmd = "Get-WmiObject Win32_ComputerSystem | Select-Object -Property TotalPhysicalMemory";
                    } else {
                        strCmd = String.Format("Get-WmiObject Win32_ComputerSystem -computername \"{0}\" | Select-Object -Property TotalPhysicalMemory",
                            EscapePSString(GlobalVariables.g_Machine));
                    }
                    foreach (PSObject psobj in runspace.CreatePipeline(strCmd).Invoke())
                    {
                        try {
                            Double v;
                            if (!Double.TryParse(psobj.Properties["TotalPhysicalMemory"].Value?.ToString(), out v)) {
                                continue;
                            }
                            mb = v / 1024 / 1024;
                            return true;
                        } catch (Exception) {
                        }                  
                    }
                }

                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Reads TotalPhysicalMemory from the first Win32_ComputerSystem row through g_scope and
        /// converts bytes to MB. Missing or unparsable values fall through to false.
        /// </summary>
        private static Boolean GetMemorySizeWMI(ref Double mb)
        {
            try {
                if (GlobalVariables.g_scope != null) {
                    String strQuery = "SELECT TotalPhysicalMemory FROM Win32_ComputerSystem";
                    ObjectQuery query = new ObjectQuery(strQuery);
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(GlobalVariables.g_scope, query);
                    foreach (ManagementObject process in searcher.Get())
                    {
                        var obj = process["TotalPhysicalMemory"];
                        if (obj == null) {
                            continue;
                        }
                        Double v;
                        if (!Double.TryParse(obj.ToString(), out v)) {
                            continue;
                        }
                        mb = v / 1024 / 1024;
                        return true;
                    }
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Same query in g_runspace. The first object whose TotalPhysicalMemory parses as a Double
        /// is used.
        /// </summary>
        private static Boolean GetMemorySizePS(ref Double mb)
        {
            try {
                if (GlobalVariables.g_runspace != null) {
                    String psScript = "Get-WmiObject Win32_ComputerSystem | Select-Object -Property TotalPhysicalMemory";
                    foreach (PSObject psobj in GlobalVariables.g_runspace.CreatePipeline(psScript).Invoke())
                    {
                        try {
                            Double v;
                            if (!Double.TryParse(psobj.Properties["TotalPhysicalMemory"].Value?.ToString(), out v)) {
                                continue;
                            }
                            mb = v / 1024 / 1024;
                            return true;
                        } catch (Exception) {
                        }
                    }
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Orders hotfix IDs so that a longer ID counts as later, and IDs of equal length are
        /// compared as strings. Only hotFixID is upper-cased, so baseKB must already be upper case.
        /// Examples against KB5003635: kb5004237 becomes KB5004237, has the same length and first
        /// differs at 3 versus 4, so the result is true. KB999999 is shorter, so false; KB10000000
        /// is longer, so true. An empty ID gives false.
        /// </summary>
        private static Boolean IsKBOrLater(String hotFixID, String baseKB)
        {
            String id = hotFixID.ToUpper();
            if (id.Length != baseKB.Length) {
                return (id.Length > baseKB.Length);
            }
            return (String.Compare(id, baseKB) >= 0);
        }

        /// <summary>
        /// Scans Win32_QuickFixEngineering through the given scope. It stops at the first row whose
        /// Description is "Security Update" in any case and whose HotFixID is KB5003635 or later
        /// according to IsKBOrLater. On a match it stores that ID and true. Query errors propagate
        /// to the caller.
        /// </summary>
        public static void TestOSHardened(this ManagementScope scope, ref Nullable<Boolean> bKB5003635OrLaterInstalled, ref String KBInstalled)
        {
            String strQuery = "SELECT HotFixID, Description FROM Win32_QuickFixEngineering";
            ObjectQuery query = new ObjectQuery(strQuery);
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
            ManagementObjectCollection results = searcher.Get();

            String strHotFixID = String.Empty;
            String strDescription = String.Empty;
            foreach (ManagementObject result in results)
            {
                object objDescription = result["Description"];
                if (objDescription != null) {
                    strDescription = objDescription.ToString();
                } else {
                    strDescription = String.Empty;
                }
                if (String.Compare(strDescription, "Security Update", true) == 0) {
                    object objHotFixID = result["HotFixID"];
                    if (objHotFixID != null) {
                        strHotFixID = objHotFixID.ToString();
                    } else {
                        strHotFixID = String.Empty;
                    }
                    if (IsKBOrLater(strHotFixID, "KB5003635")) {
                        KBInstalled = strHotFixID;
                        bKB5003635OrLaterInstalled = true;
                        break;
                    }
                }
            }
            // Null != true is true, so an incoming null becomes false here. An incoming true stays
            // true even without a match.
            if (bKB5003635OrLaterInstalled != true) {
                bKB5003635OrLaterInstalled = false;
            }
        }

        /// <summary>
        /// Connects to root\cimv2 on machine, using the local namespace when IsLocalMachine says
        /// so, and runs the scope overload. Without a logon the connection impersonates the current
        /// caller; with one, the given user name and password are sent. The flag starts as null and
        /// stays null if the connection or query throws. Null therefore means unknown, while false
        /// means checked and not found.
        /// </summary>
        public static void TestOSHardenedByWMI(String machine, String logon, String password, out Nullable<Boolean> bKB5003635OrLaterInstalled, out String KBInstalled)
        {
            bKB5003635OrLaterInstalled = null;
            KBInstalled = String.Empty;
            try {
                // Connect to Remote Machine
                bool bLocalHost = machine.IsLocalMachine();
                ConnectionOptions options = new ConnectionOptions();
                if (String.IsNullOrEmpty(logon)) {
                    options.Impersonation = ImpersonationLevel.Impersonate;
                } else {
                    options.Username = logon;
                    options.Password = password;
                }
                String path;
                if (bLocalHost) {
                    path = @"\root\cimv2";
                } else {
                    path = String.Format(@"\\{0}\root\cimv2", machine);
                }
                ManagementScope scope = new ManagementScope(path, options);
                scope.Connect();
                TestOSHardened(scope, ref bKB5003635OrLaterInstalled, ref KBInstalled);                    
            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Resets both outputs, then runs Get-HotFix in the given, already open runspace. It
        /// applies the same Security Update and IsKBOrLater test as the scope overload. False is
        /// stored before Invoke runs, so once the pipeline exists, a failure inside Invoke leaves
        /// false rather than null in the caller's variable. Objects whose properties throw are
        /// skipped.
        /// </summary>
        public static void TestOSHardened(this Runspace runspace, ref Nullable<Boolean> bKB5003635OrLaterInstalled, ref String KBInstalled)
        {
            bKB5003635OrLaterInstalled = null;
            KBInstalled = String.Empty;

            using(Pipeline pipeline = runspace.CreatePipeline("Get-HotFix | select-object -Property HotFixID, Description")) {
                bKB5003635OrLaterInstalled = false;
                foreach (PSObject psobj in pipeline.Invoke())
                {
                    try {
                        var strDescription = psobj.Properties["Description"].Value?.ToString();
                        if (String.Compare(strDescription, "Security Update", true) != 0) {
                            continue;
                        }
                        var strHotfixID = psobj.Properties["HotFixID"].Value?.ToString();
                        if (String.IsNullOrEmpty(strHotfixID)) {
                            continue;
                        }
                        if (IsKBOrLater(strHotfixID, "KB5003635")) {
                            KBInstalled = strHotfixID;
                            bKB5003635OrLaterInstalled = true;
                            break;
                        }
                    } catch (Exception) {
                    }
                }
            }
            if (bKB5003635OrLaterInstalled != true) {
                bKB5003635OrLaterInstalled = false;
            }
        }

        /// <summary>
        /// Opens either a local runspace for this machine or a runspace from GetPSRemotingRunspace
        /// with the given credentials, port and HTTPS flag. It opens the runspace and runs the
        /// runspace overload. The using block disposes the runspace on both success and failure.
        /// Exceptions are logged and not rethrown.
        /// </summary>
        public static void TestOSHardenedByPS(String machine, String logon, String password, Boolean bHttps, Int32 port, out Nullable<Boolean> bKB5003635OrLaterInstalled, out String KBInstalled)
        {
            bKB5003635OrLaterInstalled = null;
            KBInstalled = String.Empty;
            try {
                Runspace runspace;
                if (machine.IsLocalMachine()) {
                    runspace = RunspaceFactory.CreateRunspace();
                } else {
                    runspace = machine.GetPSRemotingRunspace(logon, password, port, bHttps, false);
                }
                using (runspace) {
                    runspace.Open();
                    TestOSHardened(runspace, ref bKB5003635OrLaterInstalled, ref KBInstalled);
                }
            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads Caption into TZ and sets bDST from whether DaylightBias is non-zero, row by row.
        /// It stops after the first row with a non-empty Caption. Example: DaylightBias -60 gives
        /// true and 0 gives false. A null or unparsable DaylightBias leaves bDST as it was. Neither
        /// output is reset here, so the caller's starting values show through when nothing is read.
        /// </summary>
        public static void TestTimeZoneInfo(this ManagementScope scope, ref string TZ, ref Nullable<Boolean> bDST)
        {
            String strQuery = "SELECT * FROM Win32_TimeZone";
            ObjectQuery query = new ObjectQuery(strQuery);
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
            ManagementObjectCollection results = searcher.Get();

            foreach (ManagementObject result in results)
            {
                object objTZ = result["Caption"];
                if (objTZ != null) {
                    TZ = objTZ.ToString();
                } else {
                    TZ = String.Empty;
                }

                objTZ = result["DaylightBias"];
                if (objTZ != null) {
                    String sDST = objTZ.ToString();
                    try {
                        bDST = (Int32.Parse(sDST) != 0);
                    } catch {
                    }
                }
                if (!String.IsNullOrEmpty(TZ)) {
                    break;
                }
            }            
        }

        /// <summary>
        /// Connects to root\cimv2 locally or on machine, with the same credential handling as
        /// TestOSHardenedByWMI, and runs the scope overload. TZ starts empty and bDST starts null.
        /// Both stay that way when the connection or query throws, which marks the result as
        /// unknown.
        /// </summary>
        public static void TestTimeZoneInfoByWMI(String machine, String logon, String password, out string TZ, out Nullable<Boolean> bDST)
        {
            TZ = String.Empty;
            bDST = null;
            try {
                // Connect to Remote Machine
                bool bLocalHost = machine.IsLocalMachine();
                ConnectionOptions options = new ConnectionOptions();
                if (String.IsNullOrEmpty(logon)) {
                    options.Impersonation = ImpersonationLevel.Impersonate;
                } else {
                    options.Username = logon;
                    options.Password = password;
                }
                String path;
                if (bLocalHost) {
                    path = @"\root\cimv2";
                } else {
                    path = String.Format(@"\\{0}\root\cimv2", machine);
                }
                ManagementScope scope = new ManagementScope(path, options);
                scope.Connect();
                TestTimeZoneInfo(scope, ref TZ, ref bDST);
            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Same reading as the scope overload through Get-WmiObject in the given runspace. A null
        /// DaylightBias makes Int32.Parse throw; the inner catch swallows that and leaves bDST
        /// unchanged. TZ takes the Caption of each row read until one is non-empty, so it can end
        /// up null.
        /// </summary>
        public static void TestTimeZoneInfo(this Runspace runspace, ref string TZ, ref Nullable<Boolean> bDST)
        {
            using(Pipeline pipeline = runspace.CreatePipeline("Get-WmiObject Win32_TimeZone | Select-Object -Property Caption, DaylightBias"))
            {
                foreach (PSObject psobj in pipeline.Invoke())
                {
                    try {
                        TZ = psobj.Properties["Caption"].Value?.ToString();
                        var str = psobj.Properties["DaylightBias"].Value?.ToString();
                        try {
                            bDST = (Int32.Parse(str) != 0);
                        } catch {
                        }
                        if (!String.IsNullOrEmpty(TZ)) {
                            break;
                        }
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Opens a local runspace or a remoting runspace from GetPSRemotingRunspace, opens it, and
        /// runs the runspace time-zone overload. The using block disposes it. Empty TZ and null
        /// bDST remain when anything throws.
        /// </summary>
        public static void TestTimeZoneInfoByPS(String machine, String logon, String password, Boolean bHttps, Int32 port, out string TZ, out Nullable<Boolean> bDST)
        {
            TZ = String.Empty;
            bDST = null;
            try {
                Runspace runspace;
                if (machine.IsLocalMachine()) {
                    runspace = RunspaceFactory.CreateRunspace();
                } else {
                    runspace = machine.GetPSRemotingRunspace(logon, password, port, bHttps, false);
                }
                using (runspace) {
                    runspace.Open();
                    TestTimeZoneInfo(runspace, ref TZ, ref bDST);
                }
            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        // https://stackoverflow.com/questions/24953940/getting-audit-settings-from-wmi
        public static void TestAuditEnabled(this ManagementScope scope, List<String> categories, ref List<AuditEnableStatus> values)
        {
            // Builds one OR term per category, each escaped for WQL, and keeps only rows with
            // Precedence = 1. Example: AuditAccountLogon and AuditLogonEvents give "Select * from
            // RSOP_AuditPolicy where Precedence = 1 and (Category = 'AuditAccountLogon' or
            // Category = 'AuditLogonEvents')". Each returned row with a non-empty Category adds
            // one AuditEnableStatus to values. Values are appended, and the list is not cleared
            // first.
            String strQuery = "Select * from RSOP_AuditPolicy where Precedence = 1 and (" +
                String.Join(" or ", categories.Select(m => String.Format("Category = '{0}'", EscapeWql(m))).ToArray()) +
                ")";
            ObjectQuery query = new ObjectQuery(strQuery);
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
            ManagementObjectCollection results = searcher.Get();

            String strCategory = String.Empty;
            Boolean bSuccess = false;
            Boolean bFailure = false;
            foreach (ManagementObject result in results)
            {
                object objCategory = result["Category"];
                if (objCategory != null) {
                    strCategory = objCategory.ToString();
                } else {
                    strCategory = String.Empty;
                }

                // Rows with an empty or missing Category are skipped and add no entry.
                if (!String.IsNullOrEmpty(strCategory)) {
                    objCategory = result["Success"];
                    if (objCategory != null) {
                        String bVal = objCategory.ToString();
                        try {
                            // Success and Failure are read by parsing their text with
                            // Boolean.Parse, so "True" and "False" in any case work. A missing or
                            // unparsable value counts as disabled.
                            bSuccess = Boolean.Parse(bVal);
                        } catch {
                            bSuccess = false;
                        }
                    } else {
                        bSuccess = false;
                    }

                    objCategory = result["Failure"];
                    if (objCategory != null) {
                        String bVal = objCategory.ToString();
                        try {
                            bFailure = Boolean.Parse(bVal);
                        } catch {
                            bFailure = false;
                        }
                    } else {
                        bFailure = false;
                    }

                    values.Add(new AuditEnableStatus() {
                        Category = strCategory,
                        bAuditSuccessEnabled = bSuccess,
                        bAuditFailureEnabled = bFailure
                    });
                }
            }
        }
 
        /// <summary>
        /// Connects to the RSOP computer namespace root\rsop\computer, locally or on machine, with
        /// the same credential handling as the other WMI wrappers. It asks for six audit
        /// categories, plus AuditDSAccess when bDomainController is true. values is always a fresh
        /// list. If the connection or query throws, the exception is logged and values keeps
        /// whatever was added before the failure.
        /// </summary>
        public static void TestAuditEnabled(String machine, String logon, String password, Boolean bDomainController, out List<AuditEnableStatus> values)
        {
            values = new List<AuditEnableStatus>();
            try {
                // Connect to Remote Machine
                bool bLocalHost = machine.IsLocalMachine();
                ConnectionOptions options = new ConnectionOptions();
                if (String.IsNullOrEmpty(logon)) {
                    options.Impersonation = ImpersonationLevel.Impersonate;
                } else {
                    options.Username = logon;
                    options.Password = password;
                }
                String path;
                if (bLocalHost) {
                    path = @"\root\rsop\computer";
                } else {
                    path = String.Format(@"\\{0}\root\rsop\computer", machine);
                }
                ManagementScope scope = new ManagementScope(path, options);
                scope.Connect();
                List<String> categories = new List<String>() {
                    "AuditAccountLogon",
                    "AuditLogonEvents",
                    "AuditAccountManage",
                    "AuditPolicyChange",
                    "AuditSystemEvents",
                    "AuditObjectAccess"
                };
                if (bDomainController) {
                    categories.Add("AuditDSAccess");
                }
                TestAuditEnabled(scope, categories, ref values);
            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
        }

        /// <summary>
        /// Reads the OS version and service-pack text and passes both to test.VersionTest. Locally
        /// the registry is read. For a remote target the runspace, WMI and the remote registry are
        /// tried in turn. The version text depends on the source: the registry gives major.minor
        /// such as 10.0, or the CurrentVersion string, while WMI and the runspace give
        /// Win32_OperatingSystem.Version, which includes the build. Failures are logged at Error
        /// level.
        /// </summary>
        public static bool Test(this OSVer test, bool bConditionTest, out String Description, out bool bFINA)
        {
            Boolean ret;
            String Version = String.Empty;
            String ServicePack = String.Empty;

            Description   = String.Empty;
            bFINA = true;

            try {
                ret = false;
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    ret = GetOSVerWindows(ref Version, ref ServicePack);
                } else {
                    if (GlobalVariables.g_runspace != null) {
                        ret = GetOSVerPS(ref Version, ref ServicePack);
                    }
                    if (!ret && GlobalVariables.g_scope != null) {
                        ret = GetOSVerWMI(ref Version, ref ServicePack);
                    }
                    if (!ret) {
                        ret = GetOSVerWindows(ref Version, ref ServicePack);
                    }
                }
                if (!ret) {
                    log.WarnFormat("{0} - Could not test: {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), test.Comment);
                    return false;
                }
                bFINA = false;
                ret = test.VersionTest.Test(Version, ServicePack);
                String strPass;
                // The service pack appears in parentheses only when present, so a newer system
                // shows just "Windows OS 10.0".
                if (String.IsNullOrEmpty(ServicePack)) {
                    strPass = String.Format("Windows OS {0}", Version);
                } else {
                    strPass = String.Format("Windows OS {0} ({1})", Version, ServicePack);
                }
                Description = strPass;
                if (!ret) {
                    log.ErrorFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), strPass);
                } else if (!bConditionTest) {
                    log.DebugFormat("PASSED - {0}", strPass);
                } else {
                    log.DebugFormat("CONDITION OK - {0}", strPass);
                }
                return ret;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Prefers the DWORD values CurrentMajorVersionNumber and CurrentMinorVersionNumber.
        /// Version is built as "Major.Minor" only when both are present, e.g. 10 and 0 give 10.0.
        /// If either is missing or not a DWORD (GetValue returns an Int32 for DWORD), it falls back
        /// to the CurrentVersion string and succeeds only if that is non-empty. ServicePack is
        /// CSDVersion, or null when absent.
        /// </summary>
        static Boolean GetOSVerByRegKey(RegistryKey key, ref String Version, ref String ServicePack)
        {
            try {
                Boolean bNewVerFormat = true;
                ServicePack = key.GetValue("CSDVersion") as String;

                Int32? Major = null;
                var value = key.GetValue("CurrentMajorVersionNumber") as Int32?;
                if (value != null) {
                    Major = (Int32)value;
                } else {
                    bNewVerFormat = false;
                }

                Int32? Minor = null;
                value = key.GetValue("CurrentMinorVersionNumber") as Int32?;
                if (value != null) {
                    Minor = (Int32)value;
                } else {
                    bNewVerFormat = false;
                }

                if (!bNewVerFormat) {
                    Version = key.GetValue("CurrentVersion") as String;
                    return (!String.IsNullOrEmpty(Version));
                }

                Version = String.Format("{0}.{1}", Major, Minor);
                return true;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// On the local machine it opens the CurrentVersion key from the local hive. Otherwise it
        /// opens HKLM on g_Machine through RegistryKey.OpenRemoteBaseKey with the current process's
        /// credentials. Both paths pass the key to GetOSVerByRegKey. A missing key is logged and
        /// returns false, so the test reports the check as unknown.
        /// </summary>
        static Boolean GetOSVerWindows(ref String Version, ref String ServicePack)
        {
            try {
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    using(RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\"))
                    {
                        if (ndpKey == null) {
                            log.ErrorFormat("Could not open registry key: {0}", @"Software\Microsoft\Windows NT\CurrentVersion\");
                            return false;
                        }
                        return GetOSVerByRegKey(ndpKey, ref Version, ref ServicePack);
                    }
                }
                using(var hive = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, GlobalVariables.g_Machine))
                {
                    if (hive == null) {
                        log.ErrorFormat("Could not connect to registry of remote machine: {0}", GlobalVariables.g_Machine);
                        return false;
                    }
                    using(RegistryKey ndpKey = hive.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\"))
                    {
                        if (ndpKey == null) {
                            log.ErrorFormat("Could not open registry key: {0}", @"Software\Microsoft\Windows NT\CurrentVersion\");
                            return false;
                        }
                        return GetOSVerByRegKey(ndpKey, ref Version, ref ServicePack);
                    }
                }

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// The first Win32_OperatingSystem row with a non-empty Version wins. ServicePack comes
        /// from the same row and is empty when CSDVersion is null. Without any usable row an error
        /// is logged and false is returned.
        /// </summary>
        static Boolean GetOSVerWMI(ref String Version, ref String ServicePack)
        {
            try {
                if (GlobalVariables.g_scope != null) {
                    String strWql = "SELECT * FROM Win32_OperatingSystem";
                    ObjectQuery query = new ObjectQuery(strWql);
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(GlobalVariables.g_scope, query);
                    foreach (ManagementObject process in searcher.Get())
                    {
                        var obj = process["CSDVersion"];
                        if (obj != null) {
                            ServicePack = obj.ToString();
                        } else {
                            ServicePack = String.Empty;
                        }

                        obj = process["Version"];
                        if (obj != null) {
                            Version = obj.ToString();
                            if (!String.IsNullOrEmpty(Version)) {
                                return true;
                            }
                        }
                    }
                    log.Error("Empty result returned (SELECT * FROM Win32_OperatingSystem)");
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Same reading in g_runspace. A CSDVersion lookup that throws sets an empty service pack,
        /// and the first non-empty Version returns true.
        /// </summary>
        static Boolean GetOSVerPS(ref String Version, ref String ServicePack)
        {
            try {
                if (GlobalVariables.g_runspace != null) {
                    String psScript = "Get-WmiObject Win32_OperatingSystem | Select-Object -Property Version, CSDVersion";
                    foreach (PSObject psobj in GlobalVariables.g_runspace.CreatePipeline(psScript).Invoke())
                    {
                        try {
                            ServicePack = psobj.Properties["CSDVersion"].Value?.ToString();
                        } catch (Exception) {
                            ServicePack = String.Empty;
                        }
                        try {
                            Version = psobj.Properties["Version"].Value?.ToString();
                            if (!String.IsNullOrEmpty(Version)) {
                                return true;
                            }
                        } catch (Exception) {
                        }
                    }
                    log.Error("Empty result returned (Get-WmiObject Win32_OperatingSystem)");
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Counts running processes named exactly test.Name. When test.Args is set, a process must
        /// also contain it, ignoring case, in its command line. The largest handle count and
        /// working set among the matches are tracked. With bExist the test passes when at least one
        /// match exists and each limit above zero is met. Without bExist it passes only when
        /// nothing matches. Both local and remote WMI paths need g_scope.
        /// </summary>
        public static bool Test(this WindowProcess test, bool bConditionTest, out String Description, out bool bFINA)
        {
            Boolean ret;
            Int32 iCount = 0;
            Int32 iHandleCount = 0;
            Double dvMemoryUsage = 0;

            Description   = String.Empty;
            bFINA = true;

            try {
                ret = false;
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    ret = GetProcessWMI(test.Name, test.Args, ref iCount, ref iHandleCount, ref dvMemoryUsage);
                } else {
                    if (GlobalVariables.g_runspace != null) {
                        ret = GetProcessPS(test.Name, test.Args, ref iCount, ref iHandleCount, ref dvMemoryUsage);
                    }
                    if (!ret && GlobalVariables.g_scope != null) {
                        ret = GetProcessWMI(test.Name, test.Args, ref iCount, ref iHandleCount, ref dvMemoryUsage);
                    }
                    if (!ret) {
                        // For a remote target the only sources are the runspace and WMI. If
                        // neither answers, the test is left unmeasured.
                        log.Warn("WMI is not available to retrieve remote process list");
                        ret = false;
                    }
                }
                if (!ret) {
                    log.WarnFormat("{0} - Could not test: {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), test.Comment);
                    return false;
                }
                bFINA = false;
                String Proc;
                // Proc is used only in messages: the name, plus the args filter when one is set.
                if (String.IsNullOrEmpty(test.Args)) {
                    Proc = test.Name;
                } else {
                    Proc = String.Format("{0} {1}", test.Name, test.Args);
                }
                if (test.bExist) {           // Process must exist
                    if (iCount <= 0) {
                        Description = String.Format("Process '{0}' is not running", Proc);
                        log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                        ret = false;

                    } else {
                        ret = true;
                        String sCap = String.Empty;
                        // Limits are checked against the largest value over all matching
                        // processes, not the total. Example: instances with 300 and 500 handles
                        // fail a HandleLimit of 400. A limit of zero or less is skipped, and
                        // MemoryLimit is in MB.
                        if (test.HandleLimit > 0) {
                            if (iHandleCount > test.HandleLimit) {
                                ret = false;
                            }
                            sCap = String.Format("Handle Count = {0}", iHandleCount);
                        }
                        if (test.MemoryLimit > 0) {
                            if (dvMemoryUsage > test.MemoryLimit) {
                                ret = false;
                            }
                            if (sCap.Length > 0) {
                                sCap += ", ";
                            }
                            sCap += String.Format("Working Set Size = {0:F2} MB", dvMemoryUsage);
                        }

                        // With no limit set, sCap stays empty, ret stays true, and the plain "is
                        // running" message is used.
                        if (sCap.Length == 0) 
                        {                       
                            Description = String.Format("Process '{0}' is running", Proc);
                            if (!bConditionTest) {
                                log.DebugFormat("PASSED -{0}", Description);
                            } else {
                                log.DebugFormat("CONDITION OK - {0}", Description);
                            }

                        } else if (ret) 
                        {             // limit test is OK
                            Description = String.Format("Process '{0}' is running ({1})", Proc, sCap);
                            if (!bConditionTest) {
                                log.DebugFormat("PASSED - {0}", Description);
                            } else {
                                log.DebugFormat("CONDITION OK - {0}", Description);
                            }

                        } else                      
                        {             // limit test failed
                            Description = String.Format("Process '{0}' is running ({1})", Proc, sCap);
                            log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                        }

                    }

                } else {                            // process should not exist
                    if (iCount > 0) {
                        Description = String.Format("Process '{0}' is running", Proc);
                        log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                        ret = false;
                    } else {
                        Description = String.Format("Process '{0}' is not running", Proc);
                        if (!bConditionTest) {
                            log.DebugFormat("PASSED - {0}", Description);
                        } else {
                            log.DebugFormat("CONDITION OK - {0}", Description);
                        }
                    }
                }
                return ret;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Queries Win32_Process by name from a private runspace on this machine, adding
        /// -ComputerName for a remote target. It fills the same three outputs as the other process
        /// helpers and resets them first, so nothing carries over from an earlier attempt. When
        /// args is set, an object with a null CommandLine throws on ToLower and the inner catch
        /// skips it. Returns true even with zero matches.
        /// </summary>
        private static Boolean GetProcessWindows(String name, String args, ref Int32 iCount, ref Int32 iHandleCount, ref Double dvMemoryUsage)
        {
            try {
                iCount = 0;
                iHandleCount = 0;
                dvMemoryUsage = 0;

                // log to remote machine
                using (Runspace runspace = RunspaceFactory.CreateRunspace()) {
                    runspace.Open();

                    String strCmd;
                    if (GlobalVariables.g_Machine.IsLocalMachine()) {
                        strCmd = String.Format(@"Get-WmiObject Win32_Process -Filter ""Name='{0}'"" | select-object -property Name, CommandLine, WorkingSetSize, HandleCount", EscapePSString(EscapeWql(name)));
                    } else {
                        strCmd = String.Format(@"Get-WmiObject Win32_Process -ComputerName ""{0}"" -Filter ""Name='{1}'"" | select-object -property Name, CommandLine, WorkingSetSize, HandleCount",
                            EscapePSString(GlobalVariables.g_Machine), EscapePSString(EscapeWql(name)));
                    }
                    foreach (PSObject psobj in runspace.CreatePipeline(strCmd).Invoke())
                    {
                        try {
                            Boolean bTest = false;
                            if (!String.IsNullOrEmpty(args)) {
                                var obj = psobj.Properties["CommandLine"].Value?.ToString();
                                if (obj.ToLower().IndexOf(args.ToLower()) >= 0) {
                                    bTest = true;
                                }
                            } else {
                                bTest = true;
                            }
                            if (bTest) {
                                ++iCount;

                                Int32 handleCount;
                                if (Int32.TryParse(psobj.Properties["HandleCount"].Value?.ToString(), out handleCount)) {
                                    if (handleCount > iHandleCount) {
                                        iHandleCount = handleCount;
                                    }
                                }

                                Double mem;
                                if (Double.TryParse(psobj.Properties["WorkingSetSize"].Value?.ToString(), out mem)) {
                                    mem = mem / 1024 / 1024;
                                    if (mem > dvMemoryUsage) {
                                        dvMemoryUsage = mem;
                                    }
                                }
                            }
                        } catch (Exception) {
                        }
                    }     

                    return true;
                }

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Same counting through g_scope with a WQL Name filter. Rows whose CommandLine is null are
        /// skipped entirely, even when no args filter is set, so they add nothing to the count or
        /// the maxima. Returns true with zero counts when nothing matches. Returns false only
        /// without g_scope or on an exception.
        /// </summary>
        private static Boolean GetProcessWMI(String name, String args, ref Int32 iCount, ref Int32 iHandleCount, ref Double dvMemoryUsage)
        {
            try {
                iCount = 0;
                iHandleCount = 0;
                dvMemoryUsage = 0;

                if (GlobalVariables.g_scope != null) {
                    String strQuery = String.Format("SELECT CommandLine, HandleCount, WorkingSetSize FROM Win32_Process WHERE Name='{0}'", EscapeWql(name));
                    ObjectQuery query = new ObjectQuery(strQuery);
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(GlobalVariables.g_scope, query);
                    foreach (ManagementObject process in searcher.Get())
                    {
                        var obj = process["CommandLine"];
                        if (obj != null) {
                            Boolean bTest = false;
                            if (!String.IsNullOrEmpty(args)) {
                                // Case-insensitive substring match. Example: args "-service"
                                // matches a command line containing "app.exe -Service run".
                                if (obj.ToString().ToLower().IndexOf(args.ToLower()) >= 0) {
                                    bTest = true;
                                }
                            } else {
                                bTest = true;
                            }
                            if (bTest) {
                                ++iCount;

                                obj = process["HandleCount"];
                                if (obj != null) {
                                    Int32 iVal;
                                    if (Int32.TryParse(obj.ToString(), out iVal)) {
                                        if (iVal > iHandleCount) {
                                            iHandleCount = iVal;
                                        }
                                    }
                                }

                                obj = process["WorkingSetSize"];
                                if (obj != null) {
                                    Double mem;
                                    if (Double.TryParse(obj.ToString(), out mem)) {
                                        // Working set is in bytes and is kept in MB, e.g. 52428800
                                        // becomes 50, to match MemoryLimit.
                                        mem = mem / 1024 / 1024;
                                        if (mem > dvMemoryUsage) {
                                            dvMemoryUsage = mem;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    return true;
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Same name query and counting as GetProcessWindows, run in g_runspace without
        /// -ComputerName. An object with a null CommandLine is skipped only when args is set;
        /// otherwise it is counted.
        /// </summary>
        private static Boolean GetProcessPS(String name, String args, ref Int32 iCount, ref Int32 iHandleCount, ref Double dvMemoryUsage)
        {
            try {
                iCount = 0;
                iHandleCount = 0;
                dvMemoryUsage = 0;

                if (GlobalVariables.g_runspace != null) {
                    String psScript = String.Format("Get-WmiObject Win32_Process -Filter \"Name='{0}'\" | select-object -property Name, CommandLine, HandleCount, WorkingSetSize", EscapePSString(EscapeWql(name)));
                    foreach (PSObject psobj in GlobalVariables.g_runspace.CreatePipeline(psScript).Invoke())
                    {
                        try {
                            Boolean bTest = false;
                            if (!String.IsNullOrEmpty(args)) {
                                var obj = psobj.Properties["CommandLine"].Value?.ToString();
                                if (obj.ToLower().IndexOf(args.ToLower()) >= 0) {
                                    bTest = true;
                                }
                            } else {
                                bTest = true;
                            }
                            if (bTest) {
                                ++iCount;

                                Int32 handleCount;
                                if (Int32.TryParse(psobj.Properties["HandleCount"].Value?.ToString(), out handleCount)) {
                                    if (handleCount > iHandleCount) {
                                        iHandleCount = handleCount;
                                    }
                                }

                                Double mem;
                                if (Double.TryParse(psobj.Properties["WorkingSetSize"].Value?.ToString(), out mem)) {
                                    mem = mem / 1024 / 1024;
                                    if (mem > dvMemoryUsage) {
                                        dvMemoryUsage = mem;
                                    }
                                }
                            }
                        } catch (Exception) {
                        }
                    }
                    return true;
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Checks whether a PowerShell module named test.ModuleName is installed and, if a
        /// VersionTest is given, whether the text returned for it passes. Locally it creates and
        /// opens its own runspace; for a remote target it reuses g_runspace. If neither is
        /// available, the result is bConditionTest itself: true for a condition and false for a
        /// plain test, with bFINA still true.
        /// </summary>
        public static bool Test(this PSModule test, bool bConditionTest, out String Description, out bool bFINA)
        {
            Description   = String.Empty;
            bFINA = true;

            try {
                Boolean ret = false;
                Runspace runspace;
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    runspace = RunspaceFactory.CreateRunspace();
                    runspace.Open();
                } else if (GlobalVariables.g_runspace != null) {
                    runspace = GlobalVariables.g_runspace;
                } else {
                    Description = "PS Remoting could not be established";
                    log.WarnFormat("{0} - {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), Description);
                    return bConditionTest;
                }
                String ModuleName;
                String errorMsg;
                try {
                    ret = runspace.GetInstalledModuleInfo(test.ModuleName, out ModuleName, out errorMsg);
                } finally {
                    // Only a runspace created by this call is disposed. The shared g_runspace is
                    // left open for other tests.
                    if (runspace != GlobalVariables.g_runspace) {
                        runspace.Dispose();
                    }
                }
                // A false result without error text is read as the module being absent, a measured
                // failure with bFINA false. With error text the check is unknown, and
                // bConditionTest is returned as above.
                if (!ret) {
                    if (String.IsNullOrEmpty(errorMsg)) {
                        Description = String.Format("PowerShell module '{0}' not installed", test.ModuleName);
                        bFINA = false;
                        return false;
                    } else {
                        log.WarnFormat("{0} - {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), errorMsg);
                        return bConditionTest;
                    }
                }
                bFINA = false;
                // The text returned in ModuleName is empty when the module is not installed.
                // Otherwise it is what VersionTest checks and what appears in parentheses. With no
                // VersionTest, presence alone passes.
                if (String.IsNullOrEmpty(ModuleName)) {
                    Description = String.Format("PowerShell module '{0}' not installed", test.ModuleName);
                    ret = false;
                } else if (test.VersionTest != null) {
                    ret = test.VersionTest.Test(ModuleName, null);
                    Description = String.Format("{0} ({1})", test.ModuleName, ModuleName);
                } else {
                    Description = String.Format("{0} ({1})", test.ModuleName, ModuleName);
                    ret = true;
                }
                if (!ret) {
                    log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                } else if (!bConditionTest) {
                    log.DebugFormat("PASSED - {0}", Description);
                } else {
                    log.DebugFormat("CONDITION OK - {0}", Description);
                }
                return ret;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Finds the PowerShell version on the target and checks it with test.VersionTest. A null
        /// or empty version counts as measured and fails as "PowerShell not installed", rather than
        /// unknown. Locally only the registry is read. For a remote target the runspace, the WMI
        /// registry provider and the remote registry are tried in that order.
        /// </summary>
        public static bool Test(this PSVer test, bool bConditionTest, out String Description, out bool bFINA)
        {
            Boolean ret;
            String Version = String.Empty;

            Description   = String.Empty;
            bFINA = true;

            try {
                ret = false;
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    ret = GetPSVerWindows(ref Version);
                } else {
                    if (GlobalVariables.g_runspace != null) {
                        ret = GetPSVerPS(ref Version);
                    }
                    if (!ret && GlobalVariables.g_scope != null) {
                        ret = GetPSVerWMI(ref Version);
                    }
                    if (!ret) {
                        ret = GetPSVerWindows(ref Version);
                    }
                }
                if (!ret) {
                    log.WarnFormat("{0} - Could not test: {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), test.Comment);
                    return false;
                }
                bFINA = false;
                if (String.IsNullOrEmpty(Version)) {
                    Description = "PowerShell not installed";
                    log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                    ret = false;
                } else {
                    ret = test.VersionTest.Test(Version, null);
                    Description = String.Format("PowerShell {0}", Version);
                    if (!ret) {
                        log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                    } else if (!bConditionTest) {
                        log.DebugFormat("PASSED - {0}", Description);
                    } else {
                        log.DebugFormat("CONDITION OK - {0}", Description);
                    }
                }
                return ret;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Reads one engine entry under the PowerShell key: subkey "3" when bPS2 is false and "1"
        /// when true. It needs a non-zero DWORD Install value and a PowerShellEngine subkey. It
        /// then copies PowerShellVersion into Version, which is null if that value is missing; true
        /// is still returned in that case.
        /// </summary>
        static bool GetPSVerByRegKeyHelper(RegistryKey key, Boolean bPS2, ref String Version)
        {
            try {
                RegistryKey subkey = key.OpenSubKey(bPS2 ? "1" : "3");
                if (subkey == null) {
                    return false;
                }
                var value = subkey.GetValue("Install") as Int32?;
                if (value == null) {
                    return false;
                }
                if ((Int32)value == 0) {
                    return false;
                }
                RegistryKey subsubkey = subkey.OpenSubKey("PowerShellEngine");
                if (subsubkey == null) {
                    return false;
                }
                Version = subsubkey.GetValue("PowerShellVersion") as String;
                return true;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Tries subkey "3" first and falls back to "1". An attempt counts only if it returns true
        /// and leaves a non-empty Version. If neither does, false is returned, and Version holds
        /// whatever the last attempt wrote.
        /// </summary>
        static bool GetPSVerByRegKey(RegistryKey key, ref String Version)
        {
            try {
                if (GetPSVerByRegKeyHelper(key, false, ref Version) && !String.IsNullOrEmpty(Version)) return true;
                if (GetPSVerByRegKeyHelper(key, true, ref Version) && !String.IsNullOrEmpty(Version)) return true;
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Returns true whenever the registry could be opened, even if no version was found. A
        /// missing PowerShell key sets Version to null. The GetPSVerByRegKey result is not
        /// consulted, so Version keeps the caller's empty string or what a helper wrote, and Test
        /// then reports "not installed". False is returned only when the remote hive is not
        /// available or an exception occurs.
        /// </summary>
        static Boolean GetPSVerWindows(ref String Version)
        {
            try {
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    using(RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\PowerShell"))
                    {
                        if (ndpKey == null) {
                            Version = null;
                            return true;
                        }
                        GetPSVerByRegKey(ndpKey, ref Version);
                        return true;
                    }
                }
                using(var hive = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, GlobalVariables.g_Machine))
                {
                    if (hive == null) {
                        log.ErrorFormat("Could not connect to registry of remote machine: {0}", GlobalVariables.g_Machine);
                        return false;
                    }
                    using(RegistryKey ndpKey = hive.OpenSubKey(@"SOFTWARE\Microsoft\PowerShell"))
                    {
                        if (ndpKey == null) {
                            Version = null;
                            return true;
                        }
                        GetPSVerByRegKey(ndpKey, ref Version);
                        return true;
                    }
                }

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Uses g_scope only as a sign that WMI is reachable. It connects its own scope to
        /// root\default, locally or on g_Machine, with impersonation and with g_LogonUser's
        /// credentials when set, to reach the StdRegProv registry provider. It reads the same
        /// values as the registry path in the same order, "3" then "1". No installed entry returns
        /// true with Version null. A failed connect returns false.
        /// </summary>
        static Boolean GetPSVerWMI(ref String Version)
        {
            try {
                if (GlobalVariables.g_scope != null) {
                    ConnectionOptions options = new ConnectionOptions();
                    options.Impersonation = ImpersonationLevel.Impersonate;
                    if (!String.IsNullOrEmpty(GlobalVariables.g_LogonUser)) {
                        options.Username = GlobalVariables.g_LogonUser;
                        options.Password = GlobalVariables.g_LogonPassword;
                    }
                    ManagementScope scope;
                    if (GlobalVariables.g_Machine.IsLocalMachine()) {
                        scope = new ManagementScope(@"\root\default", options);
                    } else {
                        scope = new ManagementScope(String.Format(@"\\{0}\root\default", GlobalVariables.g_Machine), options);
                    }
                    try {
                        scope.Connect();
                    } catch (Exception ex) {
                        log.ErrorFormat("Could not connect to machine '{0}' ({1})", GlobalVariables.g_Machine, ex.Message);
                        return false;
                    }
                    ManagementClass ManagementClass = new ManagementClass(scope, new ManagementPath("StdRegProv"), null);
                    Boolean bInstall;
                    {
                        ManagementBaseObject inParams = ManagementClass.GetMethodParameters("GetDWORDValue");
                        // hDefKey selects the hive for StdRegProv. The same value is used for
                        // every StdRegProv call in this class.
                        inParams["hDefKey"] = 0x80000002;
                        inParams["sSubKeyName"] = @"SOFTWARE\Microsoft\PowerShell\3";
                        inParams["sValueName"] = "Install";

                        ManagementBaseObject outParams = ManagementClass.InvokeMethod("GetDWORDValue", inParams, null);
                        bInstall = false;
                        if (outParams.Properties["uValue"].Value != null) {
                            // GetDWORDValue returns uValue as an unsigned 32-bit integer, hence
                            // the uint cast. A missing value leaves uValue null, and that entry is
                            // treated as not installed.
                            bInstall = ((uint)outParams.Properties["uValue"].Value != 0);
                        }
                        if (bInstall) {
                            inParams = ManagementClass.GetMethodParameters("GetStringValue");
                            inParams["hDefKey"] = 0x80000002;
                            inParams["sSubKeyName"] = @"SOFTWARE\Microsoft\PowerShell\3\PowerShellEngine";
                            inParams["sValueName"] = "PowerShellVersion";
                            outParams = ManagementClass.InvokeMethod("GetStringValue", inParams, null);
                            if (outParams.Properties["sValue"].Value != null) {
                                Version = outParams.Properties["sValue"].Value?.ToString();
                                scope = null;
                                return true;
                            }
                        }
                    }
                    {
                        ManagementBaseObject inParams = ManagementClass.GetMethodParameters("GetDWORDValue");
                        inParams["hDefKey"] = 0x80000002;
                        inParams["sSubKeyName"] = @"SOFTWARE\Microsoft\PowerShell\1";
                        inParams["sValueName"] = "Install";

                        ManagementBaseObject outParams = ManagementClass.InvokeMethod("GetDWORDValue", inParams, null);
                        bInstall = false;
                        if (outParams.Properties["uValue"].Value != null) {
                            bInstall = ((uint)outParams.Properties["uValue"].Value != 0);
                        }
                        if (bInstall) {
                            inParams = ManagementClass.GetMethodParameters("GetStringValue");
                            inParams["hDefKey"] = 0x80000002;
                            inParams["sSubKeyName"] = @"SOFTWARE\Microsoft\PowerShell\1\PowerShellEngine";
                            inParams["sValueName"] = "PowerShellVersion";
                            outParams = ManagementClass.InvokeMethod("GetStringValue", inParams, null);
                            if (outParams.Properties["sValue"].Value != null) {
                                Version = outParams.Properties["sValue"].Value?.ToString();
                                scope = null;
                                return true;
                            }
                        }
                    }
                    scope = null;
                    Version = null;
                    return true;
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Asks the runspace for $PSVersionTable.PSVersion as text, which reports the engine
        /// serving that runspace. The first non-empty result wins. No output logs an error and
        /// returns false, so Test moves on to WMI.
        /// </summary>
        static Boolean GetPSVerPS(ref String Version)
        {
            try {
                if (GlobalVariables.g_runspace != null) {
                    foreach (PSObject psobj in GlobalVariables.g_runspace.CreatePipeline("$PSVersionTable.PSVersion.ToString()").Invoke())
                    {
                        try {
                            Version = psobj.ToString();
                            if (!String.IsNullOrEmpty(Version)) {
                                return true;
                            }
                        } catch (Exception) {
                        }
                    }
                    log.Error("Empty result returned ($PSVersionTable.PSVersion)");
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Reads one value from the local-machine hive and compares it with test.Value. RegHive is
        /// used as the subkey path and RegKey as the value name. IsRegSZ chooses text or DWORD
        /// handling for every source. A missing subkey or value is a measured result that passes
        /// only when OKNotExist is set. Text is compared ignoring case or by regex, DWORDs
        /// numerically, and either can be compared as a version instead.
        /// </summary>
        public static bool Test(this RegVal test, bool bConditionTest, out String Description, out bool bFINA)
        {
            Boolean ret;
            Object value = null;
            Boolean bRegSZ = test.IsRegSZ();

            Description   = String.Empty;
            bFINA = true;

            try {
                ret = false;
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    ret = GetRegValWindows(test.RegHive, test.RegKey, bRegSZ, out value);
                } else {
                    if (GlobalVariables.g_runspace != null) {
                        ret = GetRegValPS(test.RegHive, test.RegKey, bRegSZ, out value);
                    }
                    if (!ret && GlobalVariables.g_scope != null) {
                        ret = GetRegValWMI(test.RegHive, test.RegKey, bRegSZ, out value);
                    }
                    if (!ret) {
                        ret = GetRegValWindows(test.RegHive, test.RegKey, bRegSZ, out value);
                    }
                }
                if (!ret) {
                    log.WarnFormat("{0} - Could not test: {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), test.Comment);
                    return false;
                }
                bFINA = false;
                // Each source returns true with a null value when the subkey or value is absent,
                // so this branch runs with bFINA already false.
                if (value == null) {
                    if (!test.OKNotExist) {
                        Description = String.Format(@"Missing HKLM:{0}\{1}", test.RegHive, test.RegKey);
                        log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                        ret = false;   
                    } else {
                        Description = String.Format(@"HKLM:{0}\{1} does not exist", test.RegHive, test.RegKey);
                        if (!bConditionTest) {
                            log.InfoFormat("PASSED - {0}", Description);
                        } else {
                            log.DebugFormat("CONDITION OK - {0}", Description);
                        }
                    }
                } else {
                    if (bRegSZ) {
                        // for REG_SZ (String) value
                        String tstring = (String)value;
                        // In version mode a TestVersionString is built from the test's Value and
                        // LogicOper and applied to the registry text.
                        if (test.bVersonString) {       // version string comparison
                            TestVersionString testver = new TestVersionString() {
                                Version = test.Value,
                                LogicOper = test.LogicOper
                            };
                            ret = testver.Test(tstring, null);
                        } else {        // text string
                            // EQ and EQC both ignore case here, as do NQ and NQC. SC and NSC test
                            // whether Value occurs in the text, ignoring case. RM matches Value as
                            // a case-insensitive regular expression anywhere in the text. Example:
                            // text "Enabled" with SC and Value "able" passes. An invalid pattern
                            // throws, and the outer catch turns that into false.
                            switch (test.LogicOper) {
                                case LogicOper.EQ:
                                case LogicOper.EQC:
                                    ret = (String.Compare(test.Value, tstring, true) == 0);
                                    break;
                                case LogicOper.NQ:
                                case LogicOper.NQC:
                                    ret = (String.Compare(test.Value, tstring, true) != 0);
                                    break;
                                case LogicOper.SC:
                                    ret = (tstring.ToLower().IndexOf(test.Value.ToLower()) >= 0);
                                    break;
                                case LogicOper.NSC:
                                    ret = (tstring.ToLower().IndexOf(test.Value.ToLower()) < 0);
                                    break;
                                case LogicOper.RM:
                                    Regex rx = new Regex(test.Value, RegexOptions.IgnoreCase);
                                    ret = rx.Match(tstring).Success;
                                    break;
                                default:
                                    log.WarnFormat("Format error. Invalid logic operation '{0}' is used for text value", test.LogicOper);
                                    ret = false;
                                    break;
                            }
                        }
                    } else {
                        // force type casting for DWORD value
                        UInt32 dval = Convert.ToUInt32(value);
                        if (test.bVersonString) {        // version string comparison
                            TestVersionString testver = new TestVersionString() {
                                Version = test.Value,
                                LogicOper = test.LogicOper
                            };
                            // In version mode the DWORD is compared as decimal text, e.g. 10
                            // becomes "10".
                            ret = testver.Test(String.Format("{0}", dval), null);
                        } else {
                            UInt32 compval;
                            // The comparison value must parse as an unsigned decimal. For example,
                            // "0x1" or "-1" fails here, and the test fails with a format warning.
                            if (!UInt32.TryParse(test.Value, out compval)) {
                                log.WarnFormat("Format error. Comparison value '{0}' is not in numeric format", test.Value);
                                ret = false;

                            } else {
                                switch (test.LogicOper) {
                                    case LogicOper.EQ:
                                        ret = (dval == compval);
                                        break;
                                    case LogicOper.NQ:
                                        ret = (dval != compval);
                                        break;
                                    case LogicOper.GT:
                                        ret = (dval > compval);
                                        break;
                                    case LogicOper.GE:
                                        ret = (dval >= compval);
                                        break;
                                    case LogicOper.LT:
                                        ret = (dval < compval);
                                        break;
                                    case LogicOper.LE:
                                        ret = (dval <= compval);
                                        break;
                                    default:
                                        log.WarnFormat("Format error. Invalid logic operation '{0}' is used for numeric value", test.LogicOper);
                                        ret = false;
                                        break;
                                }
                            }// parsing comparison
                        }// version string or numeric logic operation
                    }// bRegSZ = false
                    // The Description shows the raw value, so a DWORD appears as its decimal
                    // number.
                    Description = String.Format(@"HKLM:{0}\{1} = {2}", test.RegHive, test.RegKey, value.ToString());
                    if (!ret) {
                        log.ErrorFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                    } else if (!bConditionTest) {
                        log.InfoFormat("PASSED - {0}", Description);
                    } else {
                        log.DebugFormat("CONDITION OK - {0}", Description);
                    }
                }
                return ret;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Opens the subkey on the local hive or, for a remote target, through OpenRemoteBaseKey,
        /// and returns the raw GetValue result. A missing subkey or value is logged as an error but
        /// still returns true with a null value. The test therefore treats it as "does not exist"
        /// rather than unknown. False is returned only when the remote hive is not available or
        /// something throws.
        /// </summary>
        static Boolean GetRegValWindows(String regHive, String regKey, Boolean bRegSZ, out Object value)
        {
            value = null;
            try {
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    using(RegistryKey ndpKey = Registry.LocalMachine.OpenSubKey(regHive))
                    {
                        if (ndpKey == null) {
                            log.ErrorFormat("Could not open registry hive: {0}", regHive);
                            value = null;
                            return true;
                        }
                        value = ndpKey.GetValue(regKey);   
                        if (value == null) {
                            log.ErrorFormat("Could not find registry key: {0} ({1})", regKey, regHive);
                        }
                        return true;    
                    }
                }
                using(var hive = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, GlobalVariables.g_Machine))
                {
                    if (hive == null) {
                        log.ErrorFormat("Could not connect to registry of remote machine: {0}", GlobalVariables.g_Machine);
                        return false;
                    }
                    using(RegistryKey ndpKey = hive.OpenSubKey(regHive))
                    {
                        if (ndpKey == null) {
                            log.ErrorFormat("Could not open registry key: {0}", regHive);
                            value = null;
                            return true;
                        }
                        value = ndpKey.GetValue(regKey);                        
                        if (value == null) {
                            log.ErrorFormat("Could not find registry key: {0} ({1})", regKey, regHive);
                        }
                        return true;
                    }
                }
            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Connects its own root\default scope with impersonation and, when set, g_LogonUser's
        /// credentials. It then calls StdRegProv GetStringValue or GetDWORDValue depending on
        /// bRegSZ. A null sValue or uValue returns true with a null value, which reads as missing.
        /// A failed connect returns false so that Test tries the direct registry next.
        /// </summary>
        static Boolean GetRegValWMI(String regHive, String regKey, Boolean bRegSZ, out Object value)
        {
            value = null;
            try {
                if (GlobalVariables.g_scope != null) {
                    ConnectionOptions options = new ConnectionOptions();
                    options.Impersonation = ImpersonationLevel.Impersonate;
                    if (!String.IsNullOrEmpty(GlobalVariables.g_LogonUser)) {
                        options.Username = GlobalVariables.g_LogonUser;
                        options.Password = GlobalVariables.g_LogonPassword;
                    }

                    ManagementScope scope = null;
                    try {
                        if (GlobalVariables.g_Machine.IsLocalMachine()) {
                            scope = new ManagementScope(@"\root\default", options);
                        } else {
                            scope = new ManagementScope(String.Format(@"\\{0}\root\default", GlobalVariables.g_Machine), options);
                        }
                        try {
                            scope.Connect();
                        } catch (Exception ex) {
                            log.ErrorFormat("Could not connect to machine '{0}' ({1})", GlobalVariables.g_Machine, ex.Message);
                            return false;
                        }
                        ManagementClass ManagementClass = new ManagementClass(scope, new ManagementPath("StdRegProv"), null);
                        if (bRegSZ) {
                            ManagementBaseObject inParams = ManagementClass.GetMethodParameters("GetStringValue");
                            inParams["hDefKey"] = 0x80000002;
                            inParams["sSubKeyName"] = regHive;
                            inParams["sValueName"] = regKey;

                            ManagementBaseObject outParams = ManagementClass.InvokeMethod("GetStringValue", inParams, null);
                            if (outParams.Properties["sValue"].Value != null) {
                                var value1 = outParams.Properties["sValue"].Value?.ToString();
                                value = (Object)value1;
                            } else {
                                value = null;
                                log.ErrorFormat("Could not find registry key: {0} ({1})", regKey, regHive);
                            }
                            return true;

                        } else {
                            ManagementBaseObject inParams = ManagementClass.GetMethodParameters("GetDWORDValue");
                            inParams["hDefKey"] = 0x80000002;
                            inParams["sSubKeyName"] = regHive;
                            inParams["sValueName"] = regKey;

                            ManagementBaseObject outParams = ManagementClass.InvokeMethod("GetDWORDValue", inParams, null);
                            if (outParams.Properties["uValue"].Value != null) {
                                var value1 = (UInt32)outParams.Properties["uValue"].Value;
                                value = (Object)value1;
                            } else {
                                value = null;
                                log.ErrorFormat("Could not find registry key: {0} ({1})", regKey, regHive);
                            }
                            return true;
                        }

                    } finally {
                        scope = null;
                    }
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Reads the value in g_runspace with Get-ItemProperty, passing path and name in
        /// single-quoted strings escaped by doubling quotes. The first output object is used: as
        /// text for REG_SZ, otherwise parsed as UInt32. A non-numeric DWORD result returns false,
        /// so Test falls back to WMI and then the remote registry. No output is treated as a
        /// missing value, returning null with true.
        /// </summary>
        static Boolean GetRegValPS(String regHive, String regKey, Boolean bRegSZ, out Object value)
        {
            value = null;
            try {
                if (GlobalVariables.g_runspace != null) {
                    String psScript = String.Format(@"(Get-ItemProperty -PATH 'HKLM:{0}', -NAME '{1}').'{2}'", EscapePSLiteral(regHive), EscapePSLiteral(regKey), EscapePSLiteral(regKey));
                    foreach (PSObject psobj in GlobalVariables.g_runspace.CreatePipeline(psScript).Invoke())
                    {
                        try {
                            var obj = psobj.ToString();
                            if (bRegSZ) {
                                value = (Object)obj;
                            } else {
                                UInt32 ui;
                                if (!UInt32.TryParse(obj, out ui)) {
                                    log.ErrorFormat(@"Registry Value 'HKLM:{0}\{1}' is not a DWORD type", regHive, regKey);
                                    return false;
                                } else {
                                    value = (Object)ui;
                                }
                            }
                            return true;
                        } catch (Exception) {
                        }
                    }
                    value = null;
                    log.ErrorFormat("Could not find registry key: {0} ({1})", regKey, regHive);
                    return true;
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        // win32_service class
        // https://docs.microsoft.com/en-us/windows/win32/cimwin32prov/win32-service

        public static bool Test(this WindowService test, bool bConditionTest, out String Description, out bool bFINA)
        {
            // Checks that a service with Name test.Name is installed and, when bCheckRunning is
            // set, that its State is "Running" in any case. Locally it uses WMI through g_scope.
            // For a remote target it tries the runspace, then WMI, then a private runspace
            // querying the remote machine. Installed means the name query returned at least one
            // row.
            Boolean ret;
            Boolean bInstalled = false;
            Boolean bRunning = false;

            Description   = String.Empty;
            bFINA = true;

            try {
                ret = false;
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    ret = GetServiceWMI(test.Name, ref bInstalled, ref bRunning);
                } else {
                    if (GlobalVariables.g_runspace != null) {
                        ret = GetServicePS(test.Name, ref bInstalled, ref bRunning);
                    }
                    if (!ret && GlobalVariables.g_scope != null) {
                        ret = GetServiceWMI(test.Name, ref bInstalled, ref bRunning);
                    }
                    if (!ret) {
                        ret = GetServiceWindows(test.Name, ref bInstalled, ref bRunning);
                    }
                }
                if (!ret) {
                    log.WarnFormat("{0} - Could not test: {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), test.Comment);
                    return false;
                }
                bFINA = false;
                if (!bInstalled) {
                    Description = String.Format("Service '{0}' is not installed", test.Name);
                    log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                    ret = false;

                } else if (!test.bCheckRunning) {
                    Description = String.Format("Service '{0}' is installed", test.Name);
                    if (!bConditionTest) {
                        log.DebugFormat("PASSED - {0}", Description);
                    } else {
                        log.DebugFormat("CONDITION OK - {0}", Description);
                    }
                } else {
                    if (!bRunning) {
                        Description = String.Format("Service '{0}' is installed but not running", test.Name);
                        log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                        ret = false;

                    } else {
                        Description = String.Format("Service '{0}' is installed and running", test.Name);
                        if (!bConditionTest) {
                            log.DebugFormat("PASSED - {0}", Description);
                        } else {
                            log.DebugFormat("CONDITION OK - {0}", Description);
                        }
                    }
                }
                return ret;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Queries Win32_Service by Name from a private runspace on this machine, adding
        /// -ComputerName for a remote target. bInstalled is reset and set true on the first row.
        /// The first row whose State reads without throwing decides bRunning. No rows counts as a
        /// measured "not installed" and still returns true.
        /// </summary>
        private static Boolean GetServiceWindows(String name, ref Boolean bInstalled, ref Boolean bRunning)
        {
            try {
                // log to remote machine
                using (Runspace runspace = RunspaceFactory.CreateRunspace()) {
                    runspace.Open();

                    String strCmd;
                    if (GlobalVariables.g_Machine.IsLocalMachine()) {
                        strCmd = String.Format("Get-WmiObject Win32_Service -Filter \"Name='{0}'\" | select-object -property Name, State", EscapePSString(EscapeWql(name)));
                    } else {
                        strCmd = String.Format("Get-WmiObject Win32_Service -ComputerName \"{0}\" -Filter \"Name='{1}'\" | select-object -property Name, State",
                            EscapePSString(GlobalVariables.g_Machine), EscapePSString(EscapeWql(name)));
                    }

                    Collection<PSObject> result = runspace.CreatePipeline(strCmd).Invoke();
                    bInstalled = false;
                    foreach (PSObject psobj in result)
                    {
                        bInstalled = true;
                        try {
                            var str = psobj.Properties["State"].Value?.ToString();
                            bRunning = (String.Compare(str, "Running", true) == 0);
                            return true;
                        } catch (Exception) {
                        }
                    }
                    return true;
                }

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Same decision through g_scope. A row with a null State marks the service installed but
        /// leaves bRunning at its incoming value, false from Test, and the loop moves to the next
        /// row.
        /// </summary>
        private static Boolean GetServiceWMI(String name, ref Boolean bInstalled, ref Boolean bRunning)
        {
            try {
                if (GlobalVariables.g_scope != null) {
                    String strQuery = String.Format("SELECT State FROM Win32_Service WHERE Name='{0}'", EscapeWql(name));
                    ObjectQuery query = new ObjectQuery(strQuery);
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher(GlobalVariables.g_scope, query);
                    ManagementObjectCollection result = searcher.Get();
                    bInstalled = false;
                    foreach (ManagementObject process in result)
                    {
                        bInstalled = true;
                        var obj = process["State"];
                        if (obj != null) {
                            bRunning = (String.Compare(obj.ToString(), "Running", true) == 0);
                            return true;
                        }
                    }
                    return true;
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Same query in g_runspace without -ComputerName, with the same installed and running
        /// rules as GetServiceWindows.
        /// </summary>
        private static Boolean GetServicePS(String name, ref Boolean bInstalled, ref Boolean bRunning)
        {
            try {
                if (GlobalVariables.g_runspace != null) {
                    String psScript = String.Format("Get-WmiObject Win32_Service -Filter \"Name='{0}'\" | select-object -property Name, State", EscapePSString(EscapeWql(name)));
                    Collection<PSObject> result = GlobalVariables.g_runspace.CreatePipeline(psScript).Invoke();
                    bInstalled = false;
                    foreach (PSObject psobj in result)
                    {
                        bInstalled = true;
                        try {
                            var str = psobj.Properties["State"].Value?.ToString();
                            bRunning = (String.Compare(str, "Running", true) == 0);
                            return true;
                        } catch (Exception) {
                        }
                    }
                    return true;
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Samples one performance counter on the target and compares it with test.Value. Instance
        /// defaults to an empty string for counters without instances. For a remote target only the
        /// runspace is tried before the direct PerformanceCounter path; there is no WMI step. EQ
        /// and NQ use a tolerance of 0.0000001, so 1.00000005 counts as equal to 1.
        /// </summary>
        public static bool Test(this WinPerf test, bool bConditionTest, out String Description, out bool bFINA)
        {
            Boolean ret;
            String Instance = String.Empty;
            Double value = 0;

            Description   = String.Empty;
            bFINA = true;

            try {
                if (!String.IsNullOrEmpty(test.Instance)) {
                    Instance = test.Instance;
                }
                ret = false;
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    ret = GetWinPerfWindows(test.Object, test.Counter, Instance, ref value);
                } else {
                    if (GlobalVariables.g_runspace != null) {
                        ret = GetWinPerfPS(test.Object, test.Counter, Instance, ref value);
                    }
                    if (!ret) {
                        ret = GetWinPerfWindows(test.Object, test.Counter, Instance, ref value);
                    }
                }
                if (!ret) {
                    log.WarnFormat("{0} - Could not test: {1}", (bConditionTest ? "ASSUMED CONDITION TRUE" : "UNKNOWN"), test.Comment);
                    return false;
                }
                bFINA = false;
                switch (test.LogicOper) {
                    case LogicOper.EQ:
                        ret = (Math.Abs(value - test.Value) <= 0.0000001);
                        break;
                    case LogicOper.NQ:
                        ret = (Math.Abs(value - test.Value) > 0.0000001);
                        break;
                    case LogicOper.GT:
                        ret = (value > test.Value);
                        break;
                    case LogicOper.GE:
                        ret = (value >= test.Value);
                        break;
                    case LogicOper.LT:
                        ret = (value < test.Value);
                        break;
                    case LogicOper.LE:
                        ret = (value <= test.Value);
                        break;
                    default:
                        ret = false;
                        break;
                }
                String counter;
                if (String.IsNullOrEmpty(test.Instance)) {
                    // Counter path for messages, e.g. Object Processor, Counter "% Processor Time"
                    // and Instance _Total give \Processor(_Total)\% Processor Time.
                    counter = String.Format(@"\{0}\{1}", test.Object, test.Counter);
                } else {
                    counter = String.Format(@"\{0}({2})\{1}", test.Object, test.Counter, test.Instance);
                }
                Description = String.Format("{0} = {1:F2}", counter, value);
                if (!ret) {
                    log.DebugFormat("{0} - {1}", (bConditionTest ? "CONDITION FAILED" : "FAILED"), Description);
                } else if (!bConditionTest) {
                    log.DebugFormat("PASSED - {0}", Description);
                } else {
                    log.DebugFormat("CONDITION OK - {0}", Description);
                }
                return ret;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Opens the counter on this machine, or on g_Machine by name, and takes two samples one
        /// second apart. The first NextValue of a rate counter has no earlier sample to compare
        /// with and commonly returns 0. The pause gives the second call an interval, so each call
        /// takes at least a second. Any failure to open or read the counter returns false.
        /// </summary>
        static Boolean GetWinPerfWindows(String Object, String Counter, String Instance, ref Double value)
        {
            try {
                if (GlobalVariables.g_Machine.IsLocalMachine()) {
                    using(PerformanceCounter perfMonitor = new PerformanceCounter(Object, Counter, Instance))
                    {
                        perfMonitor.NextValue();
                        System.Threading.Thread.Sleep(1000);
                        value = perfMonitor.NextValue();
                    }
                } else {
                    using(PerformanceCounter perfMonitor = new PerformanceCounter(Object, Counter, Instance, GlobalVariables.g_Machine))
                    {
                        perfMonitor.NextValue();
                        System.Threading.Thread.Sleep(1000);
                        value = perfMonitor.NextValue();
                    }
                }
                return true;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Has no WMI query of its own. It warns for remote targets and returns whatever
        /// GetWinPerfWindows returns.
        /// </summary>
        static Boolean GetWinPerfWMI(String Object, String Counter, String Instance, ref Double value)
        {
            try {
                if (!GlobalVariables.g_Machine.IsLocalMachine()) {
                    log.Warn("Use Direct Windows Conenction to get performance metrics from remote machine");
                }
                return GetWinPerfWindows(Object, Counter, Instance, ref value);

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }

        /// <summary>
        /// Builds the counter path in the same format as the Description in Test, escapes it for a
        /// double-quoted PowerShell string, and reads the cookedvalue of the samples from
        /// Get-Counter. Example: Object Memory and Counter "Available MBytes" with no instance give
        /// \Memory\Available MBytes. The first output that parses as a Double is used. No parsable
        /// output returns false.
        /// </summary>
        static Boolean GetWinPerfPS(String Object, String Counter, String Instance, ref Double value)
        {
            try {
                if (GlobalVariables.g_runspace != null) {
                    String counter;
                    if (String.IsNullOrEmpty(Instance)) {
                        counter = String.Format(@"\{0}\{1}", Object, Counter);
                    } else {
                        counter = String.Format(@"\{0}({2})\{1}", Object, Counter, Instance);
                    }
                    String psScript = String.Format("$($(Get-Counter -Counter \"{0}\").countersamples).cookedvalue", EscapePSString(counter));
                    foreach (PSObject psobj in GlobalVariables.g_runspace.CreatePipeline(psScript).Invoke())
                    {
                        try {
                            if (Double.TryParse(psobj.ToString(), out value)) {
                                return true;
                            }
                        } catch (Exception) {
                        }
                    }
                }
                return false;

            } catch (Exception ex) {
                 log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
                 log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
                 return false;
            }
        }
    }
}
