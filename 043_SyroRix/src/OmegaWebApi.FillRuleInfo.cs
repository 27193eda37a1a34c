/*
 * Turns the tab-separated RULE_DEF_1 string of an RSCache row into typed rule tables for Exchange
 * queue, connector, store database, mailbox, SMTP and POP rules. It also decodes the brace-wrapped
 * password format those rows use. Most fillers reject the row unless its mode column is 4 or its
 * predictor column is 1, and they do so before touching the output object. Every property then
 * gets its own try/catch, so a missing column or a bad number falls back to a default instead of
 * aborting the row. The SMTP and POP fillers pass the password column through DecodeATPassword and
 * then to EncryptOrDecryptPassword with the logon, so Logon has to be filled first.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using DrareVel;
using TellaVo;
using WeltaRo.Models;

namespace SyroRix
{
  public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
  {
    /// <summary>
    /// Queue rules keep the mode in column 9, the predictor flag in 13 and the critical level in 8.
    /// The final, retry, queue name, regex and exclude values sit in columns 3 to 7.
    /// </summary>
    public static Boolean FillExchangeTransportQueueRuleInfo(RSCache IN_RS, ref OmegaSDKRuleExchangeTransportQueueTable OUT_objRule)
    {
      Boolean bSuccess = false;

      try
      {
        int iRuleSynthesisMode;

        string sRuleDefinition = IN_RS.GetStringValue("RULE_DEF_1");

        if (string.IsNullOrEmpty(sRuleDefinition))
        {
          // Jumps past the catch to the shared return, so bSuccess is still false and OUT_objRule
          // is untouched.
          goto exit_point;
        }

        // An empty or missing numeric column takes its default, because int.Parse throws
        // FormatException or the list indexer throws ArgumentOutOfRangeException. A string column
        // such as Queue takes "*" only when the column is missing; an empty column is kept as an
        // empty string.
        List<string> aFields = sRuleDefinition.Split(new char[] { '\t' }).ToList();

        if (aFields.Count() <= 0)
        {
          goto exit_point;
        }

        //Rule Synthesis Mode
        try { iRuleSynthesisMode = int.Parse(aFields[09]); }
        catch { iRuleSynthesisMode = 4; }

        // A missing or unparsable mode counts as 4 and passes. Otherwise column 13 must parse to
        // 1. Mode "3" with column 13 set to "1" passes, while mode "3" with column 13 set to "0"
        // or absent jumps out with nothing written.
        if ((iRuleSynthesisMode != 4) && !(int.TryParse(aFields.ElementAtOrDefault(13), out int iPredictor) && iPredictor == 1))
        {
          goto exit_point;
        }

        //critical
        try { OUT_objRule.critical = int.Parse(aFields[8]); }
        catch { OUT_objRule.critical = 0; }

        //Fina
        try { OUT_objRule.Fina = (int.Parse(aFields[3]) == 1); }
        catch { OUT_objRule.Fina = false; }

        //FailRetry
        try { OUT_objRule.FailRetry = (int.Parse(aFields[4]) == 1); }
        catch { OUT_objRule.FailRetry = false; }

        //Queue
        try { OUT_objRule.Queue = aFields[5]; }
        catch { OUT_objRule.Queue = "*"; }

        //UseAsRegExpr
        try { OUT_objRule.UseAsRegExpr = (int.Parse(aFields[6]) == 1); }
        catch { OUT_objRule.UseAsRegExpr = false; }

        //Exclude
        try { OUT_objRule.Exclude = (int.Parse(aFields[7]) == 1); }
        catch { OUT_objRule.Exclude = false; }

        // Predictor Only
        try { OUT_objRule.SavePredictorOnly = (int.Parse(aFields[13]) == 1); }
        catch { OUT_objRule.SavePredictorOnly = false; }

        // Reached only when the gate passed, so every property has been assigned by now, either
        // from the row or from its fallback.
        bSuccess = true;
      }
      catch (Exception ex)
      {
        // Only exceptions outside the per-field catches reach here, such as one from reading
        // RULE_DEF_1. They are logged at fatal level and the method returns false.
        log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
      }

    exit_point:
      return (bSuccess);
    }

    /// <summary>
    /// Connector rules use a shorter layout starting at column 0: final flag, type code, connector
    /// name, regex flag and exclude flag. There is no mode or predictor check and no critical
    /// level, so any non-empty definition returns true, with defaults for absent columns.
    /// </summary>
    public static Boolean FillExchangeTransportConnectorRuleInfo(RSCache IN_RS, ref OmegaSDKRuleExchangeTransportConnectorTable OUT_objRule)
    {
      Boolean bSuccess = false;

      try
      {
        string sRuleDefinition = IN_RS.GetStringValue("RULE_DEF_1");

        if (string.IsNullOrEmpty(sRuleDefinition))
        {
          goto exit_point;
        }

        List<string> aFields = sRuleDefinition.Split(new char[] { '\t' }).ToList();

        if (aFields.Count() <= 0)
        {
          goto exit_point;
        }

        //Fina
        try { OUT_objRule.Fina = (int.Parse(aFields[0]) == 1); }
        catch { OUT_objRule.Fina = false; }

        //Type
        try { OUT_objRule.Type = int.Parse(aFields[1]); }
        catch { OUT_objRule.Type = 0; }

        //Connector
        try { OUT_objRule.Connector = aFields[2]; }
        catch { OUT_objRule.Connector = "*"; }

        //UseAsRegExpr
        try { OUT_objRule.UseAsRegExpr = (int.Parse(aFields[3]) == 1); }
        catch { OUT_objRule.UseAsRegExpr = false; }

        //Exclude
        try { OUT_objRule.Exclude = (int.Parse(aFields[4]) == 1); }
        catch { OUT_objRule.Exclude = false; }


        bSuccess = true;
      }
      catch (Exception ex)
      {
        log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
      }

    exit_point:
      return (bSuccess);
    }

    /// <summary>
    /// Mailbox database rules move the mode to column 11, the predictor flag to 15 and the critical
    /// level to 10. Columns 4 to 9 hold the storage group, database, regex and exclude flags, the
    /// Algorithm code kept as a raw integer, and the mount flag.
    /// </summary>
    public static Boolean FillExchangeInformationStorageMailboxDatabaseRuleInfo(RSCache IN_RS, ref OmegaSDKRuleInformationStorageMailboxDatabaseTable OUT_objRule)
    {
      Boolean bSuccess = false;

      try
      {
        int iRuleSynthesisMode;

        string sRuleDefinition = IN_RS.GetStringValue("RULE_DEF_1");

        if (string.IsNullOrEmpty(sRuleDefinition))
        {
          goto exit_point;
        }

        List<string> aFields = sRuleDefinition.Split(new char[] { '\t' }).ToList();

        if (aFields.Count() <= 0)
        {
          goto exit_point;
        }

        //Rule Synthesis Mode
        try { iRuleSynthesisMode = int.Parse(aFields[11]); }
        catch { iRuleSynthesisMode = 4; }

        // For example, column 11 set to "0" with column 15 set to "1" passes and sets
        // SavePredictorOnly. Column 11 set to "0" on a 12-column row is rejected.
        if ((iRuleSynthesisMode != 4) && !(int.TryParse(aFields.ElementAtOrDefault(15), out int iPredictor) && iPredictor == 1))
        {
          goto exit_point;
        }

        //critical
        try { OUT_objRule.critical = int.Parse(aFields[10]); }
        catch { OUT_objRule.critical = 0; }

        //Fina
        try { OUT_objRule.Fina = (int.Parse(aFields[3]) == 1); }
        catch { OUT_objRule.Fina = false; }

        //StorageGroup
        try { OUT_objRule.StorageGroup = aFields[4]; }
        catch { OUT_objRule.StorageGroup = "*"; }

        //Database
        try { OUT_objRule.Database = aFields[5]; }
        catch { OUT_objRule.Database = "*"; }

        //UseAsRegExpr
        try { OUT_objRule.UseAsRegExpr = (int.Parse(aFields[6]) == 1); }
        catch { OUT_objRule.UseAsRegExpr = false; }

        //Exclude
        try { OUT_objRule.Exclude = (int.Parse(aFields[7]) == 1); }
        catch { OUT_objRule.Exclude = false; }

        //Algorithm
        try { OUT_objRule.Algorithm = int.Parse(aFields[8]); }
        catch { OUT_objRule.Algorithm = 0; }

        //FailIfNotMount
        try { OUT_objRule.FailIfNotMount = (int.Parse(aFields[9]) == 1); }
        catch { OUT_objRule.FailIfNotMount = false; }

        // Predictor Only
        try { OUT_objRule.SavePredictorOnly = (int.Parse(aFields[15]) == 1); }
        catch { OUT_objRule.SavePredictorOnly = false; }

        bSuccess = true;
      }
      catch (Exception ex)
      {
        log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
      }

    exit_point:
      return (bSuccess);
    }

    /// <summary>
    /// Reads the same columns as the mailbox database filler, index for index, into the public
    /// folder table.
    /// </summary>
    public static Boolean FillExchangeInformationStoragePublicFolderDatabaseRuleInfo(RSCache IN_RS, ref OmegaSDKRuleInformationStoragePublicFolderDatabaseTable OUT_objRule)
    {
      Boolean bSuccess = false;

      try
      {
        int iRuleSynthesisMode;

        string sRuleDefinition = IN_RS.GetStringValue("RULE_DEF_1");

        if (string.IsNullOrEmpty(sRuleDefinition))
        {
          goto exit_point;
        }

        List<string> aFields = sRuleDefinition.Split(new char[] { '\t' }).ToList();

        if (aFields.Count() <= 0)
        {
          goto exit_point;
        }

        //Rule Synthesis Mode
        try { iRuleSynthesisMode = int.Parse(aFields[11]); }
        catch { iRuleSynthesisMode = 4; }

        // Applies the same gate on columns 11 and 15 as the mailbox database filler.
        if ((iRuleSynthesisMode != 4) && !(int.TryParse(aFields.ElementAtOrDefault(15), out int iPredictor) && iPredictor == 1))
        {
          goto exit_point;
        }

        //critical
        try { OUT_objRule.critical = int.Parse(aFields[10]); }
        catch { OUT_objRule.critical = 0; }

        //Fina
        try { OUT_objRule.Fina = (int.Parse(aFields[3]) == 1); }
        catch { OUT_objRule.Fina = false; }

        //StorageGroup
        try { OUT_objRule.StorageGroup = aFields[4]; }
        catch { OUT_objRule.StorageGroup = "*"; }

        //Database
        try { OUT_objRule.Database = aFields[5]; }
        catch { OUT_objRule.Database = "*"; }

        //UseAsRegExpr
        try { OUT_objRule.UseAsRegExpr = (int.Parse(aFields[6]) == 1); }
        catch { OUT_objRule.UseAsRegExpr = false; }

        //Exclude
        try { OUT_objRule.Exclude = (int.Parse(aFields[7]) == 1); }
        catch { OUT_objRule.Exclude = false; }

        //Algorithm
        try { OUT_objRule.Algorithm = int.Parse(aFields[8]); }
        catch { OUT_objRule.Algorithm = 0; }

        //FailIfNotMount
        try { OUT_objRule.FailIfNotMount = (int.Parse(aFields[9]) == 1); }
        catch { OUT_objRule.FailIfNotMount = false; }

        // Predictor Only
        try { OUT_objRule.SavePredictorOnly = (int.Parse(aFields[15]) == 1); }
        catch { OUT_objRule.SavePredictorOnly = false; }

        bSuccess = true;
      }
      catch (Exception ex)
      {
        log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
      }

    exit_point:
      return (bSuccess);
    }

    /// <summary>
    /// Size limit rules use column 10 for the mode, 14 for the predictor and 9 for the critical
    /// level. The storage group, database and mailbox names are in columns 4 to 6, and the regex
    /// and exclude flags in 7 and 8.
    /// </summary>
    public static Boolean FillExchangeMailboxSizeLimitRuleInfo(RSCache IN_RS, ref OmegaSDKRuleMailboxSizeLimitTable OUT_objRule)
    {
      Boolean bSuccess = false;

      try
      {
        int iRuleSynthesisMode;

        string sRuleDefinition = IN_RS.GetStringValue("RULE_DEF_1");

        if (string.IsNullOrEmpty(sRuleDefinition))
        {
          goto exit_point;
        }

        // IgnoreDisabledMB is read from column 15, one past the predictor column, so a row of
        // exactly 15 columns gets false for it.
        List<string> aFields = sRuleDefinition.Split(new char[] { '\t' }).ToList();

        if (aFields.Count() <= 0)
        {
          goto exit_point;
        }

        //Rule Synthesis Mode
        try { iRuleSynthesisMode = int.Parse(aFields[10]); }
        catch { iRuleSynthesisMode = 4; }

        // An unparsable or absent column 10 counts as 4. Otherwise column 14 must be "1", or the
        // row is rejected with nothing written.
        if ((iRuleSynthesisMode != 4) && !(int.TryParse(aFields.ElementAtOrDefault(14), out int iPredictor) && iPredictor == 1))
        {
          goto exit_point;
        }

        //critical
        try { OUT_objRule.critical = int.Parse(aFields[9]); }
        catch { OUT_objRule.critical = 0; }

        //Fina
        try { OUT_objRule.Fina = (int.Parse(aFields[3]) == 1); }
        catch { OUT_objRule.Fina = false; }

        //StorageGroup
        try { OUT_objRule.StorageGroup = aFields[4]; }
        catch { OUT_objRule.StorageGroup = "*"; }

        //Database
        try { OUT_objRule.Database = aFields[5]; }
        catch { OUT_objRule.Database = "*"; }

        //Mailbox
        try { OUT_objRule.Mailbox = aFields[6]; }
        catch { OUT_objRule.Mailbox = "*"; }

        //UseAsRegExpr
        try { OUT_objRule.UseAsRegExpr = (int.Parse(aFields[7]) == 1); }
        catch { OUT_objRule.UseAsRegExpr = false; }

        //Exclude
        try { OUT_objRule.Exclude = (int.Parse(aFields[8]) == 1); }
        catch { OUT_objRule.Exclude = false; }

        //IgnoreDisabledMB
        try { OUT_objRule.IgnoreDisabledMB = (int.Parse(aFields[15]) == 1); }
        catch { OUT_objRule.IgnoreDisabledMB = false; }

        // Predictor Only
        try { OUT_objRule.SavePredictorOnly = (int.Parse(aFields[14]) == 1); }
        catch { OUT_objRule.SavePredictorOnly = false; }

        bSuccess = true;
      }
      catch (Exception ex)
      {
        log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
      }

    exit_point:
      return (bSuccess);
    }

    public static Boolean FillExchangeInformationStorageMailboxDatabaseStatusRuleInfo(RSCache IN_RS, ref OmegaSDKRuleInformationStorageMailboxDatabaseStatusTable OUT_objRule)
    {
      Boolean bSuccess = false;
      try
      {
        bSuccess = true;
      }
      catch (Exception ex)
      {
        log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
      }
      return (bSuccess);
    }

    /// <summary>
    /// Uses the same column layout as the mailbox size limit filler, including IgnoreDisabledMB in
    /// column 15.
    /// </summary>
    public static Boolean FillExchangeMailboxMessageCountRuleInfo(RSCache IN_RS, ref OmegaSDKRuleMailboxMessageCountTable OUT_objRule)
    {
      Boolean bSuccess = false;

      try
      {
        int iRuleSynthesisMode;
        string sRuleDefinition = IN_RS.GetStringValue("RULE_DEF_1");

        if (string.IsNullOrEmpty(sRuleDefinition))
        {
          goto exit_point;
        }

        List<string> aFields = sRuleDefinition.Split(new char[] { '\t' }).ToList();

        if (aFields.Count() <= 0)
        {
          goto exit_point;
        }

        //Rule Synthesis Mode
        try { iRuleSynthesisMode = int.Parse(aFields[10]); }
        catch { iRuleSynthesisMode = 4; }

        // Applies the same gate as the size limit filler, on columns 10 and 14.
        if ((iRuleSynthesisMode != 4) && !(int.TryParse(aFields.ElementAtOrDefault(14), out int iPredictor) && iPredictor == 1))
        {
          goto exit_point;
        }

        //critical
        try { OUT_objRule.critical = int.Parse(aFields[9]); }
        catch { OUT_objRule.critical = 0; }

        //Fina
        try { OUT_objRule.Fina = (int.Parse(aFields[3]) == 1); }
        catch { OUT_objRule.Fina = false; }

        //StorageGroup
        try { OUT_objRule.StorageGroup = aFields[4]; }
        catch { OUT_objRule.StorageGroup = "*"; }

        //Database
        try { OUT_objRule.Database = aFields[5]; }
        catch { OUT_objRule.Database = "*"; }

        //Mailbox
        try { OUT_objRule.Mailbox = aFields[6]; }
        catch { OUT_objRule.Mailbox = "*"; }

        //UseAsRegExpr
        try { OUT_objRule.UseAsRegExpr = (int.Parse(aFields[7]) == 1); }
        catch { OUT_objRule.UseAsRegExpr = false; }

        //Exclude
        try { OUT_objRule.Exclude = (int.Parse(aFields[8]) == 1); }
        catch { OUT_objRule.Exclude = false; }

        //IgnoreDisabledMB
        try { OUT_objRule.IgnoreDisabledMB = (int.Parse(aFields[15]) == 1); }
        catch { OUT_objRule.IgnoreDisabledMB = false; }

        // Predictor Only
        try { OUT_objRule.SavePredictorOnly = (int.Parse(aFields[14]) == 1); }
        catch { OUT_objRule.SavePredictorOnly = false; }

        bSuccess = true;
      }
      catch (Exception ex)
      {
        log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
      }

    exit_point:
      return (bSuccess);
    }
    /// <summary>
    /// Uses the same column layout as the size limit filler, written into the inactive mailbox
    /// table.
    /// </summary>
    public static Boolean FillExchangeInactiveMailboxRuleInfo(RSCache IN_RS, ref OmegaSDKRuleMailboxInactiveMailboxTable OUT_objRule)

    {

      Boolean bSuccess = false;

      try
      {
        int iRuleSynthesisMode;

        string sRuleDefinition = IN_RS.GetStringValue("RULE_DEF_1");

        if (string.IsNullOrEmpty(sRuleDefinition))
        {
          goto exit_point;
        }

        List<string> aFields = sRuleDefinition.Split(new char[] { '\t' }).ToList();

        if (aFields.Count() <= 0)
        {
          goto exit_point;
        }

        //Rule Synthesis Mode
        try { iRuleSynthesisMode = int.Parse(aFields[10]); }
        catch { iRuleSynthesisMode = 4; }

        // Applies the same gate on columns 10 and 14.
        if ((iRuleSynthesisMode != 4) && !(int.TryParse(aFields.ElementAtOrDefault(14), out int iPredictor) && iPredictor == 1))
        {
          goto exit_point;
        }

        //critical
        try { OUT_objRule.critical = int.Parse(aFields[9]); }
        catch { OUT_objRule.critical = 0; }

        //Fina
        try { OUT_objRule.Fina = (int.Parse(aFields[3]) == 1); }
        catch { OUT_objRule.Fina = false; }

        //StorageGroup
        try { OUT_objRule.StorageGroup = aFields[4]; }
        catch { OUT_objRule.StorageGroup = "*"; }

        //Database
        try { OUT_objRule.Database = aFields[5]; }
        catch { OUT_objRule.Database = "*"; }

        //Mailbox
        try { OUT_objRule.Mailbox = aFields[6]; }
        catch { OUT_objRule.Mailbox = "*"; }

        //UseAsRegExpr
        try { OUT_objRule.UseAsRegExpr = (int.Parse(aFields[7]) == 1); }
        catch { OUT_objRule.UseAsRegExpr = false; }

        //Exclude
        try { OUT_objRule.Exclude = (int.Parse(aFields[8]) == 1); }
        catch { OUT_objRule.Exclude = false; }

        //IgnoreDisabledMB
        try { OUT_objRule.IgnoreDisabledMB = (int.Parse(aFields[15]) == 1); }
        catch { OUT_objRule.IgnoreDisabledMB = false; }

        // Predictor Only
        try { OUT_objRule.SavePredictorOnly = (int.Parse(aFields[14]) == 1); }
        catch { OUT_objRule.SavePredictorOnly = false; }

        bSuccess = true;

      }

      catch (Exception ex)

      {

        log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());

        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);

      }

    exit_point:

      return (bSuccess);

    }



    /// <summary>
    /// Uses the same column layout again, written into the inactive mailbox user table.
    /// </summary>
    public static Boolean FillExchangeInactiveMailboxUserRuleInfo(RSCache IN_RS, ref OmegaSDKRuleMailboxInactiveMailboxUserTable OUT_objRule)

    {

      Boolean bSuccess = false;

      try
      {

        int iRuleSynthesisMode;

        string sRuleDefinition = IN_RS.GetStringValue("RULE_DEF_1");

        if (string.IsNullOrEmpty(sRuleDefinition))
        {
          goto exit_point;
        }

        List<string> aFields = sRuleDefinition.Split(new char[] { '\t' }).ToList();

        if (aFields.Count() <= 0)
        {
          goto exit_point;
        }

        //Rule Synthesis Mode
        try { iRuleSynthesisMode = int.Parse(aFields[10]); }
        catch { iRuleSynthesisMode = 4; }

        // Applies the same gate on columns 10 and 14.
        if ((iRuleSynthesisMode != 4) && !(int.TryParse(aFields.ElementAtOrDefault(14), out int iPredictor) && iPredictor == 1))
        {
          goto exit_point;
        }

        //critical
        try { OUT_objRule.critical = int.Parse(aFields[9]); }
        catch { OUT_objRule.critical = 0; }

        //Fina
        try { OUT_objRule.Fina = (int.Parse(aFields[3]) == 1); }
        catch { OUT_objRule.Fina = false; }

        //StorageGroup
        try { OUT_objRule.StorageGroup = aFields[4]; }
        catch { OUT_objRule.StorageGroup = "*"; }

        //Database
        try { OUT_objRule.Database = aFields[5]; }
        catch { OUT_objRule.Database = "*"; }

        //Mailbox
        try { OUT_objRule.Mailbox = aFields[6]; }
        catch { OUT_objRule.Mailbox = "*"; }

        //UseAsRegExpr
        try { OUT_objRule.UseAsRegExpr = (int.Parse(aFields[7]) == 1); }
        catch { OUT_objRule.UseAsRegExpr = false; }

        //Exclude
        try { OUT_objRule.Exclude = (int.Parse(aFields[8]) == 1); }
        catch { OUT_objRule.Exclude = false; }

        //IgnoreDisabledMB
        try { OUT_objRule.IgnoreDisabledMB = (int.Parse(aFields[15]) == 1); }
        catch { OUT_objRule.IgnoreDisabledMB = false; }

        // Predictor Only
        try { OUT_objRule.SavePredictorOnly = (int.Parse(aFields[14]) == 1); }
        catch { OUT_objRule.SavePredictorOnly = false; }

        bSuccess = true;

      }

      catch (Exception ex)

      {

        log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());

        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);

      }

    exit_point:

      return (bSuccess);

    }

    /// <summary>
    /// Quota rules move the mode to column 13, the predictor flag to 17 and the critical level to
    /// 12. These come after the three quota flags in columns 9, 10 and 11.
    /// </summary>
    public static Boolean FillExchangeMailboxQuotaRuleInfo(RSCache IN_RS, ref OmegaSDKRuleMailboxQuotaTable OUT_objRule)
    {
      Boolean bSuccess = false;

      try
      {
        int iRuleSynthesisMode;
        string sRuleDefinition = IN_RS.GetStringValue("RULE_DEF_1");

        if (string.IsNullOrEmpty(sRuleDefinition))
        {
          goto exit_point;
        }

        List<string> aFields = sRuleDefinition.Split(new char[] { '\t' }).ToList();

        if (aFields.Count() <= 0)
        {
          goto exit_point;
        }

        //Rule Synthesis Mode
        try { iRuleSynthesisMode = int.Parse(aFields[13]); }
        catch { iRuleSynthesisMode = 4; }

        // For example, column 13 set to "2" needs column 17 to be "1", so a row shorter than 18
        // columns is then rejected.
        if ((iRuleSynthesisMode != 4) && !(int.TryParse(aFields.ElementAtOrDefault(17), out int iPredictor) && iPredictor == 1))
        {
          goto exit_point;
        }

        //critical
        try { OUT_objRule.critical = int.Parse(aFields[12]); }
        catch { OUT_objRule.critical = 0; }

        //Fina
        try { OUT_objRule.Fina = (int.Parse(aFields[3]) == 1); }
        catch { OUT_objRule.Fina = false; }

        //StorageGroup
        try { OUT_objRule.StorageGroup = aFields[4]; }
        catch { OUT_objRule.StorageGroup = "*"; }

        //Database
        try { OUT_objRule.Database = aFields[5]; }
        catch { OUT_objRule.Database = "*"; }

        //Mailbox
        try { OUT_objRule.Mailbox = aFields[6]; }
        catch { OUT_objRule.Mailbox = "*"; }

        //UseAsRegExpr
        try { OUT_objRule.UseAsRegExpr = (int.Parse(aFields[7]) == 1); }
        catch { OUT_objRule.UseAsRegExpr = false; }

        //Exclude
        try { OUT_objRule.Exclude = (int.Parse(aFields[8]) == 1); }
        catch { OUT_objRule.Exclude = false; }

        //IssueWarningQuota
        try { OUT_objRule.IssueWarningQuota = (int.Parse(aFields[9]) == 1); }
        catch { OUT_objRule.IssueWarningQuota = false; }

        //IssueWarningQuota
        try { OUT_objRule.IssueWarningQuota = (int.Parse(aFields[9]) == 1); }
        catch { OUT_objRule.IssueWarningQuota = false; }

        //ProhibitSendQuota
        try { OUT_objRule.ProhibitSendQuota = (int.Parse(aFields[10]) == 1); }
        catch { OUT_objRule.ProhibitSendQuota = false; }

        //ProhibitSendRecvQuota
        try { OUT_objRule.ProhibitSendRecvQuota = (int.Parse(aFields[11]) == 1); }
        catch { OUT_objRule.ProhibitSendRecvQuota = false; }

        // Predictor Only
        try { OUT_objRule.SavePredictorOnly = (int.Parse(aFields[17]) == 1); }
        catch { OUT_objRule.SavePredictorOnly = false; }

        // Each quota flag reads as true only for the value 1, so "2" in column 9 gives false.
        bSuccess = true;
      }
      catch (Exception ex)
      {
        log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
      }

    exit_point:
      return (bSuccess);
    }

    /// <summary>
    /// Turns a brace-wrapped stored password into plain text. The braces are removed and \ddd
    /// three-digit decimal escapes become single characters. The first resulting character XORed
    /// with 'z' gives a mask, and each later character is XORed with that mask. Returns false,
    /// leaving OUT_sDecPassword untouched, on a malformed escape.
    /// </summary>
    public static Boolean DecodeATPassword(string IN_sEncPassword, ref string OUT_sDecPassword, Boolean bForced = false)
    {
      Boolean bSucces = false;
      char[] oFinalChar = new char[3];
      char[] aEncStringChar = new char[1024];
      char[] aDecStringChar = new char[1024];

      int iChar = 0;
      int iEncLen;
      int i, j;
      string sEncPassword;

      iEncLen = IN_sEncPassword.Length;

      // Needs at least two characters so that "{}" is recognised; "{}" decodes to an empty string.
      if ((iEncLen >= 2) && (IN_sEncPassword[0] == '{') && (IN_sEncPassword[iEncLen - 1] == '}'))
      {
        sEncPassword = IN_sEncPassword.Substring(1, iEncLen - 2);
      }
      else if (bForced)
      {
        // bForced treats an unwrapped string as already stripped and decodes it anyway.
        sEncPassword = IN_sEncPassword;
      }
      else
      {
        // An unwrapped password counts as plain text, so it is copied out as is and true is
        // returned.
        OUT_sDecPassword = IN_sEncPassword;
        bSucces = true;
        goto exit_point;
      }

      iEncLen = sEncPassword.Length;

      j = 0;
      for (i = 0; i < iEncLen; i++)
      {
        if (sEncPassword[i] == '\\')
        {
          // An escape needs three digits after the backslash, so a trailing "\" or "\9x" aborts.
          if (((i + 3) >= iEncLen) || // I'm not enough to read all the characters
               !Char.IsDigit(sEncPassword[i + 1]) || // Uuupss..., the character isn't a number
               !Char.IsDigit(sEncPassword[i + 2]) ||
               !Char.IsDigit(sEncPassword[i + 3])
             )
          {
            // Leaves OUT_sDecPassword as the caller passed it and returns false.
            goto exit_point;
          }

          oFinalChar[0] = sEncPassword[i + 1];
          oFinalChar[1] = sEncPassword[i + 2];
          oFinalChar[2] = sEncPassword[i + 3];

          // The digits are read as decimal, so "\065" gives 65. A value from 256 to 999, such as
          // "\300", aborts.
          UInt32 oChar = (UInt32)System.Convert.ToInt32(new string(oFinalChar));

          // Is the character a valida character?

          if (oChar >= 256)
          {
            // NO, So abort decoding
            goto exit_point;
          }

          aEncStringChar[j++] = (char)oChar;
          // Skips the three digits; the loop's own increment then moves past the last one.
          i += 3;
        }
        else
        {
          aEncStringChar[j++] = sEncPassword[i];
        }
      }

      // iEncLen counts source characters, not decoded ones, so this skips only inputs of zero or
      // one source character.
      if (iEncLen > 1)
      {
        // Worked example: inner text "A\066" gives 'A','B'. The mask is 'A' ^ 'z' = 65 ^ 122 = 59,
        // and 'B' ^ 59 = 66 ^ 59 = 121, so the result is "y".
        UInt16 iXorMask = (UInt16)(aEncStringChar[0] ^ 'z');

        // Stops at the first zero character after the mask character. The buffer starts zeroed, so
        // this is normally just past the last decoded character, but a "\000" escape ends the
        // password there.
        for (i = 0; aEncStringChar[i + 1] != 0; i++)
        {
          aDecStringChar[i] = (char)(aEncStringChar[i + 1] ^ iXorMask);
          iChar++;
        }
      }

      // Only the iChar decoded characters are copied out; the mask character is never part of the
      // result.
      OUT_sDecPassword = new string(aDecStringChar, 0, iChar);
      bSucces = true;

    exit_point:

      return (bSucces);
    }

    /// <summary>
    /// SMTP rules keep the mode in column 11, the predictor in 15 and the critical level in 10.
    /// Columns 4 to 9 hold the auth code, logon, password, HELO name, port and extension flag.
    /// </summary>
    public static Boolean FillSMTPProtocolRuleInfo(RSCache IN_RS, ref OmegaSDKRuleSMTPProtocolTable OUT_objRule)
    {
      Boolean bSuccess = false;

      try
      {
        int iRuleSynthesisMode;
        int iAuthMode;
        string sRuleDefinition = IN_RS.GetStringValue("RULE_DEF_1");

        if (string.IsNullOrEmpty(sRuleDefinition))
        {
          goto exit_point;
        }

        List<string> aFields = sRuleDefinition.Split(new char[] { '\t' }).ToList();

        if (aFields.Count() <= 0)
        {
          goto exit_point;
        }

        //Rule Synthesis Mode
        try { iRuleSynthesisMode = int.Parse(aFields[11]); }
        catch { iRuleSynthesisMode = 4; }

        // Column 11 is the mode here; for example, mode "1" passes only if column 15 parses to 1.
        if ((iRuleSynthesisMode != 4) && !(int.TryParse(aFields.ElementAtOrDefault(15), out int iPredictor) && iPredictor == 1))
        {
          goto exit_point;
        }

        //critical
        try { OUT_objRule.critical = int.Parse(aFields[10]); }
        catch { OUT_objRule.critical = 0; }

        //Fina
        try { OUT_objRule.Fina = (int.Parse(aFields[3]) == 1); }
        catch { OUT_objRule.Fina = false; }

        // A missing or non-numeric auth column is treated as code 0.
        try { iAuthMode = int.Parse(aFields[4]); }
        catch { iAuthMode = 0; }

        // SMTP numbers its auth codes differently from IMAP and POP: 0 gives "None", 1 gives
        // "User/Password" and 2 gives "CRAMMD5". Any other code leaves AuthMode unchanged.
        switch (iAuthMode)
        {
          case 0:
            OUT_objRule.AuthMode = "None";
            break;

          case 1:
            OUT_objRule.AuthMode = "User/Password";
            break;

          case 2:
            OUT_objRule.AuthMode = "CRAMMD5";
            break;
        }

        //Logon
        try { OUT_objRule.Logon = aFields[5]; }
        catch { OUT_objRule.Logon = string.Empty; }

        //Password
        try
        {
          string sDecPassword = String.Empty;
          // Logon has been set just above and is passed on. A failed decode leaves sDecPassword
          // empty, and that empty value is what gets passed.
          DecodeATPassword(aFields[6], ref sDecPassword);
          OUT_objRule.Password = DrareVel.Utilities.EncryptOrDecryptPassword(OUT_objRule.Logon, sDecPassword, true);
        }
        catch { OUT_objRule.Password = string.Empty; }

        //Helo
        try { OUT_objRule.Helo = aFields[7]; }
        catch { OUT_objRule.Helo = string.Empty; }

        //Port
        try { OUT_objRule.Port = int.Parse(aFields[8]); }
        catch { OUT_objRule.Port = 25; }

        //AllowUseExtension
        try { OUT_objRule.AllowUseExtension = (int.Parse(aFields[9]) == 1); }
        catch { OUT_objRule.AllowUseExtension = false; }

        // Predictor Only
        try { OUT_objRule.SavePredictorOnly = (int.Parse(aFields[15]) == 1); }
        catch { OUT_objRule.SavePredictorOnly = false; }

        // Port has already fallen back to 25, the standard SMTP port, if its column was missing or
        // not numeric. SSLMode is set to "None" whatever the row holds.
        OUT_objRule.SSLMode = "None";

        bSuccess = true;
      }
      catch (Exception ex)
      {
        log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
      }

    exit_point:
      return (bSuccess);
    }

    /// <summary>
    /// POP rules use column 9 for the mode, 13 for the predictor and 8 for the critical level. The
    /// auth code, logon, password and port are in columns 4 to 7.
    /// </summary>
    public static Boolean FillPOPProtocolRuleInfo(RSCache IN_RS, ref OmegaSDKRulePOPProtocolTable OUT_objRule)
    {
      Boolean bSuccess = false;

      try
      {
        int iRuleSynthesisMode;
        int iAuthMode;
        string sRuleDefinition = IN_RS.GetStringValue("RULE_DEF_1");

        if (string.IsNullOrEmpty(sRuleDefinition))
        {
          goto exit_point;
        }

        List<string> aFields = sRuleDefinition.Split(new char[] { '\t' }).ToList();

        if (aFields.Count() <= 0)
        {
          goto exit_point;
        }

        //Rule Synthesis Mode
        try { iRuleSynthesisMode = int.Parse(aFields[9]); }
        catch { iRuleSynthesisMode = 4; }

        // Applies the same gate on columns 9 and 13: mode "4" or a missing mode passes whatever
        // column 13 holds.
        if ((iRuleSynthesisMode != 4) && !(int.TryParse(aFields.ElementAtOrDefault(13), out int iPredictor) && iPredictor == 1))
        {
          goto exit_point;
        }

        //critical
        try { OUT_objRule.critical = int.Parse(aFields[8]); }
        catch { OUT_objRule.critical = 0; }

        //Fina
        try { OUT_objRule.Fina = (int.Parse(aFields[3]) == 1); }
        catch { OUT_objRule.Fina = false; }

        try { iAuthMode = int.Parse(aFields[4]); }
        catch { iAuthMode = 0; }

        // POP codes are 0 for "User/Password", 1 for "CRAMMD5" and 2 for "APOP". Other codes leave
        // AuthMode unchanged, and a missing or bad column counts as 0.
        switch (iAuthMode)
        {
          case 0:
            OUT_objRule.AuthMode = "User/Password";
            break;

          case 1:
            OUT_objRule.AuthMode = "CRAMMD5";
            break;

          case 2:
            OUT_objRule.AuthMode = "APOP";
            break;
        }

        //Logon
        try { OUT_objRule.Logon = aFields[5]; }
        catch { OUT_objRule.Logon = string.Empty; }

        //Password
        try
        {
          string sDecPassword = String.Empty;
          // Decoded before EncryptOrDecryptPassword, which also takes the Logon set just above.
          DecodeATPassword(aFields[6], ref sDecPassword);
          OUT_objRule.Password = DrareVel.Utilities.EncryptOrDecryptPassword(OUT_objRule.Logon, sDecPassword, true);
        }
        catch { OUT_objRule.Password = string.Empty; }

        //Port
        try { OUT_objRule.Port = int.Parse(aFields[7]); }
        catch { OUT_objRule.Port = 110; }

        // Predictor Only
        try { OUT_objRule.SavePredictorOnly = (int.Parse(aFields[13]) == 1); }
        catch { OUT_objRule.SavePredictorOnly = false; }

        // Port has already fallen back to 110, the standard POP3 port, if its column was missing
        // or not numeric.
        OUT_objRule.SSLMode = "None";

        bSuccess = true;
      }
      catch (Exception ex)
      {
        log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());
        log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
      }

    exit_point:
      return (bSuccess);
    }
  }
}
