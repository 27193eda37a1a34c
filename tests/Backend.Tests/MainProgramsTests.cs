/*
 * Starts the built programs as separate processes under mono, each test in a fresh temp folder
 * whose SQLConfig.xml points at a SQLite file in that same folder. Before or after a run, the test
 * opens that file itself through the static data layer to add rows or check tables. Programs that
 * keep running go through RunUntilLogged, which polls the program's log and then kills it.
 * Programs that end go through Run.Program, which returns an exit code and output. Both classes
 * sit in xUnit collections because their data layers keep connection settings in statics, so tests
 * that share those statics never run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ObnoLia;
using TorsaTor;
using TorsaTor.Models;
using Xunit;

namespace Backend.Tests
{
    // The Omega programs started from out/: the engine (163 over 212: ElsaLia.Link databases, CyleDex plug-in pool) and the
    // report program (183 over 213: AlriRio.RDL on a report kept in the Omega database). The report test writes through
    // PelvatraOmega_COPIA's statics: it runs in the collection of the other core database tests.
    [Collection("GSO_COPIA")]
    public class MainProgramsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own folder; the "N"
        /// format gives 32 hex digits without dashes.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "main-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The same path goes into SQLConfig.xml and into GetSqliteJson, so the program and the
        /// test open one database file.
        /// </summary>
        string Db => Path.Combine(dir, "omega.db");

        public MainProgramsTests()
        {
            Directory.CreateDirectory(dir);
            // The programs read this file from the folder passed as /HOME.
            File.WriteAllText(Path.Combine(dir, "SQLConfig.xml"), "<SQL_SERVER_CONFIGURATION><SQL_TYPE>SQLite</SQL_TYPE><SQL_DATABASE>" + Db + "</SQL_DATABASE></SQL_SERVER_CONFIGURATION>");
        }

        /// <summary>
        /// Errors are swallowed, for example when a killed process still holds a file, so a failed
        /// delete never fails a test.
        /// </summary>
        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        [Fact]
        public void EngineSetsUpItsDatabasesAndLoadsNoPlugInWithoutALicence()
        {
            // The engine does not exit by itself, so the test waits for its start line in
            // ArgentOmegaMain.log in the home folder.
            string text = RunUntilLogged("ArgentOmegaMain.exe", "/HOME:" + dir + " /ENGINE_ALIAS:ENG1", dir, Path.Combine(dir, "ArgentOmegaMain.log"), "Omega engine ENG1 started");
            Assert.Contains("Omega engine ENG1 started", text);
            Assert.Contains("No licensed product: no plug-in is loaded", text);
            // the Omega tables and those it shares with the alert manager, calendar, CMDB-X and global settings, in one file
            Assert.True(PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SQLite, PelvatraOmega_COPIA.GetSqliteJson(Db), null, null));
            // The engine has already created the schema by this point, so this only reads what it
            // wrote.
            using (var context = PelvatraOmega_COPIA.GetDbContext())
            {
                var tables = context.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList();
                Assert.Contains("VALNEVO_OMEGA_REPORT", tables);
                Assert.Contains("VALNEVO_OMEGA_ENGINE", tables);
                Assert.Contains("VALNEVO_CALENDAR", tables);
                // Matched by prefix, since no single table name of that group is checked.
                Assert.Contains(tables, t => t.StartsWith("VALNEVO_AAM_"));
            }
        }

        [Fact]
        public void EngineLoadsNoPlugInOfALicenceThatDoesNotReadBack()
        {
            // a Lite licence row whose licence text was altered: its products and expiry columns grant nothing
            Assert.True(PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SQLite, PelvatraOmega_COPIA.GetSqliteJson(Db), null, null));
            // Here the test creates the schema itself before the engine runs, so the licence row
            // can be inserted first.
            Assert.True(PelvatraOmega_COPIA.CheckDatabase());
            // The expiry lies 14 days ahead and one product is attached, yet the engine must still
            // grant nothing because the licence text cannot be read.
            var licence = new OmegaLicenseTable { uuid = Guid.NewGuid(), apply_license_time_utc = DateTime.UtcNow, expiration_utc = DateTime.UtcNow.AddDays(14), is_lite_license = true, company = "Acme", license = "altered" };
            // mother_uuid ties the product row to the licence row's uuid.
            licence.omegalicenseproducts = new List<OmegaLicenseProductTable> { new OmegaLicenseProductTable { uuid = Guid.NewGuid(), mother_uuid = licence.uuid, name = "Pelvatra Omega for SNMP", abbrev = "PelvatraOmegaforSNMP", ip = 20 } };
            PelvatraOmega_COPIA.Add(licence);

            // With no alias given, the wait ends at the first log line containing "Omega engine".
            string text = RunUntilLogged("ArgentOmegaMain.exe", "/HOME:" + dir, dir, Path.Combine(dir, "ArgentOmegaMain.log"), "Omega engine");
            Assert.Contains("The license is not valid: The license cannot be read", text);
            Assert.Contains("No licensed product: no plug-in is loaded", text);
            // The product's abbrev would appear in a "ready" line if its plug-in had loaded.
            Assert.DoesNotContain("(PelvatraOmegaforSNMP) ready", text);
        }

        // Starts a program that runs until stopped, waits for its log line, then ends it.
        internal static string RunUntilLogged(string exe, string args, string workDir, string log, string line)
        {
            // The exe path is quoted so spaces survive, but args are appended as they are. When
            // exe is already rooted, as in the SIEM test, Path.Combine returns it unchanged and
            // Run.Out is ignored.
            var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Run.Out, exe) + "\" " + args)
            { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = workDir };
            // Makes Mono ignore case and backslash differences in file paths.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(workDir, "registry");   // no product key of an install test
            using (var p = Process.Start(psi))
            {
                // Output and error are read asynchronously and dropped, so the child never blocks
                // on a full pipe while the test polls the log.
                p.OutputDataReceived += (s, e) => { };
                p.ErrorDataReceived += (s, e) => { };
                p.BeginOutputReadLine();
                p.BeginErrorReadLine();
                try
                {
                    // Polls every 500 ms at most 120 times, about 60 seconds, and stops early once
                    // the log exists and holds the line. On timeout the loop just ends, and the
                    // caller's Contains asserts then report the missing text.
                    for (int i = 0; i < 120 && !(File.Exists(log) && ReadShared(log).Contains(line)); i++) Thread.Sleep(500);
                    // A program that exits before its line appears, or before the timeout, fails
                    // here with its name in the message.
                    Assert.False(p.HasExited, exe + " ended");
                    return ReadShared(log);
                }
                finally
                {
                    // Runs whether the asserts passed or not, since the program would otherwise
                    // keep running; the HasExited check avoids calling Kill on a process that has
                    // already ended.
                    if (!p.HasExited) p.Kill();
                }
            }
        }

        [Fact]
        public void EngineWithoutSqlSettingsStopsWithError()
        {
            string empty = Path.Combine(dir, "empty");
            Directory.CreateDirectory(empty);
            // A home folder with no SQLConfig.xml, and its own registry folder.
            var (code, _) = Run.Program("ArgentOmegaMain.exe", "/HOME:" + empty, empty, registry: Path.Combine(empty, "registry"));
            Assert.Equal(1, code);
            // The log is still written to the home folder even though the configuration could not
            // be read.
            Assert.Contains("Failed to read product SQL configuration", File.ReadAllText(Path.Combine(empty, "ArgentOmegaMain.log")));
        }

        internal static string ReadShared(string path)
        {
            // FileShare.ReadWrite lets the test read the log while the running program still has
            // it open for writing. FileMode.Open throws when the file is absent, which is why
            // RunUntilLogged checks File.Exists first.
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(fs).ReadToEnd();
        }

        /// <summary>
        /// One data set selects the configuration keys and values ordered by key. Its data source
        /// points at port 1 on the loopback address with a 2-second timeout, so a report that
        /// really uses it fails quickly. Body width is 6.5in, page width is 8.5in, and the page has
        /// a footer textbox.
        /// </summary>
        const string Rdl = @"<?xml version=""1.0"" encoding=""utf-8""?>
<Report xmlns=""http://schemas.microsoft.com/sqlserver/reporting/2016/01/reportdefinition"">
  <DataSources><DataSource Name=""Omega""><ConnectionProperties><DataProvider>SQL</DataProvider><ConnectString>Data Source=127.0.0.1,1;Initial Catalog=Omega;Connect Timeout=2</ConnectString></ConnectionProperties></DataSource></DataSources>
  <DataSets><DataSet Name=""Settings""><Query><DataSourceName>Omega</DataSourceName>
    <CommandText>SELECT KEY_NAME, KEY_VALUE FROM VALNEVO_OMEGA_CONFIGURATION ORDER BY KEY_NAME</CommandText></Query>
    <Fields><Field Name=""KEY_NAME""><DataField>KEY_NAME</DataField></Field><Field Name=""KEY_VALUE""><DataField>KEY_VALUE</DataField></Field></Fields></DataSet></DataSets>
  <ReportSections><ReportSection>
    <Body><ReportItems>
      <Textbox Name=""ReportTitle""><Paragraphs><Paragraph><TextRuns><TextRun><Value>Title</Value></TextRun></TextRuns></Paragraph></Paragraphs></Textbox>
      <Textbox Name=""ReportGeneratedOn""><Paragraphs><Paragraph><TextRuns><TextRun><Value>Generated</Value></TextRun></TextRuns></Paragraph></Paragraphs></Textbox>
    </ReportItems></Body>
    <Width>6.5in</Width>
    <Page><PageWidth>8.5in</PageWidth><PageFooter><ReportItems><Textbox Name=""ReportFooter""><Paragraphs><Paragraph><TextRuns><TextRun><Value>Footer</Value></TextRun></TextRuns></Paragraph></Paragraphs></Textbox></ReportItems></PageFooter></Page>
  </ReportSection></ReportSections>
</Report>";

        void NewReport(string name, Guid type, int database)
        {
            // RDL holds the name of the RDL row, "LIST", and the title is the name plus " title",
            // which the PDF check later looks for.
            PelvatraOmega_COPIA.Add(new OmegaReportTable { uuid = Guid.NewGuid(), name = name, report_type = type, RDL = "LIST", title = name + " title", footer = "Not Used", database = database });
        }

        (int Code, string Output) Report(string name, string outFile)
        {
            // /REPORT:name is quoted as one argument so a name with spaces stays whole.
            return Run.Program("ArgentOmegaReport.exe", "\"/REPORT:" + name + "\" /OUT:" + outFile + " /HOME:" + dir, dir);
        }

        [Fact]
        public void ReportRendersRdlReportFromOmegaDatabaseRows()
        {
            Assert.True(PelvatraOmega_COPIA.Initialize(PelvatraOmega_DBType.SQLite, PelvatraOmega_COPIA.GetSqliteJson(Db), null, null));
            Assert.True(PelvatraOmega_COPIA.CheckDatabase());
            // The row that NewReport's RDL column names.
            PelvatraOmega_COPIA.Add(new OmegaRDLTable { uuid = Guid.NewGuid(), name = "LIST", rdl = Rdl });
            // An RDL report on the OMEGA database: its data set query runs on this SQLite file
            // rather than on the RDL's own connection string.
            NewReport("Settings", AlriRio.Constants.uuidRDLSpecific, (int)AlriRio.ReportDBType.OMEGA);
            // Inserted in reverse key order, so only the query's ORDER BY KEY_NAME puts MAX_EVENTS
            // before RETAIN_DAYS.
            PelvatraOmega_COPIA.Add(new OmegaConfigTable { uuid = Guid.NewGuid(), key_name = "RETAIN_DAYS", key_value = "30" });
            PelvatraOmega_COPIA.Add(new OmegaConfigTable { uuid = Guid.NewGuid(), key_name = "MAX_EVENTS", key_value = "500" });

            string pdf = Path.Combine(dir, "settings.pdf");
            var (code, output) = Report("Settings", pdf);
            Assert.True(code == 0, output);
            // The PDF bytes are decoded as ASCII so that text drawn as PDF string literals,
            // written in parentheses, can be searched.
            string text = Encoding.ASCII.GetString(File.ReadAllBytes(pdf));
            Assert.StartsWith("%PDF-", text);
            // the title set from the report definition, the footer left out, then the data set's rows in the query's order
            Assert.Contains("(Settings title)", text);
            Assert.DoesNotContain("(Footer)", text);
            Assert.DoesNotContain("(Generated)", text);
            // The header row joins the field names with " | " and must come before the first data
            // row.
            Assert.True(text.IndexOf("(MAX_EVENTS | 500)") > text.IndexOf("(KEY_NAME | KEY_VALUE)"));
            Assert.True(text.IndexOf("(RETAIN_DAYS | 30)") > text.IndexOf("(MAX_EVENTS | 500)"));

            // a report of another type, an unknown report and a data set on the RDL's own (unreachable) SQL Server fail
            NewReport("Alerts", AlriRio.Constants.uuidAlert, (int)AlriRio.ReportDBType.OMEGA);
            // SPECIFIED makes the report use the RDL's own data source, the unreachable one.
            NewReport("Remote", AlriRio.Constants.uuidRDLSpecific, (int)AlriRio.ReportDBType.SPECIFIED);
            var alerts = Report("Alerts", Path.Combine(dir, "a.pdf"));
            Assert.Equal(1, alerts.Code);
            Assert.Contains("is not an RDL report", alerts.Output);
            var unknown = Report("Nope", Path.Combine(dir, "n.pdf"));
            Assert.Equal(1, unknown.Code);
            Assert.Contains("Report 'Nope' is not defined", unknown.Output);
            var remote = Report("Remote", Path.Combine(dir, "r.pdf"));
            Assert.Equal(1, remote.Code);
            // A failed report leaves no output file.
            Assert.False(File.Exists(Path.Combine(dir, "r.pdf")));
        }

        // RDL.Parse: a width in inches reads the same under a culture with a decimal comma, and a COLUMN_1 field in any
        // data set, not only the last, marks the report as one to construct
        [Fact]
        public void RdlParseReadsWidthUnderAnyCultureAndFindsColumn1InAnyDataSet()
        {
            // KEY_NAME's field becomes COLUMN_1 in the first data set, and a second data set
            // "Other" is appended, so COLUMN_1 sits in the first of two data sets rather than the
            // last.
            string rdl = Rdl.Replace("<DataField>KEY_NAME</DataField>", "<DataField>COLUMN_1</DataField>").Replace("</DataSet></DataSets>",
                "</DataSet><DataSet Name=\"Other\"><Query><DataSourceName>Omega</DataSourceName><CommandText>SELECT 1</CommandText></Query>" +
                "<Fields><Field Name=\"X\"><DataField>X</DataField></Field></Fields></DataSet></DataSets>");
            var culture = Thread.CurrentThread.CurrentCulture;
            // de-DE uses a decimal comma. A culture-sensitive parse of "6.5" there treats the dot
            // as a group separator and would not give 6.5.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                AlriRio.RDL parsed = AlriRio.RDL.Parse(rdl);
                Assert.Equal(2, parsed.DataSets.Count);
                // PageWidth is expected to be 6.5, the body's Width, not the 8.5 given in
                // PageWidth.
                Assert.Equal(6.5, parsed.PageWidth);
                Assert.True(parsed.to_be_constructed);
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        }
    }

    // The SIEM main (096 over 214): its data layer keeps its settings in statics, as in SiemTests.
    [Collection("PelvatraSIEM_COPIA")]
    public class SiemMainProgramTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "siemmain-" + Guid.NewGuid().ToString("N"));

        public SiemMainProgramTests()
        {
            // home holds the configuration and the databases, program holds the copied binaries,
            // and cwd is only the working directory, checked later to be empty.
            foreach (string sub in new[] { "home", "program", "cwd" })
                Directory.CreateDirectory(Path.Combine(dir, sub));
            File.WriteAllText(Path.Combine(dir, "home", "SQLConfig.xml"), "<SQL_SERVER_CONFIGURATION><SQL_TYPE>SQLite</SQL_TYPE><SQL_DATABASE>" +
                Path.Combine(dir, "home", "omega.db") + "</SQL_DATABASE></SQL_SERVER_CONFIGURATION>");
        }

        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        [Fact]
        public void SiemMainSetsUpTheSiemDatabaseAndRuns()
        {
            // a copy of the program with a user's SIEMLogic.json beside it (no templates ship), started from another folder
            string program = Path.Combine(dir, "program"), home = Path.Combine(dir, "home");
            // Copies every dll, plus every file whose name starts with ZenteVel.exe, such as a
            // config file beside it.
            foreach (string f in Directory.GetFiles(Run.Out).Where(f => f.EndsWith(".dll") || Path.GetFileName(f).StartsWith("ZenteVel.exe")))
                File.Copy(f, Path.Combine(program, Path.GetFileName(f)));
            // Two entries, so the log must count 2 and name both.
            File.WriteAllText(Path.Combine(program, "SIEMLogic.json"), "[{\"uuid\":\"" + Guid.NewGuid() + "\",\"DisplayName\":\"Logon storm\"}," +
                "{\"uuid\":\"" + Guid.NewGuid() + "\",\"DisplayName\":\"Share sweep\"}]");
            string text = MainProgramsTests.RunUntilLogged(Path.Combine(program, "ZenteVel.exe"), "/HOME:" + home + " /ENGINE_ALIAS:S1", Path.Combine(dir, "cwd"),
                Path.Combine(home, "PelvatraSIEMComplete_Svc_Log.txt"), "SIEM main S1 started");
            Assert.Contains("SIEM main S1 started", text);
            // The count 2 matches the two entries written to SIEMLogic.json.
            Assert.Contains("SIEM logic .............................. 2", text);
            Assert.Contains("Logon storm", text);
            Assert.Contains("Share sweep", text);
            // on SQLite the SIEM database lies beside the database SQLConfig.xml names, wherever the program is started
            Assert.Empty(Directory.GetFiles(Path.Combine(dir, "cwd")));
            // The SIEM statics are opened here on the SIEM database in the home folder; the rows
            // added at the end go through them.
            Assert.True(MivoVio.PelvatraSIEM_COPIA.Initialize(MivoVio.PelvatraSIEM_DBType.SQLite, MivoVio.PelvatraSIEM_COPIA.GetSqliteJson(Path.Combine(home, "PelvatraSIEMComplete.db")), null));
            using (var context = MivoVio.PelvatraSIEM_COPIA.GetDbContext())
                Assert.Contains("VALNEVO_SIEM_WATERMARK", context.Database.SqlQuery<string>("SELECT name FROM sqlite_master WHERE type = 'table'").ToList());

            // the SIEM purge on that new database, which has no default repository, long term archive or retain days set
            File.Copy(Path.Combine(Run.Out, "PrivaNo.exe"), Path.Combine(program, "PrivaNo.exe"));
            // PrivaNo.exe gets no /HOME, so the configuration is copied beside it and its folder
            // is used as the working directory.
            File.Copy(Path.Combine(home, "SQLConfig.xml"), Path.Combine(program, "SQLConfig.xml"));
            var purge = Run.Program(Path.Combine(program, "PrivaNo.exe"), "", program);
            // A missing retain policy is reported in the output but still exits with 0.
            Assert.Equal(0, purge.Code);
            Assert.Contains("Default Archive Repository does not have retain policy configured", purge.Output);

            // the purge of all repositories takes in the default long term archive and its retain days
            string lta = Path.Combine(dir, "lta");
            // A dated folder far older than the 1 retain day set below.
            Directory.CreateDirectory(Path.Combine(lta, "2000-01-01"));
            MivoVio.PelvatraSIEM_COPIA.Add(new NorveNex.Models.ConfigTable { uuid = Guid.NewGuid(), key_name = "DEFAULT_LTA", key_value = lta });
            MivoVio.PelvatraSIEM_COPIA.Add(new NorveNex.Models.ConfigTable { uuid = Guid.NewGuid(), key_name = "DEFAULT_LTA_RETAIN_DAYS", key_value = "1" });
            // "*" selects all repositories, which takes in the default long term archive.
            purge = Run.Program(Path.Combine(program, "PrivaNo.exe"), "/repository:*", program);
            Assert.Equal(0, purge.Code);
            // The purge output becomes the failure message if the folder survives.
            Assert.False(Directory.Exists(Path.Combine(lta, "2000-01-01")), purge.Output);
        }
    }
}
