/*
 * Runs a console prerequisite check driven by an XML file. Main hooks assembly resolution and then
 * calls MainHelper. MainHelper prints the product name and version, parses the switches into
 * GlobalVariables and Test, configures log4net through Log4NetWrapper, and then either shows usage
 * or runs Test.TestPrerequisites. GlobalVariables is the shared state: ParseArguments writes it,
 * and both the dispatch switch and the logger wrapper read it, so parsing must happen before the
 * logger is configured.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DrareVel;
using TorraBex;
using PelvatraPrerequisiteXml;
using PelvatraRTCore;
using log4net;

namespace ARGENT_PREREQUISITES_TEST
{
    class Program
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static void ShowUsage()
        {
            String exeName = Path.GetFileName(Assembly.GetEntryAssembly().Location);

            Console.WriteLine("Usage: {0} [/help | /?]", exeName);
            Console.WriteLine("Usage: {0} /xml:xml_path [/machine:xxxx] [/user:xxxx] [/password:xxxx] [/https]", exeName);
        }

        /// <summary>
        /// Returns false on an unknown switch or any exception, which makes the caller print usage
        /// and exit with 1. Switch names match case-insensitively, but values keep their original
        /// case because Substring is taken from the unmodified argument. When a switch repeats, the
        /// last one wins. "/help" or "/?" stops the loop, so any arguments after it are never
        /// checked.
        /// </summary>
        static bool ParseArguments(String[] args)
        {
            try
            {
                // With no arguments at all, parsing succeeds and the program falls through to the
                // help output, with exit code 0.
                if (args.Length == 0)
                {
                    // Default to help output
                    GlobalVariables.g_TestOper = TestOper.PREREQ_TEST_HELP;
                    return true;
                }

                for (int nIndex = 0; nIndex < args.Length; ++nIndex)
                {
                    if (String.Compare(args[nIndex], "/help", true) == 0 || String.Compare(args[nIndex], "/?", true) == 0)
                    {
                        GlobalVariables.g_TestOper = TestOper.PREREQ_TEST_HELP;
                        break;
                    }
                    else if (args[nIndex].ToLower().StartsWith("/machine:"))
                    {
                        Test.Machine = args[nIndex].Substring("/machine:".Length);
                    }
                    else if (args[nIndex].ToLower().StartsWith("/user:"))
                    {
                        Test.LogonUser = args[nIndex].Substring("/user:".Length);
                    }
                    else if (args[nIndex].ToLower().StartsWith("/password:"))
                    {
                        Test.LogonPassword = args[nIndex].Substring("/password:".Length);
                    }
                    else if (args[nIndex].ToLower().StartsWith("/xml:"))
                    {
                        // Only this switch selects the XML test. Without it, g_TestOper keeps its
                        // HELP default. "/xml:" with nothing after it stores an empty path.
                        GlobalVariables.g_TestOper = TestOper.PREREQ_TEST_XML;
                        GlobalVariables.g_XmlPath = args[nIndex].Substring("/xml:".Length);
                    }
                    else if (String.Compare(args[nIndex], "/https", true) == 0)
                    {
                        Test.bHttps = true;
                    }
                    else if (args[nIndex].ToLower().StartsWith("/log:"))
                    {
                        GlobalVariables.g_LogPath = args[nIndex].Substring("/log:".Length);
                    }
                    else if (args[nIndex].ToLower().StartsWith("/product:"))
                    {
                        GlobalVariables.g_CustomProductName = args[nIndex].Substring("/product:".Length);
                    }
                    else if (args[nIndex].ToLower() == "/unicode")
                    {
                        GlobalVariables.g_bUseUnicode = true;
                    }
                    else
                    {
                        Console.WriteLine("Unknown argument: {0}", args[nIndex]);
                        return false;
                    }
                } // End of for

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Exceptions are turned into false. MainHelper ignores this result, so the run continues
        /// even when logging could not be set up.
        /// </summary>
        static bool ConfigureLogger()
        {
            try
            {
                var argentLog4NetWrapper = new Log4NetWrapper();

                return argentLog4NetWrapper.ConfigureLog4Net(
                        false,          // inConfigureRootLogger,
                        null,           // inRootLogLevel
                        false,          // inResetFileLogLevel
                        true,           // inConsoleAppender
                        GlobalVariables.g_bUseUnicode);        // inUseUnicode
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The hook is installed here, and the real work sits in a separate method. This way, types
        /// from other assemblies that MainHelper references are resolved only when MainHelper is
        /// compiled and called, after the hook is in place.
        /// </summary>
        static int Main(string[] args)
        {
            MyResolveAssembly.HookAssemblyResolveEvent(AppDomain.CurrentDomain);
            return MainHelper(args);
        }

        /// <summary>
        /// Exit codes are 0 for help or passed prerequisites, 1 for bad arguments or failed
        /// prerequisites, and 9999 for an unhandled exception.
        /// </summary>
        static int MainHelper(string[] args)
        {
            try
            {
                Console.WriteLine("{0} {1}",
                        ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product,
                        Assembly.GetEntryAssembly().GetName().Version.ToString());
                Console.WriteLine();

                if ( ! ParseArguments(args) )
                {
                    ShowUsage();
                    return 1;
                }

                // Must follow ParseArguments, because the wrapper reads g_bUseUnicode, g_LogPath
                // and g_CustomProductName.
                ConfigureLogger();

                switch ( GlobalVariables.g_TestOper )
                {
                    case TestOper.PREREQ_TEST_HELP:
                    // Any value other than PREREQ_TEST_XML is treated as a request for help.
                    default:
                        ShowUsage();
                        return 0;


                    case TestOper.PREREQ_TEST_XML:
                        // The per-prerequisite results are not used here; only the overall boolean
                        // decides the exit code.
                        Dictionary<Prerequiste, OneTestStatus> unused;
                        return Test.TestPrerequisites(GlobalVariables.g_XmlPath, out unused, true) ? 0 : 1;
                } // End of switch
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);

                return 9999;
            }
        }
    }


 
    #region helper classes

    /// <summary>
    /// Process-wide settings with defaults that apply when a switch is absent: help mode, no
    /// Unicode, and no custom product name or log path.
    /// </summary>
    static class GlobalVariables
    {
        public static string g_XmlPath;
        public static string g_LogPath;

        /// <summary>
        /// returns the product attribute of the executing assembly
        /// </summary>
        public static String ProductName
        {
            get { return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product; }
        }

        public static String ProductVersion
        {
            get { return Assembly.GetEntryAssembly().GetName().Version.ToString(); }
        }

        public static String ProductDisplayVersion
        {
            get { return "2.2A-2607-A"; }
        }

        public static TestOper g_TestOper = TestOper.PREREQ_TEST_HELP;

        public static bool g_bUseUnicode = false;

        public static String g_CustomProductName = String.Empty;
    }

    enum TestOper
    { 
        PREREQ_TEST_HELP = 0,
        PREREQ_TEST_XML = 1
    }

    /// <summary>
    /// Supplies product name, version and log file location to the log4net setup in the base class,
    /// taken from command-line overrides where they are given.
    /// </summary>
    class Log4NetWrapper : DrareVel.Log4NetWrapperBase
    {
        public override String GetProductName()
        {
            // If "/product:" is absent or empty, the name falls back to the assembly's product
            // attribute.
            if (String.IsNullOrEmpty(GlobalVariables.g_CustomProductName))
            {
                return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product;
            }

            return GlobalVariables.g_CustomProductName;
        }

        public override String GetProductVersion()
        {
            return String.Format("{0} (Build Version: {1})", GlobalVariables.ProductDisplayVersion, GlobalVariables.ProductVersion);
        }

        protected override String GetLogFilePath()
        {
            if(String.IsNullOrEmpty(GlobalVariables.g_LogPath) == true)
            {
                // With no "/log:" value, an executable named Tool.exe logs to the relative path
                // LOGS\Tool_Log.txt, which resolves against the current working directory.
                return @"LOGS\" + Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location) + "_Log.txt";
            }
            return GlobalVariables.g_LogPath;
        }
    }
    #endregion  // helper classes
} // namespace 
