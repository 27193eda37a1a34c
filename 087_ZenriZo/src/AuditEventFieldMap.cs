/*
 * Resolves one database column value from a raw Windows event, using a table that maps column
 * names to event map strings. It first finds the mapping entry for the requested column, trying
 * the hint index and then a case-insensitive scan. It then branches on the entry's map string:
 * "@@" and "@+" give constant text, plain markers copy event header properties, and user-data
 * entries read a 1-based UserData column and may pass it through a named transform. Values for
 * columns ending in _VC256 or _VC1024 are cut to that length when a table suffix is given. Empty
 * results reach the caller as null, and the boolean tells whether a value was produced.
 */
using System;
using System.Linq;
using log4net;
using ObleDor;

namespace ZenriZo
{
    public partial class AuditEventFieldMap
    {
        /// <summary>
        /// This function must parse the various audited event types and specify the raw data in the event
        /// by field name and value
        /// </summary>
        /// <param name="AuditFieldMaps">The audited event field to specific field map. This suggests how to translate event fields to raw event fields from the specific WinEvent</param>
        /// <param name="SQLTableSufix">The SQL Table suffix for the particular type of WinEvent</param>
        /// <param name="szFieldName">The raw event field name (NOT the Event field mapping name)</param>
        /// <param name="p">The WinEvent itself</param>
        /// <param name="iHint">This is the index location for the szFieldName in AuditFieldMaps</param>
        /// <param name="csFieldValue">The value of the raw field</param>
        /// <returns>true if a suitable value is generated else false</returns>
        public static bool GetEventFieldValue(AuditEventFieldMap[] AuditFieldMaps, string SQLTableSufix, string szFieldName, RawWinEvent p, int iHint, out string csFieldValue)
        {
            // Stays false unless a branch below marks the value as produced; the skipped header
            // markers, unknown mappings and several transforms that find nothing leave it false.
            bool bRes = false;
            // Set before the try so the out parameter is assigned on every path, including the
            // early return and a thrown exception; the finally block later turns this empty string
            // into null.
            csFieldValue = string.Empty;
            // There is no catch at this level, so exceptions from the lookups or transforms reach
            // the caller; only the finally runs, normalising the out value.
            try
            {

                // Receives the entry whose szDBColumnName matches szFieldName; it stays null if
                // neither the hint nor the scan finds one.
                AuditEventFieldMap naFieldMap = null;


                {
                    // Fast path: the caller can pass the index where it expects the column, and a
                    // negative or too-large hint simply skips this check. Example: iHint 3 with
                    // AuditFieldMaps[3].szDBColumnName equal to szFieldName ignoring case uses
                    // entry 3 without scanning.
                    if (iHint >= 0 && iHint < AuditFieldMaps.Length )
                    {
                        // The hint is used only after the name comparison, so a stale index falls
                        // through to the full scan instead of selecting the wrong entry.
                        if(string.Compare( szFieldName , AuditFieldMaps[iHint].szDBColumnName , true ) == 0)
                        {
                            naFieldMap = AuditFieldMaps[iHint];
                        }
                    }
                    // Reached both when the hint was out of range and when the hinted entry held a
                    // different column name.
                    if (naFieldMap == null)
                    {
                        // Linear scan, also case-insensitive; the break means the first matching
                        // entry wins if column names repeat.
                        for (int i = 0; i < AuditFieldMaps.Length; ++i)
                        {
                            if (string.Compare(szFieldName, AuditFieldMaps[i].szDBColumnName, true) == 0)
                            {
                                naFieldMap = AuditFieldMaps[i];
                                break;
                            }
                        }
                    }
                    // An unknown column yields false, and the finally turns the out value into
                    // null; no truncation runs on this path.
                    if (naFieldMap == null)
                    {
                        return false;
                    }
                }

                // The map string selects the branch below: "@@" constant, "@+" constant plus user
                // data, otherwise header markers for entries not flagged bUserData and transforms
                // for user-data entries. StartsWith is called on it without a null check, so a
                // null map string throws.
                string szEvtMap = naFieldMap.szEventMapName;

                // Tested before bUserData, so "@@" entries are constants whatever their flag: the
                // two prefix characters are dropped and the rest is the value, e.g. "@@Logon"
                // gives "Logon".
                if (szEvtMap.StartsWith("@@"))
                {
                    // Constant Evaluation
                    csFieldValue = szEvtMap.Substring(2);
                    // The literal text "null" after the prefix means an empty value, so "@@null"
                    // returns true while the out value becomes null in the finally.
                    if (csFieldValue == "null")
                    {
                        csFieldValue = string.Empty;
                    }
                    // Only the REMARKS_TX1024 column, compared ignoring case, gets the event's
                    // extra text from GetEventExtraText appended to the constant.
                    if (string.Compare(naFieldMap.szDBColumnName, "REMARKS_TX1024", true) == 0)
                    {
                        String s = GetEventExtraText(p);
                        // Nothing is appended when the extra text is null or empty, leaving the
                        // constant unchanged.
                        if (!string.IsNullOrEmpty(s))
                        {
                            csFieldValue += s;
                        }
                    }


                    // Constant entries count as produced even when the value ends up empty.
                    bRes = true;
                }
                else if (szEvtMap.StartsWith("@+"))
                {
                    // Constant String then string value at index
                    csFieldValue = szEvtMap.Substring(2);

                    // The user-data part is added only for entries flagged bUserData; otherwise
                    // "@+" gives just the constant, without the "null" and remarks handling of
                    // "@@". Columns are 1-based: with UserData {"a","b"}, "@+Pfx" and column 2
                    // give "Pfxb".
                    if (naFieldMap.bUserData)
                    {
                        // A missing UserData array or a column outside 1..Length is logged at
                        // debug level and the bare constant is kept; the result is still true.
                        if (p.UserData == null || naFieldMap.iUserDataColumn <= 0 || naFieldMap.iUserDataColumn > p.UserData.Length)
                        {
                            // The null-conditional keeps this log call from throwing when UserData
                            // itself is missing; the upper bound then prints as empty text.
                            log.DebugFormat("User data index '{0}' out of range (1..{1}) (Event Id: {2})", naFieldMap.iUserDataColumn, p.UserData?.Length, p.EventId);
                        }
                        else
                        {
                            csFieldValue += p.UserData[naFieldMap.iUserDataColumn - 1];
                        }
                    }
                    bRes = true;
                }
                else if (!naFieldMap.bUserData)
                {//Event Table Column
                    // Header fields for entries not flagged bUserData. An empty map string gives
                    // an empty value that counts as produced. The @UUID, @NOW, @USER, @HOST,
                    // @DOMAIN, @CORE_UUID and @MACHINE markers produce nothing here and return
                    // false, and any other unrecognised marker is logged as a warning and also
                    // returns false.
                    if (string.IsNullOrEmpty(szEvtMap))
                    {
                        csFieldValue = "";
                        bRes = true;
                    }
                    else
                    if (szEvtMap == "@UUID" ||
                    szEvtMap == "@NOW" ||
                        szEvtMap == "@USER" ||
                        szEvtMap == "@HOST" ||
                        szEvtMap == "@DOMAIN" ||
                        szEvtMap == "@CORE_UUID" ||
                        szEvtMap == "@MACHINE") //Handled in AuditStorageManager skip altogether
                    {

                    }
                    else if (szEvtMap == "@EVENT_ID")
                    {
                        // Header markers copy one event property as text; each marker must match
                        // exactly, including case.
                        csFieldValue = p.EventId.ToString();
                        bRes = true;
                    }
                    else if (szEvtMap == "@EVENT_TIME_UTC")
                    {
                        // Formatted with a 24-hour hour field, whole seconds and no zone suffix.
                        csFieldValue = p.EventTimeUtc.ToString("yyyy-MM-dd HH:mm:ss");
                        bRes = true;
                    }
                    else if (szEvtMap == "@EVENT_SEVERITY")
                    {
                        // EventSeverity is written with its default ToString text.
                        csFieldValue = p.EventSeverity.ToString();
                        bRes = true;
                    }
                    else if (szEvtMap == "@EVENT_SOURCE")
                    {
                        // EventSource and EventUser are copied as they are; if either is null or
                        // empty the finally turns the result into null while the method still
                        // returns true.
                        csFieldValue = p.EventSource;
                        bRes = true;
                    }
                    else if (szEvtMap == "@EVENT_USER")
                    {
                        csFieldValue = p.EventUser;
                        bRes = true;
                    }
                    else
                    {
                        // Not Digested
                        log.WarnFormat("Unknown event mapping field '{0}'", szEvtMap);

                    }
                }
                else
                {

                    // User-data entries first fetch the raw string from the 1-based column, then
                    // apply the transform named by szEvtMap. A null UserData or column number 999
                    // leaves the raw value empty without logging, so the transform then works on
                    // an empty string.
                    if (p.UserData == null || naFieldMap.iUserDataColumn == 999)
                    {
                        csFieldValue = string.Empty;
                    }
                    else
                    {
                        // Other out-of-range columns (zero, negative or past the end) are logged
                        // at debug level and also leave the raw value empty.
                        if (naFieldMap.iUserDataColumn <= 0 || naFieldMap.iUserDataColumn > p.UserData.Length)
                        {
                            log.DebugFormat("User data index '{0}' out of range (1..{1}) (Event Id: {2})", naFieldMap.iUserDataColumn, p.UserData?.Length, p.EventId);
                        }
                        else
                        {
                            // Column n maps to array index n - 1, e.g. column 1 reads UserData[0].
                            csFieldValue = p.UserData[naFieldMap.iUserDataColumn - 1];
                        }
                    }

                    // An empty map string passes the raw value through trimmed. Each named
                    // transform below works on the fetched text; an unknown name is logged as a
                    // warning together with the raw value and returns false, while that raw value
                    // stays in the out parameter and is still length-limited.
                    if (string.IsNullOrEmpty(szEvtMap))
                    {
                        // Whitespace is removed only in this pass-through case; the named
                        // transforms see the untrimmed text.
                        csFieldValue = csFieldValue.Trim();
                        bRes = true;
                    }
                    else
                    if (szEvtMap == "@LOGONTYPE")
                    {
                        // The catch covers values that are not whole numbers, such as empty text
                        // or "0x2", by putting the raw text into the fallback message.
                        try
                        {
                            // int.Parse uses the current culture and accepts surrounding
                            // whitespace, so " 3 " maps to "Network".
                            int iLogonType = int.Parse(csFieldValue);
                            // Only the listed numeric values get names; any other integer, e.g. 0,
                            // 1, 6 or 12, becomes "Undocumented Logon Type (n)".
                            switch (iLogonType)
                            {
                                case (2):
                                    csFieldValue = "Interactive";
                                    break;
                                case (3):
                                    csFieldValue = "Network"; // over the network to a shared folder or printer who is preforming action
                                    break;
                                case (4):
                                    csFieldValue = "Batch";
                                    break;
                                case (5):
                                    csFieldValue = "Service";
                                    break;
                                case (7):
                                    csFieldValue = "Unlock";
                                    break;
                                case (8):
                                    csFieldValue = "NetworkCleartext";//user's password is passed to the authentication packages in their unhashed form. The authentication packages hash the password and check it against the hash stored in the user accounts database.
                                    break;
                                case (9):
                                    csFieldValue = "NewCredentials";
                                    break;
                                case (10):
                                    csFieldValue = "RemoteInteractive"; // Remote RDP.  Like Interactive but via RDP
                                    break;
                                case (11):
                                    csFieldValue = "CachedInteractive";
                                    break;
                                default:
                                    csFieldValue = string.Format("Undocumented Logon Type ({0})", iLogonType);
                                    break;
                            }
                        }
                        catch
                        {
                            // Example: an empty raw value gives "Undocumented Logon Type ()". The
                            // result counts as produced in every case.
                            csFieldValue = string.Format("Undocumented Logon Type ({0})", csFieldValue);
                        }
                        bRes = true;
                    }
                    else
                    if (szEvtMap == "@KERBEROSCODE")
                    {
                        // Kerberos status codes are matched as text after lower-casing, so "0X18"
                        // and "0x18" both match, but a decimal "24" or a padded "0x00000018" does
                        // not and falls to the undocumented message.
                        String csKCode = csFieldValue;
                        // Empty text, "0" and "0x0" all give an empty value, which the finally
                        // turns into null while the result stays true.
                        if (string.IsNullOrEmpty(csKCode) || csKCode == "0" || csKCode.ToLower() == "0x0")
                        {
                            csFieldValue = "";
                        }
                        else
                        if (csKCode.ToLower() == "0x1")
                        {
                            csFieldValue = "Client's entry in database has expired";
                        }
                        else
              if (csKCode.ToLower() == "0x2")
                        {
                            csFieldValue = "Server's entry in database has expired";
                        }
                        else
              if (csKCode.ToLower() == "0x3")
                        {
                            csFieldValue = "Requested protocol version # not supported";
                        }
                        else
              if (csKCode.ToLower() == "0x4")
                        {
                            csFieldValue = "Client's key encrypted in old master key";
                        }
                        else
              if (csKCode.ToLower() == "0x5")
                        {
                            csFieldValue = "Server's key encrypted in old master key";
                        }
                        else
              if (csKCode.ToLower() == "0x6")
                        {
                            csFieldValue = "Bad user name, or new computer/user account has not replicated to DC yet";
                        }
                        else
              if (csKCode.ToLower() == "0x7")
                        {
                            csFieldValue = "New computer account has not replicated yet or computer is pre-w2k";
                        }
                        else
              if (csKCode.ToLower() == "0x8")
                        {
                            csFieldValue = "Multiple principal entries in database";
                        }
                        else
              if (csKCode.ToLower() == "0x9")
                        {
                            csFieldValue = "The client or server has a null key. Administrator should reset the password on the account";
                        }
                        else
              if (csKCode.ToLower() == "0xa")
                        {
                            csFieldValue = "Ticket not eligible for postdating";
                        }
                        else
              if (csKCode.ToLower() == "0xb")
                        {
                            csFieldValue = "Requested start time is later than end time";
                        }
                        else
              if (csKCode.ToLower() == "0xc")
                        {
                            csFieldValue = "KDC policy rejects request. Workstation restriction";
                        }
                        else
              if (csKCode.ToLower() == "0xd")
                        {
                            csFieldValue = "KDC cannot accommodate requested option";
                        }
                        else
              if (csKCode.ToLower() == "0xe")
                        {
                            csFieldValue = "KDC has no support for encryption type";
                        }
                        else
              if (csKCode.ToLower() == "0xf")
                        {
                            csFieldValue = "KDC has no support for checksum type";
                        }
                        else
              if (csKCode.ToLower() == "0x10")
                        {
                            csFieldValue = "KDC has no support for padata type";
                        }
                        else
              if (csKCode.ToLower() == "0x11")
                        {
                            csFieldValue = "KDC has no support for transited type";
                        }
                        else
              if (csKCode.ToLower() == "0x12")
                        {
                            csFieldValue = "Clients credentials have been revoked. Account disabled, expired, locked out or logon hours";
                        }
                        else
              if (csKCode.ToLower() == "0x13")
                        {
                            csFieldValue = "Credentials for server have been revoked";
                        }
                        else
              if (csKCode.ToLower() == "0x14")
                        {
                            csFieldValue = "TGT has been revoked";
                        }
                        else
              if (csKCode.ToLower() == "0x15")
                        {
                            csFieldValue = "Client not yet valid - try again later";
                        }
                        else
              if (csKCode.ToLower() == "0x16")
                        {
                            csFieldValue = "Server not yet valid - try again later";
                        }
                        else
              if (csKCode.ToLower() == "0x17")
                        {
                            csFieldValue = "Password has expired\tThe user’s password has expired";
                        }
                        else
              if (csKCode.ToLower() == "0x18")
                        {
                            csFieldValue = "Pre-authentication information was invalid. Usually means bad password";
                        }
                        else
              if (csKCode.ToLower() == "0x19")
                        {
                            csFieldValue = "Additional pre-authentication required";
                        }
                        else
              if (csKCode.ToLower() == "0x1f")
                        {
                            csFieldValue = "Integrity check on decrypted field failed";
                        }
                        else
              if (csKCode.ToLower() == "0x20")
                        {
                            csFieldValue = "Ticket expired. Frequently logged by computer accounts";
                        }
                        else
              if (csKCode.ToLower() == "0x21")
                        {
                            csFieldValue = "Ticket not yet valid";
                        }
                        else
              if (csKCode.ToLower() == "0x22")
                        {
                            csFieldValue = "Request is a replay";
                        }
                        else
              if (csKCode.ToLower() == "0x23")
                        {
                            csFieldValue = "The ticket isn't for us";
                        }
                        else
              if (csKCode.ToLower() == "0x24")
                        {
                            csFieldValue = "Ticket and authenticator don't match";
                        }
                        else
              if (csKCode.ToLower() == "0x25")
                        {
                            csFieldValue = "Clock skew too great\tWorkstation’s clock too far out of sync with the DC’s";
                        }
                        else
              if (csKCode.ToLower() == "0x26")
                        {
                            csFieldValue = "Incorrect net address. IP address change?";
                        }
                        else
              if (csKCode.ToLower() == "0x27")
                        {
                            csFieldValue = "Protocol version mismatch";
                        }
                        else
              if (csKCode.ToLower() == "0x28")
                        {
                            csFieldValue = "Invalid msg type";
                        }
                        else
              if (csKCode.ToLower() == "0x29")
                        {
                            csFieldValue = "Message stream modified";
                        }
                        else
              if (csKCode.ToLower() == "0x2a")
                        {
                            csFieldValue = "Message out of order";
                        }
                        else
              if (csKCode.ToLower() == "0x2c")
                        {
                            csFieldValue = "Specified version of key is not available";
                        }
                        else
              if (csKCode.ToLower() == "0x2d")
                        {
                            csFieldValue = "Service key not available";
                        }
                        else
              if (csKCode.ToLower() == "0x2e")
                        {
                            csFieldValue = "Mutual authentication failed. It may be a memory allocation failure";
                        }
                        else
              if (csKCode.ToLower() == "0x2f")
                        {
                            csFieldValue = "Incorrect message direction";
                        }
                        else
              if (csKCode.ToLower() == "0x30")
                        {
                            csFieldValue = "Alternative authentication method required";
                        }
                        else
              if (csKCode.ToLower() == "0x31")
                        {
                            csFieldValue = "Incorrect sequence number in message";
                        }
                        else
              if (csKCode.ToLower() == "0x32")
                        {
                            csFieldValue = "Inappropriate type of checksum in message";
                        }
                        else
             if (csKCode.ToLower() == "0x3c")
                        {
                            csFieldValue = "Generic error (description in e-text)";
                        }
                        else
             if (csKCode.ToLower() == "0x3d")
                        {
                            csFieldValue = "Field is too long for this implementation";
                        }
                        else
                        {
                            // Codes without an entry, for example 0x1a or 0x2b, are placed
                            // verbatim in the fallback text, such as "Undocumented Kerberos Error
                            // Code (0x1a)".
                            csFieldValue = string.Format("Undocumented Kerberos Error Code ({0})", csKCode);
                        }
                        // Every Kerberos outcome counts as produced, including the empty zero-code
                        // case.
                        bRes = true;
                    }
                    else
                    if (szEvtMap == "@NEW_GROUP_TYPE_SCOPE")
                    {
                        // The four group markers split the raw text at the first "Group Changed
                        // To". Example: "Security Enabled Global Group Changed To Security
                        // Disabled Universal Group" gives "Security Disabled Universal" here, and
                        // the other three markers give "Security Enabled Global", "Security
                        // Enabled" and "Global".
                        int i = csFieldValue.IndexOf("Group Changed To");
                        if (i >= 0)
                        {
                            // Keeps everything after the separator, without leading spaces, and
                            // then cuts before the next "Group".
                            csFieldValue = csFieldValue.Substring(i + "Group Changed To".Length).TrimStart();
                            i = csFieldValue.IndexOf("Group");
                            // Because the test is i > 0, a "Group" at position 0 stays in place,
                            // and text with no later "Group" is kept whole. Without the separator
                            // at all, the raw text is returned unchanged, still as true.
                            if (i > 0)
                            {
                                csFieldValue = csFieldValue.Substring(0, i).TrimEnd();
                            }
                        }
                        bRes = true;
                    }
                    else
                    if (szEvtMap == "@OLD_GROUP_TYPE_SCOPE")
                    {
                        // Keeps the text before the separator; raw text without the separator is
                        // returned unchanged.
                        int i = csFieldValue.IndexOf("Group Changed To");
                        if (i >= 0)
                        {
                            csFieldValue = csFieldValue.Substring(0, i).TrimEnd();
                        }
                        bRes = true;
                    }
                    else
                    if (szEvtMap == "@OLD_GROUP_TYPE")
                    {
                        int i = csFieldValue.IndexOf("Group Changed To");
                        if (i >= 0)
                        {
                            csFieldValue = csFieldValue.Substring(0, i).TrimEnd();
                            // Drops the last word from the part before the separator; a single
                            // word, or one whose only space is at the start, is kept as it is.
                            i = csFieldValue.LastIndexOf(' ');
                            if (i > 0)
                            {
                                csFieldValue = csFieldValue.Substring(0, i).TrimEnd();
                            }
                        }
                        bRes = true;
                    }
                    else
                    if (szEvtMap == "@OLD_GROUP_SCOPE")
                    {
                        int i = csFieldValue.IndexOf("Group Changed To");
                        if (i >= 0)
                        {
                            csFieldValue = csFieldValue.Substring(0, i).TrimEnd();
                            // Keeps only the last word of the part before the separator; when
                            // there is no space the whole part is kept.
                            i = csFieldValue.LastIndexOf(' ');
                            if (i >= 0)
                            {
                                csFieldValue = csFieldValue.Substring(i + 1).TrimStart();
                            }
                        }
                        bRes = true;
                    }
                    else
                    if (szEvtMap == "@DS_OPER_TYPE")
                    {
                        // The raw value is a newline-separated list, and trimming each line also
                        // removes the carriage return of CRLF text. The first line equal to one of
                        // the four operation names, ignoring case, is returned as written in the
                        // event; with no match the value is empty and the result is false.
                        String[] aArr = csFieldValue.Split('\n').Select(m => m.Trim()).ToArray();
                        csFieldValue = string.Empty;
                        for (int i = 0; i < aArr.Length; ++i)
                        {
                            String s = aArr[i];
                            if (string.Compare(s, "Create Child", true) == 0 ||
                                string.Compare(s, "Write Property", true) == 0 ||
                                string.Compare(s, "WRITE_DAC", true) == 0 ||
                                string.Compare(s, "DELETE", true) == 0)
                            {
                                csFieldValue = s;
                                bRes = true;
                                break;
                            }
                        }
                    }
                    else
                    if (szEvtMap == "@DS_MGMT_TYPE")
                    {
                        // Same scan as @DS_OPER_TYPE, but the first matching operation is replaced
                        // by a fixed description, e.g. "write property" gives "Change A Directory
                        // Service Object"; with no match the value is empty and the result false.
                        String[] aArr = csFieldValue.Split('\n').Select(m => m.Trim()).ToArray();
                        csFieldValue = string.Empty;
                        for (int i = 0; i < aArr.Length; ++i)
                        {
                            String s = aArr[i];
                            if (string.Compare(s, "Create Child", true) == 0)
                            {
                                csFieldValue = "Create A Directory Service Object";
                                bRes = true;
                                break;
                            }
                            else if (string.Compare(s, "Write Property", true) == 0)
                            {
                                csFieldValue = "Change A Directory Service Object";
                                bRes = true;
                                break;
                            }
                            else if (string.Compare(s, "WRITE_DAC", true) == 0)
                            {
                                csFieldValue = "Set Security Settings Of A Directory Service Object";
                                bRes = true;
                                break;
                            }
                            else if (string.Compare(s, "DELETE", true) == 0)
                            {
                                csFieldValue = "Delete A Directory Service Object";
                                bRes = true;
                                break;
                            }
                        }
                    }
                    else
                    if (szEvtMap == "@DS_MGMT_REMARK")
                    {
                        // Builds a sentence from several UserData slots instead of the fetched
                        // column, reading indexes 2, 3, 11, 12 and 13. It runs only when there are
                        // at least 16 entries; with fewer, the fetched raw value is kept and the
                        // result is false.
                        if (p.UserData != null && p.UserData.Length >= 16)
                        {
                            // UserData[2] fills the object position of each sentence, with
                            // organizationalUnit and groupPolicyContainer given readable names and
                            // any other text passed through; UserData[3] is shown in parentheses.
                            String s = p.UserData[2];
                            if (string.Compare(s, "organizationalUnit", true) == 0)
                            {
                                s = "Organizational Unit";
                            }
                            else
                            if (string.Compare(s, "groupPolicyContainer", true) == 0)
                            {
                                s = "Group Policy Object";
                            }
                            String csConName = p.UserData[3];

                            // UserData[12] is split into trimmed lines and searched for the first
                            // organizationalUnit or groupPolicyContainer entry, which becomes the
                            // child text for "Create Child"; if neither appears it stays empty,
                            // giving a double space in the sentence.
                            String[] aClasses = p.UserData[12].Split('\n').Select(m => m.Trim()).ToArray();
                            String swiClass = string.Empty;
                            foreach (String sv in aClasses)
                            {
                                if (string.Compare(sv, "organizationalUnit", true) == 0)
                                {
                                    swiClass = "Organizational Unit";
                                    break;
                                }
                                else
                                if (string.Compare(sv, "groupPolicyContainer", true) == 0)
                                {
                                    swiClass = "Group Policy Object";
                                    break;
                                }
                            }

                            // UserData[11] holds the operation lines; the first of the four known
                            // operations picks the sentence, and with none of them the value is
                            // empty and the result false.
                            String[] aArr = p.UserData[11].Split('\n').Select(m => m.Trim()).ToArray();
                            csFieldValue = string.Empty;
                            for (int i = 0; i < aArr.Length; ++i)
                            {
                                String sOp = aArr[i];
                                if (string.Compare(sOp, "Create Child", true) == 0)
                                {
                                    csFieldValue = string.Format("Create a child {0} of {1} ({2})", swiClass, s, csConName);

                                    // A non-empty UserData[13] is appended after ": "; for Write
                                    // Property it is appended on a new line after "Additional
                                    // Info: ".
                                    sOp = p.UserData[13];
                                    if (!string.IsNullOrEmpty(sOp))
                                    {
                                        csFieldValue += ": ";
                                        csFieldValue += sOp;
                                    }
                                    bRes = true;
                                    break;
                                }
                                else if (string.Compare(sOp, "Write Property", true) == 0)
                                {
                                    // Property and security changes list the full, unsplit
                                    // UserData[12] text on its own line after the heading.
                                    csFieldValue = string.Format("Change property of {0} ({1}):\r\n{2}", s, csConName, p.UserData[12]);

                                    sOp = p.UserData[13];
                                    if (!string.IsNullOrEmpty(sOp))
                                    {
                                        csFieldValue += "\r\nAdditional Info: ";
                                        csFieldValue += sOp;
                                    }
                                    bRes = true;
                                    break;
                                }
                                else if (string.Compare(sOp, "WRITE_DAC", true) == 0)
                                {
                                    csFieldValue = string.Format("Change security settings of {0} ({1}):\r\n{2}", s, csConName, p.UserData[12]);
                                    bRes = true;
                                    break;
                                }
                                else if (string.Compare(sOp, "DELETE", true) == 0)
                                {
                                    // Delete uses only the readable class from UserData[2] and the
                                    // text from UserData[3].
                                    csFieldValue = string.Format("Delete a {0} object ({1})", s, csConName);
                                    bRes = true;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    if (szEvtMap == "@SHARE_CHANGES")
                    {
                        // Applies only to event id 5143 with at least 15 entries, writing
                        // UserData[6] through [14] as labelled lines joined by
                        // Environment.NewLine, with no newline after the last. Any other event or
                        // a shorter array keeps the fetched raw value and returns false.
                        if (p.UserData != null && p.EventId == 5143 && p.UserData.Length >= 15)
                        {
                            csFieldValue = string.Format("Share Path: {0}", p.UserData[6]) + Environment.NewLine;
                            csFieldValue += string.Format("Old Remarks: {0}", p.UserData[7]) + Environment.NewLine;
                            csFieldValue += string.Format("New Remarks: {0}", p.UserData[8]) + Environment.NewLine;
                            csFieldValue += string.Format("Old MaxUsers: {0}", p.UserData[9]) + Environment.NewLine;

                            csFieldValue += string.Format("New MaxUsers: {0}", p.UserData[10]) + Environment.NewLine;
                            csFieldValue += string.Format("Old ShareFlags: {0}", p.UserData[11]) + Environment.NewLine;
                            csFieldValue += string.Format("New ShareFlags: {0}", p.UserData[12]) + Environment.NewLine;
                            csFieldValue += string.Format("Old SD: {0}", p.UserData[13]) + Environment.NewLine;
                            csFieldValue += string.Format("New SD: {0}", p.UserData[14]);
                            bRes = true;
                        }
                    }
                    else
                    {
                        // Not Digested
                        log.WarnFormat("Unknown event mapping function '{0}' ({1})", szEvtMap, csFieldValue);
                    }
                }

                // Length limits apply only when a table suffix is given, and the limit is chosen
                // from the column name's suffix, matched case-sensitively. Example: a
                // 300-character value for NAME_VC256 keeps its first 256 characters and logs the
                // cut; columns with other suffixes, such as REMARKS_TX1024, are not cut here.
                if(!string.IsNullOrEmpty(SQLTableSufix))
                {
                    if (szFieldName.EndsWith("_VC256"))
                    {
                        if (csFieldValue.Length > 256)
                        {
                            csFieldValue = csFieldValue.Substring(0, 256);
                            // The debug message shows the already-truncated value, not the
                            // original.
                            log.DebugFormat("Truncated Column '{0}' (limit: 256) of table '{1}': {2}...", szFieldName, SQLTableSufix, csFieldValue);
                        }
                    }
                    else if (szFieldName.EndsWith("_VC1024"))
                    {
                        if (csFieldValue.Length > 1024)
                        {
                            csFieldValue = csFieldValue.Substring(0, 1024);
                            log.DebugFormat("Truncated Column '{0}' (limit: 1024) of table '{1}': {2}...", szFieldName, SQLTableSufix, csFieldValue);
                        }
                    }
                }
                // The return value is fixed before the finally runs, so turning an empty value
                // into null there does not change it.
                return bRes;
            }
            finally
            {
                // Every empty outcome reaches the caller as null, successful ones included, such
                // as "@@null", the zero Kerberos code or a blank header property; this also runs
                // when an exception propagates.
                if (string.IsNullOrEmpty(csFieldValue))
                {
                    csFieldValue = null;
                }
            }
        }
    }
}
