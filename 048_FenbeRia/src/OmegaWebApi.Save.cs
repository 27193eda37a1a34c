/*
 * Saves a rule object to the database, either as a new row or as an update of the row with the
 * same name. Save picks a type-specific method by testing the rule's runtime type. Each of those
 * methods opens a context with the caller's audit user and looks the name up. It rejects a
 * duplicate on insert or a type mismatch on update. It then either updates the existing row
 * through PelvatraOmegaforMicrosoft365_COPIA.Update or builds a new table object and adds it, and
 * returns the uuid of the saved row.
 */
namespace FenbeRia
{
	using System;
	using System.Collections.Generic;
	using DrareVel;
    using TellaVo;
    using IxsaTo;
    using System.Linq.Expressions;
    using RalriTor;
    using System.Linq;
    using WelriNia;
    using SelveLor;

    public partial class OmegaWebApi :
		DrareVel.MyMarshalByRefObject
        , TellaVo.OmegaWebApiInterface
    {
        /// <summary>
        /// The branches are tested top to bottom and the first match wins, so if one rule type
        /// derives from another, the derived type's test has to come first. A null rule matches
        /// none of the tests and ends in the Not implemented error, like any type not listed here.
        /// </summary>
        public Guid Save(OmegaRuleBase rule, bool insert, OmegaDbAuditUser auditUser)
        {
            // Each branch tests with is and then casts with as, so the cast cannot yield null once
            // its test has passed.
            if (rule is OmegaBaselineRulePS)
            {
                return this.SavePSRule(rule as OmegaBaselineRulePS, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleTeamStorUsage)
            {
                return this.SaveTeamStorUsageRule(rule as OmegaSDKRuleTeamStorUsage, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleOneDriveUsage)
            {
                return this.SaveOneDriveUsageRule(rule as OmegaSDKRuleOneDriveUsage, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleSPUrlSize)
            {
                return this.SaveSPUrlSizeRule(rule as OmegaSDKRuleSPUrlSize, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleSPSiteChange)
            {
                return this.SaveSPSiteChangeRule(rule as OmegaSDKRuleSPSiteChange, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleSPSiteSize)
            {
                return this.SaveSPSiteSizeRule(rule as OmegaSDKRuleSPSiteSize, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleSPSiteHealth)
            {
                return this.SaveSPSiteHealthRule(rule as OmegaSDKRuleSPSiteHealth, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleMailRoundTrip)
            {
                return this.SaveMailRoundTripRule(rule as OmegaSDKRuleMailRoundTrip, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleMailboxItem)
            {
                return this.SaveMailboxItemRule(rule as OmegaSDKRuleMailboxItem, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleMailboxSize)
            {
                return this.SaveMailboxSizeRule(rule as OmegaSDKRuleMailboxSize, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleMailboxInactive)
            {
                return this.SaveMailboxInactiveRule(rule as OmegaSDKRuleMailboxInactive, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleMessageCenter)
            {
                return this.SaveMessageCenterRule(rule as OmegaSDKRuleMessageCenter, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleServiceHealth)
            {
                return this.SaveServiceHealthRule(rule as OmegaSDKRuleServiceHealth, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleExpiringLicense)
            {
                return this.SaveExpiringLicenseRule(rule as OmegaSDKRuleExpiringLicense, insert, auditUser);
            }
            else if (rule is OmegaSDKRuleServiceConnectivity)
            {
                return this.SaveServiceConnectivityRule(rule as OmegaSDKRuleServiceConnectivity, insert, auditUser);
            }
            else
            {
                throw new MyUserException("Not implemented");
            }
        }   
        
        /// <summary>
        /// Saves an OmegaBaselineRulePS rule together with its parameter rows. With insert true, an
        /// existing name is an error. With insert false, a missing name falls through to the insert
        /// branch, so false works as insert-or-update. The using block disposes the context on
        /// every path.
        /// </summary>
        private Guid SavePSRule(OmegaBaselineRulePS rule, bool insert, OmegaDbAuditUser auditUser)
        {
            Guid result;
            using (PriveRa.PriveRaContext context = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(this.GetDbAuditUser(auditUser)))
            {
                OmegaSDKRuleTable sdkRule;
                try 
                { 
                    // The lookup is by name only, so the name is what ties the rule object to its
                    // stored row. The bare rethrow passes any lookup exception up unchanged.
                    sdkRule = context.GetRuleByName(rule.name); 
                } 
                catch 
                { 
                    throw; 
                }
                if (insert && sdkRule != null)
                {
                    // The duplicate check applies only when insert is true; an update of an
                    // existing name goes on to the type check.
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }
                if (sdkRule != null)
                {
                    // The stored row must already be of the PS table type, so an update cannot
                    // change a rule's stored type.
                    if (!(sdkRule is RalriTor.OmegaSDKRulePSTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    // The lambda holds the field changes, and the predicate picks the row by the
                    // same name used for the lookup. The returned count is checked, and zero or
                    // less is raised as a user error.
                    if (PelvatraOmegaforMicrosoft365_COPIA.Update<RalriTor.OmegaSDKRulePSTable, OmegaSDKRuleTable>(
                        context,
                        (PriveRa.PriveRaContext ctx, RalriTor.OmegaSDKRulePSTable rc) =>
                        {
                            // Fields shared by all rule types are assigned first, then the
                            // PS-specific ones.
                            rc.AssignOmegaRuleBaseTable(rule);
                            // From OmegaBaselineRulePS 
                            rc.timeout = rule.timeout; 
                            rc.broken_if_timeout = rule.broken_if_timeout; 
                            rc.script = rule.script;
                            rc.pre_script = rule.pre_script;
                            rc.title = rule.title;
                            rc.hide_script = rule.hide_script;
							rc.pre_script = rule.pre_script;
							// Existing parameter rows are marked Deleted through the outer context
							// before the collection is replaced. The ToList copy keeps the loop
							// off the collection that those deletions can change.
							if (rc.omegasdkrulepsparams != null)
							{
								foreach (var pm in rc.omegasdkrulepsparams.ToList())
								{
									context.Entry(pm).State = System.Data.Entity.EntityState.Deleted;
								}
							}
							// A null parameter list leaves the rule with no parameter rows.
							// Otherwise each incoming parameter becomes a new row, so an update
							// rewrites the full set rather than merging it.
							if (rule.parameters == null)
							{
								rc.omegasdkrulepsparams = null;
							}
							else
							{
								// A fresh list replaces the navigation collection instead of
								// clearing it, because the old rows were already marked deleted
								// above.
								rc.omegasdkrulepsparams = new List<RalriTor.OmegaSDKRulePSParamTable>();
								foreach (var pms in rule.parameters)
								{
									RalriTor.OmegaSDKRulePSParamTable param = new RalriTor.OmegaSDKRulePSParamTable();
									param.name = pms.name;
									param.value = pms.value;
									param.type = pms.type;
									rc.omegasdkrulepsparams.Add(param);
								}
                            }
                        },
                        m => m.name == rule.name,
                        this.GetDbAuditUser(auditUser),
                        false) <= 0)
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }
                    // An update keeps the existing row's uuid, and that is what the caller gets
                    // back.
                    result = sdkRule.uuid;
                }
                else
                {
                    // No stored row exists here, either because insert was requested or because
                    // insert was false and the name was not found.
                    RalriTor.OmegaSDKRulePSTable insertSDKRule = new RalriTor.OmegaSDKRulePSTable
                                            { 
                                                name = rule.name,
                                                timeout = rule.timeout,
                                                broken_if_timeout = rule.broken_if_timeout,
                                                script = rule.script,
                                                title = rule.title,
                                                hide_script = rule.hide_script,
                                                pre_script = rule.pre_script
                                            };
                    // Shared base fields are assigned after the object initializer has set the
                    // PS-specific ones.
                    insertSDKRule.AssignOmegaRuleBaseTable(rule);
                    // Parameters are built the same way as in the update branch, but there are no
                    // old rows to remove here.
                    if (rule.parameters == null)
                    {
                        insertSDKRule.omegasdkrulepsparams = null;
                    }
                    else
                    {
                        insertSDKRule.omegasdkrulepsparams = new List<RalriTor.OmegaSDKRulePSParamTable>();
                        foreach (var pms in rule.parameters)
                        {
                            RalriTor.OmegaSDKRulePSParamTable param = new RalriTor.OmegaSDKRulePSParamTable();
                            param.name = pms.name;
                            param.value = pms.value;
							param.type = pms.type;
							insertSDKRule.omegasdkrulepsparams.Add(param);
                        }
                    }
                    // Add returns a count; zero or less is raised as a user error, and no uuid is
                    // returned.
                    if (PelvatraOmegaforMicrosoft365_COPIA.Add<RalriTor.OmegaSDKRulePSTable>(context, insertSDKRule, this.GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }
                    // The uuid is read from the added object after Add returns.
                    result = insertSDKRule.uuid;
                }
            }
            return result;
        }
 
        /// <summary>
        /// Saves an OmegaSDKRuleTeamStorUsage rule with its level values, unit and team filter
        /// fields, using the same insert, duplicate and type checks as SavePSRule. The context is
        /// released in a finally block instead of a using block, which disposes it the same way
        /// when a check throws.
        /// </summary>
        private Guid SaveTeamStorUsageRule(OmegaSDKRuleTeamStorUsage rule, bool insert, OmegaDbAuditUser auditUser)
        {
            Guid result;
            // The context is created outside the try, so if GetDbContext throws, there is nothing
            // to dispose.
            PriveRa.PriveRaContext context = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(this.GetDbAuditUser(auditUser));
			try
			{
				OmegaSDKRuleTable sdkRule;
                try { sdkRule = context.GetRuleByName(rule.name); } catch { throw; }
                if (insert && sdkRule != null)
                {
                    // As in the other save methods, insert true with an existing name is rejected
                    // before anything is written.
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }
                if (sdkRule != null)
                {
                    if (!(sdkRule is PriveRa.Models.OmegaSDKRuleTeamStorUsageTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    if (PelvatraOmegaforMicrosoft365_COPIA.Update<PriveRa.Models.OmegaSDKRuleTeamStorUsageTable, OmegaSDKRuleTable>(
                        context,
                        (PriveRa.PriveRaContext ctx, PriveRa.Models.OmegaSDKRuleTeamStorUsageTable rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            // The level values and unit are copied, then the three team filter
                            // fields.
                            rc.acceptable_operation = rule.acceptable_operation; 
                            rc.approaching_limit = rule.approaching_limit;
                            rc.at_limit = rule.at_limit;
                            rc.exceed_limit = rule.exceed_limit;
                            rc.major_overload = rule.major_overload;
                            rc.unit = rule.unit;
                            rc.team = rule.team;
                            rc.team_include = rule.team_include;
                            rc.team_use_regexp = rule.team_use_regexp;
                        },
                        m => m.name == rule.name,
                        this.GetDbAuditUser(auditUser),
                        false) <= 0)
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }
                    result = sdkRule.uuid;
                }
                else
                {
                    // The insert builds the same field set as the update lambda, so a field added
                    // to one must be added to the other.
                    PriveRa.Models.OmegaSDKRuleTeamStorUsageTable insertSDKRule = new PriveRa.Models.OmegaSDKRuleTeamStorUsageTable
                                            { 
                                                name = rule.name,
                                                acceptable_operation = rule.acceptable_operation ,
                                                approaching_limit = rule.approaching_limit,
                                                at_limit = rule.at_limit,
                                                exceed_limit = rule.exceed_limit,
                                                major_overload = rule.major_overload,
                                                unit = rule.unit,
                                                team = rule.team,
                                                team_include = rule.team_include,
                                                team_use_regexp = rule.team_use_regexp
                        };
                    insertSDKRule.AssignOmegaRuleBaseTable(rule);
                    // The audit user is converted again for Add, as it was for the context.
                    if (PelvatraOmegaforMicrosoft365_COPIA.Add<PriveRa.Models.OmegaSDKRuleTeamStorUsageTable>(context, insertSDKRule, this.GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }
                    result = insertSDKRule.uuid;
                }
                // Returning inside the try still runs the finally block, so the context is
                // disposed after result is set.
                return result;
            }
            finally
            {
                if (context != null)
                {
                    context.Dispose();
                }
            }
        }

        /// <summary>
        /// Saves an OmegaSDKRuleOneDriveUsage rule. It matches the team storage method except that
        /// the filter fields are user, user_include and user_use_regexp, and the context is held in
        /// a using block.
        /// </summary>
        private Guid SaveOneDriveUsageRule(OmegaSDKRuleOneDriveUsage rule, bool insert, OmegaDbAuditUser auditUser)
        {
            Guid result;
            using (PriveRa.PriveRaContext context = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(this.GetDbAuditUser(auditUser)))
            {
				OmegaSDKRuleTable sdkRule;
                // A lookup exception propagates, and the using block still disposes the context.
                try { sdkRule = context.GetRuleByName(rule.name); } catch { throw; }
                if (insert && sdkRule != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }
                if (sdkRule != null)
                {
                    // A rule of another type stored under this name blocks the update instead of
                    // being overwritten.
                    if (!(sdkRule is PriveRa.Models.OmegaSDKRuleOneDriveUsageTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    if (PelvatraOmegaforMicrosoft365_COPIA.Update<PriveRa.Models.OmegaSDKRuleOneDriveUsageTable, OmegaSDKRuleTable>(
                        context,
                        (PriveRa.PriveRaContext ctx, PriveRa.Models.OmegaSDKRuleOneDriveUsageTable rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.acceptable_operation = rule.acceptable_operation; 
                            rc.approaching_limit = rule.approaching_limit;
                            rc.at_limit = rule.at_limit;
                            rc.exceed_limit = rule.exceed_limit;
                            rc.major_overload = rule.major_overload;
                            rc.unit = rule.unit;
                            rc.user = rule.user;
                            rc.user_include = rule.user_include;
                            rc.user_use_regexp = rule.user_use_regexp;
                        },
                        m => m.name == rule.name,
                        this.GetDbAuditUser(auditUser),
                        false) <= 0)
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }
                    // As in the other update branches, the caller gets the existing uuid back.
                    result = sdkRule.uuid;
                }
                else
                {
                    // A missing name with insert false also lands here, so saving with insert
                    // false can create the rule.
                    PriveRa.Models.OmegaSDKRuleOneDriveUsageTable insertSDKRule = new PriveRa.Models.OmegaSDKRuleOneDriveUsageTable
                                            { 
                                                name = rule.name,
                                                acceptable_operation = rule.acceptable_operation ,
                                                approaching_limit = rule.approaching_limit,
                                                at_limit = rule.at_limit,
                                                exceed_limit = rule.exceed_limit,
                                                major_overload = rule.major_overload,
                                                unit = rule.unit,
                                                user = rule.user,
                                                user_include = rule.user_include,
                                                user_use_regexp = rule.user_use_regexp
                                            };
                    insertSDKRule.AssignOmegaRuleBaseTable(rule);
                    if (PelvatraOmegaforMicrosoft365_COPIA.Add<PriveRa.Models.OmegaSDKRuleOneDriveUsageTable>(context, insertSDKRule, this.GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }
                    result = insertSDKRule.uuid;
                }
            }
            // result is set on both branches before the using block ends; every other path leaves
            // by an exception.
            return result;
        }

        /// <summary>
        /// Saves an OmegaSDKRuleSPUrlSize rule. It has the same levels and unit as the usage rules
        /// plus include_personal_sites, site_url and the url filter fields, with the usual name
        /// lookup, duplicate and type checks.
        /// </summary>
        private Guid SaveSPUrlSizeRule(OmegaSDKRuleSPUrlSize rule, bool insert, OmegaDbAuditUser auditUser)
        {
            Guid result;
            using (PriveRa.PriveRaContext context = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(this.GetDbAuditUser(auditUser)))
            {
				OmegaSDKRuleTable sdkRule;
                try { sdkRule = context.GetRuleByName(rule.name); } catch { throw; }
                if (insert && sdkRule != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }
                if (sdkRule != null)
                {
                    if (!(sdkRule is PriveRa.Models.OmegaSDKRuleSPUrlSizeTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    // The type arguments are the concrete table type and the base rule table, the
                    // same pair as the lookup's result type and the type test above.
                    if (PelvatraOmegaforMicrosoft365_COPIA.Update<PriveRa.Models.OmegaSDKRuleSPUrlSizeTable, OmegaSDKRuleTable>(
                        context,
                        (PriveRa.PriveRaContext ctx, PriveRa.Models.OmegaSDKRuleSPUrlSizeTable rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            rc.acceptable_operation = rule.acceptable_operation; 
                            rc.approaching_limit = rule.approaching_limit;
                            rc.at_limit = rule.at_limit;
                            rc.exceed_limit = rule.exceed_limit;
                            rc.major_overload = rule.major_overload;
                            rc.unit = rule.unit;
                            rc.include_personal_sites = rule.include_personal_sites;
                            rc.site_url = rule.site_url;
                            rc.url_include = rule.url_include;
                            rc.url_use_regexp = rule.url_use_regexp;
                        },
                        m => m.name == rule.name,
                        this.GetDbAuditUser(auditUser),
                        false) <= 0)
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }
                    // An update returns the uuid the row already had.
                    result = sdkRule.uuid;
                }
                else
                {
                    // Both branches copy the same ten type-specific fields; keep them in step when
                    // fields change.
                    PriveRa.Models.OmegaSDKRuleSPUrlSizeTable insertSDKRule = new PriveRa.Models.OmegaSDKRuleSPUrlSizeTable
                                            { 
                                                name = rule.name,
                                                acceptable_operation = rule.acceptable_operation ,
                                                approaching_limit = rule.approaching_limit,
                                                at_limit = rule.at_limit,
                                                exceed_limit = rule.exceed_limit,
                                                major_overload = rule.major_overload,
                                                unit = rule.unit,
                                                include_personal_sites = rule.include_personal_sites,
                                                site_url = rule.site_url,
                                                url_include = rule.url_include,
                                                url_use_regexp = rule.url_use_regexp
                            };
                    insertSDKRule.AssignOmegaRuleBaseTable(rule);
                    // A count of zero or less from Add is raised as a user error.
                    if (PelvatraOmegaforMicrosoft365_COPIA.Add<PriveRa.Models.OmegaSDKRuleSPUrlSizeTable>(context, insertSDKRule, this.GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }
                    result = insertSDKRule.uuid;
                }
            }
            return result;
        }


        /// <summary>
        /// Saves an OmegaSDKRuleSPSiteChange rule, which has no level values. It stores the site,
        /// root path, recursive flag, object name filter fields, the check_folder, test_exist and
        /// test_change switches, and change_in_past_minutes.
        /// </summary>
        private Guid SaveSPSiteChangeRule(OmegaSDKRuleSPSiteChange rule, bool insert, OmegaDbAuditUser auditUser)
        {
            Guid result;
            using (PriveRa.PriveRaContext context = PelvatraOmegaforMicrosoft365_COPIA.GetDbContext(this.GetDbAuditUser(auditUser)))
            {
				OmegaSDKRuleTable sdkRule;
                // This is the same lookup-by-name step as in the other save methods; the duplicate
                // check below depends on it returning null for an unknown name.
                try { sdkRule = context.GetRuleByName(rule.name); } catch { throw; }
                if (insert && sdkRule != null)
                {
                    throw new MyUserException("Duplicated rule name '{0}'", rule.name);
                }
                if (sdkRule != null)
                {
                    if (!(sdkRule is PriveRa.Models.OmegaSDKRuleSPSiteChangeTable))
                    {
                        throw new MyUserException("Rule type does not match existing record");
                    }
                    if (PelvatraOmegaforMicrosoft365_COPIA.Update<PriveRa.Models.OmegaSDKRuleSPSiteChangeTable, OmegaSDKRuleTable>(
                        context,
                        (PriveRa.PriveRaContext ctx, PriveRa.Models.OmegaSDKRuleSPSiteChangeTable rc) =>
                        {
                            rc.AssignOmegaRuleBaseTable(rule);
                            // Shared base fields come first, then the ten site-change fields.
                            rc.site_url = rule.site_url;
                            rc.root_path = rule.root_path;
                            rc.recursive = rule.recursive;
                            rc.object_name = rule.object_name;
                            rc.object_include = rule.object_include;
                            rc.object_name_use_regexp = rule.object_name_use_regexp;
                            rc.check_folder = rule.check_folder;
                            rc.test_exist = rule.test_exist;
                            rc.test_change = rule.test_change;
                            // change_in_past_minutes is copied as given; no range check happens
                            // here.
                            rc.change_in_past_minutes = rule.change_in_past_minutes;
                        },
                        m => m.name == rule.name,
                        this.GetDbAuditUser(auditUser),
                        false) <= 0)
                    {
                        throw new MyUserException("Failed to update rule definition");
                    }
                    result = sdkRule.uuid;
                }
                else
                {
                    // The insert sets the name plus the same ten fields the update lambda copies.
                    PriveRa.Models.OmegaSDKRuleSPSiteChangeTable insertSDKRule = new PriveRa.Models.OmegaSDKRuleSPSiteChangeTable
                                            { 
                                                name = rule.name,
                                            site_url = rule.site_url,
                                                root_path = rule.root_path,
                                                recursive = rule.recursive,
                                                object_name = rule.object_name,
                                                object_include = rule.object_include,
                                                object_name_use_regexp = rule.object_name_use_regexp,
                                                check_folder = rule.check_folder,
                                                test_exist = rule.test_exist,
                                                test_change = rule.test_change,
                                                change_in_past_minutes = rule.change_in_past_minutes
                                            };
                    insertSDKRule.AssignOmegaRuleBaseTable(rule);
                    // The count from Add decides success; the uuid is then read from the new
                    // object.
                    if (PelvatraOmegaforMicrosoft365_COPIA.Add<PriveRa.Models.OmegaSDKRuleSPSiteChangeTable>(context, insertSDKRule, this.GetDbAuditUser(auditUser)) <= 0)
                    {
                        throw new MyUserException("Failed to insert new rule definition");
                    }
                    result = insertSDKRule.uuid;
                }
            }
            return result;
        }


    }
}
