/*
 * Prepares the shared SQL databases at setup time. Four stores must pass CheckDatabase, in a fixed
 * order, or MyUserException stops the run. For the NORMAL service type, this engine's row is then
 * added or refreshed, and engine rows whose cluster differs are given the cluster name. A daughter
 * install returns at that point. Otherwise bundled definitions are read from JSON files, one
 * try/catch per file, so a failing file is logged and skipped while later files still load. With
 * bResetData, ClearObjectDB runs before each refill and fixed defaults are written; without it,
 * bundled entries are merged by uuid or name.
 */
#region Using Directives

using System;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;
using System.Net.Http.Headers;
using System.Globalization;
using System.Reflection;
using System.Xml.Schema;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Collections.Generic;

using Newtonsoft.Json;
using log4net;

using AOF_DATA.Models;
using AOF_DAL;

using AAM_DATA;
using AAM_DATA.Models;
using ConfigTable = AAM_DATA.Models.ConfigTable;
using AAM_DAL;

using CAL_DATA;
using CAL_DATA.Models;
using CAL_DAL;

using QuaroVia;
using QuaroVia.Models;
using JalroRio;

using ArgentGSO_DATA;
using ArgentGSO_DATA.Models;
using ZalriLix;

using NorveNex;
using NorveNex.Models;
using MivoVio;

using DrareVel;
using NorriTix;
using TalbeVo;


using AAMCommon;

using nsoftware.IPWorksZip;

#endregion

namespace CalneNia
{
	public static partial class OmegaSetupCore
	{
		/// <summary>
		/// bResetData chooses between refill and merge. Refill calls ClearObjectDB, inserts every
		/// bundled row and writes fixed defaults. Merge inserts only bundled entries not found by
		/// uuid or name and marks found ones as bundled. bOmegaDaughter limits the run to the
		/// database checks and engine registration. Exceptions from the checks reach the caller,
		/// while exceptions inside each seeding block are logged and swallowed.
		/// </summary>
		private static void PrepareShareDatabase(bool bResetData, bool bOmegaDaughter)
		{
			// Offset added to g_OrgProgessPer at every progress call. Neither value changes inside
			// this method, so every call passes the same figure: with g_OrgProgessPer at 40, each
			// report is 41.
			const int vl = 1;

			// The delegate is optional, so every report is guarded by a null check. This first
			// call passes a format string and its argument; every later call passes only a number.
			if (GlobalVariables.g_fnShowProgress != null)
			{
				GlobalVariables.g_fnShowProgress(0, "Preparing Pelvatra Alert Mechanism SQL database ({0})...", new object[] { "Pelvatra Alert Mechanism" });
			}
			// The first false result throws, so later stores are not checked and nothing below
			// runs. The exception message names the store that failed.
			if (!AAM_DAL.AAM_COPIA.CheckDatabase())
			{
				throw new MyUserException("Failed to prepare {0} database", "Pelvatra Alert Mechanism");
			}
			if (!JalroRio.PelvatraAtlas_COPIA.CheckDatabase())
			{
				throw new MyUserException("Failed to prepare Pelvatra Atlas database");
			}
			if (!CAL_DAL.CAL_COPIA.CheckDatabase())
			{
				throw new MyUserException("Failed to prepare Pelvatra Calendar database");
			}
			if (!ZalriLix.PelvatraGSO_COPIA.CheckDatabase())
			{
				throw new MyUserException("Failed to prepare Pelvatra GSO database");
			}

			// Engine registration happens only for the NORMAL service type. For other types the
			// engine row is not created or refreshed and the cluster name is not applied.
			if (GlobalVariables.g_eAAMServiceType == AAMServiceType.NORMAL)
			{
				// Engines are looked up by name, not uuid. A reinstall with the same EngineName
				// therefore reuses the stored row and keeps its uuid.
				OmegaMotorTable adEngine = ZalriLix.PelvatraGSO_COPIA.Get<OmegaMotorTable>(e => e.name == GlobalVariables.EngineName);
				if (adEngine == null)
				{
					// A new row gets a fresh GUID and a snapshot of this machine: host name,
					// install path, entry assembly version, time zone, location and DR flag.
					adEngine = new OmegaMotorTable();
					adEngine.uuid = Guid.NewGuid();
					adEngine.name = GlobalVariables.EngineName;
					// New engines start with weight 100. The update branch below leaves weight as
					// stored.
					adEngine.weight = 100;
					adEngine.NETBIOS = Environment.MachineName;
					adEngine.home_path = GlobalVariables.g_OmegaInstallPath;
					adEngine.version = Assembly.GetEntryAssembly().GetName().Version.ToString();
					adEngine.status = (int)RemoteAppStatus.NotRunning;
					adEngine.TZ = TimeZoneInfo.Local.DisplayName;
					adEngine.use_dst = TimeZoneInfo.Local.SupportsDaylightSavingTime;
					// Offset from UTC in whole minutes at this moment, so any daylight saving in
					// effect is included. UTC+05:30 gives 330 and UTC-05:00 gives -300. The int
					// cast drops any fractional minutes.
					adEngine.tz_bias = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes;
					adEngine.location = GlobalVariables.ComputerLocation;
					adEngine.dr_backup_engine = GlobalVariables.g_bDR;

					adEngine.status = (int)RemoteAppStatus.NotRunning;
					adEngine.running = false;
					adEngine.active = false;
					// The new row gets an initial UTC heartbeat instead of the type's default
					// date, alongside the stopped, inactive and not-running flags.
					adEngine.heartbeat = DateTime.UtcNow;

					ZalriLix.PelvatraGSO_COPIA.Add<OmegaMotorTable>(adEngine);
				}
				else
				{
					// For an existing row only the install path, entry assembly version and DR
					// flag are refreshed. Name, weight, time zone, location and status stay as
					// stored.
					ZalriLix.PelvatraGSO_COPIA.Update<OmegaMotorTable>((context, m) =>
					{
						m.home_path = GlobalVariables.g_OmegaInstallPath;
						m.version = Assembly.GetEntryAssembly().GetName().Version.ToString();
						m.dr_backup_engine = GlobalVariables.g_bDR;
					}, e => e.name == GlobalVariables.EngineName);
				}
				string ClusterName;
				// A null or empty g_ClusterName falls back to a fixed default name, so ClusterName
				// is never empty in the update below.
				if (string.IsNullOrEmpty(GlobalVariables.g_ClusterName))
				{
					ClusterName = "Pelvatra Advanced Clustering";
				}
				else
				{
					ClusterName = GlobalVariables.g_ClusterName;
				}
				// The predicate selects every engine row whose cluster differs, not only this
				// engine's row, so other engines' rows are included too. Rows that already carry
				// this name are not selected.
				ZalriLix.PelvatraGSO_COPIA.Update<OmegaMotorTable>((context, e) =>
				{
					e.cluster = ClusterName;
				}, e => (e.cluster != ClusterName));
			}

			// This report runs for daughter installs too, since it comes before the early return.
			if (GlobalVariables.g_fnShowProgress != null)
			{
				GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
			}

			// A daughter install stops here. No bundled definitions, demo objects, maps, location
			// or config keys are written.
			if (bOmegaDaughter)
			{
				return;
			}

			#region GSO
			// On reset, ClearObjectDB runs for engines, event console, entities, alerts and macro
			// programs in one batch. AlertTable is handled here, so the alert sections below
			// insert their bundled rows without their own ClearObjectDB call. The macro definition
			// tables further down each get a separate call.
			if (bResetData)
			{
				ZalriLix.PelvatraGSO_COPIA.ClearObjectDB<OmegaMotorTable>();
				AAM_DAL.AAM_COPIA.ClearObjectDB<EventConsoleTable>();
				JalroRio.PelvatraAtlas_COPIA.ClearObjectDB<EntityTable>();
				AAM_DAL.AAM_COPIA.ClearObjectDB<AlertTable>();
				AAM_DAL.AAM_COPIA.ClearObjectDB<MacroProgramTable>();
				if (GlobalVariables.g_fnShowProgress != null)
				{
					GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
				}

				// This call sits outside the try block, so it runs even when gso.json then fails
				// to read or parse; that failure is only logged.
				ZalriLix.PelvatraGSO_COPIA.ClearObjectDB<OmegaGSOTable>();
				try
				{
					// If the text deserializes to null (for example the JSON literal null),
					// ForEach throws NullReferenceException. The catch below logs it and nothing
					// is inserted.
					List<OmegaGSOTable> listObjects = JsonConvert.DeserializeObject<List<OmegaGSOTable>>(ReadJsonText("AAM", "gso.json"));

					using (var context = ZalriLix.PelvatraGSO_COPIA.GetDbContext())
					{
						listObjects.ForEach(m =>
						{
							// Each header is initialized before its checksum is computed, so
							// calculateCheckSum runs on the initialized header. RowVersion is
							// cleared afterwards, so any value carried in the JSON is not sent
							// with the insert.
							m.record_header.Initialize(true);
							m.record_header.md5_checksum = m.calculateCheckSum();
                            m.RowVersion = null;
						});
						// All GSO rows go in with a single SaveChanges. The count is logged only
						// after that call returns.
						context.omegagsos.AddRange(listObjects);
						context.SaveChanges();

						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted GSO Definitions (record count: {0})", listObjects.Count()));
					}
				}
				catch (Exception err)
				{
					// The error is only logged. The calendar section runs next whether or not the
					// GSO rows were saved.
					log.Error(err.ToString());
				}
			}
			#endregion

			#region Calendar
			if (GlobalVariables.g_fnShowProgress != null)
			{
				GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
			}
			try
			{
				// Holiday rows are stamped and marked bundled before the reset/merge branch, so
				// both paths insert rows in the same prepared state.
				List<HolidayTable> listObjects = JsonConvert.DeserializeObject<List<HolidayTable>>(ReadJsonText("AAM", "holiday.json"));
				listObjects.ForEach(m =>
				{
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });
				// Parsing and stamping come first, and ClearObjectDB sits inside the try after
				// them. A holiday.json that cannot be read therefore leaves the holiday table as
				// it was, even on reset.
				if (bResetData)
				{
					CAL_DAL.CAL_COPIA.ClearObjectDB<HolidayTable>();
					using (var context = CAL_DAL.CAL_COPIA.GetDbContext())
					{
						context.holidays.AddRange(listObjects);
						context.SaveChanges();

						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted Holiday Definitions (record count: {0})", listObjects.Count()));
					}
				}
				else
				{
					using (var context = CAL_DAL.CAL_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							// An existing row matches on either uuid or name. Example: the file
							// has holiday "A" with uuid U1 and the table has "A" with uuid U2. The
							// name matches, so nothing is added; the stored row keeps U2 and all
							// its fields and only gains bundled = true.
							HolidayTable adExisting = context.holidays.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								// SaveChanges runs per entry, so each saved entry is visible to
								// the query for the next one. If the file lists the same name
								// twice, the second finds the first and is not inserted. Entries
								// saved before a later exception stay saved.
								context.holidays.Add(entry);
								context.SaveChanges();
							}
							else
							{
								// Stored rows are never overwritten from the file; the only change
								// is turning bundled on. SaveChanges is skipped when the flag is
								// already set.
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				log.Error(err.ToString());
			}

			if (GlobalVariables.g_fnShowProgress != null)
			{
				GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
			}
			try
			{
				// This block follows the holiday pattern for calendar.json and the calendars set.
				// The two blocks share no state, so one can fail while the other loads.
				List<CalendarTable> listObjects = JsonConvert.DeserializeObject<List<CalendarTable>>(ReadJsonText("AAM", "calendar.json"));
				listObjects.ForEach(m =>
				{
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

				if (bResetData)
				{
					// On reset, ClearObjectDB<CalendarTable> runs only after calendar.json has
					// been parsed and stamped.
					CAL_DAL.CAL_COPIA.ClearObjectDB<CalendarTable>();
					using (var context = CAL_DAL.CAL_COPIA.GetDbContext())
					{
						context.calendars.AddRange(listObjects);
						context.SaveChanges();

                        MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted Calendar Definitions (record count: {0})", listObjects.Count()));
                    }
				}
				else
				{
					using (var context = CAL_DAL.CAL_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							// The lookup checks the calendars set only, so a calendar may share a
							// name with a holiday without matching it.
							CalendarTable adExisting = context.calendars.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.calendars.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				log.Error(err.ToString());
			}
			#endregion

			#region Atlas
			if (GlobalVariables.g_fnShowProgress != null)
			{
				GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
			}
			// Known application rows are written only on reset; a merge run adds none of them.
			if (bResetData)
			{
				JalroRio.PelvatraAtlas_COPIA.ClearObjectDB<OmegaKnownApplicationTable>();
				using (var adContext = JalroRio.PelvatraAtlas_COPIA.GetDbContext())
				{
					// Four fixed names, each with a new GUID, so every reset produces different
					// uuids for the same names.
					foreach (string appName in new string[] { "IIS", "Exchange", "SQL Server", "Oracle" })
					{
						OmegaKnownApplicationTable adApp = new OmegaKnownApplicationTable
						{
							uuid = Guid.NewGuid(),
							name = appName
						};
						adApp.record_header.Initialize(true);
						adApp.record_header.md5_checksum = adApp.calculateCheckSum();
						adContext.omegaknownapplications.Add(adApp);
					}
					// One SaveChanges stores all four rows after they are added.
					adContext.SaveChanges();
				}
			}

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// Monitoring groups are read from the "Atlas" group of JSON files; every other
				// seeding block in this method reads from "AAM".
				List<MonitoringGroupTable> listObjects = JsonConvert.DeserializeObject<List<MonitoringGroupTable>>(ReadJsonText("Atlas", "mgroup.json"));
				listObjects.ForEach(m =>
                {
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });
                if (bResetData)
				{
					JalroRio.PelvatraAtlas_COPIA.ClearObjectDB<MonitoringGroupTable>();
					using (var context = JalroRio.PelvatraAtlas_COPIA.GetDbContext())
					{
						context.monitoringgroups.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Definitions (record count: {1})", "Monitoring Group", listObjects.Count()));

						// After the bundled groups are saved, a demo group with this fixed name is
						// either created or, if the file supplied one, reused. In both cases its
						// node list becomes this machine's name.
						const string NameToCreate = "&MG_DEMO";
						MonitoringGroupTable mGroup = context.monitoringgroups.Where(s => s.name == NameToCreate).FirstOrDefault();
						if (mGroup == null)
						{
							// A new demo group gets a fresh GUID and a header initialized with
							// true like the seeded rows. Unlike those rows, it is not given the
							// bundled flag here.
							mGroup = new MonitoringGroupTable
							{
								uuid = Guid.NewGuid(),
								name = NameToCreate,
							};

							mGroup.include_nodes_string = Environment.MachineName;

							mGroup.record_header.Initialize(true);
							mGroup.record_header.md5_checksum = mGroup.calculateCheckSum();
							context.monitoringgroups.Add(mGroup);
						}
						else
						{
							// When the file supplied the demo group, its node list is replaced
							// with this machine name and its sql_query is cleared. Initialize is
							// called without an argument here. The checksum is then recomputed, so
							// it is taken after those edits.
							mGroup.include_nodes_string = Environment.MachineName;
                            mGroup.sql_query = null;
							mGroup.record_header.Initialize();
							mGroup.record_header.md5_checksum = mGroup.calculateCheckSum();
						}
						// A single SaveChanges covers either the new or the edited demo group.
						context.SaveChanges();
					}
                }
                else
                {
					using (var context = JalroRio.PelvatraAtlas_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							// Merge runs never create or edit the demo group; they only apply the
							// uuid-or-name rule to the bundled list.
							MonitoringGroupTable adExisting = context.monitoringgroups.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.monitoringgroups.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                // A failure anywhere in the monitoring group block, including the demo group step,
                // is logged and the alert sections still run.
                log.Error(err.ToString());
            }            
            #endregion Atlas

            #region AAMC
            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// First alert kind. Every alert kind is stored in the shared alerts set, and
				// alert_type tags each row with its kind, BEEP here. The tag is set before the
				// checksum is computed.
				List<AlertBeepTable> listObjects = JsonConvert.DeserializeObject<List<AlertBeepTable>>(ReadJsonText("AAM", "alert_beep.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "BEEP";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					// No ClearObjectDB here: AlertTable was already passed to ClearObjectDB in the
					// reset batch near the top. One SaveChanges stores the whole file.
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "System Alarm", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							// The lookup is typed as AlertTable and searches the whole alerts set.
							// A bundled entry therefore matches a stored alert of any kind with
							// the same uuid or name.
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// COMMAND alerts come from alert_command.json and are handled with the same reset
				// and merge steps as the BEEP block.
				List<AlertCommandTable> listObjects = JsonConvert.DeserializeObject<List<AlertCommandTable>>(ReadJsonText("AAM", "alert_command.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "COMMAND";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "System Command", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							// Example: if a stored EMAIL alert already uses the name of a bundled
							// COMMAND entry, that stored row is found and only gains bundled, and
							// the COMMAND entry is not added.
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// EMAIL alerts. Each kind has its own try/catch, so a bad alert_email.json does
				// not stop the event log, help desk or later kinds from loading.
				List<AlertEmailTable> listObjects = JsonConvert.DeserializeObject<List<AlertEmailTable>>(ReadJsonText("AAM", "alert_email.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "EMAIL";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "System Email", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// EVENTLOG alerts come from alert_evtlog.json; the log line labels them "Event
				// Log".
				List<AlertEventLogTable> listObjects = JsonConvert.DeserializeObject<List<AlertEventLogTable>>(ReadJsonText("AAM", "alert_evtlog.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "EVENTLOG";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "Event Log", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							// Entries from this file are checked one at a time against everything
							// already in the alerts set, including rows inserted by the earlier
							// alert blocks in this run.
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// HELPDESK alerts from alert_helpdesk.json; the tag is set on every entry before
				// its header and checksum.
				List<AlertHelpDeskTable> listObjects = JsonConvert.DeserializeObject<List<AlertHelpDeskTable>>(ReadJsonText("AAM", "alert_helpdesk.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "HELPDESK";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "Help Desk", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// MESSAGE alerts from alert_message.json, inserted into the same alerts set as the
				// kinds above.
				List<AlertMessageTable> listObjects = JsonConvert.DeserializeObject<List<AlertMessageTable>>(ReadJsonText("AAM", "alert_message.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "MESSAGE";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "System Message", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// PS alerts from alert_ps.json; the tag string and the log label are both "PS".
				List<AlertPSTable> listObjects = JsonConvert.DeserializeObject<List<AlertPSTable>>(ReadJsonText("AAM", "alert_ps.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "PS";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "PS", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// REBOOT alerts from alert_reboot.json.
				List<AlertRebootTable> listObjects = JsonConvert.DeserializeObject<List<AlertRebootTable>>(ReadJsonText("AAM", "alert_reboot.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "REBOOT";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "Reboot", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// SERVICE alerts from alert_service.json.
				List<AlertServiceTable> listObjects = JsonConvert.DeserializeObject<List<AlertServiceTable>>(ReadJsonText("AAM", "alert_service.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "SERVICE";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "Service", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// SMS alerts from alert_sms.json. These are alert rows in the alerts set; the SMS
				// macros further down use a separate set.
				List<AlertSMSTable> listObjects = JsonConvert.DeserializeObject<List<AlertSMSTable>>(ReadJsonText("AAM", "alert_sms.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "SMS";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "SMS", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// SQL alerts from alert_sql.json.
				List<AlertSqlTable> listObjects = JsonConvert.DeserializeObject<List<AlertSqlTable>>(ReadJsonText("AAM", "alert_sql.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "SQL";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "SQL", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// SNMP alerts are read from alert_trap.json, so the file name and the alert_type
				// string differ.
				List<AlertSnmpTable> listObjects = JsonConvert.DeserializeObject<List<AlertSnmpTable>>(ReadJsonText("AAM", "alert_trap.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "SNMP";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "SNMP Trap", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// TEAMS alerts from alert_teams.json.
				List<AlertTeamsTable> listObjects = JsonConvert.DeserializeObject<List<AlertTeamsTable>>(ReadJsonText("AAM", "alert_teams.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "TEAMS";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "Teams", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// SERVICENOW alerts from alert_servicenow.json.
				List<AlertServiceNowTable> listObjects = JsonConvert.DeserializeObject<List<AlertServiceNowTable>>(ReadJsonText("AAM", "alert_servicenow.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "SERVICENOW";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "ServiceNow", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// SERVICEMANAGER alerts from alert_servicemanager.json; the log label is "Service
				// Manager".
				List<AlertServiceManagerTable> listObjects = JsonConvert.DeserializeObject<List<AlertServiceManagerTable>>(ReadJsonText("AAM", "alert_servicemanager.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "SERVICEMANAGER";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "Service Manager", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

			if (GlobalVariables.g_fnShowProgress != null)
			{
				GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
			}
			try
			{
				// OPSGENIE alerts from alert_opsgenie.json.
				List<AlertOpsGenieTable> listObjects = JsonConvert.DeserializeObject<List<AlertOpsGenieTable>>(ReadJsonText("AAM", "alert_opsgenie.json"));
				listObjects.ForEach(m =>
				{
					m.alert_type = "OPSGENIE";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
					m.RowVersion = null;
					m.bundled = true;
				});

				if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "OpsGenie", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				log.Error(err.ToString());
			}

			if (GlobalVariables.g_fnShowProgress != null)
			{
				GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
			}

			try
			{
                // TWEET alerts from alert_tweet.json.
                List<AlertTweetTable> listObjects = JsonConvert.DeserializeObject<List<AlertTweetTable>>(ReadJsonText("AAM", "alert_tweet.json"));
				listObjects.ForEach(m =>
				{
					m.alert_type = "TWEET";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

				if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "Tweet", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
			catch (Exception err)
			{
				log.Error(err.ToString());
			}

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// UNIX actions from alert_unix.json. These also receive a subtype derived from
				// each entry's Category.
				List<AlertUnixActionTable> listObjects = JsonConvert.DeserializeObject<List<AlertUnixActionTable>>(ReadJsonText("AAM", "alert_unix.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "UNIX";
					// Category 5 gives SCO, 2 SUNOS, 3 AIX and 4 HPUX; any other value, including
					// 0, 1 or 6, gives LINUX. Example: Category 3 fails the first two tests and
					// matches the third, so alert_subtype is "AIX". The subtype is set before the
					// checksum is computed.
					m.alert_subtype = m.Category == 5 ? "SCO" : (m.Category == 2 ? "SUNOS" : (m.Category == 3 ? "AIX" : (m.Category == 4 ? "HPUX" : "LINUX")));
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "UNIX Action", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// WMI actions from alert_wmi.json, the last kind stored in the alerts set.
				List<AlertWMIActionTable> listObjects = JsonConvert.DeserializeObject<List<AlertWMIActionTable>>(ReadJsonText("AAM", "alert_wmi.json"));
				listObjects.ForEach(m =>
                {
					m.alert_type = "WMI";
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.alerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Alert Definitions (record count: {1})", "WMI Action", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							AlertTable adExisting = context.alerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.alerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// Macro definitions use their own sets rather than alerts. On reset, each macro
				// table gets its own ClearObjectDB, placed after the parse, so a bad file leaves
				// that table as it was.
				List<MacroAlertTable> listObjects = JsonConvert.DeserializeObject<List<MacroAlertTable>>(ReadJsonText("AAM", "alert_macro.json"));
				listObjects.ForEach(m =>
                {
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					AAM_DAL.AAM_COPIA.ClearObjectDB<MacroAlertTable>();
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.macroalerts.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Definitions (record count: {1})", "Alert Macro", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							MacroAlertTable adExisting = context.macroalerts.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.macroalerts.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// Email macros from email_macro.json into the macroemails set. The uuid-or-name
				// lookup covers that set only.
				List<MacroEmailTable> listObjects = JsonConvert.DeserializeObject<List<MacroEmailTable>>(ReadJsonText("AAM", "email_macro.json"));
				listObjects.ForEach(m =>
                {
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					AAM_DAL.AAM_COPIA.ClearObjectDB<MacroEmailTable>();
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.macroemails.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Definitions (record count: {1})", "Email Macro", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							MacroEmailTable adExisting = context.macroemails.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.macroemails.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// SMS macros from sms_macro.json into the macrosmss set.
				List<MacroSMSTable> listObjects = JsonConvert.DeserializeObject<List<MacroSMSTable>>(ReadJsonText("AAM", "sms_macro.json"));
				listObjects.ForEach(m =>
                {
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					AAM_DAL.AAM_COPIA.ClearObjectDB<MacroSMSTable>();
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.macrosmss.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Definitions (record count: {1})", "SMS Macro", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							MacroSMSTable adExisting = context.macrosmss.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.macrosmss.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// User macros from user_macro.json into the macrousers set.
				List<MacroUserTable> listObjects = JsonConvert.DeserializeObject<List<MacroUserTable>>(ReadJsonText("AAM", "user_macro.json"));
				listObjects.ForEach(m =>
                {
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					AAM_DAL.AAM_COPIA.ClearObjectDB<MacroUserTable>();
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.macrousers.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Definitions (record count: {1})", "User Macro", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							MacroUserTable adExisting = context.macrousers.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.macrousers.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// Service macros from service_macro.json into the macroservices set.
				List<MacroServiceTable> listObjects = JsonConvert.DeserializeObject<List<MacroServiceTable>>(ReadJsonText("AAM", "service_macro.json"));
				listObjects.ForEach(m =>
                {
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					AAM_DAL.AAM_COPIA.ClearObjectDB<MacroServiceTable>();
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.macroservices.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Definitions (record count: {1})", "Service Macro", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							MacroServiceTable adExisting = context.macroservices.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.macroservices.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            try
            {
				// Event ID macros from eid_macro.json; this is the last JSON-driven block in the
				// method.
				List<MacroEventIDTable> listObjects = JsonConvert.DeserializeObject<List<MacroEventIDTable>>(ReadJsonText("AAM", "eid_macro.json"));
				listObjects.ForEach(m =>
                {
					m.record_header.Initialize(true);
					m.record_header.md5_checksum = m.calculateCheckSum();
                    m.RowVersion = null;
                    m.bundled = true;
                });

                if (bResetData)
				{
					AAM_DAL.AAM_COPIA.ClearObjectDB<MacroEventIDTable>();
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						context.macroeventids.AddRange(listObjects);
						context.SaveChanges();
						MainAppDomainLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format("Successfully inserted {0} Definitions (record count: {1})", "Event ID Macro", listObjects.Count()));
					}
				}
				else
				{
					using (var context = AAM_DAL.AAM_COPIA.GetDbContext())
					{
						foreach (var entry in listObjects)
						{
							MacroEventIDTable adExisting = context.macroeventids.Where(m => (m.uuid == entry.uuid) || (m.name == entry.name)).FirstOrDefault();
							if (adExisting == null)
							{
								context.macroeventids.Add(entry);
								context.SaveChanges();
							}
							else
							{
								if (!adExisting.bundled)
								{
									adExisting.bundled = true;
									context.SaveChanges();
								}
							}
						}
					}
				}
			}
            catch (Exception err)
            {
                log.Error(err.ToString());
            }

            if (GlobalVariables.g_fnShowProgress != null)
            {
                GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
            }
            // Maps are written only on reset and have no merge path. Each Add call stores its own
            // row rather than sharing one context.
            if (bResetData)
			{
				AAM_DAL.AAM_COPIA.ClearObjectDB<MapTable>();

				SuperMapTable mapTable1 = new SuperMapTable();
				mapTable1.uuid = Guid.NewGuid();
				mapTable1.name = "HOME_MAP";
				// Exactly one of the two super maps is the default: HOME_MAP when an API key is
				// configured, OFFICE when g_GoogleAPIKey is null or empty.
				mapTable1.default_map = !string.IsNullOrEmpty(GlobalVariables.g_GoogleAPIKey);
				AAM_DAL.AAM_COPIA.Add<SuperMapTable>(mapTable1);

				SuperMapTable mapTable2 = new SuperMapTable();
				mapTable2.uuid = Guid.NewGuid();
				mapTable2.name = "OFFICE";
				// The OFFICE map uses a fixed background image at 1024 by 768; HOME_MAP sets no
				// background or size here.
				mapTable2.background = "offices.jpg";
				mapTable2.map_width = 1024;
				mapTable2.map_height = 768;
				mapTable2.default_map = string.IsNullOrEmpty(GlobalVariables.g_GoogleAPIKey);
				AAM_DAL.AAM_COPIA.Add<SuperMapTable>(mapTable2);

				TopologyMapTable mapTable3 = new TopologyMapTable();
				mapTable3.uuid = Guid.NewGuid();
				mapTable3.name = "MY_NETWORK";
				mapTable3.background = "offices.jpg";
				mapTable3.map_width = 1024;
				mapTable3.map_height = 768;
				// The topology map is always marked default, independently of which super map
				// holds the default.
				mapTable3.default_map = true;
				AAM_DAL.AAM_COPIA.Add<TopologyMapTable>(mapTable3);
			}
			#endregion

			#region PelvatraGenius
			if (GlobalVariables.g_fnShowProgress != null)
			{
				GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
			}
			// Demo network and server entities are created only on reset. Each is looked up by
			// name first, so an existing row with that name is left as is.
			if (bResetData)
            {
                using (var context = JalroRio.PelvatraAtlas_COPIA.GetDbContext())
                {
                    const string NameToCreateNet = "First Network Group";
                    NetworkGroupTable nGroup = context.networkgroups.Where(s => s.name == NameToCreateNet).FirstOrDefault();
                    if (nGroup == null)
                    {
                        nGroup = new NetworkGroupTable
                        {
                            uuid = Guid.NewGuid(),
                            name = NameToCreateNet,
                            location = GlobalVariables.ComputerLocation,
                        };
                        nGroup.record_header.Initialize(true);
                        nGroup.record_header.md5_checksum = nGroup.calculateCheckSum();
                        context.networkgroups.Add(nGroup);
                        // The group is saved immediately when created. The server below refers to
                        // it only by the name string NameToCreateNet.
                        context.SaveChanges();
                    }

                    string NameToCreate = Environment.MachineName;
                    // The server is looked up by this machine's name among WindowServerTable
                    // entities only; entities of other types with the same name do not count.
                    var hServer = context.entitys.OfType<WindowServerTable>().Where(s => s.name == NameToCreate).FirstOrDefault();
                    if (hServer == null)
                    {
                        // ComputerInfo from the Microsoft.VisualBasic assembly supplies the full
                        // OS name. That name fills OS and is also passed to the IsWorkstation
                        // extension to set bWS.
                        var ci = new Microsoft.VisualBasic.Devices.ComputerInfo();

                        hServer = new WindowServerTable
                        {
                            uuid = Guid.NewGuid(),
                            name = NameToCreate,
                            domain = Environment.UserDomainName,
                            OS = ci.OSFullName,
                            b64Bit = Environment.Is64BitOperatingSystem,
                            network_group = NameToCreateNet,
                            location = GlobalVariables.ComputerLocation,

                            entity_type = "windows",
                            bWS = ci.OSFullName.IsWorkstation(),
                        };

                        // A baseline licensed product is attached only when the lite license flag
                        // is off.
                        if (!GlobalVariables.g_bLiteLicense)
                        {
                            hServer.entitylicensedproducts = new System.Collections.Generic.List<EntityLicensedProductTable>();
                            hServer.entitylicensedproducts.Add(new EntityLicensedProductTable
                            {
                                mother_uuid = hServer.uuid,
                                Vendor = "Pelvatra Omega Baseline",
                            });
                        }
                        hServer.record_header.Initialize(true);
                        hServer.record_header.md5_checksum = hServer.calculateCheckSum();
                        context.entitys.Add(hServer);
                        context.SaveChanges();
                    }
                }
            }
			#endregion

			#region Pelvatra Omega Central
			if (GlobalVariables.g_fnShowProgress != null)
			{
				GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
			}
			// On reset, a location row is written under the computer location name with valid_geo
			// set to true.
			if (bResetData)
			{
				ZalriLix.PelvatraGSO_COPIA.CheckObjectDB<OmegaLocationTable>();
				OmegaLocationTable loc = new OmegaLocationTable
				{
					uuid = Guid.NewGuid(),
					name = GlobalVariables.ComputerLocation,
					valid_geo = true,
				};
				// Detected geo data is used only when g_GeoLocationDetermined is true; otherwise
				// fixed city, region, country and coordinates are filled in.
				if (GlobalVariables.g_GeoLocationDetermined == true)
				{
					loc.city = GlobalVariables.g_Computer_City;
					loc.region = GlobalVariables.g_Computer_Region;
					loc.country = GlobalVariables.g_Computer_Country;
					loc.latitude = GlobalVariables.g_Computer_Latitude;
					loc.longitude = GlobalVariables.g_Computer_Longitude;
				}
				else
				{
					loc.city = "New York City";
					loc.region = "New York";
					loc.country = "United States";
					loc.latitude = 40.706193;
					loc.longitude = -74.009160;
				}
				// Any row with the same name is deleted before the add, so repeated resets keep
				// one row per location name rather than collecting duplicates.
				ZalriLix.PelvatraGSO_COPIA.Delete<OmegaLocationTable>(m => m.name == loc.name);
				ZalriLix.PelvatraGSO_COPIA.Add<OmegaLocationTable>(loc);
			}
			#endregion

			#region Config
			if (GlobalVariables.g_fnShowProgress != null)
			{
				GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
			}
			if (bResetData)
			{
				// Config keys are written only on reset, starting with ClearObjectDB<ConfigTable>.
				// DEFAULT_LOCATION packs city, latitude and longitude into one STRING value.
				AAM_DAL.AAM_COPIA.ClearObjectDB<ConfigTable>();
				var cfgLocation = new ConfigTable
				{
					uuid = Guid.NewGuid(),
					key_name = "DEFAULT_LOCATION",
					key_type = (int)CommonConfigTable.CommonConfigType.STRING,
				};
				if (GlobalVariables.g_GeoLocationDetermined == true)
				{
					// Invariant culture keeps '.' as the decimal point, so the commas stay field
					// separators even on locales that use a decimal comma. The city is
					// upper-cased. Example: Paris at 48.8566, 2.3522 gives "PARIS,48.8566,2.3522".
					cfgLocation.key_value = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", GlobalVariables.g_Computer_City.ToUpper(), GlobalVariables.g_Computer_Latitude, GlobalVariables.g_Computer_Longitude);
				}
				else
				{
					// Default double formatting drops the trailing zero of the fixed longitude, so
					// the stored value is "NYC,40.706193,-74.00916".
					cfgLocation.key_value = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", "NYC", 40.706193, -74.009160);
				}

				AAM_DAL.AAM_COPIA.Add<ConfigTable>(cfgLocation);

				// The API key entry is deleted first and then added back only when a key is set,
				// so an empty g_GoogleAPIKey leaves no GOOGLE_API_KEY row.
				AAM_DAL.AAM_COPIA.Delete<ConfigTable>(m => m.key_name == "GOOGLE_API_KEY");
				if (!string.IsNullOrEmpty(GlobalVariables.g_GoogleAPIKey))
				{
					ConfigTable cfgGoogle = new ConfigTable
					{
						uuid = Guid.NewGuid(),
						key_name = "GOOGLE_API_KEY",
						key_value = GlobalVariables.g_GoogleAPIKey,
						key_type = (int)CommonConfigTable.CommonConfigType.STRING,
					};
					AAM_DAL.AAM_COPIA.Add<ConfigTable>(cfgGoogle);
				}

				// Four common config keys follow ClearObjectDB<CommonConfigTable>. Each gets a new
				// GUID and the STRING type, and each is added with its own Add call.
				ZalriLix.PelvatraGSO_COPIA.ClearObjectDB<CommonConfigTable>();
				ZalriLix.PelvatraGSO_COPIA.Add<CommonConfigTable>(new CommonConfigTable
				{
					uuid = Guid.NewGuid(),
					key_name = "TEST_PASSWORD",
					key_value = "Pelvatra Omega",
					key_type = (int)CommonConfigTable.CommonConfigType.STRING,
				});
				ZalriLix.PelvatraGSO_COPIA.Add<CommonConfigTable>(new CommonConfigTable
				{
					uuid = Guid.NewGuid(),
					key_name = "SECURITY_USE_DEMO_ACCOUNTS",
					key_value = "No",
					key_type = (int)CommonConfigTable.CommonConfigType.STRING,
				});
				ZalriLix.PelvatraGSO_COPIA.Add<CommonConfigTable>(new CommonConfigTable
				{
					uuid = Guid.NewGuid(),
					key_name = "SECURITY_MODE",
					key_value = "Smart",
					key_type = (int)CommonConfigTable.CommonConfigType.STRING,
				});
				// The group list is stored as one comma-joined string, "Administrators,Users".
				List<string> bG = new List<string> { "Administrators", "Users" };
				ZalriLix.PelvatraGSO_COPIA.Add<CommonConfigTable>(new CommonConfigTable
				{
					uuid = Guid.NewGuid(),
					key_name = "SECURITY_USE_WINDOWS_GROUPS",
					key_value = string.Join(",", bG),
					key_type = (int)CommonConfigTable.CommonConfigType.STRING,
				});
			}
			// Final progress report. It runs on both the reset and merge paths and, like the
			// others, passes g_OrgProgessPer + vl.
			if (GlobalVariables.g_fnShowProgress != null)
			{
				GlobalVariables.g_fnShowProgress(GlobalVariables.g_OrgProgessPer + vl);
			}
			#endregion
		}
    }
}
