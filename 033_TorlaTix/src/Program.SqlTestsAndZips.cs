/*
 * Checks the alert email setup and the state of the SQL Server database, and collects remote
 * warning-and-error logs into zip archives. Each test method takes the shared test counter by
 * reference and announces itself through LogTestCase. It records any finding by adding an
 * IntegrityEntity, tagged with that counter and the current test group, to
 * GlobalVariables.g_integrity_entities, and logs it as well. The SQL tests return early unless the
 * configured database type is SQL Server. The two zip methods build a home path for each generator
 * listed in a database and pass it to ZipOneWarningAndErros, which uses GetRelativePath to name
 * the entries inside the archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using DrareVel;
using ARGCMN = DrareVel.Utilities;
using ARGOMAILMAN = VelsaVan.GlobalVariables;
using AAM = AAM_DAL.AAM_COPIA;
using OMEGA = ObnoLia.PelvatraOmega_COPIA;
using SIEM = MivoVio.PelvatraSIEM_COPIA;
using GSO = ZalriLix.PelvatraGSO_COPIA;
using AAM_DATA.Models;
using TorsaTor;
using TorsaTor.Models;
using ArgentGSO_DATA;

namespace TorlaTix
{
	internal partial class Program
	{
		/// <summary>
		/// Reports, for each email alert that a live relator actually uses, whether the mail
		/// transport chosen by its type is configured. Results go only to the log and the integrity
		/// list; nothing is changed.
		/// </summary>
		static void TestUsedEmailAlerts(ref int TestCount)
		{
			LogTestCase(ref TestCount, "Used Email Alert Test");

			try
			{
				List<string> usedEmailAlerts = new List<string>();
				using (var omega = OMEGA.GetDbContext())
				{
					// Relators in test mode are skipped, so alerts used only by them are not
					// checked. Names come from alerts, escalations and notifications alike, and
					// only those starting with "EMAIL_" are kept.
					foreach (var rls in omega.omegarelators.Where(m => m.testmode == false).ToList())
					{
						var used_emails = rls.omegarelatoralerts.Where(m => m.alert.StartsWith("EMAIL_")).Select(m => m.alert).ToList();
						usedEmailAlerts.AddRange(used_emails);

						used_emails = rls.omegarelatorescalations.Where(m => m.alert.StartsWith("EMAIL_")).Select(m => m.alert).ToList();
						usedEmailAlerts.AddRange(used_emails);

						used_emails = rls.omegarelatornotifications.Where(m => m.alert.StartsWith("EMAIL_")).Select(m => m.alert).ToList();
						usedEmailAlerts.AddRange(used_emails);
					}
				}
				// The same alert can appear for several relators or lists, so Distinct keeps one
				// copy of each name and every email alert is checked once. Example:
				// ["EMAIL_A","EMAIL_B","EMAIL_A"] becomes ["EMAIL_A","EMAIL_B"].
				usedEmailAlerts = usedEmailAlerts.Distinct().ToList();

				using (var aam = AAM.GetDbContext())
				{
					// Reads only AlertEmailTable rows whose name is in the collected set, sorted
					// by name so the log lists them in a stable order. An empty set yields no rows
					// and no findings.
					foreach (var email in aam.alerts.OfType<AlertEmailTable>().Where(m => usedEmailAlerts.Contains(m.name)).OrderBy(m => m.name).ToList())
					{
						// The stored integer is turned into a MailType value; anything other than
						// AUTO, SMTP, EWS or MAPI falls to the default branch and is not reported.
						MailType mailType = email.EmailType.Int2Enum<MailType>();
						switch (mailType)
						{
							case MailType.AUTO:
								// Comparing with != true treats a null MailConfig like an
								// unconfigured one, so a missing configuration produces a warning
								// and not an exception. The configured case is also logged at
								// warning level, so every used alert appears in the log either
								// way.
								if (ARGOMAILMAN.MailConfig?.IsConfigured != true)
								{
									GlobalVariables.g_integrity_entities.Add(new IntegrityEntity() { TestCase = TestCount, TestGroup = GlobalVariables.g_integrity_testgroup, Severity = "Warning", Location = "Email Alert", ObjectName = email.name, Keywords = "Alert,Email", Description = "EMAIL IS NOT CONFIGURED" });
									log.WarnFormat("(Warning) Email Alert '{0}' use AUTO email type but email is not configured in Pelvatra Alert Mechanism Generator", email.name);
								}
								else
								{
									log.WarnFormat("Email Alert '{0}' use AUTO email type", email.name);
								}
								break;

							case MailType.SMTP:
								// SMTP readiness is judged by the internet send section of the
								// configuration, not by the top-level flag; a null at either level
								// counts as not configured.
								if (ARGOMAILMAN.MailConfig?.internet_send_configuration?.IsConfigured != true)
								{
									GlobalVariables.g_integrity_entities.Add(new IntegrityEntity() { TestCase = TestCount, TestGroup = GlobalVariables.g_integrity_testgroup, Severity = "Warning", Location = "Email Alert", ObjectName = email.name, Keywords = "Alert,Email", Description = "SMTP EMAIL IS NOT CONFIGURED" });
									log.WarnFormat("(Warning) Email Alert '{0}' use SMTP to send message but SMTP is not configured in Pelvatra Alert Mechanism Generator", email.name);
								}
								else
								{
									log.WarnFormat("Email Alert '{0}' use SMTP TO send message", email.name);
								}
								break;

							case MailType.EWS:
								// Same rule as SMTP, applied to the EWS section.
								if (ARGOMAILMAN.MailConfig?.ews_configuration?.IsConfigured != true)
								{
									GlobalVariables.g_integrity_entities.Add(new IntegrityEntity() { TestCase = TestCount, TestGroup = GlobalVariables.g_integrity_testgroup, Severity = "Warning", Location = "Email Alert", ObjectName = email.name, Keywords = "Alert,Email", Description = "EWS EMAIL IS NOT CONFIGURED" });
									log.WarnFormat("(Warning) Email Alert '{0}' use EWS to send message but EWS is not configured in Pelvatra Alert Mechanism Generator", email.name);
								}
								else
								{
									log.WarnFormat("Email Alert '{0}' use EWS TO send message", email.name);
								}
								break;

							case MailType.MAPI:
								// Same rule as SMTP, applied to the MAPI section.
								if (ARGOMAILMAN.MailConfig?.mapi_configuration?.IsConfigured != true)
								{
									GlobalVariables.g_integrity_entities.Add(new IntegrityEntity() { TestCase = TestCount, TestGroup = GlobalVariables.g_integrity_testgroup, Severity = "Warning", Location = "Email Alert", ObjectName = email.name, Keywords = "Alert,Email", Description = "MAPI EMAIL IS NOT CONFIGURED" });
									log.WarnFormat("(Warning) Email Alert '{0}' use MAPI to send message but MAPI is not configured in Pelvatra Alert Mechanism Generator", email.name);
								}
								else
								{
									log.WarnFormat("Email Alert '{0}' use MAPI TO send message", email.name);
								}
								break;

							default:
								break;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure, including a database error, ends the whole test here; it is logged,
				// but no IntegrityEntity is added.
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}

		}

		/// <summary>
		/// Flags the Omega database when its server reports an Express edition. Every exception
		/// inside the try, including the one thrown on purpose for Express, ends up as a single
		/// Error entry whose description is the exception's text.
		/// </summary>
		static void TestSQLExpress(ref int TestCount)
		{

			LogTestCase(ref TestCount, "SQL Server Edition");

			if (GlobalVariables.g_SQLDbCfgInfo.SqlType != SQLType.SQLServer)
			{
				log.Info("*** SKIPPED checking SQL Collation. Product is not using SQL Server");
				return;
			}

			try
			{
				string OutMessage;
				ARGCMN.GetSQLVersion(OMEGA.GetConnectionString(), out OutMessage);
				log.InfoFormat("SQL Server Version: {0}", OutMessage);

				// The match ignores case and looks anywhere in the version text, so a string such
				// as "Microsoft SQL Server 2019 Express Edition" triggers the finding.
				if (OutMessage.ToLower().IndexOf("express") >= 0)
				{
					// Thrown instead of recorded directly, so that the Express case and any
					// failure to read the version share the one reporting path in the catch block.
					throw new MyUserException("SQL Server Express is used. Its 10 GB limit can be easily exceeded by Compliance and performance data");
				}
			}
			catch (Exception ex)
			{
				log.WarnFormat("(Warning) {0}", ex.ExceptionSimpleToString());
				GlobalVariables.g_integrity_entities.Add(new IntegrityEntity() { TestCase = TestCount, TestGroup = GlobalVariables.g_integrity_testgroup, Severity = "Error", Location = "Pelvatra Omega", ObjectName = "SQL Server Edition", Keywords = "SQL Server,Edition,Version", Description = ex.ExceptionSimpleToString() });
			}
		}

		/// <summary>
		/// Passes only when ARGCMN.TestSQLCollation returns normally; any exception it raises
		/// counts as the failure and is recorded as an Error with the exception's text.
		/// </summary>
		static void TestSQLCollation(ref int TestCount)
		{

			LogTestCase(ref TestCount, "SQL Collation");

			if (GlobalVariables.g_SQLDbCfgInfo.SqlType != SQLType.SQLServer)
			{
				log.Info("*** SKIPPED checking SQL Collation. Product is not using SQL Server");
				return;
			}

			try
			{
				string OutMessage;
				ARGCMN.TestSQLCollation(OMEGA.GetConnectionString(), out OutMessage);
				log.InfoFormat("SQL Collation: {0}", OutMessage);
			}
			catch (Exception ex)
			{
				log.ErrorFormat("(Error) {0}", ex.ExceptionSimpleToString());
				GlobalVariables.g_integrity_entities.Add(new IntegrityEntity() { TestCase = TestCount, TestGroup = GlobalVariables.g_integrity_testgroup, Severity = "Error", Location = "Pelvatra Omega", ObjectName = "SQL Database", Keywords = "SQL Server,Collation", Description = ex.ExceptionSimpleToString() });
			}
		}

		/// <summary>
		/// Checks how much room the Omega database has left. The server must be SQL Server 2008 R2
		/// or later: an unknown version gives a Warning and an older one an Error. Beyond that the
		/// check depends on whether the database files may grow without limit. If they may, the
		/// free space of the drives holding them is measured; otherwise the free space inside the
		/// data files is measured.
		/// </summary>
		static void TestSQLDatabase(ref int TestCount)
		{
			LogTestCase(ref TestCount, "SQL Database Free Space");

			if (GlobalVariables.g_SQLDbCfgInfo.SqlType != SQLType.SQLServer)
			{
				log.Info("*** SKIPPED checking SQL Database Free Space. Product is not using SQL Server");
				return;
			}

			try
			{
				string connecionString = OMEGA.GetConnectionString();
				string sqlVersion;
				bool use2008R2AndAbove;

				// Both version outcomes are reported before any usage query runs, and the
				// connection string is masked before it is written to the log.
				if (!SQLServerDBUsage.GetSqlVersion(connecionString, out sqlVersion, out use2008R2AndAbove))
				{
					log.ErrorFormat("(Warning) Could not determine SQL Server Version ({0})", connecionString.MaskConnectionString(false));
					GlobalVariables.g_integrity_entities.Add(new IntegrityEntity() { TestCase = TestCount, TestGroup = GlobalVariables.g_integrity_testgroup, Severity = "Warning", Location = "Pelvatra Omega", ObjectName = "SQL Database", Keywords = "SQL Server,Version", Description = "Could not determine SQL Server Version" });
				}
				else if (!use2008R2AndAbove)
				{
					log.ErrorFormat("(Error) SQL Server {0} earlier than SQL Server 2008 R2 ({1})", sqlVersion, connecionString.MaskConnectionString(false));
					GlobalVariables.g_integrity_entities.Add(new IntegrityEntity() { TestCase = TestCount, TestGroup = GlobalVariables.g_integrity_testgroup, Severity = "Error", Location = "Pelvatra Omega", ObjectName = "SQL Database", Keywords = "SQL Server,Version", Description = string.Format("SQL Server {0} is earlier than SQL Server 2008 R2", sqlVersion) });
				}
				else
				{
					bool unlimitedGrowth;
					List<char> logDriveLetters;
					// A failure to read the file info is only logged, with no IntegrityEntity.
					if (!SQLServerDBUsage.UseUnlimitedGrowth(connecionString, out unlimitedGrowth, out logDriveLetters))
					{
						log.WarnFormat("(Warning) Could not read database file info ({0})", connecionString.MaskConnectionString(false));
					}
					else if (unlimitedGrowth)
					{

						List<DriveUsageInfo> driveInfos;
						if (!SQLServerDBUsage.GetDiskFreeSpace(connecionString, out driveInfos))
						{
							log.WarnFormat("(Warning) Could not read system drive info ({0})", connecionString.MaskConnectionString(false));
						}
						else
						{
							// freeSpaceMB adds up the free megabytes of every listed drive, while
							// freeSpaceMBPercent keeps the highest free percentage among them.
							// Example: drives with 4096 of 40960 MB free (10%) and 2048 of 8192 MB
							// free (25%) give 6144 MB and 25%.
							long freeSpaceMB = 0;
							double freeSpaceMBPercent = 0;
							foreach (char drive in logDriveLetters)
							{
								// A drive letter with no matching entry in driveInfos is skipped
								// and adds nothing to either value. If no letter matches, both
								// values stay 0 and both thresholds below report low space.
								DriveUsageInfo driveInfo = driveInfos.Where(drv => drv.DriveName == drive).FirstOrDefault();
								if (driveInfo != null)
								{
									freeSpaceMB += driveInfo.FreeSpaceMB;
									double freeSpacePercent = Convert.ToDouble(driveInfo.FreeSpaceMB) / Convert.ToDouble(driveInfo.DriveSpaceMB) * 100;
									if (freeSpacePercent > freeSpaceMBPercent)
										freeSpaceMBPercent = freeSpacePercent;
								}
							}

							// 10 * 1024 MB is the 10 GB threshold; dividing by 1024.0 is only for
							// display. Example: 6144 MB shows as 6.00 GB and is reported.
							if (freeSpaceMB < 10 * 1024)
							{
								log.WarnFormat("Database can grow unlimitedly and Free Disk Space is low ({0:n2} GB < 10)", freeSpaceMB / 1024.0);
								GlobalVariables.g_integrity_entities.Add(new IntegrityEntity() { TestCase = TestCount, TestGroup = GlobalVariables.g_integrity_testgroup, Severity = "Error", Location = "Pelvatra Omega", ObjectName = "SQL Database", Keywords = "SQL Server,DBSpace,Free Disk Space", Description = string.Format("Database can grow unlimitedly and Free Disk Space is low ({0:n2} GB < 10)", freeSpaceMB / 1024.0) });
							}
							else
							{
								log.InfoFormat("Free Disk Space for database is above threshold ({0:n2} GB > 10)", freeSpaceMB / 1024.0);
							}

							// The percent threshold is checked separately from the size threshold,
							// so one run can add two Error entries.
							if (freeSpaceMBPercent < 10)
							{
								log.WarnFormat("Database can grow unlimitedly and Free Disk Space is low ({0:n2}% < 10)", freeSpaceMBPercent);
								GlobalVariables.g_integrity_entities.Add(new IntegrityEntity() { TestCase = TestCount, TestGroup = GlobalVariables.g_integrity_testgroup, Severity = "Error", Location = "Pelvatra Omega", ObjectName = "SQL Database", Keywords = "SQL Server,DBSpace,Free Disk Space", Description = string.Format("Database can grow unlimitedly and Free Disk Space is low ({0:n2}% < 10)", freeSpaceMBPercent) });
							}
							else
							{
								log.InfoFormat("Free Disk Space for database is above threshold ({0:n2}% > 10)", freeSpaceMBPercent);
							}
						}
					}
					else
					{
						double DataFileUsageUsed, DataFileUsageFree, DataFileUsageMaxFree,
						  LogFileUsageUsed, LogFileUsageFree, LogFileUsageMaxFree;
						if (!SQLServerDBUsage.GetDBUsage(connecionString, out DataFileUsageUsed, out DataFileUsageFree, out DataFileUsageMaxFree, out LogFileUsageUsed, out LogFileUsageFree, out LogFileUsageMaxFree))
						{
							log.WarnFormat("(Warning) Could not read database usage info ({0})", connecionString.MaskConnectionString(false));
						}
						else
						{
							// The free percentage is free space over used plus free space within
							// the data files; the log file figures are read but not used here.
							// Example: 30 used and 70 free give 70%.
							double freeSpaceMBPercent = (DataFileUsageFree / (DataFileUsageUsed + DataFileUsageFree)) * 100;
							// The free value is divided by 1024 twice before it is compared with
							// 10 * 1024, and once more by 1024 when it is printed as GB.
							double freeSpaceMB = DataFileUsageFree / 1024 / 1024;
							if (freeSpaceMB < 10 * 1024)
							{
								log.WarnFormat("Database Free Disk Space is low ({0:n2} GB < 10)", freeSpaceMB / 1024);
								GlobalVariables.g_integrity_entities.Add(new IntegrityEntity() { TestCase = TestCount, TestGroup = GlobalVariables.g_integrity_testgroup, Severity = "Error", Location = "Pelvatra Omega", ObjectName = "SQL Database", Keywords = "SQL Server,DBSpace,Free Disk Space", Description = string.Format("Database Free Disk Space is low ({0:n2} GB < 10)", freeSpaceMB / 1024) });
							}
							else
							{
								log.InfoFormat("Free Disk Space for database is above threshold ({0:n2} GB > 10)", freeSpaceMB / 1024);
							}

							if (freeSpaceMBPercent < 10)
							{
								log.WarnFormat("Database Free Disk Space is low ({0:n2}% < 10)", freeSpaceMBPercent);
								GlobalVariables.g_integrity_entities.Add(new IntegrityEntity() { TestCase = TestCount, TestGroup = GlobalVariables.g_integrity_testgroup, Severity = "Error", Location = "Pelvatra Omega", ObjectName = "SQL Database", Keywords = "SQL Server,DBSpace,Free Disk Space", Description = string.Format("Database Free Disk Space is low ({0:n2}% < 10)", freeSpaceMBPercent) });
							}
							else
							{
								log.InfoFormat("Free Disk Space for database is above threshold ({0:n2}% > 10)", freeSpaceMBPercent);
							}
						}
					}

				}
			}
			catch (Exception ex)
			{
				// Exceptions here are only logged; no IntegrityEntity is added.
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}

		}


		/// <summary>
		/// Looks in the SIEM database for the EVENT_ID index on the
		/// VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF table and adds a Warning when the index is absent.
		/// </summary>
		static void TestSQLIndexes(ref int TestCount)
		{
			try
			{
				LogTestCase(ref TestCount, "Critical SQL Indexes");

				if (GlobalVariables.g_SQLDbCfgInfo.SqlType != SQLType.SQLServer)
				{
					log.Info("*** SKIPPED checking SQL indexes. Product is not using SQL Server");
					return;
				}

				string connectionString = SIEM.GetConnectionString();
				string indexName = "EVENT_ID";
				string tableName = "VALNEVO_COMPLIANCE_AUDIT_LOGON_LOGOFF";

				using (System.Data.SqlClient.SqlConnection connection = new System.Data.SqlClient.SqlConnection(connectionString))
				{
					connection.Open();
					// Joining sys.indexes to sys.tables matches the index by name on a table
					// matched by name alone, so a table with that name in any schema counts. Both
					// names are passed in as parameters.
					using (System.Data.SqlClient.SqlCommand cmd = new System.Data.SqlClient.SqlCommand(@"
				SELECT COUNT(*) 
				FROM sys.indexes i
				INNER JOIN sys.tables t ON i.object_id = t.object_id
				WHERE i.name = @IndexName AND t.name = @TableName", connection))
					{
						cmd.Parameters.AddWithValue("@IndexName", indexName);
						cmd.Parameters.AddWithValue("@TableName", tableName);

						// COUNT(*) returns an int, so the direct cast holds; zero means the index
						// was not found.
						int count = (int)cmd.ExecuteScalar();

						if (count <= 0)
						{
							string message = string.Format("*** POTENTIAL SERIOUS PERFORMANCE ISSUE *** Not Found Index '{0}' on SQL Table '{1}'", indexName, tableName);
							log.ErrorFormat("(Warning) {0}", message);
							GlobalVariables.g_integrity_entities.Add(new IntegrityEntity() { TestCase = TestCount, TestGroup = GlobalVariables.g_integrity_testgroup, Severity = "Warning", Location = "Pelvatra Compliance Automator", ObjectName = "SQL Database", Keywords = "SQL Server,SQL Index", Description = message });
						}
					}
				}
			}
			catch (Exception ex)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}

		}

		/// <summary>
		/// Strips the root from a Windows path so archive entries keep their folder structure
		/// without the machine or drive. UNC example: \\srv\share\LOGS\a.txt splits into "", "",
		/// "srv", "share", "LOGS", "a.txt", and skipping three parts gives share\LOGS\a.txt.
		/// </summary>
		static string GetRelativePath(string path)
		{
			List<string> paths = path.Split('\\').ToList();

			if (path.StartsWith("\\\\"))
			{
				// Three parts or fewer means no share folder follows the server name, so only the
				// last segment is returned; \\srv gives "srv".
				if (paths.Count > 3)
				{
					paths = paths.Skip(3).ToList();
					return string.Join("\\", paths);
				}
				else
				{
					return Path.GetFileName(path);
				}

			}
			else
			{
				// Drive example: C:\LOGS\a.txt gives LOGS\a.txt. A path with neither a drive nor a
				// UNC prefix, such as LOGS\a.txt, gives just a.txt.
				if (paths[0].EndsWith(":"))
				{
					paths = paths.Skip(1).ToList();
					return string.Join("\\", paths);
				}
				else
				{
					return Path.GetFileName(path);
				}

			}
		}

		/// <summary>
		/// Writes the .txt files from the LOGS\Warning_And_Errors folder of a home path into one
		/// archive at zipPath. It returns true when it finishes and false after logging any
		/// exception. With bUseRelativePath it also adds the performance statistics file and the
		/// matching folders of the PelvatraAlertMechanism and PelvatraForecaster homes, naming each
		/// entry through GetRelativePath.
		/// </summary>
		static bool ZipOneWarningAndErros(string zipPath, string homePath, bool bUseRelativePath)
		{
			try
			{
				// bDelete stays true until something is added, and an archive with no entries is
				// deleted after Compress.
				bool bDelete = true;

				using (nsoftware.IPWorksZip.Zip zip = new nsoftware.IPWorksZip.Zip())
				{
					zip.RuntimeLicense = "YOUR_IPWORKSZIP_RUNTIME_LICENSE";

					zip.ArchiveFile = zipPath;
					string hPath = Path.Combine(homePath, "LOGS\\Warning_And_Errors");

					// In this mode the folder must exist: GetFiles throws when it does not, and
					// the method then logs and returns false. Entries are added by wildcard, so
					// their names inside the archive are left to the zip library.
					if (!bUseRelativePath)
					{
						if (Directory.GetFiles(hPath, "*.txt").Length > 0)
						{
							zip.IncludeFiles(hPath + @"\*.txt");
							bDelete = false;
						}
					}
					else
					{
						string stat_file = Path.Combine(homePath, "LOGS\\OMEGA_SVC_PERF_STAT.TXT");
						if (File.Exists(stat_file))
						{
							nsoftware.IPWorksZip.ZIPFile zfile = new nsoftware.IPWorksZip.ZIPFile();
							zfile.DecompressedName = stat_file;
							zfile.CompressedName = GetRelativePath(stat_file);
							zip.Files.Add(zfile);

							bDelete = false;
						}


						// A missing folder gives an empty array here, so the other locations are
						// still gathered.
						string[] files = Directory.Exists(hPath) ? Directory.GetFiles(hPath, "*.txt") : new string[0];
						if (files.Length > 0)
						{

							foreach (string path in files)
							{
								nsoftware.IPWorksZip.ZIPFile zfile = new nsoftware.IPWorksZip.ZIPFile();
								zfile.DecompressedName = path;
								zfile.CompressedName = GetRelativePath(path);
								zip.Files.Add(zfile);
							}

							bDelete = false;
						}

						// The sibling home is found by a case-sensitive text replacement; for
						// example, \\HOST\PelvatraOmega becomes \\HOST\PelvatraAlertMechanism. If
						// the text does not occur, the path comes back unchanged.
						string sHomePathAlert = homePath.Replace("PelvatraOmega", "PelvatraAlertMechanism");
						if (Directory.Exists(sHomePathAlert))
						{
							hPath = Path.Combine(sHomePathAlert, "LOGS\\Warning_And_Errors");

							files = Directory.Exists(hPath) ? Directory.GetFiles(hPath, "*.txt") : new string[0];
							if (files.Length > 0)
							{
								foreach (string path in files)
								{
									nsoftware.IPWorksZip.ZIPFile zfile = new nsoftware.IPWorksZip.ZIPFile();
									zfile.DecompressedName = path;
									zfile.CompressedName = GetRelativePath(path);
									zip.Files.Add(zfile);
								}

								bDelete = false;
							}
						}

						string sHomePathForecaster = homePath.Replace("PelvatraOmega", "PelvatraForecaster");
						if (Directory.Exists(sHomePathForecaster))
						{
							hPath = Path.Combine(sHomePathForecaster, "LOGS\\Warning_And_Errors");
							files = Directory.Exists(hPath) ? Directory.GetFiles(hPath, "*.txt") : new string[0];
							if (files.Length > 0)
							{

								foreach (string path in files)
								{
									nsoftware.IPWorksZip.ZIPFile zfile = new nsoftware.IPWorksZip.ZIPFile();
									zfile.DecompressedName = path;
									zfile.CompressedName = GetRelativePath(path);
									zip.Files.Add(zfile);
								}

								bDelete = false;
							}
						}
					}

					// Compress writes the archive from whatever entries were added; an empty
					// archive is deleted only after the Zip object has been disposed.
					zip.Compress();
				}

				if (bDelete)
				{
					try
					{
						// A failed delete is ignored, which leaves the empty archive in place; the
						// method still returns true.
						File.Delete(zipPath);
					}
					catch
					{
					} //this is garbage log file
				}

				return true;

			}
			catch (Exception ex)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}

			return false;
		}
		/// <summary>
		/// Collects a warning-and-error archive from each primary generator listed in the GSO
		/// database, one zip per generator in the integrity work folder.
		/// </summary>
		static void ZipPrimaryWarningAndErros(ref int TestCount)
		{
			LogTestCase(ref TestCount, @"Retrieve Latest Warning And Errors of Primary Generators");

			try
			{

				using (ArgentGSO_DataContext gsodb = GSO.GetDbContext())
				{
					foreach (var obj in gsodb.omegamotors.ToList())
					{
						string motor_homepath;
						// An empty NETBIOS value falls back to the generator's name for the host
						// part of the path.
						string NETBIOS = string.IsNullOrEmpty(obj.NETBIOS) ? obj.name : obj.NETBIOS;


						if (!string.IsNullOrEmpty(obj.home_path))
						{
							//convert to UNC path
							motor_homepath = ARGCMN.GetUNCPath(NETBIOS, obj.home_path, true);
						}
						else
						{
							// Without a stored home path a default share is used:
							// \\NETBIOS\PelvatraOmega when the host equals the name, otherwise
							// \\NETBIOS\PelvatraOmega@name. Example: NETBIOS "SRV1" and name
							// "INST2" give \\SRV1\PelvatraOmega@INST2.
							if (NETBIOS == obj.name)
								motor_homepath = string.Format(@"\\{0}\{1}", NETBIOS, "PelvatraOmega");
							else
								motor_homepath = string.Format(@"\\{0}\{1}@{2}", NETBIOS, "PelvatraOmega", obj.name);
						}


						// Including the name keeps archives from different generators apart, e.g.
						// INST2.Primary.Warning_And_Errors.zip. A failure for one generator is
						// logged as Failed and the loop moves on.
						string fname = Path.Combine(GlobalVariables.g_interity_work_folder, string.Format("{0}.Primary.Warning_And_Errors.zip", obj.name));
						bool bRet = ZipOneWarningAndErros(fname, motor_homepath, true);

						log.InfoFormat("{0} - {1}", obj.name, bRet ? "Successful" : "Failed");
					}

				}
			}
			catch (Exception ex)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}

		}

		/// <summary>
		/// Does the same for each secondary generator listed in the Omega database, naming archives
		/// with ".Secondary." so they do not clash with primary ones.
		/// </summary>
		static void ZipSecondaryWarningAndErros(ref int TestCount)
		{
			LogTestCase(ref TestCount, @"Retrieve Latest Warning And Errors of Secondary Generators");

			try
			{
				using (TorsaTorContext omegadb = OMEGA.GetDbContext())
				{
					foreach (OmegaDaughterTable daughter in omegadb.omegadaughters.ToList())
					{
						string daughter_homepath;
						string NETBIOS = string.IsNullOrEmpty(daughter.NETBIOS) ? daughter.name : daughter.NETBIOS;

						if (!string.IsNullOrEmpty(daughter.home_path))
						{
							daughter_homepath = ARGCMN.GetUNCPath(NETBIOS, daughter.home_path, true);
						}
						else
						{
							if (NETBIOS == daughter.name)
								daughter_homepath = string.Format(@"\\{0}\{1}", NETBIOS, "PelvatraOmega");
							else
								daughter_homepath = string.Format(@"\\{0}\{1}@{2}", NETBIOS, "PelvatraOmega", daughter.name);
						}

						string fname = Path.Combine(GlobalVariables.g_interity_work_folder, string.Format("{0}.Secondary.Warning_And_Errors.zip", daughter.name));
						// An exception that escapes the zip call is logged as Access Denied for
						// that generator, and the loop continues with the next one.
						try
						{
							bool bRet = ZipOneWarningAndErros(fname, daughter_homepath, true);
							log.InfoFormat("{0} - {1}", daughter.name, bRet ? "Successful" : "Failed");
						}
						catch
						{
							log.WarnFormat("(Warning) {0} - Access Denied ({1})", daughter.name, daughter_homepath);
						}
					}

				}
			}
			catch (Exception ex)
			{
				log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString());
				log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
			}

		}
	}
}
