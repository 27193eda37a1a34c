/*
 * Expands macro tokens inside comma- or semicolon-separated lists: "&RM_" tokens become email
 * addresses, "&PM_" tokens phone numbers, "&UM_" tokens user lists and "&EID_" tokens event IDs.
 * Each public Replace method splits and trims its list, hands the tokens to a recursive helper,
 * and joins the result back with commas. Each helper looks up definitions by the full token name
 * through a fresh context from AAM_COPIA, swaps tokens for their entries, removes duplicates, and
 * calls itself again while tokens of its prefix remain. A shared ref counter stops recursion after
 * nine passes. Email expansion also lowers a ref importance value and can take addresses from a
 * PowerShell script or a SQL query.
 */
namespace AAMHelper
{
    using AAM_DATA;
    using AAM_DATA.Models;
    using AAM_DAL;
    using FenroVo;
    using DrareVel;
    using GarroLia;
    using log4net;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Reflection;

    /// <summary>
    /// All members are static and hold no state besides the logger, so every call opens and
    /// disposes its own database contexts, runspaces and connections.
    /// </summary>
    public class Helper
    {
        /// <summary>
        /// Logger named after this class. The helpers write expansion failures here instead of
        /// passing them on to callers.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Keeps the lowest nonzero importance seen so far, with 0 meaning unset. Examples: current
        /// 3 and new 2 gives 2; current 2 and new 4 stays 2; current 0 and new 5 gives 5; current 4
        /// and new 5 stays 4.
        /// </summary>
        private static void UpdateEmailImportance(ref int currentValue, int newValue)
        {
            // A newValue outside 1 to 5 matches no case and leaves currentValue unchanged.
            switch(newValue)
            {
                case 1:
                    currentValue = 1;
                    break;
                case 2:
                    if ((currentValue == 0) || (currentValue > 2))
                    {
                        currentValue = 2;
                    }
                    break;
                case 3:
                    if ((currentValue == 0) || (currentValue > 3))
                    {
                        currentValue = 3;
                    }
                    break;
                case 4:
                    if ((currentValue == 0) || (currentValue > 4))
                    {
                        currentValue = 4;
                    }
                    break;
                // A 5 only fills an unset value and never replaces one already chosen.
                case 5:
                    if (currentValue == 0)
                    {
                        currentValue = 5;
                    }
                    break;
            }
        }

        /// <summary>
        /// Rewrites Recipients in place with every "&amp;RM_" token expanded. tier decides which
        /// macro items apply, and importance accumulates across every macro expanded in the call.
        /// </summary>
        public static void ReplaceEmailAddressMacro(ref string Recipients, ref int importance, int tier = 0)
        {
            // Without a macro the string is returned untouched, so its original separators and
            // spacing survive. If "&RM_" appears only inside a token, such as "x&RM_y", the helper
            // changes nothing, but the list is still rejoined with commas.
            if (string.IsNullOrEmpty(Recipients) || (Recipients.IndexOf("&RM_") < 0))
            {
                return;
            }

            // Adjacent separators, as in "a,,b", produce empty entries. These pass through the
            // helper as ordinary tokens.
            var users  = Array.ConvertAll(Recipients.Split(new char[] { ',', ';' }), p => p.Trim());

            // The helper counts passes in this variable, and starting at 0 gives the full nine
            // expansion passes.
            var level = 0;
            users = ReplaceEmailAddressMacroHelper(users, ref importance, tier, ref level);

            // Semicolons in the input come back as commas once any expansion has run.
            Recipients = string.Join(",", users);
        }

        /// <summary>
        /// Resolves one "&amp;RM_" token to its addresses and throws MyUserException when no
        /// definition exists, a script fails, or an item list yields nothing and has no fallback.
        /// Only the item-list mode changes importance. Script and query results may contain
        /// duplicates, which the caller's Distinct removes.
        /// </summary>
        public static string[] GetEmailMacroAddress(string user, ref int importance, int tier)
        {
            var users = new List<string>();

            using (var db = AAM_COPIA.GetDbContext())
            {
                // The stored name includes the "&RM_" prefix, because the whole token is matched.
                // If several rows share a name, the first one returned is used.
                var record = db.macroemails.Include(m => m.macroemailitems).Where(m => m.name == user).FirstOrDefault<MacroEmailTable>();
                if (record == null)
                {
                    throw new MyUserException("Could not find definition");
                }

                if (record.option == (int)AAMWebApiData.EmailMacroOption.PS)
                {
                    // A new runspace is opened for each lookup and disposed when the script
                    // finishes, so scripts share no session state.
                    using (var runspace = RunspaceFactory.CreateRunspace())
                    {
                        runspace.Open();

                        System.Collections.ObjectModel.Collection<PSObject> output = null;
                        string message;
                        // RunScript reports failure through its return value and message, and that
                        // message becomes the exception text.
                        if (!runspace.RunScript(record.ps, out output, out message))
                        {
                            throw new MyUserException(message);
                        }
                        // Each object the script outputs becomes one entry through its ToString
                        // result.
                        for (var n = 0; n < output.Count; ++n)
                        {
                            users.Add(output[n].ToString());
                        }
                    }
                }
                else if (record.option == (int)AAMWebApiData.EmailMacroOption.SQL)
                {
                    var server = record.SqlServer;
                    // The text "{default}", matched case-insensitively, is treated the same as
                    // leaving the field blank.
                    if (!string.IsNullOrEmpty(server) && (server.ToLower() == "{default}"))
                    {
                        server = string.Empty;
                    }
                    var database = record.Database;
                    if (!string.IsNullOrEmpty(database) && (database.ToLower() == "{default}"))
                    {
                        database = string.Empty;
                    }
                    var logon = record.SqlLogon;
                    var password = record.SqlPassword;
                    string cs;
                    // If either the server or the database is blank, the program's own connection
                    // string is used, so a server given without a database is ignored.
                    if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(database))
                    {
                        cs = AAM_COPIA.GetConnectionString();
                    }
                    else if (string.IsNullOrEmpty(logon))
                    {
                        // With no logon, the connection string is built with null credentials, and
                        // only the server, database and the TrustServerCertificate and Encrypt
                        // flags come from the record.
                        cs = Utilities.MakeConnectionString(AAM_COPIA.GetDBType().Int2Enum<SQLType>(SQLType.SQLServer), server, database, null, null, null, record.TrustServerCertificate, record.Encrypt);
                    }
                    else
                    {
                        var realPassword = password;

                        // The stored password is passed with the logon through
                        // EncryptOrDecryptPassword with false, and that result goes into the
                        // connection string.
                        realPassword = Utilities.EncryptOrDecryptPassword(logon, password, false);

                        cs = Utilities.MakeConnectionString(AAM_COPIA.GetDBType().Int2Enum<SQLType>(SQLType.SQLServer), server, database, null, logon, realPassword, record.TrustServerCertificate, record.Encrypt);
                    }

                    using (var connection = new SqlConnection(cs))
                    {
                        connection.Open();
                        // The literal "###TIER###" in the query text is replaced with the tier
                        // number. For tier 2, "... WHERE Tier = ###TIER###" runs as "... WHERE
                        // Tier = 2".
                        var object2 = new SqlCommand(record.Query.Replace("###TIER###", tier.ToString()), connection);
                        if (record.bStoredProcedure)
                        {
                            // In stored-procedure mode the Query text is executed as a procedure
                            // name, and the tier substitution above still applies to it.
                            object2.CommandType = CommandType.StoredProcedure;
                        }
                        using (var reader = object2.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // Only the first column of each row is read, as a string.
                                users.Add(reader.GetString(0));
                            }
                        }
                    }
                }
                else if(null != record.macroemailitems)
                {
                    // bItemFound is set only when a chosen item has a non-empty address. fallback
                    // holds the address of the last FALLBACK item in the list.
                    Boolean bItemFound = false;
                    var fallback = string.Empty;
                    foreach (var m in record.macroemailitems)
                    {
                        // The fallback is taken before the time-range check further down, so a
                        // FALLBACK item's time window never excludes it.
                        if (m.option == (int)EmailMacroItemOption.FALLBACK)
                        {
                            fallback = m.EmailAddress;
                            continue;
                        }
                        else if (m.option > 0)
                        {
                            // Without a tier (0 or less), only TIERLESS_THAN items and items with
                            // option 0 or below stay in the running. With a tier, TIERLESS_THAN
                            // items are skipped by the switch.
                            if ((tier <= 0) && (m.option != (int)EmailMacroItemOption.TIERLESS_THAN))
                            {
                                continue;
                            }
                            // Each case skips the item unless the tier passes its test. Items
                            // whose option matches no case pass the tier test.
                            switch (m.option)
                            {
                                // Matches when tier is below value_1. With value_1 = 3, tier 2
                                // matches and tier 3 is skipped. A missing value_1 always skips.
                                case (int)EmailMacroItemOption.HIGHER_TIER_THAN:
                                    if (!m.value_1.HasValue || (tier >= m.value_1.Value))
                                    {
                                        continue;
                                    }
                                    break;
                                case (int)EmailMacroItemOption.EQUAL_TIER_AS:
                                    if (!m.value_1.HasValue || (tier != m.value_1.Value))
                                    {
                                        continue;
                                    }
                                    break;
                                // Matches when tier is above value_1. With value_1 = 3, tier 4
                                // matches and tier 3 is skipped.
                                case (int)EmailMacroItemOption.LOWER_TIER_THAN:
                                    if (!m.value_1.HasValue || (tier <= m.value_1.Value))
                                    {
                                        continue;
                                    }
                                    break;
                                // Both bounds are exclusive. With value_1 = 2 and value_2 = 5,
                                // tiers 3 and 4 match, while 2 and 5 are skipped.
                                case (int)EmailMacroItemOption.WITHIN_TIER_OF:
                                    if (!m.value_1.HasValue || !m.value_2.HasValue || (tier <= m.value_1.Value) || (tier >= m.value_2.Value))
                                    {
                                        continue;
                                    }
                                    break;
                                case (int)EmailMacroItemOption.TIERLESS_THAN:
                                    if (tier > 0)
                                    {
                                        continue;
                                    }
                                    break;
                            }
                        }

                        // A null bWithinTimeRange means the item applies at any time. Otherwise
                        // Use_Time_Range decides whether the current moment passes.
                        if (m.bWithinTimeRange != null)
                        {
                            Use_Time_Range item = new Use_Time_Range
                            {
                                bWithinTimeRange = m.bWithinTimeRange.Value,
                                StartTime = m.StartTime,
                                EndTime = m.EndTime,
                                Calendar = m.Calendar,
                                bUseUtc = m.bUseUtc
                            };

                            if (!item.IsDateTimeOK())
                            {
                                continue;
                            }
                        }

                        // Importance is raised only by items that passed every filter and have a
                        // positive option, even when their address is empty. Items with option 0
                        // or below never change it.
                        if ((m.option > 0) && (m.option != (int)EmailMacroItemOption.FALLBACK))
                        {
                            UpdateEmailImportance(ref importance, m.importance);
                        }

                        // Duplicates are checked within this macro's list. The same address coming
                        // from another token is removed later by Distinct.
                        if (!string.IsNullOrEmpty(m.EmailAddress))
                        {
                            bItemFound = true;

                            if (-1 == users.IndexOf(m.EmailAddress))
                            {
                                users.Add(m.EmailAddress);
                            }
                        }
                    }

                    // The fallback is used only when no filtered item supplied an address.
                    // Otherwise the lookup fails with the macro name and tier.
                    if (!bItemFound)
                    {
                        if (string.IsNullOrEmpty(fallback))
                        {
                            throw new MyUserException("No matching addresses are found for Email Address Macro: {0} (Tier: {1})", user, tier);
                        }
                        else
                        {
                            if (-1 == users.IndexOf(fallback))
                            {
                                users.Add(fallback);
                            }
                        }
                    }
                }
            }
            // A record that is neither a script nor a query and has null items produces an empty
            // array without error.
            return users.ToArray();
        }

        /// <summary>
        /// Expands "&amp;RM_" tokens one pass at a time. Callers start recursiveLevel at 0. A macro
        /// that throws is logged and dropped from the output rather than kept, so "a@x,
        /// &amp;RM_Missing" becomes just "a@x".
        /// </summary>
        public static string[] ReplaceEmailAddressMacroHelper(string[] users, ref int importance, int tier, ref int recursiveLevel)
        {
            try
            {
                // The counter is shared by reference through every nested call. Entries at levels
                // 1 to 9 expand, and the entry that reaches 10 returns its input with any
                // remaining tokens still literal.
                recursiveLevel = recursiveLevel + 1;
                if (recursiveLevel >= 10)
                {
                    return users;
                }
                // Returning early here also leaves any empty or duplicate entries exactly as
                // given.
                if (!users.Any(m => m.StartsWith("&RM_")))
                {
                    return users;
                }

                var newRecipients = new List<string>();

                foreach (var user in users)
                {
                    if (user.StartsWith("&RM_"))
                    {
                        try
                        {
                            // Exceptions from a single lookup are caught here, so the other tokens
                            // in the list still expand.
                            var emailAddresses  = GetEmailMacroAddress(user, ref importance, tier);
                            newRecipients.AddRange(emailAddresses);
                        }
                        catch (Exception e)
                        {
                            log.ErrorFormat("Failed to expand macro '{0}'. {1}", user, e.ExceptionSimpleToString());
                        }
                    }
                    else
                    {
                        // Ordinary addresses, including empty entries, are copied through
                        // unchanged.
                        newRecipients.Add(user);
                    }
                }

                // Distinct uses default string equality, so addresses that differ only in letter
                // case both remain.
                users = newRecipients.Distinct().ToArray();

                //We need to do this again just in case we have nested macros. 
                if (users.Any(m => m.StartsWith("&RM_")))
                {
                    // A macro whose result contains other "&RM_" tokens is expanded on the next
                    // pass with the same tier and importance.
                    users = ReplaceEmailAddressMacroHelper(users, ref importance, tier, ref recursiveLevel);
                }
            }
            catch (Exception ex)
            {
                // Anything else that throws is logged, and the method returns users as last
                // assigned, which is the unexpanded input if the failure came before the Distinct
                // step.
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());

                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return users;
        }

        /// <summary>
        /// Rewrites Recipients in place with every "&amp;PM_" token replaced by phone numbers. It
        /// keeps no importance, and a tier of 0 leaves only TIERLESS_THAN items and items with
        /// option 0 or below eligible.
        /// </summary>
        public static void ReplaceSMSMacro(ref string Recipients, int tier = 0)
        {
            if (string.IsNullOrEmpty(Recipients) || (Recipients.IndexOf("&PM_") < 0))
            {
                return;
            }

            var users = Array.ConvertAll(Recipients.Split(new char[] { ',', ';' }), p => p.Trim());

            var level = 0;
            users = ReplaceSMSMacroHelper(users, tier, ref level);

            Recipients = string.Join(",", users);
        }

        /// <summary>
        /// Expands "&amp;PM_" tokens with the same pass limit and recursion as the email helper.
        /// All lookups are inline, and no PS or SQL modes exist, so definitions come only from item
        /// lists.
        /// </summary>
        private static string[] ReplaceSMSMacroHelper(string[] users, int tier, ref int recursiveLevel)
        {
            try
            {
                recursiveLevel = recursiveLevel + 1;
                if (recursiveLevel >= 10)
                {
                    return users;
                }
                if (!users.Any(m => m.StartsWith("&PM_")))
                {
                    return users;
                }

                var newRecipients = new List<string>();

                foreach (var user in users)
                {
                    if (user.StartsWith("&PM_"))
                    {
                        // A separate context is opened for each macro token in the list.
                        using (var db = AAM_COPIA.GetDbContext())
                        {
                            var record = db.macrosmss.Include(m => m.macrosmsitems).Where(m => m.name == user).FirstOrDefault<MacroSMSTable>();
                            if (record == null)
                            {
                                // An unknown macro is logged and contributes nothing, so the token
                                // disappears from the output.
                                log.ErrorFormat("Could not find definition of SMS Macro: {0}", user);
                            }
                            else if (null != record.macrosmsitems)
                            {
                                Boolean bItemFound = false;
                                string fallback = string.Empty;
                                foreach (var m in record.macrosmsitems)
                                {
                                    // Unlike email items, the time-range check runs first here, so
                                    // a FALLBACK item outside its window is ignored.
                                    if (m.bWithinTimeRange != null)
                                    {
                                        Use_Time_Range item = new Use_Time_Range
                                        {
                                            bWithinTimeRange = m.bWithinTimeRange.Value,
                                            StartTime = m.StartTime,
                                            EndTime = m.EndTime,
                                            Calendar = m.Calendar,
                                            bUseUtc = m.bUseUtc
                                        };

                                        if (!item.IsDateTimeOK())
                                        {
                                            continue;
                                        }
                                    }

                                    // SMS items use the EmailMacroItemOption values and the same
                                    // tier tests as email items, comparing against value_1 and
                                    // value_2.
                                    if (m.option == (int)EmailMacroItemOption.FALLBACK)
                                    {
                                        fallback = m.PhoneNumber;
                                        continue;
                                    }
                                    else if (m.option > 0)
                                    {
                                        if ((tier <= 0) && (m.option != (int)EmailMacroItemOption.TIERLESS_THAN))
                                        {
                                            continue;
                                        }

                                        switch (m.option)
                                        {
                                            case (int)EmailMacroItemOption.HIGHER_TIER_THAN:
                                                if (!m.value_1.HasValue || (tier >= m.value_1.Value))
                                                {
                                                    continue;
                                                }
                                                break;
                                            case (int)EmailMacroItemOption.EQUAL_TIER_AS:
                                                if (!m.value_1.HasValue || (tier != m.value_1.Value))
                                                {
                                                    continue;
                                                }
                                                break;
                                            case (int)EmailMacroItemOption.LOWER_TIER_THAN:
                                                if (!m.value_1.HasValue || (tier <= m.value_1.Value))
                                                {
                                                    continue;
                                                }
                                                break;
                                            case (int)EmailMacroItemOption.WITHIN_TIER_OF:
                                                if (!m.value_1.HasValue || !m.value_2.HasValue || (tier <= m.value_1.Value) || (tier >= m.value_2.Value))
                                                {
                                                    continue;
                                                }
                                                break;
                                            case (int)EmailMacroItemOption.TIERLESS_THAN:
                                                if (tier > 0)
                                                {
                                                    continue;
                                                }
                                                break;
                                        }
                                    }

                                    if (!string.IsNullOrEmpty(m.PhoneNumber))
                                    {
                                        bItemFound = true;

                                        // The duplicate check covers everything collected so far
                                        // from all tokens. bItemFound is set even when the number
                                        // was already present.
                                        if (-1 == newRecipients.IndexOf(m.PhoneNumber))
                                        {
                                            newRecipients.Add(m.PhoneNumber);
                                        }
                                    }
                                }

                                // With no number found and no fallback, the error is only logged
                                // and the macro adds nothing.
                                if (!bItemFound)
                                {
                                    if (string.IsNullOrEmpty(fallback))
                                    {
                                        log.ErrorFormat("No matching phone numbers are found for SMS Macro: {0} (Tier: {1})", user, tier);
                                    }
                                    else
                                    {
                                        if (-1 == newRecipients.IndexOf(fallback))
                                        {
                                            newRecipients.Add(fallback);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-macro entries are added without a duplicate check. The Distinct
                        // below removes repeats.
                        newRecipients.Add(user);
                    }
                }

                users = newRecipients.Distinct().ToArray();

                //We need to do this again just in case we have nested macros. 
                if (users.Any(m => m.StartsWith("&PM_")))
                {
                    // Numbers that are themselves "&PM_" tokens are expanded on the next pass.
                    users = ReplaceSMSMacroHelper(users, tier, ref recursiveLevel);
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());

                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return users;
        }

        /// <summary>
        /// Rewrites Recipients in place with every "&amp;UM_" token replaced by its stored list. No
        /// tier or importance applies here.
        /// </summary>
        public static void ReplaceUserMacro(ref string Recipients)
        {
            if (string.IsNullOrEmpty(Recipients) || (Recipients.IndexOf("&UM_") < 0))
            {
                return;
            }

            var users = Array.ConvertAll(Recipients.Split(new char[] { ',', ';' }), p => p.Trim());

            var level = 0;
            users = ReplaceUserMacroHelper(users, ref level);

            Recipients = string.Join(",", users);
        }

        /// <summary>
        /// Expands "&amp;UM_" tokens, with the same pass limit and nested recursion as the other
        /// helpers.
        /// </summary>
        private static string[] ReplaceUserMacroHelper(string[] users, ref int recursiveLevel)
        {
            try
            {
                recursiveLevel = recursiveLevel + 1;
                if (recursiveLevel >= 10)
                {
                    return users;
                }
                if (!users.Any(m => m.StartsWith("&UM_")))
                {
                    return users;
                }

                var newRecipients = new List<string>();

                foreach (var user in users)
                {
                    if (user.StartsWith("&UM_"))
                    {
                        using (var db = AAM_COPIA.GetDbContext())
                        {
                            // A user macro is a single text definition, so no child items are
                            // loaded.
                            var record = db.macrousers.Where(m => m.name == user).FirstOrDefault<MacroUserTable>();
                            if (record == null)
                            {
                                // An unknown macro is logged and dropped. A macro with an empty
                                // definition is dropped without any log entry.
                                log.ErrorFormat("Could not find definition of User Macro: {0}", user);
                            }
                            else if (!string.IsNullOrEmpty(record.definition))
                            {
                                // The definition uses the same comma or semicolon format as the
                                // input. For "a; b,,c" the kept entries are "a", "b" and "c".
                                var newUsers = Array.ConvertAll(record.definition.Split(new char[] { ',', ';' }), p => p.Trim()).ToList();

                                foreach (var newUser in newUsers)
                                {
                                    // Empty pieces are skipped, and entries already collected from
                                    // earlier tokens are not added again.
                                    if (!string.IsNullOrEmpty(newUser))
                                    {
                                        if (-1 == newRecipients.IndexOf(newUser))
                                        {
                                            newRecipients.Add(newUser);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Non-macro entries are kept as they are. Entries in a definition that
                        // start with "&UM_" are expanded on the next pass.
                        newRecipients.Add(user);
                    }
                }

                users = newRecipients.Distinct().ToArray();

                //We need to do this again just in case we have nested macros. 
                if (users.Any(m => m.StartsWith("&UM_")))
                {
                    users = ReplaceUserMacroHelper(users, ref recursiveLevel);
                }
            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());

                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return users;
        }

        /// <summary>
        /// Rewrites EventIDs in place with every "&amp;EID_" token replaced by its stored list of
        /// IDs, returning early and rejoining with commas as the recipient methods do.
        /// </summary>
        public static void ReplaceEventIDMacro(ref string EventIDs)
        {
            if (string.IsNullOrEmpty(EventIDs) || (EventIDs.IndexOf("&EID_") < 0))
            {
                return;
            }

            var list = Array.ConvertAll(EventIDs.Split(new char[] { ',', ';' }), p => p.Trim());

            var level = 0;
            list = ReplaceEventIDMacroHelper(list, ref level);

            EventIDs = string.Join(",", list);
        }

        /// <summary>
        /// The users parameter holds event IDs here. The logic matches the user-macro helper apart
        /// from the prefix and the table it reads.
        /// </summary>
        private static string[] ReplaceEventIDMacroHelper(string[] users, ref int recursiveLevel)
        {
            try
            {
                recursiveLevel = recursiveLevel + 1;
                if (recursiveLevel >= 10)
                {
                    return users;
                }
                if (!users.Any(m => m.StartsWith("&EID_")))
                {
                    return users;
                }

                var newEventIDs = new List<string>();

                foreach (var user in users)
                {
                    if (user.StartsWith("&EID_"))
                    {
                        using (var db = AAM_COPIA.GetDbContext())
                        {
                            // Lookup is by the full token, including its "&EID_" prefix.
                            var record = db.macroeventids.Where(m => m.name == user).FirstOrDefault<MacroEventIDTable>();
                            if (record == null)
                            {
                                log.ErrorFormat("Could not find definition of Event ID Macro: {0}", user);
                            }
                            else if (!string.IsNullOrEmpty(record.definition))
                            {
                                // Pieces are trimmed, empty ones are skipped, and IDs already
                                // collected are not repeated.
                                var newUsers = Array.ConvertAll(record.definition.Split(new char[] { ',', ';' }), p => p.Trim()).ToList();

                                foreach (var newUser in newUsers)
                                {
                                    if (!string.IsNullOrEmpty(newUser))
                                    {
                                        if (-1 == newEventIDs.IndexOf(newUser))
                                        {
                                            newEventIDs.Add(newUser);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        newEventIDs.Add(user);
                    }
                }

                // Distinct compares IDs as strings, so "7" and "07" both remain.
                users = newEventIDs.Distinct().ToArray();

                // An ID list that contains further "&EID_" tokens is expanded on the next pass, up
                // to the shared nine-pass limit.
                if (users.Any(m => m.StartsWith("&EID_")))
                {
                    users = ReplaceEventIDMacroHelper(users, ref recursiveLevel);
                }

            }
            catch (Exception ex)
            {
                log.FatalFormat("Unhandled Exception in {0}: {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.ExceptionToString());

                log.FatalFormat("Exception Trace: {0}", ex.StackTrace);
            }

            return users;
        }
    }
}
