/*
 * Writes the rules of twenty SDK rule types to one JSON file per type in the given folder,
 * creating the folder first if needed. One database context serves the whole export. Each type is
 * fetched from the shared omegasdkrules set with OfType and ordered by name. It is then serialized
 * with reference loops skipped and written under a lowercased file name before the next type is
 * read.
 */
using DrareVel;
using BrireVia;
using RalriTor;
using TellaVo;
using CyriVio;
using WeltaRo;
using WeltaRo.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace SyroRix
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Static logger named after the declaring type, found through reflection when the class is
        /// initialized.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Each block below repeats the same query-serialize-write steps for one rule type and one
        /// file name.
        /// </summary>
        public void ExportRules(string folder)
        {
            // CreateDirectory also creates any missing parent folders, so a nested path that does
            // not yet exist works.
            if (Directory.Exists(folder) == false) Directory.CreateDirectory(folder);
            // GetDbContext is called with no arguments here. The context is disposed after the
            // last file is written, or when a query or write throws.
            using (var entity = RenvaVel_COPIA.GetDbContext())
            {
                {
                    // Each inner brace block scopes its own ruleList, so the same variable name is
                    // reused with a different element type in each block.
                    List<OmegaSDKRuleServiceTable> ruleList  = entity.omegasdkrules.OfType<OmegaSDKRuleServiceTable>().OrderBy(a => a.name).ToList();
                    // ToLower applies only to the literal, not to folder: with folder Out, this
                    // writes Out\service.json. WriteAllText replaces an existing file of that
                    // name.
                    File.WriteAllText(folder + @"\service.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRulePerfTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRulePerfTable>().OrderBy(a => a.name).ToList();
                    // A type with no stored rules still produces a file, holding an empty JSON
                    // array.
                    File.WriteAllText(folder + @"\perf.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRulePSTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRulePSTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\ps.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleMailFlowTestTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleMailFlowTestTable>().OrderBy(a => a.name).ToList();
                    // From here the literals are mixed case, so ToLower changes them: with folder
                    // Out, MailFlowTest.json is written as Out\mailflowtest.json.
                    File.WriteAllText(folder + @"\MailFlowTest.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleOutlookMAPIConnectivityTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleOutlookMAPIConnectivityTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\OutlookMAPIConnectivity.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleExchangeWebServiceTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleExchangeWebServiceTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\ExchangeWebService.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleExchangeBaselineServiceHealthTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleExchangeBaselineServiceHealthTable>().OrderBy(a => a.name).ToList();
                    // ReferenceLoopHandling.Ignore drops a property that would lead back to an
                    // object already being serialized, so such references do not stop the export.
                    File.WriteAllText(folder + @"\ExchangeBaselineServiceHealth.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleExchangeTransportQueueTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleExchangeTransportQueueTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\ExchangeTransportQueue.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleExchangeTransportConnectorTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleExchangeTransportConnectorTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\ExchangeTransportConnector.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleInformationStorageMailboxDatabaseTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleInformationStorageMailboxDatabaseTable>().OrderBy(a => a.name).ToList();
                    // Json.NET writes each record's public members, so a property added to a rule
                    // type appears in its file without changes here, unless it is marked to be
                    // ignored.
                    File.WriteAllText(folder + @"\InformationStorageMailboxDatabase.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\InformationStorageMailboxDatabaseStatus.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleInformationStoragePublicFolderDatabaseTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleInformationStoragePublicFolderDatabaseTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\InformationStoragePublicFolderDatabase.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleMailboxSizeLimitTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleMailboxSizeLimitTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\MailboxSizeLimit.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleMailboxMessageCountTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleMailboxMessageCountTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\MailboxMessageCount.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleMailboxInactiveMailboxTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleMailboxInactiveMailboxTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\MailboxInactiveMailbox.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    // Adding a rule type needs a new block with its own type and file name. A type
                    // without a block is not exported.
                    List<OmegaSDKRuleMailboxInactiveMailboxUserTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleMailboxInactiveMailboxUserTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\MailboxInactiveMailboxUser.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleMailboxQuotaTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleMailboxQuotaTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\MailboxQuota.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleSMTPProtocolTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleSMTPProtocolTable>().OrderBy(a => a.name).ToList();
                    // Files are written one at a time. An exception on any type leaves the files
                    // written before it on disk, and none after it are written.
                    File.WriteAllText(folder + @"\SMTPProtocol.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRulePOPProtocolTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRulePOPProtocolTable>().OrderBy(a => a.name).ToList();
                    File.WriteAllText(folder + @"\POPProtocol.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
                {
                    List<OmegaSDKRuleIMAPProtocolTable> ruleList = entity.omegasdkrules.OfType<OmegaSDKRuleIMAPProtocolTable>().OrderBy(a => a.name).ToList();
                    // The IMAP file is written last; once it succeeds, all twenty files exist in
                    // the folder.
                    File.WriteAllText(folder + @"\IMAPProtocol.json".ToLower(), JToken.FromObject(ruleList, new JsonSerializer { ReferenceLoopHandling = ReferenceLoopHandling.Ignore }).ToString());
                }
            }
        }
    }
}
