/*
 * Reads the tab-separated rule definition in the RULE_DEF_1 column of an RSCache row and copies
 * its IMAP settings into an OmegaSDKRuleIMAPProtocolTable. It also finds a rule's display path by
 * GUID in an XML product description embedded in the assembly. The IMAP filler rejects a row
 * before writing anything unless its mode column is 4 or its predictor flag is 1. It then fills
 * each property from a fixed column, each with its own fallback. The password column passes
 * through DecodeATPassword and then Utilities.EncryptOrDecryptPassword together with the logon.
 */
using DrareVel;
using TellaVo;
using WeltaRo.Models;
using SolteRen;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace SyroRix
{
    public partial class OmegaWebApi : MyMarshalByRefObject, OmegaWebApiInterface
    {
        /// <summary>
        /// Returns true only after every property below has been assigned. It returns false for an
        /// empty definition, for a row rejected by the mode check, or for an exception that escapes
        /// the per-field guards, which is logged at fatal level.
        /// </summary>
        public static bool FillIMAPProtocolRuleInfo(RSCache IN_RS, ref OmegaSDKRuleIMAPProtocolTable OUT_objRule)
        {
            bool bRes = false;
            try
            {
                string strValues = IN_RS.GetStringValue("RULE_DEF_1");

                if (!string.IsNullOrEmpty(strValues))
                {
                    // Columns are positional: 3 holds the final flag, 4 the auth code, 5 the
                    // logon, 6 the password, 7 the port, 8 the mailbox, 9 the critical level, 10
                    // the mode and 14 the predictor flag.
                    List<string> lstRuleRowItems = strValues.Split('\t').ToList<string>();

                    if (lstRuleRowItems.Count > 0)
                    {
                        int iExchangeAccess;
                        // ExchangeAccess
                        try
                        { iExchangeAccess = int.Parse(lstRuleRowItems[10]); }
                        catch { iExchangeAccess = 4; }

                        // A missing or non-numeric mode counts as 4 and passes. For example, mode
                        // "2" with column 14 set to "1" passes. Mode "2" on an 11-column row gets
                        // null from ElementAtOrDefault, fails TryParse and is rejected.
                        if (iExchangeAccess != 4 && !(int.TryParse(lstRuleRowItems.ElementAtOrDefault(14), out int iPredictor) && iPredictor == 1))
                        {
                            // Nothing has been written yet, so a rejected row leaves OUT_objRule
                            // as the caller passed it.
                            return false;
                        }

                        // Potenzial
                        try
                        { OUT_objRule.critical = int.Parse(lstRuleRowItems[9]); }
                        catch { OUT_objRule.critical = 0; }

                        //Finale Regel
                        try
                        { OUT_objRule.Fina = int.Parse(lstRuleRowItems[3]) == 1; }
                        catch { OUT_objRule.Fina = false; }

                        // AuthMode
                        int iAuthMode;
                        try
                        { iAuthMode = int.Parse(lstRuleRowItems[4]); }
                        catch { iAuthMode = 0; }

                        // A missing or non-numeric auth column becomes 0. Codes other than 0 and 1
                        // leave AuthMode unchanged.
                        switch (iAuthMode)
                        {
                            case 0:
                                OUT_objRule.AuthMode = "User/Password";
                                break;
                            case 1:
                                OUT_objRule.AuthMode = "CRAMMD5";
                                break;
                            default:
                                break;
                        }

                        //Logon
                        try
                        { OUT_objRule.Logon = lstRuleRowItems[5]; }
                        catch { OUT_objRule.Logon = string.Empty; }

                        //Password
                        try
                        {
                            string strDecodedPwd = string.Empty;
                            // The return value is not checked. If decoding stops early,
                            // strDecodedPwd stays empty and that empty string is passed on.
                            OmegaWebApi.DecodeATPassword(lstRuleRowItems[6], ref strDecodedPwd, false);
                            // Logon must already be set above, because its value is passed as the
                            // first argument here.
                            OUT_objRule.Password = Utilities.EncryptOrDecryptPassword(OUT_objRule.Logon, strDecodedPwd, true);
                        }
                        catch
                        { OUT_objRule.Password = string.Empty; }

                        //Port
                        try
                        {
                            // The fallback, 143, is the standard IMAP port.
                            OUT_objRule.Port = int.Parse(lstRuleRowItems[7]);
                        }
                        catch { OUT_objRule.Port = 143; }

                        //Mailbox
                        try
                        { OUT_objRule.Mailbox = lstRuleRowItems[8]; }
                        catch { OUT_objRule.Mailbox = string.Empty; }

                        //Predictor
                        try
                        { OUT_objRule.SavePredictorOnly = int.Parse(lstRuleRowItems[14]) == 1; }
                        catch { OUT_objRule.SavePredictorOnly = false; }

                        // SSLMode
                        OUT_objRule.SSLMode = "None";

                        bRes = true;
                    }
                }
            }
            catch (Exception exc)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", MethodBase.GetCurrentMethod().Name, exc.ExceptionToString());
                log.FatalFormat("Exception Trace: {0}", exc.StackTrace);
            }

            return bRes;
        }

        public bool ImportWindowsEventRules(string xmlPath, bool bOverwrite, bool bSimulate, List<string> names)
        {
            return true;
        }

        static public string GetATFolderName(Guid uuid_AT, ref Dictionary<Guid, string> dictCache)
        {
            if (dictCache.ContainsKey(uuid_AT))
            {
                return dictCache[uuid_AT];
            }
            // A cached entry returns at once. On a miss, the embedded XML is opened and scanned on
            // each call.
            using (StreamReader srRes = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("SyroRix.JSON.PRODUCT.PELVATRA_FOR_EXCHANGE.XML")))
            {
                XmlDocument xdProduct = new XmlDocument();
                xdProduct.Load(srRes);
                XmlNodeList xnReflectionItems = xdProduct.DocumentElement.SelectNodes("/PRODUCT/RULES/RULE");

                foreach (XmlNode xnReflex in xnReflectionItems)
                {
                    Guid uuid;
                    // A RULE node without a uuid attribute makes the Value read throw out of this
                    // method. A uuid that does not parse is skipped.
                    if (Guid.TryParse(xnReflex.Attributes["uuid"].Value, out uuid))
                    {
                        if (uuid == uuid_AT)
                        {
                            string strRelativePath = xnReflex.Attributes["path"]?.Value;
                            string strRuleName = xnReflex.Attributes["name"].Value;

                            if (string.IsNullOrEmpty(strRelativePath))
                            {
                                return strRuleName;
                            }
                            else
                            {
                                // The name attribute is required but path is optional. Path "A\B"
                                // with name "C" yields "A\B\C", and an absent or empty path yields
                                // just "C".
                                return strRelativePath + "\\" + strRuleName;
                            }
                        }
                    }
                }
            }
            return null;
        }
    }
}
