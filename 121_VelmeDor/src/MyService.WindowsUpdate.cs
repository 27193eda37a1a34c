/*
 * Runs one Windows Update pass through the Windows Update Agent COM objects, which are created
 * from ProgIDs and driven late-bound through dynamic. DoWindowsUpdate returns early if a reboot is
 * pending, or if the stop event fires while the installer is busy. Otherwise it picks an update
 * source from GlobalVariables.g_ServiceID and searches for uninstalled, non-hidden software
 * updates. Unless bNoDownload is set, it downloads the not-yet-downloaded ones that pass
 * GlobalVariables.ShouldApplyHotfix, then installs the downloaded ones that pass the same filter,
 * one update per collection so each gets its own log lines and result. Each return overwrites
 * ResultCodeFilePath with a code, while WUInstallListFilePath gains one line per install attempt.
 */
using System;
using System.IO;
using System.Linq;
using Topshelf;
using Topshelf.Logging;
using log4net;
using DrareVel;

namespace VelmeDor
{
    internal partial class MyService
    {
        /// <summary>
        /// Returns false only when the highest install ResultCode is 2 or 3; every early exit
        /// returns true. bRebootRequired is only ever set to true here, so its starting value comes
        /// from the caller. An unmatched update source throws MyUserException without writing
        /// ResultCodeFilePath in this call.
        /// </summary>
        private static bool DoWindowsUpdate(bool bNoDownload, ref bool bRebootRequired)
        {
            // reboot required?
            if (SystemRebootRequired())
            {
                // The same code 2 is also written for an up-to-date system and for nothing to
                // install, so the file alone cannot tell these cases apart; bRebootRequired can.
                System.IO.File.WriteAllText(ResultCodeFilePath, "2");
                bRebootRequired = true;
                log.Warn("Windows Update reports a reboot is required before installing any more updates");
                return true;
            }

            dynamic systemInfo = Activator.CreateInstance(Type.GetTypeFromProgID("Microsoft.Update.Session"));
            systemInfo.ClientApplicationID = GlobalVariables.ProductName;

            // wait until update service is available
            dynamic installer;
            // The installer is re-created on each pass and checked for IsBusy. Between checks the
            // loop waits up to 10 seconds on g_eventStop, so it retries without limit until the
            // agent is idle or the service stops; stopping writes code 5.
            while(true)
            {
                installer = systemInfo.CreateUpdateInstaller();
                if (!installer.IsBusy)
                    break;
                log.Warn("Windows Update reports it is busy. Please wait for it to complete before retrying this action");
                if (GlobalVariables.g_eventStop.WaitOne(10000))
                {
                    log.Warn("CANCELLED. Service is shutting down");
                    System.IO.File.WriteAllText(ResultCodeFilePath, "5");
                    return true;
                }
            }

            // The installer from the wait loop is checked again, because the agent can demand a
            // reboot before installation even when the first check passed.
            if (installer.RebootRequiredBeforeInstallation)
            {
                System.IO.File.WriteAllText(ResultCodeFilePath, "2");
                bRebootRequired = true;
                log.Warn("Windows Update reports a reboot is required before installing any more updates");
                return true;
            }

            // looks good, now search
            dynamic searcher = systemInfo.CreateUpdateSearcher();

            // Use a Windows Update Service ID as defined in this article:
            // http://blogs.technet.com/b/sus/archive/2008/08/20/changing-your-wsus-client-to-use-another-wsus-server-as-its-update-source.aspx
            if (!String.IsNullOrEmpty(GlobalVariables.g_ServiceID))
            {
                dynamic service_mgr = Activator.CreateInstance(Type.GetTypeFromProgID("Microsoft.Update.ServiceManager"));
                // The named choices are matched after ToLower, so they ignore case. The default
                // branch compares each ServiceID with g_ServiceID as given, so a custom ID must
                // match its registered form exactly.
                switch (GlobalVariables.g_ServiceID.ToLower())
                {
                    case "{default}":
                        log.Info("Use default source of updates: Default Windows Update Source");
                        searcher.ServerSelection = 0;            // default source
                        break;
                    case "microsoft update":
                        log.Info("Set source of updates to Microsoft Update");
                        searcher.ServerSelection = 1;
                        break;
                    case "windows update":
                        log.Info("Set source of updates to Windows Update");
                        searcher.ServerSelection = 2;            // windows update
                        break;
                    case "managed server":
                        {
                            bool bFound = false;

                            // WSUS only
                            foreach (dynamic service in service_mgr.Services)
                            {
                                // The first registered service with exactly this name is used. If
                                // none has it, MyUserException leaves the method with no result
                                // code written.
                                if (service.Name == "Managed Windows Update")
                                {
                                    log.Info("Set source of updates to Managed Windows Update");
                                    searcher.ServerSelection = 3;
                                    searcher.ServiceID = service.ServiceID;
                                    bFound = true;
                                    break;
                                }
                            }
                            if (!bFound)
                            {
                                throw new MyUserException("Can't find registered WSUS service");
                            }
                            break;
                        }
                    default:
                        {
                            bool bFound = false;

                            // custom
                            foreach (dynamic service in service_mgr.Services)
                            {
                                // The matched service's Name picks the ServerSelection value, and
                                // its ServiceID is passed to the searcher in every case, including
                                // unrecognised names.
                                if (service.ServiceID == GlobalVariables.g_ServiceID)
                                {
                                    if (service.Name == "Microsoft Update")
                                    {
                                        searcher.ServerSelection = 1;
                                    }
                                    else if (service.Name == "Windows Update")
                                    {
                                        searcher.ServerSelection = 2;            // windows update
                                    }
                                    else if (service.Name == "Managed Windows Update")
                                    {
                                        searcher.ServerSelection = 3;
                                    }
                                    else
                                    {
                                        // don't know why you would use it, but it's the service id of a custom update source registered on the system
                                        // http://blogs.technet.com/b/sus/archive/2009/07/09/windows-update-agent-3-0-update-source-and-proxy-behavior.aspx
                                        searcher.ServerSelection = 4;
                                    }
                                    searcher.ServiceID = service.ServiceID;
                                    log.InfoFormat("Set source of updates to {0} (Service ID: {1})", service.name, service.ServiceID);
                                    bFound = true;
                                    break;
                                }
                            }
                            if (!bFound)
                            {
                                throw new MyUserException("Could not find registered service ({0})", GlobalVariables.g_ServiceID);
                            }
                            break;
                        }
                }
            }

            // The setting is a nullable flag; null and false both leave the searcher at its
            // default.
            if (GlobalVariables.g_bIncludeSuperceded != null && GlobalVariables.g_bIncludeSuperceded == true)
                searcher.IncludePotentiallySupersededUpdates = true;

            log.Info("Searching for updates...");

            // The query keeps updates that are not installed, are of type Software rather than
            // Driver, and are not hidden.
            string query = "IsInstalled=0 and Type='Software' and IsHidden=0";
            dynamic search_result = searcher.Search(query);

            // An empty search result counts as up to date, and the method returns before any
            // collection is built.
            if (search_result.Updates.Count <= 0)
            {
                System.IO.File.WriteAllText(ResultCodeFilePath, "2");
                log.Info("OS is up-to-date");
                return true;
            }

            // This type is the template for every fresh update collection below, so each download
            // and each install gets its own collection.
            Type coll_type = Type.GetTypeFromProgID("Microsoft.Update.UpdateColl");

            //
            // download them
            //
            if (!bNoDownload)
            {
                dynamic updates_download = Activator.CreateInstance(coll_type);

                // Any error while reading an update's IsDownloaded is swallowed, so that update is
                // simply left out of the download list.
                foreach (dynamic update in search_result.Updates)
                {
                    try
                    {
                        if (update.IsDownloaded == false)
                        {
                            updates_download.Add(update);
                        }
                    }
                    catch
                    {
                    }
                }

                if (updates_download.Count>0)
                {
                    foreach (dynamic update in updates_download)
                    {
                        // Excluded updates are logged and not downloaded, and the rest are
                        // downloaded one at a time. Download's result is not inspected, so only a
                        // thrown error stops this loop.
                        if (GlobalVariables.ShouldApplyHotfix(update.Title) == false)
                        {
                            log.InfoFormat("Excluded: {0} {{{1}.{2}}}", update.Title, update.Identity.UpdateID, update.Identity.RevisionNumber);
                        }
                        else
                        {
                            dynamic updates_download_one = Activator.CreateInstance(coll_type);
                            updates_download_one.Add(update);
                            log.InfoFormat("Downloading: {0} {{{1}.{2}}}", update.Title, update.Identity.UpdateID, update.Identity.RevisionNumber);

                            dynamic downloader = systemInfo.CreateUpdateDownloader();
                            downloader.Updates = updates_download_one;
                            downloader.Download();

                            log.Info("Downloaded");
                        }
                    }
                }
            }

            //
            // install them
            //
            dynamic updates_install = Activator.CreateInstance(coll_type);

            // The install list is rebuilt from the full search result, and IsDownloaded is read
            // again, so it includes updates downloaded in earlier runs; with bNoDownload, only
            // those are installed.
            foreach (dynamic update in search_result.Updates)
            {
                try
                {
                    if (update.IsDownloaded && GlobalVariables.ShouldApplyHotfix(update.Title))
                    {
                        updates_install.Add(update);
                    }
                    else
                    {
                        // "Skipped" covers both updates that are still not downloaded and those
                        // rejected by ShouldApplyHotfix.
                        log.InfoFormat("Skipped: {0} {{{1}.{2}}}", update.Title, update.Identity.UpdateID, update.Identity.RevisionNumber);
                    }
                }
                catch
                {
                }
            }

            if (updates_install.Count <= 0)
            {
                System.IO.File.WriteAllText(ResultCodeFilePath, "2");
                log.Info("Nothing to install");
                return true;
            }

            // overall_result keeps the highest ResultCode seen, starting from 0. For results 2, 4
            // and 2 it ends at 4 and the method returns true; if every result is 2, it ends at 2
            // and the method returns false.
            int overall_result = 0;

            foreach (dynamic update in updates_install)
            {
                log.InfoFormat("Installing: {0}", String.Format("{0} {{{1}.{2}}}", update.Title, update.Identity.UpdateID, update.Identity.RevisionNumber));

                dynamic updates_install_one = Activator.CreateInstance(coll_type);
                updates_install_one.Add(update);

                dynamic update_installer = systemInfo.CreateUpdateInstaller();
                update_installer.Updates = updates_install_one;

                dynamic installation_result = update_installer.Install();

                // Index 0 is the only update in this single-item collection.
                dynamic update_result = installation_result.GetUpdateResult(0);
                dynamic install_result_code = update_result.ResultCode;
                dynamic install_result_hresult = update_result.HResult;

                if (install_result_code > overall_result)
                    overall_result = (int)install_result_code;

                // process output afterwards
                log.Info(InstallationResultToText(install_result_code));

                // When the HResult equals this specific value, an extra line notes that the update
                // needed more downloaded content.
                if (install_result_hresult == -2145116147)
                {
                    log.Info("Update needed additional downloaded content");
                }

                // Each attempt adds one tab-separated line holding the result code, title,
                // UpdateID and RevisionNumber. Because the file is appended to, it keeps lines
                // from earlier runs unless something else clears it.
                System.IO.File.AppendAllText(WUInstallListFilePath,
                    String.Format("{0}\t{1}\t{2}\t{3}",
                                  install_result_code,
                                  update.Title,
                                  update.Identity.UpdateID,
                                  update.Identity.RevisionNumber) + Environment.NewLine);

                // A reboot request sets bRebootRequired. With g_bNoReboot true the loop goes on to
                // the next update; otherwise it stops, and the remaining updates wait for a later
                // pass, though the summary and result code are still written.
                if (installation_result.RebootRequired)
                {
                    bRebootRequired = true; // don't reboot now because some updates might want to be processed in sequence
                    if (GlobalVariables.g_bNoReboot == true)
                    {
                        log.Info("Reboot is ignored due to configuration");
                        continue;
                    }

                    log.Info("Reboot is required");
                    break;
                }
            }

            log.Info("*** Summary *** " + InstallationResultToText(overall_result));

            // The file now holds the highest ResultCode as a number, replacing any earlier code.
            System.IO.File.WriteAllText(ResultCodeFilePath, overall_result.ToString());

            if (overall_result == 2 || overall_result == 3)
                return false;
            else
                return true;
        }
    }
}
