/*
 * Holds the fixed values shared across the program: file names of report definition (.rdl)
 * templates, identifier Guids, display names for built-in SQL items, and two default limits.
 * Nothing here runs logic. The const members are compiled into any code that reads them, while the
 * Guid, DateTime and string members are static fields set up once when the class initializes. Most
 * template names come in pairs: a plain name and a landscape counterpart ending in "_L".
 */
using System;

namespace AlriRio
{
    /// <summary>
    /// Being static, the class is never instantiated, and callers read members as Constants.Name.
    /// Its static field initializers run together on first access to any static field, so a failure
    /// in one of them makes every static field of the class unreachable.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Declared as double so it can hold a fractional width; the unit is not stated here.
        /// Because it is a const, a changed value reaches other assemblies only after they are
        /// rebuilt against this one.
        /// </summary>
        public const double defaultPageWidth = 8.0;
        /// <summary>
        /// Template and cover names follow the suffix rule: TEMPLATE.rdl pairs with TEMPLATE_L.rdl
        /// and COVER.rdl with COVER_L.rdl, where the member named Landscape holds the _L file.
        /// </summary>
        public const String templateRDL = "TEMPLATE.rdl";
        public const String templateLandscapeRDL = "TEMPLATE_L.rdl";
        public const String coverRDL = "COVER.rdl";
        public const String coverLandscapeRDL = "COVER_L.rdl";

        /// <summary>
        /// Query templates appear twice, once plain and once with a G_ prefix, and each has its own
        /// landscape form, giving four file names for this kind.
        /// </summary>
        public const String queryRDL = "QUERY.rdl";
        public const String queryLandscapeRDL = "QUERY_L.rdl";
        public const String g_queryRDL = "G_QUERY.rdl";
        public const String g_queryLandscapeRDL = "G_QUERY_L.rdl";

        public const String perfGraphRDL = "PERF_GRAPH.rdl";
        public const String perfGraphLandscapeRDL = "PERF_GRAPH_L.rdl";

        public const String perfGraphListRDL = "PERF_GRAPH_LIST.rdl";
        public const String perfGraphListLandscapeRDL = "PERF_GRAPH_LIST_L.rdl";

        public const String alertRDL = "ALERT.rdl";
        public const String alertLandscapeRDL = "ALERT_L.rdl";

        /// <summary>
        /// Unlike its neighbours, the SQL Server jobs template has no _L landscape counterpart
        /// among these constants.
        /// </summary>
        public const String sqlJobRDL = "SQL_SERVER_JOBS.rdl";

        public const String xrefRDL = "XREF.rdl";
        public const String xrefLandscapeRDL = "XREF_L.rdl";

        /// <summary>
        /// The SLA group has no landscape names. Its variants are built from name parts instead:
        /// SLA or SLA2, then nothing, _AGGR, _AGGR_TIME or _AGGR_TIME_BY_NODE. The four
        /// DETAIL_FIRST files, held by members named with Rev, exist only for SLA and not for SLA2.
        /// For example, SLA_AGGR_TIME_BY_NODE.rdl has SLA_AGGR_TIME_BY_NODE_DETAIL_FIRST.rdl, while
        /// SLA2_AGGR_TIME_BY_NODE.rdl has none.
        /// </summary>
        public const String slaRDL = "SLA.rdl";
        public const String sla2RDL = "SLA2.rdl";
        public const String slaAggrRDL = "SLA_AGGR.rdl";
        public const String sla2AggrRDL = "SLA2_AGGR.rdl";
        public const String slaAggrTimeRDL = "SLA_AGGR_TIME.rdl";
        public const String sla2AggrTimeRDL = "SLA2_AGGR_TIME.rdl";
        public const String slaRevRDL = "SLA_DETAIL_FIRST.rdl";
        public const String slaRevAggrRDL = "SLA_AGGR_DETAIL_FIRST.rdl";
        public const String slaRevAggrTimeRDL = "SLA_AGGR_TIME_DETAIL_FIRST.rdl";
        public const String slaAggrTimeByNodeRDL = "SLA_AGGR_TIME_BY_NODE.rdl";
        public const String sla2AggrTimeByNodeRDL = "SLA2_AGGR_TIME_BY_NODE.rdl";
        public const String slaRevAggrTimeByNodeRDL = "SLA_AGGR_TIME_BY_NODE_DETAIL_FIRST.rdl";

        /// <summary>
        /// KEYPERF and KEYPERFLIST join their words with no underscore, unlike PERF_GRAPH_LIST, and
        /// the exact spelling matters because these are file names.
        /// </summary>
        public const String keyperfRDL = "KEYPERF.rdl";
        public const String keyperfLandscapeRDL = "KEYPERF_L.rdl";
        public const String keyperfListRDL = "KEYPERFLIST.rdl";
        public const String keyperfListLandscapeRDL = "KEYPERFLIST_L.rdl";

        public const String statisticsRDL = "STATISTICS.rdl";
        public const String statisticsLandscapeRDL = "STATISTICS_L.rdl";

        public const String predictorRDL = "PREDICTOR.rdl";
        public const String predictorLandscapeRDL = "PREDICTOR_L.rdl";

        public const String perfForecastListRDL = "PERF_FORECAST_LIST.rdl";
        public const String perfForecastListLandscapeRDL = "PERF_FORECAST_LIST_L.rdl";

        /// <summary>
        /// Here the landscape name is declared before the plain one; declaration order has no
        /// effect on the values.
        /// </summary>
        public const String correlationLandscapeRDL = "CORRELATION_L.rdl";
        public const String correlationRDL = "CORRELATION.rdl";

        public const String topRDL = "TOP.rdl";
        public const String topLandscapeRDL = "TOP_L.rdl";

        /// <summary>
        /// These cover three layouts of the top report (plain, sparkline and sparkline chart), each
        /// with a landscape form. The landscape member names put Landscape before Sparkline, while
        /// the file names keep _L at the end.
        /// </summary>
        public const String topSparklineRDL = "TOP_SPARKLINE.rdl";
        public const String topLandscapeSparklineRDL = "TOP_SPARKLINE_L.rdl";
        public const String topSparklineChartRDL = "TOP_SPARKLINE_CHART.rdl";
        public const String topLandscapeSparklineChartRDL = "TOP_SPARKLINE_CHART_L.rdl";

        /// <summary>
        /// Guid cannot be a const in C#, so these identifiers are static fields built by parsing
        /// their strings during type initialization. A malformed string would throw FormatException
        /// there, which surfaces as TypeInitializationException on first use of the class. Compare
        /// them only as whole values.
        /// </summary>
        public static Guid uuidRDLSpecific = new Guid("972eea5f-697c-4eb5-8602-14b28bb7c790");
        public static Guid uuidPerfGraph = new Guid("1d4244e3-4985-4189-946e-7b99165b9422");
        public static Guid uuidSqlQuery = new Guid("c85b3493-510e-4f72-a672-621a955fd660");
        public static Guid uuidAlert = new Guid("402c85f0-80f9-4824-9a3e-8ce0bac09c72");
        public static Guid uuidAlertQuery = new Guid("6e85cb3a-f324-4c1e-83a8-b13c5dedd58e");
        public static Guid uuidCMDBX = new Guid("3e0b3c07-5ae5-47e8-9dd4-3867dd696725");
        public static Guid uuidPS = new Guid("d0d44325-3bb7-4859-9ffe-6d66d4a038c9");
        public static Guid uuidSqlJob = new Guid("e91820f6-0eef-4bca-bfcc-f06dfb5a8cf2");
        public static Guid uuidXref = new Guid("996741db-9763-48c6-97b4-2d1fdb8846d6");
        public static Guid uuidSLA = new Guid("dca7e3eb-f808-41ea-810e-f635cced33d9");
        public static Guid uuidPerfTopN = new Guid("b96aedf8-e846-45d6-8e50-c8310961948a");
        public static Guid uuidPerformance = new Guid("b8e4b954-4e7c-411f-9919-880ee5e04648");
        public static Guid uuidStatistics = new Guid("4f4fa00d-f277-40a7-b138-98c08f6ea87a");
        public static Guid uuidCompliance = new Guid("bd62caa4-fd55-4987-a4ee-9bc0918056e0");
        public static Guid uuidCoverPage = new Guid("d146a7f9-3d99-4ee9-862a-1a1d19b0fef5");
        public static Guid uuidForecastGraph = new Guid("6ceda2a3-fae2-4cba-8a39-21810b19dad1");
        public static Guid uuidPerfPredictor = new Guid("68b4bcb0-7085-4529-9747-fdd88a048bc6");
        /// <summary>
        /// Built with DateTimeKind.Utc, so its Kind is Utc and ToUniversalTime returns it unchanged
        /// rather than shifting it by the local offset.
        /// </summary>
        public static DateTime fakeStartTimeUtc = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        /// <summary>
        /// These compliance identifiers share the uuidCompliance prefix with the one declared above
        /// and, like every Guid here, are set during type initialization.
        /// </summary>
        public static Guid uuidComplianceComputerManagement = new Guid("287111ac-2956-4d21-96b2-ab74d4629bbb");
        public static Guid uuidComplianceDomainController = new Guid("b6243da6-91dd-4446-9b52-365ed7cbc3fe");
        public static Guid uuidComplianceDomainGroup = new Guid("48403134-373a-457a-839b-ccd53b5d1c21");
        public static Guid uuidComplianceDomainPolicy = new Guid("0ec75c16-e3f4-4a29-a131-e3d88e38968f");
        public static Guid uuidComplianceDomainUser = new Guid("f562e599-410a-475d-a821-fccd2e2d7f45");
        public static Guid uuidComplianceFileAudit = new Guid("28e8ed58-f2f7-4fd9-a938-6fbf417a17f5");
        public static Guid uuidCompliancePolicyObject = new Guid("db3eccb8-08ad-43fa-9f25-d084d6bda314");
        public static Guid uuidComplianceUserLogon = new Guid("116613a0-e9f9-4d42-bb8d-7b50b3be48ca");
        public static Guid uuidComplianceLogonFailure = new Guid("95767650-952e-4730-8748-9dfc38850a74");
        public static Guid uuidComplianceLogonLogoff = new Guid("aca7bd52-bf0a-438c-90b0-da5fdf0ba6b5");
        public static Guid uuidComplianceDomainUserLogon = new Guid("af0d12e3-6778-4a76-a8cf-df0a8224462f");
        public static Guid uuidComplianceDomainLogonFailure = new Guid("5fbd5324-27b4-4f01-ba75-f6baa317d5ed");
        public static Guid uuidComplianceDomainLogonLogoff = new Guid("88376bd5-48bc-4045-83f7-cb5df78b7d63");
        public static Guid uuidComplianceNPS = new Guid("a76b01ed-3434-4c2a-a636-ab14c3ceda70");
        public static Guid uuidComplianceOU = new Guid("b65ffaec-38ed-4808-b094-ee17bf4370f1");
        public static Guid uuidComplianceProcess = new Guid("447c58b9-9c20-4ebb-88bd-6718b496bf86");
        public static Guid uuidComplianceShare = new Guid("13c28a35-1aa5-44e2-b741-570cc75d88bd");
        public static Guid uuidComplianceShareAccess = new Guid("8b5cd70e-9098-4abc-8018-24790f7f5bfd");
        public static Guid uuidComplianceSystem = new Guid("3c975e0f-fbd8-4940-90c3-84b7b1bd6737");
        public static Guid uuidComplianceTask = new Guid("6af4a1f3-9af2-4806-8414-ab483f553fee");
        public static Guid uuidComplianceTerminal = new Guid("a3ada2a9-daa2-479a-9269-b9e37944aa07");
        public static Guid uuidComplianceGeneric = new Guid("2be07b8a-b1a2-45ce-bec5-d45de3e87205");

        /// <summary>
        /// These are names of built-in SQL items, written as verbatim (@) strings. None contains a
        /// backslash or quote, so the @ changes nothing. Each constant is the text value itself, so
        /// editing one changes the value every reader sees, not just a symbol.
        /// </summary>
        public static String buildInSQL_SystemEvents = @"System Events";
        public static String buildInSQL_UserEvents = @"User Events";
        public static String buildInSQL_AuditEvents = @"Audit Events";

        public static String buildInSQL_InstalledSoftware = @"Installed Software";
        public static String buildInSQL_InstalledHotfix = @"Installed Hotfixes";
        public static String buildInSQL_PendingUpdates = @"Pending Updates";
        public static String buildInSQL_PendingUpdateSummary = @"Pending Update Summary";
        public static String buildInSQL_NotMonitoredNodes = @"Licensed Nodes But Not Being Monitored";
        public static String buildInSQL_NotLicensedNodes = @"Not Licensed CMDB-X Nodes";

        public static String buildInSQL_LinuxLogonActivity = @"Linux Logon Activity";
        public static String buildInSQL_AzureLogonActivity = @"Azure Logon Activity";
        public static String buildInSQL_AzureLogonFailure = @"Azure Logon Failures";
        public static String buildInSQL_AzureLogonSuccess = @"Azure Logon Successes";
        /// <summary>
        /// The number 30 appears only inside this text; nothing in this class limits anything to
        /// 30.
        /// </summary>
        public static String buildInSQL_AuditFailureTop30 = @"Top 30 Audit Failures";
        public static String buildInSQL_AuditFailure = @"Audit Failures";
        public static String buildInSQL_AuditFailure_Summary = @"Audit Failure Summary";
        public static String buildInSQL_ExcessiveAuditFailure = @"Excessive Audit Failures";
        public static String buildInSQL_AzureADAuditSuccess = @"Azure Directory Audit Successes";
        public static String buildInSQL_AzureADAuditFailure = @"Azure Directory Audit Failures";

        public static String buildInSQL_DailyInstance = @"Daily Fired Event Instances Per Machine";
        public static String buildInSQL_TotalDailyInstance = @"Daily Fired Event Instances";
        public static String buildInSQL_TopMostEvents = @"Nodes With Most Fired Event Instances";
        public static String buildInSQL_NodesWithEvent = @"Node Count With And Without Event";
        public static String buildInSQL_UsedCredential = @"Used Credentials And CMDB-X Nodes";

        /// <summary>
        /// Both default limits are const ints, so like the template names they are copied into
        /// callers at compile time. Only the look-back value names its unit, days; the timeout's
        /// unit is not stated here.
        /// </summary>
        public const int DefaultMaxLookbackDays = 365;
        public const int DefaultSQLTimeout = 120;
    }
}
