/*
 * Removes the alert-mechanism component from this machine, but only when its installed flag is
 * set. It removes the Windows service unless the service type is NORMAL. For NORMAL or STANDALONE
 * types it deletes this engine's row from the omegamotors table, provided SQL settings can be
 * read. It then clears the product's registry entries and deletes its share and install folder,
 * reporting progress at 1, 30, 45, 50, 55 and 90 percent. A folder that cannot be deleted is
 * queued in g_PostUninstallFolders, and any other failure reaches the caller as a MyUserException.
 */
using System;
using System.IO;
using System.Linq;
using AAMCommon;
using DrareVel;
using TellaVo;
using NorriTix;
using TalbeVo;
using ArgentGSO_DATA;
using ZalriLix;
using log4net;
using TorsaTor;
using ObnoLia;
using NorveNex;
using MivoVio;

namespace CalneNia
{
    public static partial class OmegaSetupCore
    {
        public static void UninstallAAM()
        {
            // Any exception not handled inside, including one from the service or registry steps,
            // is rewrapped below as a MyUserException naming the service.
            try
            {
                if (GlobalVariables.g_bAAMInstalled == true)
                {
                    // Uninstall service only if it was installed as Windows service or started as console
                    if (GlobalVariables.g_eAAMServiceType != AAMServiceType.NORMAL)
                    {
                        GlobalVariables.g_fnShowProgress?.Invoke(1, "Removing Windows service '" + GlobalVariables.AAMServiceDisplayName + "'", new object[0]);
                        ServiceInstaller.Uninstall(System.Environment.MachineName, GlobalVariables.AAMServiceName);
                        GlobalVariables.g_fnShowProgress?.Invoke(30, "Removed Windows service '" + GlobalVariables.AAMServiceDisplayName + "'", new object[0]);
                    }

                    // Remove Copia related settings if use SQL Server
                    if (GlobalVariables.g_eAAMServiceType == AAMServiceType.NORMAL || GlobalVariables.g_eAAMServiceType == AAMServiceType.STANDALONE)
                    {
                        // Database cleanup runs only when GetSqlSettings returns true for the
                        // product's registry key and install path. InitializeAAMCOPIA is called
                        // before the context is opened.
                        if (OmegaSetupHelper.GetSqlSettings("Software\\Pelvatra\\PELVATRA_ALERT_MECHANISM", GlobalVariables.g_AAMInstallPath))
                        {
                            InitializeAAMCOPIA();
                            try
                            {
                                using (ArgentGSO_DataContext dbContext = PelvatraGSO_COPIA.GetDbContext())
                                {
                                    // FirstOrDefault yields null when no row matches, so a missing
                                    // record is skipped. Only the first row with this engine name
                                    // is removed.
                                    var motor = dbContext.omegamotors.Where(e => e.name == GlobalVariables.EngineName).FirstOrDefault();
                                    if (motor != null)
                                    {
                                        dbContext.omegamotors.Remove(motor);
                                        dbContext.SaveChanges();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failed record removal is only logged as a warning, so the
                                // registry and file steps still run.
                                log.WarnFormat("Could not remove engine record '{0}': {1}", GlobalVariables.EngineName, ex.ExceptionToString());
                            }
                        }
                    }

                    GlobalVariables.g_fnShowProgress?.Invoke(45, "Removing product system registry entries...", new object[0]);
                    OmegaSetupHelper.ConfigureProducts(GlobalVariables.g_AAMInstallPath, "PELVATRA_ALERT_MECHANISM", true, false);
                    GlobalVariables.g_fnShowProgress?.Invoke(50, "Removed", new object[0]);

                    GlobalVariables.g_fnShowProgress?.Invoke(55, "Deleting product files...", new object[0]);
                    // The share is removed before the folder it points at is deleted.
                    Utilities.DeleteShareFolder(GetAAMShare());

                    try
                    {
                        // This is a recursive delete. If it fails, the path is queued in
                        // g_PostUninstallFolders and progress still reaches 90.
                        Directory.Delete(GlobalVariables.g_AAMInstallPath, true);
                    }
                    catch (System.Exception ex)
                    {
                        log.DebugFormat("Could not delete directory: {0} ({1})", GlobalVariables.g_AAMInstallPath, ex.ExceptionToString());
                        GlobalVariables.g_PostUninstallFolders.Add(GlobalVariables.g_AAMInstallPath);
                    }
                    GlobalVariables.g_fnShowProgress?.Invoke(90, "Deleted product files in folder '" + GlobalVariables.g_AAMInstallPath + "'", new object[0]);

                    log.InfoFormat("Successfully uninstalled {0} service at machine {1}", GlobalVariables.AAMServiceDisplayName, System.Environment.MachineName);
                }
                else
                {
                    log.InfoFormat("{0} service is not installed at machine {1}", GlobalVariables.AAMServiceDisplayName, System.Environment.MachineName);
                }
            }
            catch (Exception ex)
            {
                throw new MyUserException("Failed to uninstall {0} service. Exception: {1}", GlobalVariables.AAMServiceDisplayName, ex.ExceptionToString());
            }
        }
    }
}
