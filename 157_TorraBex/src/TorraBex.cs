using System;
using System.Collections.Generic;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;

using DrareVel;
using TalbeVo;
using PelvatraPrerequisiteXml;

using log4net;

namespace TorraBex
{
    // the result of each "Prerequiste"
    public class OneTestStatus
    {
        public TestStatus status;

        //  description of the failure reason if any
        public string Description;
    }

    // all global variables are here for easy management, there are properties to access or set them
    public static class GlobalVariables
    {
        // the XML object for ready
        // Methods in this module will be setting its value
        // and makine it ready for consumption
        public static Prerequisites g_Prerequisites = null;

        // The name of the product for which the prerequisites are being checked. Not required, used for logging purposes only
        public static string g_ProductName = string.Empty;

        // the name of the machine which we should be testing
        // Default to the local machine
        public static string g_Machine = Environment.MachineName;

        // An alternative logon credential, which will be used if the following variables are not null or empty
        // This needs to be a LOCAL account. If the machine we are testing is part of a domain, this needs to be a DOMAIN\username
        public static string g_LogonUser = string.Empty;
        public static string g_LogonPassword = string.Empty;

        // Indicates if HTTPS is used for "Powershell Remoting"
        public static bool g_bHttps = false;

        // Use by "WMI" for accessing the remote/local system.
        // We will use this scope power all our WMI queries
        public static ManagementScope g_scope = null;

        // Use by "Powershell Remoting" for accessing the remote/local system.
        // We will use this scope power all our Powershell Scripts
        public static Runspace g_runspace = null;
    }

    // Main class of this Library
    // You can pass your XML file to this object
    // Test it and get the results
    public static class Test
    {
        // my logger
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        // the name of the machine which we should be testing
        // Default to the local machine
        public static string Machine
        {
            get
            {
                return GlobalVariables.g_Machine;
            }
            set
            {
                GlobalVariables.g_Machine = value;
            }
        }

        // An alternative logon credential, which will be used if the following variables are not null or empty
        // This needs to be a LOCAL account. If the machine we are testing is part of a domain, this needs to be a DOMAIN\username
        public static string LogonUser
        {
            get
            {
                return GlobalVariables.g_LogonUser;
            }
            set
            {
                GlobalVariables.g_LogonUser = value;
            }
        }
        public static string LogonPassword
        {
            get
            {
                return GlobalVariables.g_LogonPassword;
            }
            set
            {
                GlobalVariables.g_LogonPassword = value;
            }
        }

        // Indicates if HTTPS is used for "Powershell Remoting"
        public static bool bHttps
        {
            get
            {
                return GlobalVariables.g_bHttps;
            }
            set
            {
                GlobalVariables.g_bHttps = value;
            }
        }

        // read the XML prerequisites definition, into an XML object, which will be saved into g_Prerequisites
        public static bool ReadDefinitionXml(string xml, bool bFile = true)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Prerequisites));
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                if (bFile)
                {
                    using (FileStream reader = new FileStream(xml, FileMode.Open, FileAccess.Read))
                    {
                        GlobalVariables.g_Prerequisites = (Prerequisites)serializer.Deserialize(XmlReader.Create(reader, settings));
                    }
                }
                else
                {
                    // Memory Stream
                    Stream streamreader = xml.GenerateStreamFromString();
                    GlobalVariables.g_Prerequisites = (Prerequisites)serializer.Deserialize(XmlReader.Create(streamreader, settings));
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

        // Open a WMI session to the target machine and save the scope information in g_scope
        // We will use the global GlobalVariables.g_LogonUser and GlobalVariables.g_LogonPassword as the logon credential,
        // Unless they are null or empty or the target is the local machine, in which case, we will be using the default (Windows secured based) connection
        public static bool ConnectTargetWMI()
        {
            try
            {
                // Connect to the requested machine using WMI
                // Credential info
                ConnectionOptions ConnectToMachineWMI = new ConnectionOptions();
                // Impersonation level given to process the request
                ConnectToMachineWMI.Impersonation = ImpersonationLevel.Impersonate;

                // Logon using alternative credentials
                if (!string.IsNullOrEmpty(GlobalVariables.g_LogonUser) && !Utilities.IsLocalMachine(GlobalVariables.g_Machine))
                {
                    ConnectToMachineWMI.Username = GlobalVariables.g_LogonUser;
                    ConnectToMachineWMI.Password = GlobalVariables.g_LogonPassword;
                }

                // Check if target machine is local
                if (Utilities.IsLocalMachine(GlobalVariables.g_Machine))
                {
                    GlobalVariables.g_scope = new ManagementScope(@"\root\cimv2", ConnectToMachineWMI);
                }
                else
                {
                    // Create a scope to hold conection information
                    GlobalVariables.g_scope = new ManagementScope(String.Format(@"\\{0}\root\cimv2", GlobalVariables.g_Machine), ConnectToMachineWMI);
                }

                // Establish the connection
                try
                {
                    // Get the management scope for the target system
                    GlobalVariables.g_scope.Connect();
                    return true;
                }
                catch (Exception e)
                {
                    GlobalVariables.g_scope = null;
                    log.ErrorFormat("Could not connect to machine '{0}' ({1})", GlobalVariables.g_Machine, e.Message);
                    return false;
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
                return false;
            }
        }
        // Open a "Powershel Remoting" session to the target machine and save the runspace in g_runspace
        // We will use the global GlobalVariables.g_LogonUser and GlobalVariables.g_LogonPassword as the logon credential,
        // Unless they are null or empty in which case, we will be using the default (Windows secured based) connection
        public static bool ConnectTargetPS()
        {
            try
            {
                GlobalVariables.g_runspace = PSExtensions.GetPSRemotingRunspace(GlobalVariables.g_Machine,
                                                    GlobalVariables.g_LogonUser,
                                                    GlobalVariables.g_LogonPassword,
                                                    null,
                                                    GlobalVariables.g_bHttps
                                                    );
                try
                {
                    GlobalVariables.g_runspace.Open();
                    return true;
                }
                catch (Exception e)
                {
                    GlobalVariables.g_runspace.Dispose();
                    GlobalVariables.g_runspace = null;
                    log.ErrorFormat("Could not connect to machine '{0}' ({1})", GlobalVariables.g_Machine, e.Message);
                    return false;
                }
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
                GlobalVariables.g_runspace = null;
                return false;
            }
        }
        // run the test for a particular "condition" or "test".
        // run it as a condition, when bConditionTest is true
        // run it as real test, when bConditionTest is false
        public static bool TestCondition(this TestBase test, bool bConditionTest, out string Description, out bool bFINA)
        {
            Description = string.Empty;
            bFINA = true;

            try
            {
                if (!string.IsNullOrEmpty(test.Comment)) log.DebugFormat("Testing: {0}...", test.Comment);
                if (test is OSVer) return ((OSVer)test).Test(bConditionTest, out Description, out bFINA);
                if (test is DotNetVer) return ((DotNetVer)test).Test(bConditionTest, out Description, out bFINA);
                if (test is KBInstall) return ((KBInstall)test).Test(bConditionTest, out Description, out bFINA);
                if (test is PhysicalMemory) return ((PhysicalMemory)test).Test(bConditionTest, out Description, out bFINA);
                if (test is CpuCore) return ((CpuCore)test).Test(bConditionTest, out Description, out bFINA);
                if (test is PSVer) return ((PSVer)test).Test(bConditionTest, out Description, out bFINA);
                if (test is PSModule) return ((PSModule)test).Test(bConditionTest, out Description, out bFINA);
                if (test is FreeSpace) return ((FreeSpace)test).Test(bConditionTest, out Description, out bFINA);

                if (test is WindowService) return ((WindowService)test).Test(bConditionTest, out Description, out bFINA);
                if (test is WindowProcess) return ((WindowProcess)test).Test(bConditionTest, out Description, out bFINA);
                if (test is RegVal) return ((RegVal)test).Test(bConditionTest, out Description, out bFINA);
                if (test is CLI) return ((CLI)test).Test(bConditionTest, out Description, out bFINA);
                if (test is WinPerf) return ((WinPerf)test).Test(bConditionTest, out Description, out bFINA);
                return false;
            }
            catch (Exception e)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, e.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", e.StackTrace);
                return false;
            }
        }

        // run get the list of all powershell module tests that has been defined in our prerequisite tests
        public static void GetTestPSModules(string xml, out List<PSModule> modules, bool bFile = true)
        {
            if (!ReadDefinitionXml(xml, bFile))
            {
                throw new MyUserException("Invalid XML: {0}", xml);
            }

            // containers to store the current status of each test
            modules = new List<PSModule>();

            foreach (Prerequiste oneprerequiste in GlobalVariables.g_Prerequisites.Collection)
            {
                // run all the individual tests
                foreach (TestBase onetest in oneprerequiste.Tests)
                {
                    if (onetest is PSModule) modules.Add(onetest as PSModule);
                }
            }
        }

        // Main/Meat of the code,
        // read the definition XML file and determine the status of all the pre-requisites
        public static bool TestPrerequisites(string xml, out Dictionary<Prerequiste, OneTestStatus> results, bool bFile = true)
        {
            bool bRes;
            int nNotPass = 0;
            bool bWindowsConnectAsWorked = false;

            // containers to store the current status of each test
            results = new Dictionary<Prerequiste, OneTestStatus>();

            try
            {
                if (!ReadDefinitionXml(xml, bFile))
                {
                    throw new MyUserException("Invalid XML: {0}", xml);
                }

                // check if PS Remoting is available
                if (Utilities.IsLocalMachine(GlobalVariables.g_Machine))
                {
                    // connection not required for local machine
                    log.Debug(Utilities.PairValues("PS Remoting", "Not Used", 40));
                }
                else
                {
                    bRes = ConnectTargetPS();
                    log.Debug(Utilities.PairValues("PS Remoting", bRes ? "Available" : "Not Available", 40));
                }

                // check if WMI is available
                // If not available, no use checking anymore
                bRes = ConnectTargetWMI();
                log.Debug(Utilities.PairValues("WMI", bRes ? "Available" : "Not Available", 40));

                // if an alternative login is specified, use it
                if (!string.IsNullOrEmpty(GlobalVariables.g_LogonUser) && !string.IsNullOrEmpty(GlobalVariables.g_LogonPassword))
                {
                    // using an alternative credential
                    bWindowsConnectAsWorked = WindowsConnectAs.ConnectAs(
                                GlobalVariables.g_Machine,
                                GlobalVariables.g_LogonUser,
                                GlobalVariables.g_LogonPassword,
                                WindowsConnectAs.CRED_TYPE.DOMAIN_PASSWORD
                                );
                    log.Debug(Utilities.PairValues("Windows Network", "Alternative Credential", 40));
                }
                else
                {
                    // using default credential
                    log.Debug(Utilities.PairValues("Windows Network", "Default", 40));
                }
                log.Debug("");
                log.Debug("");
                log.Debug("");
                log.Debug("");
                log.Debug(Utilities.PairValues("Target Machine", GlobalVariables.g_Machine, 40));
                log.Debug("");
                log.Debug("");
                log.Debug("");
                log.Debug("");

                bool bTestAll;
                string description;
                bool bFINA;

                string description2;

                foreach (Prerequiste oneprerequiste in GlobalVariables.g_Prerequisites.Collection)
                {
                    bTestAll = true;

                    // assume all conditions are met
                    foreach (TestBase onetest in oneprerequiste.Conditions)
                    {
                        bRes = (onetest as TestBase).TestCondition(true, out description, out bFINA);
                        if (!bRes)
                        {
                            if (!bFINA) bTestAll = false;
                            log.Debug("");
                            break;
                        }
                    }

                    if (!bTestAll)
                    {
                        log.DebugFormat("SKIPPED TEST '{0}'. Reason: Conditions are not ALL met", oneprerequiste.Name);
                        results[oneprerequiste] = new OneTestStatus { status = TestStatus.SKIPPED };
                    }
                    else
                    {

                        bool bAllTestPass = true;
                        bool bAllTestFailed = false;

                        bool bSomePassedTest = false;
                        bool bSomePassedCondition = false;
                        string sLastDesc = string.Empty;

                        // run all the individual tests
                        foreach (TestBase onetest in oneprerequiste.Tests)
                        {
                            bRes = (onetest as TestBase).TestCondition(false, out description2, out bFINA);
                            if (!bRes)
                            {
                                bAllTestPass = false;

                                if (bFINA)
                                {
                                    bAllTestFailed = true;
                                    if (!string.IsNullOrEmpty(description2)) sLastDesc = description2;
                                }
                                else
                                {
                                    bSomePassedCondition = true;
                                    sLastDesc = description2;
                                }
                            }
                            else
                            {
                                bSomePassedTest = true;
                                bSomePassedCondition = true;
                            }
                            log.Debug("");
                        }

                        bRes = true;
                        // test passed regardless of individual test result
                        if (oneprerequiste.bAnyTest)
                        {
                            if (!bSomePassedTest)
                            {
                                nNotPass = 1;

                                if (bSomePassedCondition) bAllTestFailed = false;

                                bRes = false;
                            }
                        }
                        else
                        {
                            // test return PASSED only if ALL tests passed
                            if (!bAllTestPass)
                            {
                                nNotPass = 1;

                                if (bSomePassedCondition) bAllTestFailed = false;

                                bRes = false;
                            }
                        }

                        if (bAllTestFailed)
                        {
                            results[oneprerequiste] = new OneTestStatus { status = TestStatus.UNKNOWN, Description = sLastDesc };
                        }
                        else if (!bRes)
                        {
                            results[oneprerequiste] = new OneTestStatus { status = TestStatus.FAILURE, Description = sLastDesc };
                        }
                        else if (!bSomePassedCondition)
                        {
                            // special case which is important
                            results[oneprerequiste] = new OneTestStatus { status = TestStatus.EMPTY, Description = null };
                        }
                        else
                        {
                            results[oneprerequiste] = new OneTestStatus { status = TestStatus.PASS, Description = null };
                        }
                    }
                }

                // close the Runspace we have open
                if (GlobalVariables.g_runspace != null)
                {
                    GlobalVariables.g_runspace.Close();
                    GlobalVariables.g_runspace.Dispose();
                    GlobalVariables.g_runspace = null;
                }

                // clnup the WMI connection
                if (GlobalVariables.g_scope != null) GlobalVariables.g_scope = null;

                // Generate a nicely formatted output

                log.Info("************************************************************************************");

                if (!string.IsNullOrEmpty(GlobalVariables.g_ProductName))
                {
                    log.Info("*");
                    log.InfoFormat("*** PRODUCT - {0}", GlobalVariables.g_ProductName);
                }

                log.Info("*");
                log.InfoFormat("*** TARGET MACHINE - {0} (Tested On: {1})", GlobalVariables.g_Machine, Environment.MachineName);

                log.Info("*");


                // count of all the FAILED, PASSED and "SKIPPED PASSED" tests
                bool bSomePassed = false;
                bool bSomeFailed = false;
                bool bSomeEmpty = false;
                foreach (Prerequiste oneprerequiste in GlobalVariables.g_Prerequisites.Collection)
                {
                    switch (results[oneprerequiste].status)
                    {
                        case TestStatus.FAILURE:
                            bSomeFailed = true;

                            break;
                        case TestStatus.PASS:
                        case TestStatus.SKIPPED:
                            bSomePassed = true;

                            break;
                        default:
                            bSomeEmpty = true;
                            break;
                    }
                }

                TestStatus res;
                if (bSomeFailed)
                {
                    log.Error("     *** FAILED ***");
                    log.Error("");
                    foreach (Prerequiste oneprerequiste in GlobalVariables.g_Prerequisites.Collection)
                    {
                        OneTestStatus test = results[oneprerequiste];
                        res = test.status;
                        if (res == TestStatus.FAILURE)
                        {
                            log.ErrorFormat("     {0} - {1}", oneprerequiste.Name, test.Description);
                        }
                    }
                    log.Error("");
                }
                if (bSomePassed)
                {
                    log.Info("PASSED");
                    log.Info("");
                    foreach (Prerequiste oneprerequiste in GlobalVariables.g_Prerequisites.Collection)
                    {
                        res = results[oneprerequiste].status;
                        if (res == TestStatus.PASS)
                        {
                            log.InfoFormat("- {0}", oneprerequiste.Name);
                        }
                    }
                    foreach (Prerequiste oneprerequiste in GlobalVariables.g_Prerequisites.Collection)
                    {
                        res = results[oneprerequiste].status;
                        if (res == TestStatus.SKIPPED)
                        {
                            log.InfoFormat("- {0} (*** NO NEED TO TEST ***)", oneprerequiste.Name);
                        }
                    }
                    log.Info("");
                }
                if (bSomeEmpty)
                {
                    log.Warn("     *** UNKNOWN ***");
                    log.Warn("");
                    foreach (Prerequiste oneprerequiste in GlobalVariables.g_Prerequisites.Collection)
                    {
                        OneTestStatus test = results[oneprerequiste];
                        switch (test.status)
                        {
                            case TestStatus.UNKNOWN:
                                log.WarnFormat("     - {0}", oneprerequiste.Name);
                                break;
                            case TestStatus.EMPTY:
                                log.WarnFormat("     - {0} (Empty Test Set)", oneprerequiste.Name);
                                break;
                        }
                    }
                    log.Warn("");
                }

                log.Info("*");
                log.Info("************************************************************************************");

                return (nNotPass == 0);
            }
            finally
            {
                // disconnect if required
                if (bWindowsConnectAsWorked)
                {
                    WindowsConnectAs.DisconnectAs(GlobalVariables.g_Machine, WindowsConnectAs.CRED_TYPE.DOMAIN_PASSWORD);
                }
            }
        }
    }
}
