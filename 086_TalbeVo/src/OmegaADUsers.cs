/*
 * Reads user, group and organizational-unit data from the local machine's WinNT provider or from
 * Active Directory over LDAP, and returns plain lists. The directory methods share one pattern.
 * They bind to rootDSE, on the named domain controller if one is given and otherwise by serverless
 * binding. They read defaultNamingContext to build the search root, bind again there and run a
 * DirectorySearcher. Request credentials are applied only when both user and password are
 * non-empty. GetADUsers first reads the configuration partition to map DNS domain names to NETBIOS
 * names, which it uses to qualify account names.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;

namespace TalbeVo
{
    /// <summary>
    /// Shared request for the directory methods. A null instance is accepted everywhere and means
    /// the default controller, the current credentials, no OU filter, and users rather than groups.
    /// </summary>
    public class OmegaADUserScanParams
    {
        public string domainController { get; set; }
        public string user { get; set; }
        public string password { get; set; }
        public string ou { get; set; }
        /// <summary>
        /// Only GetADUsers reads this; when it is true, that method searches groups instead of
        /// person users.
        /// </summary>
        public bool list_group { get; set; }
    }

    /// <summary>
    /// One result row. For local accounts both fields hold the same plain name; for directory users
    /// samAccountName may carry a NETBIOS domain prefix.
    /// </summary>
    public class OmegaADUser
    {
        public string samAccountName { get; set; }
        public string userPrincipalName { get; set; }
    }

    public static class ADUsers
    {
        /// <summary>
        /// Explicit credentials are used only when both user and password are non-empty. If either
        /// is missing, the entry binds with the caller's own security context.
        /// </summary>
        private static DirectoryEntry GetDirectoryEntry(string path, string user, string password)
        {
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
            {
                return new DirectoryEntry(path);
            }
            else
            {
                return new DirectoryEntry(path, user, password);
            }
        }

        public static List<OmegaADUser> GetLocalUsers()
        {
            List<OmegaADUser> DomainUsers = new List<OmegaADUser>();
            // Binds with the WinNT provider to this computer by name, so only local accounts are
            // seen and no credentials are involved.
            using (DirectoryEntry LocalMachine = new DirectoryEntry(String.Format("WinNT://{0},computer", Environment.MachineName)))
            {
                foreach (DirectoryEntry Child in LocalMachine.Children)
                {
                    // Children also include other schema classes such as groups; only class User
                    // is kept, and its plain name fills both result fields.
                    if (Child.SchemaClassName == "User")
                    {
                        var newUser = new OmegaADUser()
                        {
                            samAccountName = Child.Name,
                            userPrincipalName = Child.Name
                        };
                        DomainUsers.Add(newUser);
                    }
                }
            }
            return DomainUsers;
        }

        public static List<string> GetOUList(OmegaADUserScanParams req = null)
        {
            string strDomainInfo;

            if (string.IsNullOrEmpty(req?.domainController))
            {
                strDomainInfo = "LDAP://rootDSE";
            }
            else
            {
                strDomainInfo = string.Format("LDAP://{0}/rootDSE", req?.domainController);
            }

            string strDomainSearch;

            using (DirectoryEntry rootDSE = GetDirectoryEntry(strDomainInfo, req?.user, req?.password))
            {
                // defaultNamingContext is the domain's root DN, such as DC=corp,DC=example, and
                // becomes the base of the OU search.
                string domainBase = rootDSE.Properties["defaultNamingContext"].Value?.ToString();

                if (string.IsNullOrEmpty(req?.domainController))
                {
                    strDomainSearch = "LDAP://" + domainBase;
                }
                else
                {
                    strDomainSearch = string.Format("LDAP://{0}/{1}", req?.domainController, domainBase);
                }
            }

            List<string> output = new List<string>();

            using (DirectoryEntry rootOU = GetDirectoryEntry(strDomainSearch, req?.user, req?.password))
            {
                using (DirectorySearcher searcher = new DirectorySearcher(rootOU, "(objectCategory=organizationalUnit)"))
                {
                    using (SearchResultCollection results = searcher.FindAll())
                    foreach (SearchResult sr in results)
                    {
                        output.Add(sr.Path);
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Lists directory users, or groups when list_group is true, optionally limited to one OU
        /// subtree. An account name becomes NETBIOS\name when the object's userPrincipalName
        /// contains @. The NETBIOS part comes from a map built from the forest partitions before
        /// the main search.
        /// </summary>
        public static List<OmegaADUser> GetADUsers(OmegaADUserScanParams req = null)
        {
            List<OmegaADUser> OutputUsers = new List<OmegaADUser>();
            string strDomainInfo;

            if (string.IsNullOrEmpty(req?.domainController))
            {
                strDomainInfo = "LDAP://rootDSE";
            }
            else
            {
                strDomainInfo = string.Format("LDAP://{0}/rootDSE", req?.domainController);
            }

            string strDomainSearch, strFilterDN;
            Dictionary<string, string> DomainMap = new Dictionary<string, string>();

            using (DirectoryEntry rootDSE = GetDirectoryEntry(strDomainInfo, req?.user, req?.password))
            {
                string domainBase = rootDSE.Properties["defaultNamingContext"].Value?.ToString();
                // configurationNamingContext is the forest configuration partition; its crossRef
                // entries carry nETBIOSName and dnsRoot for each domain.
                string forestBase = rootDSE.Properties["configurationNamingContext"].Value?.ToString();

                // now get NETBIOS for the domain
                //  connect to the partitions container
                strDomainSearch = string.IsNullOrEmpty(req?.domainController) ? "LDAP://" + forestBase : string.Format("LDAP://{0}/{1}", req?.domainController, forestBase);
                // This bind uses the named controller when one was given, and it still
                // applies the request's credentials.
                using (DirectoryEntry cfgOU = GetDirectoryEntry(strDomainSearch, req?.user, req?.password))
                {
                    string[] properties = { "nETBIOSName", "dnsroot" };
                    // Only entries that have a NETBIOSName are returned, which limits results to
                    // the domain crossRef objects.
                    using (DirectorySearcher partSearch = new DirectorySearcher(cfgOU, "(NETBIOSName=*)", properties)
                    {
                        SearchScope = SearchScope.Subtree
                    })
                    {
                        using (var results = partSearch.FindAll())
                        foreach (var result in results)
                        {
                            using (DirectoryEntry netbios = ((SearchResult)result).GetDirectoryEntry())
                            {
                                string DomainDnsName = netbios.Properties["dnsroot"][0].ToString();
                                string DomainNetbiosName = netbios.Properties["NETBIOSName"][0].ToString();
                                if (!string.IsNullOrEmpty(DomainDnsName))
                                {
                                    // Keys are upper-cased DNS names so a UPN suffix can be looked up
                                    // regardless of case. For example, dnsRoot corp.example with
                                    // NETBIOS CORP stores CORP.EXAMPLE -> CORP, and a later duplicate
                                    // overwrites the earlier one.
                                    DomainMap[DomainDnsName.ToUpper()] = DomainNetbiosName;
                                }
                            }
                        }
                    }
                }

                if (string.IsNullOrEmpty(req?.domainController))
                {
                    strDomainSearch = "LDAP://" + domainBase;
                }
                else
                {
                    strDomainSearch = string.Format("LDAP://{0}/{1}", req?.domainController, domainBase);
                }
            }

            if (!string.IsNullOrEmpty(req?.ou))
            {
                strFilterDN = req?.ou.ToUpper();
                if (strFilterDN.StartsWith("LDAP://"))
                {
                    strFilterDN = strFilterDN.Substring("LDAP://".Length);
                }
            } else
            {
                strFilterDN = string.Empty;
            }

            using (DirectoryEntry domainChildDe = GetDirectoryEntry(strDomainSearch, req?.user, req?.password))
            {
                string[] properties = { "sAMAccountName", "userPrincipalName", "distinguishedName" };
                // list_group must be exactly true, so a null request selects person objects of
                // class user. This excludes computer accounts, whose objectCategory is computer.
                string strCategoryClass = req?.list_group == true ? "(objectClass=group)" : "(&(objectCategory=person)(objectClass=user))";

                // Setting PageSize makes the searcher fetch results in pages of 1000, so results
                // beyond the server's per-query size limit are still returned.
                using (DirectorySearcher mySearcher = new DirectorySearcher(domainChildDe, strCategoryClass, properties)
                {
                    PageSize = 1000
                })
                {
                    using (var results = mySearcher.FindAll())
                    foreach (SearchResult result in results)
                    {
                        DirectoryEntry de = result.GetDirectoryEntry();
                        string strObjectDN = de.Properties["distinguishedName"].Value?.ToString();
                        // Every object is kept when there is no OU filter. Otherwise the
                        // upper-cased DN must end with the filter, so OU=SALES,DC=CORP,DC=EXAMPLE
                        // matches objects in that OU and in any OU nested below it.
                        if (string.IsNullOrEmpty(strFilterDN) || (!string.IsNullOrEmpty(strObjectDN) && string.IsNullOrEmpty(strFilterDN) || (!string.IsNullOrEmpty(strObjectDN) && strObjectDN.ToUpper().EndsWith(strFilterDN))))
                        {
                            string sAMAccountName = de.Properties["sAMAccountName"].Value?.ToString();
                            // Objects without a sAMAccountName are skipped entirely.
                            if (!string.IsNullOrEmpty(sAMAccountName))
                            {
                                string userPrincipalName = de.Properties["userPrincipalName"].Value?.ToString();

                                string strNETBiosDomain = string.Empty;
                                if (!string.IsNullOrEmpty(userPrincipalName))
                                {
                                    // Without a UPN, or with a UPN lacking @, the bare
                                    // sAMAccountName is returned and userPrincipalName may be
                                    // null.
                                    int pos = userPrincipalName.IndexOf('@');
                                    if (pos >= 0)
                                    {
                                        string strDNSDOmainName = userPrincipalName.Substring(pos + 1);
                                        try
                                        {
                                            strNETBiosDomain = DomainMap[strDNSDOmainName.ToUpper()];
                                        }
                                        catch
                                        {
                                            strNETBiosDomain = Environment.UserDomainName;
                                        }
                                        // The result has the form CORP\jsmith.
                                        sAMAccountName = strNETBiosDomain + @"\" + sAMAccountName;
                                    }
                                }

                                OmegaADUser NewUser = new OmegaADUser()
                                {
                                    samAccountName = sAMAccountName,
                                    userPrincipalName = userPrincipalName
                                };
                                OutputUsers.Add(NewUser);
                            }
                        }
                    }
                }
                return OutputUsers;
            }
        }

        /// <summary>
        /// Lists the sAMAccountNames of all groups in the domain. When req.ou is set, only groups
        /// whose DN contains the component OU=&lt;req.ou&gt; are kept, so req.ou here is a bare
        /// name such as Sales.
        /// </summary>
        public static List<string> GetADGroups(OmegaADUserScanParams req = null)
        {
            List<string> OutputGroups = new List<string>();

            string strDomainInfo;

            if (string.IsNullOrEmpty(req?.domainController))
            {
                strDomainInfo = "LDAP://rootDSE";
            }
            else
            {
                strDomainInfo = string.Format("LDAP://{0}/rootDSE", req?.domainController);
            }

            string strDomainSearch, strFilterDN;

            using (DirectoryEntry rootDSE = GetDirectoryEntry(strDomainInfo, req?.user, req?.password))
            {
                string domainBase = rootDSE.Properties["defaultNamingContext"].Value?.ToString();

                if (string.IsNullOrEmpty(req?.domainController))
                {
                    strDomainSearch = "LDAP://" + domainBase;
                }
                else
                {
                    strDomainSearch = string.Format("LDAP://{0}/{1}", req?.domainController, domainBase);
                }
            }

            if (!string.IsNullOrEmpty(req?.ou))
            {
                // For example, Sales gives OU=SALES, which is compared against each upper-cased DN
                // component.
                strFilterDN = string.Format("OU={0}", req?.ou).ToUpper();
            }
            else
            {
                strFilterDN = string.Empty;
            }

            using (DirectoryEntry domainChildDe = GetDirectoryEntry(strDomainSearch, req?.user, req?.password))
            {
                string[] properties = { "sAMAccountName", "distinguishedName" };

                using (DirectorySearcher mySearcher = new DirectorySearcher(domainChildDe, "(objectClass=group)", properties)
                {
                    PageSize = 1000
                })
                {
                    using (var results = mySearcher.FindAll())
                    foreach (SearchResult result in results)
                    {
                        DirectoryEntry de = result.GetDirectoryEntry();
                        string strObjectDN = de.Properties["distinguishedName"].Value?.ToString();

                        if (!string.IsNullOrEmpty(strFilterDN))
                        {
                            bool bFound = false;
                            // With a filter active, a group without a DN cannot be placed and is
                            // skipped.
                            if (string.IsNullOrEmpty(strObjectDN))
                            {
                                continue;
                            }

                            // Splitting on commas gives components such as CN=ADMINS, OU=SALES and
                            // DC=CORP. A whole-component match anywhere means the group sits in an
                            // OU of that name at any depth.
                            var components = strObjectDN.ToUpper().Split(',');

                            foreach (var component in components)
                            {
                                if (component == strFilterDN)
                                {
                                    bFound = true;
                                    break;
                                }
                            }
                            if (!bFound)
                            {
                                continue;
                            }
                        }

                        string sAMAccountName = de.Properties["sAMAccountName"].Value?.ToString();
                        if (!string.IsNullOrEmpty(sAMAccountName))
                        {
                            OutputGroups.Add(sAMAccountName);
                        }
                    }
                }
                return OutputGroups;
            }
        }
    }
}
