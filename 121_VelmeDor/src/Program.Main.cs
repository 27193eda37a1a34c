/*
 * Reads the command-line switches into settings on GlobalVariables, then runs one of three
 * MyService entry points and returns its int result as the exit code. A non-empty /COMPUTER: value
 * selects RunRemote; failing that, /ACL or RUN selects RunACL; otherwise Configure runs and 0 is
 * returned. Arguments are read left to right in one pass, so a repeated switch keeps its last
 * value. An exception is logged as fatal and gives -1, and on the way out a file named by /APPLY:
 * is deleted if it exists.
 */
using log4net;
using DrareVel;
using log4net.Appender;
using log4net.Config;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Net.NetworkInformation;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Security.Policy;

namespace VelmeDor
{
    class Program
    {
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each usage line starts with the file name of the entry assembly, so the text follows a
        /// renamed executable.
        /// </summary>
        static void ShowUsage()
        {
            string programName = Path.GetFileName(Assembly.GetEntryAssembly().Location);

            Console.WriteLine("Usage: " + programName + " [/help | /?]");
            Console.WriteLine("Usage: " + programName + " /COMPUTER:computer [/SERVICE_ID:id] [/NO_DOWNLOAD] [/NO_REBOOT] [/USER:user] [/PASSWORD:password] [/APPLY:HOTFIXES] [/PATH:path]");
            Console.WriteLine("Usage: " + programName + " [/demo]");
        }

        static int Main(string[] args)
        {
            try
            {
                // parse the command line to determine what role we are supposed to be playing
                foreach (string s in args)
                {
                    // Switch names are matched case-insensitively by upper-casing the argument,
                    // except "/?", which is compared as given. An argument matching no branch is
                    // ignored. Help returns 0 at once, so switches after it are never read.
                    if (s.ToUpper() == "/HELP" || s == "/?")
                    {
                        ShowUsage();
                        return 0;
                    }
                    else if(s.ToUpper() == "/ACL")
                    {
                        GlobalVariables.g_bRunACL = true;
                    }
                    else if (s.ToUpper() == "RUN")
                    {
                        // A bare RUN, without a slash, sets the same flag as /ACL.
                        GlobalVariables.g_bRunACL = true;
                    }
                    else if (s.ToUpper().StartsWith("/ENGINE_ALIAS:"))
                    {
                        // Only the prefix test uses the upper-cased argument. The value is cut
                        // from the original string at the prefix length and then upper-cased, so
                        // "/computer:host1" stores "HOST1".
                        GlobalVariables.g_EngineAlias = s.Substring("/ENGINE_ALIAS:".Length).ToUpper();
                    }
                    else if (s.ToUpper().StartsWith("/COMPUTER:"))
                    {
                        GlobalVariables.g_RemoteMachine = s.Substring("/COMPUTER:".Length).ToUpper();
                    }
                    else if (s.ToUpper().StartsWith("/USER:"))
                    {
                        GlobalVariables.g_RemoteUser = s.Substring("/USER:".Length).ToUpper();
                    }
                    else if (s.ToUpper().StartsWith("/PASSWORD:"))
                    {
                        // The password is the only value kept in its original case.
                        GlobalVariables.g_RemotePassword = s.Substring("/PASSWORD:".Length);
                    }
                    else if (s.ToUpper().StartsWith("/APPLY:"))
                    {
                        GlobalVariables.g_ApplyHotfixesPath = s.Substring("/APPLY:".Length).ToUpper();
                    }
                    else if (s.ToUpper().StartsWith("/PATH:"))
                    {
                        GlobalVariables.g_RemotePath = s.Substring("/PATH:".Length).ToUpper();
                    }
                    else if (s.ToUpper().StartsWith("/SERVICE_ID:"))
                    {
                        GlobalVariables.g_ServiceID = s.Substring("/SERVICE_ID:".Length).ToUpper();
                    }
                    else if (s.ToUpper() == "/DOWNLOAD")
                    {
                        // Each on/off pair writes the same flag, so the later switch wins:
                        // "/NO_DOWNLOAD /DOWNLOAD" leaves g_bNoDownload false.
                        GlobalVariables.g_bNoDownload = false;
                    }
                    else if (s.ToUpper() == "/NO_DOWNLOAD")
                    {
                        GlobalVariables.g_bNoDownload = true;
                    }
                    else if (s.ToUpper() == "/REBOOT")
                    {
                        GlobalVariables.g_bNoReboot = false;
                    }
                    else if (s.ToUpper() == "/NO_REBOOT")
                    {
                        GlobalVariables.g_bNoReboot = true;
                    }
                    else if (s.ToUpper() == "/INCLUDE_SUPERCEDED")
                    {
                        GlobalVariables.g_bIncludeSuperceded = true;
                    }
                }

                // Determine what we are pretending to be...
                if (GlobalVariables.g_RemoteMachine != null && GlobalVariables.g_RemoteMachine != "")
                    return MyService.RunRemote();

                // Reached only when no remote machine was given, so /COMPUTER: takes precedence
                // over /ACL.
                if (GlobalVariables.g_bRunACL)
                    return MyService.RunACL();

                // otherwise, we are pretending to be the service by default
                MyService.Configure();
                return 0;
            }
            catch(Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionSimpleToString());
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }
            finally
            {
                // Runs on every exit from the try, including the help return. It only sees an
                // /APPLY: value that was parsed before that exit, and an exception thrown here is
                // not handled by the catch above.
                if (!string.IsNullOrEmpty(GlobalVariables.g_ApplyHotfixesPath))
                {
                    if (System.IO.File.Exists(GlobalVariables.g_ApplyHotfixesPath))
                    {
                        System.IO.File.Delete(GlobalVariables.g_ApplyHotfixesPath);
                    }
                }
            }
            // Reached only after the catch has logged an exception.
            return -1;
        }
    }
}
