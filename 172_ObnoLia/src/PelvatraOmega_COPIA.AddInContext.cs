/*
 * Creates a new database row for any of a fixed set of entity types through one generic Add
 * method, which picks its branch by comparing typeof(T) with each known type in turn. Every branch
 * replaces the object's uuid with a fresh Guid, puts the object into the matching set on the
 * TorsaTorContext and calls SaveChanges at once, returning that call's result. Types that carry a
 * record_header first get the header initialized with the optional audit user, and then get an md5
 * checksum stored in it, in that order. All rule types share one set on the context, and so do all
 * network-scan types. A type with no branch ends in a MyUserException.
 */
using System;

using DrareVel;
using TorsaTor;
using TorsaTor.Models;
using GarroLia;

namespace ObnoLia
{
    /// <summary>
    /// All functions that perform an update operation (Add,Delete,Edit) on
    /// the Omega objects are contained in this class.
    /// </summary>
    public static partial class PelvatraOmega_COPIA
    {
        /// <summary>
        /// Add a specific object to the Omega DB
        /// </summary>
        /// <param name="auditUser">Current user, if provided, we will audit who changes an existing entry</param>
        public static int Add<T>(TorsaTorContext context, T data, DbAuditUser auditUser = null)
        {
            // Matching is by exact type. typeof(T) is the type argument fixed at the call site, so
            // a call whose T is a base class or object reaches the throw at the end even when data
            // is one of these classes. No two checks name the same class, so the order of the
            // checks only changes how many comparisons run before a match.
            if (typeof(T) == typeof(OmegaLicenseTable))
            {
                // Because T is exactly this class, the as cast cannot fail on a non-null value. If
                // data is null the cast yields null, and the uuid assignment below throws a
                // NullReferenceException before anything reaches the context.
                OmegaLicenseTable omega_licensetable = data as OmegaLicenseTable;
                // Any uuid the caller already set is overwritten. The as operator needs a
                // reference type, so the caller's own instance is what changes, and after the call
                // it holds the new key.
                omega_licensetable.uuid = Guid.NewGuid();
                // The header is initialized with true and the optional audit user; a null
                // auditUser is passed through as it is. This runs before the checksum, so any
                // header fields that calculateCheckSum reads already hold their initialized
                // values.
                omega_licensetable.record_header.Initialize(true, auditUser);
                // The checksum is the last field written. A change to the object after this line
                // and before saving could leave the stored checksum out of step with the data it
                // was taken from.
                omega_licensetable.record_header.md5_checksum = omega_licensetable.calculateCheckSum();
                // Licenses go into their own set; the SaveChanges call on the next line is what
                // the method returns.
                context.omegalicenses.Add(omega_licensetable);
                // Each branch saves and returns at once, so one Add call means one SaveChanges,
                // and adding a batch of records costs one save per record. The int returned is
                // whatever SaveChanges reports.
                return context.SaveChanges();
            }

            // SLA status rows have no header step: only the uuid is set, so auditUser is not used
            // and no checksum is stored for this type.
            if (typeof(T) == typeof(OmegaSLAStatusTable))
            {
                // The variable is named for status and is scoped to this if block, like every
                // local in the branches below.
                OmegaSLAStatusTable omega_statustable = data as OmegaSLAStatusTable;
                omega_statustable.uuid = Guid.NewGuid();
                context.omegaslastatuss.Add(omega_statustable);
                return context.SaveChanges();
            }

            // Rule execution rows follow the same short path as status rows: a new uuid, the set
            // and an immediate save, with no header and no checksum.
            if (typeof(T) == typeof(OmegaRuleExecutionTable))
            {
                OmegaRuleExecutionTable omega_ruleexecutiontable = data as OmegaRuleExecutionTable;
                omega_ruleexecutiontable.uuid = Guid.NewGuid();
                context.omegaruleexecutions.Add(omega_ruleexecutiontable);
                return context.SaveChanges();
            }

            // Excessive audit failure rows also skip the header, so a value passed in auditUser
            // has no effect on them.
            if (typeof(T) == typeof(OmegaExcessiveAuditFailureTable))
            {
                OmegaExcessiveAuditFailureTable omega_excessiveauditfailuretable = data as OmegaExcessiveAuditFailureTable;
                omega_excessiveauditfailuretable.uuid = Guid.NewGuid();
                context.omegaexcessiveauditfailures.Add(omega_excessiveauditfailuretable);
                return context.SaveChanges();
            }

            // Daughter rows take the full path: new uuid, header initialized with the audit user,
            // checksum, then the save.
            if (typeof(T) == typeof(OmegaDaughterTable))
            {
                OmegaDaughterTable omega_daughtertable = data as OmegaDaughterTable;
                omega_daughtertable.uuid = Guid.NewGuid();
                omega_daughtertable.record_header.Initialize(true, auditUser);
                omega_daughtertable.record_header.md5_checksum = omega_daughtertable.calculateCheckSum();
                context.omegadaughters.Add(omega_daughtertable);
                return context.SaveChanges();
            }

            // Agent rows take the full path, with the header filled before the checksum is
            // computed.
            if (typeof(T) == typeof(OmegaAgentTable))
            {
                OmegaAgentTable omega_agenttable = data as OmegaAgentTable;
                omega_agenttable.uuid = Guid.NewGuid();
                omega_agenttable.record_header.Initialize(true, auditUser);
                omega_agenttable.record_header.md5_checksum = omega_agenttable.calculateCheckSum();
                context.omegaagents.Add(omega_agenttable);
                return context.SaveChanges();
            }

            // Config rows take the full path; their checksum, like every other, is taken only
            // after uuid and header are set.
            if (typeof(T) == typeof(OmegaConfigTable))
            {
                OmegaConfigTable omega_configtable = data as OmegaConfigTable;
                omega_configtable.uuid = Guid.NewGuid();
                omega_configtable.record_header.Initialize(true, auditUser);
                omega_configtable.record_header.md5_checksum = omega_configtable.calculateCheckSum();
                context.omegaconfigs.Add(omega_configtable);
                return context.SaveChanges();
            }

            // Task state rows get only a new uuid before the save; there is no header or checksum
            // to keep current.
            if (typeof(T) == typeof(OmegaTaskStateTable))
            {
                OmegaTaskStateTable omega_taskstatetable = data as OmegaTaskStateTable;
                omega_taskstatetable.uuid = Guid.NewGuid();
                context.omegataskstates.Add(omega_taskstatetable);
                return context.SaveChanges();
            }

            // Job watermark rows, like task state rows, are saved with just a fresh uuid.
            if (typeof(T) == typeof(OmegaJobWatermarkTable))
            {
                OmegaJobWatermarkTable omega_jobwatermarktable = data as OmegaJobWatermarkTable;
                omega_jobwatermarktable.uuid = Guid.NewGuid();
                context.omegajobwatermarks.Add(omega_jobwatermarktable);
                return context.SaveChanges();
            }

            // Relator rows take the full header-and-checksum path into their own set.
            if (typeof(T) == typeof(OmegaRelatorTable))
            {
                OmegaRelatorTable omega_relatortable = data as OmegaRelatorTable;
                omega_relatortable.uuid = Guid.NewGuid();
                omega_relatortable.record_header.Initialize(true, auditUser);
                omega_relatortable.record_header.md5_checksum = omega_relatortable.calculateCheckSum();
                context.omegarelators.Add(omega_relatortable);
                return context.SaveChanges();
            }

            // Workflow rows take the full path.
            if (typeof(T) == typeof(OmegaWorkflowTable))
            {
                OmegaWorkflowTable omega_workflowtable = data as OmegaWorkflowTable;
                omega_workflowtable.uuid = Guid.NewGuid();
                omega_workflowtable.record_header.Initialize(true, auditUser);
                omega_workflowtable.record_header.md5_checksum = omega_workflowtable.calculateCheckSum();
                context.omegaworkflows.Add(omega_workflowtable);
                return context.SaveChanges();
            }

            // Last perf value rows get only a uuid; auditUser is not used.
            if (typeof(T) == typeof(OmegaPerfLastValueTable))
            {
                OmegaPerfLastValueTable omega_perflastvaluetable = data as OmegaPerfLastValueTable;
                omega_perflastvaluetable.uuid = Guid.NewGuid();
                context.omegaperflastvalues.Add(omega_perflastvaluetable);
                return context.SaveChanges();
            }

            // Rule extra rows take the full path and keep their own set, separate from the rule
            // set used below.
            if (typeof(T) == typeof(OmegaRuleExtraTable))
            {
                OmegaRuleExtraTable omega_ruleextratable = data as OmegaRuleExtraTable;
                omega_ruleextratable.uuid = Guid.NewGuid();
                omega_ruleextratable.record_header.Initialize(true, auditUser);
                omega_ruleextratable.record_header.md5_checksum = omega_ruleextratable.calculateCheckSum();
                context.omegaruleextras.Add(omega_ruleextratable);
                return context.SaveChanges();
            }

            // From this check through the AS400 message-queue check, every rule class goes into
            // the single omegabaselinerules set, so those classes share one collection on the
            // context. Each still needs its own check, because dispatch is by exact typeof(T), and
            // each reuses the name omega_ruletable inside its own if block.
            if (typeof(T) == typeof(OmegaRuleSLATable))
            {
                OmegaRuleSLATable omega_ruletable = data as OmegaRuleSLATable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // PS rules go into the shared rule set with the full header-and-checksum path.
            if (typeof(T) == typeof(OmegaRulePSTable))
            {
                OmegaRulePSTable omega_ruletable = data as OmegaRulePSTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }


            // WMI rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleWMITable))
            {
                OmegaRuleWMITable omega_ruletable = data as OmegaRuleWMITable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // Unix rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleUnixTable))
            {
                OmegaRuleUnixTable omega_ruletable = data as OmegaRuleUnixTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // Down rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleDownTable))
            {
                OmegaRuleDownTable omega_ruletable = data as OmegaRuleDownTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // Service rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleServiceTable))
            {
                OmegaRuleServiceTable omega_ruletable = data as OmegaRuleServiceTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // Proc rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleProcTable))
            {
                OmegaRuleProcTable omega_ruletable = data as OmegaRuleProcTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // Perf rules go into the shared rule set; this class is distinct from
            // OmegaPerfLastValueTable above, which has no header step.
            if (typeof(T) == typeof(OmegaRulePerfTable))
            {
                OmegaRulePerfTable omega_ruletable = data as OmegaRulePerfTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // SSL certificate rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleSSLCertTable))
            {
                OmegaRuleSSLCertTable omega_ruletable = data as OmegaRuleSSLCertTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // Command rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleCommandTable))
            {
                OmegaRuleCommandTable omega_ruletable = data as OmegaRuleCommandTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // File rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleFileTable))
            {
                OmegaRuleFileTable omega_ruletable = data as OmegaRuleFileTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // Connect rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleConnectTable))
            {
                OmegaRuleConnectTable omega_ruletable = data as OmegaRuleConnectTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // Reg rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleRegTable))
            {
                OmegaRuleRegTable omega_ruletable = data as OmegaRuleRegTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // Printer rules go into the shared rule set. This class is distinct from
            // OmegaNetworkScanPrinterTable further down, which lands in the network-scan set.
            if (typeof(T) == typeof(OmegaRulePrinterTable))
            {
                OmegaRulePrinterTable omega_ruletable = data as OmegaRulePrinterTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // WUS rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleWUSTable))
            {
                OmegaRuleWUSTable omega_ruletable = data as OmegaRuleWUSTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // AS400 status rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleAS400StatusTable))
            {
                OmegaRuleAS400StatusTable omega_ruletable = data as OmegaRuleAS400StatusTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // AS400 perf rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleAS400PerfTable))
            {
                OmegaRuleAS400PerfTable omega_ruletable = data as OmegaRuleAS400PerfTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // AS400 text rules go into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleAS400TextTable))
            {
                OmegaRuleAS400TextTable omega_ruletable = data as OmegaRuleAS400TextTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // AS400 message-queue rules are the last class that goes into the shared rule set.
            if (typeof(T) == typeof(OmegaRuleAS400MsgQTable))
            {
                OmegaRuleAS400MsgQTable omega_ruletable = data as OmegaRuleAS400MsgQTable;
                omega_ruletable.uuid = Guid.NewGuid();
                omega_ruletable.record_header.Initialize(true, auditUser);
                omega_ruletable.record_header.md5_checksum = omega_ruletable.calculateCheckSum();
                context.omegabaselinerules.Add(omega_ruletable);
                return context.SaveChanges();
            }

            // From here through the Azure check, each network-scan class goes into the single
            // omeganetworkscans set, again with the full header-and-checksum path and one
            // block-scoped omega_networkscantable variable per branch.
            if (typeof(T) == typeof(OmegaNetworkScanADTable))
            {
                OmegaNetworkScanADTable omega_networkscantable = data as OmegaNetworkScanADTable;
                omega_networkscantable.uuid = Guid.NewGuid();
                omega_networkscantable.record_header.Initialize(true, auditUser);
                omega_networkscantable.record_header.md5_checksum = omega_networkscantable.calculateCheckSum();
                context.omeganetworkscans.Add(omega_networkscantable);
                return context.SaveChanges();
            }

            // Cluster scans go into the shared network-scan set.
            if (typeof(T) == typeof(OmegaNetworkScanClusterTable))
            {
                OmegaNetworkScanClusterTable omega_networkscantable = data as OmegaNetworkScanClusterTable;
                omega_networkscantable.uuid = Guid.NewGuid();
                omega_networkscantable.record_header.Initialize(true, auditUser);
                omega_networkscantable.record_header.md5_checksum = omega_networkscantable.calculateCheckSum();
                context.omeganetworkscans.Add(omega_networkscantable);
                return context.SaveChanges();
            }

            // Printer scans go into the shared network-scan set, not the rule set used by
            // OmegaRulePrinterTable.
            if (typeof(T) == typeof(OmegaNetworkScanPrinterTable))
            {
                OmegaNetworkScanPrinterTable omega_networkscantable = data as OmegaNetworkScanPrinterTable;
                omega_networkscantable.uuid = Guid.NewGuid();
                omega_networkscantable.record_header.Initialize(true, auditUser);
                omega_networkscantable.record_header.md5_checksum = omega_networkscantable.calculateCheckSum();
                context.omeganetworkscans.Add(omega_networkscantable);
                return context.SaveChanges();
            }

            // IP scans go into the shared network-scan set.
            if (typeof(T) == typeof(OmegaNetworkScanIPTable))
            {
                OmegaNetworkScanIPTable omega_networkscantable = data as OmegaNetworkScanIPTable;
                omega_networkscantable.uuid = Guid.NewGuid();
                omega_networkscantable.record_header.Initialize(true, auditUser);
                omega_networkscantable.record_header.md5_checksum = omega_networkscantable.calculateCheckSum();
                context.omeganetworkscans.Add(omega_networkscantable);
                return context.SaveChanges();
            }

            // Snmp scans go into the shared network-scan set.
            if (typeof(T) == typeof(OmegaNetworkScanSnmpTable))
            {
                OmegaNetworkScanSnmpTable omega_networkscantable = data as OmegaNetworkScanSnmpTable;
                omega_networkscantable.uuid = Guid.NewGuid();
                omega_networkscantable.record_header.Initialize(true, auditUser);
                omega_networkscantable.record_header.md5_checksum = omega_networkscantable.calculateCheckSum();
                context.omeganetworkscans.Add(omega_networkscantable);
                return context.SaveChanges();
            }

            // Vim scans go into the shared network-scan set.
            if (typeof(T) == typeof(OmegaNetworkScanVimTable))
            {
                OmegaNetworkScanVimTable omega_networkscantable = data as OmegaNetworkScanVimTable;
                omega_networkscantable.uuid = Guid.NewGuid();
                omega_networkscantable.record_header.Initialize(true, auditUser);
                omega_networkscantable.record_header.md5_checksum = omega_networkscantable.calculateCheckSum();
                context.omeganetworkscans.Add(omega_networkscantable);
                return context.SaveChanges();
            }

            // Azure scans are the last class that goes into the shared network-scan set.
            if (typeof(T) == typeof(OmegaNetworkScanAzureTable))
            {
                OmegaNetworkScanAzureTable omega_networkscantable = data as OmegaNetworkScanAzureTable;
                omega_networkscantable.uuid = Guid.NewGuid();
                omega_networkscantable.record_header.Initialize(true, auditUser);
                omega_networkscantable.record_header.md5_checksum = omega_networkscantable.calculateCheckSum();
                context.omeganetworkscans.Add(omega_networkscantable);
                return context.SaveChanges();
            }

            // Bookmarks take the full path into the bookmarks set.
            if (typeof(T) == typeof(BookmarkTable))
            {
                BookmarkTable bookmarktable = data as BookmarkTable;
                bookmarktable.uuid = Guid.NewGuid();
                bookmarktable.record_header.Initialize(true, auditUser);
                bookmarktable.record_header.md5_checksum = bookmarktable.calculateCheckSum();
                context.bookmarks.Add(bookmarktable);
                return context.SaveChanges();
            }

            // Reports take the full path into their own set.
            if (typeof(T) == typeof(OmegaReportTable))
            {
                OmegaReportTable reportTable = data as OmegaReportTable;
                reportTable.uuid = Guid.NewGuid();
                reportTable.record_header.Initialize(true, auditUser);
                reportTable.record_header.md5_checksum = reportTable.calculateCheckSum();
                context.omegareports.Add(reportTable);
                return context.SaveChanges();
            }

            // RDL rows take the full path into their own set.
            if (typeof(T) == typeof(OmegaRDLTable))
            {
                OmegaRDLTable rdltable = data as OmegaRDLTable;
                rdltable.uuid = Guid.NewGuid();
                rdltable.record_header.Initialize(true, auditUser);
                rdltable.record_header.md5_checksum = rdltable.calculateCheckSum();
                context.omegardls.Add(rdltable);
                return context.SaveChanges();
            }

            // Easy automator rows take the full path into their own set.
            if (typeof(T) == typeof(OmegaEasyAutomatorTable))
            {
                OmegaEasyAutomatorTable easytable = data as OmegaEasyAutomatorTable;
                easytable.uuid = Guid.NewGuid();
                easytable.record_header.Initialize(true, auditUser);
                easytable.record_header.md5_checksum = easytable.calculateCheckSum();
                context.omegaeasyautomators.Add(easytable);
                return context.SaveChanges();
            }

            // Report groups take the full path, in a set separate from reports.
            if (typeof(T) == typeof(OmegaReportGroupTable))
            {
                OmegaReportGroupTable reportGroupTable = data as OmegaReportGroupTable;
                reportGroupTable.uuid = Guid.NewGuid();
                reportGroupTable.record_header.Initialize(true, auditUser);
                reportGroupTable.record_header.md5_checksum = reportGroupTable.calculateCheckSum();
                context.omegareportgroups.Add(reportGroupTable);
                return context.SaveChanges();
            }

            // Daughter event rows get only a uuid. Unlike OmegaDaughterTable above, they have no
            // header step and no checksum.
            if (typeof(T) == typeof(OmegaDaughterEventTable))
            {
                OmegaDaughterEventTable omega_daughtermsgtable = data as OmegaDaughterEventTable;
                omega_daughtermsgtable.uuid = Guid.NewGuid();
                context.omegadaughterevents.Add(omega_daughtermsgtable);
                return context.SaveChanges();
            }

            // Device configuration task rows get only a uuid before the save.
            if (typeof(T) == typeof(DeviceConfigurationTaskTable))
            {
                DeviceConfigurationTaskTable omega_deviceconfigtable = data as DeviceConfigurationTaskTable;
                omega_deviceconfigtable.uuid = Guid.NewGuid();
                context.deviceconfigurationtasks.Add(omega_deviceconfigtable);
                return context.SaveChanges();
            }

            // Windows update manager rows take the full header-and-checksum path.
            if (typeof(T) == typeof(WindowsUpdateManagerTable))
            {
                WindowsUpdateManagerTable omega_windowsupdatemanagertable = data as WindowsUpdateManagerTable;
                omega_windowsupdatemanagertable.uuid = Guid.NewGuid();
                omega_windowsupdatemanagertable.record_header.Initialize(true, auditUser);
                omega_windowsupdatemanagertable.record_header.md5_checksum = omega_windowsupdatemanagertable.calculateCheckSum();
                context.windowsupdatemanagers.Add(omega_windowsupdatemanagertable);
                return context.SaveChanges();
            }

            // Pending update rows get only a uuid. Unlike the update manager rows just above,
            // nothing is audited or checksummed here.
            if (typeof(T) == typeof(PendingUpdateTable))
            {
                PendingUpdateTable omega_pendingupdatetable = data as PendingUpdateTable;
                omega_pendingupdatetable.uuid = Guid.NewGuid();
                context.pendingupdates.Add(omega_pendingupdatetable);
                return context.SaveChanges();
            }

            // Workflow audit rows get only a uuid. Unlike OmegaWorkflowTable, which takes the full
            // path, auditUser is not used here.
            if (typeof(T) == typeof(WorkflowAuditTable))
            {
                WorkflowAuditTable omega_workflowaudittable = data as WorkflowAuditTable;
                omega_workflowaudittable.uuid = Guid.NewGuid();
                context.workflowaudits.Add(omega_workflowaudittable);
                return context.SaveChanges();
            }

            // This line is reached only when typeof(T) matched none of the checks, for example
            // with T as object or a base class. Neither data nor the context has been changed at
            // this point. The exception is built from a format string and the type argument.
            throw new MyUserException("Unknown object type: {0}", typeof(T));
        }   // public static int Add<T>
    }   // public static class PelvatraOmega_COPIA
}   // namespace ObnoLia
