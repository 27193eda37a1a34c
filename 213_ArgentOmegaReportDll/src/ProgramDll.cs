/*
 * ArgentOmegaReportDll.ProgramDll: the report program (ArgentOmegaReport.exe /REPORT:name /OUT:file [/FORMAT:PDF] [/HOME:dir]).
 * It opens the Omega database that SQLConfig.xml of its home (else the registry hive) names, through ElsaLia.Link, reads
 * the report definition (OmegaReportTable) and the RDL it names (OmegaRDLTable), sets the RDL's title, header, footer,
 * generated-on and time-zone boxes through AlriRio.RDL, fills each data set by running its query on the report's database
 * (the Omega or alert manager database, else the RDL's own data source) and renders the report into the output file.
 * Only RDL-specific reports are made here: the other report types are built by generators that are not in this tree.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using AlriRio;
using DrareVel;
using ElsaLia;
using Microsoft.Reporting.WinForms;
using ObnoLia;
using TorsaTor.Models;

namespace ArgentOmegaReportDll
{
    public static class ProgramDll
    {
        public static string g_HomeDir = Utilities.GetCurrentAssemblyDirectory();
        public static SQLDbCfgInfo g_SQLDbCfgInfo = new SQLDbCfgInfo();

        public static int MainHelper(string[] args)
        {
            string report = null, output = null;
            ReportExportFormat format = ReportExportFormat.PDF;
            foreach (string arg in args)
            {
                if (arg.ToUpper().StartsWith("/REPORT:"))
                    report = arg.Substring("/REPORT:".Length);
                else if (arg.ToUpper().StartsWith("/OUT:"))
                    output = arg.Substring("/OUT:".Length);
                else if (arg.ToUpper().StartsWith("/FORMAT:"))
                    format = (ReportExportFormat)Enum.Parse(typeof(ReportExportFormat), arg.Substring("/FORMAT:".Length), true);
                else if (arg.ToUpper().StartsWith("/HOME:"))
                    g_HomeDir = arg.Substring("/HOME:".Length);
            }
            if (String.IsNullOrEmpty(report) || String.IsNullOrEmpty(output))
            {
                Console.Error.WriteLine("Usage: ArgentOmegaReport.exe /REPORT:name /OUT:file [/FORMAT:PDF|WORD|EXCEL|IMAGE] [/HOME:dir]");
                return 1;
            }

            log4net.Config.BasicConfigurator.Configure();
            try
            {
                Link.GetOmegaSqlSettings(false, ref g_SQLDbCfgInfo, false, g_HomeDir);
                File.WriteAllBytes(output, Render(report, format));
                Console.WriteLine("Report '{0}' written to {1}", report, output);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Report '{0}' failed: {1}", report, ex.Message);
                return 1;
            }
        }

        public static byte[] Render(string name, ReportExportFormat format)
        {
            OmegaReportTable report = PelvatraOmega_COPIA.Query<OmegaReportTable>(m => m.name == name).FirstOrDefault();
            if (report == null)
                throw new MyUserException("Report '{0}' is not defined", name);
            if (report.report_type != AlriRio.Constants.uuidRDLSpecific)
                throw new MyUserException("Report '{0}' is not an RDL report: its type is made by a generator that is not part of this build", name);
            OmegaRDLTable rdlTable = PelvatraOmega_COPIA.Query<OmegaRDLTable>(m => m.name == report.RDL).FirstOrDefault();
            if (rdlTable == null)
                throw new MyUserException("RDL '{0}' of report '{1}' is not defined", report.RDL, name);

            RDL rdl = RDL.Parse(rdlTable.rdl);
            XmlNamespaceManager xMngr;
            XmlDocument doc = RDL.LoadRDL(rdlTable.rdl, out xMngr);
            bool bChanged = false;
            RDL.ReplaceTitle(doc, xMngr, report.title ?? report.name, ref bChanged);
            RDL.ReplaceHeader(doc, xMngr, report.header, !String.IsNullOrEmpty(report.logo_name), ref bChanged);
            RDL.ReplaceFooter(doc, xMngr, report.footer, ref bChanged);
            RDL.ReplaceGeneratedOn(doc, xMngr, report.custom_date_format, report.use_utc, ref bChanged);
            RDL.ReplaceTimeZone(doc, xMngr, report.use_utc, ref bChanged);

            LocalReport local = new LocalReport();
            local.LoadReportDefinition(new StringReader(RDL.GetRDL(doc)));
            foreach (RDLDataSet dataSet in rdl.DataSets)
                local.DataSources.Add(new ReportDataSource(dataSet.name, Fill(report, rdl, dataSet)));
            return local.Render(format.ToString());
        }

        /// <summary>Runs a data set's query on the report's database: Omega, the alert manager (on the Omega settings), the
        /// Forecaster (on its own settings) or the RDL's data source.</summary>
        public static DataTable Fill(OmegaReportTable report, RDL rdl, RDLDataSet dataSet)
        {
            DbConnection connection;
            switch ((ReportDBType)report.database)
            {
                case ReportDBType.OMEGA:
                    connection = PelvatraOmega_COPIA.GetDbContext(null).Database.Connection;
                    break;
                case ReportDBType.AAM:
                    Link.UseAAMSqlSettings(g_SQLDbCfgInfo, false, null);
                    connection = AAM_DAL.AAM_COPIA.GetDbContext(null).Database.Connection;
                    break;
                case ReportDBType.AOF:
                    SQLDbCfgInfo aof = new SQLDbCfgInfo();
                    Link.GetAOFSqlSettings(ref aof, false, g_HomeDir);
                    connection = AOF_DAL.AOF_COPIA.GetDbContext(null).Database.Connection;
                    break;
                default:
                    connection = new SqlConnection(rdl.GetConnectionString(dataSet.datasource));
                    break;
            }

            using (connection)
            {
                connection.Open();
                using (DbCommand command = connection.CreateCommand())
                {
                    command.CommandText = dataSet.query;
                    command.CommandType = (ReportQueryType)report.sql_query_type == ReportQueryType.STORED_PROCEDURE ? CommandType.StoredProcedure : CommandType.Text;
                    if (report.query_timeout.HasValue)
                        command.CommandTimeout = report.query_timeout.Value;
                    DataTable table = new DataTable(dataSet.name);
                    using (DbDataReader reader = command.ExecuteReader())
                        table.Load(reader);
                    return table;
                }
            }
        }
    }
}
