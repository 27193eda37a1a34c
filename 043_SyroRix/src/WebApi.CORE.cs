/*
 * Saves, moves and renames monitoring rules, seeds sample rules from JSON, wraps rule import and
 * export, and turns tab-separated rule definitions from a record set into typed rule objects. Save
 * picks a type-specific save method from the rule's runtime type. MoveGroup, RenameGroup and
 * UpdateTag change folder paths and tags, either through a tracked entity or through raw
 * parameterised SQL on the VALNEVO_OMEGA_EXCHANGE_RULE table. Each database step opens its own
 * context from RenvaVel_COPIA.GetDbContext and disposes it when the step ends. _host is optional,
 * and every use of it here is null-checked first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

using DrareVel;
using TellaVo;
using WeltaRo;
using CyriVio;
using RenvaVelMarshal;
using SyroRix;
using SolteRen;
using RalriTor;
using System.Data.Entity;

namespace SyroRix
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region SAVE Interface
        /// <summary>
        /// Tests the rule's runtime type against each rule class in the order written, and the
        /// first match returns that class's save result. If one listed class derived from another,
        /// the earlier check would take its instances. A null rule matches no `is` test and falls
        /// through to the exception.
        /// </summary>
        public Guid Save(OmegaRuleBase rule, bool insert, OmegaDbAuditUser auditUser)
        {
            if( rule is OmegaBaselineRuleService ) return SaveServiceRule(rule as OmegaBaselineRuleService, insert, auditUser );
            if( rule is OmegaBaselineRulePerf ) return SavePerfRule(rule as OmegaBaselineRulePerf, insert, auditUser );
            if( rule is OmegaBaselineRulePS ) return SavePSRule(rule as OmegaBaselineRulePS, insert, auditUser );

            if( rule is OmegaSDKRuleMailFlowTest ) return SaveMailFlowTestRule( rule as OmegaSDKRuleMailFlowTest, insert, auditUser );
            if( rule is OmegaSDKRuleOutlookMAPIConnectivity ) return SaveOutlookMAPIConnectivityRule( rule as OmegaSDKRuleOutlookMAPIConnectivity, insert, auditUser );
            if( rule is OmegaSDKRuleExchangeWebService ) return SaveExchangeWebServiceRule( rule as OmegaSDKRuleExchangeWebService, insert, auditUser );
            if( rule is OmegaSDKRuleExchangeBaselineServiceHealth ) return SaveExchangeBaselineServiceHealthRule( rule as OmegaSDKRuleExchangeBaselineServiceHealth, insert, auditUser );

            if( rule is OmegaSDKRuleExchangeTransportQueue ) return SaveExchangeTransportQueueRule( rule as OmegaSDKRuleExchangeTransportQueue, insert, auditUser );
            if( rule is OmegaSDKRuleExchangeTransportConnector ) return SaveExchangeTransportConnectorRule( rule as OmegaSDKRuleExchangeTransportConnector, insert, auditUser );

            if( rule is OmegaSDKRuleInformationStorageMailboxDatabase ) return SaveInformationStorageMailboxDatabaseRule( rule as OmegaSDKRuleInformationStorageMailboxDatabase, insert, auditUser );
            if( rule is OmegaSDKRuleInformationStorageMailboxDatabaseStatus ) return SaveInformationStorageMailboxDatabaseStatusRule( rule as OmegaSDKRuleInformationStorageMailboxDatabaseStatus, insert, auditUser );
            if( rule is OmegaSDKRuleInformationStoragePublicFolderDatabase ) return SaveInformationStoragePublicFolderDatabaseRule( rule as OmegaSDKRuleInformationStoragePublicFolderDatabase, insert, auditUser );

            if( rule is OmegaSDKRuleMailboxSizeLimit ) return SaveMailboxSizeLimitRule( rule as OmegaSDKRuleMailboxSizeLimit, insert, auditUser );
            if( rule is OmegaSDKRuleMailboxMessageCount ) return SaveMailboxMessageCountRule( rule as OmegaSDKRuleMailboxMessageCount, insert, auditUser );
            if( rule is OmegaSDKRuleMailboxInactiveMailbox ) return SaveMailboxInactiveMailboxRule( rule as OmegaSDKRuleMailboxInactiveMailbox, insert, auditUser );
            if( rule is OmegaSDKRuleMailboxInactiveMailboxUser ) return SaveMailboxInactiveMailboxUserRule( rule as OmegaSDKRuleMailboxInactiveMailboxUser, insert, auditUser );
            if( rule is OmegaSDKRuleMailboxQuota ) return SaveMailboxQuotaRule( rule as OmegaSDKRuleMailboxQuota, insert, auditUser );

            if( rule is OmegaSDKRuleSMTPProtocol ) return SaveSMTPProtocolRule(rule as OmegaSDKRuleSMTPProtocol, insert, auditUser );
            if( rule is OmegaSDKRulePOPProtocol ) return SavePOPProtocolRule(rule as OmegaSDKRulePOPProtocol, insert, auditUser );
            if( rule is OmegaSDKRuleIMAPProtocol ) return SaveIMAPProtocolRule(rule as OmegaSDKRuleIMAPProtocol, insert, auditUser );

            // Reached for a null rule and for any rule class not listed above.
            throw new MyUserException("Not implemented");
        }
        #endregion

        #region MOVE/RENAME Interface
        /// <summary>
        /// Looks up one rule by name in a fresh context, changes only its folder, refreshes its
        /// header and checksum, saves, and returns the rule's uuid. A name with no match throws
        /// MyUserException before anything is changed.
        /// </summary>
        public Guid MoveGroup(string name, string group, OmegaDbAuditUser auditUser)
        {
            using( var context = RenvaVel_COPIA.GetDbContext( GetDbAuditUser(auditUser) ) )
            {
                OmegaSDKRuleTable rule = SDKRuleMarshalExtension.GetRuleByName( context, name );
                if( rule == null ) throw new MyUserException("Could not find Rule definition ({0})",name);

                // The default folder is stored as null: a null group stays null, and a group for
                // which IsEmptyFolderPath holds is also written as null.
                rule.folderPath = (group != null && group.IsEmptyFolderPath()) ? null : group;

                rule.record_header.Initialize( false, null, false ); // don't touch the modify_by/time
                // The checksum is recomputed after the folder change and before SaveChanges, so
                // the stored value is calculated from the rule as it now stands.
                rule.record_header.md5_checksum = rule.calculateCheckSum();
                context.SaveChanges();
                return rule.uuid;
            }
        }

        public void RenameGroup(string old_group, string new_group, string prefix, OmegaDbAuditUser auditUser)
        {
            using( var context = RenvaVel_COPIA.GetDbContext( GetDbAuditUser(auditUser) ) )
            {
                string sqlString;
                // In the first branch, rows in the default folder (null, empty or '_Default') move
                // to new_group. @p1 and @p2 are still passed but do not appear in that statement.
                if( old_group == null || old_group.IsEmptyFolderPath() ) // Rename _Default ==> new_group
                    sqlString = string.Format(@"UPDATE {0} SET FOLDER_PATH=@p0 WHERE (FOLDER_PATH IS NULL OR FOLDER_PATH = '' OR FOLDER_PATH = '_Default') AND NAME LIKE @p3", "VALNEVO_OMEGA_EXCHANGE_RULE");
                else if( string.IsNullOrEmpty(new_group) ) // Rename ole_group ==> _Default
                    sqlString = string.Format(@"UPDATE {0} SET FOLDER_PATH = null WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3", "VALNEVO_OMEGA_EXCHANGE_RULE");
                else
                    sqlString = string.Format(@"UPDATE {0} SET FOLDER_PATH=STUFF(FOLDER_PATH, 1, LEN(@p1), @p0) WHERE (FOLDER_PATH = @p1 OR FOLDER_PATH LIKE @p2) AND NAME LIKE @p3", "VALNEVO_OMEGA_EXCHANGE_RULE");

                // All four values are always passed, so each statement form can refer to any of
                // @p0 through @p3 by position.
                context.Database.ExecuteSqlCommand( sqlString, new_group, old_group, old_group + @"\%", prefix + "%");
            }
        }
        #endregion

        #region SEED Interface
        #region override to change json file name
        /// <summary>
        /// Looks for a file on disk first, in a subfolder named after section beside the executing
        /// assembly. If that file exists, it is used instead of the embedded resource. Otherwise
        /// the resource name is built as section + "WebAPI.JSON." + json. If no such resource
        /// exists, GetManifestResourceStream returns null and the StreamReader constructor throws.
        /// SeedOneTable's catch handles that.
        /// </summary>
        static StreamReader GetJsonStreamReader(string section, string json)
        {
            Assembly _assembly = Assembly.GetExecutingAssembly();

            // seek disk file first
            string dllDir = Path.GetDirectoryName(_assembly.Location);
            // The path is joined with a literal backslash rather than Path.Combine, so it assumes
            // Windows separators.
            string diskFile = dllDir + string.Format(@"\{0}\{1}", section, json);
            if( File.Exists(diskFile) )
                return new StreamReader(diskFile);

            return new StreamReader(_assembly.GetManifestResourceStream(string.Format(@"{0}WebAPI.JSON.{1}", section, json)));
        }
        /// <summary>
        /// Loads "&lt;name in lower case&gt;.json" (for example, "MailFlowTest" reads
        /// "mailflowtest.json") and deserializes it as a list of T. It then runs in one of two
        /// modes. In refresh mode it replaces every stored row of type T. Otherwise it adds each
        /// sample that is missing and flags the ones already present. Every exception not handled
        /// inside is logged as a read failure and swallowed, so the caller gets no signal.
        /// </summary>
        private void SeedOneTable<T>(string name, bool bRefresh) where T:OmegaSDKRuleTable
        {
            try
            {
                string _json;
                using( StreamReader _reader = GetJsonStreamReader("RenvaVel", string.Concat(name.ToLower(),".json") ) )
                    _json = _reader.ReadToEnd();
                List<T> _entries = JsonConvert.DeserializeObject<List<T>>(_json);
                // Every header is marked as new before either mode runs, so both the bulk insert
                // and the single adds treat the entries as fresh records.
                _entries.ForEach(entry=>entry.record_header.Initialize( bAddNew:true ));

                if( bRefresh ) // re-seed everything all even if it was modified
                {
                    // One context and one transaction cover both the delete and the insert. If
                    // anything throws before Commit, the transaction is disposed without
                    // committing and rolls back, so the old rows of type T are not lost.
                    using (var context = RenvaVel_COPIA.GetDbContext(null))
                    using (var transaction = context.Database.BeginTransaction())
                    {
                        // ONLY clear out existing entries for this type
                        var existingEntries = context.omegasdkrules.OfType<T>().ToList();
                        // OfType<T> limits the delete to rows of this rule class. Other rule types
                        // in omegasdkrules are left untouched.
                        context.omegasdkrules.RemoveRange( existingEntries );
                        context.SaveChanges();

                        // Add new entries
                        context.omegasdkrules.AddRange( _entries );
                        context.SaveChanges();
                        transaction.Commit();
                        if(_host!=null) _host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format(@"Successfully inserted sample {0} Rules (record count: {1})", name, _entries.Count()));
                    }
                    // Returns early so the per-entry pass below does not also run over the same
                    // entries.
                    return;
                }

                // auto-refressh existing entries (only update when bundled==false)
                foreach (var entry in _entries)
                {
                    // Each entry gets its own context, so a failed add does not leave tracked
                    // entities that later entries would try to save again.
                    using (var context = RenvaVel_COPIA.GetDbContext(null))
                    {
                        // Matches on uuid or on name across all rule types, not only T. If both
                        // match different rows, FirstOrDefault takes whichever the database
                        // returns first.
                        OmegaSDKRuleTable _result = context.omegasdkrules.Where(m=>m.uuid==entry.uuid || m.name==entry.name).FirstOrDefault();
                        if( _result == null ) // add sample entry
                        {
                            context.omegasdkrules.Add(entry);
                            int cnt = 0;
                            // Save failures are swallowed. cnt then stays 0, and the next check
                            // logs the entry as failed instead of aborting the loop.
                            try { cnt = context.SaveChanges(); } 
                            catch {}
                            if( cnt > 0 )
                            { if(_host!=null) _host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format(@"Added sample Rule: {0}", entry.name)); }
                            else
                            { if(_host!=null) _host.DoLogWebApiMessage(OmegaErrLevel.ERROR, string.Format(@"Failed to add sample Rule: {0}", entry.name)); }
                        }
                        else if( _result.bundled == false )
                        {
                            // Only the bundled flag is written. The row's other stored values are
                            // kept and are not replaced by the JSON entry.
                            _result.bundled = true; // only modify if it is NOT bundled
                            context.SaveChanges();
                            if(_host!=null) _host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format(@"Flagged sample Rule: {0}", entry.name));
                        }
                        else
                        {
                            // A row that already has bundled set is left unchanged and only
                            // logged.
                            if(_host!=null) _host.DoLogWebApiMessage(OmegaErrLevel.INFORMATIONAL, string.Format(@"SKIPPED sample Rule: {0}", entry.name));
                        }
                    }
                }
            }
            catch
            {
                // This one message covers failures in reading, deserializing, refresh mode and the
                // un-guarded SaveChanges in the flagging branch. A throw in that branch stops the
                // remaining entries.
                if(_host!=null) _host.DoLogWebApiMessage(OmegaErrLevel.ERROR, string.Format(@"Failed to read sample Rules: {0}", name));
            }
        }
        #endregion
        #endregion

        #region ImportZip with NAME CHECKING
        /// <summary>
        /// Builds a one-entry info dictionary keyed by the upper-cased meta_key, but only when
        /// rowCount &gt; 0. It then runs the import and reads the entry back under the same key to
        /// report it to the host. If no entry exists afterwards (for example, rowCount 0 and the
        /// import adds none), the lookup throws KeyNotFoundException. That is swallowed, the host
        /// is not updated, and bRet is still returned.
        /// </summary>
        public bool ImportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string folder, bool bForced, OmegaRestoreOption option, Guid taskUuid, bool bNoClear, bool bSimulate)
        {
            Dictionary<string,OmegaXferDataInfo> xferInfoDictionary = new Dictionary<string,OmegaXferDataInfo>();
            if( rowCount > 0 ) xferInfoDictionary[ meta_key.ToUpper() ] = new OmegaXferDataInfo { SqlTableName = SqlTableName, rowCount=rowCount, lastModifyUTC=lastModifyUTC };

            // When _host is null, the logger, subtype and restore-name list are all passed as
            // null.
            bool bRet = OmegaXferDataJson.ImportOneSqlTable<OmegaRuleXferDataJson>(folder, bForced, option, _host==null?null:new OmegaXferLogger(_host.DoXferLogger), taskUuid, bNoClear, bSimulate, _host==null?null:_host.subtype, _host==null?null:_host.names_to_restore, xferInfoDictionary, meta_key);

            try
            {
                OmegaXferDataInfo xferInfo = xferInfoDictionary[ meta_key.ToUpper() ];
                if( _host != null ) _host.DoSetXferDataInfo(xferInfo.SqlTableName, xferInfo.rowCount, xferInfo.lastModifyUTC);
            }
            catch {}
            return bRet;
        }

        /// <summary>
        /// Follows the same pattern as ImportControlInfo: a one-entry dictionary only for positive
        /// rowCount, the export, then a best-effort report of the entry back to the host.
        /// </summary>
        public bool ExportControlInfo(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string workFolder, bool bForced, string subtype, string folderPath)
        {
            Dictionary<string,OmegaXferDataInfo> xferInfoDictionary = new Dictionary<string,OmegaXferDataInfo>();
            if( rowCount > 0 ) xferInfoDictionary[ meta_key.ToUpper() ] = new OmegaXferDataInfo { SqlTableName = SqlTableName, rowCount=rowCount, lastModifyUTC=lastModifyUTC };

            bool bRet = OmegaXferDataJson.ExportOneSqlTable<OmegaRuleXferDataJson>(workFolder, bForced, xferInfoDictionary, meta_key, subtype, folderPath);

            try
            {
                // Throws KeyNotFoundException when no entry was added under this key. The empty
                // catch below swallows it and the export result is still returned.
                OmegaXferDataInfo xferInfo = xferInfoDictionary[ meta_key.ToUpper() ];
                if( _host != null ) _host.DoSetXferDataInfo(xferInfo.SqlTableName, xferInfo.rowCount, xferInfo.lastModifyUTC);
            }
            catch {}
            return bRet;
        }

        /// <summary>
        /// Seeds the same one-entry dictionary and returns the selection read from the ZIP in
        /// workFolder. Unlike import and export, it passes meta_key upper-cased and does not report
        /// anything to the host.
        /// </summary>
        public RalriTor.ImportSelection ReadImportZIP(string meta_key, string SqlTableName, int rowCount, DateTime? lastModifyUTC, string workFolder, string subtype)
        {
            Dictionary<string,OmegaXferDataInfo> xferInfoDictionary = new Dictionary<string,OmegaXferDataInfo>();
            if( rowCount > 0 ) xferInfoDictionary[ meta_key.ToUpper() ] = new OmegaXferDataInfo { SqlTableName = SqlTableName, rowCount=rowCount, lastModifyUTC=lastModifyUTC };

            return OmegaXferDataJson.ReadImportZIP<OmegaRuleXferDataJson>(workFolder, subtype, xferInfoDictionary, meta_key.ToUpper());
        }
        #endregion

        #region UPDATE TAG (TAG_1 TAG_2 TAG_3)
        /// <summary>
        /// Renames a tag, or clears it, in each of the three tag columns, one UPDATE per column. A
        /// null or empty new_name sets matching cells to null. For example, old "Prod" and new ""
        /// clears "Prod" wherever it appears in tag_1, tag_2 or tag_3. The statements run one after
        /// another with no shared transaction, so a failure part-way leaves the earlier columns
        /// already changed.
        /// </summary>
        public void UpdateTag( string old_name, string new_name )
        {
            using (var context = RenvaVel_COPIA.GetDbContext(null))
            {
                string sqlString;

                // With a null old_name, "= @p0" compares against NULL, which under SQL's standard
                // comparison matches no rows.
                if( string.IsNullOrEmpty(new_name) )
                {
                    sqlString = string.Format(@"update {0} set {1} = null where {1} = @p0", "VALNEVO_OMEGA_EXCHANGE_RULE", "tag_1");
                    context.Database.ExecuteSqlCommand(sqlString, old_name);
                }
                else
                {
                    sqlString = string.Format(@"update {0} set {1} = @p0 where {1} = @p1", "VALNEVO_OMEGA_EXCHANGE_RULE", "tag_1");
                    context.Database.ExecuteSqlCommand(sqlString, new_name, old_name);
                }

                // Same rename or clear as above, applied to tag_2.
                if( string.IsNullOrEmpty(new_name) )
                {
                    sqlString = string.Format(@"update {0} set {1} = null where {1} = @p0", "VALNEVO_OMEGA_EXCHANGE_RULE", "tag_2");
                    context.Database.ExecuteSqlCommand(sqlString, old_name);
                }
                else
                {
                    sqlString = string.Format(@"update {0} set {1} = @p0 where {1} = @p1", "VALNEVO_OMEGA_EXCHANGE_RULE", "tag_2");
                    context.Database.ExecuteSqlCommand(sqlString, new_name, old_name);
                }

                // Same rename or clear again, applied to tag_3.
                if( string.IsNullOrEmpty(new_name) )
                {
                    sqlString = string.Format(@"update {0} set {1} = null where {1} = @p0", "VALNEVO_OMEGA_EXCHANGE_RULE", "tag_3");
                    context.Database.ExecuteSqlCommand(sqlString, old_name);
                }
                else
                {
                    sqlString = string.Format(@"update {0} set {1} = @p0 where {1} = @p1", "VALNEVO_OMEGA_EXCHANGE_RULE", "tag_3");
                    context.Database.ExecuteSqlCommand(sqlString, new_name, old_name);
                }
            }
        }
        #endregion

        #region Fill Rule Properties from Record Set (next page fetching)
        /// <summary>
        /// Reads RULE_DEF_1 and splits it on tabs. It returns false for an empty definition, or
        /// when the status in field 7 is not FinalApproved and field 11 is not "1". Otherwise it
        /// fills critical (6), Fina (3), SendTo (4), Target (5) and SavePredictorOnly (11), and
        /// returns true. For example, status "0" with field 11 "1" passes, while status "0" with
        /// field 11 "0" returns false and writes nothing. Each field falls back to its default when
        /// it is missing or not a number.
        /// </summary>
        public static bool FillMailFlowTestRuleInfo(RSCache IN_RS, ref WeltaRo.Models.OmegaSDKRuleMailFlowTestTable OUT_objRule )
        {
            bool bRet = false;
            try
            {
                string ruleDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if( string.IsNullOrEmpty(ruleDefinition) ) return bRet;

                List<string> imageItems = ruleDefinition.Split('\t').ToList();
                if( imageItems.Count <= 0 ) return bRet;

                int validation_status;
                // A definition too short to have field 7 throws an index exception, which is
                // caught and treated as FinalApproved. Short definitions therefore pass the gate.
                try { validation_status = int.Parse(imageItems[7]); } catch { validation_status = (int)OmegaValidationStatus.FinalApproved; } // 0 - new, 1 - autofix=on or fixedup, 2 - fixedupFailed, 3 - notFound, 4 - normal approved

                // ElementAtOrDefault returns null for a missing field 11, so TryParse fails and
                // the predictor flag counts as not set.
                if( validation_status != (int)OmegaValidationStatus.FinalApproved && !(int.TryParse(imageItems.ElementAtOrDefault(11), out int iPredictor) && iPredictor == 1) ) // make saver pass
                    return bRet;

                //--------Critical | Failover | SendTo | Target | PredictorOnly
                try { OUT_objRule.critical = int.Parse(imageItems[6]); } catch { OUT_objRule.critical = (int)OmegaCriticalStatus.DoNotCare; }
                // Fina is true only when field 3 parses to exactly 1. A value such as "2" gives
                // false.
                try { OUT_objRule.Fina = int.Parse(imageItems[3])==1; } catch { OUT_objRule.Fina = false; }
                try { OUT_objRule.SendTo = int.Parse(imageItems[4]); } catch { OUT_objRule.SendTo = (int)OmegaRecipientType.MailboxAddress; }
                // Target is copied as raw text. The catch only applies when field 5 is missing,
                // and an empty field stays empty.
                try { OUT_objRule.Target = imageItems[5]; } catch { OUT_objRule.Target = string.Empty; }
                try { OUT_objRule.SavePredictorOnly = int.Parse(imageItems[11])==1; } catch { OUT_objRule.SavePredictorOnly = false; }

                bRet = true;
            }
            catch(Exception ex) { log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString() );  log.FatalFormat("Exception Trace: {0}", ex.StackTrace); }
            // Returns false after any early return or a logged exception. In those cases the
            // caller's object may hold none of the fields.
            return bRet;
        }

        /// <summary>
        /// Uses the same parsing and gate as the mail-flow rule, but every index is shifted: status
        /// is field 8, the predictor flag is field 12, and critical is field 7. Fina is field 3,
        /// and Identity, Database and DomainController are fields 4 to 6.
        /// </summary>
        public static bool FillOutlookMAPIConnectivityRuleInfo(RSCache IN_RS, ref WeltaRo.Models.OmegaSDKRuleOutlookMAPIConnectivityTable OUT_objRule)
        {
            bool bRet = false;
            try
            {
                string ruleDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if( string.IsNullOrEmpty(ruleDefinition) ) return bRet;

                List<string> imageItems = ruleDefinition.Split('\t').ToList();
                if( imageItems.Count <= 0 ) return bRet;

                int validation_status;
                try { validation_status = int.Parse(imageItems[8]); } catch { validation_status = (int)OmegaValidationStatus.FinalApproved; } // 0 - new, 1 - autofix=on or fixedup, 2 - fixedupFailed, 3 - notFound, 4 - normal approved

                if( validation_status != (int)OmegaValidationStatus.FinalApproved && !(int.TryParse(imageItems.ElementAtOrDefault(12), out int iPredictor) && iPredictor == 1) ) // make saver pass
                    return bRet;

                //--------Critical | Failover | Identity | Database | DomainController
                try { OUT_objRule.critical = int.Parse(imageItems[7]); } catch { OUT_objRule.critical = (int)OmegaCriticalStatus.DoNotCare; }
                try { OUT_objRule.Fina = int.Parse(imageItems[3])==1; } catch { OUT_objRule.Fina = false; }
                // Literal defaults ("{default}", "*") apply only when the field is missing. A
                // field that is present but empty is stored as an empty string.
                try { OUT_objRule.Identity = imageItems[4]; } catch { OUT_objRule.Identity = "{default}"; }
                try { OUT_objRule.Database = imageItems[5]; } catch { OUT_objRule.Database = "*"; }
                try { OUT_objRule.DomainController = imageItems[6]; } catch { OUT_objRule.DomainController = "{default}"; }
                try { OUT_objRule.SavePredictorOnly = int.Parse(imageItems[12])==1; } catch { OUT_objRule.SavePredictorOnly = false; }

                bRet = true;
            }
            catch(Exception ex) { log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString() );  log.FatalFormat("Exception Trace: {0}", ex.StackTrace); }
            return bRet;
        }

        /// <summary>
        /// Uses the same parsing and gate with this rule's layout: status is field 6, the predictor
        /// flag is field 10, and critical is field 5. Fina is field 3 and TrustAnySSL is field 4,
        /// which is true only when it parses to 1.
        /// </summary>
        public static bool FillExchangeWebServiceRuleInfo(RSCache IN_RS, ref WeltaRo.Models.OmegaSDKRuleExchangeWebServiceTable OUT_objRule)
        {
            bool bRet = false;
            try
            {
                string ruleDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if( string.IsNullOrEmpty(ruleDefinition) ) return bRet;

                List<string> imageItems = ruleDefinition.Split('\t').ToList();
                if( imageItems.Count <= 0 ) return bRet;

                int validation_status;
                try { validation_status = int.Parse(imageItems[6]); } catch { validation_status = (int)OmegaValidationStatus.FinalApproved; } // 0 - new, 1 - autofix=on or fixedup, 2 - fixedupFailed, 3 - notFound, 4 - normal approved

                if( validation_status != (int)OmegaValidationStatus.FinalApproved && !(int.TryParse(imageItems.ElementAtOrDefault(10), out int iPredictor) && iPredictor == 1) ) // make saver pass
                    return bRet;

                //--------Critical | Failover | TrustAnySSLCertificates
                try { OUT_objRule.critical = int.Parse(imageItems[5]); } catch { OUT_objRule.critical = (int)OmegaCriticalStatus.DoNotCare; }
                try { OUT_objRule.Fina = int.Parse(imageItems[3])==1; } catch { OUT_objRule.Fina = false; }
                try { OUT_objRule.TrustAnySSL = int.Parse(imageItems[4])==1; } catch { OUT_objRule.TrustAnySSL = false; }
                try { OUT_objRule.SavePredictorOnly = int.Parse(imageItems[10])==1; } catch { OUT_objRule.SavePredictorOnly = false; }

                bRet = true;
            }
            catch(Exception ex) { log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString() );  log.FatalFormat("Exception Trace: {0}", ex.StackTrace); }
            return bRet;
        }

        /// <summary>
        /// Has no validation-status gate and reads only field 0 into Fina. Any non-empty definition
        /// returns true, and the remaining fields are ignored.
        /// </summary>
        public static bool FillServiceHealthRuleInfo(RSCache IN_RS, ref WeltaRo.Models.OmegaSDKRuleExchangeBaselineServiceHealthTable OUT_objRule)
        {
            bool bRet = false;
            try
            {
                string ruleDefinition = IN_RS.GetStringValue("RULE_DEF_1");
                if( string.IsNullOrEmpty(ruleDefinition) ) return bRet;

                List<string> imageItems = ruleDefinition.Split('\t').ToList();
                if( imageItems.Count <= 0 ) return bRet;

                try { OUT_objRule.Fina = int.Parse(imageItems[0])==1; } catch { OUT_objRule.Fina = false; } // first item is FinalApproved

                bRet = true;
            }
            catch(Exception ex) { log.FatalFormat("Unhandled Exception in {0}: {1}", MethodInfo.GetCurrentMethod().Name, ex.ExceptionToString() );  log.FatalFormat("Exception Trace: {0}", ex.StackTrace); }
            return bRet;
        }
        #endregion
    }
}
