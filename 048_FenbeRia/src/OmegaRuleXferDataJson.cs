/*
 * Loads rule records of several concrete types from the shared omegasdkrules set of the PriveRa
 * database context into one typed list per type, and writes such lists back to that set.
 * GetSubTypes turns the comma-separated subtype text into lowercase table names, and both sync
 * methods use those names to choose which lists to touch. SyncFromDatabase refreshes the lists
 * through GetEntityList, which either reloads everything or reuses cached rows whose modification
 * time is unchanged. SyncToDatabase hands each list to SetEntityList, which deletes, skips,
 * renames or re-adds rows according to the restore option and saves in batches. GetDataRecords and
 * GetChangeFilter expose the loaded names and a SQL filter built from the same subtype and folder
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalriTor;
using DrareVel;
using IxsaTo;
using System.Data.Entity;
using System.Data;
using PriveRa;
using PriveRa.Models;
using RalriTor.Helper;
using System.Reflection;

namespace FenbeRia
{
    /// <summary>
    /// Relies on the subtype, folder and schema members and on IsChanged from OmegaXferDataJson;
    /// every list below holds rows of one concrete OmegaSDKRuleTable type, picked out of the shared
    /// set with OfType.
    /// </summary>
    public class OmegaRuleXferDataJson : OmegaXferDataJson
    {
        /// <summary>
        /// Logger named after the declaring type, found through reflection on the current method.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each list is null when nothing of that type has been loaded, because GetEntityList
        /// returns null instead of an empty list.
        /// </summary>
        public List<OmegaSDKRulePSTable> PowerShellRules { get; set; }
        public List<OmegaSDKRuleTeamStorUsageTable> TeamStorUsage { get; set; }
        public List<OmegaSDKRuleOneDriveUsageTable> OneDriveUsage { get; set; }
        public List<OmegaSDKRuleSPUrlSizeTable> SPUrlSize { get; set; }
        public List<OmegaSDKRuleSPSiteChangeTable> SPSiteChange { get; set; }
        public List<OmegaSDKRuleSPSiteSizeTable> SPSiteSize { get; set; }
        public List<OmegaSDKRuleSPSiteHealthTable> SPSiteHealth { get; set; }
        public List<OmegaSDKRuleMailRoundTripTable> MailRoundTrip { get; set; }
        public List<OmegaSDKRuleMailboxItemTable> MailboxItem { get; set; }
        public List<OmegaSDKRuleMailboxSizeTable> MailboxSize { get; set; }
        public List<OmegaSDKRuleMailboxInactiveTable> MailboxInactive { get; set; }
        public List<OmegaSDKRuleMessageCenterTable> MessageCenter { get; set; }
        public List<OmegaSDKRuleServiceHealthTable> ServiceHealth { get; set; }
        public List<OmegaSDKRuleExpiringLicenseTable> ExpiringLicense { get; set; }
        public List<OmegaSDKRuleServiceConnectivityTable> ServiceConnectivity { get; set; }

        /// <summary>
        /// Projects exactly one list, chosen by the whole subtype value, into import objects that
        /// carry the name and the modification time, user, domain and machine from each record
        /// header.
        /// </summary>
        public override ImportSelection GetDataRecords()
        {
            // The PowerShell list alone also answers to the short value "ps"; if the chosen list
            // is null, objects is null as well because of the null-conditional Select.
            if ((subtype?.ToLower() == "omegasdkruleps") || (subtype?.ToLower() == "ps"))
            {
                return new ImportSelection()
                {
                    objects = PowerShellRules?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            // Every other branch needs the complete, already-prefixed name in any letter case; a
            // short name such as "teamstorusage" or a comma-separated value matches no branch
            // here, unlike in GetSubTypes.
            if ((subtype?.ToLower() == "omegasdkruleteamstorusage"))
            {
                return new ImportSelection()
                {
                    objects = TeamStorUsage?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            if ((subtype?.ToLower() == "omegasdkruleonedriveusage"))
            {
                return new ImportSelection()
                {
                    objects = OneDriveUsage?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            if ((subtype?.ToLower() == "omegasdkrulespurlsize"))
            {
                return new ImportSelection()
                {
                    objects = SPUrlSize?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            if ((subtype?.ToLower() == "omegasdkrulespsitechange"))
            {
                return new ImportSelection()
                {
                    objects = SPSiteChange?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            if ((subtype?.ToLower() == "omegasdkrulespsitesize"))
            {
                return new ImportSelection()
                {
                    objects = SPSiteSize?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            if ((subtype?.ToLower() == "omegasdkrulespsitehealth"))
            {
                return new ImportSelection()
                {
                    objects = SPSiteHealth?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            if ((subtype?.ToLower() == "omegasdkrulemailroundtrip"))
            {
                return new ImportSelection()
                {
                    objects = MailRoundTrip?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            if ((subtype?.ToLower() == "omegasdkrulemailboxitem"))
            {
                return new ImportSelection()
                {
                    objects = MailboxItem?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            if ((subtype?.ToLower() == "omegasdkrulemailboxinactive"))
            {
                return new ImportSelection()
                {
                    objects = MailboxInactive?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            if ((subtype?.ToLower() == "omegasdkrulemailboxsize"))
            {
                return new ImportSelection()
                {
                    objects = MailboxSize?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            if ((subtype?.ToLower() == "omegasdkrulemessagecenter"))
            {
                return new ImportSelection()
                {
                    objects = MessageCenter?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            if ((subtype?.ToLower() == "omegasdkruleservicehealth"))
            {
                return new ImportSelection()
                {
                    objects = ServiceHealth?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            if ((subtype?.ToLower() == "omegasdkruleexpiringlicense"))
            {
                return new ImportSelection()
                {
                    objects = ExpiringLicense?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            if ((subtype?.ToLower() == "omegasdkruleserviceconnectivity"))
            {
                return new ImportSelection()
                {
                    objects = ServiceConnectivity?.Select(m => new ImportObject
                    {
                        name = m.name,
                        modify_time_utc = m.record_header.modify_time_utc,
                        modify_user = m.record_header.modify_user,
                        modify_domain = m.record_header.modify_domain,
                        modify_machine = m.record_header.modify_machine,
                    }).ToList()
                };
            }
            // Reached when subtype is null or names none of the lists above.
            return null;
        }

        /// <summary>
        /// Reads the selected rule tables into the list properties, either as a full reload or as
        /// an incremental refresh of what is already held.
        /// </summary>
        public override void SyncFromDatabase(bool bForced)
        {
            // Nothing is read unless the base class reports a change or the caller forces it.
            if (IsChanged(this) || bForced)
            {
                // A null or empty result means no filter, so every table is loaded.
                List<string> tableNames = GetSubTypes();
                // One context serves every table read below and is disposed when the block ends.
                using (var context = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(null))
                {
                    // The PowerShell list is loaded when its own name or "omegasdkrulepelvatra
                    // omega baseline" is listed, but not for the bare "omegasdkrule" entry; it
                    // also always passes its current list, so a forced sync still takes the
                    // incremental path for it if the list holds rows.
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkruleps") || tableNames.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                        PowerShellRules = GetEntityList(context, PowerShellRules);
                    // For the other tables a forced sync passes null, making GetEntityList reload
                    // every row; otherwise the current list is passed so unchanged rows are kept.
                    // The bare "omegasdkrule" entry comes from an empty comma item or from that
                    // exact text, and selects them all.
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkruleteamstorusage"))
                        TeamStorUsage = GetEntityList(context, bForced ? null : TeamStorUsage);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkruleonedriveusage"))
                        OneDriveUsage = GetEntityList(context, bForced ? null : OneDriveUsage);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulespurlsize"))
                        SPUrlSize = GetEntityList(context, bForced ? null : SPUrlSize);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulespsitechange"))
                        SPSiteChange = GetEntityList(context, bForced ? null : SPSiteChange);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulespsitesize"))
                        SPSiteSize = GetEntityList(context, bForced ? null : SPSiteSize);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulespsitehealth"))
                        SPSiteHealth = GetEntityList(context, bForced ? null : SPSiteHealth);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulemailroundtrip"))
                        MailRoundTrip = GetEntityList(context, bForced ? null : MailRoundTrip);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulemailboxitem"))
                        MailboxItem = GetEntityList(context, bForced ? null : MailboxItem);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulemailboxsize"))
                        MailboxSize = GetEntityList(context, bForced ? null : MailboxSize);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulemailboxinactive"))
                        MailboxInactive = GetEntityList(context, bForced ? null : MailboxInactive);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulemessagecenter"))
                        MessageCenter = GetEntityList(context, bForced ? null : MessageCenter);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkruleservicehealth"))
                        ServiceHealth = GetEntityList(context, bForced ? null : ServiceHealth);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkruleexpiringlicense"))
                        ExpiringLicense = GetEntityList(context, bForced ? null : ExpiringLicense);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkruleserviceconnectivity"))
                        ServiceConnectivity = GetEntityList(context, bForced ? null : ServiceConnectivity);
                }
            }
        }

        /// <summary>
        /// Writes each selected list back through SetEntityList with the same option, logger, task
        /// id, simulation flag and name filter, in the same table order as the read.
        /// </summary>
        public override void SyncToDatabase(bool bForced, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore)
        {

            if (IsChanged(this) || bForced)
            {
                List<string> tableNames = GetSubTypes();
                using (var context = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(null))
                {
                    // Unlike the read side, the bare "omegasdkrule" entry selects the PowerShell
                    // table here as well.
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkruleps") || tableNames.Contains("omegasdkrule" + "Pelvatra Omega Baseline".ToLower()))
                        SetEntityList(context, PowerShellRules, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    // A null list is still passed on; SetEntityList treats it as "no incoming
                    // rows", which under RESTORE deletes every stored row of that type.
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkruleteamstorusage"))
                        SetEntityList(context, TeamStorUsage, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkruleonedriveusage"))
                        SetEntityList(context, OneDriveUsage, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulespurlsize"))
                        SetEntityList(context, SPUrlSize, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulespsitechange"))
                        SetEntityList(context, SPSiteChange, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulespsitesize"))
                        SetEntityList(context, SPSiteSize, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulespsitehealth"))
                        SetEntityList(context, SPSiteHealth, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulemailroundtrip"))
                        SetEntityList(context, MailRoundTrip, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulemailboxitem"))
                        SetEntityList(context, MailboxItem, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulemailboxsize"))
                        SetEntityList(context, MailboxSize, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulemailboxinactive"))
                        SetEntityList(context, MailboxInactive, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkrulemessagecenter"))
                        SetEntityList(context, MessageCenter, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkruleservicehealth"))
                        SetEntityList(context, ServiceHealth, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkruleexpiringlicense"))
                        SetEntityList(context, ExpiringLicense, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                    if ((tableNames == null) || (tableNames.Count <= 0) || tableNames.Contains("omegasdkrule") || tableNames.Contains("omegasdkruleserviceconnectivity"))
                        SetEntityList(context, ServiceConnectivity, option, funcLogger, taskUuid, bSimulate, names_to_restore);
                }
            }
        }

        /// <summary>
        /// Returns the database kind read from the same class that supplies the context, handing
        /// Int2Enum SQLServer as its argument, and sets the connection string as an out value.
        /// </summary>
        public override SQLType GetSqlType(out string connectionString)
        {
            connectionString = PelvatraOmegaforMicrosoft365_COPIA.GetConnectionString();
            SQLType sqlType = PelvatraOmegaforMicrosoft365_COPIA.GetDBType().Int2Enum(SQLType.SQLServer);
            // SQLite and MySQL get an empty schema, every other kind "dbo", so the schema field
            // depends on this call having run.
            if (sqlType == SQLType.SQLite || sqlType == SQLType.MYSQL)
                schema = string.Empty;
            else
                schema = @"dbo";
            return sqlType;
        }

        public override string GetCategory()
        {
            return "Pelvatra Omega for Microsoft 365 Rule";
        }

        public override List<string> GetSubTypes()
        {
            if (string.IsNullOrEmpty(subtype))
                return null;
            var tableNames = Array.ConvertAll(subtype.Split(new char[] { ',' }), p =>
            {
                string name = p.Trim().ToLower();
                // Short names get the "omegasdkrule" prefix; names that already have it are kept,
                // so both spellings end up as the same table name.
                if (!name.StartsWith("@") && !name.StartsWith("omegasdkrule"))
                    name = "omegasdkrule" + name;
                return name;
            }).ToList();
            // Entries starting with "@" survive the prefix step only to be dropped here; if every
            // entry started with "@", an empty list comes back, which callers treat like null.
            tableNames.RemoveAll(m => m.StartsWith("@"));
            return tableNames;
        }

        /// <summary>
        /// Builds a SQL WHERE fragment from the subtype and folder, with single quotes doubled so
        /// values stay inside their literals. For subtype "SPSiteSize,MailboxItem" and folder "A'B"
        /// it yields "DISCRIMINATOR in ('omegasdkrulespsitesize','omegasdkrulemailboxitem') AND
        /// FOLDER_PATH = 'A''B'".
        /// </summary>
        protected override string GetChangeFilter()
        {
            String sWhere = String.Empty;
            // The category text "Pelvatra Omega for Microsoft 365", in any letter case, adds no
            // discriminator clause; GetSubTypes cannot return null here because subtype is
            // non-empty.
            if (!string.IsNullOrEmpty(subtype) && string.Compare(subtype, "Pelvatra Omega for Microsoft 365", true) != 0)
            {
                var lstTableSubType = GetSubTypes();
                // Several names use IN, one uses equality, and an empty list adds nothing.
                if (lstTableSubType.Count > 1)
                    sWhere = string.Format(@"DISCRIMINATOR in ({0})", @"'" + string.Join(@"','", lstTableSubType.Select(t => t.Replace("'", "''"))) + @"'");
                else if (lstTableSubType.Count == 1)
                    sWhere = string.Format(@"DISCRIMINATOR = '{0}'", lstTableSubType[0].Replace("'", "''"));
            }
            // AND is only inserted when a discriminator clause already exists, so a folder alone
            // gives just the FOLDER_PATH test.
            if (!string.IsNullOrEmpty(folder))
            {
                if (!string.IsNullOrEmpty(sWhere))
                    sWhere += " AND ";
                sWhere += string.Format(@"FOLDER_PATH = '{0}'", folder.Replace("'", "''"));
            }
            return sWhere;
        }

        public override string GetSqlTableName()
        {
            return "VALNEVO_OMEGA_MICROSOFT365_RULE";
        }

        /// <summary>
        /// Returns the rows of type T for the current folder, sorted by name, or null when there
        /// are none. When the caller passes cached rows, they are compared by upper-cased name and
        /// modification time, and only new or changed rows are read again.
        /// </summary>
        private List<T> GetEntityList<T>(PriveRaContext context, List<T> dataList)
            where T : OmegaSDKRuleTable
        {
            List<T> localList;

            // A null or empty cache means a full reload.
            if (dataList == null || dataList.Count <= 0)
            {
                // No folder means all rows; a folder that FolderExtensions reports as empty
                // selects rows with no folder path; any other folder must match folderPath
                // exactly.
                if (string.IsNullOrEmpty(folder))
                {
                    localList = context.omegasdkrules.OfType<T>().OrderBy(m => m.name).ToList();
                }
                else if (FolderExtensions.IsEmptyFolderPath(folder))
                {
                    localList = context.omegasdkrules.OfType<T>().Where(m => string.IsNullOrEmpty(m.folderPath)).OrderBy(m => m.name).ToList();
                }
                else
                {
                    localList = context.omegasdkrules.OfType<T>().Where(m => m.folderPath == this.folder).OrderBy(m => m.name).ToList();
                }
            }
            else
            {
                // Maps each stored upper-cased name to its modification time, using the same
                // folder rule as the full load; names differing only in case share one key and the
                // last one read wins.
                Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                if (string.IsNullOrEmpty(folder))
                {
                    context.omegasdkrules.OfType<T>().Select(m => new { name = m.name, modify_time_UTC = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_UTC);
                }
                else if (FolderExtensions.IsEmptyFolderPath(folder))
                {
                    context.omegasdkrules.OfType<T>().Where(m => string.IsNullOrEmpty(m.folderPath)).Select(m => new { name = m.name, modify_time_UTC = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_UTC);
                }
                else
                {
                    context.omegasdkrules.OfType<T>().Where(m => m.folderPath == this.folder).Select(m => new { name = m.name, modify_time_UTC = m.record_header.modify_time_utc }).ToList().ForEach(m => dict[m.name.ToUpper()] = m.modify_time_UTC);
                }
                // Cached rows no longer present in the store are dropped from the caller's list in
                // place.
                dataList.RemoveAll(m => !dict.ContainsKey(m.name.ToUpper()));
                List<string> changeList = new List<string>();
                // After this loop dict holds only names that are new in the store or whose time
                // differs from the cache. For cache A(t1), B(t2), C(t3) against store A(t1),
                // B(t5), D(t4): C was dropped, A stays cached and leaves dict, B is marked
                // changed, so dict keeps B and D.
                foreach (var rule in dataList)
                {
                    if (dict[rule.name.ToUpper()] != rule.record_header.modify_time_utc)
                        changeList.Add(rule.name);
                    else
                        dict.Remove(rule.name.ToUpper());
                }
                if (changeList.Count > 0)
                    dataList.RemoveAll(m => changeList.Contains(m.name));
                // Rereads just the names left in dict; this query matches on name alone, without
                // the folder condition.
                localList = context.omegasdkrules.OfType<T>().Where(m => dict.Keys.Contains(m.name.ToUpper())).OrderBy(m => m.name).ToList();
            }
            // For PowerShell rules the parameter collection is replaced by a list copy whose items
            // have parent set to null, so the parameters no longer point back to their rule.
            localList.ForEach(rule => {
                if (rule is OmegaSDKRulePSTable)
                {
                    OmegaSDKRulePSTable psRule = rule as OmegaSDKRulePSTable;
                    var psParams = psRule.omegasdkrulepsparams.ToList();
                    psParams.ForEach(m => m.parent = null);
                    psRule.omegasdkrulepsparams = psParams;
                }
            });


            // Merges the cached rows that were kept with the freshly read ones and sorts them by
            // name ignoring case, so the result is ordered the same way as a full reload.
            if (dataList != null && dataList.Count > 0)
            {
                localList.AddRange(dataList);
                localList.Sort((m1, m2) => string.Compare(m1.name, m2.name, true));
            }

            // Callers store this value straight into the property, so an empty result becomes null
            // there.
            if (localList.Count <= 0)
                return null;
            else
                return localList;
        }

        /// <summary>
        /// Applies the incoming rows of type T to the stored ones and returns true once any delete
        /// or add has been queued. Removes and adds are flushed with SaveChanges every batchSize
        /// operations and once more at the end; in simulation only the logger is called and nothing
        /// is saved.
        /// </summary>
        private bool SetEntityList<T>(PriveRaContext context, List<T> dataList, OmegaRestoreOption option, OmegaXferLogger funcLogger, Guid taskUuid, bool bSimulate, List<string> names_to_restore, int batchSize = 100)

            where T : OmegaSDKRuleTable
        {
            bool bSet = false;
            int counter;

            // Every stored row of type T is compared, whatever its folder.
            var localList = context.omegasdkrules.OfType<T>().ToList();

            // Row versions from the incoming data are cleared before the rows are compared or
            // added.
            dataList?.ForEach(m => m.RowVersion = null);

            // With no incoming rows the only possible action is deletion.
            if (dataList == null || dataList.Count <= 0)
            {
                counter = 0;
                foreach (var localEntity in localList)
                {
                    // Outside RESTORE, only stored rows named in names_to_restore (ignoring case)
                    // are deleted, logged with a type-changed suffix; these deletions do not set
                    // the return flag.
                    if (option != OmegaRestoreOption.RESTORE)
                    {
                        if (names_to_restore?.Any(x => string.Compare(x, localEntity.name, true) == 0) == true)
                        {
                            funcLogger?.Invoke(taskUuid, GetCategory(), global::RalriTor.OmegaRestoreOperation.DELETE, localEntity.name + @" *** TYPE CHANGED ***", null);
                            if (!bSimulate)
                            {
                                context.omegasdkrules.Remove(localEntity);
                                // The counter only grows when not simulating, so a simulated run
                                // never calls SaveChanges.
                                if (++counter >= batchSize)
                                {
                                    context.SaveChanges();
                                    counter = 0;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Under RESTORE every stored row of this type is deleted.
                        funcLogger?.Invoke(taskUuid, GetCategory(), global::RalriTor.OmegaRestoreOperation.DELETE, localEntity.name, null);
                        if (!bSimulate)
                        {
                            context.omegasdkrules.Remove(localEntity);
                            if (++counter >= batchSize)
                            {
                                context.SaveChanges();
                                counter = 0;
                            }
                        }
                        bSet = true;
                    }
                }
                // Saves the last partial batch, for example the final 30 of 230 deletions with the
                // default size of 100.
                if (counter > 0)
                    context.SaveChanges();
            }
            else
            {
                // This name filter is case-sensitive, unlike the case-insensitive matching between
                // incoming and stored rows below.
                if (!(names_to_restore == null))
                    dataList.RemoveAll(m => !names_to_restore.Contains(m.name));
                // The upper-cased stored names are the set a generated rename must avoid.
                Dictionary<string, DateTime> dict = new Dictionary<string, DateTime>();
                localList.ForEach(m => dict[m.name.ToUpper()] = m.record_header.modify_time_utc);
                counter = 0;
                // Keyed by upper-cased incoming name: an empty value marks a replaced row, a
                // non-empty one holds the name it had before a rename; the insert loop reads it to
                // choose the log operation.
                var renameList = new Dictionary<string, string>();
                foreach (var localEntity in localList)
                {
                    // Incoming and stored rows are paired by name ignoring case.
                    var remote_entity = dataList?.Where(m => string.Compare(m.name, localEntity.name, true) == 0).FirstOrDefault();
                    if (remote_entity == null)
                    {
                        // A stored row with no incoming counterpart is deleted only under RESTORE,
                        // and only if no name filter is given or it names the row exactly.
                        if (option == OmegaRestoreOption.RESTORE && (names_to_restore == null || names_to_restore.Contains(localEntity.name)))
                        {
                            // The DELETE log entry is left out when the name was already recorded
                            // as replaced or renamed earlier in this loop.
                            if (!renameList.ContainsKey(localEntity.name.ToUpper()))
                                funcLogger?.Invoke(taskUuid, GetCategory(), global::RalriTor.OmegaRestoreOperation.DELETE, localEntity.name, null);
                            if (!bSimulate)
                            {
                                context.omegasdkrules.Remove(localEntity);
                                if (++counter >= batchSize)
                                {
                                    context.SaveChanges();
                                    counter = 0;
                                }
                            }
                            bSet = true;
                        }
                    }
                    else
                    {
                        // Equal modification times count as identical, so content is not compared.
                        if (remote_entity.record_header.modify_time_utc != localEntity.record_header.modify_time_utc)
                        {
                            if (option == OmegaRestoreOption.RENAME)
                            {
                                // Under RENAME the stored row is kept and the incoming one gets
                                // the first free "_n" suffix: with "Alpha" and "Alpha_1" stored,
                                // incoming "Alpha" becomes "Alpha_2". The suffix only has to avoid
                                // names already stored, and the loop ends because that set is
                                // finite.
                                for (var idx = 1; ; idx++)
                                {
                                    var new_name = string.Format(@"{0}_{1}", remote_entity.name, idx);
                                    if (!dict.ContainsKey(new_name.ToUpper()))
                                    {
                                        renameList[new_name.ToUpper()] = remote_entity.name;
                                        remote_entity.name = new_name;
                                        break;
                                    }
                                }

                            }
                            else
                            {
                                // Under any other option the stored row is removed so that the
                                // incoming one is added in its place.
                                renameList[remote_entity.name.ToUpper()] = string.Empty;
                                if (!bSimulate)
                                {
                                    context.omegasdkrules.Remove(localEntity);
                                    if (++counter >= batchSize)
                                    {
                                        context.SaveChanges();
                                        counter = 0;
                                    }
                                }
                                bSet = true;
                            }
                        }
                        else // no change on item
                        {
                            // Unchanged rows are removed from the incoming list, so the insert
                            // loop below does not add them again.
                            funcLogger?.Invoke(taskUuid, GetCategory(), global::RalriTor.OmegaRestoreOperation.SKIPPED, remote_entity.name, null);
                            dataList.Remove(remote_entity);
                        }
                    }
                }
                // Flushes pending deletions before any add, so a replaced row's delete is saved
                // ahead of its re-insert.
                if (!bSimulate && (counter > 0))
                {
                    context.SaveChanges();
                    counter = 0;
                }

                // Whatever remains in dataList is new, changed or renamed, and each is added.
                foreach (var data in dataList)
                {
                    if (option != OmegaRestoreOption.RESTORE)
                    {
                        // Outside RESTORE each added rule, and each parameter of a PowerShell
                        // rule, gets a new uuid, with mother_uuid pointing at the new rule uuid,
                        // so the copy does not carry the key of a stored row; RESTORE keeps the
                        // incoming uuids.
                        data.uuid = Guid.NewGuid();
                        if (data is OmegaSDKRulePSTable)
                        {
                            var psParams = (data as OmegaSDKRulePSTable).omegasdkrulepsparams;
                            psParams?.ToList().ForEach(m =>
                            {
                                m.uuid = Guid.NewGuid();
                                m.mother_uuid = data.uuid;
                            });
                        }
                    }
                    // The checksum is recomputed from the row as it will be stored, including a
                    // renamed name.
                    data.record_header.md5_checksum = data.calculateCheckSum();
                    data.RowVersion = null;
                    if (funcLogger != null)
                    {
                        // A name missing from renameList makes the indexer throw, and the catch
                        // logs that row as an INSERT; an empty value logs UPDATE, any other value
                        // logs RENAME with the old name.
                        try
                        {
                            var oldName = renameList[data.name.ToUpper()];
                            if (string.IsNullOrEmpty(oldName))
                                funcLogger?.Invoke(taskUuid, GetCategory(), global::RalriTor.OmegaRestoreOperation.UPDATE, data.name, null);
                            else
                                funcLogger?.Invoke(taskUuid, GetCategory(), global::RalriTor.OmegaRestoreOperation.RENAME, data.name, oldName);
                        }
                        catch
                        {
                            funcLogger?.Invoke(taskUuid, GetCategory(), global::RalriTor.OmegaRestoreOperation.INSERT, data.name, null);
                        }
                    }
                    // Adds join the same batch counter as the deletes before them.
                    if (!bSimulate)
                    {
                        context.omegasdkrules.Add(data);
                        if (++counter >= batchSize)
                        {
                            context.SaveChanges();
                            counter = 0;
                        }
                    }
                    bSet = true;
                }
                if (counter > 0)
                    context.SaveChanges();
            }
            // True once any delete under RESTORE, any replacement or any add has been queued,
            // including in simulation.
            return bSet;
        }
    }
}
