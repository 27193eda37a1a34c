/*
 * Loads PowerShell script text from a PS folder beside the assembly or from embedded resources,
 * and runs it in a caller-supplied runspace to connect to Azure AD, Microsoft Teams and remote
 * sessions. Azure credential values are turned into PowerShell variable assignments that are
 * placed in front of the loaded script. The remote-session and Teams message helpers pass their
 * values through runspace session variables instead. The runspace carries state between calls:
 * ImportRemoteSession creates $session and RemoveRemoteSession removes it, and each Connect call
 * must run before the scripts that need its connection. Most failures come back as false with a
 * reason text, while a missing resource, DLL or message id throws MyUserException.
 */
using System;
using System.IO;
using System.Management.Automation.Runspaces;
using log4net;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Management.Automation;
using NorviRa;
using DrareVel;
using System.Collections.Generic;
using System.Linq;

namespace BelvaNix
{
    public static class PSExtensions
    {

        /// <summary>
        /// Gets the stream reader.
        /// </summary>
        /// <returns>The stream reader.</returns>
        /// <param name="ps">Ps.</param>
        /// <param name="assembly">Assembly.</param>
        /// <param name="module">Module.</param>
        /// <param name="bEmbeded"></param>
        public static StreamReader GetPSStreamReader(string ps, Assembly assembly, string module, out bool bEmbeded)
        {
            // The flag starts as true and is cleared only when a loose file on disk is used. When
            // the reader comes from the embedded resource, or when null is returned, it stays
            // true.
            bEmbeded = true;
            try
            {
                // A file at <assembly dir>\PS\<ps> takes priority over the embedded copy, so a
                // script can be replaced on disk without rebuilding. Any exception while building
                // the path or checking for the file falls through to the resource lookup.
                string sPSPath = Utilities.GetCurrentAssemblyDirectory() + string.Format("\\PS\\{0}", ps);
                if (File.Exists(sPSPath))
                {
                    bEmbeded = false;
                    return new StreamReader(sPSPath);
                }
            }
            catch { }

            // The resource name has the form "<module>.PS.<ps>". For example, ps
            // "ConnectAzureAD.ps" with module "BelvaNix" looks up "BelvaNix.PS.ConnectAzureAD.ps".
            // If no such resource exists, null is returned rather than an exception being thrown.
            Stream stream = assembly.GetManifestResourceStream(string.Format("{1}.PS.{0}", ps, module));
            return stream == null ? null : new StreamReader(stream);
        }

        /// <summary>
        /// Gets the PS resource.
        /// </summary>
        /// <returns>The PS resource.</returns>
        /// <param name="ps">Ps.</param>
        public static string GetPSResource(string ps, out bool bEmbeded)
        {
            // Always searches the executing assembly under the BelvaNix module prefix. A null
            // reader means neither the disk file nor the resource exists, and that case becomes a
            // user-facing exception.
            StreamReader sr = GetPSStreamReader(ps, Assembly.GetExecutingAssembly(), "BelvaNix", out bEmbeded);
            if (sr == null) throw new MyUserException("Could not load resource: {0}", ps);

            // The using block disposes the reader, and the underlying file or resource stream,
            // once the whole text has been read.
            using (sr) return sr.ReadToEnd();
        }

        public static string GetPSResource(string ps)
        {
            bool bEmbeded;
            return GetPSResource(ps, out bEmbeded);
        }


        /// <summary>
        /// Produces PowerShell assignment lines for $applicationID, $tenantID, $thumbprint,
        /// $cloudinstance, $organization and $SharePointURL, each followed by a blank line. Any
        /// null credential, azure part or office365 part becomes an empty string, or 0 for the
        /// cloud instance. The script never fails because of missing values.
        /// </summary>
        public static string GetMicrosoft365ScriptVariables(this OmegaCMDBXEntity node, string SPUrl = null)
        {
            string sScript = string.Empty;
            OmegaCredential cred = node.GetCredential("azure");
            sScript += string.Format("$applicationID = \"{0}\"", cred?.azure?.ApplicationId ?? "") + Environment.NewLine + Environment.NewLine;
            sScript += string.Format("$tenantID = \"{0}\"", cred?.azure?.DirectoryId ?? "") + Environment.NewLine + Environment.NewLine;
            sScript += string.Format("$thumbprint = \"{0}\"", cred?.azure?.CertificateThumbPrint ?? "") + Environment.NewLine + Environment.NewLine;
            sScript += string.Format("$cloudinstance = \"{0}\"", cred?.azure?.AzureCloudInstance ?? 0) + Environment.NewLine + Environment.NewLine;
            sScript += string.Format("$organization = \"{0}\"", node.office365?.Organization ?? "") + Environment.NewLine + Environment.NewLine;

            // An empty argument or the literal token "{default}" both mean the node's own
            // SharePoint URL should be used.
            if (string.IsNullOrEmpty(SPUrl) || SPUrl == "{default}")
                SPUrl = node.office365?.SPUrl;
            if (!string.IsNullOrEmpty(SPUrl) && !SPUrl.ToLower().StartsWith("https://") && !SPUrl.ToLower().StartsWith("http://"))
                SPUrl = "https://" + SPUrl;
            sScript += string.Format("$SharePointURL = \"{0}\"", SPUrl ?? "") + Environment.NewLine + Environment.NewLine;
            return sScript;
        }


        /// <summary>
        /// Emits the same four credential assignments as the node overload, but without
        /// $organization or $SharePointURL. Scripts run through this overload cannot rely on those
        /// two variables.
        /// </summary>
        public static string GetMicrosoft365ScriptVariables(this OmegaCredentialAzure azure)
        {
            string sScript = string.Empty;
            sScript += string.Format("$applicationID = \"{0}\"", azure?.ApplicationId ?? "") + Environment.NewLine + Environment.NewLine;
            sScript += string.Format("$tenantID = \"{0}\"", azure?.DirectoryId ?? "") + Environment.NewLine + Environment.NewLine;
            sScript += string.Format("$thumbprint = \"{0}\"", azure?.CertificateThumbPrint ?? "") + Environment.NewLine + Environment.NewLine;
            sScript += string.Format("$cloudinstance = \"{0}\"", azure?.AzureCloudInstance ?? 0) + Environment.NewLine + Environment.NewLine;
            return sScript;
        }


        /// <summary>
        /// Check MS365 node settings
        /// </summary>
        /// <returns>True if the configuration is correct</returns>
        public static bool TestMicrosoft365Node(this OmegaCMDBXEntity node, out string result)
        {
            if (node.office365 == null)
            {
                result = string.Format("Node '{0}' is not a {1}", node.name, node.GetTypeString());
                return false;
            }

            OmegaCredential cred = node.GetCredential("azure");
            if (cred == null)
            {
                result = string.Format("Missing Azure credential for Node '{0}'", node.name);
                return false;
            }

            if (string.IsNullOrEmpty(cred?.azure?.ApplicationId))
            {
                result = string.Format("{1} '{0}' is not configured (Missing Application Id)", node.name, Constants.Microsoft365Unit);
                return false;
            }

            if (string.IsNullOrEmpty(cred?.azure?.DirectoryId))
            {
                result = string.Format("{1} '{0}' is not configured (Missing Directory/Tenant Id)", node.name, Constants.Microsoft365Unit);
                return false;
            }

            if (string.IsNullOrEmpty(cred?.azure?.CertificateThumbPrint))
            {
                result = string.Format("{1} '{0}' is not configured (Missing Certificate Thumbprint)", node.name, Constants.Microsoft365Unit);
                return false;
            }

            result = string.Empty;
            return true;
        }


        /// <summary>
        /// Builds the node's variable assignments and hands them to RunScript in this runspace,
        /// with no other script attached.
        /// </summary>
        public static bool GetMicrosoft365ScriptVariables(this Runspace runspace, OmegaCMDBXEntity node, ref string reason)
        {
            
            string script = PSExtensions.GetMicrosoft365ScriptVariables(node);
            script = PSExtensions.GetMicrosoft365ScriptVariables(node) + script;
            Collection<PSObject> psObjects;
            return runspace.RunScript(script, out psObjects, out reason);

        }

        /// <summary>
        /// The variable block is placed before the resource text, so ConnectAzureAD.ps can read
        /// $applicationID, $tenantID, $thumbprint and the other variables.
        /// </summary>
        public static bool ConnectAzureAD(this Runspace runspace, OmegaCMDBXEntity node, ref string reason)
        {
            string script = PSExtensions.GetPSResource("ConnectAzureAD.ps");
            script = PSExtensions.GetMicrosoft365ScriptVariables(node) + script;
            Collection<PSObject> psObjects;
            return runspace.RunScript(script, out psObjects, out reason);

        }

        /// <summary>
        /// Any error text from RunScript is thrown away; only the success flag reaches the caller.
        /// </summary>
        public static bool DisconnectAzureAD(this Runspace runspace)
        {
            string script = "Disconnect-AzureAD";
            Collection<PSObject> psObjects;
            string stemp;
            return runspace.RunScript(script, out psObjects, out stemp);

        }

        /// <summary>
        /// This overload uses only the credential's four variables, which is the form
        /// GetTeamChannels and PostTeamsMessage rely on.
        /// </summary>
        public static bool ConnectMicrosoftTeam(this Runspace runspace, OmegaCredentialAzure azure, ref string reason)
        {
            string script = PSExtensions.GetPSResource("ConnectMicrosoftTeam.ps");
            script = PSExtensions.GetMicrosoft365ScriptVariables(azure) + script;
            Collection<PSObject> psObjects;
            return runspace.RunScript(script, out psObjects, out reason);

        }


        public static bool ConnectMicrosoftTeam(this Runspace runspace, OmegaCMDBXEntity node, ref string reason)
        {
            string script = PSExtensions.GetPSResource("ConnectMicrosoftTeam.ps");
            script = PSExtensions.GetMicrosoft365ScriptVariables(node) + script;
            Collection<PSObject> psObjects;
            return runspace.RunScript(script, out psObjects, out reason);

        }

        /// <summary>
        /// Like DisconnectAzureAD, this reports only success or failure and drops the error text.
        /// </summary>
        public static bool DisconnectMicrosoftTeam(this Runspace runspace)
        {
            string script = "Disconnect-MicrosoftTeams";
            Collection<PSObject> psObjects;
            string stemp;
            return runspace.RunScript(script, out psObjects, out stemp);

        }

        /// <summary>
        /// Connect to a remote session
        /// </summary>
        /// <param name="runspace"></param>
        /// <param name="sWindowsLogon"></param>
        /// <param name="sLogonPassword"></param>
        /// <param name="sConnectionUri"></param>
        /// <param name="sSchema"></param>
        /// <param name="iAuthentication"></param>
        /// <param name="bSSL"></param>
        /// <param name="sError"></param>
        /// <returns></returns>
        public static bool ImportRemoteSession(this Runspace runspace, string sWindowsLogon, string sLogonPassword, string sConnectionUri, string sSchema, int iAuthentication, bool bSSL, ref string sError)
        {
            // Stays false on every exit except the one after a clean import, so each early return
            // reports failure.
            bool bRet = false;

            try
            {
                log.Info("About to connect to remote Exchange server");

                // Creating the session and importing it run in two separate pipelines. The
                // $session variable set by the first lives in the runspace, which is where the
                // second pipeline and RemoveRemoteSession find it.
                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    runspace.SessionStateProxy.SetVariable("connectionUri", sConnectionUri);
                    runspace.SessionStateProxy.SetVariable("configurationName", sSchema);

                    string command;
                    // With no logon, the command uses neither credentials nor an authentication
                    // switch. SSL is also not applied on this path, because -UseSSL is added only
                    // inside the else branch.
                    if (string.IsNullOrEmpty(sWindowsLogon))
                    {
                        command = "$session = new-pssession -connectionURI $connectionUri -ConfigurationName $configurationName";
                    }
                    else
                    {
                        string auth = string.Empty;
                        // Values other than 1 to 4 leave auth empty. The {0} placeholder then
                        // formats to nothing, and New-PSSession falls back to its default
                        // authentication.
                        switch (iAuthentication)
                        {
                            case 1: auth = "-Authentication Basic"; break;
                            case 2: auth = "-Authentication Credssp"; break;
                            case 3: auth = "-Authentication Kerberos"; break;
                            case 4: auth = "-Authentication Negotiate"; break;
                        }

                        // The logon is already known to be non-empty at this point, so this branch
                        // is taken only when the password is empty. The session is then opened
                        // without a -Credential argument.
                        if (string.IsNullOrEmpty(sWindowsLogon) || string.IsNullOrEmpty(sLogonPassword))
                        {
                            command = "$session = new-pssession -connectionURI $connectionUri -ConfigurationName $configurationName {0}";
                            command = string.Format(command, auth);
                        }
                        else
                        {
                            // The password and logon go in as session variables, so the script
                            // text refers to them by name and never contains their values.
                            runspace.SessionStateProxy.SetVariable("logonPassword", sLogonPassword);
                            runspace.SessionStateProxy.SetVariable("windowsLogon", sWindowsLogon);

                            command = "$secpasswd = ConvertTo-SecureString $logonPassword -AsPlainText -Force" + Environment.NewLine +
                                    "$user = New-Object System.Management.Automation.PSCredential ($windowsLogon, $secpasswd)" + Environment.NewLine +
                                    "$session = new-pssession -connectionURI $connectionUri -ConfigurationName $configurationName -Credential $user {0}";
                            command = string.Format(command, auth);
                        }

                        if (bSSL)
                        {
                            command += " -UseSSL";
                        }

                    }



                    pipeline.Commands.AddScript(command);


                    // Execute the command to connect to remote session
                    pipeline.Invoke();

                    // process any errors
                    PipelineReader<object> pipelineReader = pipeline.Error;
                    // Any record in the error stream counts as failure. Each record is appended as
                    // its own line to sError, which the caller may already have filled.
                    if (pipelineReader != null && pipelineReader.Count > 0)
                    {
                        foreach (object errorObject in pipelineReader.ReadToEnd())
                        {
                            sError += errorObject.ToString() + Environment.NewLine;
                        }
                        return bRet;
                    }
                }

                // import the session
                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    // Import-PSSession brings the remote commands into this runspace. Warnings and
                    // cmdlet name checks are suppressed so that they do not end up in the error
                    // stream.
                    pipeline.Commands.AddScript("Import-PSSession $session -WarningAction SilentlyContinue -DisableNameChecking");

                    // Execute the command to import the remote session
                    pipeline.Invoke();

                    // process any errors
                    PipelineReader<object> pipelineReader = pipeline.Error;
                    if (pipelineReader != null && pipelineReader.Count > 0)
                    {
                        foreach (object errorObject in pipelineReader.ReadToEnd())
                        {
                            sError += errorObject.ToString() + Environment.NewLine;
                        }
                        return bRet;
                    }

                    // if we made it this far good to go!
                    bRet = true;

                }
            }
            catch (Exception e)
            {
                // An exception replaces sError with its message instead of appending to it, and
                // the method returns false.
                string msg = string.Format("{0} (PowerShell General Exception)", e.Message);
                log.Error(msg);
                sError = e.Message;
            }

            return bRet;


        }

        /// <summary>
        /// Disconnect from a remote session
        /// </summary>
        /// <param name="runspace"></param>
        /// <returns></returns>
        public static bool RemoveRemoteSession(this Runspace runspace)
        {
            // Removes the $session variable left by ImportRemoteSession. Errors are only logged,
            // so the caller learns nothing beyond the boolean.
            bool bRet = false;

            try
            {
                log.Info("About to remove to remote session");

                using (Pipeline pipeline = runspace.CreatePipeline())
                {
                    pipeline.Commands.AddScript("Remove-PSSession $session");

                    // Execute the command to remove the remote session
                    pipeline.Invoke();

                    // process any errors

                    PipelineReader<object> pipelineReader = pipeline.Error;
                    if (pipelineReader != null && pipelineReader.Count > 0)
                    {
                        // The collected error lines are written to the log as one entry and are
                        // not passed back to the caller.
                        string sError = string.Empty;
                        foreach (object errorObject in pipelineReader.ReadToEnd())
                        {
                            sError += errorObject.ToString() + Environment.NewLine;
                        }

                        log.ErrorFormat("*** {0}", sError);

                        return bRet;
                    }

                    // if we made it this far good to go!

                    bRet = true;

                }
            }
            catch (Exception e)
            {
                string msg = string.Format("{0} (PowerShell General Exception)", e.Message);
                log.Error(msg);
            }

            return bRet;


        }

        /// <summary>
        /// Get the list of Channels of all Team given in input
        /// </summary>
        /// <param name="runspace"></param>
        /// <param name="azure"></param>
        /// <param name="channels"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        public static bool GetTeamChannels(this Runspace runspace, OmegaCredentialAzure azure, out List<TeamChannel> channels, ref string reason)
        {
            // The list is created before anything else, so callers get an empty list, never null,
            // even when the connection or the script fails.
            channels = new List<TeamChannel>();
            bool teamsconnected = false;

            try
            {
                if (!runspace.ConnectMicrosoftTeam(azure, ref reason))
                {
                    return false;
                }

                // Set only after a successful connect, so the finally block disconnects only a
                // session that was actually opened.
                teamsconnected = true;

                string script = PSExtensions.GetPSResource("GetTeamChannel.ps");
                Collection<PSObject> psObjects;

                // GetTeamChannel.ps runs without prepended variables and relies on the Teams
                // connection opened just above in the same runspace.
                if (!runspace.RunScript(script, out psObjects, out reason))
                {
                    return false;
                }

                foreach (PSObject o in psObjects)
                {
                    if (o == null)
                        continue;

                    // Any exception while reading a row, such as a missing member whose lookup
                    // gives nothing, drops only that row and processing moves on to the next one.
                    try
                    {
                        PSMemberInfoCollection<PSMemberInfo> propertys = o.Members;
                        // Rows without a TeamId are skipped. The other three values may be null in
                        // the added entry.
                        string teamId = propertys["TeamId"].Value?.ToString();
                        if (string.IsNullOrEmpty(teamId))
                        {
                            continue;
                        }


                        string teamName = propertys["TeamName"].Value?.ToString();
                        string channelName = propertys["ChannelName"].Value?.ToString();
                        string channelId = propertys["ChannelId"].Value?.ToString();

                        channels.Add(new TeamChannel()
                        {
                            TeamId = teamId,
                            TeamName = teamName,
                            ChannelId = channelId,
                            ChannelName = channelName
                        });
                    }
                    catch { }
                }

                return true;
            }
            finally
            {
                // Runs on every exit after a successful connect, including early returns. The
                // disconnect result is ignored.
                if (teamsconnected)
                {
                    runspace.DisconnectMicrosoftTeam();
                }
            }
        }


        /// <summary>
        /// Send a message in a MS Teams Team Channel
        /// </summary>
        /// <param name="runspace"></param>
        /// <param name="azure"></param>
        /// <param name="url"></param>
        /// <param name="payload"></param>
        /// <param name="messageId"></param>
        /// <param name="reason"></param>
        /// <returns></returns>
        public static bool PostTeamsMessage(this Runspace runspace, OmegaCredentialAzure azure, string url, Dictionary<string, string> payload, out string messageId, ref string reason, string scope)
        {
            messageId = string.Empty;


            // This method does not connect to Teams itself. It prepends the credential variables
            // to PostTeamsMessage.ps and leaves any connecting to that script.
            string script = PSExtensions.GetMicrosoft365ScriptVariables(azure) + PSExtensions.GetPSResource("PostTeamsMessage.ps");
            Collection<PSObject> psObjects;

            string dirPath = System.IO.Path.Combine(Utilities.GetCurrentAssemblyDirectory(), "EXTRA");

            // The EXTRA folder beside the assembly must contain MSGraphEmail.dll. Its absence
            // throws before anything runs in the runspace.
            if (!File.Exists(dirPath + "\\MSGraphEmail.dll"))
                throw new MyUserException("Missing MSGraphEmail.dll");

            // These session variables, including the payload dictionary as an object, are set
            // before the script runs so the script can read them by name.
            runspace.SessionStateProxy.SetVariable("OmegaHome", dirPath);
            runspace.SessionStateProxy.SetVariable("flowUrl", url);
            runspace.SessionStateProxy.SetVariable("scope", scope);
            runspace.SessionStateProxy.SetVariable("payload", payload);


            if (!runspace.RunScript(script, out psObjects, out reason))
            {
                return false;
            }

            // The first non-null output object becomes the message id, and any later outputs are
            // ignored.
            foreach (PSObject o in psObjects)
            {
                if (o == null)
                    continue;
                messageId = o.ToString();
                return true;
            }

            // The script succeeded but produced no usable output. That case is treated as an
            // error, not as an empty id.
            throw new MyUserException("No message Id is returned");

        }


        /// <summary>
        /// Shared logger named after the declaring class, used by the remote-session methods.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
