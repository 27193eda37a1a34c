/*
 * Looks up monitoring rules by name in the database and converts them between OmegaRuleMarshal and
 * OmegaRuleBase, handing both directions to OmegaRuleConvert. Most of the logic is in UseEID and
 * UseMGroup. They unwrap a marshalled rule and scan its filter text for placeholder tokens
 * prefixed &EID_, &UM_ and &GM_, then return those tokens with a flag that says whether any were
 * found. Both scans go through Unwrap, which copies assemblyPrefix onto the unwrapped rule. The
 * class keeps no state between calls. The other hooks either return false, null or nothing, or
 * pass straight through to OmegaRuleConvert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BelraVio;
using DrareVel;
using TellaVo;
using RalriTor;
using GarteTra;
using LorriLix;
using System.Text.RegularExpressions;

// ############################################# please do not modify below ... #############################################
namespace DorroRen
{
    /// <summary>
    /// The class has no fields, so each method works only from its arguments. GetWrap also uses a
    /// database context that it opens and disposes within the call.
    /// </summary>
    [Serializable]
    public class Marshal : MyMarshalByRefObject, OmegaRuleMarshalInterface
    {
        /// <summary>
        /// Reads the Product value of AssemblyProductAttribute on the executing assembly, without
        /// inherited lookup. If the assembly has no such attribute, the cast yields null and
        /// reading Product throws NullReferenceException.
        /// </summary>
        public static string GetProductName()
        { return ((AssemblyProductAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyProductAttribute), false)).Product; }

        // ############################################# please do not modify above ... #############################################
        // ############################################# please set the parameter below ... #############################################

        // 根据名称获取监视规则。
        // 监视器提供了类别。（例：文件完整性监视）
        // 属于监视器的监视规则分别由名字来指定。（例：文件监视 - 超级监视A）
        public OmegaRuleMarshal GetWrap(String name, bool bCallFromEngine)
        {

            // The context is created with a null argument and disposed when the using block ends.
            // Wrap runs inside the block, so translation and wrapping finish before the context is
            // disposed.
            using (GarteTraContext db
                = PelvatraComplianceAutomator_COPIA.GetDbContext(null))
            {
                // A null result is the not-found case, and the next line turns it into an
                // exception.
                OmegaSDKRuleTable dbrule = SDKRuleMarshalExtension.GetRuleByName(db, name);
                // Throws a plain Exception whose message carries the requested name, for example
                // Rule 'X' does not exist. Callers therefore cannot tell a missing rule from other
                // failures by exception type.
                if (dbrule == null) { throw new Exception(string.Format("Rule '{0}' does not exist", name)); }
                // The database row becomes an OmegaRuleBase first and is then wrapped, so GetWrap
                // returns the same form that Wrap produces for an in-memory rule.
                OmegaRuleBase rule = SDKRuleMarshalExtension.TranslateDbObject(dbrule);
                return OmegaRuleConvert.Wrap(rule);
            }
        }

        // 获取监视规则的参数值。
        // 参数值应实装到OmegaRuleMarshal的extra_data成员变量的内部。
        // 不希望通过ui操作更改的参数，设为readonly属性。
        public void UpdateParameters(ref OmegaRuleMarshal rule) { }

        // 进行规则的SDK处理前的处理。
        public void UpdateWrapExtra(OmegaRuleMarshal rule, string machine) { return; }

        // 获取增量抓取时间参数。
        // 如果监视一览监视抓取时使用的编程，那么不要忘了附加/更新参数。
        public bool UseDelta(OmegaRuleMarshal rule) { return false; }

        // 获取规则是否需要抓取OS语言的情报。
        public bool UseLocation(OmegaRuleMarshal rule, out List<String> locations)
        {
            // 实装给rule对的assemblyPrefix的值调用方的代码抓取的项目 [使用location功能时才可以实现]。
            locations = null;
            // Callers always get false with a null list here, so they must check the return value
            // before touching locations.
            return false;
        }

        // 获取规则需要抓哪些xml节点情报（以EID_开头的soi情报）。
        public bool UseEID(OmegaRuleMarshal rule, out List<String> EIDs)
        {
            // 实装给EIDList赋值所应该包括的代码。
            EIDs = null;
            // Going through Unwrap means the rule carries assemblyPrefix. Only compliance and
            // event-log rules are inspected below; any other type reaches the final return false
            // with EIDs still null.
            OmegaRuleBase unwrapRule = Unwrap(rule);
            if (unwrapRule is OmegaSDKRuleWindowsCompliance)
            {
                OmegaSDKRuleWindowsCompliance compliance = unwrapRule as OmegaSDKRuleWindowsCompliance;
                // From here on EIDs is non-null even when nothing is found, so a false return for
                // this rule type comes with an empty list.
                EIDs = new List<string>();
                //------ id
                if (!string.IsNullOrEmpty(compliance.archive_event_id))
                {
                    // The event id text is tokenized by IdFilter.Split. Only tokens naming an
                    // &EID_ placeholder are kept, and any other token is ignored.
                    string[] ids = IdFilter.Split(compliance.archive_event_id);
                    foreach (string id in ids)
                    {
                        if (id.StartsWith("&EID_"))
                        {
                            EIDs.Add(id);
                        }
                        else if (id.StartsWith("-&EID_"))
                        {
                            // A token with a leading minus sign still names a placeholder.
                            // Substring(1) drops the sign, so -&EID_X is added as &EID_X, exactly
                            // like the plain form.
                            EIDs.Add(id.Substring(1));
                        }
                    }
                }
                //------ user
                if (compliance.archive_event_user_if_condition.HasValue)
                {
                    // IntOrNull2Enum maps the stored value to TextCondition, falling back to
                    // MATCH. The four text conditions share one branch, and any other condition
                    // contributes nothing.
                    switch (compliance.archive_event_user_if_condition.IntOrNull2Enum(TextCondition.MATCH))
                    {
                        case TextCondition.STARTS_WITH:
                        case TextCondition.CONTAINS:
                        case TextCondition.ENDS_WITH:
                        case TextCondition.MATCH:
                            string[] users;
                            // A value containing a newline is treated as one entry per line.
                            // Otherwise it is a comma list in which a backslash-escaped comma
                            // stays inside its entry.
                            if (compliance.archive_event_user.IndexOf('\n') >= 0)
                            {
                                users = compliance.archive_event_user.ParseStringByNewLine();
                            }
                            else
                            {
                                // The lookbehind splits only on commas not preceded by a
                                // backslash, and the backslash is kept. For example, '&UM_a, x\,y,
                                // &UM_b' becomes '&UM_a', 'x\,y' and '&UM_b' after trimming.
                                Regex regex = new Regex(@"(?<!\\),");
                                users = regex.Split(compliance.archive_event_user).Select(m => { return m.Trim(); }).ToArray();
                            }
                            // Only entries starting with &UM_ survive, so the example above yields
                            // &UM_a and &UM_b. Trim runs only on the comma path, so newline
                            // entries are tested exactly as ParseStringByNewLine returns them.
                            users = users.Where(m => m.StartsWith("&UM_")).ToArray();
                            EIDs.AddRange(users);
                            break;
                        default: break;
                    }
                }
                //------ if_source
                if (compliance.archive_event_source_if_condition.HasValue)
                {
                    // The source, category, message and logon-who filters below repeat the user
                    // logic field by field: the same condition gate, the same split rules and the
                    // same &UM_ filter.
                    switch (compliance.archive_event_source_if_condition.IntOrNull2Enum(TextCondition.MATCH))
                    {
                        case TextCondition.STARTS_WITH:
                        case TextCondition.CONTAINS:
                        case TextCondition.ENDS_WITH:
                        case TextCondition.MATCH:
                            string[] sources;
                            if (compliance.archive_event_source.IndexOf('\n') >= 0)
                            {
                                sources = compliance.archive_event_source.ParseStringByNewLine();
                            }
                            else
                            {
                                Regex regex = new Regex(@"(?<!\\),");
                                sources = regex.Split(compliance.archive_event_source).Select(m => { return m.Trim(); }).ToArray();
                            }
                            sources = sources.Where(m => m.StartsWith("&UM_")).ToArray();
                            EIDs.AddRange(sources);
                            break;
                        default: break;
                    }
                }
                //------ if_category
                if (compliance.archive_event_category_if_condition.HasValue)
                {
                    switch (compliance.archive_event_category_if_condition.IntOrNull2Enum(TextCondition.MATCH))
                    {
                        case TextCondition.STARTS_WITH:
                        case TextCondition.CONTAINS:
                        case TextCondition.ENDS_WITH:
                        case TextCondition.MATCH:
                            string[] categories;
                            if (compliance.archive_event_category.IndexOf('\n') >= 0)
                            {
                                categories = compliance.archive_event_category.ParseStringByNewLine();
                            }
                            else
                            {
                                Regex regex = new Regex(@"(?<!\\),");
                                categories = regex.Split(compliance.archive_event_category).Select(m => { return m.Trim(); }).ToArray();
                            }
                            categories = categories.Where(m => m.StartsWith("&UM_")).ToArray();
                            EIDs.AddRange(categories);
                            break;
                        default: break;
                    }
                }
                //------ if_message
                if (compliance.archive_event_message_if_condition.HasValue)
                {
                    switch (compliance.archive_event_message_if_condition.IntOrNull2Enum(TextCondition.MATCH))
                    {
                        case TextCondition.STARTS_WITH:
                        case TextCondition.CONTAINS:
                        case TextCondition.ENDS_WITH:
                        case TextCondition.MATCH:
                            string[] messages;
                            if (compliance.archive_event_message.IndexOf('\n') >= 0)
                            {
                                messages = compliance.archive_event_message.ParseStringByNewLine();
                            }
                            else
                            {
                                Regex regex = new Regex(@"(?<!\\),");
                                messages = regex.Split(compliance.archive_event_message).Select(m => { return m.Trim(); }).ToArray();
                            }
                            messages = messages.Where(m => m.StartsWith("&UM_")).ToArray();
                            EIDs.AddRange(messages);
                            break;
                        default: break;
                    }
                }
                //------ if_exclude_logon_who
                if (compliance.exclude_logon_who_if_condition.HasValue)
                {
                    // Logon-who exclusion text takes the same path, so its &UM_ entries land in
                    // the same list as the other filters' tokens.
                    switch (compliance.exclude_logon_who_if_condition.IntOrNull2Enum(TextCondition.MATCH))
                    {
                        case TextCondition.STARTS_WITH:
                        case TextCondition.CONTAINS:
                        case TextCondition.ENDS_WITH:
                        case TextCondition.MATCH:
                            string[] who;
                            if (compliance.exclude_logon_who.IndexOf('\n') >= 0)
                            {
                                who = compliance.exclude_logon_who.ParseStringByNewLine();
                            }
                            else
                            {
                                Regex regex = new Regex(@"(?<!\\),");
                                who = regex.Split(compliance.exclude_logon_who).Select(m => { return m.Trim(); }).ToArray();
                            }
                            who = who.Where(m => m.StartsWith("&UM_")).ToArray();
                            EIDs.AddRange(who);
                            break;
                        default: break;
                    }
                }
                //------ if_advanced_exclude
                if (!string.IsNullOrEmpty(compliance.advanced_exclude_filter))
                {
                    // The advanced text is scanned for every &UM_ occurrence rather than split.
                    // The pattern allows letters, digits and underscores, so '(&UM_x1 or &UM_y)'
                    // yields &UM_x1 and &UM_y, and a bare '&UM_' also matches.
                    List<string> advancedEIDs = Regex.Matches(compliance.advanced_exclude_filter, "&UM_[a-zA-Z0-9_]*").Cast<Match>().Select(m => m.Value).ToList();
                    EIDs.AddRange(advancedEIDs);
                }
                // Returns true only when at least one token was gathered. Tokens are appended in
                // scan order, and duplicates are kept.
                return EIDs.Count > 0;
            }
            else if (unwrapRule is OmegaSDKRuleWindowsEventLog)
            {
                OmegaSDKRuleWindowsEventLog eventLog = unwrapRule as OmegaSDKRuleWindowsEventLog;
                EIDs = new List<string>();
                //--------- eid
                string[] ids = IdFilter.Split(eventLog.event_id);
                foreach (string id in ids)
                {
                    if (id.StartsWith("&EID_"))
                    {
                        EIDs.Add(id);
                    }
                    else if (id.StartsWith("-&EID_"))
                    {
                        EIDs.Add(id.Substring(1));
                    }
                }
                // filter_option selects the mode. A value of 0 reads the individual text filters,
                // 1 scans advanced_filter, and any other value keeps only the event_id tokens.
                if (eventLog.filter_option == 0)
                {
                    //------ if_user
                    if (eventLog.event_user_if_condition.HasValue)
                    {
                        // Same per-field pattern as the compliance branch: the condition must be
                        // set and be a text condition, then the value is split by newline or
                        // unescaped comma and only &UM_ entries are kept.
                        switch (eventLog.event_user_if_condition.IntOrNull2Enum(TextCondition.MATCH))
                        {
                            case TextCondition.STARTS_WITH:
                            case TextCondition.CONTAINS:
                            case TextCondition.ENDS_WITH:
                            case TextCondition.MATCH:
                                string[] users;
                                if (eventLog.event_user.IndexOf('\n') >= 0)
                                {
                                    users = eventLog.event_user.ParseStringByNewLine();
                                }
                                else
                                {
                                    Regex regex = new Regex(@"(?<!\\),");
                                    users = regex.Split(eventLog.event_user).Select(m => { return m.Trim(); }).ToArray();
                                }
                                users = users.Where(m => m.StartsWith("&UM_")).ToArray();
                                EIDs.AddRange(users);
                                break;
                            default: break;
                        }
                    }
                    //------ if_user
                    if (eventLog.event_user_if_condition.HasValue)
                    {
                        switch (eventLog.event_user_if_condition.IntOrNull2Enum(TextCondition.MATCH))
                        {
                            case TextCondition.STARTS_WITH:
                            case TextCondition.CONTAINS:
                            case TextCondition.ENDS_WITH:
                            case TextCondition.MATCH:
                                string[] users;
                                if (eventLog.event_user.IndexOf('\n') >= 0)
                                {
                                    users = eventLog.event_user.ParseStringByNewLine();
                                }
                                else
                                {
                                    Regex regex = new Regex(@"(?<!\\),");
                                    users = regex.Split(eventLog.event_user).Select(m => { return m.Trim(); }).ToArray();
                                }
                                users = users.Where(m => m.StartsWith("&UM_")).ToArray();
                                EIDs.AddRange(users);
                                break;
                            default: break;
                        }
                    }
                    //------ if_source
                    if (eventLog.event_source_if_condition.HasValue)
                    {
                        switch (eventLog.event_source_if_condition.IntOrNull2Enum(TextCondition.MATCH))
                        {
                            case TextCondition.STARTS_WITH:
                            case TextCondition.CONTAINS:
                            case TextCondition.ENDS_WITH:
                            case TextCondition.MATCH:
                                string[] sources;
                                if (eventLog.event_source.IndexOf('\n') >= 0)
                                {
                                    sources = eventLog.event_source.ParseStringByNewLine();
                                }
                                else
                                {
                                    Regex regex = new Regex(@"(?<!\\),");
                                    sources = regex.Split(eventLog.event_source).Select(m => { return m.Trim(); }).ToArray();
                                }
                                sources = sources.Where(m => m.StartsWith("&UM_")).ToArray();
                                EIDs.AddRange(sources);
                                break;
                            default: break;
                        }
                    }
                    //------ if_category
                    if (eventLog.event_category_if_condition.HasValue)
                    {
                        switch (eventLog.event_category_if_condition.IntOrNull2Enum(TextCondition.MATCH))
                        {
                            case TextCondition.STARTS_WITH:
                            case TextCondition.CONTAINS:
                            case TextCondition.ENDS_WITH:
                            case TextCondition.MATCH:
                                string[] categories;
                                if (eventLog.event_category.IndexOf('\n') >= 0)
                                {
                                    categories = eventLog.event_category.ParseStringByNewLine();
                                }
                                else
                                {
                                    Regex regex = new Regex(@"(?<!\\),");
                                    categories = regex.Split(eventLog.event_category).Select(m => { return m.Trim(); }).ToArray();
                                }
                                categories = categories.Where(m => m.StartsWith("&UM_")).ToArray();
                                EIDs.AddRange(categories);
                                break;
                            default: break;
                        }
                    }
                    //------ if_message
                    if (eventLog.event_message_if_condition.HasValue)
                    {
                        switch (eventLog.event_message_if_condition.IntOrNull2Enum(TextCondition.MATCH))
                        {
                            case TextCondition.STARTS_WITH:
                            case TextCondition.CONTAINS:
                            case TextCondition.ENDS_WITH:
                            case TextCondition.MATCH:
                                string[] messages;
                                if (eventLog.event_message.IndexOf('\n') >= 0)
                                {
                                    messages = eventLog.event_message.ParseStringByNewLine();
                                }
                                else
                                {
                                    Regex regex = new Regex(@"(?<!\\),");
                                    messages = regex.Split(eventLog.event_message).Select(m => { return m.Trim(); }).ToArray();
                                }
                                messages = messages.Where(m => m.StartsWith("&UM_")).ToArray();
                                EIDs.AddRange(messages);
                                break;
                            default: break;
                        }
                    }
                    //------ if_user_data
                    if (eventLog.user_data_index > 0 && eventLog.user_data_if_condition.HasValue)
                    {
                        // The user-data filter needs a positive user_data_index as well as a set
                        // condition. An index of 0 skips it even when user_data has text.
                        switch (eventLog.user_data_if_condition.IntOrNull2Enum(TextCondition.MATCH))
                        {
                            case TextCondition.STARTS_WITH:
                            case TextCondition.CONTAINS:
                            case TextCondition.ENDS_WITH:
                            case TextCondition.MATCH:
                                string[] userdate;
                                if (eventLog.user_data.IndexOf('\n') >= 0)
                                {
                                    userdate = eventLog.user_data.ParseStringByNewLine();
                                }
                                else
                                {
                                    Regex regex = new Regex(@"(?<!\\),");
                                    userdate = regex.Split(eventLog.user_data).Select(m => { return m.Trim(); }).ToArray();
                                }
                                userdate = userdate.Where(m => m.StartsWith("&UM_")).ToArray();
                                EIDs.AddRange(userdate);
                                break;
                            default: break;
                        }
                    }
                    // Returns after the basic filters; advanced_filter is not read in this mode.
                    return EIDs.Count > 0;
                }
                else if (eventLog.filter_option == 1)
                {
                    if (!string.IsNullOrEmpty(eventLog.advanced_filter))
                    {
                        // The three scans run one after another. The list therefore holds all
                        // &EID_ matches, then all &UM_ matches, then all &GM_ matches, rather than
                        // following text order; for example, '&UM_u or &EID_e' gives &EID_e and
                        // then &UM_u.
                        List<string> AdvEIDlist = Regex.Matches(eventLog.advanced_filter, "&EID_[a-zA-Z0-9_]*").Cast<Match>().Select(m => m.Value).ToList();
                        EIDs.AddRange(AdvEIDlist);
                        List<string> AdvUserIdlist = Regex.Matches(eventLog.advanced_filter, "&UM_[a-zA-Z0-9_]*").Cast<Match>().Select(m => m.Value).ToList();
                        EIDs.AddRange(AdvUserIdlist);
                        List<string> AdvGroupIdlist = Regex.Matches(eventLog.advanced_filter, "&GM_[a-zA-Z0-9_]*").Cast<Match>().Select(m => m.Value).ToList();
                        EIDs.AddRange(AdvGroupIdlist);
                        return EIDs.Count > 0;
                    }
                    // With an empty advanced filter, the result depends only on the event_id
                    // tokens collected before the mode check.
                    return EIDs.Count > 0;
                }
                else//anonym
                {
                    return EIDs.Count > 0;//no eid's to collect
                }
            }
            // Reached only for rule types other than the two handled above, with EIDs left null.
            return false;

        }
        // 获取规则需要抓哪些MGroup情报（以&GM_开头的Mgroup）。
        public bool UseMGroup(OmegaRuleMarshal rule, out List<String> groups)
        {
            // 实装给MGroupList赋值所应该包括的代码。
            groups = null;
            // Only compliance rules supply group names here; every other type returns false with
            // groups null.
            OmegaRuleBase unwrapRule = Unwrap(rule);
            if (unwrapRule is OmegaSDKRuleWindowsCompliance)
            {
                OmegaSDKRuleWindowsCompliance compliance = unwrapRule as OmegaSDKRuleWindowsCompliance;
                // A null or empty exclude_logon_where means there are no groups to collect.
                if (string.IsNullOrEmpty(compliance.exclude_logon_where))
                    return false;

                // Splits on every comma, with no escape handling and no prefix filter, unlike
                // UseEID. For example, ' G1 , G2' gives G1 and G2, while 'G1,,G2' also yields an
                // empty entry, and the method still returns true.
                groups = Array.ConvertAll(compliance.exclude_logon_where.Split(','), p => p.Trim()).ToList();
                return true;
            }
            return false;
        }

        // 进行SDK处理后的处理。
        public void HandleResExtra(string machine, string json) { }

        // 将Json文本变换为OmegaRuleBase。
        // 必要不是最新规则的情况下，与golbal规则应在SDK端实施转换。
        public OmegaRuleBase ConvertWrap(string type, string json)
        {
            // The type name and JSON go straight to OmegaRuleConvert.Convertwrap; nothing is
            // checked or adjusted here.
            return OmegaRuleConvert.Convertwrap(type, json);
        }

        // 将OmegaRuleBase变换为OmegaRuleMarshal。
        public OmegaRuleMarshal Wrap(OmegaRuleBase rule)
        {
            // This is the same conversion GetWrap applies to a rule loaded from the database.
            return OmegaRuleConvert.Wrap(rule);
        }

        // 将OmegaRuleMarshal变换为OmegaRuleBase。
        // 必要不是最新规则的情况下，与extra规则应在SDK端实施转换。
        public OmegaRuleBase Unwrap(OmegaRuleMarshal rule)
        {
            // The converter's result is dereferenced on the next line, so a null from
            // OmegaRuleConvert.Unwrap would throw here.
            OmegaRuleBase rulebase = OmegaRuleConvert.Unwrap(rule);
            // Copies assemblyPrefix from the marshalled rule onto the result. UseEID and UseMGroup
            // unwrap through this method, so the rule objects they inspect carry the caller's
            // prefix.
            rulebase.assemblyPrefix = rule.assemblyPrefix;
            return rulebase;
        }
    }
}
