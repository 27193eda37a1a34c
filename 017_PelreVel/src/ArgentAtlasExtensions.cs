/*
 * Runs lifecycle operations on a managed node through PowerShell runspaces: checking that its
 * hosting configuration is complete, taking a VM snapshot, starting, stopping or restarting the
 * VM, and listing updates that are not yet installed. The public entry points CreateVMSnapshot and
 * StartStopVM first call TestHostingEnvironment, then dispatch on node.HostingEnv to one private
 * method per platform. Each of those methods opens a runspace, connects to the platform with the
 * node's stored credential, builds a script with the VM name escaped into it, and returns the
 * result of PSExtensions.RunScript. Exceptions are caught at the entry points and turned into a
 * false result with a reason string.
 */
using ValroVan;
using DrareVel;
using NorviRa;
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Reflection;
using System.Management.Automation.Runspaces;
using BrireVia;
using QuaroVia;
using System.IO;
using System.Text;
using System.Runtime.CompilerServices;

namespace PelreVel
{
    public static partial class PelvatraAtlasExtensions
    {
        #region helpers called from this module only
        /// <summary>
        /// Logger shared by every method of the class; only the Azure paths write to it, when a
        /// subscription is selected.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region Helpers
        /// <summary>
        /// Returns an already opened runspace, so callers must not call Open again and must dispose
        /// it. A local runspace is used when remoting is off or the node's NetBIOS name equals this
        /// machine's name, compared without regard to case; otherwise a remoting runspace is built
        /// to that name. For example, with remoting on and a NetBIOS name of "srv01" on a machine
        /// named "SRV01", the local path is taken.
        /// </summary>
        public static Runspace ConnectPS(this OmegaCMDBXEntity node, bool bUsePSRemoting)
        {
            Runspace rs;
            string netbios = node.GetNetbios();

            if (!bUsePSRemoting || string.Compare(netbios, Environment.MachineName, true) == 0)
            {
                rs = RunspaceFactory.CreateRunspace();
            }
            else
            {
                string adminLogon = null;
                string adminPassword = null;

                // Credentials are passed only when both logon and password are set; if either is
                // empty both stay null and GetPSRemotingRunspace gets no explicit credential.
                if (!string.IsNullOrEmpty(node.windows.Logon) && !string.IsNullOrEmpty(node.windows.Password))
                {
                    adminLogon = node.windows.Logon;
                    // The stored password is passed through Utilities.EncryptOrDecryptPassword
                    // with the logon and false before use, so the raw stored value never reaches
                    // the remoting call.
                    adminPassword = Utilities.EncryptOrDecryptPassword(adminLogon, node.windows.Password, false);
                }

                rs = PSExtensions.GetPSRemotingRunspace(netbios, adminLogon, adminPassword,
                                                node.windows.PSPort, node.windows.bPSHttps, false);
            }
            // Opening here means a failure to reach the host surfaces as an exception from
            // ConnectPS itself, before any script is built.
            rs.Open();
            return rs;
        }

        // Escapes a value for use inside a double-quoted PowerShell string.
        private static string EscapePSDoubleQuoted(string value)
        {
            // Null and empty values are returned as they are, so a null name stays null inside
            // string.Format and becomes an empty literal.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char ch in value)
            {
                // In a double-quoted PowerShell string the backtick is the escape character, and $
                // starts expansion. The typographic double quotes are treated like ASCII quotes,
                // so each of these six characters gets a backtick prefix; for example a$b"c
                // becomes a`$b`"c. The backtick itself is listed first so an existing backtick
                // cannot combine with the next character.
                if (ch == '`' || ch == '$' || ch == '"' || ch == '\u201C' || ch == '\u201D' || ch == '\u201E')
                {
                    sb.Append('`');
                }
                sb.Append(ch);
            }
            return sb.ToString();
        }

        // Escapes a value for use inside a single-quoted PowerShell string.
        private static string EscapePSSingleQuoted(string value)
        {
            // Same null and empty handling as the double-quoted escaper.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char ch in value)
            {
                // Single-quoted PowerShell strings have no escape character: a quote is written by
                // doubling it, and the typographic single quotes also count as quotes. So O'Neil
                // becomes O''Neil, and the value can never close the literal early.
                if (ch == '\'' || ch == '\u2018' || ch == '\u2019' || ch == '\u201A' || ch == '\u201B')
                {
                    sb.Append(ch);
                }
                sb.Append(ch);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Checks, for the node's hosting environment, that the node's own parameter section
        /// exists, that a credential of the matching kind exists, and that the fields the later
        /// connect calls read are set. It throws MyUserException naming the first missing item and
        /// returns normally only when everything is present. An environment outside the four
        /// handled ones always throws, so callers that pass this check can rely on one of the four
        /// dispatch branches matching.
        /// </summary>
        public static void TestHostingEnvironment(this OmegaCMDBXEntity node)
        {
            HostingEnvironment env;

            env = node.HostingEnv;

            if (env == HostingEnvironment.VMWARE)
            {
                if (node.vmware == null)
                {
                    throw new MyUserException("VMware Parameters are not configured in CMDB-X");
                }

                OmegaCredential cred;

                cred = node.GetCredential("vmware");
                if (cred == null)
                {
                    throw new MyUserException("VMware Credential is not configured in CMDB-X");
                }

                // The ?. means a credential whose vmware section is null is reported as a missing
                // vCenter rather than failing with a null reference.
                if (string.IsNullOrEmpty(cred.vmware?.VCenter))
                {
                    throw new MyUserException("vCenter or ESX Host is not specified in VMware Parameters");
                }
            }
            else if (env == HostingEnvironment.XENSERVER)
            {
                if (node.xenhost == null)
                {
                    throw new MyUserException("XenServer Parameters are not configured in CMDB-X");
                }

                OmegaCredential cred;

                cred = node.GetCredential("xen");
                if (cred == null)
                {
                    throw new MyUserException("XenServer Credential is not configured in CMDB-X");
                }

                if (string.IsNullOrEmpty(cred.xen?.XenServer))
                {
                    throw new MyUserException("Host IP Address is not specified in XenServer Parameters");
                }

                // Only this branch requires logon and password, because ConnectXenServer receives
                // them directly; the other branches check only the host or identity fields.
                if (string.IsNullOrEmpty(cred.xen?.Logon) || string.IsNullOrEmpty(cred.xen?.Password))
                {
                    throw new MyUserException("Logon or Password is not specified in XenServer Parameters");
                }
            }
            else if (env == HostingEnvironment.HYPERV)
            {
                if (node.hyperv == null)
                {
                    throw new MyUserException("Hyper-V Parameters are not configured in CMDB-X");
                }

                OmegaCredential hypervCred;

                hypervCred = node.GetCredential("hyperv");
                if (hypervCred == null)
                {
                    throw new MyUserException("Hyper-V Credential is not configured in CMDB-X");
                }

                // A non-empty HyperVHost here also proves hypervCred.hyperv is not null, which the
                // Hyper-V methods rely on when they read HyperVHost without ?..
                if (string.IsNullOrEmpty(hypervCred.hyperv?.HyperVHost))
                {
                    throw new MyUserException("Host is not specified in Hyper-V Parameters");
                }
            }
            else if (env == HostingEnvironment.AZURE)
            {
                if (node.azure == null)
                {
                    throw new MyUserException("Azure Parameters are not configured in CMDB-X");
                }

                OmegaCredential azureCred;

                azureCred = node.GetCredential("azure");
                if (azureCred == null)
                {
                    throw new MyUserException("Azure Credential is not configured in CMDB-X");
                }

                // All three Azure identity fields are required because ConnectAzAccount receives
                // each of them.
                if (string.IsNullOrEmpty(azureCred.azure?.ApplicationId))
                {
                    throw new MyUserException("Application Id is not specified in Azure Parameters");
                }

                if (string.IsNullOrEmpty(azureCred.azure?.DirectoryId))
                {
                    throw new MyUserException("Directory or Tenant Id is not specified in Azure Parameters");
                }

                if (string.IsNullOrEmpty(azureCred.azure?.CertificateThumbPrint))
                {
                    throw new MyUserException("Certificate Thumbprint is not specified in Azure Parameters");
                }
            }
            else
            {
                throw new MyUserException("Hosting Environment is not specified in CMDB-X");
            }
        }
        #endregion

        #region Internal Snapshot Methods
        /// <summary>
        /// Takes a snapshot of the node's VM and returns true only if the platform script
        /// succeeded. snapshot is a ref parameter so that, when the caller passes null or empty,
        /// the generated name SNAPSHOT_FOR_WORKFLOW_ followed by the local time in
        /// yyyy_MM_dd_HH_mm_ss form is handed back. Every exception, including the validation
        /// errors from TestHostingEnvironment, is caught and turned into reason with a false
        /// result.
        /// </summary>
        public static bool CreateVMSnapshot(this OmegaCMDBXEntity node, ref string snapshot, out string reason)
        {
            if (string.IsNullOrEmpty(snapshot))
            {
                snapshot = "SNAPSHOT_FOR_WORKFLOW_" + DateTime.Now.ToString("yyyy_MM_dd_HH_mm_ss");
            }
            // reason is set after the name is generated and before anything can throw, so the out
            // value is defined on every path.
            reason = string.Empty;

            try
            {
                // Validation runs first so that each platform method can read the node's section
                // and credential fields without null checks of its own.
                node.TestHostingEnvironment();

                HostingEnvironment env;

                env = node.HostingEnv;
                if (env == HostingEnvironment.VMWARE)
                {
                    return CreateVMwareSnapshot(node, snapshot, out reason);
                }
                if (env == HostingEnvironment.XENSERVER)
                {
                    return CreateXenSnapshot(node, snapshot, out reason);
                }
                if (env == HostingEnvironment.HYPERV)
                {
                    return CreateHyperVSnapshot(node, snapshot, out reason);
                }
                if (env == HostingEnvironment.AZURE)
                {
                    return CreateAzureSnapshot(node, snapshot, out reason);
                }
            }
            catch (Exception e)
            {
                reason = e.ExceptionSimpleToString();
            }
            // Reached only after an exception, since a successful TestHostingEnvironment
            // guarantees one of the branches above returns.
            return false;
        }

        // ---------------------------------------------------------------------------------------
        private static bool CreateVMwareSnapshot(this OmegaCMDBXEntity node, string snapshot, out string reason)
        {
            // The credential null check repeats the validation so this method can return a reason
            // instead of failing if it is ever called without TestHostingEnvironment.
            reason = string.Empty;

            OmegaCredential vmwareCred;
            vmwareCred = node.GetCredential("vmware");
            if (vmwareCred == null)
            {
                reason = "VMware Credential is not configured in CMDB-X";
                return false;
            }

            using (Runspace runSpace = RunspaceFactory.CreateRunspace())
            {
                // connected is set only after ConnectVIServer returns, so the finally block
                // disconnects only a session that was actually opened; a failed Open or connect
                // skips the disconnect and the exception passes to the caller.
                bool connected = false;
                try
                {
                    runSpace.Open();
                    PSExtensions.ConnectVIServer(runSpace, vmwareCred.vmware.VCenter,
                                                 vmwareCred.vmware.vm_logon, vmwareCred.vmware.vm_password,
                                                 vmwareCred.vmware.VMPort, vmwareCred.vmware.bNoHttps);
                    connected = true;

                    string vmName;

                    // The VM is addressed by internal_name when set, otherwise by the node's name.
                    vmName = string.IsNullOrEmpty(node.vmware.internal_name) ? node.name : node.vmware.internal_name;

                    string psScript;

                    // Both values go into double-quoted PowerShell literals, so they are passed
                    // through EscapePSDoubleQuoted; the script then calls new-snapshot with the VM
                    // and snapshot names.
                    psScript = string.Format(@"$VMname = ""{0}""
$Snapshotname = ""{1}"" 

new-snapshot -vm $VMname -name $Snapshotname", EscapePSDoubleQuoted(vmName), EscapePSDoubleQuoted(snapshot));

                    // The return value is computed before the finally block runs, so the session
                    // is disconnected after the script and before the runspace is disposed.
                    return PSExtensions.RunScript(runSpace, psScript, out reason);
                }
                finally
                {
                    if (connected)
                    {
                        PSExtensions.DisconnectVIServer(runSpace);
                    }
                }
            }
        }


        // ---------------------------------------------------------------------------------------
        private static bool CreateHyperVSnapshot(this OmegaCMDBXEntity node, string snapshot, out string reason)
        {
            // Unlike the other platforms, this path always uses a remoting runspace to the host,
            // with no local connect or disconnect step; closing the runspace ends the session.
            reason = string.Empty;

            OmegaCredential hypervCred;
            hypervCred = node.GetCredential("hyperv");
            if (hypervCred == null)
            {
                reason = "Hyper-V Credential is not configured in CMDB-X";
                return false;
            }
            // Defaults to plain HTTP remoting when the hyperv section is null.
            bool bPSHttps = hypervCred.hyperv?.bPSHttps ?? false; 

            //HyperV is always remoting!
            string adminLogon;
            string adminPassword;

            adminLogon = hypervCred.hyperv?.Logon;

            // The password is passed through EncryptOrDecryptPassword with false, the same way
            // ConnectPS treats node credentials.
            adminPassword = Utilities.EncryptOrDecryptPassword(adminLogon, hypervCred.hyperv?.Password, false);

            using (Runspace runSpace = PSExtensions.GetPSRemotingRunspace(hypervCred.hyperv.HyperVHost, adminLogon, adminPassword,
                                                                             hypervCred.hyperv?.PSPort, bPSHttps, false))
            {
                // GetPSRemotingRunspace returns the runspace unopened, so it is opened here before
                // use.
                runSpace.Open();

                string vmName;

                // The VM is named after the node's NetBIOS name when set, otherwise the node's
                // name; this path does not use an internal_name field.
                vmName = string.IsNullOrEmpty(node.windows?.netbios) ? node.name : node.windows.netbios;

                string psScript;

                // Checkpoint-VM creates the checkpoint on the remote host under the given snapshot
                // name.
                psScript = string.Format(@"$VMname = ""{0}""
$Snapshotname = ""{1}""

Checkpoint-VM -Name $VMname -SnapshotName $Snapshotname", EscapePSDoubleQuoted(vmName), EscapePSDoubleQuoted(snapshot));

                return PSExtensions.RunScript(runSpace, psScript, out reason);
            }
        }

        /// <summary>
        /// Snapshots only the VM's OS disk. The script looks up the VM, then creates the snapshot
        /// in that VM's resource group and location, so no resource group needs to be configured on
        /// the node.
        /// </summary>
        private static bool CreateAzureSnapshot(this OmegaCMDBXEntity node, string snapshot, out string reason)
        {
            reason = string.Empty;

            OmegaCredential azureCred;
            azureCred = node.GetCredential("azure");
            if (azureCred == null)
            {
                reason = "Azure Credential is not configured in CMDB-X";
                return false;
            }

            using (Runspace runSpace = RunspaceFactory.CreateRunspace())
            {
                bool connected = false;
                try
                {
                    runSpace.Open();

                    // AzureCloudInstance is converted with Int2Enum, with
                    // AzureCloudInstanceType.PUBLIC passed as the argument.
                    PSExtensions.ConnectAzAccount(runSpace,
                                                  azureCred.azure.ApplicationId,
                                                  azureCred.azure.DirectoryId,
                                                  azureCred.azure.CertificateThumbPrint,
                                                  azureCred.azure.AzureCloudInstance.Int2Enum<AzureCloudInstanceType>(AzureCloudInstanceType.PUBLIC));
                    connected = true;

                    // The subscription is switched only when the node names one; otherwise the
                    // script runs against whatever subscription the login selected.
                    if (!string.IsNullOrEmpty(node.azure.subscription))
                    {
                        string subscriptionName;

                        PSExtensions.SelectAzureSubscription(runSpace, node.azure.subscription, out subscriptionName);

                        // The log message uses placeholders {1} and {2}, so it shows the resolved
                        // subscription name and the id from the node.
                        log.InfoFormat("*** Select Azure Subscription: {1} ({2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"),
                                        subscriptionName, node.azure.subscription);
                    }

                    string vmName;
                    vmName = string.IsNullOrEmpty(node.azure.internal_name) ? node.name : node.azure.internal_name;

                    string psScript;

                    // This script uses single-quoted literals, so the names go through
                    // EscapePSSingleQuoted rather than the double-quoted escaper.
                    psScript = string.Format(@"$vmName = '{0}'

$vm = get-azvm -name $vmName -status 

$resourceGroupName = $vm.ResourceGroupName

$location = $vm.Location

#Create the snapshot configuration
$snapshot =  New-AzSnapshotConfig -SourceUri $vm.StorageProfile.OsDisk.ManagedDisk.Id -Location $location -CreateOption copy

$snapshotName = '{1}'

#Take the snapshot
New-AzSnapshot -Snapshot $snapshot -SnapshotName $snapshotName -ResourceGroupName $resourceGroupName
", EscapePSSingleQuoted(vmName), EscapePSSingleQuoted(snapshot));

                    return PSExtensions.RunScript(runSpace, psScript, out reason);
                }
                finally
                {
                    if (connected)
                    {
                        PSExtensions.DisconnectAzAccount(runSpace);
                    }
                }
            }
        }

        // ---------------------------------------------------------------------------------------
        private static bool CreateXenSnapshot(this OmegaCMDBXEntity node, string snapshot, out string reason)
        {
            // Same connect, run and disconnect pattern as the VMware method, but through
            // ConnectXenServer with the logon and password taken as stored.
            reason = string.Empty;

            OmegaCredential xenCred;
            xenCred = node.GetCredential("xen");
            if (xenCred == null)
            {
                reason = "XenServer Credential is not configured in CMDB-X";
                return false;
            }

            using (Runspace runSpace = RunspaceFactory.CreateRunspace())
            {
                bool connected = false;
                try
                {
                    runSpace.Open();
                    PSExtensions.ConnectXenServer(runSpace, xenCred.xen.XenServer,
                                                 xenCred.xen.Logon, xenCred.xen.Password);
                    connected = true;

                    string vmName;

                    // The VM is addressed by the xenhost internal_name when set, otherwise by the
                    // node's name.
                    vmName = string.IsNullOrEmpty(node.xenhost.internal_name) ? node.name : node.xenhost.internal_name;

                    string psScript;

                    // The VM is resolved by name, and the snapshot is requested against its uuid
                    // through Invoke-XenVM with the Snapshot action.
                    psScript = string.Format(@"$VMname = ""{0}""
$Snapshotname = ""{1}"" 

$VM = Get-XenVM -Name $VMname

Invoke-XenVM -Uuid $VM.uuid -XenAction Snapshot -NewName $Snapshotname", EscapePSDoubleQuoted(vmName), EscapePSDoubleQuoted(snapshot));

                    return PSExtensions.RunScript(runSpace, psScript, out reason);
                }
                finally
                {
                    if (connected)
                    {
                        PSExtensions.DisconnectXenServer(runSpace);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Starts, stops or restarts the node's VM, using the same validate, dispatch and catch
        /// structure as CreateVMSnapshot. An operation other than the three handled ones throws
        /// MyUserException inside the platform method, and it comes back here as reason with a
        /// false result.
        /// </summary>
        public static bool StartStopVM(this OmegaCMDBXEntity node, StartStopOperation op, out string reason)
        {
            reason = string.Empty;

            try
            {
                // Validation first, so the platform methods can read their sections without null
                // checks.
                node.TestHostingEnvironment();

                HostingEnvironment env;

                env = node.HostingEnv;
                if (env == HostingEnvironment.VMWARE)
                {
                    return StartStopVMwareVM(node, op, out reason);
                }

                if (env == HostingEnvironment.XENSERVER)
                {
                    return StartStopXenVM(node, op, out reason);
                }
                if (env == HostingEnvironment.HYPERV)
                {
                    return StartStopHyperVVM(node, op, out reason);
                }
                if (env == HostingEnvironment.AZURE)
                {
                    return StartStopAzureVM(node, op, out reason);
                }
            }
            catch (Exception e)
            {
                reason = e.ExceptionSimpleToString();
            }
            // As in CreateVMSnapshot, reached only after an exception.
            return false;
        }

        // ---------------------------------------------------------------------------------------
        private static bool StartStopVMwareVM(this OmegaCMDBXEntity node, StartStopOperation op, out string reason)
        {
            reason = string.Empty;

            OmegaCredential vmwareCred;
            vmwareCred = node.GetCredential("vmware");
            if (vmwareCred == null)
            {
                reason = "VMware Credential is not configured in CMDB-X";
                return false;
            }

            using (Runspace runSpace = RunspaceFactory.CreateRunspace())
            {
                bool connected = false;
                try
                {
                    runSpace.Open();
                    PSExtensions.ConnectVIServer(runSpace, vmwareCred.vmware.VCenter, 
                                                 vmwareCred.vmware.vm_logon, vmwareCred.vmware.vm_password,
                                                 vmwareCred.vmware.VMPort, vmwareCred.vmware.bNoHttps);
                    connected = true;

                    string vmName;

                    // Same name rule as the VMware snapshot: internal_name if set, else the node's
                    // name.
                    vmName = string.IsNullOrEmpty(node.vmware.internal_name)? node.name : node.vmware.internal_name;

                    string psScript;

                    // Each case looks up the VM with get-vm and passes the object to the matching
                    // cmdlet. The default case throws after the connect, so the finally block
                    // still disconnects.
                    switch (op)
                    {
                        case StartStopOperation.START:
                            psScript = string.Format(@"$VMname = ""{0}""

$vm = get-vm -name $VMname

start-vm -vm $vm", EscapePSDoubleQuoted(vmName));
                            break;

                        case StartStopOperation.STOP:
                            psScript = string.Format(@"$VMname = ""{0}""

$vm = get-vm -name $VMname

stop-vm -vm $vm", EscapePSDoubleQuoted(vmName));
                            break;

                        case StartStopOperation.RESTART:
                            psScript = string.Format(@"$VMname = ""{0}""

$vm = get-vm -name $VMname

restart-vm -vm $vm", EscapePSDoubleQuoted(vmName));
                            break;

                        default:
                            throw new MyUserException("Unknown Operation");
                    }

                    return PSExtensions.RunScript(runSpace, psScript, out reason);
                }
                finally
                {
                    if (connected)
                    {
                        PSExtensions.DisconnectVIServer(runSpace);
                    }
                }
            }
        }

        // ---------------------------------------------------------------------------------------
        private static bool StartStopXenVM(this OmegaCMDBXEntity node, StartStopOperation op, out string reason)
        {
            reason = string.Empty;

            // The variable is named vmwareCred but holds the xen credential; only its xen section
            // is read.
            OmegaCredential vmwareCred;
            vmwareCred = node.GetCredential("xen");
            if (vmwareCred == null)
            {
                reason = "XenServer Credential is not configured in CMDB-X";
                return false;
            }

            using (Runspace runSpace = RunspaceFactory.CreateRunspace())
            {
                bool connected = false;
                try
                {
                    runSpace.Open();
                    PSExtensions.ConnectXenServer(runSpace, vmwareCred.xen.XenServer,
                                                 vmwareCred.xen.Logon, vmwareCred.xen.Password);
                    connected = true;

                    string vmName;

                    vmName = string.IsNullOrEmpty(node.xenhost.internal_name) ? node.name : node.xenhost.internal_name;

                    string psScript;

                    // STOP maps to the Shutdown action and RESTART to CleanReboot, so both request
                    // an orderly shutdown of the guest rather than a forced power-off.
                    switch (op)
                    {
                        case StartStopOperation.START:
                            psScript = string.Format(@"$VMname = ""{0}""

$VM = Get-XenVM -Name $VMname

Invoke-XenVM -Uuid $VM.uuid -XenAction Start", EscapePSDoubleQuoted(vmName));
                            break;

                        case StartStopOperation.STOP:
                            psScript = string.Format(@"$VMname = ""{0}""

$VM = Get-XenVM -Name $VMname

Invoke-XenVM -Uuid $VM.uuid -XenAction Shutdown", EscapePSDoubleQuoted(vmName));
                            break;

                        case StartStopOperation.RESTART:
                            psScript = string.Format(@"$VMname = ""{0}""

$VM = Get-XenVM -Name $VMname

Invoke-XenVM -Uuid $VM.uuid -XenAction CleanReboot", EscapePSDoubleQuoted(vmName));
                            break;

                        default:
                            throw new MyUserException("Unknown Operation");
                    }

                    return PSExtensions.RunScript(runSpace, psScript, out reason);
                }
                finally
                {
                    if (connected)
                    {
                        PSExtensions.DisconnectXenServer(runSpace);
                    }
                }
            }
        }

        // ---------------------------------------------------------------------------------------
        private static bool StartStopHyperVVM(this OmegaCMDBXEntity node, StartStopOperation op, out string reason)
        {
            // reason is assigned only after the credential check here, but every path assigns it
            // before returning.
            OmegaCredential hypervCred;
            hypervCred = node.GetCredential("hyperv");
            if (hypervCred == null)
            {
                reason = "Hyper-V Credential is not configured in CMDB-X";
                return false;
            }

            reason = string.Empty;
            bool bPSHttps = hypervCred.hyperv?.bPSHttps ?? false; 

            //HyperV is always remoting!
            string adminLogon;
            string adminPassword;

            adminLogon = hypervCred.hyperv?.Logon;

            adminPassword = Utilities.EncryptOrDecryptPassword(adminLogon, hypervCred.hyperv?.Password, false);

            // HyperVHost is read without ?.; TestHostingEnvironment has already ensured the hyperv
            // section and host are present.
            using (Runspace runSpace = PSExtensions.GetPSRemotingRunspace(hypervCred.hyperv.HyperVHost, adminLogon, adminPassword, 
                                                                  hypervCred.hyperv?.PSPort, bPSHttps, false))
            {
                runSpace.Open();

                string vmName;
                vmName = string.IsNullOrEmpty(node.windows?.netbios) ? node.name : node.windows.netbios;

                string psScript;

                // The Hyper-V cmdlets take the VM name directly, so no lookup step precedes them.
                switch (op)
                {
                    case StartStopOperation.START:
                        psScript = string.Format(@"$VMname = ""{0}""

Start-VM -Name $VMname", EscapePSDoubleQuoted(vmName));
                        break;

                    case StartStopOperation.STOP:
                        psScript = string.Format(@"$VMname = ""{0}""

Stop-VM -Name $VMname", EscapePSDoubleQuoted(vmName));
                        break;

                    case StartStopOperation.RESTART:
                        psScript = string.Format(@"$VMname = ""{0}""

Restart-VM -Name $VMname", EscapePSDoubleQuoted(vmName));
                        break;

                    default:
                        throw new MyUserException("Unknown Operation");
                }

                return PSExtensions.RunScript(runSpace, psScript, out reason);
            }
        }

        // ---------------------------------------------------------------------------------------
        private static bool StartStopAzureVM(this OmegaCMDBXEntity node, StartStopOperation op, out string reason)
        {
            reason = string.Empty;

            OmegaCredential azureCred;
            azureCred = node.GetCredential("azure");
            if (azureCred == null)
            {
                reason = "Azure Credential is not configured in CMDB-X";
                return false;
            }

            using (Runspace runSpace = RunspaceFactory.CreateRunspace())
            {
                bool connected = false;
                try
                {
                    runSpace.Open();

                    PSExtensions.ConnectAzAccount(runSpace, 
                                                  azureCred.azure.ApplicationId, 
                                                  azureCred.azure.DirectoryId, 
                                                  azureCred.azure.CertificateThumbPrint,
                                                  azureCred.azure.AzureCloudInstance.Int2Enum<AzureCloudInstanceType>(AzureCloudInstanceType.PUBLIC));
                    connected = true;

                    // Same optional subscription switch and log line as CreateAzureSnapshot.
                    if (!string.IsNullOrEmpty(node.azure.subscription))
                    {
                        string subscriptionName;

                        PSExtensions.SelectAzureSubscription(runSpace, node.azure.subscription, out subscriptionName);

                        log.InfoFormat("*** Select Azure Subscription: {1} ({2})\r\n", DateTime.UtcNow.ToString("HH:mm:ss"), 
                                        subscriptionName, node.azure.subscription);
                    }

                    string vmName;
                    vmName = string.IsNullOrEmpty(node.azure.internal_name) ? node.name : node.azure.internal_name;

                    string psScript;

                    // Each case first reads the VM to find its resource group, since the Az start,
                    // stop and restart cmdlets need it; stop adds -force so the cmdlet does not
                    // wait for confirmation.
                    switch (op)
                    {
                        case StartStopOperation.START:
                            psScript = string.Format(@"$VMname = ""{0}""

$vm = get-azvm -name $VMname

$resourceGroupName = $vm.ResourceGroupName

start-azvm -name $VMname -ResourceGroupName $resourceGroupName", EscapePSDoubleQuoted(vmName));
                            break;

                        case StartStopOperation.STOP:
                            psScript = string.Format(@"$VMname = ""{0}""

$vm = get-azvm -name $VMname

$resourceGroupName = $vm.ResourceGroupName

stop-azvm -name $VMname -ResourceGroupName $resourceGroupName -force", EscapePSDoubleQuoted(vmName));
                            break;

                        case StartStopOperation.RESTART:
                            psScript = string.Format(@"$VMname = ""{0}""

$vm = get-azvm -name $VMname

$resourceGroupName = $vm.ResourceGroupName

restart-azvm -name $VMname -ResourceGroupName $resourceGroupName", EscapePSDoubleQuoted(vmName));
                            break;

                        default:
                            throw new MyUserException("Unknown Operation");
                    }

                    return PSExtensions.RunScript(runSpace, psScript, out reason);
                }
                finally
                {
                    if (connected)
                    {
                        PSExtensions.DisconnectAzAccount(runSpace);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike ConnectPS, this returns the runspace unopened and targets the node's IP address
        /// rather than its NetBIOS name. bRemoting tells the caller which kind was built. Remoting
        /// is chosen when forced by bAlwaysRemoting or when both logon and password are stored;
        /// otherwise a local runspace is returned.
        /// </summary>
        public static Runspace GetRunspace(this OmegaCMDBXEntity node, out bool bRemoting, bool bAlwaysRemoting=false)
        {
            if (bAlwaysRemoting ||(!string.IsNullOrEmpty(node.windows.Logon) && !string.IsNullOrEmpty(node.windows.Password)))
            {
                bRemoting = true;
                // When remoting is forced and no password is stored, the null or empty password is
                // passed as it is instead of going through EncryptOrDecryptPassword.
                string adminPassword = string.IsNullOrEmpty(node.windows.Password) ? node.windows.Password : Utilities.EncryptOrDecryptPassword(node.windows.Logon, node.windows.Password, false);
                return PSExtensions.GetPSRemotingRunspace(node.GetIPAddress(), node.windows.Logon, adminPassword, node.windows.PSPort, node.windows.bPSHttps, false);
            }

            bRemoting = false;
            return RunspaceFactory.CreateRunspace();
        }

        #region PendingHotFix Related
        /// <summary>
        /// Lists updates that are neither hidden nor installed, as reported by the update session
        /// COM object. The result is sorted by name without regard to case. The runspace comes from
        /// ConnectPS, so it is already open and is disposed here. Objects without a readable
        /// non-empty Title are skipped.
        /// </summary>
        public static List<PendingHotFixInfo> GetPendingHotFixInfoList(this OmegaCMDBXEntity node, bool bUsePSRemoting)
        {
            List<PendingHotFixInfo> list;

            list = new List<PendingHotFixInfo>();

            string netbios = node.GetNetbios();

            using (Runspace runSpace = node.ConnectPS(bUsePSRemoting))
            {
                string psScript;

                // With remoting, the script runs on the node itself and creates the update session
                // object there.
                if (bUsePSRemoting)
                {
                    psScript = @"
$UpdateSession   = New-Object -ComObject Microsoft.Update.Session
$UpdateSearcher = $UpdateSession.CreateupdateSearcher()
$UpdateSearcher.Search(""IsHidden=0 and IsInstalled=0"").Updates
";
                }
                else
                {
                    // Without remoting the script runs on this machine, so it either creates the
                    // session locally or, for another machine, uses GetTypeFromProgID with a
                    // server name to create the COM object on that host.
                    if (Utilities.IsLocalMachine(netbios))
                    {
                        psScript = @"$UpdateSession = New-Object -ComObject Microsoft.Update.Session";
                    }
                    else
                    {
                        psScript = string.Format(@"$UpdateSession = [Activator]::CreateInstance([Type]::GetTypeFromProgID(""Microsoft.Update.Session"", ""{0}""))", EscapePSDoubleQuoted(netbios));
                    }
                    // The same search is appended to either form of the session creation.
                    psScript += @"
$UpdateSearcher = $UpdateSession.CreateupdateSearcher()           
$UpdateSearcher.Search(""IsHidden=0 and IsInstalled=0"").Updates
";
                }

                using (Pipeline pipeline = runSpace.CreatePipeline(psScript))
                {
                    foreach (var psObj in pipeline.Invoke())
                    {
                        string title;

                        const string s_Title = "Title";
                        const string s_MspcSeverity = "MsrcSeverity";
                        const string s_Type = "Type";
                        const string s_BrowseOnly = "BrowseOnly";
                        const string s_LastDeploymentChangeTime = "LastDeploymentChangeTime";

                        try
                        {
                            // Any exception reading the title, such as a missing property, skips
                            // the whole object.
                            title = psObj.Properties[s_Title].Value?.ToString();
                        }
                        catch
                        {
                            continue;
                        }

                        if (!string.IsNullOrEmpty(title))
                        {
                            PendingHotFixInfo info;

                            info = new PendingHotFixInfo()
                            {
                                Name = title,
                                Severity = psObj.Properties[s_MspcSeverity].Value?.ToString(),
                            };

                            try
                            {
                                object value;

                                // A null Type leaves info.Type unset. The value 2 maps to Driver
                                // and any other integer to Software. A value that is not a boxed
                                // int fails the cast and also gives Software.
                                value = psObj.Properties[s_Type].Value;
                                if (value != null)
                                {
                                    if ((int)value == 2) // Type: Driver
                                    {
                                        info.Type = "Driver";
                                    }
                                    else // Type: Software
                                    {
                                        info.Type = "Software";
                                    }
                                }
                            }
                            catch
                            {
                                info.Type = "Software";
                            }

                            try
                            {
                                // A missing or non-boolean BrowseOnly value counts as not
                                // optional.
                                info.bOptional = (bool)psObj.Properties[s_BrowseOnly].Value;
                            }
                            catch
                            {
                                info.bOptional = false;
                            }

                            try
                            {
                                DateTime local;

                                // The value is treated as local time before conversion, so on a
                                // machine at UTC+2 a value of 10:00 is stored as 08:00 UTC. A
                                // missing or non-DateTime value leaves the field null.
                                local = (DateTime)psObj.Properties[s_LastDeploymentChangeTime].Value;
                                local = DateTime.SpecifyKind(local, DateTimeKind.Local);

                                info.utcLastDeploymentChangeTime = local.ToUniversalTime();
                            }
                            catch
                            {
                                info.utcLastDeploymentChangeTime = null;
                            }
                            list.Add(info);
                        }
                    }
                }
            }

            // List.Sort is not stable, so entries whose names differ only in case may come back in
            // either order.
            list.Sort((PendingHotFixInfo m1, PendingHotFixInfo m2) =>
                {
                    return string.Compare(m1.Name, m2.Name, true);
                });

            return list;
        }
        #endregion

        #endregion

    }
}
