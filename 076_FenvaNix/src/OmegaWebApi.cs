/*
 * Lists stored monitoring rules as flat OmegaDbObject summaries, choosing which rule table to read
 * from a type keyword passed to GetList. A null or empty keyword is treated as "*", which reads
 * OmegaSDKRuleTable and asks GetRuleTypeString for each row's type tag. Any other keyword is
 * upper-cased and matched against a fixed set of labels; each label queries its own rule table and
 * stamps the label itself as the type. Every successful path returns a new list sorted by rule
 * name, and an unmatched keyword ends in a MyUserException.
 */
using DrareVel;
using RalriTor;
using TellaVo;
using ObmeTo.Models;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using System.Security.Cryptography;

using GarroLia;
using System.Linq.Expressions;

using BrireVia;
using SyvaVia;


namespace FenvaNix
{
    public partial class OmegaWebApi :
        MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Builds the rule summary list for one rule category or for all of them; no state is kept
        /// between calls, and each call returns a freshly built list, so callers may change it
        /// freely. For example, GetList(null) and GetList("") both return every rule,
        /// GetList("ftpsite") returns only FTPSITE rows, and GetList("abc") throws.
        /// </summary>
        public List<OmegaDbObject> GetList(string type)
        {             
            // Only the "*" branch fills this list; every other branch builds and returns its own
            // list through LINQ, so this one is left empty there.
            List<OmegaDbObject> returnlist = new List<OmegaDbObject>();

            // Null and empty mean "everything"; this must run before ToUpper, which would throw on
            // a null string. A whitespace-only value such as " " passes this check, upper-cases to
            // " ", matches no label and reaches the default case.
            if (string.IsNullOrEmpty(type))
            {
                // Rewriting the parameter also means the default case can never see a null or
                // empty type.
                type = "*";
            }

            // ToUpper follows the current culture, so "service", "Service" and "SERVICE" all
            // select the same case. The parameter itself keeps the caller's spelling, which is the
            // text quoted by the default case.
            switch (type.ToUpper())
            {
                // The "*" branch is the only one that works out each row's type tag rather than
                // writing in a constant, because rows of every rule kind come back together.
                case "*":
                    // Unlike the specific cases, this query names only OmegaSDKRuleTable as its
                    // type argument; null is passed as the single argument, as in all the other
                    // branches.
                    var dbItems = PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleTable>(null);
                    // Iterates the query result once, copying each row into a summary object.
                    foreach (var m in dbItems)
                    {
                        // The copy reaches into record_header for the creation and modification
                        // details, so each row needs a non-null record_header or this line throws
                        // NullReferenceException. The same holds for the projections in every
                        // other case.
                        OmegaDbObject db = new OmegaDbObject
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
                            type = GetRuleTypeString(m)
                        };
                        // Rows are added in query order; the sort happens only at return.
                        returnlist.Add(db);
                    }
                    // OrderBy with the default string comparer puts rules with a null name first,
                    // and rules with equal names keep their query order because the sort is
                    // stable. ToList then materialises a new sorted list rather than returning
                    // returnlist itself.
                    return returnlist.OrderBy( m => m. name ).ToList();

                // Each specific case follows the same pattern: query with two type arguments (the
                // category table first, OmegaSDKRuleTable second), project the shared fields into
                // OmegaDbObject, write the case label in as type, then sort by name. Here
                // GetList("service") yields rows tagged "SERVICE" from OmegaSDKRuleServiceTable.
                case "SERVICE":
                    // The type is a literal equal to the case label, so passing a returned row's
                    // type back to GetList selects this same table again.
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleServiceTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "SERVICE"
                    }).OrderBy(m => m.name).ToList();
                               
                // Performance rules come from OmegaSDKRulePerfTable; this table name is not the
                // label spelled out in full, so a search by label text will not find it.
                case "PERFORMANCE":
                    // Same projection and ordering as the SERVICE case, with the tag fixed to
                    // "PERFORMANCE" whatever casing the caller used.
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRulePerfTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "PERFORMANCE"
                    }).OrderBy(m => m.name).ToList();
                               
                // Website availability rules, read from OmegaSDKRuleWebsiteAvailabilityTable and
                // tagged "WEBSITEAVAILABILITY".
                case "WEBSITEAVAILABILITY":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleWebsiteAvailabilityTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "WEBSITEAVAILABILITY"
                    }).OrderBy(m => m.name).ToList();

                // Website response time rules from OmegaSDKRuleWebsiteResponseTimeTable. A new
                // category needs its case label and its type literal kept identical, as here, so
                // the round trip described at the SERVICE case still works.
                case "WEBSITERESPONSETIME":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleWebsiteResponseTimeTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "WEBSITERESPONSETIME"
                    }).OrderBy(m => m.name).ToList();

                // Website reliability rules from OmegaSDKRuleWebsiteReliabilityTable, tagged
                // "WEBSITERELIABILITY".
                case "WEBSITERELIABILITY":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleWebsiteReliabilityTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "WEBSITERELIABILITY"
                    }).OrderBy(m => m.name).ToList();

                // Email performance rules from OmegaSDKRuleEmailPerformanceTable, tagged
                // "EMAILPERFORMANCE".
                case "EMAILPERFORMANCE":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleEmailPerformanceTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "EMAILPERFORMANCE"
                    }).OrderBy(m => m.name).ToList();

                // FTP site rules from OmegaSDKRuleFTPSiteTable; GetList("ftpSite") lands here
                // after upper-casing and returns rows tagged "FTPSITE".
                case "FTPSITE":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleFTPSiteTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "FTPSITE"
                    }).OrderBy(m => m.name).ToList();


                // Web session rules from OmegaSDKRuleWebSessionTable, tagged "WEBSESSION".
                case "WEBSESSION":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleWebSessionTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "WEBSESSION"
                    }).OrderBy(m => m.name).ToList();

                // The IIS website cases are matched by exact label, so "IISWEBSITEAVAILABILITY"
                // and "WEBSITEAVAILABILITY" select different tables and can never be confused with
                // each other.
                case "IISWEBSITEAVAILABILITY":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleIISWebsiteAvailabilityTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "IISWEBSITEAVAILABILITY"
                    }).OrderBy(m => m.name).ToList();

                // IIS website response time rules from OmegaSDKRuleIISWebsiteResponseTimeTable,
                // tagged "IISWEBSITERESPONSETIME".
                case "IISWEBSITERESPONSETIME":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleIISWebsiteResponseTimeTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "IISWEBSITERESPONSETIME"
                    }).OrderBy(m => m.name).ToList();

                // IIS website error code check rules from
                // OmegaSDKRuleIISWebsiteErrorCodeCheckTable, tagged "IISWEBSITEERRORCODECHECK".
                case "IISWEBSITEERRORCODECHECK":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleIISWebsiteErrorCodeCheckTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "IISWEBSITEERRORCODECHECK"
                    }).OrderBy(m => m.name).ToList();

                // IIS application pool availability rules from
                // OmegaSDKRuleIISApplicationPoolAvailabilityTable, tagged
                // "IISAPPLICATIONPOOLAVAILABILITY".
                case "IISAPPLICATIONPOOLAVAILABILITY":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleIISApplicationPoolAvailabilityTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "IISAPPLICATIONPOOLAVAILABILITY"
                    }).OrderBy(m => m.name).ToList();

                // IIS worker process CPU usage rules from
                // OmegaSDKRuleIISWorkerProcessCPUUsageTable, tagged "IISWORKERPROCESSCPUUSAGE".
                case "IISWORKERPROCESSCPUUSAGE":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleIISWorkerProcessCPUUsageTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "IISWORKERPROCESSCPUUSAGE"
                    }).OrderBy(m => m.name).ToList();

                // IIS worker process count rules from OmegaSDKRuleIISWorkerProcessCountTable,
                // tagged "IISWORKERPROCESSCOUNT".
                case "IISWORKERPROCESSCOUNT":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleIISWorkerProcessCountTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "IISWORKERPROCESSCOUNT"
                    }).OrderBy(m => m.name).ToList();

                // IIS worker process status rules from OmegaSDKRuleIISWorkerProcessStatusTable,
                // tagged "IISWORKERPROCESSSTATUS".
                case "IISWORKERPROCESSSTATUS":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleIISWorkerProcessStatusTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "IISWORKERPROCESSSTATUS"
                    }).OrderBy(m => m.name).ToList();

                // Server uptime rules from OmegaSDKRuleServerUptimeTable, tagged "SERVERUPTIME".
                case "SERVERUPTIME":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleServerUptimeTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "SERVERUPTIME"
                    }).OrderBy(m => m.name).ToList();

                // Idle worker rules from OmegaSDKRuleIdleWorkersTable, tagged "IDLEWORKERS"; this
                // pairs with the BUSYWORKERS case below, which reads a separate table.
                case "IDLEWORKERS":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleIdleWorkersTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "IDLEWORKERS"
                    }).OrderBy(m => m.name).ToList();

                // Busy worker rules from OmegaSDKRuleBusyWorkersTable, tagged "BUSYWORKERS".
                case "BUSYWORKERS":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleBusyWorkersTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "BUSYWORKERS"
                    }).OrderBy(m => m.name).ToList();

                // Total access rules from OmegaSDKRuleTotalAccessTable, tagged "TOTALACCESS".
                case "TOTALACCESS":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleTotalAccessTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "TOTALACCESS"
                    }).OrderBy(m => m.name).ToList();

                // Requests-per-second rules from OmegaSDKRuleRequestPerSecondTable; the label is
                // singular "REQUESTPERSECOND", so "REQUESTSPERSECOND" does not match and falls
                // through to the default case.
                case "REQUESTPERSECOND":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleRequestPerSecondTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "REQUESTPERSECOND"
                    }).OrderBy(m => m.name).ToList();

                // Bytes-per-second rules from OmegaSDKRuleBytesPerSecondTable, tagged
                // "BYTESPERSECOND"; this is the last supported label before the default case.
                case "BYTESPERSECOND":
                    return PelvatraOmegaWebDefender_COPIA.Query<OmegaSDKRuleBytesPerSecondTable, OmegaSDKRuleTable>(null).Select(m => new OmegaDbObject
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
                        type = "BYTESPERSECOND"
                    }).OrderBy(m => m.name).ToList();

                // Only labels listed above are accepted; anything else, including whitespace-only
                // input, reaches this case.
                default:
                    // The message argument is the caller's original spelling, not the upper-cased
                    // form, so GetList("foo") reports foo. Because every other branch returns, the
                    // code after the switch is never reached.
                    throw new MyUserException("Rule type '{0} is not supported", type);
            };

        }

    }
}
