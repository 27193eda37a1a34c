using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data.Entity;

using DrareVel;
using TellaVo;
using WellaFen;
using WellaFen.Models;
using SolraNix;
using RalriTor;
using Newtonsoft.Json;

namespace DrateVo
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        #region Rule Methods
        public void UpdateTag(string old_name, string new_name)
        {
            using (var db = PelvatraOmegaforOracle_COPIA.GetDbContext())
            {
                if (string.IsNullOrEmpty(new_name))
                {
                    string sql = string.Format("update {0} set tag_1 = null where tag_1 = @p0", "VALNEVO_OMEGA_ORACLE_RULE");
                    object[] parameters = new object[] { old_name };

                    db.Database.ExecuteSqlCommand(sql, parameters);
                }
                else 
                {
                    string sql = string.Format("update {0} set tag_1 = @p0 where tag_1 = @p1", "VALNEVO_OMEGA_ORACLE_RULE");
                    object[] parameters = new object[] { new_name, old_name };

                    db.Database.ExecuteSqlCommand(sql, parameters);
                }

                // tag_2
                if (string.IsNullOrEmpty(new_name))
                {
                    string sql = string.Format("update {0} set tag_2 = null where tag_2 = @p0", "VALNEVO_OMEGA_ORACLE_RULE");
                    object[] parameters = new object[] { old_name };

                    db.Database.ExecuteSqlCommand(sql, parameters);
                }
                else
                {
                    string sql = string.Format("update {0} set tag_2 = @p0 where tag_2 = @p1", "VALNEVO_OMEGA_ORACLE_RULE");
                    object[] parameters = new object[] { new_name, old_name };

                    db.Database.ExecuteSqlCommand(sql, parameters);
                }

                // tag_3
                if (string.IsNullOrEmpty(new_name))
                {
                    string sql = string.Format("update {0} set tag_3 = null where tag_3 = @p0", "VALNEVO_OMEGA_ORACLE_RULE");
                    object[] parameters = new object[] { old_name };

                    db.Database.ExecuteSqlCommand(sql, parameters);
                }
                else
                {
                    string sql = string.Format("update {0} set tag_3 = @p0 where tag_3 = @p1", "VALNEVO_OMEGA_ORACLE_RULE");
                    object[] parameters = new object[] { new_name, old_name };

                    db.Database.ExecuteSqlCommand(sql, parameters);
                }
            }
        }
        #endregion


        // ***************** RULE

        #region *********************** RULE: Files

        public static bool FillDataFileRuleInfo(RSCache IN_RS, ref OmegaSDKRuleDataFileTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                //RULE_DEF_1 = critical, ruleid, LIST OF THINGS TO EXCLUDE, DAYS OF WEEK to execute, break when oracle not available, data store, break rule when any error occured
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {
                        //Convert RULE_DEF_1 to a valid rule
                        int rule_id;
                        try { rule_id = Int32.Parse(tmp_array[1]); }
                        catch { rule_id = 4; }

                        if (rule_id == 4) // 4 = ArrayID for rule type
                        {
                            //critical
                            try { OUT_objRule.critical = Convert.ToInt32(Int32.Parse(tmp_array[0])); }
                            catch { OUT_objRule.critical = 0; }
                            
                            #region *** RULE_DEF_2 ***
                            // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                            try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[8]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                            // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                            try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[6]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                            #endregion *** RULE_DEF_2 ***
                            #region STANDARD IMPORT FUNCTION

                            ret_val = true;
                            #endregion STANDARD IMPORT FUNCTION
                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }

        #region FillDataFile_Size_By_TablespaceRuleInfo
        public static bool FillDataFile_Size_By_TablespaceRuleInfo(RSCache IN_RS, ref OmegaSDKRuleDataFileSizeByTablespaceTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                //RULE_DEF_1 = critical, ruleid, List OF THINGS TO EXCLUDE, DAYS OF WEEK to execute, break when oracle not available, data store, break rule when any error occured
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {
                        //Convert RULE_DEF_1 to a valid rule
                        int rule_id;
                        try { rule_id = Int32.Parse(tmp_array[1]); }
                        catch { rule_id = 4; }

                        if (rule_id == 4) // 4 = ArrayID for rule type
                        {
                            //critical
                            try { OUT_objRule.critical = Convert.ToInt32(Int32.Parse(tmp_array[0])); }
                            catch { OUT_objRule.critical = 0; }

                            //data store
                            ((OmegaSDKRuleTableBase)OUT_objRule).data_store = tmp_array[6];

                            #region *** RULE_DEF_2 ***
                            // AggregateByTablespace
                            try { OUT_objRule.AggregateByTablespace = Int32.Parse(tmp_array[10]) == 1; }
                            catch { OUT_objRule.AggregateByTablespace = false; }
                            // SkipOfflineTablespaces
                            try { OUT_objRule.SkipOfflineTablespaces = Int32.Parse(tmp_array[11]) == 1; }
                            catch { OUT_objRule.SkipOfflineTablespaces = false; }
                            // ExcludeSpecified
                            try { OUT_objRule.ExcludeSpecified = Int32.Parse(tmp_array[12]) == 1; }
                            catch { OUT_objRule.ExcludeSpecified = false; }
                            // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                            try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[8]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                            // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                            try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[7]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                            #endregion *** RULE_DEF_2 ***
                            #region STANDARD IMPORT FUNCTION

                            ret_val = true;
                            #endregion STANDARD IMPORT FUNCTION
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }
        #endregion FillDataFile_Size_By_TablespaceRuleInfo
        #endregion RULE: Files

        #region *********************** RULE: Files Size

        #region FillDataFile_Size_By_FilenameRuleInfo
        public static bool FillDataFile_Size_By_FilenameRuleInfo(RSCache IN_RS, ref OmegaSDKRuleDataFileSizeByFileNameTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                //RULE_DEF_1 = critical, ruleid, List OF THINGS TO EXCLUDE, DAYS OF WEEK to execute, break when oracle not available, data store, break rule when any error occured
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {
                        //Convert RULE_DEF_1 to a valid rule
                        int rule_id;
                        try { rule_id = Int32.Parse(tmp_array[1]); }
                        catch { rule_id = 4; }

                        if (rule_id == 4) // 4 = ArrayID for rule type
                        {
                            //critical
                            try { OUT_objRule.critical = Convert.ToInt32(Int32.Parse(tmp_array[0])); }
                            catch { OUT_objRule.critical = 0; }

                            //data store
                            ((OmegaSDKRuleTableBase)OUT_objRule).data_store = tmp_array[6];

                            #region *** RULE_DEF_2 ***
                            // AggregateByTablespace
                            try { OUT_objRule.AggregateByTablespace = Int32.Parse(tmp_array[10]) == 1; }
                            catch { OUT_objRule.AggregateByTablespace = false; }
                            // SkipOfflineTablespaces
                            try { OUT_objRule.SkipOfflineTablespaces = Int32.Parse(tmp_array[11]) == 1; }
                            catch { OUT_objRule.SkipOfflineTablespaces = false; }
                            // ExcludeSpecified
                            try { OUT_objRule.ExcludeSpecified = Int32.Parse(tmp_array[12]) == 1; }
                            catch { OUT_objRule.ExcludeSpecified = false; }
                            // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                            try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[8]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                            // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                            try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[7]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                            #endregion *** RULE_DEF_2 ***
                            #region STANDARD IMPORT FUNCTION

                            ret_val = true;
                            #endregion STANDARD IMPORT FUNCTION
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }
        #endregion FillDataFile_Size_By_FilenameRuleInfo
        #endregion RULE: Files Size

        #region *********************** RULE: Files Free Pct

        #region FillDataFileFreeSpacePCTRuleInfo
        public static bool FillDataFileFreeSpacePCTRuleInfo(RSCache IN_RS, ref OmegaSDKRuleDataFileFreeSpaceTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                //RULE_DEF_1 = critical, ruleid, List OF THINGS TO EXCLUDE, DAYS OF WEEK to execute, break when oracle not available, data store, break rule when any error occured
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {
                        //Convert RULE_DEF_1 to a valid rule
                        int rule_id;
                        try { rule_id = Int32.Parse(tmp_array[1]); }
                        catch { rule_id = 0; }

                        if (rule_id == 0) // 0 = ArrayID for rule type
                        {
                            //critical
                            try { OUT_objRule.critical = Convert.ToInt32(Int32.Parse(tmp_array[0])); }
                            catch { OUT_objRule.critical = 0; }

                            #region *** RULE_DEF_2 ***
                            // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                            try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[8]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                            // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                            try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[6]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                            #endregion *** RULE_DEF_2 ***
                            #region STANDARD IMPORT FUNCTION

                            ret_val = true;
                            #endregion STANDARD IMPORT FUNCTION
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }
        #endregion FillDataFileFreeSpacePCTRuleInfo
        #endregion RULE: Files Free Pct

        #region *********************** RULE: TABLESPACE

        #region *********************** RULE: TABLESPACE: Extents Pct

        #region FillDataFileExtentsPCTRuleInfo
        public static bool FillDataFileExtentsPCTRuleInfo(RSCache IN_RS, ref OmegaSDKRuleTablespaceExtentsPercentageTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                //RULE_DEF_1 = critical, ruleid, List OF THINGS TO EXCLUDE, DAYS OF WEEK to execute, break when oracle not available, data store, break rule when any error occured
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {
                        //Convert RULE_DEF_1 to a valid rule
                        int rule_id;
                        try { rule_id = Int32.Parse(tmp_array[1]); }
                        catch { rule_id = 0; }

                        if (rule_id == 0) // 0 = ArrayID for rule type
                        {
                            //critical
                            try { OUT_objRule.critical = Convert.ToInt32(Int32.Parse(tmp_array[0])); }
                            catch { OUT_objRule.critical = 0; }

                            #region *** RULE_DEF_2 ***
                            // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                            try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[8]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                            // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                            try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[6]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                            #endregion *** RULE_DEF_2 ***
                            #region STANDARD IMPORT FUNCTION

                            ret_val = true;
                            #endregion STANDARD IMPORT FUNCTION
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }
        #endregion FillDataFileExtentsPCTRuleInfo
        #endregion RULE: TABLESPACE: Extents Pct
        #endregion RULE: TABLESPACE

        #region *********************** RULE: TEMP TABLESPACE Rules

        #region FillTemporaryTablespaceRuleInfo
        public static bool FillTemporaryTablespaceRuleInfo(RSCache IN_RS, ref OmegaSDKRuleTemporaryTablespaceTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                //RULE_DEF_1 = critical, ruleid, List OF THINGS TO EXCLUDE, DAYS OF WEEK to execute, break when oracle not available, data store, break rule when any error occured
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {
                        //Convert RULE_DEF_1 to a valid rule
                        int rule_id;
                        try { rule_id = Int32.Parse(tmp_array[1]); }
                        catch { rule_id = 4; }

                        if (rule_id == 4) // 4 = ArrayID for rule type
                        {
                            //critical
                            try { OUT_objRule.critical = Convert.ToInt32(Int32.Parse(tmp_array[0])); }
                            catch { OUT_objRule.critical = 0; }

                            #region *** RULE_DEF_2 ***
                            // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                            try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[8]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                            // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                            try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[6]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                            #endregion *** RULE_DEF_2 ***
                            #region STANDARD IMPORT FUNCTION

                            ret_val = true;
                            #endregion STANDARD IMPORT FUNCTION
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }
        #endregion FillTemporaryTablespaceRuleInfo
        #endregion RULE: TEMP TABLESPACE Rules

        #region *********************** RULE: TEMP TABLESPACE SIZE Rules

        #region FillTemporaryTablespaceSizeByTablespaceRuleInfo
        public static bool FillTemporaryTablespaceSizeByTablespaceRuleInfo(RSCache IN_RS, ref OmegaSDKRuleTemporaryTablespaceSizeByTablespaceTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                //RULE_DEF_1 = critical, ruleid, List OF THINGS TO EXCLUDE, DAYS OF WEEK to execute, break when oracle not available, data store, break rule when any error occured
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {
                        //Convert RULE_DEF_1 to a valid rule
                        int rule_id;
                        try { rule_id = Int32.Parse(tmp_array[1]); }
                        catch { rule_id = 4; }

                        if (rule_id == 4) // 4 = ArrayID for rule type
                        {
                            //critical
                            try { OUT_objRule.critical = Convert.ToInt32(Int32.Parse(tmp_array[0])); }
                            catch { OUT_objRule.critical = 0; }

                            //data store
                            OUT_objRule.TempTablespaceName = tmp_array[6];

                            #region *** RULE_DEF_2 ***
                            // SkipOfflineTablespaces
                            try { OUT_objRule.SkipOfflineTablespaces = Int32.Parse(tmp_array[10]) == 1; }
                            catch { OUT_objRule.SkipOfflineTablespaces = false; }
                            // SkipOfflineTablespaces
                            try { OUT_objRule.SkipOfflineTablespaces = Int32.Parse(tmp_array[11]) == 1; }
                            catch { OUT_objRule.SkipOfflineTablespaces = false; }
                            // ExcludeSpecified
                            try { OUT_objRule.ExcludeSpecified = Int32.Parse(tmp_array[12]) == 1; }
                            catch { OUT_objRule.ExcludeSpecified = false; }
                            // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                            try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[8]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                            // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                            try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[7]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                            #endregion *** RULE_DEF_2 ***
                            #region STANDARD IMPORT FUNCTION

                            ret_val = true;
                            #endregion STANDARD IMPORT FUNCTION
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }
        #endregion FillTemporaryTablespaceSizeByTablespaceRuleInfo
        #endregion RULE: TEMP TABLESPACE SIZE Rules

        #region *********************** RULE: TEMP TABLESPACE FREESPACEPCT Rules

        #region FillTemporaryTablespaceFreeSpacePCTRuleInfo
        public static bool FillTemporaryTablespaceFreeSpacePCTRuleInfo(RSCache IN_RS, ref OmegaSDKRuleTemporaryTablespaceFreeSpacePCTTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                //RULE_DEF_1 = critical, ruleid, List OF THINGS TO EXCLUDE, DAYS OF WEEK to execute, break when oracle not available, data store, break rule when any error occured
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {
                        //Convert RULE_DEF_1 to a valid rule
                        int rule_id;
                        try { rule_id = Int32.Parse(tmp_array[1]); }
                        catch { rule_id = 0; }

                        if (rule_id == 0) // 0 = ArrayID for rule type
                        {
                            //critical
                            try { OUT_objRule.critical = Convert.ToInt32(Int32.Parse(tmp_array[0])); }
                            catch { OUT_objRule.critical = 0; }

                            #region *** RULE_DEF_2 ***
                            // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                            try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[8]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                            // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                            try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[6]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                            #endregion *** RULE_DEF_2 ***
                            #region STANDARD IMPORT FUNCTION

                            ret_val = true;
                            #endregion STANDARD IMPORT FUNCTION
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }
        #endregion FillTemporaryTablespaceFreeSpacePCTRuleInfo
        #endregion RULE: TEMP TABLESPACE FREESPACEPCT Rules

        #region *********************** RULE: TEMP TABLESPACE FREE PCT BY TABLESPACE Rules

        #region FillTemporaryTablespaceFreePCTByTableSpaceRuleInfo
        public static bool FillTemporaryTablespaceFreePCTByTableSpaceRuleInfo(RSCache IN_RS, ref OmegaSDKRuleTemporaryTablespaceFreePCTByTableSpaceTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                //RULE_DEF_1 = critical, ruleid, List OF THINGS TO EXCLUDE, DAYS OF WEEK to execute, break when oracle not available, data store, break rule when any error occured
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {
                        //Convert RULE_DEF_1 to a valid rule
                        int rule_id;
                        try { rule_id = Int32.Parse(tmp_array[1]); }
                        catch { rule_id = 0; }

                        if (rule_id == 0) // 0 = ArrayID for rule type
                        {
                            //critical
                            try { OUT_objRule.critical = Convert.ToInt32(Int32.Parse(tmp_array[0])); }
                            catch { OUT_objRule.critical = 0; }

                            //data store
                            OUT_objRule.TempTablespaceName = tmp_array[6];

                            #region *** RULE_DEF_2 ***
                            // SkipOfflineTablespaces
                            try { OUT_objRule.SkipOfflineTablespaces = Int32.Parse(tmp_array[10]) == 1; }
                            catch { OUT_objRule.SkipOfflineTablespaces = false; }
                            // SkipOfflineTablespaces
                            try { OUT_objRule.SkipOfflineTablespaces = Int32.Parse(tmp_array[11]) == 1; }
                            catch { OUT_objRule.SkipOfflineTablespaces = false; }
                            // ExcludeSpecified
                            try { OUT_objRule.ExcludeSpecified = Int32.Parse(tmp_array[12]) == 1; }
                            catch { OUT_objRule.ExcludeSpecified = false; }
                            // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                            try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[8]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                            // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                            try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[7]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                            #endregion *** RULE_DEF_2 ***
                            #region STANDARD IMPORT FUNCTION

                            ret_val = true;
                            #endregion STANDARD IMPORT FUNCTION
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }
        #endregion FillTemporaryTablespaceFreePCTByTableSpaceRuleInfo
        #endregion RULE: TEMP TABLESPACE FREE PCT BY TABLESPACE Rules

        #region *********************** RULE: UNDO TABLESPACE Rules

        #region FillUndoTablespaceRuleInfo
        public static bool FillUndoTablespaceRuleInfo(RSCache IN_RS, ref OmegaSDKRuleUndoTablespaceTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                //RULE_DEF_1 = critical, ruleid, List OF THINGS TO EXCLUDE, DAYS OF WEEK to execute, break when oracle not available, data store, break rule when any error occured
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {
                        //Convert RULE_DEF_1 to a valid rule
                        int rule_id;
                        try { rule_id = Int32.Parse(tmp_array[1]); }
                        catch { rule_id = 4; }

                        if (rule_id == 4) // 4 = ArrayID for rule type
                        {
                            //critical
                            try { OUT_objRule.critical = Convert.ToInt32(Int32.Parse(tmp_array[0])); }
                            catch { OUT_objRule.critical = 0; }

                            #region *** RULE_DEF_2 ***
                            // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                            try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[8]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                            // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                            try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[6]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                            #endregion *** RULE_DEF_2 ***
                            #region STANDARD IMPORT FUNCTION

                            ret_val = true;
                            #endregion STANDARD IMPORT FUNCTION
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }
        #endregion FillUndoTablespaceRuleInfo
        #endregion RULE: UNDO TABLESPACE Rules

        #region *********************** RULE: UNDO TABLESPACE SIZE Rules

        #region FillUndoTablespaceSizeByTablespaceRuleInfo
        public static bool FillUndoTablespaceSizeByTablespaceRuleInfo(RSCache IN_RS, ref OmegaSDKRuleUndoTablespaceSizeByTablespaceTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                //RULE_DEF_1 = critical, ruleid, List OF THINGS TO EXCLUDE, DAYS OF WEEK to execute, break when oracle not available, data store, break rule when any error occured
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {
                        //Convert RULE_DEF_1 to a valid rule
                        int rule_id;
                        try { rule_id = Int32.Parse(tmp_array[1]); }
                        catch { rule_id = 4; }

                        if (rule_id == 4) // 4 = ArrayID for rule type
                        {
                            //critical
                            try { OUT_objRule.critical = Convert.ToInt32(Int32.Parse(tmp_array[0])); }
                            catch { OUT_objRule.critical = 0; }

                            //data store
                            OUT_objRule.UndoTablespaceName = tmp_array[6];

                            #region *** RULE_DEF_2 ***
                            // SkipExpiredTablespaces
                            try { OUT_objRule.SkipExpiredTablespaces = Int32.Parse(tmp_array[10]) == 1; }
                            catch { OUT_objRule.SkipExpiredTablespaces = false; }
                            // SkipOfflineTablespaces
                            try { OUT_objRule.SkipOfflineTablespaces = Int32.Parse(tmp_array[11]) == 1; }
                            catch { OUT_objRule.SkipOfflineTablespaces = false; }
                            // ExcludeSpecified
                            try { OUT_objRule.ExcludeSpecified = Int32.Parse(tmp_array[12]) == 1; }
                            catch { OUT_objRule.ExcludeSpecified = false; }
                            // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                            try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[8]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                            // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                            try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[7]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                            #endregion *** RULE_DEF_2 ***
                            #region STANDARD IMPORT FUNCTION

                            ret_val = true;
                            #endregion STANDARD IMPORT FUNCTION
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }
        #endregion FillUndoTablespaceSizeByTablespaceRuleInfo
        #endregion RULE: UNDO TABLESPACE SIZE Rules

        #region *********************** RULE: UNDO TABLESPACE FREEPCT Rules

        #region FillUndoTablespaceFreePCTRuleInfo
        public static bool FillUndoTablespaceFreePCTRuleInfo(RSCache IN_RS, ref OmegaSDKRuleUndoTablespaceFreePCTTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                //RULE_DEF_1 = critical, ruleid, List OF THINGS TO EXCLUDE, DAYS OF WEEK to execute, break when oracle not available, data store, break rule when any error occured
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {
                        //Convert RULE_DEF_1 to a valid rule
                        int rule_id;
                        try { rule_id = Int32.Parse(tmp_array[1]); }
                        catch { rule_id = 0; }

                        if (rule_id == 0) // 0 = ArrayID for rule type
                        {
                            //critical
                            try { OUT_objRule.critical = Convert.ToInt32(Int32.Parse(tmp_array[0])); }
                            catch { OUT_objRule.critical = 0; }

                            #region *** RULE_DEF_2 ***
                            // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                            try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[8]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                            // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                            try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[6]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                            #endregion *** RULE_DEF_2 ***
                            #region STANDARD IMPORT FUNCTION

                            ret_val = true;
                            #endregion STANDARD IMPORT FUNCTION
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }
        #endregion FillUndoTablespaceFreePCTRuleInfo
        #endregion RULE: UNDO TABLESPACE FREEPCT Rules

        #region *********************** RULE: UNDO TABLESPACE FREEPCTBYTABLESPACE Rules

        #region FillUndoTablespaceFreePCTByTablespaceRuleInfo
        public static bool FillUndoTablespaceFreePCTByTablespaceRuleInfo(RSCache IN_RS, ref OmegaSDKRuleUndoTablespaceFreePCTByTablespaceTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                //RULE_DEF_1 = critical, ruleid, List OF THINGS TO EXCLUDE, DAYS OF WEEK to execute, break when oracle not available, data store, break rule when any error occured
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {
                        //Convert RULE_DEF_1 to a valid rule
                        int rule_id;
                        try { rule_id = Int32.Parse(tmp_array[1]); }
                        catch { rule_id = 0; }

                        if (rule_id == 0) // 0 = ArrayID for rule type
                        {
                            //critical
                            try { OUT_objRule.critical = Convert.ToInt32(Int32.Parse(tmp_array[0])); }
                            catch { OUT_objRule.critical = 0; }

                            //data store
                            OUT_objRule.UndoTablespaceName = tmp_array[6];

                            #region *** RULE_DEF_2 ***
                            // SkipExpiredTablespaces
                            try { OUT_objRule.SkipExpiredTablespaces = Int32.Parse(tmp_array[10]) == 1; }
                            catch { OUT_objRule.SkipExpiredTablespaces = false; }
                            // SkipOfflineTablespaces
                            try { OUT_objRule.SkipOfflineTablespaces = Int32.Parse(tmp_array[11]) == 1; }
                            catch { OUT_objRule.SkipOfflineTablespaces = false; }
                            // ExcludeSpecified
                            try { OUT_objRule.ExcludeSpecified = Int32.Parse(tmp_array[12]) == 1; }
                            catch { OUT_objRule.ExcludeSpecified = false; }
                            // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                            try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[8]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                            // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                            try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[7]) == 1); }
                            catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                            #endregion *** RULE_DEF_2 ***
                            #region STANDARD IMPORT FUNCTION

                            ret_val = true;
                            #endregion STANDARD IMPORT FUNCTION
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }
        #endregion FillUndoTablespaceFreePCTByTablespaceRuleInfo
        #endregion RULE: UNDO TABLESPACE FREEPCTBYTABLESPACE Rules

        #region *********************** RULE: UNDO TABLESPACE OFFLINE Rules

        #region FillUndoTablespaceOfflineRuleInfo
        public static bool FillUndoTablespaceOfflineRuleInfo(RSCache IN_RS, ref OmegaSDKRuleTablespaceOfflineTable OUT_objRule)
        {
            bool ret_val = false;

            try
            {
                var rule_def_1_value = IN_RS.GetStringValue("RULE_DEF_1");
                if (!string.IsNullOrEmpty(rule_def_1_value))
                {
                    var tmp_array = rule_def_1_value.Split('\t').ToList();
                    if (tmp_array.Count > 0)
                    {

                        #region *** RULE_DEF_2 ***
                        // BreakRuleWhenAnyErrorOccured (Indicates if the processing of the rule will be cancelled when at least one error occurs)
                        try { OUT_objRule.BreakRuleWhenAnyErrorOccured = (Int32.Parse(tmp_array[2]) == 1); }
                        catch { OUT_objRule.BreakRuleWhenAnyErrorOccured = false; }
                        // BreakRuleWhenOracleNotAvailable (Indicates if the processing of the rule will be cancelled when at least the database is not available)
                        try { OUT_objRule.BreakRuleWhenOracleNotAvailable = (Int32.Parse(tmp_array[1]) == 1); }
                        catch { OUT_objRule.BreakRuleWhenOracleNotAvailable = false; }
                        #endregion *** RULE_DEF_2 ***
                        #region STANDARD IMPORT FUNCTION

                        ret_val = true;
                        #endregion STANDARD IMPORT FUNCTION
                    }
                    
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, ExceptionExtensions.ExceptionToString(ex));
                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return (ret_val);
        }
        #endregion FillUndoTablespaceOfflineRuleInfo
        #endregion RULE: UNDO TABLESPACE OFFLINE Rules
    }
}
