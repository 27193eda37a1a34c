/*
 * Runs a Windows Update pass in one of three ways: as a Topshelf-hosted service, as a console run,
 * or by pushing itself to a remote machine and supervising it there. Configure, RunACL and
 * RunRemote each call Initialize first. Start launches ServiceMainProc on a background thread,
 * which calls DoWindowsUpdate up to ten times and then either schedules a reboot or signals that
 * it is finished. Two shared events coordinate the threads: g_eventStop asks the work to end, and
 * g_eventStopInternal tells Stop and RunACL that the worker has exited. RunRemote copies binaries
 * over a UNC path, installs and polls the remote service, then collects its result, list and log
 * files.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using VelmeDor;
using log4net;
using DrareVel;
using TalbeVo;
using Microsoft.VisualBasic;
using Topshelf;
using Topshelf.HostConfigurators;
using Topshelf.ServiceConfigurators;
namespace VelmeDor
{
	internal partial class MyService
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Worker thread body. hc is the Topshelf HostControl, or null when started from RunACL.
		/// </summary>
		private static void ServiceMainProc(object hc)
		{
			HostControl hostControl = hc as HostControl;
			// Reset here so that Stop and RunACL block until this run reaches the finally block,
			// which sets the event again.
			GlobalVariables.g_eventStopInternal.Reset();
			try
			{
				RunTimeInit();
				// Without elevation the run ends at once. Setting g_eventStop releases RunACL's
				// first wait, and the finally block then releases the second.
				if (!Utilities.IsElevated())
				{
					log.Info("Current process is running with the least user privileges. Please run as administrator");
					GlobalVariables.g_eventStop.Set();
				}
				else
				{
					bool requestReboot = false;
					// num is a 1-based pass counter. Because the check below is num > 10,
					// DoWindowsUpdate is called at most ten times.
					int num = 1;
					while (!GlobalVariables.g_eventStop.WaitOne(0))
					{
						if (num > 10)
						{
							log.Warn("REACHED MAXIMUM CHECKING COUNT");
							break;
						}
						try
						{
							// DoWindowsUpdate may set requestReboot through the ref argument. A
							// true return or a requested reboot ends the loop; otherwise another
							// pass looks for updates that have become applicable.
							if (MyService.DoWindowsUpdate(GlobalVariables.g_bNoDownload != false, ref requestReboot))
							{
								break;
							}
							else if (requestReboot)
							{
								break;
							}
							else
							{
								log.InfoFormat("#{0}: Checking any additional updates...", num);
							}
						}
						catch (Exception exception)
						{
							// An exception ends the loop, and the code below then acts on whatever
							// requestReboot held before the failure.
							log.ErrorFormat("*** EXCEPTION *** {0}", exception.ExceptionSimpleToString());
							break;
						}
						num += 1;
					}
					if (requestReboot)
					{
						// With g_bNoReboot set, no restart is issued and the REBOOT.SIG marker is
						// removed, so RunRemote will not read this state as a reboot in progress.
						if (GlobalVariables.g_bNoReboot == true)
						{
							try
							{
								string filePathAndName = MyService.RebootFilePath;
								if (File.Exists(filePathAndName))
								{
									File.Delete(filePathAndName);
								}
							}
							catch (Exception exception2)
							{
							}
							log.Warn("*** Partially Done with Windows Update *** It Requires System Reboot To Complete or Continue");
							GlobalVariables.g_eventStop.Set();
						}
						else
						{
							// shutdown /r /t 30 schedules a restart in 30 seconds. The REBOOT.SIG
							// marker, written next with a timestamp, is what RunRemote looks for
							// in the remote folder. The thread then waits on g_eventStop with no
							// timeout, so the service stays up until the shutdown stops it.
							log.Info("Triggering restart in 30 seconds...");
							using (Process process = new Process())
							{
								process.StartInfo.UseShellExecute = false;
								process.StartInfo.FileName = "SHUTDOWN.exe";
								process.StartInfo.Arguments = "/r /t 30";
								process.Start();
							}
							File.WriteAllText(MyService.RebootFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
							GlobalVariables.g_eventStop.WaitOne();
						}
					}
					else
					{
						// No reboot is needed, so any marker left by an earlier reboot cycle is
						// removed before the service signals that it is done.
						try
						{
							string filePathAndName = MyService.RebootFilePath;
							if (File.Exists(filePathAndName))
							{
								File.Delete(filePathAndName);
							}
						}
						catch (Exception exception3)
						{
						}
						log.Info("Done with Windows Update");
						GlobalVariables.g_eventStop.Set();
					}
				}
			}
			catch (MyUserException myUserException)
			{
				log.Error(myUserException.Message);
			}
			catch (Exception exception4)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exception4.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", exception4.StackTrace);
			}
			finally
			{
				// Always set, even after an exception, so that Stop's wait loop and RunACL's
				// second wait can return. When the worker ends on its own, it asks the host to
				// stop the service. This is skipped on a normal shutdown, where Stop is already
				// running, and on console runs, where hostControl is null.
				GlobalVariables.g_eventStopInternal.Set();
				if (!(GlobalVariables.g_bNormalShutdown) && !(hostControl == null))
				{
					hostControl.Stop();
				}
			}
		}
		/// <summary>
		/// Returns as soon as the worker thread is launched. IsBackground keeps the thread from
		/// holding the process open. The event log entry is skipped in console mode (g_bRunACL).
		/// </summary>
		public bool Start(HostControl hostControl)
		{
			try
			{
				var MyThread = new Thread(new ParameterizedThreadStart(MyService.ServiceMainProc))
				{
					IsBackground = true
				};
				MyThread.Start(hostControl);
				if (!GlobalVariables.g_bRunACL)
				{
					Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service starts", EventLogEntryType.Information, 1000, "Pelvatra Windows Update Manager", false);
				}
				return true;
			}
			catch (Exception exception)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exception.ExceptionSimpleToString());
				log.FatalFormat("Exception Trace: {0}", exception.StackTrace);
				hostControl.Stop();
				return false;
			}
		}
		/// <summary>
		/// g_bNormalShutdown is set before shutdown is signalled, so the worker's finally block
		/// does not call hostControl.Stop back into the host. The method waits up to 30 rounds of 3
		/// seconds (about 90 seconds) for the worker. Each round asks the host for 10 more seconds
		/// so the stop is not timed out. The method returns true even when the worker is abandoned.
		/// </summary>
		public bool Stop(HostControl hostControl)
		{
			try
			{
				log.Info("Service is stopping...");
				GlobalVariables.g_bNormalShutdown = true;
				GlobalVariables.SignalShutDown(1029, "Stop", "C:\\PELVATRA_PROJECTS\\ABG859\\VelmeDor\\Program.cs");
				bool isSucceeded = false;
				int num = 0;
				while (num < 30)
				{
					hostControl.RequestAdditionalTime(TimeSpan.FromSeconds(10d));
					if (!GlobalVariables.g_eventStopInternal.WaitOne(3000))
					{
						log.Info("Waiting...");
						num++;
					}
					else
					{
						isSucceeded = true;
						break;
					}
				}
				if (isSucceeded)
				{
					Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service is stopped", EventLogEntryType.Information, 1001, "Pelvatra Windows Update Manager", false);
				}
				else
				{
					Utilities.WriteOmegaEventLog(GlobalVariables.OmegaServiceDisplayName + " Service is stopped and background worker thread abandoned", EventLogEntryType.Warning, 1001, "Pelvatra Windows Update Manager", false);
				}
				Utilities.FlushLogger(log);
			}
			catch (Exception exception)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exception.ExceptionSimpleToString());
				log.FatalFormat("Exception Trace: {0}", exception.StackTrace);
			}
			return true;
		}
		/// <summary>
		/// If Initialize fails, nothing is hosted. HostFactory.Run blocks until the host exits. The
		/// 120-second stop timeout covers Stop's roughly 90-second wait, and RunAsPrompt asks for
		/// the service account when the service is installed.
		/// </summary>
		public static void Configure()
		{
			if (!(MyService.Initialize()))
			{
				return;
			}
			HostFactory.Run((Action<HostConfigurator>)((HostConfigurator configure) =>
			{
				configure.Service<MyService>((Action<ServiceConfigurator<MyService>>)((ServiceConfigurator<MyService> service) =>
				{
					service.ConstructUsing((Topshelf.Runtime.HostSettings s) => new MyService());
					service.WhenStarted((MyService s, HostControl hostControl) => s.Start(hostControl));
					service.WhenStopped((MyService s, HostControl hostControl) => s.Stop(hostControl));
				}));
				configure.SetStartTimeout(TimeSpan.FromSeconds(60d));
				configure.SetStopTimeout(TimeSpan.FromSeconds(120d));
				configure.RunAsPrompt();
				configure.SetServiceName(GlobalVariables.OmegaServiceName);
				configure.SetDisplayName(GlobalVariables.OmegaServiceDisplayName);
				configure.SetDescription(GlobalVariables.OmegaServiceDescription);
			}));
		}
		/// <summary>
		/// Console run without Topshelf. It waits first for g_eventStop and then for
		/// g_eventStopInternal, so RESULT.WU is read only after the worker has finished. Exit
		/// codes: -1 if Initialize fails, 0 for a result of 2 or 3, 1 for any other number, and
		/// 9999 if the file is missing or does not parse. For example, a file containing "3" gives
		/// 0 and one containing "4" gives 1.
		/// </summary>
		public static int RunACL()
		{
			if (!(MyService.Initialize()))
			{
				return -1;
			}
			Console.CancelKeyPress += MyService.Console_CancelKeyPress;
			var myservice = new MyService();
			myservice.Start(null);
			GlobalVariables.g_eventStop.WaitOne();
			GlobalVariables.g_eventStopInternal.WaitOne();
			try
			{
				int result = int.Parse(File.ReadAllText(MyService.ResultCodeFilePath));
				return (result == 2) || (result == 3) ? 0 : 1;
			}
			catch (Exception exception)
			{
				return 9999;
			}
		}
		/// <summary>
		/// Prints new lines of a log that is still growing. pos carries the byte offset between
		/// calls. A missing file resets pos to 0. A pos beyond the file length (a truncated or
		/// replaced log) restarts at 0 and echoes everything. Example: with pos 500 and length 800,
		/// it seeks to 500, prints the lines in bytes 500 to 799, and sets pos to 800. On any error
		/// pos keeps its value, and the next call retries from there.
		/// </summary>
		public static void ReadRemoteLog(string logPath, ref long pos)
		{
			try
			{
				// automatically dispose deferred file stream and stream reader
				if (!File.Exists(logPath))
				{
					pos = 0L;
				}
				else
				{
					using (var fs = new FileStream(logPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					{

						// keep where we stop reading because this function will be called many times
						if ((pos > 0L) && (pos <= fs.Length))
						{
							// nothing has been updated yet
							if (pos == fs.Length)
							{
								return;
							}
							fs.Seek(pos, SeekOrigin.Begin);
						}
						else
						{
							pos = 0L;
						}

						// Decodes as ASCII and echoes each line with a ">>> " prefix. pos is taken
						// from the FileStream afterwards, so it depends on the reader having
						// consumed only what it returned.
						using (var sr = new UnbufferedStreamReader(fs, Encoding.ASCII, true))
						{
							string line;
							while ((line = sr.ReadLine()) != null)
							{
								System.Console.WriteLine(">>> " + line);
							}
							// WARNING: using stream position pointer on a StreamReader from a FileStream object is much more different from using anohter StreameWriter object.
							pos = fs.Position;
						}
					}
				}
			}
			catch (Exception exception)
			{
			}
		}
		/// <summary>
		/// Returns true, meaning the file may be deleted, in every case except one:
		/// bPossiblePartialResults is set and the file was written less than a day ago. A missing
		/// file reports a LastWriteTime in 1601, so it counts as old. Errors also count as old.
		/// </summary>
		private static bool IsOldFile(string path, bool bPossiblePartialResults)
		{
			try
			{
				if (bPossiblePartialResults)
				{
					var fi = new FileInfo(path);
					if (DateTime.Now.Subtract(fi.LastWriteTime).TotalDays < 1d)
					{
						return false;
					}
				}
			}
			catch (Exception exception)
			{
			}
			return true;
		}
		private static void DeleteOldFile(string path, bool bPossiblePartialResults)
		{
			try
			{
				if (MyService.IsOldFile(path, bPossiblePartialResults))
				{
					File.Delete(path);
				}
			}
			catch (Exception exception)
			{
			}
		}
		/// <summary>
		/// Deletes RESULT.WU and LIST.WU, and deletes the whole LOGS folder if VelmeDor_Log.txt in
		/// it is old. With bPossiblePartialResults, files written within the last day are kept.
		/// RunRemote passes whether the service already existed before this run, and passes false
		/// in the final cleanup so that everything is removed.
		/// </summary>
		private static void CleanWUFiles(string uncPath, bool bPossiblePartialResults)
		{
			string[] log4netFiles = new string[] { "RESULT.WU", "LIST.WU" };
			foreach (string txtFile in log4netFiles)
			{
				MyService.DeleteOldFile(uncPath + "\\" + txtFile, bPossiblePartialResults);
			}
			if (Directory.Exists(uncPath + "\\LOGS"))
			{
				string txtFile = uncPath + "\\LOGS\\VelmeDor_Log.txt";
				if (MyService.IsOldFile(txtFile, bPossiblePartialResults))
				{
					try
					{
						Directory.Delete(uncPath + "\\LOGS", true);
					}
					catch (Exception exception2)
					{
					}
				}
			}
		}
		/// <summary>
		/// Drives a full remote run. Return values: -1 if Initialize fails or the folder cannot be
		/// created; 0 if RESULT.WU holds 2 or 3 and the update list is non-empty; 9998 if it holds
		/// 2 or 3 but the list is empty or missing; 1 for any other code; 9999 if the connection is
		/// lost or RESULT.WU is unreadable. Explicit credentials are used only when both a user and
		/// a password are set, and the finally block disconnects only when that connection
		/// succeeded.
		/// </summary>
		public static int RunRemote()
		{
			if (!(MyService.Initialize()))
			{
				return -1;
			}
			// connect 
			bool isConnected = false;
			try
			{
				// connect to remote machine
				if (!string.IsNullOrEmpty(GlobalVariables.g_RemoteUser) && !string.IsNullOrEmpty(GlobalVariables.g_RemotePassword))
				{
					isConnected = WindowsConnectAs.ConnectAs(GlobalVariables.g_RemoteMachine, GlobalVariables.g_RemoteUser, GlobalVariables.g_RemotePassword);
					if (isConnected)
					{
						log.InfoFormat("Connecting remote machine \'{0}\' as user: {1}", GlobalVariables.g_RemoteMachine, GlobalVariables.g_RemoteUser);
					}
				}
				// Windows service installation status checks
				bool exist = false;
				bool running = false;
				// An installed service that is neither running nor start-pending is uninstalled so
				// that a fresh install can follow. A running one is left in place and only
				// monitored. If the status query fails, running stays false.
				if (ServiceInstaller.ServiceIsInstalled(GlobalVariables.g_RemoteMachine, GlobalVariables.OmegaServiceName))
				{
					exist = true;
					try
					{
						int status = ServiceInstaller.QueryService(GlobalVariables.g_RemoteMachine, GlobalVariables.OmegaServiceName);
						running = (status == ServiceInstaller.SERVICE_RUNNING) || (status == ServiceInstaller.SERVICE_START_PENDING);
					}
					catch (Exception exception)
					{
					}
					if (!running)
					{
						log.InfoFormat("Found incomplete service installation: {0}", GlobalVariables.OmegaServiceName);
						ServiceInstaller.Uninstall(GlobalVariables.g_RemoteMachine, GlobalVariables.OmegaServiceName);
						log.Info("Uninstalled");
					}
				}
				// paths
				string currPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
				string uncPath = Utilities.GetUNCPath(GlobalVariables.g_RemoteMachine, GlobalVariables.g_RemotePath, true);
				if (running)
				{
					log.InfoFormat("{0}: {1} is still *** RUNNING ***", GlobalVariables.g_RemoteMachine, GlobalVariables.OmegaServiceDisplayName);
				}
				else
				{
					// delete old files that couldn't be cleaned up
					MyService.CleanWUFiles(uncPath, exist);
					// copy files to remote machine
					if ((GlobalVariables.g_bNoRemoveService == true) && System.IO.Directory.Exists(uncPath))
					{
						// copy service files
						string[] files = new string[] { "VelmeDor.exe", "VelmeDor.exe.config", "log4net.dll", "System.IO.dll", "System.Runtime.dll", "System.Threading.Tasks.dll", "Topshelf.dll" };
						foreach (string filename in files)
						{
							// CHECK DATE AND COPY
							if (File.Exists(uncPath + "\\" + filename))
							{
								// config files can be changed
								if (Path.GetExtension(filename).ToLower() != ".config")
								{
									try
									{
										var srcfi = FileVersionInfo.GetVersionInfo(currPath + "\\" + filename);
										var dstfi = FileVersionInfo.GetVersionInfo(uncPath + "\\" + filename);
										if (srcfi.FileVersion == dstfi.FileVersion)
										{
											log.InfoFormat("SKIPPED COPYING. {0} is up-to-date", filename);
											continue;
										}
									}
									catch (Exception exception)
									{
										// We continue to copy file
									}
								}
							}
							log.InfoFormat("Copying file: {0}", filename);
							File.Copy(currPath + "\\" + filename, uncPath + "\\" + filename, true);
						}
					}
					else
					{
						if (System.IO.Directory.Exists(uncPath))
						{
							log.InfoFormat("Deleting directory: {0}", uncPath);
							System.IO.Directory.Delete(uncPath, true);
						}
						log.InfoFormat("Creating directory: {0}", uncPath);
						System.IO.Directory.CreateDirectory(uncPath);
						// check status ....
						if (!System.IO.Directory.Exists(uncPath))
						{
							log.InfoFormat("Could not reach remote folder '{0}'", uncPath);
							return -1;
						}
						// copy service files
						foreach (string filename in new string[] { "VelmeDor.exe", "VelmeDor.exe.config", "log4net.dll", "System.IO.dll", "System.Runtime.dll", "System.Threading.Tasks.dll", "Topshelf.dll" })
						{
							log.InfoFormat("Copying file: {0}", filename);
							File.Copy(currPath + "\\" + filename, uncPath + "\\" + filename, true);
						}
					}
					// set service config for remote machine
					if (!string.IsNullOrEmpty(GlobalVariables.g_ServiceID))
					{
						string serviceExePath = uncPath + "\\VelmeDor.exe.config";
						var exeMap = new ExeConfigurationFileMap() { ExeConfigFilename = serviceExePath };
						var config = ConfigurationManager.OpenMappedExeConfiguration(exeMap, ConfigurationUserLevel.None);
                        var keyValue = config.AppSettings.Settings["SERVICE_ID"];
                        if (keyValue == null)
                        {
                            config.AppSettings.Settings.Add(new KeyValueConfigurationElement("SERVICE_ID", GlobalVariables.g_ServiceID));
                        }
                        else
                        {
                            keyValue.Value = GlobalVariables.g_ServiceID;
                        }
                        config.Save();
					}
					// set service arguments
					string remoteHotFixesPath = uncPath + "\\APPLYHOTFIXES.DAT";
					// When no local hotfix list exists, any stale remote APPLYHOTFIXES.DAT is
					// removed. Otherwise the file is moved: copied to the remote folder, then
					// deleted locally.
					if (string.IsNullOrEmpty(GlobalVariables.g_ApplyHotfixesPath) || (!File.Exists(GlobalVariables.g_ApplyHotfixesPath)))
					{
						if (File.Exists(remoteHotFixesPath))
						{
							File.Delete(remoteHotFixesPath);
						}
					}
					else
					{
						File.Copy(GlobalVariables.g_ApplyHotfixesPath, remoteHotFixesPath, true);
						File.Delete(GlobalVariables.g_ApplyHotfixesPath);
					}
					// Install ACL Runner service
					log.InfoFormat("Installing Windows service: {0}", GlobalVariables.OmegaServiceDisplayName);
					// The binary path given to the target's service manager is built from
					// g_RemotePath, not from the UNC form used for the file copies.
					ServiceInstaller.InstallAndStart(GlobalVariables.g_RemoteMachine, GlobalVariables.OmegaServiceName, GlobalVariables.OmegaServiceDisplayName, GlobalVariables.g_RemotePath + "\\VelmeDor.exe", GlobalVariables.OmegaServiceDescription, null, null, null, true, true, 30, true);
					log.InfoFormat("{0}: Installed and started", GlobalVariables.g_RemoteMachine);
				}
				string logPath = uncPath + "\\LOGS\\VelmeDor_Log.txt";
				// wait for checking result
				int secondsToWait = 60;
				int num = 0;
				while (!GlobalVariables.g_eventStop.WaitOne(3000))
				{
					if (num >= (secondsToWait / 3))
					{
						log.ErrorFormat("{0}: CRITICAL ERROR. Lost connection to remote machine", GlobalVariables.g_RemoteMachine);
						return 9999;
					}
					if (File.Exists(logPath))
					{
						break;
					}
					num++;
				}
				long pos = 0L;
				int numberFoundFinished = 0;
				DateTime? dtLostConnection = default(DateTime?);
				// Polls every 30 seconds. If the remote folder is unreachable, or REBOOT.SIG is
				// present, the poll counts as a lost connection. dtLostConnection holds the start
				// of the current outage, and an outage longer than g_MaxRebootWait minutes ends
				// the run with 9999. Any healthy poll clears it.
				while (!(GlobalVariables.g_eventStop.WaitOne(30000)))
				{
					bool bIsLostConnection = false;
					bool bIsServiceFailed = false;
					try
					{
						// hold on off while a remote machine is rebooting or microsoft update is running
						if (!(Directory.Exists(uncPath)) && !(Directory.Exists(logPath)))
						{
							log.InfoFormat("{0}: Target machine seems rebooting", GlobalVariables.g_RemoteMachine);
							bIsLostConnection = true;
						}
						else
						{
							if (File.Exists(uncPath + "\\REBOOT.SIG"))
							{
								log.InfoFormat("{0}: Target machine seems about to reboot or just rebooted", GlobalVariables.g_RemoteMachine);
								bIsLostConnection = true;
								bIsServiceFailed = true;
							}
						}
					}
					catch (Exception exception2)
					{
						log.InfoFormat("{0}: Target machine seems rebooting ({1})", GlobalVariables.g_RemoteMachine, exception2.ExceptionSimpleToString());
						bIsLostConnection = true;
					}
					if (bIsLostConnection)
					{
						if (!(dtLostConnection.HasValue))
						{
							dtLostConnection = DateTime.Now;
						}
						else if (DateTime.Now.Subtract(dtLostConnection.Value).TotalMinutes > GlobalVariables.g_MaxRebootWait)
						{
							// REBOOT.SIG alone sets bIsServiceFailed, so an outage that outlasts
							// the wait after a reboot marker is reported as a service failure
							// rather than as a lost connection.
							if (bIsServiceFailed)
							{
								log.ErrorFormat("{0}: CRITICAL ERROR. Windows Update service failed at target machine", GlobalVariables.g_RemoteMachine);
							}
							else
							{
								log.ErrorFormat("{0}: CRITICAL ERROR. Lost connection to target machine", GlobalVariables.g_RemoteMachine);
							}
							return 9999;
						}
					}
					else
					{
						dtLostConnection = default(DateTime?);
						// check status
						if (ServiceInstaller.QueryService(GlobalVariables.g_RemoteMachine, GlobalVariables.OmegaServiceName) != ServiceInstaller.SERVICE_STOPPED)
						{
							numberFoundFinished = 0;
							MyService.ReadRemoteLog(logPath, ref pos);
							log.InfoFormat("{0}: Windows Update in progress...", GlobalVariables.g_RemoteMachine);
						}
						else
						{
							numberFoundFinished++;
							if (numberFoundFinished >= 2)
							{
								log.InfoFormat("{0}: Completed", GlobalVariables.g_RemoteMachine);
								break;
							}
							else
							{
								log.InfoFormat("{0}: Windows Update seems completed. Double checking...", GlobalVariables.g_RemoteMachine);
							}
						}
					}
				}
				log.InfoFormat("{0}: Reading Windows Update log...", GlobalVariables.g_RemoteMachine);
				// targeted list
				bool isEmpty = true;
				// LIST.WU is copied locally as <machine>.LIST.WU. The previous local copy is
				// deleted first so that a stale list cannot survive. isEmpty stays true if the
				// file is missing, unreadable or empty, and that turns a success into 9998.
				string srcList = Path.Combine(uncPath, "LIST.WU");
				string dstList = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\LOGS\\" + GlobalVariables.g_RemoteMachine + ".LIST.WU";
				try
				{
					File.Delete(dstList);
				}
				catch (Exception exception3)
				{
				}
				if (File.Exists(srcList))
				{
					try
					{
						string[] listLines = File.ReadAllLines(srcList);
						isEmpty = listLines.Length == 0;
						if (!(isEmpty))
						{
							File.WriteAllLines(dstList, listLines);
						}
					}
					catch (Exception exception)
					{
						log.InfoFormat("Failed to copy file: {0} ({1})", srcList, exception.ExceptionSimpleToString());
					}
				}
				else
				{
					log.InfoFormat("File Not Found: {0}", srcList);
				}
				// bring remote log to local directory for trouble shooting
				string localDir = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\LOGS\\";
				// Produces VelmeDor_Log.<machine>.txt. For example, the machine SRV01 gives
				// VelmeDor_Log.SRV01.txt in the local LOGS folder.
				string path = Path.GetFileNameWithoutExtension("VelmeDor_Log.txt") + "." + GlobalVariables.g_RemoteMachine + Path.GetExtension("VelmeDor_Log.txt");
				string localLog = localDir + path;
				File.Copy(uncPath + "\\LOGS\\VelmeDor_Log.txt", localLog, true);
				// we shouln't access log file while it is locked, so do read after file copy
				string[] lines = File.ReadAllLines(localLog);
				int result;
				try
				{
					// Example: "2" with a non-empty list gives 0, "2" with an empty list gives
					// 9998, "5" gives 1, and a missing or non-numeric file gives 9999.
					int code = int.Parse(File.ReadAllText(Path.Combine(uncPath, "RESULT.WU")));
					if ((code == 2) || (code == 3))
					{
						// Succeeded or SucceededWithErrors
						result = isEmpty ? 9998 : 0;
					}
					else
					{
						result = 1;
					}
				}
				catch (Exception exception)
				{
					result = 9999;
				}
				// The service is always uninstalled. Without g_bNoRemoveService the remote folder
				// is deleted, and so is its parent if that leaves it empty. Otherwise only the
				// result files and logs are cleared, regardless of age. A failure here is logged
				// and does not change the result.
				log.InfoFormat("{0}: Remove Windows service and clean up", GlobalVariables.g_RemoteMachine);
				try
				{
					ServiceInstaller.Uninstall(GlobalVariables.g_RemoteMachine, GlobalVariables.OmegaServiceName);
					if (GlobalVariables.g_bNoRemoveService != true)
					{
						Directory.Delete(uncPath, true);
						string parent = Path.GetDirectoryName(uncPath);
						if ((Directory.GetFiles(parent).Length == 0) && (Directory.GetDirectories(parent).Length == 0))
						{
							Directory.Delete(parent, true);
						}
					}
					else
						MyService.CleanWUFiles(uncPath, false);
				}
				catch (Exception exception)
				{
					log.ErrorFormat("{0}: Failed to uninstall Windows service. {1}", GlobalVariables.g_RemoteMachine, exception.ExceptionSimpleToString());
				}
				log.Info("");
				log.Info("**************************** Start Of Remote Output ****************************");
				log.Info("");
				log.Info("");
				log.Info("");
				// The remote log, read before cleanup, is replayed into the local log between
				// banner lines.
				foreach (string line in lines)
				{
					log.Info(line);
				}
				log.Info("");
				log.Info("");
				log.Info("");
				log.Info("**************************** End Of Remote Output ****************************");
				return result;
			}
			finally
			{
				if (isConnected)
				{
					WindowsConnectAs.DisconnectAs(GlobalVariables.g_RemoteMachine);
				}
			}
		}
		/// <summary>
		/// The marker, result, list and hotfix paths below all sit beside the entry assembly and
		/// use the same file names that RunRemote looks for in the remote folder.
		/// </summary>
		private static string RebootFilePath
		{
			get
			{
				return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\REBOOT.SIG";
			}
		}
		private static string ResultCodeFilePath
		{
			get
			{
				return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\RESULT.WU";
			}
		}
		private static string WUInstallListFilePath
		{
			get
			{
				return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\LIST.WU";
			}
		}
		private static string ApplyHotfixesFilePath
		{
			get
			{
				return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\APPLYHOTFIXES.DAT";
			}
		}
	}
}
