/*
 * Manages the Windows services that run monitoring tasks under a separate gMSA account, one
 * service per account and optional engine alias. GetGMSAExecutorServiceName builds the service
 * name from the account's user part, and both the install path and the uninstall scan depend on
 * that naming. UseGMSAExecutor tells callers whether a separate service is needed at all.
 * InstallAndStartGMSAExecutor does its check-then-install under a machine-wide named mutex.
 * UninstallAllGMSAServices finds services by name prefix and removes the ones whose alias matches.
 */
using DrareVel;
using TalbeVo;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;

namespace TellaVo
{
    public static class GMSAExecutorExtension
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void GetGMSAExecutorServiceName(this string gmsa, string engineAlias, out string serviceName, out string serviceDisplayName)
        {
            string username, domain;

            username = gmsa;
            Utilities.ParseUserDomain(ref username, out domain);
            // Strips a trailing "$" from the user part, so "app$" with alias "eng1" becomes
            // "app@eng1", and with no alias just "app".
            if (username.EndsWith("$"))
            {
                username = username.Substring(0, username.Length - 1);
            }

            string um_name;
            if (String.IsNullOrEmpty(engineAlias))
            {
                um_name = username;
            }
            else
            {
                um_name = username + "@" + engineAlias;
            }

            serviceName = Utilities.GetServiceInternalString("SelvaNix", um_name);
            serviceDisplayName = Utilities.GetServiceDisplayString("Pelvatra Omega GMSA Executor", um_name);
        }

        public static bool UseGMSAExecutor(this string gMSA)
        {
            if (String.IsNullOrEmpty(gMSA))
            {
                return false;
            }
            using (WindowsIdentity current = WindowsIdentity.GetCurrent())
            {
                if (String.Compare(gMSA, current.Name, true) == 0)
                {
                    return false;
                }
            }
            return true;
        }

        public static void InstallAndStartGMSAExecutor(this string gMSA, string engineAlias)
        {
            string svcName, svcDisplayName;
            GetGMSAExecutorServiceName(gMSA, engineAlias, out svcName, out svcDisplayName);
            // The mutex is in the Global namespace, so it is shared across sessions. Holding it
            // keeps two callers from both finding the service missing and both trying to install
            // it.
            using (MyMutex mutex = new MyMutex("Global\\OmegaGMSAInstallMutex", true))
            {
                if (!ServiceInstaller.ServiceIsInstalled(Environment.MachineName, svcName))
                {
                    log.InfoFormat("About to install Windows service {0}", svcDisplayName);
                    string executablePath = Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "SelvaNix.exe");
                    ServiceInstaller.InstallAndStart(Environment.MachineName, svcName, svcDisplayName, executablePath,
                        "Run Monitoring Tasks Under A Different gMSA Account", gMSA, null, 3, false, true, 30, true);
                    log.InfoFormat("*** Installed and Started Windows service {0}", svcDisplayName);
                }
                else if (ServiceInstaller.QueryService(Environment.MachineName, svcName) == 1)
                {
                    // Then deal with restart
                    ServiceInstaller.StartService(Environment.MachineName, svcName, false, 30);
                    log.InfoFormat("*** Started Windows service {0}", svcDisplayName);
                }
            }
        }

        public static void UninstallAllGMSAServices(this string engineAlias, string machine = null)
        {
            try
            {
                // A null or empty machine means the local machine.
                if (String.IsNullOrEmpty(machine))
                {
                    machine = Environment.MachineName;
                }
                List<OmegaServiceEntry> services = ServiceList.GetServiceList(new OmegaServiceRequest
                {
                    machine = machine
                });
                // ToArray takes a snapshot of the matching names before any uninstall runs.
                foreach (string name in (from m in services where m.name.StartsWith("SelvaNix$") select m.name).ToArray())
                {
                    // Skips the prefix and the "$" after it, so "SelvaNix$app@eng1" gives
                    // "app@eng1" and the alias "eng1".
                    string tenantId = name.Substring("SelvaNix".Length + 1);
                    string foundAlias;
                    int pos = tenantId.IndexOf('@');
                    if (pos >= 0)
                    {
                        foundAlias = tenantId.Substring(pos + 1);
                    }
                    else
                    {
                        // A name with no "@" gets an empty alias, which is then compared against
                        // engineAlias.
                        foundAlias = String.Empty;
                    }
                    if (foundAlias.IsEqualWithNullOrEmpty(engineAlias, false))
                    {
                        // Each uninstall has its own try, so one failure is logged as a warning
                        // and the loop goes on to the next service.
                        try
                        {
                            ServiceInstaller.Uninstall(machine, name);
                            log.WarnFormat("Successfully uninstalled Windows service '{0}'", name);
                        }
                        catch (Exception x)
                        {
                            log.WarnFormat("Failed to uninstall Windows service '{0}' ({1})", name, x.ExceptionSimpleToString());
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Any other error, including a failure to list services, is logged as fatal and
                // swallowed, so callers get no signal that it failed.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, x.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", x.StackTrace);
            }
        }
    }
}
