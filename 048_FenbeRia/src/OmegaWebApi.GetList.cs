/*
 * Returns summaries of stored rule records as OmegaDbObject rows, either every rule or only the
 * rules of one type code, sorted by name. A null or empty type becomes "*", and the code is
 * upper-cased before matching. The "*" branch reads the base OmegaSDKRuleTable, fills a list row
 * by row and takes each row's type from GetRuleTypeString. Every other supported code queries its
 * own table type, with OmegaSDKRuleTable as the second type argument, and stamps that code as the
 * type. Any code not listed raises MyUserException, so callers get either a sorted list or an
 * exception.
 */
using DrareVel;
using BrireVia;
using RalriTor;
using TellaVo;
using IxsaTo;
using PriveRa.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenbeRia
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Every branch copies the same ten fields: uuid, the four record_header values, bundled,
        /// name, description and folderPath. Branches differ only in the table type queried and in
        /// how the type field is set. No branch returns null, although the list can be empty. Calls
        /// go through the OmegaWebApiInterface contract this partial class implements.
        /// </summary>
        public List<OmegaDbObject> GetList(string type)
        {
            // Only the "*" branch uses this list. The other branches build their own result
            // through Select and ToList and return it directly.
            List<OmegaDbObject> list = new List<OmegaDbObject>();

            // Null or empty input is treated as a request for every rule. Because of this, a
            // missing type never reaches the default branch and never throws. For example,
            // GetList("") and GetList(null) both return the same result as GetList("*").
            if (string.IsNullOrEmpty(type))
            {
                type = "*";
            }

            // The upper-cased copy is used only for matching, and type itself keeps the caller's
            // casing. So "mailboxsize", "MailboxSize" and "MAILBOXSIZE" all select the same
            // branch. Each case label must stay fully upper-case, or it can never match.
            switch (type.ToUpper())
            {
                // This is the only branch that works across every rule type. It therefore cannot
                // stamp one fixed type string on its rows.
                case "*":
                    // The base table is queried with null, just as the typed branches pass null.
                    // Rows are visited in the order the query returns them.
                    foreach (OmegaSDKRuleTable omegaSDKRuleTable in PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleTable>(null))
                    {
                        // Unlike the typed branches, the type value here comes from
                        // GetRuleTypeString for each row, not from a constant. Whether those
                        // strings equal the case labels below depends on that method.
                        OmegaDbObject omegaDbObject = new OmegaDbObject
                        {
                            uuid = omegaSDKRuleTable.uuid,
                            create_time_utc = omegaSDKRuleTable.record_header.create_time_utc,
                            create_domain = omegaSDKRuleTable.record_header.create_domain,
                            create_user = omegaSDKRuleTable.record_header.create_user,
                            modify_time_utc = omegaSDKRuleTable.record_header.modify_time_utc,
                            bundled = omegaSDKRuleTable.bundled,
                            name = omegaSDKRuleTable.name,
                            description = omegaSDKRuleTable.description,
                            folderPath = omegaSDKRuleTable.folderPath,
                            type = GetRuleTypeString(omegaSDKRuleTable)
                        };
                        // Rows are gathered unsorted and ordered only once, in the return
                        // statement.
                        list.Add(omegaDbObject);
                    }
                    // OrderBy is a stable sort, so rules that share a name keep the order the
                    // query gave them. Null names sort before non-null ones under the default
                    // string comparer.
                    return list.OrderBy(m => m.name).ToList();
                // From here on, each case follows one pattern. It queries a table type specific to
                // the rule kind, maps each row, sets the type field to the case label and sorts by
                // name.
                case "PS":
                    // The query's first type argument selects the rule kind, and OmegaSDKRuleTable
                    // is passed as the second. Because the type is a literal equal to the label,
                    // every row here reports "PS". A caller that filters can rely on each returned
                    // type matching the code it sent.
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRulePSTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "PS"
                    }).OrderBy(m => m.name).ToList();
                // "TEAMSTORUSAGE" reads OmegaSDKRuleTeamStorUsageTable and labels each row with
                // the same code.
                case "TEAMSTORUSAGE":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleTeamStorUsageTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "TEAMSTORUSAGE"
                    }).OrderBy(m => m.name).ToList();
                // "ONEDRIVEUSAGE" reads OmegaSDKRuleOneDriveUsageTable. The returned type is the
                // upper-case label, whatever casing the caller used.
                case "ONEDRIVEUSAGE":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleOneDriveUsageTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "ONEDRIVEUSAGE"
                    }).OrderBy(m => m.name).ToList();
                // "SPURLSIZE" reads OmegaSDKRuleSPUrlSizeTable and maps the same ten fields as
                // every other branch.
                case "SPURLSIZE":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleSPUrlSizeTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SPURLSIZE"
                    }).OrderBy(m => m.name).ToList();
                // "SPSITECHANGE" reads OmegaSDKRuleSPSiteChangeTable. If no rows come back, the
                // result is an empty list, not an exception.
                case "SPSITECHANGE":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleSPSiteChangeTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SPSITECHANGE"
                    }).OrderBy(m => m.name).ToList();
                // "SPSITESIZE" reads OmegaSDKRuleSPSiteSizeTable and, like each branch, returns a
                // new list sorted by name.
                case "SPSITESIZE":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleSPSiteSizeTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SPSITESIZE"
                    }).OrderBy(m => m.name).ToList();
                // "SPSITEHEALTH" reads OmegaSDKRuleSPSiteHealthTable and sets the type to the
                // literal label.
                case "SPSITEHEALTH":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleSPSiteHealthTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SPSITEHEALTH"
                    }).OrderBy(m => m.name).ToList();
                // "MAILROUNDTRIP" reads OmegaSDKRuleMailRoundTripTable and follows the same
                // mapping and ordering.
                case "MAILROUNDTRIP":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleMailRoundTripTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "MAILROUNDTRIP"
                    }).OrderBy(m => m.name).ToList();
                // "MAILBOXINACTIVE" reads OmegaSDKRuleMailboxInactiveTable. Its label must match
                // the literal set in the type field, or filtered rows would report a different
                // code.
                case "MAILBOXINACTIVE":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleMailboxInactiveTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "MAILBOXINACTIVE"
                    }).OrderBy(m => m.name).ToList();
                // "MAILBOXITEM" reads OmegaSDKRuleMailboxItemTable and labels each row
                // "MAILBOXITEM".
                case "MAILBOXITEM":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleMailboxItemTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "MAILBOXITEM"
                    }).OrderBy(m => m.name).ToList();
                // "MAILBOXSIZE" reads OmegaSDKRuleMailboxSizeTable. Input such as "mailboxsize"
                // reaches this branch through the upper-casing step.
                case "MAILBOXSIZE":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleMailboxSizeTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "MAILBOXSIZE"
                    }).OrderBy(m => m.name).ToList();
                // "MESSAGECENTER" reads OmegaSDKRuleMessageCenterTable with the same null argument
                // as the other queries.
                case "MESSAGECENTER":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleMessageCenterTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "MESSAGECENTER"
                    }).OrderBy(m => m.name).ToList();
                // "SERVICEHEALTH" reads OmegaSDKRuleServiceHealthTable and labels each row with
                // the same code.
                case "SERVICEHEALTH":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleServiceHealthTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SERVICEHEALTH"
                    }).OrderBy(m => m.name).ToList();
                // "EXPIRINGLICENSE" reads OmegaSDKRuleExpiringLicenseTable and follows the shared
                // mapping.
                case "EXPIRINGLICENSE":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleExpiringLicenseTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "EXPIRINGLICENSE"
                    }).OrderBy(m => m.name).ToList();
                // "SERVICECONNECTIVITY" reads OmegaSDKRuleServiceConnectivityTable and is the last
                // supported code. A new rule kind needs its own case here; otherwise requests for
                // it fall to the default branch.
                case "SERVICECONNECTIVITY":
                    return PelvatraOmegaforMicrosoft365_COPIA.Query<OmegaSDKRuleServiceConnectivityTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
                    {
                        uuid = m.uuid,
                        create_time_utc = m.record_header.create_time_utc,
                        create_domain = m.record_header.create_domain,
                        create_user = m.record_header.create_user,
                        modify_time_utc = m.record_header.modify_time_utc,
                        bundled = m.bundled,
                        name = m.name,
                        description = m.description,
                        folderPath = m.folderPath,
                        type = "SERVICECONNECTIVITY"
                    }).OrderBy(m => m.name).ToList();
                // Only a non-empty code that matches no label reaches this point, because null and
                // empty input were already turned into "*".
                default:
                    // The message receives type as the caller sent it, not the upper-cased copy.
                    // For example, GetList("foo") throws with "foo" in the text.
                    throw new MyUserException("Rule type '{0} is not supported", new object[] { type });
            }
        }
    }
}
