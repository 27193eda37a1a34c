// Stand-in for System.DirectoryServices.AccountManagement (absent from Mono): local accounts come from /etc/passwd and
// /etc/group; members of the groups root, sudo, wheel and adm count as Administrators. No domain exists here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType { Machine = 0, Domain = 1, ApplicationDirectory = 2 }

    public enum IdentityType { SamAccountName, Name, UserPrincipalName, DistinguishedName, Sid, Guid }

    public class PrincipalServerDownException : Exception
    {
        public PrincipalServerDownException(string message) : base(message) { }
    }

    public class PrincipalContext : IDisposable
    {
        public ContextType ContextType { get; }
        public string Name { get; }

        public PrincipalContext(ContextType contextType) : this(contextType, null) { }

        public PrincipalContext(ContextType contextType, string name)
        {
            // Every Domain or ApplicationDirectory context fails here as soon as it is built; the
            // real class fails this way only when no directory server can be reached.
            if (contextType != ContextType.Machine)
                throw new PrincipalServerDownException(string.Format("The server could not be contacted: no directory for '{0}'", name));
            ContextType = contextType;
            Name = name ?? Environment.MachineName;
        }

        public void Dispose() { }
    }

    public abstract class Principal : IDisposable
    {
        public string Name { get; protected set; }
        public string SamAccountName => Name;
        public virtual string UserPrincipalName => null;
        public override string ToString() => Name;
        public void Dispose() { }

        public PrincipalSearchResult<Principal> GetAuthorizationGroups() => new PrincipalSearchResult<Principal>(GetGroups());

        protected virtual IEnumerable<Principal> GetGroups() => Enumerable.Empty<Principal>();

        internal static string StripDomain(string account)
        {
            int i = account.LastIndexOf('\\');
            if (i >= 0) return account.Substring(i + 1);
            i = account.IndexOf('@');
            return i >= 0 ? account.Substring(0, i) : account;
        }
    }

    public class GroupPrincipal : Principal
    {
        public GroupPrincipal(string name) { Name = name; }
    }

    public class UserPrincipal : Principal
    {
        static readonly string[] AdminGroups = { "root", "sudo", "wheel", "adm" };
        readonly string gid;

        UserPrincipal(string name, string gid) { Name = name; this.gid = gid; }

        public override string UserPrincipalName => Name + "@" + Environment.MachineName;

        public static UserPrincipal FindByIdentity(PrincipalContext context, string identityValue) => FindByIdentity(context, IdentityType.SamAccountName, identityValue);

        /// <summary>
        /// identityType is ignored: the value, stripped of any domain part, is always matched
        /// case-insensitively against the user names in /etc/passwd.
        /// </summary>
        public static UserPrincipal FindByIdentity(PrincipalContext context, IdentityType identityType, string identityValue)
        {
            string name = StripDomain(identityValue ?? string.Empty);
            foreach (string[] f in ReadTable("/etc/passwd"))
                if (f.Length > 3 && string.Equals(f[0], name, StringComparison.OrdinalIgnoreCase))
                    return new UserPrincipal(f[0], f[3]);
            return null;
        }

        protected override IEnumerable<Principal> GetGroups()
        {
            List<string> groups = ReadTable("/etc/group")
                .Where(f => f.Length > 3 && (f[2] == gid || f[3].Split(',').Contains(Name)))
                .Select(f => f[0]).ToList();
            // Administrators is a made-up group added by this rule, not a group read from a
            // directory.
            if (Name == "root" || groups.Any(g => AdminGroups.Contains(g))) groups.Add("Administrators");
            return groups.Distinct().Select(g => (Principal)new GroupPrincipal(g)).ToList();
        }

        static IEnumerable<string[]> ReadTable(string path) => File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split(':')) : Enumerable.Empty<string[]>();
    }

    public class PrincipalSearchResult<T> : IEnumerable<T>, IDisposable
    {
        readonly List<T> items;
        public PrincipalSearchResult(IEnumerable<T> items) { this.items = items.ToList(); }
        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
        public void Dispose() { }
    }
}
