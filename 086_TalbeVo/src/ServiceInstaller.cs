using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;

namespace TalbeVo
{
    /// <summary>
    /// Configuration of an installed Windows service, as read from the service control manager.
    /// </summary>
    public class ServiceInfo
    {
        public string serviceName { get; set; }
        public string displayName { get; set; }
        public string binaryPathName { get; set; }
        public string serviceStartName { get; set; }
        public int startType { get; set; }
    }

    /// <summary>
    /// Installs, configures, starts, stops and removes Windows services on a local or remote machine
    /// through the service control manager (advapi32).
    /// </summary>
    public static class ServiceInstaller
    {
        public const int SERVICE_STOPPED = 1;
        public const int SERVICE_START_PENDING = 2;
        public const int SERVICE_STOP_PENDING = 3;
        public const int SERVICE_RUNNING = 4;

        const uint SC_MANAGER_CONNECT = 0x0001, SC_MANAGER_CREATE_SERVICE = 0x0002, SC_MANAGER_ALL_ACCESS = 0xF003F;
        const uint SERVICE_QUERY_CONFIG = 0x0001, SERVICE_CHANGE_CONFIG = 0x0002, SERVICE_ALL_ACCESS = 0xF01FF, DELETE = 0x10000;
        const uint SERVICE_WIN32_OWN_PROCESS = 0x10, SERVICE_INTERACTIVE_PROCESS = 0x100, SERVICE_NO_CHANGE = 0xFFFFFFFF;
        const uint SERVICE_ERROR_NORMAL = 1, SERVICE_CONFIG_DESCRIPTION = 1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        class QUERY_SERVICE_CONFIG
        {
            public uint dwServiceType, dwStartType, dwErrorControl;
            public string lpBinaryPathName, lpLoadOrderGroup;
            public uint dwTagId;
            public string lpDependencies, lpServiceStartName, lpDisplayName;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct SERVICE_DESCRIPTION { public string lpDescription; }

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern IntPtr OpenSCManager(string machineName, string databaseName, uint access);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern IntPtr OpenService(IntPtr scm, string serviceName, uint access);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern IntPtr CreateService(IntPtr scm, string serviceName, string displayName, uint access, uint serviceType, uint startType,
            uint errorControl, string binaryPathName, string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool ChangeServiceConfig(IntPtr service, uint serviceType, uint startType, uint errorControl, string binaryPathName,
            string loadOrderGroup, IntPtr tagId, string dependencies, string serviceStartName, string password, string displayName);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool ChangeServiceConfig2(IntPtr service, uint infoLevel, ref SERVICE_DESCRIPTION info);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool QueryServiceConfig(IntPtr service, IntPtr config, int bufSize, out int bytesNeeded);
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool DeleteService(IntPtr service);
        [DllImport("advapi32.dll", SetLastError = true)]
        static extern bool CloseServiceHandle(IntPtr handle);

        static IntPtr OpenManager(string machine, uint access)
        {
            IntPtr scm = OpenSCManager(IsLocal(machine) ? null : machine, null, access);
            if (scm == IntPtr.Zero)
                throw new Win32Exception(Marshal.GetLastWin32Error(), $"Could not open the service control manager on {machine}");
            return scm;
        }

        static bool IsLocal(string machine) => String.IsNullOrEmpty(machine) || machine == "." || String.Compare(machine, Environment.MachineName, true) == 0;

        static ServiceController GetController(string machine, string serviceName) =>
            IsLocal(machine) ? new ServiceController(serviceName) : new ServiceController(serviceName, machine);

        /// <summary>Opens the service with the access given, runs the action and closes both handles.</summary>
        static T WithService<T>(string machine, string serviceName, uint access, Func<IntPtr, T> action)
        {
            IntPtr scm = OpenManager(machine, SC_MANAGER_CONNECT);
            try
            {
                IntPtr svc = OpenService(scm, serviceName, access);
                if (svc == IntPtr.Zero)
                    throw new Win32Exception(Marshal.GetLastWin32Error(), $"Could not open service '{serviceName}' on {machine}");
                try { return action(svc); }
                finally { CloseServiceHandle(svc); }
            }
            finally { CloseServiceHandle(scm); }
        }

        /// <summary>Throws unless the service control manager of the machine can be opened with full (or read) access.</summary>
        public static void TestSCMAccess(string machine, bool bFullAccess)
        {
            CloseServiceHandle(OpenManager(machine, bFullAccess ? SC_MANAGER_ALL_ACCESS : SC_MANAGER_CONNECT));
        }

        public static bool ServiceIsInstalled(string machine, string serviceName)
        {
            return (IsLocal(machine) ? ServiceController.GetServices() : ServiceController.GetServices(machine))
                .Any(m => String.Compare(m.ServiceName, serviceName, true) == 0);
        }

        /// <summary>Returns the current state of the service (SERVICE_STOPPED, SERVICE_RUNNING, ...).</summary>
        public static int QueryService(string machine, string serviceName)
        {
            using (ServiceController sc = GetController(machine, serviceName))
                return (int)sc.Status;
        }

        public static void StartService(string machine, string serviceName, bool bWait = false, int waitSeconds = 30)
        {
            using (ServiceController sc = GetController(machine, serviceName))
            {
                if (sc.Status != ServiceControllerStatus.Running && sc.Status != ServiceControllerStatus.StartPending)
                    sc.Start();
                if (bWait)
                    sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(waitSeconds));
            }
        }

        public static void StopService(string machine, string serviceName, bool bWait = false, int waitSeconds = 30)
        {
            using (ServiceController sc = GetController(machine, serviceName))
            {
                if (sc.Status != ServiceControllerStatus.Stopped && sc.Status != ServiceControllerStatus.StopPending)
                    sc.Stop();
                if (bWait)
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(waitSeconds));
            }
        }

        /// <summary>
        /// Creates the service (own process, the start mode given, 2 = automatic when none) under the account given
        /// (LocalSystem when none), sets its description and starts it.
        /// </summary>
        public static void InstallAndStart(string machine, string serviceName, string displayName, string applicationPath, string description,
            string serviceAccount, string servicePassword, int? startMode, bool interactive, bool waitForServiceRunning, int waitSecondsForServiceRunning, bool runServiceInstallerIfAccessDenied)
        {
            IntPtr scm = OpenManager(machine, SC_MANAGER_CONNECT | SC_MANAGER_CREATE_SERVICE);
            try
            {
                uint type = SERVICE_WIN32_OWN_PROCESS | (interactive ? SERVICE_INTERACTIVE_PROCESS : 0);
                IntPtr svc = CreateService(scm, serviceName, displayName, SERVICE_ALL_ACCESS, type, (uint)(startMode ?? 2), SERVICE_ERROR_NORMAL,
                    applicationPath, null, IntPtr.Zero, null, String.IsNullOrEmpty(serviceAccount) ? null : serviceAccount, servicePassword);
                if (svc == IntPtr.Zero)
                    throw new Win32Exception(Marshal.GetLastWin32Error(), $"Could not install service '{serviceName}' on {machine}");
                try
                {
                    if (!String.IsNullOrEmpty(description))
                    {
                        SERVICE_DESCRIPTION desc = new SERVICE_DESCRIPTION { lpDescription = description };
                        ChangeServiceConfig2(svc, SERVICE_CONFIG_DESCRIPTION, ref desc);
                    }
                }
                finally { CloseServiceHandle(svc); }
            }
            finally { CloseServiceHandle(scm); }
            StartService(machine, serviceName, waitForServiceRunning, waitSecondsForServiceRunning);
        }

        /// <summary>Stops the service when it runs and deletes it.</summary>
        public static void Uninstall(string machine, string serviceName)
        {
            try { StopService(machine, serviceName, true); }
            catch { }
            WithService(machine, serviceName, SERVICE_ALL_ACCESS | DELETE, svc =>
            {
                if (!DeleteService(svc))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), $"Could not uninstall service '{serviceName}' on {machine}");
                return true;
            });
        }

        static void ChangeConfig(string machine, string serviceName, string binaryPathName, string account, string password)
        {
            WithService(machine, serviceName, SERVICE_CHANGE_CONFIG, svc =>
            {
                if (!ChangeServiceConfig(svc, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, binaryPathName, null, IntPtr.Zero, null, account, password, null))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), $"Could not change the configuration of service '{serviceName}' on {machine}");
                return true;
            });
        }

        public static void SetServiceStartName(string machine, string serviceName, string account, string password)
        {
            ChangeConfig(machine, serviceName, null, account, password);
        }

        public static void SetServicePath(string machine, string serviceName, string binaryPathName)
        {
            ChangeConfig(machine, serviceName, binaryPathName, null, null);
        }

        public static ServiceInfo GetServiceInfo(string machine, string serviceName)
        {
            return WithService(machine, serviceName, SERVICE_QUERY_CONFIG, svc =>
            {
                QueryServiceConfig(svc, IntPtr.Zero, 0, out int needed);
                IntPtr buffer = Marshal.AllocHGlobal(needed);
                try
                {
                    if (!QueryServiceConfig(svc, buffer, needed, out needed))
                        throw new Win32Exception(Marshal.GetLastWin32Error(), $"Could not read the configuration of service '{serviceName}' on {machine}");
                    QUERY_SERVICE_CONFIG config = new QUERY_SERVICE_CONFIG();
                    Marshal.PtrToStructure(buffer, config);
                    return new ServiceInfo
                    {
                        serviceName = serviceName,
                        displayName = config.lpDisplayName,
                        binaryPathName = config.lpBinaryPathName,
                        serviceStartName = config.lpServiceStartName,
                        startType = (int)config.dwStartType
                    };
                }
                finally { Marshal.FreeHGlobal(buffer); }
            });
        }
    }

    public class OmegaServiceRequest
    {
        public string machine { get; set; }
    }

    public class OmegaServiceEntry
    {
        public string name { get; set; }
        public string display_name { get; set; }
        public int status { get; set; }
    }

    public static class ServiceList
    {
        /// <summary>Lists the Windows services installed on the machine of the request.</summary>
        public static List<OmegaServiceEntry> GetServiceList(OmegaServiceRequest req)
        {
            ServiceController[] services = String.IsNullOrEmpty(req.machine) || String.Compare(req.machine, Environment.MachineName, true) == 0
                ? ServiceController.GetServices() : ServiceController.GetServices(req.machine);
            return services.Select(m => new OmegaServiceEntry { name = m.ServiceName, display_name = m.DisplayName, status = (int)m.Status }).ToList();
        }
    }
}
