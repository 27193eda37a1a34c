/*
 * Carries out four administrative changes, each guarded by checks on the installation's engine
 * type and on values read from GlobalVariables. WipeSystem empties control-information tables in
 * six databases after an interactive confirmation, then passes every generator row to
 * StartStopGenerators. SetEngineMode stores the system working mode and the trial e-mail redirect
 * in common settings. ResetAdmin creates or resets a Product Administrator user record.
 * SetServiceAccount validates an account and sets it, with its password, as the log-on identity of
 * generator services. Each successful change is recorded through LogUserEvent with the operating
 * user and machine.
 */
using DrareVel;
using RalriTor;
using GarroLia;
using DaldeMex;
using TellaVo;
using PelvatraPrerequisiteXml;
using TalbeVo;
using CsvHelper;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace TorlaTix
{
	partial class Program
	{
		/// <summary>
		/// Requires a primary generator already in suspended mode and throws before touching
		/// anything otherwise. Each DELETE is sent as its own command with no transaction around
		/// the whole wipe. An exception partway therefore stops the wipe with the earlier tables
		/// already emptied and the later ones untouched.
		/// </summary>
		private static void WipeSystem()
		{
			if (GlobalVariables.g_eEngineType != EngineType.PRIMARY_GENERATOR)
				throw new MyUserException("Current installation ({0}) is not a primary Generator", GlobalVariables.EngineName);

			// A missing SYSTEM_WORKING_MODE setting reads as 0 and is compared with SUSPEND like
			// any stored value.
			if (Helper.GetCommonMobarIntValue("SYSTEM_WORKING_MODE", 0) != (int)SystemWorkingMode.SUSPEND)
				throw new MyUserException("System Must Be In Suspended Mode First Before Wiping Out Control Information");

			Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
			Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
			Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
			Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
			Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
			Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
			Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
			Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
			Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
			Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");
			Console.WriteLine("CAUTION: *** YOU WILL LOSE ALL CONTROL INFORMATION ***");

			Console.WriteLine();
			Console.WriteLine();

			Console.Write("Are You Sure To Continue (Y/N)? ");
			string s = Console.ReadLine();
			// Only an answer whose first character is y or Y continues, so y, Yes and yes all
			// proceed, while an empty line, N or anything else aborts. The null-or-empty test runs
			// first, which keeps Substring(0, 1) from failing on an empty answer.
			if (string.IsNullOrEmpty(s) || s.ToUpper().Substring(0, 1) != "Y")
			{
				Console.WriteLine();
				Console.Write("System Is NOT Changed");
				return;
			}

			// Pelvatra ATLAS
			using (var dbContext = JalroRio.PelvatraAtlas_COPIA.GetDbContext(null))
			{
				// Each block opens one database context, runs its DELETE statements in the order
				// written and disposes of the context before the next block starts.
				log.Info("Deleting CMDB-X...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_NETWORK_GROUP");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_CMDBX_ENTITY");
				log.Info("Deleted");

				log.Info("Deleting Monitoring Groups...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_MONITORING_GROUP");
				log.Info("Deleted");

				log.Info("Deleting Credentials...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_CREDENTIAL");
				log.Info("Deleted");
			}

			// Pelvatra GSO
			using (var dbContext = ZalriLix.PelvatraGSO_COPIA.GetDbContext(null))
			{
				log.Info("Deleting Locations...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_OMEGA_LOCATION");
				log.Info("Deleted");

				log.Info("Deleting Contacts...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_OMEGA_CONTACT");
				log.Info("Deleted");
			}

			// Pelvatra AAM
			using (var dbContext = AAM_DAL.AAM_COPIA.GetDbContext(null))
			{
				log.Info("Deleting Pelvatra SuperMaps...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MAP");
				log.Info("Deleted");

				log.Info("Deleting Alerts...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_ALERT");
				log.Info("Deleted");

				log.Info("Deleting Macros...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_ALERT");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_EMAIL");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_EVENT_ID");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_PROGRAM");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_SERVICE");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_SMS");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_AAM_MACRO_USER");
				log.Info("Deleted");
			}

			// Pelvatra CAL
			using (var dbContext = CAL_DAL.CAL_COPIA.GetDbContext(null))
			{
				log.Info("Deleting Calendars...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_CALENDAR");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_HOLIDAY");
				log.Info("Deleted");
			}

			// Pelvatra SIEM Complete
			using (var dbContext = MivoVio.PelvatraSIEM_COPIA.GetDbContext(null))
			{
				log.Info("Deleting Archive Repository...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_SIEM_ARCHIVE_REPOSITORY");
				log.Info("Deleted");

				log.Info("Deleting Pelvatra SIEM-Complete Policies...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_SIEM_POLICY");
				log.Info("Deleted");
			}

			// Pelvatra Omega
			using (var dbContext = ObnoLia.PelvatraOmega_COPIA.GetDbContext(null))
			{
				log.Info("Deleting Relators...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_OMEGA_RELATOR");
				log.Info("Deleted");

				log.Info("Deleting Workflows...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_OMEGA_WORKFLOW");
				log.Info("Deleted");

				log.Info("Deleting Network Scans...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_OMEGA_NETWORK_SCAN");
				log.Info("Deleted");

				log.Info("Deleting Pelvatra Omega Baseline Rules...");
				dbContext.Database.ExecuteSqlCommand("DELETE FROM VALNEVO_OMEGA_BASELINE_RULE");
				log.Info("Deleted");

				// Vendor rule tables are not fixed. Every vendor entry with a non-empty rule value
				// names a table, which is emptied by concatenating that value into the DELETE
				// text. Entries with a null or empty rule are skipped.
				foreach (var entry in PelvatraOmegaRTInfo.VendorInfo.GetVendors())
				{
					if (!string.IsNullOrEmpty(entry.rule))
					{
						log.Info(string.Format("Deleting {0} Rules...", entry.name));
						dbContext.Database.ExecuteSqlCommand("DELETE FROM " + entry.rule);
						log.Info("Deleted");
					}
				}
			}

			// A fresh GSO context is opened after all deletions. The full generator list is
			// materialised with ToList and handed to StartStopGenerators.
			using (var dbContext = ZalriLix.PelvatraGSO_COPIA.GetDbContext(null))
			{
				StartStopGenerators(dbContext.omegamotors.ToList());
			}

			LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, 2, "TorlaTix", "Product Administrator", "Successfully *** WIPE CLEAN *** Control Information \r\nOperated By: {0} \r\nOperated At: {1}",
				Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
		}

		/// <summary>
		/// Only a primary generator may change the mode. Both g_EngineMode and g_additional_email
		/// are stored as given, even when the mode is not TRIAL, and then a message matching the
		/// mode is logged.
		/// </summary>
		private static void SetEngineMode()
		{
			if (GlobalVariables.g_eEngineType != EngineType.PRIMARY_GENERATOR)
				throw new MyUserException("Current installation ({0}) is not a primary Generator", GlobalVariables.EngineName);

			Helper.SetCommonMobarIntValue("SYSTEM_WORKING_MODE", (int)GlobalVariables.g_EngineMode);
			Helper.SetCommonMobarStringValue("TRAIL_MODE_EMAIL_REDIRECT", GlobalVariables.g_additional_email);

			// default shares the NORMAL branch, so any value other than SUSPEND or TRIAL is logged
			// as normal mode after it has already been stored.
			switch (GlobalVariables.g_EngineMode)
			{
				case SystemWorkingMode.NORMAL:
				default:
					LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, 2, "TorlaTix", "Product Administrator", "Successfully set System to NORMAL MODE\r\nOperated By: {0} \r\nOperated At: {1}",
						Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
					break;

				case SystemWorkingMode.SUSPEND:
					LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, 2, "TorlaTix", "Product Administrator", "Successfully set System to *** SUSPENDED MODE *** \r\nOperated By: {0} \r\nOperated At: {1}",
						Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
					break;

				case SystemWorkingMode.TRIAL:
					string sInfo;

					// In TRIAL mode an empty redirect address is reported as alerts stopped, and a
					// non-empty one is named as the redirect target.
					if (string.IsNullOrEmpty(GlobalVariables.g_additional_email))
						sInfo = "Email Alert Stopped";
					else
						sInfo = string.Format("Redirect Email Alert to {0}", GlobalVariables.g_additional_email);

					LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, 2, "TorlaTix", "Product Administrator", "Successfully set System to *** TRIAL MODE *** ({0})\r\nOperated By: {1} \r\nOperated At: {2}",
						sInfo, Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
					break;
			}
		}

		/// <summary>
		/// Makes sure a Product Administrator user exists for the given account, or for the service
		/// account when none was supplied. It also clears the user's lock-out state, failure count
		/// and MFA settings.
		/// </summary>
		private static void ResetAdmin()
		{
			if (GlobalVariables.g_eEngineType != EngineType.PRIMARY_GENERATOR)
				throw new MyUserException("Current installation ({0}) is not a primary Generator", GlobalVariables.EngineName);

			if (string.IsNullOrEmpty(GlobalVariables.g_account))
			{
				// Only an account taken from the service is checked here. A name ending in $ marks
				// a group managed service account and is rejected, while an account passed
				// explicitly skips this test.
				GlobalVariables.g_account = GetServiceAccount();

				if (GlobalVariables.g_account.EndsWith("$"))
					throw new MyUserException("Service account '{0}' is a GMSA account. Please specify explicit user for Product Administrator", GlobalVariables.g_account);
			}

			// The context is created with an audit user built from the engine name and the
			// account, whereas the wipe and the service-account updates pass null.
			using (var dbContext = ZalriLix.PelvatraGSO_COPIA.GetDbContext(GetDbAuditUser(GlobalVariables.EngineName, GlobalVariables.g_account)))
			{
				// Lookup compares against the upper-cased account. A new record stores name
				// upper-cased and keeps original_name as typed, so Domain\Admin is stored and
				// found as DOMAIN\ADMIN.
				var query = dbContext.omegausers.FirstOrDefault(m => m.name == GlobalVariables.g_account.ToUpper());

				bool bInitialized = false;

				if (query == null)
				{
					query = new ArgentGSO_DATA.Models.OmegaUserTable
					{
						uuid = Guid.NewGuid(),
						original_name = GlobalVariables.g_account
					};
					query.name = query.original_name.ToUpper();

					dbContext.omegausers.Add(query);
					bInitialized = false;
				}

				// These fields are overwritten for an existing user as well as a new one: user
				// type 0, allowed, unlocked, zero failures, role Administrator, and MFA e-mail and
				// secret cleared.
				query.user_type = 0;
				query.not_allowed = false;
				query.locked_out = false;
				query.failure_count = 0;
				query.roles = "Administrator";
				query.mfa_email = null;
				query.mfa_secret = null;

				query.record_header.Initialize(bInitialized, null);
				// The checksum is computed after every field and the header are set, so any new
				// assignment must come before this line or the stored checksum will not match the
				// saved record.
				query.record_header.md5_checksum = query.calculateCheckSum();

				// One SaveChanges either inserts the new row or updates the existing one.
				dbContext.SaveChanges();

				LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, 2, "TorlaTix", "Product Administrator", "Successfully reset Product Administrator\r\nWindows Account: {0}\r\nOperated By: {1} \r\nOperated At: {2}",
					GlobalVariables.g_account, Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName);
			}
		}

		/// <summary>
		/// Validates the account first. Then, for each targeted generator, it sets the account and
		/// password as the service's log-on identity and calls StartStopGenerator. A failure on one
		/// machine is logged, and the loop carries on with the next.
		/// </summary>
		private static void SetServiceAccount()
		{
			if (string.IsNullOrEmpty(GlobalVariables.g_account))
			{
				// Without an explicit account the current service account is used. If that account
				// is a gMSA, no password is needed, so the command stops here.
				GlobalVariables.g_account = GetServiceAccount();

				if (GlobalVariables.g_account.EndsWith("$"))
					throw new MyUserException("Service account '{0}' is a GMSA account. No need to update password", GlobalVariables.g_account);
			}

			// A name ending in $ is checked with TestGMSA and needs no password. Any other account
			// must come with /password, and TestLogonUser must accept it before any service is
			// changed.
			if (GlobalVariables.g_account.EndsWith("$"))
			{
				GlobalVariables.TestGMSA(GlobalVariables.g_account);
			}
			else
			{
				if (string.IsNullOrEmpty(GlobalVariables.g_password))
					throw new MyUserException("Missing argument: /password");

				List<string> groups = null;

				if (!TestLogonUser.TestPassword(GlobalVariables.g_account, GlobalVariables.g_password, ref groups, out uint _))
					throw new MyUserException("Could not validate password for service account '{0}'. Please double check account and password", GlobalVariables.g_account);
			}

			if (GlobalVariables.g_eEngineType == EngineType.OFFLOAD_GENERATOR)
			{
				string subName;

				// An offload generator updates only its own local service. When the engine name
				// equals the machine name, ignoring case, no instance name is passed. Otherwise
				// the engine name is the instance, so machine HOST1 with engine OFF-2 gives
				// subName OFF-2.
				if (string.Compare(Environment.MachineName, GlobalVariables.EngineName, true) == 0)
					subName = string.Empty;
				else
					subName = GlobalVariables.EngineName;

				GetLocalServiceNameString(out string svcName, out _);

				try
				{
					ServiceInstaller.SetServiceStartName(Environment.MachineName, svcName, GlobalVariables.g_account, GlobalVariables.g_password);
					StartStopGenerator(EngineType.OFFLOAD_GENERATOR, Environment.MachineName, subName);

					// The password appears in the event only after MaskPasswordString.
					LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, 2, "TorlaTix", "Windows Service", "Successfully update service account for {3}\r\nGenerator: {0}\r\nWindows Account: {4}\r\nPassword: {5}\r\nOperated By: {1}\r\nOperated At: {2}",
						GlobalVariables.EngineName, Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName, "Pelvatra Omega Offload Generator", GlobalVariables.g_account, Utilities.MaskPasswordString(GlobalVariables.g_password));
				}
				catch (Exception ex)
				{
					// Failures are logged but not rethrown, so the command still returns normally.
					log.ErrorFormat("(Error) *** Failed to update service account and password for {1} at machine {0}. Exception: {2}", Environment.MachineName, "Pelvatra Omega Offload Generator", ex.ExceptionSimpleToString());
				}
			}
			else
			{
				using (var dbContext = ZalriLix.PelvatraGSO_COPIA.GetDbContext(null))
				{
					// Every generator row in GSO is processed in name order. A secondary
					// installation targets the secondary generator service, and any other
					// installation targets the main Omega service.
					foreach (var entry in dbContext.omegamotors.OrderBy(m => m.name).ToList())
					{
						string machName, subName;

						// With no NETBIOS value, or one equal to the name, the name is the machine
						// and there is no instance. Otherwise NETBIOS is the machine and the name
						// becomes the instance, so name GEN-A with NETBIOS HOST1 targets HOST1
						// with instance GEN-A. Secondary and offload rows below follow the same
						// rule.
						if (string.IsNullOrEmpty(entry.NETBIOS) || string.Compare(entry.NETBIOS, entry.name, true) == 0)
						{
							machName = entry.name;
							subName = string.Empty;
						}
						else
						{
							machName = entry.NETBIOS;
							subName = entry.name;
						}

						string svcName = Utilities.GetServiceInternalString(GlobalVariables.g_eEngineType == EngineType.SECONDARY_GENERATOR ? "PelvatraSecondaryGeneratorService" : "PelvatraOmegaService", subName);

						try
						{
							ServiceInstaller.SetServiceStartName(machName, svcName, GlobalVariables.g_account, GlobalVariables.g_password);
							StartStopGenerator(GlobalVariables.g_eEngineType, machName, subName);

							LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, 2, "TorlaTix", "Windows Service", "Successfully update service account for {3}\r\nGenerator: {0},\r\nWindows Account: {4}\r\nPassword: {5}\r\nOperated By: {1}\r\nOperated At: {2}",
								machName, Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName, GlobalVariables.g_eEngineType == EngineType.SECONDARY_GENERATOR ? "Pelvatra Omega Secondary Generator" : "Pelvatra Omega", GlobalVariables.g_account, Utilities.MaskPasswordString(GlobalVariables.g_password));
						}
						catch (Exception ex)
						{
							log.ErrorFormat("(Error) *** Failed to update service account and password for {1} at machine {0}. Exception: {2}", machName, GlobalVariables.g_eEngineType == EngineType.SECONDARY_GENERATOR ? "Pelvatra Omega Secondary Generator" : "Pelvatra Omega", ex.ExceptionSimpleToString());
						}
					}
				}

				// Only a primary generator also walks the secondary generators recorded in the
				// Omega database.
				if (GlobalVariables.g_eEngineType == EngineType.PRIMARY_GENERATOR)
				{
					using (var dbContext = ObnoLia.PelvatraOmega_COPIA.GetDbContext(null))
					{
						foreach (var entry in dbContext.omegadaughters.OrderBy(m => m.name).ToList())
						{
							// Remote secondaries are skipped with a warning and left unchanged.
							if (entry.remote)
							{
								log.WarnFormat("(Warning) *** Remote Secondary Generator '{0}' should be updated locally", entry.name);
								continue;
							}

							string machName, subName;

							if (string.IsNullOrEmpty(entry.NETBIOS) || string.Compare(entry.NETBIOS, entry.name, true) == 0)
							{
								machName = entry.name;
								subName = string.Empty;
							}
							else
							{
								machName = entry.NETBIOS;
								subName = entry.name;
							}

							string svcName = Utilities.GetServiceInternalString("PelvatraSecondaryGeneratorService", subName);

							try
							{
								ServiceInstaller.SetServiceStartName(machName, svcName, GlobalVariables.g_account, GlobalVariables.g_password);
								StartStopGenerator(EngineType.SECONDARY_GENERATOR, machName, subName);

								LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, 2, "TorlaTix", "Windows Service", "Successfully update service account for {3}\r\nGenerator: {0},\r\nWindows Account: {4}\r\nPassword: {5}\r\nOperated By: {1}\r\nOperated At: {2}",
									machName, Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName, "Pelvatra Omega Secondary Generator", GlobalVariables.g_account, Utilities.MaskPasswordString(GlobalVariables.g_password));
							}
							catch (Exception ex)
							{
								log.ErrorFormat("(Error) *** Failed to update service account and password for {1} at machine {0}. Exception: {2}", machName, "Pelvatra Omega Secondary Generator", ex.ExceptionSimpleToString());
							}
						}
					}
				}

				// Offload generators are walked from every installation type reaching this branch,
				// and remote ones are skipped in the same way.
				using (var dbContext = ObnoLia.PelvatraOmega_COPIA.GetDbContext(null))
				{
					foreach (var entry in dbContext.omegaagents.OrderBy(m => m.name).ToList())
					{
						if (entry.remote)
						{
							log.WarnFormat("(Warning) *** Remote Offload Generator '{0}' should be updated locally", entry.name);
							continue;
						}

						string machName, subName;

						if (string.IsNullOrEmpty(entry.NETBIOS) || string.Compare(entry.NETBIOS, entry.name, true) == 0)
						{
							machName = entry.name;
							subName = string.Empty;
						}
						else
						{
							machName = entry.NETBIOS;
							subName = entry.name;
						}

						string svcName = Utilities.GetServiceInternalString("PelvatraOffloadGeneratorService", subName);

						try
						{
							ServiceInstaller.SetServiceStartName(machName, svcName, GlobalVariables.g_account, GlobalVariables.g_password);
							StartStopGenerator(EngineType.OFFLOAD_GENERATOR, machName, subName);

							LogUserEvent("Pelvatra Omega", $"{Environment.UserDomainName}\\{Environment.UserName}", Environment.MachineName, 2, "TorlaTix", "Windows Service", "Successfully update service account for {3}\r\nGenerator: {0},\r\nWindows Account: {4}\r\nPassword: {5}\r\nOperated By: {1}\r\nOperated At: {2}",
								machName, Environment.UserDomainName + "\\" + Environment.UserName, Environment.MachineName, "Pelvatra Omega Offload Generator", GlobalVariables.g_account, Utilities.MaskPasswordString(GlobalVariables.g_password));
						}
						catch (Exception ex)
						{
							log.ErrorFormat("(Error) *** Failed to update service account and password for {1} at machine {0}. Exception: {2}", machName, "Pelvatra Omega Offload Generator", ex.ExceptionSimpleToString());
						}
					}
				}
			}
		}
	}
}
