/*
 * AAMMainDll.ProgramDll: the alert manager's main process (AAMMain.exe, kept running by AAMSvc).
 * It opens the AAM database on the back end that SQLConfig.xml (or the registry hive) of its home names,
 * then reads the work orders dropped into <home>\WO (fire / resolve / reset occurrence / answer event / test alert)
 * into the AAM event tables and fires the alerts of each posted event. An e-mail alert leaves a mail work
 * order in <home>\MAIL_WO\<engine> for the mail generator, an SMS alert one in <home>\SMS_WO\<engine> for the
 * SMS generator (address macros expanded by AAMHelper). Args: /ENGINE_ALIAS:name, /HOME:dir.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using AAM_DAL;
using AAM_DATA.Models;
using AAMCommon;
using AAMWO;
using DrareVel;
using log4net;
using RalriTor;

namespace AAMMainDll
{
    public static partial class ProgramDll
    {
        /// <summary>
        /// The one logger of ProgramDll; the escalation, time-range and response-writing code in
        /// the other parts of the class logs through it too.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Upper-cased when read from /ENGINE_ALIAS:, so "east" becomes EAST; while it stays empty,
        /// EngineName falls back to the machine name.
        /// </summary>
        public static string g_EngineAlias = string.Empty;
        /// <summary>
        /// Starts as the assembly's own folder and is replaced by /HOME:; the WO, mail and SMS
        /// folders, ReadConfig's XML files and the SQL configuration lookup all hang off it.
        /// </summary>
        public static string g_HomeDir = Utilities.GetCurrentAssemblyDirectory();
        public static string EngineName => string.IsNullOrEmpty(g_EngineAlias) ? Environment.MachineName : g_EngineAlias;
        /// <summary>
        /// Rebuilt on every read, so these follow g_EngineAlias and g_HomeDir as MainHelper leaves
        /// them; with engine EAST, mail goes to &lt;home&gt;\&lt;MailWorkFolder&gt;\EAST.
        /// </summary>
        public static string WODir => Path.Combine(g_HomeDir, "WO");
        public static string MailWODir => Path.Combine(g_HomeDir, AAMCommon.Constants.MailWorkFolder, EngineName);
        public static string SMSWODir => Path.Combine(g_HomeDir, AAMCommon.Constants.SMSWorkFolder, EngineName);

        /// <summary>
        /// Parses the arguments, opens the database and loops until stopped; returns 0 after a stop
        /// and 1 when the database can't be opened or an exception escapes.
        /// </summary>
        public static int MainHelper(string[] args)
        {
            // Prefixes match case-insensitively and a later argument overrides an earlier one;
            // anything else is ignored, and the home path keeps its case as given.
            foreach (string arg in args)
            {
                if (arg.ToUpper().StartsWith("/ENGINE_ALIAS:"))
                    g_EngineAlias = arg.Substring("/ENGINE_ALIAS:".Length).ToUpper();
                else if (arg.ToUpper().StartsWith("/HOME:"))
                    g_HomeDir = arg.Substring("/HOME:".Length);
            }

            // BasicConfigurator sends log output to the console; it runs before OpenDatabase so a
            // missing SQL configuration is reported.
            log4net.Config.BasicConfigurator.Configure();
            try
            {
                // On failure the process returns 1 before the stop event is created or any work
                // order is read.
                if (!OpenDatabase(g_HomeDir))
                    return 1;

                // AAMSvc signals this event to stop its daughter
                var stop = new EventWaitHandle(false, EventResetMode.ManualReset, AAMCommon.Constants.AAMWebApiEventName + "@" + EngineName);
                // Ctrl+C is cancelled so the process isn't killed mid-pass; setting the stop event
                // instead lets the current pass finish and the loop end with 0.
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                log.InfoFormat("AAMMain {0} reads work orders from {1}", EngineName, WODir);

                // Work orders come first, so an event answered or resolved in this pass has its
                // waiting rows dropped before ProcessDueAlerts could fire them. WaitOne(1000)
                // pauses up to a second and returns true once the manual-reset event is set, where
                // it stays.
                do
                {
                    ProcessWorkOrders();
                    ProcessDueAlerts();
                }
                while (!stop.WaitOne(1000));
                return 0;
            }
            catch (Exception ex)
            {
                // Failures of single requests are caught inside ProcessWorkOrders; an exception
                // from OpenDatabase, ProcessDueAlerts or the folder handling ends up here and
                // stops the process.
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
                return 1;
            }
        }

        /// <summary>
        /// Reads the back end from the registry hive or the home's SQL configuration, initializes
        /// the AAM data layer for it, and points the calendar and CMDB-X layers at the same
        /// database.
        /// </summary>
        public static bool OpenDatabase(string home)
        {
            if (!SQLConfigInfo.GetSqlSettings(out SQLType sqlType, out string server, out string database, out SQLMILogonOption? sqlmi, out string logon,
                    out string password, out bool trust, out bool encrypt, out string extra, AAMCommon.Constants.AAMRegHive, home))
            {
                log.Error("No SQL configuration for the alert manager");
                return false;
            }

            bool bOK;
            string json;
            // SQLite and SQL Server Compact take only the database value; every other SQLType, not
            // just SQLServer, is opened as SQL Server with server, logon and flags.
            switch (sqlType)
            {
                case SQLType.SQLite:
                    // json is assigned inside the argument list so the same connection description
                    // is reused below for the calendar and CMDB-X layers.
                    bOK = AAM_COPIA.Initialize(AAM_DBType.SQLite, json = AAM_COPIA.GetSqliteJson(database), extra);
                    break;
                case SQLType.SQLServerCompact:
                    bOK = AAM_COPIA.Initialize(AAM_DBType.SQLServerCompact, json = AAM_COPIA.GetSqlServerCompactJson(database), extra);
                    break;
                default:
                    bOK = AAM_COPIA.Initialize(AAM_DBType.SQLServer, json = AAM_COPIA.GetSqlServerJson(server, database,
                        sqlmi.HasValue ? Utilities.GetEnumDescription(sqlmi.Value) : null, logon, password, trust, encrypt), extra);
                    break;
            }
            // The calendars (macro items limited by a calendar) and the CMDB-X (node logons, credentials) lie in the same database, as 036 Link.cs opens them
            if (bOK)
            {
                // These casts carry AAM's database type over by number, so they hold only while
                // CAL_DBType and PelvatraAtlas_DBType give each back end the same value as
                // AAM_DBType.
                CAL_DAL.CAL_COPIA.Initialize((CAL_DAL.CAL_DBType)AAM_COPIA.GetDBType(), json, extra);
                JalroRio.PelvatraAtlas_COPIA.Initialize((JalroRio.PelvatraAtlas_DBType)AAM_COPIA.GetDBType(), json, extra);
            }
            return bOK && AAM_COPIA.CheckDatabase();
        }

        /// <summary>Reads every work order in the WO folder once; returns the number of requests handled.</summary>
        public static int ProcessWorkOrders()
        {
            // Created on the first pass because Directory.GetFiles throws on a missing folder; an
            // empty folder simply yields no work.
            if (!Directory.Exists(WODir))
                Directory.CreateDirectory(WODir);

            int count = 0;
            // The file list is taken once per pass; work orders dropped while it runs are picked
            // up on a later pass.
            foreach (string wo in Directory.GetFiles(WODir, "*.WO"))
            {
                // Collects the responses of this file's test alerts only; WriteResponses writes
                // nothing when it stays empty.
                var responses = new AAMWorkOrder();
                // A work order that can't be read is set aside as <name>.BAD by ReadWO
                if (!AAMWorkOrder.ReadWO(wo, true, AAMWorkOrder.AAMWorkOrderType.MIXED_REQ, out string vendor, out string reqUser, out string reqServer,
                        out List<WOBase> reqList, out string err, out _))
                {
                    log.ErrorFormat("Failed to read WO: {0} ({1})", wo, err);
                    continue;
                }

                // Each request has its own try, so a failing one is logged and the rest of the
                // file still runs; count grows only when a handled request returns without
                // throwing.
                foreach (WOBase req in reqList)
                {
                    try
                    {
                        // Fire and test requests get their vendor from GetVendor with the file's
                        // vendor; resolve, reset and answer requests need none.
                        if (req is FireEventReq fire)
                            FireEvent(fire, req.GetVendor(vendor), reqUser, reqServer);
                        else if (req is ResolveEventReq resolve)
                            ResolveEvent(resolve, reqUser);
                        else if (req is ResetEventOccurReq reset)
                            ResetOccur(reset.Machine, reset.Relator, reset.Rule, reset.GetOccurKeyword());
                        else if (req is AnswerEventReq answer)
                            AnswerEvent(answer, reqUser);
                        else if (req is TestAlertReq test)
                            TestAlert(test, req.GetVendor(vendor), responses);
                        else
                        {
                            log.WarnFormat("Work order {0} of {1} is not handled here", req.GetType().Name, wo);
                            continue;
                        }
                        count++;
                    }
                    catch (Exception ex)
                    {
                        log.ErrorFormat("Failed to handle {0} {1} of {2}: {3}", req.GetType().Name, req.Uuid, wo, ex.ExceptionToString());
                    }
                }
                // Runs even when some requests failed, so responses already collected are still
                // written.
                WriteResponses(wo, vendor, responses);
            }
            return count;
        }

        /// <summary>
        /// Counts the occurrence and, once the threshold is reached, posts an instance on the open
        /// event with the same key, or on a new one, and fires its alerts.
        /// </summary>
        static void FireEvent(FireEventReq req, string vendor, string reqUser, string reqServer)
        {
            DateTime now = DateTime.UtcNow;
            // A missing keyword or relator is stored and looked up as the empty string, as
            // ResetOccur does, so the same key finds the same rows.
            string keyword = req.GetOccurKeyword() ?? string.Empty;
            string relator = req.Relator ?? string.Empty;

            using (var ctx = AAM_COPIA.GetDbContext())
            {
                // Occurrences are counted per machine/relator/rule/keyword; the event is posted from the n-th one on
                var occur = ctx.eventoccurs.FirstOrDefault(o => o.Machine == req.Machine && o.Relator == relator && o.Rule == req.Rule && o.Keyword == keyword);
                if (occur == null)
                {
                    occur = new EventOccurTable { uuid = Guid.NewGuid(), Machine = req.Machine, Relator = relator, Rule = req.Rule, RuleCategory = req.RuleCategory,
                                                  Vendor = vendor, Keyword = keyword, Keywords = string.Join("\n", req.Keywords) };
                    ctx.eventoccurs.Add(occur);
                }
                // With AlertAfterOccurTimes = 3, calls one and two leave Occurrence at 1 and 2
                // unposted; the third reaches 3 and posts. Null or 0 posts every time. Without
                // AFTER_POST later calls keep posting; with it, the next post needs three more.
                occur.Occurrence++;
                if (occur.Occurrence < (req.AlertAfterOccurTimes ?? 0))
                {
                    ctx.SaveChanges();
                    log.InfoFormat("Event {0}/{1} occurrence {2} of {3}: not posted", req.Machine, req.Rule, occur.Occurrence, req.AlertAfterOccurTimes);
                    return;
                }
                if (req.ResetOccur == AAM_Console_Event_ResetOccur.AFTER_POST)
                    occur.Occurrence = 0;
                // The count is committed before the event is posted, so it stands even if posting
                // or firing fails afterwards.
                ctx.SaveChanges();

                int resolved = (int)AAM_Console_Event_Status.RESOLVED;
                // Any status other than RESOLVED counts as open, so an ANSWERED or PENDING event
                // with this key receives the new instance and is set back to PENDING by PostEvent.
                var open = ctx.eventconsoles.FirstOrDefault(e => e.Machine == req.Machine && e.Relator == relator && e.Rule == req.Rule && e.Keyword == keyword && e.Status != resolved);
                if (open == null)
                {
                    var ev = new EventConsoleTable
                    {
                        Machine = req.Machine, Relator = relator, Rule = req.Rule, Keyword = keyword, Fire_Individual = req.Fire_Individual,
                        TZ = req.TZ, bNoDST = req.bNoDST, TZUtcDiff = req.TZUtcDiff, RuleCategory = req.RuleCategory, RuleDescription = req.RuleDescription,
                        Category = req.Category, Subategory = req.Subcategory, Port = req.Port, Service = req.Service, Application = req.Application,
                        Vendor = vendor, LatestIssueTimeUtc = now,
                        eventkeywords = new List<EventKeywordTable>(), eventinstances = new List<EventInstanceTable>(), eventusermemos = new List<EventUserMemoTable>()
                    };
                    var inst = PostEvent(ev, req, now, reqUser, reqServer);
                    AAM_COPIA.Add(ctx, ev);     // gives the event its uuid, which the alerts carry
                    // The alerts fire on the event as Update hands it back by its new uuid, while
                    // inst is the instance object PostEvent built.
                    AAM_COPIA.Update<EventConsoleTable>(ctx, (c, e) => FireAlerts(c, req, e, inst, now), e => e.uuid == ev.uuid);
                }
                else
                {
                    AAM_COPIA.Update<EventConsoleTable>(ctx, (c, ev) => FireAlerts(c, req, ev, PostEvent(ev, req, now, reqUser, reqServer), now), e => e.uuid == open.uuid);
                }
            }
        }

        // Posts one instance of the event
        static EventInstanceTable PostEvent(EventConsoleTable ev, FireEventReq req, DateTime now, string reqUser, string reqServer)
        {
            DateTime alertTime = req.EventTime == default(DateTime) ? now : req.EventTime;
            // Each post reopens the event as PENDING and overwrites its summary fields with this
            // request's; PendingInstanceCount counts posts since ResolveEvent last set it to 0.
            ev.Status = (int)AAM_Console_Event_Status.PENDING;
            ev.Priority = (int)req.Priority;
            ev.CustomPriorityText = req.CustomPriorityText;
            ev.ShortDescription = req.Summary;
            ev.LongDescription = req.Message;
            ev.Severity = req.Severity;
            ev.ConsoleComment = req.ConsoleComment;
            ev.Url = req.Url;
            ev.Runbook = req.Runbook;
            ev.Scheduler = req.Scheduler;
            ev.Executor = req.Engine;
            ev.AGScheduleTimezone = req.AGScheduleTimezone;
            ev.AGMonitoringGroup = req.AGMonitoringGroup;
            ev.ResetOccurWhenAnswer = req.ResetOccur == AAM_Console_Event_ResetOccur.AFTER_ANSWERRED;
            ev.LatestAlertTimeUtc = alertTime;
            ev.LatestRecordTimeUtc = now;
            ev.LatestStatusChangeTimeUtc = now;
            ev.PendingInstanceCount++;

            // Empty and repeated keywords are skipped; a keyword already on the event is marked
            // unresolved again, undoing ResolveEvent's flag, and a new one is added.
            foreach (string kw in req.Keywords.Where(k => !string.IsNullOrEmpty(k)).Distinct())
            {
                var known = ev.eventkeywords.FirstOrDefault(k => k.Keyword == kw);
                if (known == null)
                    ev.eventkeywords.Add(new EventKeywordTable { uuid = Guid.NewGuid(), Keyword = kw });
                else
                    known.Resolved = false;
            }

            // The escalations are scheduled from now by NewEscalations; the delayed-alert list
            // starts empty for FireAlertInTimeRange to fill.
            var inst = new EventInstanceTable
            {
                uuid = Guid.NewGuid(), Scheduler = req.Scheduler, Engine = req.Engine, Priority = (int)req.Priority, CustomPriorityText = req.CustomPriorityText,
                AlertTimeUtc = alertTime, RecordTimeUtc = now, ShortDescription = req.Summary, LongDescription = req.Message, Severity = req.Severity,
                ConsoleComment = req.ConsoleComment, Correlation = req.Correlation, DataStore = req.DataStore, RootCause = req.RootCause,
                DefaultNodeEmail = req.DefaultNodeEmail, DefaultNodeSMS = req.DefaultNodeSMS, RequestServer = reqServer, RequestAccount = reqUser,
                eventalertmemos = new List<EventAlertMemoTable>(), escalationalerts = NewEscalations(req, now), eventdelayalerts = new List<EventDelayAlertTable>()
            };
            ev.eventinstances.Add(inst);
            return inst;
        }

        // Fires the alerts of the work order for one posted instance
        static void FireAlerts(AAM_DATA.AAM_DataContext ctx, FireEventReq req, EventConsoleTable ev, EventInstanceTable inst, DateTime now)
        {
            // Each alert of the request adds exactly one memo, whether it fired, was delayed until
            // its time range opens or was discarded.
            foreach (AAM_Alert_Request alert in req.Alert_Collection)
                inst.eventalertmemos.Add(FireAlertInTimeRange(ctx, alert, ev, inst, now));
            // Delayed and discarded alerts leave memos too, so any alert in the request sets the
            // fire times; a request without alerts leaves them untouched.
            if (inst.eventalertmemos.Count > 0)
            {
                inst.AlertFireTimeUtc = now;
                ev.LatestAlertFireTimeUtc = now;
            }
        }

        // Fires one alert of a posted event and returns its memo
        static EventAlertMemoTable FireAlert(AAM_DATA.AAM_DataContext ctx, AAM_Alert_Request request, EventConsoleTable ev, EventInstanceTable inst, DateTime now)
        {
            // Submit and fire times are both now; for mail and SMS the fire time is when the work
            // order was written.
            var memo = new EventAlertMemoTable { uuid = Guid.NewGuid(), AlertName = request.Name, AlertSubmitTimeUtc = now, AlertFireTimeUtc = now };
            // An unknown name gives null, which matches no branch below and no case of
            // NewAlertAction, so it ends in the FAILURE branch with "Unknown alert".
            var alert = ctx.alerts.FirstOrDefault(a => a.name == request.Name);
            try
            {
                // SUCCESS for mail and SMS means the work order file was written for the
                // generator, not that anything was delivered.
                if (alert is AlertEmailTable email)
                {
                    string file = WriteMailWO(email, ev, inst);
                    memo.AlertFireStatus = (int)AAM_Console_Alert_Status.SUCCESS;
                    memo.Memo = "Mail work order " + Path.GetFileName(file);
                }
                else if (alert is AlertSMSTable sms)
                {
                    string file = WriteSMSWO(sms, ev, inst);
                    memo.AlertFireStatus = (int)AAM_Console_Alert_Status.SUCCESS;
                    memo.Memo = "SMS work order " + Path.GetFileName(file);
                }
                else if (NewAlertAction(alert, ev, inst) is PelvatraAlert action)
                {
                    var lines = new List<string>();
                    // The action gets no shutdown, variable or data callbacks, only a logger that
                    // keeps the message text and drops the level; the memo is those lines joined.
                    bool ok = action.FireAlert(null, null, null, null, (level, message, data) => lines.Add(message), null);
                    memo.AlertFireStatus = (int)(ok ? AAM_Console_Alert_Status.SUCCESS : AAM_Console_Alert_Status.FAILURE);
                    memo.Memo = string.Join(Environment.NewLine, lines);
                }
                else
                {
                    memo.AlertFireStatus = (int)AAM_Console_Alert_Status.FAILURE;
                    // A known alert whose kind has no case in NewAlertAction is reported by its
                    // table type name.
                    memo.Memo = alert == null ? "Unknown alert " + request.Name : "No alert action for " + alert.GetType().Name + " in this build";
                }
            }
            catch (Exception ex)
            {
                // Exceptions from writing a work order, reading a configuration file, parsing
                // parameters or the action become a FAILURE memo with the message, so the other
                // alerts still fire.
                memo.AlertFireStatus = (int)AAM_Console_Alert_Status.FAILURE;
                memo.Memo = ex.Message;
            }
            log.InfoFormat("Alert {0} of event {1}/{2}: {3}", request.Name, ev.Machine, ev.Rule, memo.Memo);
            return memo;
        }

        // The BrabeNor alert action (AAMCommon.PelvatraAlert) that fires an alert of this kind for the event
        static PelvatraAlert NewAlertAction(AlertTable alert, EventConsoleTable ev, EventInstanceTable inst)
        {
            // Maps each alert table kind to a BrabeNor action filled from the alert row and the
            // event or instance; any other kind yields null.
            switch (alert)
            {
                case AlertCommandTable c:
                    return new BrabeNor.WindowsCommand { FileName = c.Command, Arguments = c.Arguments, Timeout = c.Timeout, bNoLog = c.bNoLog };
                case AlertSnmpTable s:
                    // The trap always goes out as enterpriseSpecific with the event's machine,
                    // rule, relator, application and vendor; the process start time serves as the
                    // engine start time.
                    return new BrabeNor.SnmpTrap
                    {
                        Version = (SnmpVersion)s.SnmpVersion, ManagerIPAddress = s.SnmpManagerIpAddress, Community = s.Community,
                        EnterpriseOID = s.EnterpriseOid, EnterpriseSpecific = s.EnterpriseSpecific, GenericTrap = BrabeNor.SSNMPGenericTrap.enterpriseSpecific,
                        TrapMessage = s.TrapMessage, Machine = ev.Machine, Rule = ev.Rule, Relator = ev.Relator, Application = ev.Application, Product = ev.Vendor,
                        User = s.SnmpUser, AuthenticationPassword = s.SnmpAuthPassword, EncryptionPassword = s.SnmpEncryptPassword,
                        AuthenticationProtocol = (nsoftware.IPWorksSNMP.SnmpmgrAuthenticationProtocols)s.AuthenticationProtocol,
                        EncryptionAlgorithm = (nsoftware.IPWorksSNMP.SnmpmgrEncryptionAlgorithms)s.EncryptionAlgorithm,
                        EngineStartTime = System.Diagnostics.Process.GetCurrentProcess().StartTime
                    };
                case AlertWMIActionTable w:
                    return new BrabeNor.WMI { AGNodeName = ev.Machine, Script = w.Script, Timeout = w.Timeout };
                case AlertServiceNowTable n:
                    // SERVICENOW.xml is read again at each firing; Parameters, when present, must
                    // be a JSON array of ServiceNowParameter, and bad JSON throws into FireAlert's
                    // catch.
                    return new BrabeNor.ServiceNow
                    {
                        config = ReadConfig<ServiceNowConfig>("SERVICENOW.xml"), CallerId = n.CallerId, AssignmentGroupId = n.AssignmentGroupId,
                        Machine = ev.Machine, Message = n.Message, Summary = n.Summary, ConsoleComment = n.Comment,
                        Parameters = string.IsNullOrEmpty(n.Parameters) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<List<BrabeNor.ServiceNowParameter>>(n.Parameters)
                    };
                case AlertOpsGenieTable o:
                    return new BrabeNor.OpsGenie
                    {
                        config = ReadConfig<BrabeNor.OpsGenieApi.OpsGenieClientConfig>("OPSGENIE.xml"), Priority = o.Priority,
                        Message = string.IsNullOrEmpty(o.Message) ? inst.ShortDescription : o.Message, Description = string.IsNullOrEmpty(o.DescText) ? inst.LongDescription : o.DescText, Note = o.Note,
                        Teams = o.Teams, Recipients = o.Recipients, Actions = o.Actions, Tags = o.Tags, Machine = ev.Machine, EventUuid = ev.uuid,
                        Parameters = string.IsNullOrEmpty(o.Parameters) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(o.Parameters)
                    };
                case AlertTeamsTable t:
                    // TEAMS.xml names the CMDB-X Azure credential; when none is named or found,
                    // the application fields stay null and cloud instance and importance default
                    // to 0.
                    var teams = ReadConfig<TeamsConfig>("TEAMS.xml");
                    var azure = AzureCredential(teams.AzureCredential);
                    return new BrabeNor.Teams
                    {
                        config = teams, TeamId = t.TeamId, ChannelId = t.ChannelId, PowerAutomateUrl = t.PowerAutomateUrl,
                        ApplicationId = azure?.ApplicationId, DirectoryId = azure?.DirectoryId, CertificateThumbPrint = azure?.CertificateThumbPrint, AzureCloudInstance = azure?.AzureCloudInstance ?? 0,
                        Importance = t.Importance ?? 0, Machine = ev.Machine, EventUuid = ev.uuid, Summary = inst.ShortDescription,
                        Message = string.IsNullOrEmpty(t.MessageText) ? inst.LongDescription : t.MessageText
                    };
                case AlertPSTable p:
                    return new BrabeNor.PS { name = p.name, Script = p.Script, Timeout = p.Timeout, use_ps_remoting = p.use_ps_remoting, pre_script = p.pre_script };
                case AlertRebootTable r:
                    return new BrabeNor.Reboot { Computer = ev.Machine, Message = r.Message, Timeout = r.Timeout, bReboot = r.bRebootAfterShutdown, bForceCloseApplications = r.bForceReboot };
                case AlertServiceTable w:
                    // The operation travels by name: the AAM value's enum name is parsed as a
                    // WindowsServiceOperation, so a name missing there throws ArgumentException,
                    // which FireAlert records as FAILURE.
                    return new BrabeNor.WindowsService { Computer = ev.Machine, ServiceName = w.ServiceName,
                        Operation = (BrabeNor.WindowsService.WindowsServiceOperation)Enum.Parse(typeof(BrabeNor.WindowsService.WindowsServiceOperation), ((AAM_Alert_Service_Operation)w.Operation).ToString()) };
                case AlertSqlTable q:
                    return new BrabeNor.SqlQuery { ConnectionString = SqlConnectionString(q), Query = q.Query, bStoreProcedure = q.bStoredProcedure };
                case AlertEventLogTable l:
                    return new BrabeNor.WindowsEventLog { LogType = l.LogType, Source = l.Source, EventId = l.EventId, EventType = EventLogType(l.Severity),
                        Message = string.IsNullOrEmpty(l.Detail) ? inst.LongDescription : l.Detail };
                case AlertUnixActionTable u:
                    return NewUnixScript(u, ev.Machine);
                case AlertServiceManagerTable m:
                    return new BrabeNor.ServiceManager { config = ReadConfig<ServiceManagerConfig>("SERVICEMANAGER.xml"),
                        Parameters = string.IsNullOrEmpty(m.Parameters) ? null : Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(m.Parameters) };
                case AlertTweetTable tw:
                    return new TweetAlert { Twitter = new FenriRia.Twitter { UserAccessToken = tw.UserAccessToken, UserAccessSecret = tw.UserAccessSecret,
                        ConsumerKey = tw.ConsumerKey, ConsumerSecret = tw.ConsumerSecret }, Message = string.IsNullOrEmpty(tw.Message) ? inst.ShortDescription : tw.Message };
            }
            return null;
        }

        // An action's connection settings: <home>\<file> (e.g. SERVICENOW.xml, root SERVICENOW_CONFIGURATION; OPSGENIE.xml, root
        // OpsGenieClientConfig with ApiKey and ApiBaseUrl; SERVICEMANAGER.xml, root SERVICEMANAGER_CONFIGURATION with URL,
        // LOGON_USER and PASSWORD), as MAIL.xml for mail
        static T ReadConfig<T>(string file) where T : class
        {
            // Read at each firing, so edits take effect without a restart; a missing file or XML
            // that doesn't fit T throws, and FireAlert records FAILURE.
            using (var reader = File.OpenRead(Path.Combine(g_HomeDir, file)))
                return (T)new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(reader);
        }

        static string WriteMailWO(AlertEmailTable email, EventConsoleTable ev, EventInstanceTable inst)
        {
            string recipients = email.To, cc = email.Cc;
            int importance = email.Importance;
            // To and Cc are expanded in turn through one importance variable, so the Cc expansion
            // sees whatever the To expansion left there.
            AAMHelper.Helper.ReplaceEmailAddressMacro(ref recipients, ref importance);
            AAMHelper.Helper.ReplaceEmailAddressMacro(ref cc, ref importance);

            Directory.CreateDirectory(MailWODir);
            var wo = new AAMWorkOrder { Vendor = ev.Vendor };
            // Subject and message fall back to the instance's short and long descriptions; the
            // event and instance uuids tie the mail back to its event.
            wo.Collection.Add(new MailWOReq
            {
                Uuid = Guid.NewGuid(), bNoResponseRequired = true, Vendor = ev.Vendor, AlertName = email.name, RelatorName = ev.Relator,
                Type = (MailType)email.EmailType, Importance = importance, Recipients = recipients, Cc = cc,
                Subject = string.IsNullOrEmpty(email.Subject) ? inst.ShortDescription : email.Subject,
                Message = string.IsNullOrEmpty(email.MessageText) ? inst.LongDescription : email.MessageText,
                EventUUID = ev.uuid, InstanceUUID = inst.uuid
            });
            // A fresh GUID per file keeps two alerts fired in the same pass from overwriting each
            // other's work order.
            string file = Path.Combine(MailWODir, "{" + Guid.NewGuid() + "}.WO");
            if (!wo.WriteWO(file, true, out string err))
                throw new IOException(err);
            return file;
        }

        static string WriteSMSWO(AlertSMSTable sms, EventConsoleTable ev, EventInstanceTable inst)
        {
            string phones = sms.PhoneNumber;
            AAMHelper.Helper.ReplaceSMSMacro(ref phones);

            Directory.CreateDirectory(SMSWODir);
            var req = new SMSWOReq
            {
                Uuid = Guid.NewGuid(), bNoResponseRequired = true, Vendor = ev.Vendor, AlertName = sms.name, bWhatsApp = sms.bWhatsApp,
                Message = string.IsNullOrEmpty(sms.MessageText) ? inst.ShortDescription : sms.MessageText, EventUUID = ev.uuid, InstanceUUID = inst.uuid
            };
            // Numbers are split on commas and semicolons, empty entries dropped and the rest
            // trimmed: "111, 222;;333" gives 111, 222 and 333.
            req.arrPhoneNumber.AddRange(phones.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()));
            var wo = new AAMWorkOrder { Vendor = ev.Vendor };
            wo.Collection.Add(req);
            string file = Path.Combine(SMSWODir, "{" + Guid.NewGuid() + "}.WO");
            if (!wo.WriteWO(file, true, out string err))
                throw new IOException(err);
            return file;
        }

        /// <summary>
        /// Resolves the unresolved events with this machine and rule, whatever their relator; with
        /// keywords given, only those whose own keyword or a keyword row is listed. Example:
        /// ["disk"] leaves events without "disk" open.
        /// </summary>
        static void ResolveEvent(ResolveEventReq req, string reqUser)
        {
            DateTime now = DateTime.UtcNow;
            int resolved = (int)AAM_Console_Event_Status.RESOLVED;
            string[] keywords = req.Keywords ?? new string[0];
            using (var ctx = AAM_COPIA.GetDbContext())
            {
                AAM_COPIA.Update<EventConsoleTable>(ctx, (c, ev) =>
                {
                    // The predicate narrows only by machine, rule and status, so the keyword test
                    // runs inside the callback and returns early for events that don't match.
                    if (keywords.Length > 0 && !keywords.Contains(ev.Keyword) && !ev.eventkeywords.Any(k => keywords.Contains(k.Keyword)))
                        return;
                    ev.Status = resolved;
                    // Resolving clears the pending count, flags every keyword resolved and drops
                    // the event's waiting alerts; the memo uses Memo, or OKDetail when Memo is
                    // empty.
                    ev.PendingInstanceCount = 0;
                    ev.LatestStatusChangeTimeUtc = now;
                    foreach (var k in ev.eventkeywords)
                        k.Resolved = true;
                    DropPendingAlerts(c, new[] { ev.uuid });
                    ev.eventusermemos.Add(new EventUserMemoTable { uuid = Guid.NewGuid(), AnswerTimeUtc = now, AnswerStatus = resolved,
                                                                   Memo = string.IsNullOrEmpty(req.Memo) ? req.OKDetail : req.Memo, Operator = reqUser });
                }, e => e.Machine == req.Machine && e.Rule == req.Rule && e.Status != resolved);
            }
        }

        /// <summary>
        /// Answers, or with bResolve resolves, the event named by uuid, drops its waiting alerts
        /// and, if its post asked for it, resets its occurrence count.
        /// </summary>
        static void AnswerEvent(AnswerEventReq req, string reqUser)
        {
            DateTime now = DateTime.UtcNow;
            int status = (int)(req.bResolve ? AAM_Console_Event_Status.RESOLVED : AAM_Console_Event_Status.ANSWERED);
            // Captured from the callback: it stays null when no event has that uuid, which throws
            // MyUserException, logged by ProcessWorkOrders and not counted.
            EventConsoleTable answered = null;
            using (var ctx = AAM_COPIA.GetDbContext())
            {
                AAM_COPIA.Update<EventConsoleTable>(ctx, (c, ev) =>
                {
                    ev.Status = status;
                    ev.AnswerTimeUtc = now;
                    ev.MaintenanceUntilTimeUtc = req.MaintenanceUntilTimeUtc;
                    ev.LatestStatusChangeTimeUtc = now;
                    ev.eventusermemos.Add(new EventUserMemoTable { uuid = Guid.NewGuid(), AnswerTimeUtc = now, AnswerStatus = status, Memo = req.Memo, Operator = reqUser });
                    DropPendingAlerts(c, new[] { ev.uuid });
                    answered = ev;
                }, e => e.uuid == req.EventUuid);
            }
            if (answered == null)
                throw new MyUserException("Event {0} not found", req.EventUuid);
            if (answered.ResetOccurWhenAnswer)
                ResetOccur(answered.Machine, answered.Relator, answered.Rule, answered.Keyword);
        }

        /// <summary>
        /// Zeroes the occurrence count of one key and drops the waiting alerts of every event with
        /// that key, whatever its status, committing both in one SaveChanges.
        /// </summary>
        static void ResetOccur(string machine, string relator, string rule, string keyword)
        {
            relator = relator ?? string.Empty;
            keyword = keyword ?? string.Empty;
            using (var ctx = AAM_COPIA.GetDbContext())
            {
                foreach (var occur in ctx.eventoccurs.Where(o => o.Machine == machine && o.Relator == relator && o.Rule == rule && o.Keyword == keyword))
                    occur.Occurrence = 0;
                DropPendingAlerts(ctx, ctx.eventconsoles.Where(e => e.Machine == machine && e.Relator == relator && e.Rule == rule && e.Keyword == keyword).Select(e => e.uuid).ToList());
                ctx.SaveChanges();
            }
        }
    }
}
