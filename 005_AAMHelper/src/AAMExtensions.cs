/*
 * Converts service, program and account macro entities into web API objects and expands a named
 * account macro into a sorted, de-duplicated array of account names. Each converter copies the
 * same header and access fields, then appends the entity's child items in rank order. Expansion
 * looks up the macro in a data context and handles each item by its type: the name is used as it
 * is, an Active Directory group is walked recursively through PowerShell, or the users under an OU
 * are queried. One overload opens and disposes its own context; the other uses the caller's.
 */
using AAM_DATA;
using AAM_DATA.Models;
using AAM_DAL;
using AAMWebApiData;
using DrareVel;
using GarroLia;
using HtmlAgilityPack;
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Management.Automation;


namespace AAMHelper
{
    public static class AAMExtensions
    {
        /// <summary>
        /// Logger named after the declaring type, resolved through reflection so the name follows
        /// the class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region AAM Entity Extensions

        /// <summary>
        /// Reads record_header directly, so an entity without one throws a NullReferenceException.
        /// Items are added only when the item collection is present; a null collection leaves
        /// ServiceList as the constructor made it.
        /// </summary>
        public static AAMWebApiServiceMacro GetServiceMacro(this MacroServiceTable entity)
        {
            var sm = new AAMWebApiServiceMacro
            {
                uuid = entity.uuid,
                create_domain = entity.record_header.create_domain,
                create_user = entity.record_header.create_user,
                create_time_utc = entity.record_header.create_time_utc,
                modify_time_utc = entity.record_header.modify_time_utc,
                name = entity.name,
                group_access = entity.group_access,
                other_access = entity.other_access,
                bundled = entity.bundled,
                description = entity.description,
                folderPath = entity.folderPath
            };

            if (entity.macroserviceitems != null)
            {
                // OrderBy is stable, so items with equal Rank keep their stored order. For
                // example, ranks 3, 1, 1 become 1, 1, 3 with the two rank-1 items in their
                // original sequence.
                var serviceList = entity.macroserviceitems.OrderBy(a => a.Rank).ToList();

                foreach (var s in serviceList)
                {
                    var x = new AAMWebApiServiceMacroEntity
                    {
                        ServiceName = s.ServiceName,
                        DisplayName = s.DisplayName
                    };

                    sm.ServiceList.Add(x);
                }
            }

            return sm;
        }


        /// <summary>
        /// Same mapping as GetServiceMacro, but for program items, which carry a name and a
        /// parameter and are ordered by the lowercase rank field.
        /// </summary>
        public static AAMWebApiProcMacro GetProcMacro(this MacroProgramTable entity)
        {

            var um = new AAMWebApiProcMacro
            {
                uuid = entity.uuid,
                create_domain = entity.record_header.create_domain,
                create_user = entity.record_header.create_user,
                create_time_utc = entity.record_header.create_time_utc,
                modify_time_utc = entity.record_header.modify_time_utc,
                name = entity.name,
                group_access = entity.group_access,
                other_access = entity.other_access,
                bundled = entity.bundled,
                description = entity.description,
                folderPath = entity.folderPath
            };

            if (entity.macroprogramitems != null)
            {
                var procList = entity.macroprogramitems.OrderBy(a => a.rank).ToList();

                foreach (var s in procList)
                {
                    var x = new AAMWebApiProcMacroEntity
                    {
                        name = s.name,
                        parameter = s.parameter
                    };

                    um.ProcList.Add(x);
                }
            }

            return um;
        }

        /// <summary>
        /// Same mapping for account items; each stored integer type goes through Int2Enum, with
        /// USER passed as its second argument.
        /// </summary>
        public static AAMWebApiAccountMacro GetAccountMacro(this MacroAccountTable entity)
        {

            var um = new AAMWebApiAccountMacro
            {
                uuid = entity.uuid,
                create_domain = entity.record_header.create_domain,
                create_user = entity.record_header.create_user,
                create_time_utc = entity.record_header.create_time_utc,
                modify_time_utc = entity.record_header.modify_time_utc,
                name = entity.name,
                group_access = entity.group_access,
                other_access = entity.other_access,
                bundled = entity.bundled,
                description = entity.description,
                folderPath = entity.folderPath
            };

            if (entity.macroaccountitems != null)
            {
                var userList = entity.macroaccountitems.OrderBy(a => a.rank).ToList();

                foreach (var u in userList)
                {
                    var x = new AAMWebApiAccountMacroEntity
                    {
                        name = u.name,
                        type = u.type.Int2Enum(AccountMacroType.USER)
                    };

    
                    um.AccountList.Add(x);
                }
            }

            return um;
        }

        #endregion

        #region String Extensions

        /// <summary>
        /// Delegates straight to HtmlUtilities, so null and edge-case handling are whatever that
        /// method does.
        /// </summary>
        public static string ConvertToPlainText(this string message)
        {
            return HtmlUtilities.ConvertToPlainText(message);
        }

        #endregion

        #region User Macro Extensions

        /// <summary>
        /// The context is disposed only after the inner overload returns, which is safe because
        /// that overload returns a fully built array rather than a deferred query.
        /// </summary>
        public static string[] ExpandUserMacro(this string um_name)
        {
            using (var context = AAM_COPIA.GetDbContext(null))
            {
                return ExpandUserMacro(um_name, context);
            }
        }

        /// <summary>
        /// If several macros share the name, FirstOrDefault takes whichever the query returns
        /// first. An unknown name throws MyUserException instead of returning an empty result.
        /// </summary>
        public static string[] ExpandUserMacro(this string um_name, AAM_DataContext context)
        {
            var usermacro = context.macroaccounts.Where(m => m.name == um_name).FirstOrDefault();

            if (usermacro == null)
            {
                throw new MyUserException("Could not find User Macro '{0}'", um_name);
            }

            

            var emaillist = new List<string>();

            // When the item collection is null, the null-conditional makes the comparison false,
            // so an empty array is returned without de-duplication or sorting.
            if (usermacro.macroaccountitems?.Count > 0)
            {
                // ToList takes a snapshot, so the loop iterates a copy rather than the live
                // collection.
                foreach (var m in usermacro.macroaccountitems.ToList())
                {
                    // Get the type
                    AccountMacroType t = m.type.Int2Enum(AccountMacroType.USER);

                    switch (t)
                    {
                        // Just a user name
                        case AccountMacroType.USER:

                            emaillist.Add(m.name);
                            break;

                        // This is an AD Group, give us the user members
                        case AccountMacroType.GROUP:

                            // The script recurses into nested groups by SamAccountName and
                            // collects only non-group members. Each member becomes an object whose
                            // single Name property holds its SamAccountName, and these are emitted
                            // as the pipeline output.
                            var script = @"
function Get-RecursiveGroupMembers {
    param (
        [string]$GroupName
    )

    # Get members of the group
    $members = Get-ADGroupMember -Identity $GroupName

    foreach ($member in $members) {
        if ($member.objectClass -eq ""group"") {
            # If the member is a group, recursively call this function
            Get-RecursiveGroupMembers -GroupName $member.SamAccountName
        } else {
            # If the member is a user, display the user details

	    $DBObject = new-object PSObject					
	    $DBObject | add-member NoteProperty -Name Name -Value $member.SamAccountName

        $global:result += $DBObject
        }
    }
}

$global:result = @()

# Call the function to get all members, including nested ones
Get-RecursiveGroupMembers -GroupName $groupName

$global:result";

                            // Each group item gets its own runspace, which is opened here and
                            // disposed when the block ends.
                            using (Runspace runspace = RunspaceFactory.CreateRunspace())
                            {
                                runspace.Open();

                                // The group name is passed as the session variable $groupName,
                                // which the script's last call reads, rather than being pasted
                                // into the script text.
                                runspace.SessionStateProxy.SetVariable("groupName", m.name);

                                foreach (PSObject obj in runspace.CreatePipeline(script).Invoke())
                                {
                                    try
                                    {
                                        // If an object has no Name property, the indexer yields
                                        // null and .Value throws. The empty catch then skips that
                                        // object. A property whose value is null adds a null entry
                                        // instead.
                                        string u = obj.Properties["Name"].Value?.ToString();
                                        emaillist.Add(u);
                                    }
                                    catch
                                    { }
                                }
                            }
                            break;

                        // We are an OU
                        case AccountMacroType.OU:
                            using (Runspace runspace = RunspaceFactory.CreateRunspace())
                            {
                                runspace.Open();

                                string ouDN = m.name;

                                if (ouDN.ToUpper().StartsWith("LDAP://"))
                                {
                                    ouDN = ouDN.Substring("LDAP://".Length);
                                }

                                runspace.SessionStateProxy.SetVariable("ouDN", ouDN);

                                // Subtree scope also returns users in child OUs below the search
                                // base, not only direct children.
                                string script2 = "Get-ADUser -Filter * -SearchBase $ouDN -SearchScope Subtree";

                                foreach (PSObject obj in runspace.CreatePipeline(script2).Invoke())
                                {
                                    try
                                    {
                                        // Uses the same skip-on-exception pattern as the group
                                        // branch, but reads SamAccountName directly from the
                                        // ADUser objects.
                                        string u = obj.Properties["SamAccountName"].Value?.ToString();
                                        emaillist.Add(u);
                                    }
                                    catch
                                    { }
                                }
                            }
                            break;


                    }
                }

                // Duplicates arise when one account comes from several items, for example both a
                // group and an OU. ["b", "a", "b"] becomes ["b", "a"], and the sort then gives
                // ["a", "b"], using the default string comparer.
                emaillist = emaillist.Distinct().ToList();

                emaillist.Sort();
            }

            // When no items were processed, this returns an empty array, never null.
            return emaillist.ToArray();
        }

        

        #endregion
    }
}
